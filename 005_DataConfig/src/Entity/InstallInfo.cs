/*
 * Gathers the installer's inputs: database server, login, password and database name, a ztName,
 * the program folder, and a title and description for each of steps 1 to 6. ConnectionString is
 * rebuilt from the four db fields on every read, so it always reflects their current values.
 */
namespace DataConfig.Entity
{
    class InstallInfo
    {
        public string dbServer;
        public string dbUserId;
        public string dbPassword;
        public string dbName;
        public string ztName;

        public string ProgramFolder { get; set; }
        public string ConnectionString
        {
            get
            {
                // Same format as SQLHelper.BuildConnectionString; ztName and ProgramFolder play no
                // part in it.
                return string.Format("Data Source={0};User ID={1};Password={2};Initial Catalog={3};Persist Security Info=True", dbServer, dbUserId, dbPassword, dbName);

            }
        }

        /// <summary>
        /// Fills only indexes 1 to 6; index 0 stays null, and until this method runs every entry is
        /// null.
        /// </summary>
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
        /// <summary>
        /// Seven slots so that steps can be indexed directly from 1 to 6.
        /// </summary>
        public string[] GuideTexts = new string[7];
        public string[] DescriptionTexts = new string[7];
    }
}
