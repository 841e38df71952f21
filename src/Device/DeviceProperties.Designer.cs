namespace FirmwareTool.Device
{
    partial class DeviceProperties
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            VersionInfo firmwareVersionInfo = new VersionInfo();
            VersionInfo loaderVersionInfo = new VersionInfo();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.backgroundWorkerParamRefresher = new System.ComponentModel.BackgroundWorker();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.buttonSetApp = new System.Windows.Forms.Button();
            this.buttonSetLoader = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPageGenInfo = new System.Windows.Forms.TabPage();
            this.userControlGeneralDevInfo1 = new UserControlGeneralDevInfo();
            this.tabPageCRC = new System.Windows.Forms.TabPage();
            this.userControlDevFileCRC1 = new UserControlDevFileCRC();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPageGenInfo.SuspendLayout();
            this.tabPageCRC.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // backgroundWorkerParamRefresher
            // 
            this.backgroundWorkerParamRefresher.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerParamRefresher_DoWork);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.tabControl1, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(367, 531);
            this.tableLayoutPanel1.TabIndex = 3;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel2.Controls.Add(this.buttonSetApp, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.buttonSetLoader, 1, 0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(3, 476);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 52F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(361, 52);
            this.tableLayoutPanel2.TabIndex = 5;
            // 
            // buttonSetApp
            // 
            this.buttonSetApp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonSetApp.Location = new System.Drawing.Point(3, 3);
            this.buttonSetApp.Name = "buttonSetApp";
            this.buttonSetApp.Size = new System.Drawing.Size(174, 46);
            this.buttonSetApp.TabIndex = 0;
            this.buttonSetApp.Text = "Start Application";
            this.buttonSetApp.UseVisualStyleBackColor = true;
            this.buttonSetApp.Click += new System.EventHandler(this.buttonSetApp_Click);
            // 
            // buttonSetLoader
            // 
            this.buttonSetLoader.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonSetLoader.Location = new System.Drawing.Point(183, 3);
            this.buttonSetLoader.Name = "buttonSetLoader";
            this.buttonSetLoader.Size = new System.Drawing.Size(175, 46);
            this.buttonSetLoader.TabIndex = 1;
            this.buttonSetLoader.Text = "Start Loader (stops processing)";
            this.buttonSetLoader.UseVisualStyleBackColor = true;
            this.buttonSetLoader.Click += new System.EventHandler(this.buttonSetLoader_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPageGenInfo);
            this.tabControl1.Controls.Add(this.tabPageCRC);
            this.tabControl1.Location = new System.Drawing.Point(3, 3);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(361, 467);
            this.tabControl1.TabIndex = 4;
            // 
            // tabPageGenInfo
            // 
            this.tabPageGenInfo.Controls.Add(this.userControlGeneralDevInfo1);
            this.tabPageGenInfo.Location = new System.Drawing.Point(4, 24);
            this.tabPageGenInfo.Name = "tabPageGenInfo";
            this.tabPageGenInfo.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageGenInfo.Size = new System.Drawing.Size(353, 439);
            this.tabPageGenInfo.TabIndex = 0;
            this.tabPageGenInfo.Text = "General";
            this.tabPageGenInfo.UseVisualStyleBackColor = true;
            // 
            // userControlGeneralDevInfo1
            // 
            this.userControlGeneralDevInfo1.AutoSize = true;
            this.userControlGeneralDevInfo1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.userControlGeneralDevInfo1.DeviceCollection = null;
            this.userControlGeneralDevInfo1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.userControlGeneralDevInfo1.iHWProc = 0;
            this.userControlGeneralDevInfo1.iHWProcType = 0;
            this.userControlGeneralDevInfo1.Location = new System.Drawing.Point(3, 3);
            this.userControlGeneralDevInfo1.Margin = new System.Windows.Forms.Padding(0);
            this.userControlGeneralDevInfo1.Name = "userControlGeneralDevInfo1";
            this.userControlGeneralDevInfo1.Size = new System.Drawing.Size(347, 433);
            this.userControlGeneralDevInfo1.strHWProc = "";
            this.userControlGeneralDevInfo1.strHWProcType = "";
            this.userControlGeneralDevInfo1.strHWRev = "";
            this.userControlGeneralDevInfo1.TabIndex = 0;
            this.userControlGeneralDevInfo1.ver_FirmwareVersion = firmwareVersionInfo;
            this.userControlGeneralDevInfo1.ver_LoaderVersion = loaderVersionInfo;
            // 
            // tabPageCRC
            // 
            this.tabPageCRC.Controls.Add(this.userControlDevFileCRC1);
            this.tabPageCRC.Location = new System.Drawing.Point(4, 24);
            this.tabPageCRC.Name = "tabPageCRC";
            this.tabPageCRC.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageCRC.Size = new System.Drawing.Size(353, 439);
            this.tabPageCRC.TabIndex = 1;
            this.tabPageCRC.Text = "CRC Values";
            this.tabPageCRC.UseVisualStyleBackColor = true;
            // 
            // userControlDevFileCRC1
            // 
            this.userControlDevFileCRC1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.userControlDevFileCRC1.DeviceNode = null;
            this.userControlDevFileCRC1.Location = new System.Drawing.Point(0, 0);
            this.userControlDevFileCRC1.Name = "userControlDevFileCRC1";
            this.userControlDevFileCRC1.Size = new System.Drawing.Size(360, 490);
            this.userControlDevFileCRC1.TabIndex = 0;
            // 
            // DeviceProperties
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(364, 531);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DeviceProperties";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Device Properties";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DeviceProperties_FormClosing);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPageGenInfo.ResumeLayout(false);
            this.tabPageGenInfo.PerformLayout();
            this.tabPageCRC.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.ImageList imageList1;
        private System.ComponentModel.BackgroundWorker backgroundWorkerParamRefresher;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPageGenInfo;
        public UserControlGeneralDevInfo userControlGeneralDevInfo1;
        private System.Windows.Forms.TabPage tabPageCRC;
        private UserControlDevFileCRC userControlDevFileCRC1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Button buttonSetApp;
        private System.Windows.Forms.Button buttonSetLoader;
    }
}
