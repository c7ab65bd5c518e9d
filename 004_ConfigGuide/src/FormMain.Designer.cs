namespace ConfigGuide
{
    partial class FormMain
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.pTitle = new System.Windows.Forms.Panel();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.lblDescription = new System.Windows.Forms.Label();
            this.lblGuide = new System.Windows.Forms.Label();
            this.btnPrev = new System.Windows.Forms.Button();
            this.btnNext = new System.Windows.Forms.Button();
            this.btnComplete = new System.Windows.Forms.Button();
            this.setup1 = new System.Windows.Forms.Panel();
            this.Txt_ServerName = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.lblInfo = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.txtUser = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.setup2 = new System.Windows.Forms.Panel();
            this.zhangTaoGrid = new System.Windows.Forms.DataGridView();
            this.label4 = new System.Windows.Forms.Label();
            this.setup3 = new System.Windows.Forms.Panel();
            this.txtVDName = new System.Windows.Forms.TextBox();
            this.lblVDName = new System.Windows.Forms.Label();
            this.txtVDPort = new System.Windows.Forms.TextBox();
            this.lblVDPort = new System.Windows.Forms.Label();
            this.setup4 = new System.Windows.Forms.Panel();
            this.labelVersion = new System.Windows.Forms.Label();
            this.labelSiteName = new System.Windows.Forms.Label();
            this.labelDbName = new System.Windows.Forms.Label();
            this.labelCom = new System.Windows.Forms.Label();
            this.labelPort = new System.Windows.Forms.Label();
            this.setup5 = new System.Windows.Forms.Panel();
            this.labelMessage = new System.Windows.Forms.Label();
            this.setup6 = new System.Windows.Forms.Panel();
            this.label9 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.bgwWorker = new System.ComponentModel.BackgroundWorker();
            this.pTitle.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.setup1.SuspendLayout();
            this.setup2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.zhangTaoGrid)).BeginInit();
            this.setup3.SuspendLayout();
            this.setup4.SuspendLayout();
            this.setup5.SuspendLayout();
            this.setup6.SuspendLayout();
            this.SuspendLayout();
            // 
            // pTitle
            // 
            this.pTitle.BackColor = System.Drawing.Color.White;
            this.pTitle.Controls.Add(this.pictureBox1);
            this.pTitle.Controls.Add(this.lblDescription);
            this.pTitle.Controls.Add(this.lblGuide);
            this.pTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.pTitle.Location = new System.Drawing.Point(0, 0);
            this.pTitle.Name = "pTitle";
            this.pTitle.Size = new System.Drawing.Size(453, 73);
            this.pTitle.TabIndex = 3;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::ConfigGuide.Properties.Resources._2;
            this.pictureBox1.Location = new System.Drawing.Point(387, 7);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(59, 56);
            this.pictureBox1.TabIndex = 2;
            this.pictureBox1.TabStop = false;
            // 
            // lblDescription
            // 
            this.lblDescription.AutoSize = true;
            this.lblDescription.Location = new System.Drawing.Point(12, 39);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(41, 12);
            this.lblDescription.TabIndex = 1;
            this.lblDescription.Text = "label2";
            // 
            // lblGuide
            // 
            this.lblGuide.AutoSize = true;
            this.lblGuide.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblGuide.Location = new System.Drawing.Point(13, 13);
            this.lblGuide.Name = "lblGuide";
            this.lblGuide.Size = new System.Drawing.Size(47, 12);
            this.lblGuide.TabIndex = 0;
            this.lblGuide.Text = "label1";
            // 
            // btnPrev
            // 
            this.btnPrev.Location = new System.Drawing.Point(199, 280);
            this.btnPrev.Name = "btnPrev";
            this.btnPrev.Size = new System.Drawing.Size(75, 23);
            this.btnPrev.TabIndex = 8;
            this.btnPrev.Text = "上一步";
            this.btnPrev.UseVisualStyleBackColor = true;
            // 
            // btnNext
            // 
            this.btnNext.Location = new System.Drawing.Point(280, 280);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(75, 23);
            this.btnNext.TabIndex = 10;
            this.btnNext.Text = "下一步";
            this.btnNext.UseVisualStyleBackColor = true;
            // 
            // btnComplete
            // 
            this.btnComplete.Location = new System.Drawing.Point(361, 280);
            this.btnComplete.Name = "btnComplete";
            this.btnComplete.Size = new System.Drawing.Size(75, 23);
            this.btnComplete.TabIndex = 10;
            this.btnComplete.Text = "完成";
            this.btnComplete.UseVisualStyleBackColor = true;
            // 
            // setup1
            // 
            this.setup1.Controls.Add(this.Txt_ServerName);
            this.setup1.Controls.Add(this.label3);
            this.setup1.Controls.Add(this.lblInfo);
            this.setup1.Controls.Add(this.txtPassword);
            this.setup1.Controls.Add(this.txtUser);
            this.setup1.Controls.Add(this.label2);
            this.setup1.Controls.Add(this.label1);
            this.setup1.Location = new System.Drawing.Point(4, 73);
            this.setup1.Name = "setup1";
            this.setup1.Size = new System.Drawing.Size(442, 191);
            this.setup1.TabIndex = 12;
            // 
            // Txt_ServerName
            // 
            this.Txt_ServerName.Location = new System.Drawing.Point(85, 56);
            this.Txt_ServerName.MaxLength = 300;
            this.Txt_ServerName.Name = "Txt_ServerName";
            this.Txt_ServerName.Size = new System.Drawing.Size(333, 21);
            this.Txt_ServerName.TabIndex = 7;
            this.Txt_ServerName.Text = "(local)";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(25, 59);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(53, 12);
            this.label3.TabIndex = 17;
            this.label3.Text = "服务器：";
            // 
            // lblInfo
            // 
            this.lblInfo.AutoSize = true;
            this.lblInfo.Location = new System.Drawing.Point(27, 26);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(257, 12);
            this.lblInfo.TabIndex = 16;
            this.lblInfo.Text = "输入SQL Server数据库服务器超级用户登录信息";
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(85, 144);
            this.txtPassword.MaxLength = 150;
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.Size = new System.Drawing.Size(333, 21);
            this.txtPassword.TabIndex = 9;
            this.txtPassword.UseSystemPasswordChar = true;
            // 
            // txtUser
            // 
            this.txtUser.Location = new System.Drawing.Point(85, 100);
            this.txtUser.MaxLength = 150;
            this.txtUser.Name = "txtUser";
            this.txtUser.Size = new System.Drawing.Size(333, 21);
            this.txtUser.TabIndex = 8;
            this.txtUser.Text = "sa";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(25, 147);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(53, 12);
            this.label2.TabIndex = 13;
            this.label2.Text = "密  码：";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(25, 103);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(53, 12);
            this.label1.TabIndex = 12;
            this.label1.Text = "用户名：";
            // 
            // setup2
            // 
            this.setup2.Controls.Add(this.zhangTaoGrid);
            this.setup2.Controls.Add(this.label4);
            this.setup2.Location = new System.Drawing.Point(4, 73);
            this.setup2.Name = "setup2";
            this.setup2.Size = new System.Drawing.Size(442, 191);
            this.setup2.TabIndex = 4;
            // 
            // zhangTaoGrid
            // 
            this.zhangTaoGrid.AllowUserToAddRows = false;
            this.zhangTaoGrid.AllowUserToDeleteRows = false;
            this.zhangTaoGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.zhangTaoGrid.Location = new System.Drawing.Point(18, 38);
            this.zhangTaoGrid.MultiSelect = false;
            this.zhangTaoGrid.Name = "dataGridView1";
            this.zhangTaoGrid.ReadOnly = true;
            this.zhangTaoGrid.RowTemplate.Height = 23;
            this.zhangTaoGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.zhangTaoGrid.Size = new System.Drawing.Size(412, 138);
            this.zhangTaoGrid.TabIndex = 8;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(15, 12);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(65, 12);
            this.label4.TabIndex = 7;
            this.label4.Text = "数据库信息";
            // 
            // setup3
            // 
            this.setup3.Controls.Add(this.txtVDName);
            this.setup3.Controls.Add(this.lblVDName);
            this.setup3.Controls.Add(this.txtVDPort);
            this.setup3.Controls.Add(this.lblVDPort);
            this.setup3.Location = new System.Drawing.Point(4, 73);
            this.setup3.Name = "setup3";
            this.setup3.Size = new System.Drawing.Size(442, 191);
            this.setup3.TabIndex = 6;
            // 
            // txtVDName
            // 
            this.txtVDName.Location = new System.Drawing.Point(100, 85);
            this.txtVDName.MaxLength = 20;
            this.txtVDName.Name = "txtVDName";
            this.txtVDName.Size = new System.Drawing.Size(289, 21);
            this.txtVDName.TabIndex = 3;
            this.txtVDName.Text = "QQDZJJ";
            // 
            // lblVDName
            // 
            this.lblVDName.AutoSize = true;
            this.lblVDName.Location = new System.Drawing.Point(29, 90);
            this.lblVDName.Name = "lblVDName";
            this.lblVDName.Size = new System.Drawing.Size(65, 12);
            this.lblVDName.TabIndex = 2;
            this.lblVDName.Text = "网站名称：";
            // 
            // txtVDPort
            // 
            this.txtVDPort.Location = new System.Drawing.Point(100, 110);
            this.txtVDPort.MaxLength = 20;
            this.txtVDPort.Name = "txtVDPort";
            this.txtVDPort.Size = new System.Drawing.Size(289, 21);
            this.txtVDPort.TabIndex = 3;
            this.txtVDPort.Text = "9527";
            // 
            // lblVDPort
            // 
            this.lblVDPort.AutoSize = true;
            this.lblVDPort.Location = new System.Drawing.Point(29, 115);
            this.lblVDPort.Name = "lblVDPort";
            this.lblVDPort.Size = new System.Drawing.Size(65, 12);
            this.lblVDPort.TabIndex = 2;
            this.lblVDPort.Text = "网站端口：";
            // 
            // setup4
            // 
            this.setup4.Controls.Add(this.labelVersion);
            this.setup4.Controls.Add(this.labelSiteName);
            this.setup4.Controls.Add(this.labelDbName);
            this.setup4.Controls.Add(this.labelCom);
            this.setup4.Controls.Add(this.labelPort);
            this.setup4.Location = new System.Drawing.Point(4, 73);
            this.setup4.Name = "setup4";
            this.setup4.Size = new System.Drawing.Size(442, 191);
            this.setup4.TabIndex = 6;
            // 
            // labelVersion
            // 
            this.labelVersion.AutoSize = true;
            this.labelVersion.Location = new System.Drawing.Point(30, 23);
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.Size = new System.Drawing.Size(65, 12);
            this.labelVersion.TabIndex = 15;
            this.labelVersion.Text = "安装版本：";
            // 
            // labelSiteName
            // 
            this.labelSiteName.AutoSize = true;
            this.labelSiteName.Location = new System.Drawing.Point(30, 128);
            this.labelSiteName.Name = "labelSiteName";
            this.labelSiteName.Size = new System.Drawing.Size(65, 12);
            this.labelSiteName.TabIndex = 11;
            this.labelSiteName.Text = "网站名称：";
            // 
            // labelDbName
            // 
            this.labelDbName.AutoSize = true;
            this.labelDbName.Location = new System.Drawing.Point(30, 93);
            this.labelDbName.Name = "labelDbName";
            this.labelDbName.Size = new System.Drawing.Size(77, 12);
            this.labelDbName.TabIndex = 10;
            this.labelDbName.Text = "数据库名称：";
            // 
            // labelCom
            // 
            this.labelCom.AutoSize = true;
            this.labelCom.Location = new System.Drawing.Point(30, 58);
            this.labelCom.Name = "labelCom";
            this.labelCom.Size = new System.Drawing.Size(65, 12);
            this.labelCom.TabIndex = 11;
            this.labelCom.Text = "公司名称：";
            // 
            // labelPort
            // 
            this.labelPort.AutoSize = true;
            this.labelPort.Location = new System.Drawing.Point(30, 163);
            this.labelPort.Name = "labelPort";
            this.labelPort.Size = new System.Drawing.Size(65, 12);
            this.labelPort.TabIndex = 11;
            this.labelPort.Text = "网站端口：";
            // 
            // setup5
            // 
            this.setup5.Controls.Add(this.labelMessage);
            this.setup5.Location = new System.Drawing.Point(4, 73);
            this.setup5.Name = "setup5";
            this.setup5.Size = new System.Drawing.Size(442, 191);
            this.setup5.TabIndex = 2;
            // 
            // labelMessage
            // 
            this.labelMessage.AutoSize = true;
            this.labelMessage.Location = new System.Drawing.Point(60, 80);
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.Size = new System.Drawing.Size(155, 12);
            this.labelMessage.TabIndex = 5;
            this.labelMessage.Text = "正在配置 全渠道业务同步中心-辉煌版";
            // 
            // setup6
            // 
            this.setup6.Controls.Add(this.label9);
            this.setup6.Controls.Add(this.label10);
            this.setup6.Location = new System.Drawing.Point(4, 79);
            this.setup6.Name = "setup6";
            this.setup6.Size = new System.Drawing.Size(442, 191);
            this.setup6.TabIndex = 11;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(21, 103);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(65, 12);
            this.label9.TabIndex = 9;
            this.label9.Text = "虚拟目录：";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(21, 69);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(53, 12);
            this.label10.TabIndex = 8;
            this.label10.Text = "数据库：";
            // 
            // bgwWorker
            // 
            this.bgwWorker.WorkerReportsProgress = true;
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(453, 311);
            this.Controls.Add(this.setup1);
            this.Controls.Add(this.setup2);
            this.Controls.Add(this.setup3);
            this.Controls.Add(this.setup4);
            this.Controls.Add(this.setup5);
            this.Controls.Add(this.setup6);
            this.Controls.Add(this.btnComplete);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.btnPrev);
            this.Controls.Add(this.pTitle);
            this.Name = "FormMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "全渠道业务同步中心";
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.pTitle.ResumeLayout(false);
            this.pTitle.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.setup1.ResumeLayout(false);
            this.setup1.PerformLayout();
            this.setup2.ResumeLayout(false);
            this.setup2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.zhangTaoGrid)).EndInit();
            this.setup3.ResumeLayout(false);
            this.setup3.PerformLayout();
            this.setup4.ResumeLayout(false);
            this.setup4.PerformLayout();
            this.setup5.ResumeLayout(false);
            this.setup5.PerformLayout();
            this.setup6.ResumeLayout(false);
            this.setup6.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel pTitle;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label lblDescription;
        private System.Windows.Forms.Label lblGuide;
        private System.Windows.Forms.Button btnPrev;
        private System.Windows.Forms.Button btnNext;
        private System.Windows.Forms.Button btnComplete;
        private System.Windows.Forms.Panel setup6;
        private System.Windows.Forms.Panel setup5;
        private System.Windows.Forms.Label labelMessage;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Panel setup3;
        private System.Windows.Forms.TextBox txtVDName;
        private System.Windows.Forms.TextBox txtVDPort;
        private System.Windows.Forms.Label lblVDName;
        private System.Windows.Forms.Label lblVDPort;
        private System.Windows.Forms.Panel setup4;
        private System.Windows.Forms.Label labelVersion;
        private System.Windows.Forms.Label labelSiteName;
        private System.Windows.Forms.Label labelCom;
        private System.Windows.Forms.Label labelPort;
        private System.Windows.Forms.Label labelDbName;
        private System.Windows.Forms.Panel setup2;
        private System.Windows.Forms.DataGridView zhangTaoGrid;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Panel setup1;
        private System.Windows.Forms.TextBox Txt_ServerName;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label lblInfo;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.TextBox txtUser;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.ComponentModel.BackgroundWorker bgwWorker;
    }
}
