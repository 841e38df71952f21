namespace FirmwareTool.Export
{
    partial class UserControlExport
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.panelRetrieval = new System.Windows.Forms.Panel();
            this.groupBoxLogFileCSV = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.textBoxTargetLogFile = new System.Windows.Forms.TextBox();
            this.checkBoxExpLogFile = new System.Windows.Forms.CheckBox();
            this.textBoxLogFileCSVDest = new System.Windows.Forms.TextBox();
            this.buttonLogFileCSVDest = new System.Windows.Forms.Button();
            this.groupBoxExpRet = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxRetCSVTarget = new System.Windows.Forms.TextBox();
            this.checkBoxExpRet = new System.Windows.Forms.CheckBox();
            this.textBoxRetCSVDestination = new System.Windows.Forms.TextBox();
            this.buttonRetCSVDestination = new System.Windows.Forms.Button();
            this.folderBrowserDialogRetCSVDest = new System.Windows.Forms.FolderBrowserDialog();
            this.fileSystemWatcher1 = new System.IO.FileSystemWatcher();
            this.folderBrowserDialogLogCSVDest = new System.Windows.Forms.FolderBrowserDialog();
            this.panelRetrieval.SuspendLayout();
            this.groupBoxLogFileCSV.SuspendLayout();
            this.groupBoxExpRet.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher1)).BeginInit();
            this.SuspendLayout();
            // 
            // panelRetrieval
            // 
            this.panelRetrieval.Controls.Add(this.groupBoxLogFileCSV);
            this.panelRetrieval.Controls.Add(this.groupBoxExpRet);
            this.panelRetrieval.Location = new System.Drawing.Point(0, 0);
            this.panelRetrieval.Name = "panelRetrieval";
            this.panelRetrieval.Size = new System.Drawing.Size(364, 510);
            this.panelRetrieval.TabIndex = 2;
            // 
            // groupBoxLogFileCSV
            // 
            this.groupBoxLogFileCSV.Controls.Add(this.label2);
            this.groupBoxLogFileCSV.Controls.Add(this.textBoxTargetLogFile);
            this.groupBoxLogFileCSV.Controls.Add(this.checkBoxExpLogFile);
            this.groupBoxLogFileCSV.Controls.Add(this.textBoxLogFileCSVDest);
            this.groupBoxLogFileCSV.Controls.Add(this.buttonLogFileCSVDest);
            this.groupBoxLogFileCSV.Enabled = false;
            this.groupBoxLogFileCSV.Location = new System.Drawing.Point(3, 167);
            this.groupBoxLogFileCSV.Name = "groupBoxLogFileCSV";
            this.groupBoxLogFileCSV.Size = new System.Drawing.Size(350, 158);
            this.groupBoxLogFileCSV.TabIndex = 2;
            this.groupBoxLogFileCSV.TabStop = false;
            this.groupBoxLogFileCSV.Text = "Export Log File";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 55);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(78, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "Target Log File";
            // 
            // textBoxTargetLogFile
            // 
            this.textBoxTargetLogFile.BackColor = System.Drawing.SystemColors.Window;
            this.textBoxTargetLogFile.Enabled = false;
            this.textBoxTargetLogFile.Location = new System.Drawing.Point(6, 71);
            this.textBoxTargetLogFile.Name = "textBoxTargetLogFile";
            this.textBoxTargetLogFile.ReadOnly = true;
            this.textBoxTargetLogFile.Size = new System.Drawing.Size(331, 20);
            this.textBoxTargetLogFile.TabIndex = 4;
            // 
            // checkBoxExpLogFile
            // 
            this.checkBoxExpLogFile.AutoSize = true;
            this.checkBoxExpLogFile.Location = new System.Drawing.Point(6, 19);
            this.checkBoxExpLogFile.Name = "checkBoxExpLogFile";
            this.checkBoxExpLogFile.Size = new System.Drawing.Size(96, 17);
            this.checkBoxExpLogFile.TabIndex = 2;
            this.checkBoxExpLogFile.Text = "Export Log File";
            this.checkBoxExpLogFile.UseVisualStyleBackColor = true;
            this.checkBoxExpLogFile.CheckedChanged += new System.EventHandler(this.checkBoxExpLogFile_CheckedChanged);
            // 
            // textBoxLogFileCSVDest
            // 
            this.textBoxLogFileCSVDest.BackColor = System.Drawing.SystemColors.Window;
            this.textBoxLogFileCSVDest.Location = new System.Drawing.Point(6, 132);
            this.textBoxLogFileCSVDest.Name = "textBoxLogFileCSVDest";
            this.textBoxLogFileCSVDest.ReadOnly = true;
            this.textBoxLogFileCSVDest.Size = new System.Drawing.Size(331, 20);
            this.textBoxLogFileCSVDest.TabIndex = 1;
            // 
            // buttonLogFileCSVDest
            // 
            this.buttonLogFileCSVDest.Location = new System.Drawing.Point(6, 103);
            this.buttonLogFileCSVDest.Name = "buttonLogFileCSVDest";
            this.buttonLogFileCSVDest.Size = new System.Drawing.Size(127, 23);
            this.buttonLogFileCSVDest.TabIndex = 0;
            this.buttonLogFileCSVDest.Text = "Export Destination";
            this.buttonLogFileCSVDest.UseVisualStyleBackColor = true;
            this.buttonLogFileCSVDest.Click += new System.EventHandler(this.buttonLogFileCSVDest_Click);
            // 
            // groupBoxExpRet
            // 
            this.groupBoxExpRet.Controls.Add(this.label1);
            this.groupBoxExpRet.Controls.Add(this.textBoxRetCSVTarget);
            this.groupBoxExpRet.Controls.Add(this.checkBoxExpRet);
            this.groupBoxExpRet.Controls.Add(this.textBoxRetCSVDestination);
            this.groupBoxExpRet.Controls.Add(this.buttonRetCSVDestination);
            this.groupBoxExpRet.Enabled = false;
            this.groupBoxExpRet.Location = new System.Drawing.Point(3, 3);
            this.groupBoxExpRet.Name = "groupBoxExpRet";
            this.groupBoxExpRet.Size = new System.Drawing.Size(350, 158);
            this.groupBoxExpRet.TabIndex = 1;
            this.groupBoxExpRet.TabStop = false;
            this.groupBoxExpRet.Text = "Export Retain Binary";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 55);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(91, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "Target Retain File";
            // 
            // textBoxRetCSVTarget
            // 
            this.textBoxRetCSVTarget.BackColor = System.Drawing.SystemColors.Window;
            this.textBoxRetCSVTarget.Enabled = false;
            this.textBoxRetCSVTarget.Location = new System.Drawing.Point(6, 71);
            this.textBoxRetCSVTarget.Name = "textBoxRetCSVTarget";
            this.textBoxRetCSVTarget.ReadOnly = true;
            this.textBoxRetCSVTarget.Size = new System.Drawing.Size(331, 20);
            this.textBoxRetCSVTarget.TabIndex = 4;
            // 
            // checkBoxExpRet
            // 
            this.checkBoxExpRet.AutoSize = true;
            this.checkBoxExpRet.Location = new System.Drawing.Point(6, 19);
            this.checkBoxExpRet.Name = "checkBoxExpRet";
            this.checkBoxExpRet.Size = new System.Drawing.Size(109, 17);
            this.checkBoxExpRet.TabIndex = 2;
            this.checkBoxExpRet.Text = "Export Retain File";
            this.checkBoxExpRet.UseVisualStyleBackColor = true;
            this.checkBoxExpRet.CheckedChanged += new System.EventHandler(this.checkBoxExpRet_CheckedChanged);
            // 
            // textBoxRetCSVDestination
            // 
            this.textBoxRetCSVDestination.BackColor = System.Drawing.SystemColors.Window;
            this.textBoxRetCSVDestination.Location = new System.Drawing.Point(6, 132);
            this.textBoxRetCSVDestination.Name = "textBoxRetCSVDestination";
            this.textBoxRetCSVDestination.ReadOnly = true;
            this.textBoxRetCSVDestination.Size = new System.Drawing.Size(331, 20);
            this.textBoxRetCSVDestination.TabIndex = 1;
            // 
            // buttonRetCSVDestination
            // 
            this.buttonRetCSVDestination.Location = new System.Drawing.Point(6, 103);
            this.buttonRetCSVDestination.Name = "buttonRetCSVDestination";
            this.buttonRetCSVDestination.Size = new System.Drawing.Size(127, 23);
            this.buttonRetCSVDestination.TabIndex = 0;
            this.buttonRetCSVDestination.Text = "Export Destination";
            this.buttonRetCSVDestination.UseVisualStyleBackColor = true;
            this.buttonRetCSVDestination.Click += new System.EventHandler(this.buttonRetCSVDestination_Click);
            // 
            // folderBrowserDialogRetCSVDest
            // 
            this.folderBrowserDialogRetCSVDest.HelpRequest += new System.EventHandler(this.folderBrowserDialogRetCSVDest_HelpRequest);
            // 
            // fileSystemWatcher1
            // 
            this.fileSystemWatcher1.EnableRaisingEvents = true;
            this.fileSystemWatcher1.SynchronizingObject = this;
            // 
            // folderBrowserDialogLogCSVDest
            // 
            this.folderBrowserDialogLogCSVDest.HelpRequest += new System.EventHandler(this.folderBrowserDialogLogCSVDest_HelpRequest);
            // 
            // UserControlExport
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.panelRetrieval);
            this.Name = "UserControlExport";
            this.Size = new System.Drawing.Size(367, 513);
            this.panelRetrieval.ResumeLayout(false);
            this.groupBoxLogFileCSV.ResumeLayout(false);
            this.groupBoxLogFileCSV.PerformLayout();
            this.groupBoxExpRet.ResumeLayout(false);
            this.groupBoxExpRet.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panelRetrieval;
        private System.Windows.Forms.GroupBox groupBoxExpRet;
        private System.Windows.Forms.TextBox textBoxRetCSVTarget;
        private System.Windows.Forms.CheckBox checkBoxExpRet;
        private System.Windows.Forms.TextBox textBoxRetCSVDestination;
        private System.Windows.Forms.Button buttonRetCSVDestination;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialogRetCSVDest;
        private System.Windows.Forms.GroupBox groupBoxLogFileCSV;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBoxTargetLogFile;
        private System.Windows.Forms.CheckBox checkBoxExpLogFile;
        private System.Windows.Forms.TextBox textBoxLogFileCSVDest;
        private System.Windows.Forms.Button buttonLogFileCSVDest;
        private System.IO.FileSystemWatcher fileSystemWatcher1;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialogLogCSVDest;
    }
}
