/*
 * Shared helpers: a daily log file written in the background, JSON validation into a typed object,
 * a nested MD5 token, and two ways of filling objects from database results. Log(string) stamps
 * the text and hands the bytes to the thread pool. The private Log(byte[]) then appends them to
 * one file per day, and every call shares a single open stream and lock. DataTableToList picks the
 * properties of T that have a matching column once, then DataRowToObject fills one new T per row
 * from that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;
using EvdaTra.Entity;
using CommunicationLib.Entitys;
using System.Reflection;

namespace EvdaTra.Common
{
    /// <summary> 公用函数 </summary>
    internal class Commonfun
    {
        /// <summary>
        /// The timestamp is taken on the calling thread, so it records when the entry was made
        /// rather than when the pooled write runs.
        /// </summary>
        internal static void Log(string in_strLog)
        {
            byte[] bData = Encoding.UTF8.GetBytes(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + ":" + in_strLog + "\r\n");
            System.Threading.ThreadPool.QueueUserWorkItem((ia) =>
            {
                Log(bData);
            });
        }

        /// <summary>
        /// Open stream for the current day's file; it stays open between writes and is only
        /// replaced when the day's file name changes.
        /// </summary>
        private static System.IO.FileStream m_fileStream = null;
        /// <summary>
        /// Name in yyyy-MM-dd.log form of the file the stream writes to, compared with today's name
        /// on each write.
        /// </summary>
        private static string m_strLastFile = null;
        /// <summary>
        /// Guards both fields above and the write itself, since queued work items can run at the
        /// same time.
        /// </summary>
        private static object m_lockObject = new object();
        /// <summary> 校验是否Json结构 </summary>
        /// <param name="in_strJson">The in_str json.</param>
        /// <param name="o_entity">The o_entity.</param>
        /// <returns></returns>
        public static bool ValidJson<T>(string in_strJson, out T o_entity)
        {
            JToken jsonCondition = null;
            o_entity = default(T);
            // Only text that starts and ends with matching brackets is parsed; surrounding
            // whitespace or a scalar such as 5 returns false without trying.
            if ((in_strJson.StartsWith("[") && in_strJson.EndsWith("]"))
                    || (in_strJson.StartsWith("{") && in_strJson.EndsWith("}")))
            {
                // Any parse or conversion failure returns false, and o_entity keeps default(T)
                // because it is only assigned after ToObject succeeds.
                try
                {
                    jsonCondition = JToken.Parse(in_strJson);
                    o_entity = jsonCondition.ToObject<T>();
                }
                catch (Newtonsoft.Json.JsonReaderException)
                {
                    return false;
                }
                catch (System.Exception)
                {
                    return false;
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        internal static string GenerateToken(string in_strSecret, string in_strSession, string in_strData)
        {
            // The token is MD5(MD5(secret + MD5(data)) + session), each step as 32 lowercase hex
            // characters, so both sides must combine the same three strings in this order.
            string strMD5Input = ToMD5String(in_strData);

            string strData1 = in_strSecret + strMD5Input;
            strData1 = ToMD5String(strData1);

            strData1 += in_strSession;
            strData1 = ToMD5String(strData1);

            return strData1;
        }

        /// <summary> 获取字符串的MD5值 </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string ToMD5String(string input)
        {
            // Input is encoded as UTF-8 before hashing; each of the 16 hash bytes becomes two
            // lowercase hex digits, giving 32 characters.
            MD5 md5 = MD5.Create();
            byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("x2"));
            }
            return sb.ToString();
        }

        /// <summary> 写入日志文件 </summary>
        /// <param name="in_bData">日志内容</param>
        private static void Log(byte[] in_bData)
        {
            lock (m_lockObject)
            {
                string strFile = DateTime.Now.ToString("yyyy-MM-dd") + ".log";
                // A new day gives a new file name, so the previous stream is closed here and a new
                // one is opened below.
                if (m_strLastFile != strFile)
                {
                    m_strLastFile = strFile;
                    if (m_fileStream != null)
                    {
                        m_fileStream.Close();
                        m_fileStream = null;
                    }
                }

                if (m_fileStream == null)
                {
                    // The assembly path combined with ../log resolves to a log folder beside the
                    // assembly file.
                    string strPath = System.IO.Path.Combine(Assembly.GetExecutingAssembly().Location, "../log");
                    if (!System.IO.Directory.Exists(strPath)) System.IO.Directory.CreateDirectory(strPath);
                    // Append mode keeps earlier entries in an existing file; FileShare.ReadWrite
                    // lets others open the file while this stream holds it.
                    m_fileStream = System.IO.File.Open(System.IO.Path.Combine(strPath, m_strLastFile), System.IO.FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite);
                }

                m_fileStream.Write(in_bData, 0, in_bData.Length);
                m_fileStream.Flush();
            }
        }

        /// <summary>IDataReader转IEnumerable</summary>
        /// <param name="in_dataReader">数据集</param>
        /// <param name="funCallback">转换方法</param>
        /// <returns></returns>
        public static IEnumerable<T> DataReaderToList<T>(IDataReader in_dataReader, Action<IDataReader, T, String, int> funCallback)
        {
            T row;
            // As an iterator, nothing is read until the result is enumerated, so the reader must
            // stay open until enumeration ends; null columns are skipped, leaving those members at
            // their defaults.
            while (in_dataReader.Read())
            {
                row = Activator.CreateInstance<T>();

                for (int i = 0; i < in_dataReader.FieldCount; i++)
                {
                    if (in_dataReader.IsDBNull(i)) continue;
                    String colName = in_dataReader.GetName(i);
                    funCallback.Invoke(in_dataReader, row, colName, i);
                }
                yield return row;
            }
        }

        /// <summary> DataTable转换 </summary>
        /// <param name="in_dTable">DataTable</param>
        /// <returns></returns>
        public static List<T> DataTableToList<T>(DataTable in_dTable)
        {
            List<T> lstRet = new List<T>();

            Type tMy = typeof(T);

            // Matching is done once per table rather than per row; DataColumnCollection.Contains
            // compares names without regard to case.
            List<PropertyInfo> lstInfo = new List<PropertyInfo>();
            foreach (PropertyInfo proInfo in tMy.GetProperties())
            {
                if (in_dTable.Columns.Contains(proInfo.Name)) {
                    lstInfo.Add(proInfo);
                }
                
            }

            foreach (DataRow dRow in in_dTable.Rows)
            {
                T row = DataRowToObject<T>(dRow, lstInfo);
                lstRet.Add(row);
            }

            return lstRet;
            
        }

        private static T DataRowToObject<T>(DataRow in_dDRow, List<PropertyInfo> in_listPinfo)
        {
            T t = Activator.CreateInstance<T>();

            foreach (PropertyInfo proInfo in in_listPinfo)
            {
                object value = in_dDRow[proInfo.Name];
                

                // Each value goes through ToString and TryParse, so a failed parse leaves the
                // property at its default: a decimal 3.5 in an int property gives "3.5", which
                // int.TryParse rejects, leaving 0. Types not listed, including bool?, are left
                // untouched.
                if (value == DBNull.Value) continue;

                if (proInfo.PropertyType == typeof(string)) {
                    proInfo.SetValue(t, value.ToString(), null);
                }else if (proInfo.PropertyType == typeof(int) || proInfo.PropertyType == typeof(int?)) {
                    int intTemp = 0;
                    if(int.TryParse(value.ToString(), out intTemp)) proInfo.SetValue(t, intTemp, null);                    
                }
                else if (proInfo.PropertyType == typeof(long) || proInfo.PropertyType == typeof(long?))
                {
                    long intTemp = 0;
                    if (long.TryParse(value.ToString(), out intTemp)) proInfo.SetValue(t, intTemp, null);
                }
                else if (proInfo.PropertyType == typeof(double) || proInfo.PropertyType == typeof(double?))
                {
                    double intTemp = 0;
                    if (double.TryParse(value.ToString(), out intTemp)) proInfo.SetValue(t, intTemp, null);
                }
                else if (proInfo.PropertyType == typeof(float) || proInfo.PropertyType == typeof(float?))
                {
                    float intTemp = 0;
                    if (float.TryParse(value.ToString(), out intTemp)) proInfo.SetValue(t, intTemp, null);
                }
                else if (proInfo.PropertyType == typeof(decimal) || proInfo.PropertyType == typeof(decimal?))
                {
                    decimal intTemp = 0m;
                    if (decimal.TryParse(value.ToString(), out intTemp)) proInfo.SetValue(t, intTemp, null);
                }
                else if (proInfo.PropertyType == typeof(bool))
                {
                    // bool.TryParse accepts only True or False text, so a numeric 1 from the
                    // database fails and the property stays false.
                    bool intTemp = false;
                    if (bool.TryParse(value.ToString(), out intTemp)) proInfo.SetValue(t, intTemp, null);
                }
            }

            return t;
        }
    }
}
