/*
 * Writes a DataTable to a binary format and reads it back into a new table. The layout is the
 * three tag bytes 'C','P','T', a version byte, an Int32 column count, then for each column its
 * name, its MaxLength and a type code byte, then an Int32 row count and, for each row, one cell
 * after another as a type code byte followed by its value. Serialize goes through WriteColumns and
 * then WriteRows, which gets the column codes that WriteColumns produced. Deserialize reads in the
 * same order through CheckHeader, ReadColumns and ReadRows. Every cell carries its own code, so
 * reading a cell does not need the column types.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace Galbenia.Serialization.Binary
{
    public class DataTableSerializer
    {
        /// <summary>
        /// Tag and version that open every stream; CheckHeader rejects any stream that starts with
        /// other bytes.
        /// </summary>
        private const byte cTag0 = (byte)'C';
        private const byte cTag1 = (byte)'P';
        private const byte cTag2 = (byte)'T';
        private const byte cVersion = 1;
        /// <summary>
        /// Guid.ToByteArray gives 16 bytes, and the reader takes exactly this many for a Guid cell.
        /// </summary>
        private const int cGuidByteLength = 16;

        /// <summary>
        /// Written as raw bytes with no length prefix, because BinaryWriter.Write(byte[]) writes
        /// none.
        /// </summary>
        private static byte[] cTag = new byte[3] { cTag0, cTag1, cTag2 };

        /// <summary>
        /// 支持的数据类型
        /// </summary>
        private static IDictionary<Type, byte> typeCodes;

        /// <summary>
        /// Builds the type-to-code map once; a column's DataType must match a key exactly, because
        /// a derived type is not looked up by its base type. The object entry marks columns whose
        /// cells get their code from each value's runtime type.
        /// </summary>
        static DataTableSerializer()
        {
            var codes = new Dictionary<Type, byte>();
            codes.Add(typeof(string), DbDataType.String);
            codes.Add(typeof(int), DbDataType.Int);
            codes.Add(typeof(decimal), DbDataType.Decimal);
            codes.Add(typeof(long), DbDataType.Long);
            codes.Add(typeof(ulong), DbDataType.ULong);
            codes.Add(typeof(bool), DbDataType.Bool);
            codes.Add(typeof(byte), DbDataType.Byte);
            codes.Add(typeof(byte[]), DbDataType.ByteArray);
            codes.Add(typeof(DateTime), DbDataType.DateTime);
            codes.Add(typeof(uint), DbDataType.UInt);
            codes.Add(typeof(char), DbDataType.Char);
            codes.Add(typeof(char[]), DbDataType.CharArray);
            codes.Add(typeof(double), DbDataType.Double);
            codes.Add(typeof(float), DbDataType.Float);
            codes.Add(typeof(sbyte), DbDataType.SByte);
            codes.Add(typeof(short), DbDataType.Short);
            codes.Add(typeof(ushort), DbDataType.UShort);
            codes.Add(typeof(Guid), DbDataType.Guid);
            codes.Add(typeof(object), DbDataType.Object);
            typeCodes = codes;
        }

        /// <summary>
        /// FileMode.Create overwrites an existing file. The size comes from the BufferedStream's
        /// Length, which is the file length in bytes.
        /// </summary>
        public static int Serialize(DataTable table, string filename)
        {
            using (FileStream fs = new FileStream(filename, FileMode.Create))
            using (BufferedStream bs = new BufferedStream(fs))
            {
                int size = Serialize(table, bs);
                return size;
            }
        }

        public static int Serialize(DataTable table, Stream stream)
        {
            // The writer is not disposed, so the caller's stream stays open after the call.
            BinaryWriter bw = new BinaryWriter(stream);
            bw.Write(cTag);
            bw.Write(cVersion);
            byte[] codes;
            // Columns must be written before rows, because the reader needs every column in the
            // table before it adds rows, and WriteRows needs the codes produced here.
            WriteColumns(bw, table, out codes);
            WriteRows(bw, table, codes);
            stream.Flush();
            // Returns the whole stream's Length, so it equals the bytes written only when the
            // stream started empty, and the stream must support Length.
            return (int)stream.Length;
        }

        private static void WriteColumns(BinaryWriter bw, DataTable table, out byte[] codes)
        {
            int columnCount = table.Columns.Count;
            // codes[i] holds the type code of column i, in the same order in which the columns are
            // written.
            codes = new byte[columnCount];
            bw.Write(columnCount);
            int i = 0;
            foreach (DataColumn dc in table.Columns)
            {
                byte code;
                WriteColumn(bw, dc, out code);
                codes[i] = code;
                ++i;
            }
        }

        private static void WriteColumn(BinaryWriter bw, DataColumn column, out byte code)
        {
            // BinaryWriter writes the name as UTF-8 with a 7-bit-encoded length prefix, which
            // ReadString reads back.
            bw.Write(column.ColumnName);
            // MaxLength is written as is, including -1 for a column with no length limit.
            bw.Write(column.MaxLength);

            // An unsupported column type throws here, after the header and the earlier columns are
            // already in the stream.
            code = GetTypeCode(column.DataType);
            bw.Write(code);
        }

        private static byte GetTypeCode(Type type)
        {
            byte code;
            if (!typeCodes.TryGetValue(type, out code))
            {
                throw new InvalidOperationException("不支持的数据类型 " + type.FullName);
            }

            return code;
        }

        private static void WriteRows(BinaryWriter bw, DataTable table, byte[] codes)
        {
            // The row count comes before the rows so ReadRows knows how many to read.
            bw.Write(table.Rows.Count);
            foreach (DataRow row in table.Rows)
            {
                // ItemArray lists the values in column order, so value i is written with codes[i].
                Write(bw, row.ItemArray, codes);
            }
        }

        private static void Write(BinaryWriter bw, object[] arr, byte[] codes)
        {
            if (arr == null)
                throw new ArgumentNullException("arr");

            for (int i = 0; i < arr.Length; ++i)
            {
                // arr and codes both have one entry per column, so the same index fits both.
                Write(bw, arr[i], codes[i]);
            }
        }

        private static void Write(BinaryWriter bw, object obj, byte code)
        {
            // 写入类型
            if (obj == DBNull.Value)
            {
                bw.Write(DbDataType.DBNull);
                return;
            }
            else if (obj == null)
            {
                bw.Write(DbDataType.Null);
                return;
            }

            // In an object column the runtime type decides the code; for example an int stored
            // there is written with code 3 and is read back as an int. A value whose runtime type
            // is not in the map throws from GetTypeCode.
            if (code == DbDataType.Object)
            {
                Type type = obj.GetType();
                code = GetTypeCode(type);
            }
            // In typed columns the column code is used, and each cast below relies on the table
            // holding values of the column's type.
            bw.Write(code);
            // 写入数据
            switch (code)
            {
                case DbDataType.String:
                    bw.Write((string)obj);
                    break;
                case DbDataType.Int:
                    bw.Write((int)obj);
                    break;
                case DbDataType.Decimal:
                    bw.Write((decimal)obj);
                    break;
                case DbDataType.Long:
                    bw.Write((long)obj);
                    break;
                case DbDataType.ULong:
                    bw.Write((ulong)obj);
                    break;
                case DbDataType.Bool:
                    bw.Write((bool)obj);
                    break;
                case DbDataType.Byte:
                    bw.Write((byte)obj);
                    break;
                // An Int32 length is written first, because Write(byte[]) adds no length, and the
                // reader needs it for ReadBytes.
                case DbDataType.ByteArray:
                    byte[] byteArray = (byte[])obj;
                    bw.Write(byteArray.Length);
                    bw.Write((byte[])byteArray);
                    break;
                // Only Ticks are stored; Kind is not written, so values come back with
                // DateTimeKind.Unspecified.
                case DbDataType.DateTime:
                    DateTime time = (DateTime)obj;
                    bw.Write(time.Ticks);
                    break;
                case DbDataType.UInt:
                    bw.Write((uint)obj);
                    break;
                case DbDataType.Char:
                    bw.Write((char)obj);
                    break;
                case DbDataType.CharArray:
                    char[] chars = (char[])obj;
                    // The prefix is the char count, not the encoded byte count, because the reader
                    // calls ReadChars with it.
                    bw.Write(chars.Length);
                    bw.Write(chars);
                    break;
                case DbDataType.Double:
                    bw.Write((double)obj);
                    break;
                case DbDataType.Float:
                    bw.Write((float)obj);
                    break;
                case DbDataType.SByte:
                    bw.Write((sbyte)obj);
                    break;
                case DbDataType.Short:
                    bw.Write((short)obj);
                    break;
                case DbDataType.UShort:
                    bw.Write((ushort)obj);
                    break;
                case DbDataType.Guid:
                    Guid guid = (Guid)obj;
                    byteArray = guid.ToByteArray();
                    // Keeps the payload at exactly cGuidByteLength bytes, since the reader reads
                    // exactly that many.
                    if (byteArray.Length != cGuidByteLength)
                        throw new InvalidOperationException("Guid.ToByteArray().Length != 16");

                    bw.Write(byteArray);
                    break;
                default:
                    // Reached for example by a plain System.Object in an object column: its
                    // runtime type maps to code 100, and no case writes that code.
                    throw new InvalidOperationException("不支持的数据类型 " + code);
            }
        }

        internal static DataTable Deserialize(string filename)
        {
            // Discards the size for callers that only want the table.
            int valueTemporaryNotUsed = 0;
            return Deserialize(filename, out valueTemporaryNotUsed);
        }

        internal static DataTable Deserialize(string filename, out int size)
        {
            // Opens an existing file for reading only; size is set to the file length.
            using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                DataTable dt = Deserialize(fs, out size);
                return dt;
            }
        }

        /// <summary>
        /// 从二进制流读取数据
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static DataTable Deserialize(Stream stream)
        {
            int valueTemporaryNotUsed = 0;
            return Deserialize(stream, out valueTemporaryNotUsed);
        }

        /// <summary>
        /// 从二进制流读取数据
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        internal static DataTable Deserialize(Stream stream, out int size)
        {
            DataTable dt = new DataTable();
            // Disposing the reader at the end of the using block also closes the stream passed in
            // by the caller.
            BinaryReader br = new BinaryReader(stream);
            using (br)
            {
                // 读头部
                CheckHeader(br);
                // 读列
                int columnCount = ReadColumns(br, dt);
                // 读行
                ReadRows(br, dt, columnCount);
                // Must stay inside the using block: once the reader is disposed the stream is
                // closed and Length can no longer be read.
                size = (int)stream.Length;
            }
            return dt;
        }

        private static int ReadColumns(BinaryReader br, DataTable table)
        {
            // The column count comes from the stream; columns are added in order, so cell i of
            // each row lands in column i.
            int columnCount = br.ReadInt32();
            for (int i = 0; i < columnCount; ++i)
            {
                var column = ReadColumn(br);
                table.Columns.Add(column);
            }

            return columnCount;
        }

        private static DataColumn ReadColumn(BinaryReader br)
        {
            DataColumn column = new DataColumn();
            column.ColumnName = br.ReadString();
            column.MaxLength = br.ReadInt32();
            // DBNull and Null codes are not valid column types, so ReadDataType throws on them.
            column.DataType = ReadDataType(br);
            return column;
        }

        /// <summary>
        /// Inverse of the typeCodes map; code 100 gives an object column.
        /// </summary>
        private static Type ReadDataType(BinaryReader br)
        {
            byte code = br.ReadByte();
            switch (code)
            {
                case DbDataType.String:
                    return typeof(string);
                case DbDataType.Int:
                    return typeof(int);
                case DbDataType.Decimal:
                    return typeof(decimal);
                case DbDataType.Long:
                    return typeof(long);
                case DbDataType.ULong:
                    return typeof(ulong);
                case DbDataType.Bool:
                    return typeof(bool);
                case DbDataType.Byte:
                    return typeof(byte);
                case DbDataType.ByteArray:
                    return typeof(byte[]);
                case DbDataType.DateTime:
                    return typeof(DateTime);
                case DbDataType.UInt:
                    return typeof(uint);
                case DbDataType.Char:
                    return typeof(char);
                case DbDataType.CharArray:
                    return typeof(char[]);
                case DbDataType.Double:
                    return typeof(double);
                case DbDataType.Float:
                    return typeof(float);
                case DbDataType.SByte:
                    return typeof(sbyte);
                case DbDataType.Short:
                    return typeof(short);
                case DbDataType.UShort:
                    return typeof(ushort);
                case DbDataType.Guid:
                    return typeof(Guid);
                case DbDataType.Object:
                    return typeof(object);
                default:
                    throw new InvalidOperationException("未知的列数据类型 " + code);
            }
        }

        /// <summary>
        /// 反序列化行数据
        /// </summary>
        /// <param name="br"></param>
        /// <param name="table"></param>
        /// <param name="columnCount"></param>
        private static void ReadRows(BinaryReader br, DataTable table, int columnCount)
        {
            // Rows.Add takes the values in column order and stores them in the columns added
            // before.
            int rowCount = br.ReadInt32();
            for (int i = 0; i < rowCount; ++i)
            {
                object[] values = Read(br, columnCount);
                table.Rows.Add(values);
            }
        }

        private static void CheckHeader(BinaryReader br)
        {
            // A stream shorter than 3 bytes gives a shorter array, and the indexing below then
            // throws.
            byte[] tag = br.ReadBytes(3);
            if (tag[0] != cTag0 || tag[1] != cTag1 || tag[2] != cTag2)
            {
                throw new InvalidOperationException(string.Format("错误的文件标识 {0}{1}{2}"
                    , (char)tag[0], (char)tag[1], (char)tag[2]));
            }

            // Only version 1 is read; any other version throws before the columns are read.
            byte version = br.ReadByte();
            if (version != cVersion)
            {
                throw new InvalidOperationException("不支持版本号 " + version);
            }
        }

        private static object[] Read(BinaryReader br, int columnCount)
        {
            // One slot per column; each cell is read by its own code, so the column types are not
            // needed here.
            object[] arr = new object[columnCount];

            for (int i = 0; i < columnCount; ++i)
            {
                object obj = Read(br);
                arr[i] = obj;
            }

            return arr;
        }

        private static object Read(BinaryReader br)
        {
            // Reads the code byte, then the payload in the layout that Write used for that code.
            byte code = br.ReadByte();
            int length;
            byte[] bytes;
            switch (code)
            {
                case DbDataType.DBNull:
                    return DBNull.Value;
                case DbDataType.Null:
                    return null;
                case DbDataType.String:
                    return br.ReadString();
                case DbDataType.Int:
                    return br.ReadInt32();
                case DbDataType.Decimal:
                    return br.ReadDecimal();
                case DbDataType.Long:
                    return br.ReadInt64();
                case DbDataType.ULong:
                    return br.ReadUInt64();
                case DbDataType.Bool:
                    return br.ReadBoolean();
                case DbDataType.Byte:
                    return br.ReadByte();
                case DbDataType.ByteArray:
                    // Reads the Int32 length written before the bytes, then exactly that many
                    // bytes.
                    length = br.ReadInt32();
                    return br.ReadBytes(length);
                case DbDataType.DateTime:
                    // Rebuilt from ticks alone, so Kind is Unspecified.
                    return new DateTime(br.ReadInt64());
                case DbDataType.UInt:
                    return br.ReadUInt32();
                case DbDataType.Char:
                    return br.ReadChar();
                case DbDataType.CharArray:
                    // The prefix is a char count, which ReadChars decodes back into that many
                    // characters.
                    length = br.ReadInt32();
                    return br.ReadChars(length);
                case DbDataType.Double:
                    return br.ReadDouble();
                case DbDataType.Float:
                    return br.ReadSingle();
                case DbDataType.SByte:
                    return br.ReadSByte();
                case DbDataType.Short:
                    return br.ReadInt16();
                case DbDataType.UShort:
                    return br.ReadUInt16();
                case DbDataType.Guid:
                    // The Guid constructor needs exactly 16 bytes, the count written by Write.
                    bytes = br.ReadBytes(cGuidByteLength);
                    return new Guid(bytes);
                default:
                    throw new InvalidOperationException("未知的数据类型 " + code);
            }
        }

        /// <summary>
        /// These byte values are the stored format, so changing one stops existing files from
        /// reading correctly. Codes 0 and 1 appear only on cells, and 100 appears only on columns,
        /// where it means that each cell's runtime type gives its code.
        /// </summary>
        private static class DbDataType
        {
            // 空类型 <= 1
            public const byte DBNull = 0;
            public const byte Null = 1;
            // 字符串
            public const byte String = 2;
            // 整数
            public const byte Int = 3;
            // 小数
            public const byte Decimal = 4;
            // 64位长整型
            public const byte Long = 5;
            // 无符号长整型
            public const byte ULong = 6;

            // 布尔量
            public const byte Bool = 7;

            // 8位
            public const byte Byte = 8;
            // 字节数组
            public const byte ByteArray = 9;
            // 时间
            public const byte DateTime = 10;

            public const byte UInt = 11;
            public const byte Char = 12;
            public const byte CharArray = 13;
            public const byte Double = 14;
            public const byte Float = 15;
            public const byte SByte = 16;
            public const byte Short = 17;
            public const byte UShort = 18;

            public const byte Guid = 19;

            // 非基础类型
            public const byte Object = (byte)100;
        }
    }
}
