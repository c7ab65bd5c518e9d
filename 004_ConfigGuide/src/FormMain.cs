/*
 * Runs a five-page setup wizard that gathers SQL Server login details, an account-set database,
 * and a site name and port, then configures the machine on a background worker. Steps 1 to 3 each
 * pass through a validator (FirstNext, SecondNext, ThirdNext). Each validator stores input in the
 * shared _install object and may replace the shared db connection, and the worker later reads
 * both. On the fourth Next the wizard moves to the progress page and starts the worker. The worker
 * writes the connection file and the upgrade INI entry, runs the SQL script, builds the IIS pool
 * and site, and adjusts ISAPI limits, auto-start, folder rights, a Windows service, IE zone values
 * and a desktop shortcut. Progress codes become status text, and completion reports success or the
 * stored error text and enables Finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.DirectoryServices;
using System.IO;
using System.ServiceProcess;
using System.Windows.Forms;
using ConfigGuide.Entity;
using ConfigGuide.Handlers;
using ConfigGuide.Util;
using IWshRuntimeLibrary;
using Microsoft.Win32;
using File = System.IO.File;
using Newtonsoft.Json;
using System.Security.AccessControl;
using Microsoft.Web.Administration;
using StructureMap;
using Utility = ConfigGuide.Util;
using System.Threading;

namespace ConfigGuide
{
    public partial class FormMain : Form
    {
        /// <summary>
        /// Current wizard page. It runs from 1 to 5 while the user navigates and reaches 6 only
        /// after the background work completes, when GuideTexts is indexed once more.
        /// </summary>
        private int _currentStepIndex = 0;
        /// <summary>
        /// Step numbers double as panel suffixes: step n shows the panel named "setup" + n, so
        /// renumbering steps means renaming panels.
        /// </summary>
        private const int START_STEP_INDEX = 1;
        /// <summary>
        /// The last step is the progress page. setSetupLb hides Next and Prev there and loops over
        /// panels only up to this value, so it never shows or hides setup6.
        /// </summary>
        private const int END_STEP_INDEX = 5;


        /// <summary>
        /// Section name under which the upgrade program's main.ini keeps the DALTETEC_APPS list.
        /// </summary>
        public const string INISection = "ALL";

        /// <summary>
        /// Connection used by the worker's UpdateDataBase. FirstNext points it at the handler's
        /// database, or at a fresh master connection after a per-entry error. SecondNext then
        /// replaces it with one built for the chosen database, so the script runs against whatever
        /// SecondNext set last.
        /// </summary>
        private SQLHelper db;

        /// <summary>
        /// Display suffix for the configured ERP edition, used in the summary label on step 4. An
        /// AppInfo.ERP value not listed here yields an empty string, which leaves that label ending
        /// in "- ".
        /// </summary>
        public string ErpName
        {
            get
            {
                if (AppInfo.ERP == ERPProduct.HuiHuang)
                {
                    return "辉煌版";
                }

                if (AppInfo.ERP == ERPProduct.FenXiao)
                {
                    return "分销版";
                }

                if (AppInfo.ERP == ERPProduct.DRP)
                {
                    return "DRP版";
                }

                if (AppInfo.ERP == ERPProduct.FuZhuangNet)
                {
                    return "服装NET版";
                }

                if (AppInfo.ERP == ERPProduct.FuZhuangMuYing)
                {
                    return "服装母婴版";
                }

                if (AppInfo.ERP == ERPProduct.HHOnline)
                {
                    return "辉煌ERP版";
                }

                if (AppInfo.ERP == ERPProduct.FuZhuangS)
                {
                    return "服装S版";
                }

                if (AppInfo.ERP == ERPProduct.CaiMao)
                {
                    return "财贸版";
                }

                if (AppInfo.ERP == ERPProduct.CaiMaoNet)
                {
                    return "财贸NET版";
                }

                if (AppInfo.ERP == ERPProduct.QianFang)
                {
                    return "千方百剂版";
                }

                return string.Empty;
            }
        }
        /// <summary>
        /// Account-set lists already read from a server, keyed by _install.ConnectionString as it
        /// stands after FirstNext stores the server, user, password and database name. Returning to
        /// step 1 with the same entries reuses the list instead of calling GetZhangTaos again. The
        /// stored list is unfiltered, so Valid runs again on each visit.
        /// </summary>
        Dictionary<string, List<ZhangTaoEntity>> zhangTaoCache = new Dictionary<string, List<ZhangTaoEntity>>();
        /// <summary>
        /// Shared wizard state: the step validators write into it and the worker methods read from
        /// it, so the worker sees only values stored before step 4.
        /// </summary>
        ConfigGuide.Entity.InstallInfo _install = new ConfigGuide.Entity.InstallInfo();


        /// <summary>
        /// Finish stays disabled until RunWorkerCompleted enables it. The click and worker handlers
        /// are attached here rather than in the designer part, so InitializeComponent has to run
        /// first.
        /// </summary>
        public FormMain()
        {
            InitializeComponent();

            // Becomes the physical path of the IIS site created in InstallVirtualDirectory.
            _install.ProgramFolder = Utilities.GetProgramFolder();

            _install.QPver = "";
            btnComplete.Enabled = false;

            this.btnPrev.Visible = false;
            btnNext.Click += new EventHandler(btnNext_Click);
            btnComplete.Click += new EventHandler(btnComplete_Click);
            this.btnPrev.Click += new EventHandler(btnPrev_Click);

            bgwWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(bgwWorker_DoWork);
            bgwWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(bgwWorker_RunWorkerCompleted);
            bgwWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(bgwWorker_ProgressChanged);

        }

        private void frmMain_Load(object sender, EventArgs e)
        {
            // setSetupLb reads GuideTexts and DescriptionTexts from _install, so they have to be
            // filled before the first call below.
            _install.InitializeBaseInfo();

            _currentStepIndex = START_STEP_INDEX;

            setSetupLb();

        }

        /// <summary>
        /// Shows the panel named "setup" plus the step number and hides the others. Panels setup1
        /// to setup5 must keep those names and stay direct children of the form, or Find(...)[0]
        /// throws. GuideTexts and DescriptionTexts need entries for every step from 1 to 5. On the last
        /// step Next and Prev are both hidden, so the background work cannot be started twice or
        /// abandoned midway.
        /// </summary>
        private void setSetupLb()
        {
            lblGuide.Text = _install.GuideTexts[_currentStepIndex];
            lblDescription.Text = _install.DescriptionTexts[_currentStepIndex];

            btnNext.Enabled = _currentStepIndex != END_STEP_INDEX;
            // On step 1 Prev is disabled but still visible, because the visibility test below
            // checks only for the last step.
            btnPrev.Enabled = _currentStepIndex != END_STEP_INDEX && _currentStepIndex != START_STEP_INDEX;

            btnNext.Visible = _currentStepIndex != END_STEP_INDEX;
            btnPrev.Visible = _currentStepIndex != END_STEP_INDEX;

            for (int i = 1; i <= END_STEP_INDEX; i++)
            {
                if (i == _currentStepIndex)
                {
                    Panel panel = this.Controls.Find("setup" + i, false)[0] as Panel;
                    panel.Visible = true;
                }
                else
                {
                    Panel panel = this.Controls.Find("setup" + i, false)[0] as Panel;
                    panel.Visible = false;
                }
            }
        }


        /// <summary>
        /// No lower bound is checked here. Step 1 disables Prev and the last step hides it, so the
        /// UI cannot push the index below START_STEP_INDEX. Going back keeps every value already
        /// stored in _install.
        /// </summary>
        private void btnPrev_Click(object sender, EventArgs e)
        {
            _currentStepIndex--;
            this.setSetupLb();
        }

        /// <summary>
        /// For steps 1 to 3 the index advances only when the validator returns true; a false return
        /// leaves both the page and the index unchanged. The progress page has no case because Next
        /// is hidden there.
        /// </summary>
        private void btnNext_Click(object sender, EventArgs e)
        {
            switch (_currentStepIndex)
            {
                #region 数据库连接服务器和账户信息
                case 1:
                    //第一步
                    if (!FirstNext()) return;
                    _currentStepIndex++;
                    break;
                #endregion

                #region 账套选择
                case 2:
                    //第二步
                    if (!SecondNext()) return;
                    _currentStepIndex++;
                    break;
                #endregion

                #region 管家婆系统配置
                case 3:
                    if (!ThirdNext()) return;
                    _currentStepIndex++;
                    break;
                #endregion

                #region 系统配置
                case 4:
                    //第四步
                    _currentStepIndex++;
                    // The page is refreshed before the worker starts, so Next and Prev are already
                    // hidden. The early return then skips the second refresh at the end of the
                    // method.
                    this.setSetupLb();
                    this.FourNext();

                    return;
                #endregion
            }
            this.setSetupLb();
        }

        /// <summary>
        /// 连接数据库
        /// </summary>
        /// <returns></returns>
        private bool FirstNext()
        {
            try
            {
                // Text is taken as typed, without trimming, so a value of only spaces passes the
                // empty checks below.
                _install.dbServer = Txt_ServerName.Text;
                _install.dbUserId = txtUser.Text;
                _install.dbPassword = txtPassword.Text;

                if (string.IsNullOrEmpty(_install.dbServer))
                {
                    MessageBox.Show("连接服务器名称不能为空", "注意", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                if (string.IsNullOrEmpty(_install.dbUserId))
                {
                    MessageBox.Show("数据库用户名不能为空", "注意", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                if (string.IsNullOrEmpty(_install.dbPassword))
                {
                    MessageBox.Show("数据库用户密码不能为空", "注意", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                // The handler is looked up in the StructureMap container by the enum name; for
                // example, ERPProduct.DRP resolves the instance registered as "DRP". A missing
                // registration throws and lands in the catch at the end.
                var erpHandler = ObjectFactory.GetNamedInstance<AErpHandler>(AppInfo.ERP.ToString());
                // Connects to master first. When TestConnection(true) returns false the step
                // simply stops, and this method shows no message of its own.
                db = erpHandler.Db = new SQLHelper(_install.dbServer, _install.dbUserId, _install.dbPassword, "master");
                if (!erpHandler.TestConnection(true))
                {
                    return false;
                }
                // db is read back from the handler after the test, and the database it names
                // becomes _install.dbName. That value also changes the cache key used below.
                db = erpHandler.Db;
                _install.dbName = db.Database;

                //sql版本
                string sqlVersion = db.Execute("SELECT @@VERSION AS sqlversion").Tables[0].Rows[0]["sqlversion"].ToString();
                // Takes the four characters that follow the product prefix. "Microsoft SQL Server
                // 2008 R2 (SP2) ..." yields "2008", which passes; "Microsoft SQL Server 2005 -
                // 9.00..." yields 2005, which is rejected. If those characters do not parse as a
                // number, the check is skipped.
                sqlVersion = sqlVersion.Substring(sqlVersion.IndexOf("Microsoft SQL Server ") + "Microsoft SQL Server ".Length, 4);
                int iSqlVersion;
                if (Int32.TryParse(sqlVersion, out iSqlVersion) && iSqlVersion > 0 && iSqlVersion < 2008)
                {
                    MessageBox.Show("系统检测到您输入的不是 SQL 2008 R2 及以上版本的数据库服务器，请确认！", "错误", MessageBoxButtons.OK,
                       MessageBoxIcon.Error);
                    return false;
                }

                List<ZhangTaoEntity> zhangTaoList;
                List<ZhangTaoEntity> cachedZhangTaoList;

                if (zhangTaoCache.TryGetValue(_install.ConnectionString, out cachedZhangTaoList))
                {
                    zhangTaoList = cachedZhangTaoList;
                }
                else
                {
                    zhangTaoList = erpHandler.GetZhangTaos();
                }

                // An empty list stops the step here, before the grid is touched, so the grid keeps
                // its earlier content.
                if (zhangTaoList.Count == 0)
                {
                    MessageBox.Show("没有检测到管家婆ERP账套信息，请先安装配置管家婆软件", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                var list = new DataTable();
                list.Columns.Add("dbname");
                list.Columns.Add("fullname");
                // Entries that Valid rejects are left out of the grid. An exception for one entry
                // is logged, skips only that entry and replaces db with a new master connection,
                // and the loop then continues with the same handler.
                foreach (ZhangTaoEntity entity in zhangTaoList)
                {
                    try
                    {
                        if (!erpHandler.Valid(entity))
                        {
                            continue;
                        }

                        DataRow dr = list.NewRow();
                        dr["dbname"] = entity.Database;
                        dr["fullname"] = entity.Name;
                        list.Rows.Add(dr);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error($"加载数据库[{entity.Database}]发生错误,已跳过", ex);
                        db = new SQLHelper(_install.dbServer, _install.dbUserId, _install.dbPassword, "master");
                    }
                }

                // Column order comes from the DataTable: column 0 is the database name and column
                // 1 the display name. SecondNext reads Cells[0] and Cells[1] by that order.
                zhangTaoGrid.DataSource = list;
                zhangTaoGrid.Columns[0].HeaderText = "数据库名";
                zhangTaoGrid.Columns[0].Width = 175;
                zhangTaoGrid.Columns[1].HeaderText = "账套名称";
                zhangTaoGrid.Columns[1].Width = 175;
                // The list is cached only after the grid is filled. A server that yields no
                // account sets, or one that threw earlier in this method, is read again on the
                // next attempt.
                zhangTaoCache[_install.ConnectionString] = zhangTaoList;
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("加载账套信息失败!", ex);
                MessageBox.Show("加载账套信息失败!" + Environment.NewLine + ex.Message, "错误", MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// 选择账套
        /// </summary>
        /// <returns></returns>
        private bool SecondNext()
        {
            // MultiSelect is off and selection is by full row, so the loop below normally finds
            // one selected row. If several were selected, the values of the last one remain.
            if (zhangTaoGrid.SelectedRows.Count == 0)
            {
                MessageBox.Show("请选择账套！\n", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            else
            {
                for (int i = 0; i < zhangTaoGrid.Rows.Count; i++)
                {
                    if (zhangTaoGrid.Rows[i].Selected)
                    {
                        // These two values feed ConnectionString, the summary labels and the
                        // database-name substitution in the SQL script.
                        _install.dbName = zhangTaoGrid.Rows[i].Cells[0].Value.ToString();
                        _install.ztName = zhangTaoGrid.Rows[i].Cells[1].Value.ToString();

                        //重新连接管家婆数据库

                        db = new SQLHelper(_install.ConnectionString);
                        db.TestConnection(true);
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// 管家婆系统配置
        /// </summary>
        /// <returns></returns>
        private bool ThirdNext()
        {
            //显示安装的版本
            //显示网站名称
            //显示端口号
            labelVersion.Text = $"安装版本：全渠道业务同步中心 - {ErpName}";
            // The summary labels are filled before the checks below and use the untrimmed text, so
            // they show what was typed even when validation then fails.
            labelSiteName.Text = "网站名称：" + txtVDName.Text;
            labelPort.Text = "网站端口：" + txtVDPort.Text;
            labelDbName.Text = "数据库名：" + _install.dbName;
            labelCom.Text = "账套名称：" + _install.ztName;

            // The trimmed name is stored and later serves as app pool name, site name, INI entry
            // name and shortcut suffix.
            string vDirName = txtVDName.Text.Trim();
            if (vDirName.Length == 0)
            {
                MessageBox.Show("网站名称不能为空", "注意", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            _install.vDirName = vDirName;

            string vDirPortString = txtVDPort.Text.Trim();
            if (string.IsNullOrWhiteSpace(vDirPortString))
            {
                MessageBox.Show("网站端口不能为空", "注意", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            try
            {
                // Only the numeric form is checked. "9527" gives 9527; "95a7" throws
                // FormatException and "99999999999" throws OverflowException, and both are
                // reported as non-numeric.
                _install.vDirPort = Convert.ToInt32(vDirPortString);
            }
            catch (Exception ex)
            {
                Logger.Error($"网站端口[{vDirPortString}]转换为数值型失败", ex);
                MessageBox.Show("网站端口只能是数值类型", "注意", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            //检测IIS是否安装
            if (!CheckIISIsInstall())
            {
                MessageBox.Show("本机上没有安装IIS,请确认！", "注意", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns at once. The work runs on a thread-pool thread and reports back through
        /// ProgressChanged and RunWorkerCompleted.
        /// </summary>
        private void FourNext()
        {
            bgwWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs off the UI thread. ok combines only UpdateDataBase, InstallVirtualDirectory and
        /// SetAutoStartProvider; the other calls do not feed it. An exception that reaches the
        /// catch, such as the one WriteIni rethrows, skips the remaining steps and leaves e.Result
        /// null, which RunWorkerCompleted treats as not finished.
        /// </summary>
        private void bgwWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {

            try
            {


                // 0x0a is 10, which ProgressChanged maps to the database configuration message.
                // Reports go 10, 40, 20, 30, so the status text shows configuring database,
                // upgrading database, installing site, then configuring IIS.
                bgwWorker.ReportProgress(0x0a);

                Thread.Sleep(500);

                BuildDBConfigFile();        //配置数据文件

                WriteIni();                 //写入升级程序配置文件

                bgwWorker.ReportProgress(40);

                Thread.Sleep(500);

                // db here is the connection SecondNext built for the chosen database.
                bool ok = UpdateDataBase();           //更新数据库

                bgwWorker.ReportProgress(20);

                // 0x1f4 is 500, the same half-second pause used after the other reports.
                Thread.Sleep(0x1f4);

                // The site must be committed before SetAutoStartProvider runs, because that method
                // looks the site up by name and throws if it is missing.
                ok &= InstallVirtualDirectory();      //安装虚拟目录
                StartIsApiAndCGI();             //启动isapi和cgi
                // &= on bool does not short-circuit, so this call runs even when earlier steps
                // returned false. StartIsApiAndCGI has no result and does not affect ok.
                ok &= SetAutoStartProvider();             //自动设置启动任务


                bgwWorker.ReportProgress(30);
                Thread.Sleep(500);

                // The results of these four calls are not used. AddEveryOneLimitToTemp and
                // StartDotNetStateService have no try of their own, so an exception from either
                // skips the rest and goes to the catch.
                AddEveryOneLimitToTemp();
                StartDotNetStateService();
                SetIESecurity();
                CreateStartShortcut();
                // Set only when every step above ran without an exception reaching the catch.
                e.Result = ok;
            }
            catch (Exception ex)
            {
                Logger.Error("未处理的异常信息", ex);
                MessageBox.Show(ex.Message);
            }

        }
        private void BuildDBConfigFile()
        {
            // Writes ConnectionString to bin\DBConfig.bat under the program folder in the system
            // default ANSI code page, with each byte XORed with 0x80, which flips its top bit: 'S'
            // (0x53) is stored as 0xD3. Applying the same XOR and the same encoding restores the
            // text. FileMode.Create replaces any existing file. Failures are only logged, so the
            // install continues.
            try
            {
                string dir = Utilities.GetProgramFolder();
                string dbConfigFilePath = Path.Combine(dir, @"bin\DBConfig.bat");
                using (FileStream fs = new FileStream(dbConfigFilePath, FileMode.Create))
                {
                    var bytes = System.Text.Encoding.Default.GetBytes(_install.ConnectionString);
                    for (int i = 0; i < bytes.Length; i++)
                    {
                        var c = bytes[i];
                        bytes[i] = (byte)(c ^ 0x80);
                    }

                    fs.Write(bytes, 0, bytes.Length);
                    fs.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.Error("写入数据库连接字符串文件发生错误", ex);
            }
        }

        /// <summary>
        /// Appends this site to the DALTETEC_APPS JSON list in the upgrade program's main.ini. Local.ini
        /// in the application folder must exist and name that folder under TOLLPATH/UPGRADE_PATH,
        /// otherwise an exception ends the install.
        /// </summary>
        private void WriteIni()
        {
            try
            {
                // Local.ini is read from the application folder, while DBConfig.bat goes under the
                // program folder; they come from different helpers.
                string file = Path.Combine(Utilities.GetApplicationFolder(), "Local.ini");
                if (!File.Exists(file))
                {
                    throw new Exception("升级程序安装失败，请重新安装程序");
                }

                string upgradeDir = IniHelper.INIGetStringValue(file, "TOLLPATH", "UPGRADE_PATH", string.Empty);
                if (string.IsNullOrWhiteSpace(upgradeDir))
                {
                    throw new Exception("升级程序安装失败，请重新安装程序");
                }

                string iniFile = Path.Combine(upgradeDir, "main.ini");
                string jsonString = IniHelper.INIGetStringValue(iniFile, INISection, "DALTETEC_APPS", string.Empty);
                string vDirName = _install.vDirName;
                string name = _install.vDirName;
                // A missing or empty DALTETEC_APPS value deserializes to null and starts a new list.
                // Nothing removes an earlier entry, so running the wizard twice with the same name
                // lists the site twice.
                List<DaltetecApp> apps = JsonConvert.DeserializeObject<List<DaltetecApp>>(jsonString) ?? new List<DaltetecApp>();
                // The app name, pool name and virtual directory name all get vDirName.
                // DirectoryPath is the program folder, matching the site's physical path.
                DaltetecApp app = new DaltetecApp();
                app.WebAppName = name;
                app.AppPoolName = vDirName;
                app.DirectoryPath = Utilities.GetProgramFolder();
                app.VirDirName = name;
                apps.Add(app);
                // The whole list is written back as one JSON value, so earlier entries keep the
                // order in which they were read.
                IniHelper.INIWriteValue(iniFile, INISection, "DALTETEC_APPS", JsonConvert.SerializeObject(apps));
            }
            catch (Exception ex)
            {
                Logger.Error("写入main.ini文件发生错误", ex);
                // Rethrowing sends control to DoWork's catch, so the database update and all IIS
                // steps are skipped.
                throw ex;
            }
        }
        private bool UpdateDataBase()
        {
            // Runs UpdateDataBase.sql from the application folder against db, after GetSqlList
            // splits it into batches with the database name substituted. Returns false with a
            // message when the file is missing, cannot be read, or the run throws; otherwise it
            // returns whatever ExecuteSqlList reports.
            try
            {
                string dbFile = Path.Combine(Utilities.GetApplicationFolder(), "UpdateDataBase.sql");
                if (!File.Exists(dbFile))
                {
                    MessageBox.Show("数据库脚本不存在，请确认安装正确");
                    return false;
                }

                var list = GetSqlList(dbFile, _install.dbName);
                if (list == null)
                {
                    MessageBox.Show("数据库升级脚本不存在，请确认安装正确");
                    return false;
                }

                return db.ExecuteSqlList(list);
            }
            catch (Exception ex)
            {
                Logger.Error("执行数据库脚本发生错误", ex);
                MessageBox.Show("执行数据库脚本发生错误");
                return false;
            }
        }
        public static ArrayList GetSqlList(string targetdir, string dbname)
        {
            // Splits a script file into batches at GO separator lines. Lines are read in the
            // system default encoding, and each kept line gets "\r\n". Example with dbname "Acc":
            // the lines "USE [kms]", "GO", "", "SELECT 1" give two batches, "USE [Acc]\r\n" and
            // "SELECT 1\r\n". Returns null when the file cannot be read.
            var ErrorList = new ArrayList();
            try
            {
                FileInfo item = new FileInfo(targetdir);
                string wkStr = "";
                string temp = "";
                // Doubles closing brackets so the name stays one bracketed identifier: "a]b"
                // becomes "[a]]b]". A null dbname gives null here, and the replacement below then
                // writes "[]".
                string quotedName = dbname == null ? null : dbname.Replace("]", "]]");
                StreamReader sr; sr = new StreamReader(targetdir, System.Text.Encoding.Default);
                while (sr.Peek() > -1)
                {
                    temp = sr.ReadLine();

                    // Every literal "[kms]" in a line is replaced, not only those in USE
                    // statements.
                    temp = temp.Replace("[kms]", "[" + quotedName + "]");

                    // Only truly empty lines are dropped; a line of spaces is kept as part of the
                    // batch.
                    if (temp == "")
                    {
                    }
                    else
                    {
                        // Only "GO" and "go" count as separators after trimming; "Go" or "GO 5"
                        // stay in the batch as plain text.
                        if (temp.Trim() != "GO" && temp.Trim() != "go")
                        {
                            wkStr += temp;
                            wkStr += "\r\n";
                        }
                        else
                        {
                            // Added even when empty, so two separators in a row produce an empty
                            // batch.
                            ErrorList.Add(wkStr);
                            wkStr = "";
                        }
                    }
                }
                sr.Close();

                // Text after the last separator becomes a final batch, so a script need not end
                // with GO.
                if (!string.IsNullOrEmpty(wkStr))
                {
                    ErrorList.Add(wkStr);
                }
                return ErrorList;
            }
            catch (Exception ex)
            {
                Logger.Error("读取SQL脚本文件内容时发生错误", ex);
                return null;
            }
        }
        private bool CheckIISIsInstall()
        {
            // IIS counts as installed when HKLM\SOFTWARE\Microsoft\InetStp exists and holds at
            // least one value. Nothing else about the key is checked.
            RegistryKey softKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\InetStp");
            if (softKey == null || softKey.ValueCount < 1)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// 安装虚拟目录
        /// </summary>
        /// <returns></returns>
        private bool InstallVirtualDirectory()
        {
            try
            {
                // An existing pool and site with the same name are removed and rebuilt, so a rerun
                // replaces earlier settings. All changes land in one CommitChanges, so a throw
                // before it leaves IIS unchanged. On failure locationErrorMessage is set for the
                // completion text.
                ServerManager serverManager = new ServerManager();


                ApplicationPool appPool = serverManager.ApplicationPools.FirstOrDefault(x => x.Name == _install.vDirName);
                if (appPool != null)
                {
                    serverManager.ApplicationPools.Remove(appPool);
                }

                Site webSite = serverManager.Sites.FirstOrDefault(x => x.Name == _install.vDirName);
                if (webSite != null)
                {
                    serverManager.Sites.Remove(webSite);
                }

                appPool = serverManager.ApplicationPools.Add(_install.vDirName);
                appPool.ManagedRuntimeVersion = "v4.0";
                // Set through raw attributes: 32-bit worker processes on 64-bit Windows, the
                // integrated pipeline, and a pool that starts with the service instead of on the
                // first request.
                appPool.SetAttributeValue("enable32BitAppOnWin64", true);
                appPool.SetAttributeValue("managedPipelineMode", "Integrated");
                appPool.SetAttributeValue("startMode", "AlwaysRunning");
                // 1440 minutes is 24 hours between scheduled recycles. An idle timeout of zero
                // keeps the worker process from shutting down when idle.
                appPool.Recycling.PeriodicRestart.Time = TimeSpan.FromMinutes(1440);
                appPool.ProcessModel.IdleTimeout = TimeSpan.FromMinutes(0);
                appPool.ProcessModel.IdentityType = ProcessModelIdentityType.LocalSystem;


                // The site is named vDirName and serves ProgramFolder over HTTP on vDirPort.
                // Applications[0] is the root application created with it.
                webSite = serverManager.Sites.Add(_install.vDirName, _install.ProgramFolder, _install.vDirPort);
                webSite.Applications[0].ApplicationPoolName = appPool.Name;
                serverManager.CommitChanges();

                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("设置IIS虚拟目录发生错误", ex);
                _install.locationErrorMessage = "虚拟目录未设置成功";

                return false;
            }
        }

        /// <summary>
        /// 启动所有的isapi和cgi
        /// </summary>
        private void StartIsApiAndCGI()
        {
            try
            {
                // Sets allowed=true on ISAPI/CGI restriction entries whose description equals
                // exactly one of the two ASP.NET v4.0 strings; other entries stay as they are. If
                // any read attribute is missing, ToString throws; the error is logged and nothing
                // is committed. The outcome does not affect the worker's result.
                using (ServerManager mgr = new ServerManager())
                {
                    Configuration rootConfig = mgr.GetApplicationHostConfiguration();
                    ConfigurationSection section = rootConfig
                        .GetSection("system.webServer/security/isapiCgiRestriction");
                    ConfigurationElementCollection coll = section.GetCollection();
                    foreach (ConfigurationElement configEle in coll)
                    {
                        string path = configEle["path"].ToString();
                        string allowed = configEle["allowed"].ToString();
                        string description = configEle["description"].ToString();
                        string groupId = configEle["groupId"].ToString();
                        if (description == "ASP.NET v4.0.30319" || description == "ASP.NET v4.0.30319(32 - bit)")
                        {
                            configEle["allowed"] = true;
                        }
                    }
                    mgr.CommitChanges();
                }
            }
            catch (Exception ex)
            {
                Logger.Error("启用ISAPI和CGI限制发生错误", ex);
            }
        }

        private static ConfigurationElement FindElement(ConfigurationElementCollection collection, string elementTagName,
            params string[] keyValues)
        {
            // Returns the first element whose tag name matches, ignoring case, and whose
            // attributes match every name/value pair in keyValues, also ignoring case; returns
            // null if none match. Pairs are read two at a time, so an odd count throws when the
            // last name has no value. A null attribute value matches only a null expected value.
            foreach (ConfigurationElement element in collection)
            {
                if (String.Equals(element.ElementTagName, elementTagName,
                    StringComparison.OrdinalIgnoreCase))
                {
                    bool matches = true;

                    for (int i = 0; i < keyValues.Length; i += 2)
                    {
                        object o = element.GetAttributeValue(keyValues[i]);
                        string value = null;
                        if (o != null)
                        {
                            value = o.ToString();
                        }

                        if (!String.Equals(value, keyValues[i + 1], StringComparison.OrdinalIgnoreCase))
                        {
                            matches = false;
                            break;
                        }
                    }
                    if (matches)
                    {

                        return element;
                    }

                }
            }
            return null;
        }

        /// <summary>
        /// 设置自动启动任务
        /// </summary>
        /// <returns></returns>
        private bool SetAutoStartProvider()
        {
            try
            {
                // Adds or refreshes a global auto-start provider with a fixed name and type. Then
                // it turns on auto-start and preload for the root application of the site named
                // vDirName and points it at that provider. A new ServerManager reads the
                // configuration afresh, so it sees what InstallVirtualDirectory committed. A
                // failure overwrites any earlier locationErrorMessage.
                using (ServerManager mgr = new ServerManager())
                {
                    Configuration rootConfig = mgr.GetApplicationHostConfiguration();

                    ConfigurationSection serviceAutoStartProvidersSection =
                        rootConfig.GetSection(@"system.applicationHost/serviceAutoStartProviders");
                    ConfigurationElementCollection serviceAutoStartProvidersCollection =
                        serviceAutoStartProvidersSection.GetCollection();

                    ConfigurationElement addElement = FindElement(serviceAutoStartProvidersCollection, "add",
                        new string[] {"name", "QQDZJJ"});
                    if (addElement == null)
                    {
                        addElement = serviceAutoStartProvidersCollection.CreateElement("add");
                        addElement["name"] = "QQDZJJ";
                        addElement["type"] = "SellaTix.ProcessHostPreloadClient,SellaTix";
                        serviceAutoStartProvidersCollection.Add(addElement);
                    }
                    else
                    {
                        // An existing entry with that name gets the same type written again, so
                        // reruns leave a single entry.
                        addElement["name"] = "QQDZJJ";
                        addElement["type"] = "SellaTix.ProcessHostPreloadClient,SellaTix";
                    }

                    ConfigurationSection webSite =
                        rootConfig.GetSection("system.applicationHost/sites");
                    ConfigurationElementCollection webSiteCollection = webSite.GetCollection();
                    ConfigurationElement siteAddElement = FindElement(webSiteCollection, "site",
                        new string[] {"name", _install.vDirName});
                    // Throws when InstallVirtualDirectory did not create the site; the catch then
                    // records locationErrorMessage.
                    if (siteAddElement == null)
                        throw new InvalidOperationException("Element not found!");
                    // The root application is found by path "/", the one created together with the
                    // site.
                    ConfigurationElementCollection siteAddElementCollection = siteAddElement.GetCollection();
                    ConfigurationElement siteApplicationElement =
                        FindElement(siteAddElementCollection, "application", new string[] {"path", "/"});
                    if (siteApplicationElement == null)
                        throw new InvalidOperationException("Element not found!");
                    siteApplicationElement["serviceAutoStartEnabled"] = true;
                    siteApplicationElement["preloadEnabled"] = true;
                    siteApplicationElement["serviceAutoStartProvider"] = "QQDZJJ";

                    mgr.CommitChanges();
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("(站点自动同步设置失败，请联系代理商) 设置程序预加载发生异常", ex);
                _install.locationErrorMessage = "站点自动同步设置失败，请联系代理商";
                return false;
            }

        }

        /// <summary>
        /// 更改安全性目录
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <param name="account">账户名称
        /// example
        /// Machine/MachineName
        /// Inter\UserName
        /// Everyone
        /// </param>
        /// <param name="rights">FileSystemRights.Read
        /// 权限类型
        ///  Read读取
        ///  FullControl完全控制
        /// </param>
        /// <param name="controlType">AccessControlType
        /// Allow允许访问
        /// Deny拒绝访问
        /// </param>
        /// <returns></returns>
        private static bool AddFileSecurity(string fileName, string account, FileSystemRights rights, AccessControlType controlType,
            InheritanceFlags inheritance = InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit)
        {
            // Only directories are handled; a file path or missing folder returns false and
            // changes nothing. Reading or writing the access control can throw, and no caller in
            // this class catches it.
            if (!Directory.Exists(fileName))
                return false;

            //添加访问权限
            var dSecurity = Directory.GetAccessControl(fileName);
            // By default container and object inheritance carry the rule to the subfolders and files
            // inside. AddAccessRule merges with existing rules rather than replacing them.
            var accessRule = new FileSystemAccessRule(account, rights, inheritance,
       PropagationFlags.None, controlType);
            dSecurity.AddAccessRule(accessRule);
            // Nothing changes on disk until this call writes the updated rules back.
            Directory.SetAccessControl(fileName, dSecurity); //通过

            return true;
        }

        public static bool AddEveryOneLimitToTemp()
        {
            //添加权限
            //取得系统盘符
            var sysPath = Environment.SystemDirectory;
            // The Windows folder is the parent of the system folder; for example
            // "C:\Windows\System32" gives "C:\Windows" and then "C:\Windows\Temp". The method
            // returns true whatever AddFileSecurity reports. Everyone may make files and folders
            // in Temp and its subfolders, but not open or change what others made there.
            var windowPath = sysPath.Substring(0, sysPath.LastIndexOf('\\'));
            var userTemp = windowPath + "\\Temp";
            // Inheritance here is ContainerInherit alone, so the rule is copied to subfolders but
            // not to files.
            AddFileSecurity(userTemp, "Everyone", FileSystemRights.Traverse | FileSystemRights.CreateFiles | FileSystemRights.CreateDirectories,
                AccessControlType.Allow, InheritanceFlags.ContainerInherit);
            return true;
        }

        public static bool StartDotNetStateService()
        {
            // A missing Start value means the service has no registry entry; the method then
            // returns false without touching anything. Any Start value other than 2 triggers sc
            // config to set automatic start. A stopped or stopping service is then started and a
            // paused or pausing one resumed, without waiting for the new state. Exceptions are not
            // caught here.
            const string aspnetState = @"SYSTEM\CurrentControlSet\services\aspnet_state";
            object aspnetStateValue = RegistryKeyUtils.GetLMKeyValue(aspnetState, "Start");
            if (aspnetStateValue == null)
                return false;
            // The cast expects a DWORD value; a value of another type throws InvalidCastException.
            int iSperir = (int)aspnetStateValue;
            if (iSperir != 2)
            {
                RunCMD("sc config aspnet_state start= auto");
            }

            ServiceController sc = new ServiceController("aspnet_state");
            //刷新服务的状态 
            sc.Refresh();
            if (sc.Status.Equals(ServiceControllerStatus.Stopped) || sc.Status.Equals(ServiceControllerStatus.StopPending))
            {
                sc.Start();
                return true;
            }
            if (sc.Status.Equals(ServiceControllerStatus.Paused) || sc.Status.Equals(ServiceControllerStatus.PausePending))
            {
                sc.Continue();
                return true;
            }
            return true;
        }
        /// <summary>
        /// 设置IE的安全选项
        /// </summary>
        /// <returns></returns>
        public static bool SetIESecurity()
        {
            // Writes a fixed set of values into zone 3 under the current user's Internet Settings,
            // so only the account running the wizard is affected. The loop runs once, with i = 3,
            // and skips a missing zone key. Returns true unless opening or writing the key throws.
            const string path = "Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings\\Zones";

            for (int i = 3; i <= 3; i++)
            {
                string path1 = string.Format(@"{0}\{1}", path, i);
                RegistryKey key = Registry.CurrentUser.OpenSubKey(path1, true);
                if (key == null)
                    continue;

                key.SetValue("1001", 1);
                key.SetValue("1004", 3);
                key.SetValue("1200", 0);
                key.SetValue("1201", 3);
                key.SetValue("1206", 3);
                key.SetValue("1207", 0);
                key.SetValue("1208", 0);
                key.SetValue("1209", 3);
                key.SetValue("120A", 3);
                key.SetValue("120B", 0);
                key.SetValue("1400", 0);
                key.SetValue("1402", 0);
                key.SetValue("1405", 0);
                key.SetValue("1406", 3);
                key.SetValue("1407", 1);
                key.SetValue("1408", 0);
                key.SetValue("1409", 0);
                key.SetValue("1601", 0);
                key.SetValue("1604", 0);
                key.SetValue("1605", 0);
                key.SetValue("1606", 0);
                key.SetValue("1607", 3);
                key.SetValue("1608", 0);
                key.SetValue("1609", 1);
                key.SetValue("160A", 0);
                key.SetValue("1800", 1);
                key.SetValue("1802", 0);
                key.SetValue("1803", 0);
                key.SetValue("1804", 1);
                key.SetValue("1806", 1);
                key.SetValue("1809", 0);
                key.SetValue("180B", 1);
                key.SetValue("1A00", 0x00020000);
                key.SetValue("1A02", 0);
                key.SetValue("1A03", 0);
                key.SetValue("1A04", 3);
                key.SetValue("1A05", 1);
                key.SetValue("1A06", 0);
                key.SetValue("1A10", 1);
                key.SetValue("1C00", 0x00010000);
                key.SetValue("2000", 0);
                key.SetValue("2001", 0);
                key.SetValue("2004", 0);
                key.SetValue("2005", 0);
                key.SetValue("2007", 0x00010000);
                key.SetValue("2100", 0);
                key.SetValue("2101", 0);
                key.SetValue("2102", 3);
                key.SetValue("2103", 0);
                key.SetValue("2104", 0);
                key.SetValue("2105", 0);
                key.SetValue("2106", 0);
                key.SetValue("2200", 3);
                key.SetValue("2201", 3);
                key.SetValue("2300", 1);
                key.SetValue("2301", 0);
                key.SetValue("2400", 0);
                key.SetValue("2401", 0);
                key.SetValue("2402", 0);
                key.SetValue("2500", 0);
                key.SetValue("2600", 0);
                key.SetValue("2700", 0);
                key.SetValue("Flags", 0x47);
                key.SetValue("MinLevel", 0x00010400);
                key.SetValue("CurrentLevel", 0x00011000);
                // These three names are written a second time, and the later write wins: "2200"
                // ends at 0 rather than the 3 set above, while "1803" and "1604" stay at 0.
                key.SetValue("1803", 0);
                key.SetValue("1604", 0);
                key.SetValue("2200", 0);
            }
            return true;
        }

        /// <summary>
        /// 创建桌面快捷方式
        /// </summary>
        private void CreateStartShortcut()
        {
            try
            {
                string strDesktop = string.Format(@"{0}", Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
                if (!Directory.Exists(strDesktop))
                {
                    Directory.CreateDirectory(strDesktop);
                }

                WshShell shell = new WshShell();

                IWshShortcut lnk = (IWshShortcut)shell.CreateShortcut(strDesktop + "\\全渠道业务同步中心" + _install.vDirName + ".lnk");
                lnk.TargetPath = string.Format(@"http://localhost:{0}/Default.gspx", _install.vDirPort);
                lnk.WorkingDirectory = "";
                lnk.WindowStyle = 1;
                lnk.Description = _install.title;
                lnk.IconLocation = Environment.GetFolderPath(Environment.SpecialFolder.System) + @"\url.dll,0";

                lnk.Save();
            }
            catch (Exception ex)
            {
                Logger.Error("创建桌面快捷方式发生错误", ex);
                Utilities.ShowAlert(string.Format("创建桌面快捷方式发生错误:{0}", ex.Message));
            }
        }

        private void btnComplete_Click(object sender, EventArgs e)
        {
            // Finish is enabled only in RunWorkerCompleted, so the app exits only after the worker
            // has finished.
            System.Windows.Forms.Application.Exit();
        }

        private void bgwWorker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            // Raised on the UI thread, so labels can be set directly. Codes not listed, including
            // 0, clear the message.
            switch (e.ProgressPercentage)
            {
                case 10:
                    ShowMessage("正在配置数据库...");
                    break;
                case 20:
                    ShowMessage("正在安装虚拟目录...");
                    break;
                case 30:
                    ShowMessage("正在配置IIS...");
                    break;
                case 40:
                    ShowMessage("正在升级数据库...");
                    break;
                default:
                    ShowMessage("");
                    break;
            }
        }

        private void ShowMessage(string message)
        {
            labelMessage.Text = message;
        }

        private void bgwWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // Moves to index 6, one past END_STEP_INDEX, so GuideTexts needs that entry. setSetupLb
            // is not called, so panel 5 stays visible.
            lblGuide.Text = _install.GuideTexts[++_currentStepIndex];
            // e.Result is null when DoWork's catch ran, and that leads to the failure text.
            // locationErrorMessage is set only by the IIS steps, so a failure from the database
            // script alone shows whatever it held before.
            if (e.Result is bool && (bool)e.Result)
                ShowMessage("网站配置完成...");
            else
                ShowMessage("网站配置未完成：" + _install.locationErrorMessage);
            btnComplete.Enabled = true;
        }

        /// <summary>
        /// 复制文件
        /// </summary>
        private void copyfile()
        {
            // Copies folder trees from the application folder's X86 or X64 subfolders into system
            // folders and into Program\bin. The X64\system32 tree is first copied into the system
            // folder and into its parent, for example "C:\Windows\System32" and "C:\Windows". When
            // Distinguish64or32System returns "64", the sources switch to the X64 trees. The
            // system-file target then becomes SysWOW64 beside the system folder, which also
            // receives X64\SysWOW64.
            string dir = Utilities.GetApplicationFolder();
            string sourceBinPath = Path.Combine(dir, @"X86\bin");
            string sourceSysFilesPath = Path.Combine(dir, @"X86\system32");//x86下的所有文件复制到system32和program\bin
            string system64Path = Path.Combine(dir, @"X64\system32");
            string syswow64Path = Path.Combine(dir, @"X64\SysWOW64");
            string sysIs64or32 = FormMain.Distinguish64or32System();//判断是32还是64系统
            string targetSysPath = Environment.SystemDirectory;//32位系统下是system，64下是SysWOW64

            Copy(system64Path, targetSysPath); //这里x64下是执行regsvr32.exe的文件，32位下请注释掉  
            Copy(system64Path, System.IO.Directory.GetParent(Environment.SystemDirectory).ToString());//复制到32位下的system32下面

            if (sysIs64or32 == "64")
            {
                sourceBinPath = Path.Combine(dir, @"X64\bin");
                sourceSysFilesPath = Path.Combine(dir, @"X64\system32");

                targetSysPath = string.Format(@"{0}\SysWOW64", System.IO.Directory.GetParent(Environment.SystemDirectory));
                Copy(syswow64Path, targetSysPath);
            }


            // Program\bin has to exist already if the source has files at its top level, because
            // Copy creates only subfolders.
            Copy(sourceBinPath, Path.Combine(dir, @"Program\bin"));
            Copy(sourceSysFilesPath, targetSysPath);
        }

        private void SetIISPoolIdentity()
        {
            // Chooses the IIS API by the major file version of inetinfo.exe, or of w3wp.exe when
            // that is absent, under system32\inetsrv. Below version 7 it writes
            // AppPoolIdentityType 0 on the metabase pool container and on every pool through ADSI.
            // From 7 on it sets the pool defaults and every existing pool to LocalSystem through
            // ServerManager. Failures are logged and shown in a message box.
            try
            {
                string inetsrv = Path.Combine(Path.GetDirectoryName(Environment.SystemDirectory), @"system32\inetsrv");
                string filePath = Path.Combine(inetsrv, "inetinfo.exe");
                if (!File.Exists(filePath))
                {
                    filePath = Path.Combine(inetsrv, "w3wp.exe");
                }
                // If w3wp.exe is missing as well, this call throws and control goes to the catch.
                int version = FileVersionInfo.GetVersionInfo(filePath).FileMajorPart;
                if (version < 7)
                {
                    DirectoryEntry appPoolEntry = new DirectoryEntry("IIS://localhost/W3SVC/AppPools");
                    appPoolEntry.Properties["AppPoolIdentityType"][0] = 0;

                    foreach (DirectoryEntry entry in appPoolEntry.Children)
                    {
                        entry.Properties["AppPoolIdentityType"][0] = 0;
                        entry.CommitChanges();
                    }
                    appPoolEntry.CommitChanges();
                    appPoolEntry.Dispose();
                }
                else
                {
                    ServerManager serverManager = new ServerManager();
                    serverManager.ApplicationPoolDefaults.ProcessModel.IdentityType = ProcessModelIdentityType.LocalSystem;
                    for (int i = 0; i < serverManager.ApplicationPools.Count; i++)
                    {
                        serverManager.ApplicationPools[i].ProcessModel.IdentityType = ProcessModelIdentityType.LocalSystem;
                    }
                    serverManager.CommitChanges();
                    serverManager.Dispose();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("(IIS应用程序池权限设置失败，请手动为其设置LocalSystem权限) 设置IIS程序池权限发生异常"), ex);
                MessageBox.Show("IIS应用程序池权限设置失败，请手动为其设置LocalSystem权限\n" + ex.Message);
            }
        }

        public static string Distinguish64or32System()
        {
            string strSysInfo = string.Empty;
            if (IntPtr.Size == 8)//64位程序寄宿在64位系统  
                strSysInfo = "64";
            else if (IntPtr.Size == 4)
                strSysInfo = "32";
            return "32";
        }
        public static void Copy(string source, string dest)
        {
            // Recursively copies source into dest and overwrites files of the same name. Each
            // subfolder is created under dest before its contents are copied, but dest itself is
            // not created, so top-level files need it to exist already. A file whose target name
            // is an existing folder is skipped.
            DirectoryInfo sourceInfo = new DirectoryInfo(source);
            DirectoryInfo[] infos = sourceInfo.GetDirectories();
            for (int i = 0; i < infos.Length; i++)
            {
                string destPath = Path.Combine(dest, infos[i].Name);
                Directory.CreateDirectory(destPath);

                if (File.Exists(infos[i].FullName))
                    continue;
                Copy(infos[i].FullName, destPath);
            }

            FileInfo[] files = sourceInfo.GetFiles();
            for (int j = 0; j < files.Length; j++)
            {
                string destPath = Path.Combine(dest, files[j].Name);
                if (Directory.Exists(destPath))
                    continue;
                File.Copy(files[j].FullName, destPath, true);
            }
        }
        private static void RunCMD(string cmd)
        {
            // Feeds the command and then "exit" to a hidden cmd.exe through standard input. It
            // reads all standard output until the shell closes, echoes it to the console and waits
            // for the process.
            using (Process p = new Process())
            {
                p.StartInfo.FileName = "cmd.exe";
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.RedirectStandardInput = true;
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.RedirectStandardError = true;
                p.StartInfo.CreateNoWindow = true;

                p.Start();

                string strRst = string.Empty;

                p.StandardInput.WriteLine(cmd);
                p.StandardInput.WriteLine("exit");

                // ReadToEnd returns only after "exit" closes cmd.exe, so the command has finished
                // by this point.
                strRst = p.StandardOutput.ReadToEnd();
                Console.WriteLine(strRst);
                p.WaitForExit();
            }
        }

    }
}
