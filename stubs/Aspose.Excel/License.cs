// Stand-in for Aspose.Excel (not served): the licence check. No licence key exists here, so
// SetLicense always refuses, as the real one does without a valid key.
using System;
using System.IO;

namespace Aspose.Excel
{
    public class License
    {
        /// <summary>
        /// Throws: a missing file is reported as such, and any file found can't be verified
        /// without the vendor's key.
        /// </summary>
        public void SetLicense(string licenseName)
        {
            string path = Path.IsPathRooted(licenseName) ? licenseName : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, licenseName);
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("找不到许可文件", licenseName);
            }
            throw new InvalidOperationException("许可文件无效：没有可用于验证的许可密钥");
        }
    }
}
