namespace FirmwareTool.Device
{
    partial class UserControlDevFileCRC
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
            this.listViewFileCRCs = new System.Windows.Forms.ListView();
            this.columnHeaderFileType = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderDevCRC = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderFileCRC = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // listViewFileCRCs
            // 
            this.listViewFileCRCs.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderFileType,
            this.columnHeaderDevCRC,
            this.columnHeaderFileCRC});
            this.listViewFileCRCs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewFileCRCs.Location = new System.Drawing.Point(0, 0);
            this.listViewFileCRCs.Name = "listViewFileCRCs";
            this.listViewFileCRCs.Size = new System.Drawing.Size(360, 490);
            this.listViewFileCRCs.TabIndex = 0;
            this.listViewFileCRCs.UseCompatibleStateImageBehavior = false;
            this.listViewFileCRCs.View = System.Windows.Forms.View.Details;
            // 
            // columnHeaderFileType
            // 
            this.columnHeaderFileType.Text = "File";
            this.columnHeaderFileType.Width = 120;
            // 
            // columnHeaderDevCRC
            // 
            this.columnHeaderDevCRC.Text = "Device CRC";
            this.columnHeaderDevCRC.Width = 110;
            // 
            // columnHeaderFileCRC
            // 
            this.columnHeaderFileCRC.Text = "CRC on File";
            this.columnHeaderFileCRC.Width = 124;
            // 
            // UserControlDevFileCRC
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.listViewFileCRCs);
            this.Name = "UserControlDevFileCRC";
            this.Size = new System.Drawing.Size(360, 490);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.ListView listViewFileCRCs;
        private System.Windows.Forms.ColumnHeader columnHeaderFileType;
        private System.Windows.Forms.ColumnHeader columnHeaderDevCRC;
        private System.Windows.Forms.ColumnHeader columnHeaderFileCRC;
    }
}
