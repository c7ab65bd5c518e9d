/*
 * Holds shared installer state: step captions, database and virtual-directory settings, and status
 * flags with their error messages. InitializeBaseInfo fills the caption arrays. ConnectionString
 * and InstallSuccess are computed from the public fields each time they are read, and isTop reads
 * the running application's version. The ERPProduct enum is declared alongside.
 */
using System;
using System.Windows.Forms;

namespace ConfigGuide.Entity
{
    internal class InstallInfo
    {
        public string title;
        public bool choisefile = true;
        public bool choisedatebase = true;
        public string producename { get { return "QQDZJJ"; } }
        public string QPver = "";
        public bool isTop
        {
            get
            {
                Version version = new Version(Application.ProductVersion);
                if (version.MinorRevision == 1) return true;
                else return false;
            }
        }
        public string innercode="9090";
        /// <summary>
        /// Both arrays have seven slots indexed by step; InitializeBaseInfo fills indexes 1 to 6
        /// and never index 0, so every entry is null until it runs.
        /// </summary>
        public string[] GuideTexts = new string[7];//窗体1处理文本
        public string[] DescriptionTexts = new string[7];//窗体2处理文本

        public void InitializeBaseInfo()
        {
            GuideTexts[1] = "数据库连接";
            GuideTexts[2] = "配置数据库信息";
            GuideTexts[3] = "虚拟目录信息";
            GuideTexts[4] = "确认配置信息";
            GuideTexts[5] = "正在配置";
            GuideTexts[6] = "配置完成";
            DescriptionTexts[1] = "请填写数据库用户连接信息";
            DescriptionTexts[2] = "配置数据库与公司信息";
            DescriptionTexts[3] = "虚拟目录名称如下";
            DescriptionTexts[4] = "即将开始配置工作";
            DescriptionTexts[5] = "";
            DescriptionTexts[6] = "";
        }
        public string ProgramFolder { get; set; }

        public string dbServer;
        public string dbUserId;
        public string dbPassword;
        public string dbName;
        public string ztName;

        public string vDirName;
        public int vDirPort;

        public string edition;

        /// <summary>
        /// Rebuilt on every read from dbServer, dbUserId, dbPassword and dbName, with null fields
        /// formatted as empty text; e.g. server "." and database "db1" give "Data Source=.;…Initial
        /// Catalog=db1;…".
        /// </summary>
        public string ConnectionString
        {
            get
            {
                return string.Format("Data Source={0};User ID={1};Password={2};Initial Catalog={3};Persist Security Info=True",
                 dbServer, dbUserId, dbPassword, dbName);
            }
        }

        public bool overwriteDatabase;

        private bool installSuccess = false;        //安装成功

        public bool noDataFile = false;
        public bool noLogFile = false;
        public bool databaseStatus = false;      //数据库属性状态
        public bool locationStatus = false;      //安装位置可操作状态

        public string databaseErrorMessage = string.Empty;
        public string locationErrorMessage = string.Empty;

        public bool dogStatus = false;      //加密锁状态
        public string dogErrorMessage = string.Empty;

        /// <summary>
        /// Depends only on databaseStatus and locationStatus, so it stays false until both have
        /// been set to true.
        /// </summary>
        public bool InstallSuccess
        {
            get
            {
                if (databaseStatus && locationStatus)
                {
                    return true;
                }
                return false;
            }
        }

    }

    /// <summary>
    /// The member names FuZhuangMuYing, FuZhuangNet, FuZhuangS, HHOnline, HuiHuang and QianFang
    /// match the Pluggable keys on the handler classes; None is the zero default.
    /// </summary>
    public enum ERPProduct
    {
        None,
        /// <summary>
        /// 分销通
        /// </summary>
        DRP,
        /// <summary>
        /// 恒慧 服务端
        /// </summary>
        HuiHuang,
        /// <summary>
        /// 分销端
        /// </summary>
        FenXiao,
        /// <summary>
        /// 服装NET
        /// </summary>
        FuZhuangNet,
        /// <summary>
        /// 服装母婴
        /// </summary>
        FuZhuangMuYing,
        /// <summary>
        /// 恒慧在线
        /// </summary>
        HHOnline,
        /// <summary>
        /// 服装单机
        /// </summary>
        FuZhuangS,
        /// <summary>
        /// 彩毛服务端
        /// </summary>
        CaiMao,
        /// <summary>
        /// 彩毛网络版
        /// </summary>
        CaiMaoNet,
        /// <summary>
        /// 千方ERP
        /// </summary>
        QianFang
    }
}
