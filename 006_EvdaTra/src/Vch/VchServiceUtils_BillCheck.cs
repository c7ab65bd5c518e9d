/*
 * Input checks for bill data. CheckIsDate, an extension method on object, accepts a DateTime or
 * anything Convert.ToDateTime can convert. GetControlLabel shortens a control caption to the text
 * before its first colon, with whitespace removed.
 */
using System;

namespace EvdaTra.Vch
{
    /// <summary>
    /// VchServiceHelp_BillCheck 的摘要说明
    /// </summary>
    public static class VchServiceUtils_BillCheck
    {

        /// <summary>
        /// 判断输入的单据数据信息是不是日期
        /// </summary>
        /// <param name="Value">要判断的日期</param>
        /// <returns>bool 成功 | 失败</returns>
        public static bool CheckIsDate(this object Value)
        {
            if (Value == null) return false;
            if (Value is DateTime) return true;

            try
            {
                // Other values go through Convert.ToDateTime; any exception, such as from
                // unparseable text or an unsupported type, yields false.
                DateTime dt = System.Convert.ToDateTime(Value);
                bool isDate = true;
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 获取控件标签文本：截去冒号及之后的部分，并去掉其中的空白字符
        /// </summary>
        /// <returns></returns>
        public static string GetControlLabel(string strLabel)
        {
            if (string.IsNullOrEmpty(strLabel)) return "";

            // Cuts at an ASCII colon, then at a full-width colon. A colon at index 0 is not cut,
            // because IndexOf must be greater than 0.
            if (strLabel.IndexOf(":") > 0) strLabel = strLabel.Substring(0, strLabel.IndexOf(":"));
            if (strLabel.IndexOf("：") > 0) strLabel = strLabel.Substring(0, strLabel.IndexOf("："));

            if (strLabel.Length > 0)
            {
                string strTemp = "";
                foreach (char C in strLabel)
                {
                    // Drops each character that trims to empty, so "单据 编号：" becomes "单据编号".
                    if (string.IsNullOrEmpty(C.ToString().Trim())) { continue; }
                    strTemp += C.ToString();
                }
                if (!string.IsNullOrEmpty(strTemp)) return strTemp;
            }
            // Reached when only whitespace remains, returning the cut text unchanged: "  :" gives
            // two spaces.
            return strLabel;
        }

    }
}
