/*
 * Extension methods that read typed values from a Hashtable or DataRow, trying Convert.ChangeType
 * first and a plain cast second, plus a reduction of a Guid to an Int64.
 */
using System;
using System.Collections;
using System.Data;

namespace EvdaTra.Common
{
    /// <summary>
    /// .NET 扩展功能
    /// </summary>
    public static class NETExtendFun
    {
        /// <summary> Guid 转换为Int64返回 </summary>
        /// <param name="guid">The guid.</param>
        /// <returns></returns>
        public static Int64 ToInt64(this Guid guid)
        {
            // Only the first 8 bytes of the array are used, so GUIDs that differ only in their
            // last 8 bytes give the same value.
            Byte[] bytes = guid.ToByteArray();
            return BitConverter.ToInt64(bytes, 0);
        }

        public static T GetValue<T>(this Hashtable in_hashtable, object in_key) {
            try
            {
                // ChangeType handles conversions such as the string "12" to the int 12; if it
                // throws, the plain cast is tried, and any exception from that cast reaches the
                // caller.
                return (T)Convert.ChangeType(in_hashtable[in_key], typeof(T));
            }
            catch (Exception)
            {
                return (T)in_hashtable[in_key];
            }
        }

        public static T GetValue<T>(this Hashtable in_hashtable, object in_key, T in_defalut)
        {
            // A missing key, or a value that neither ChangeType nor the cast can turn into T,
            // returns in_defalut.
            if (in_hashtable.ContainsKey(in_key))
            {
                try
                {
                    return (T)Convert.ChangeType(in_hashtable[in_key], typeof(T));
                }
                catch (Exception)
                {
                    try
                    {
                        return (T)in_hashtable[in_key];

                    }
                    catch (Exception)
                    {
                        return in_defalut;
                    }
                }
            }
            return in_defalut;
        }

        public static T GetValue<T>(this DataRow in_row, string in_key)
        {
            try
            {
                return (T)Convert.ChangeType(in_row[in_key], typeof(T));
            }
            catch (Exception)
            {
                return (T)in_row[in_key];
            }
        }

        public static T GetValue<T>(this DataRow in_row, string in_key, T in_defalut)
        {
            // DBNull returns in_defalut; a column name not in the table throws here, outside the
            // try blocks.
            if (in_row[in_key] != DBNull.Value)
            {
                try
                {
                    return (T)Convert.ChangeType(in_row[in_key], typeof(T));
                }
                catch (Exception)
                {
                   try
                    {
                        return (T)in_row[in_key];
                    }
                    catch (Exception)
                    {
                        return in_defalut;
                    }
                }
            }
            return in_defalut;
        }
    }
}
