/*
 * A tree node for one export binary type that owns its own ExportForm and ExportResultForm.
 * Setting the binary type resets both forms, and this also happens in the constructor. The node
 * listens to the form's target-change events and renames itself to the last folder segment of the
 * new target path.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace FirmwareTool.Export
{
    public class FileExportNode : TreeNode
    {
        public ExportForm FileExportForm = new ExportForm();
        public ExportResultForm FileExportResult = new ExportResultForm();

        /// <summary>
        /// Index i holds the signature name for enum value i, for the first ten members of
        /// binaryTypeSignatures.
        /// </summary>
        private static string[] binaryTypeSignatureNames = {
                                                            "CPL-BL-ETH",
                                                            "CPL-FW",
                                                            "CPL-SETUP",
                                                            "CPL-RETAIN", 
                                                            "CPL-RT-1131", 
                                                            "CPL-GPH-1131",
                                                            "CPL-LP",
                                                            "CPL-CFG-AFAS-IO",
                                                            "IOB-BL-CAN",
                                                            "IOB-FW"
                                                        };

        /// <summary>
        /// Values run from 0 to 10 and are stored as int in BinaryType; the export control compares
        /// against CPL_RETAIN and TFT_LOG.
        /// </summary>
        public enum binaryTypeSignatures
        {
            CPL_BL_ETH,
            CPL_FW,
            CPL_SETUP,
            CPL_RETAIN,
            CPL_RT_1131,
            CPL_GPH_1131,
            CPL_LP,
            CPL_CFG_AFAS_IO,
            IOB_BL_CAN,
            IOB_FW,
            TFT_LOG
        };

        private int _binaryType;
        /// <summary>
        /// Every set resets both forms, even when the new value equals the old one.
        /// </summary>
        public int BinaryType
        {
            get { return _binaryType; }
            set
            {
                _binaryType = value;
                FileExportForm.ResetForm();
                FileExportResult.ResetForm();
            }
        }

        private int _LoggingType;
        public int LoggingType
        {
            get { return _LoggingType; }
            set { _LoggingType = value; }
        }

        /// <summary>
        /// The two forms are created by field initializers, which run before this body, so the
        /// BinaryType setter can reset them.
        /// </summary>
        public FileExportNode(int binaryType)
        {
            BinaryType = binaryType;
            LoggingType = 0;

            //RetainCSV
            FileExportForm.RetainCSVTargetChanged += ExportForm_OnRetainCSVTargetChanged;

            //LogFileCSV
            FileExportForm.LogFileCSVTargetChanged += ExportForm_OnLogFileCSVTargetChanged;
        }

        void ExportForm_OnRetainCSVTargetChanged(object sender, EventArgs e)
        {
            // When the path has no separator the result is empty, which blanks the node's label.
            Text = ParseDeviceFolderName(FileExportForm.RetainCSVTarget);
        }
        void ExportForm_OnLogFileCSVTargetChanged(object sender, EventArgs e)
        {
            Text = ParseDeviceFolderName(FileExportForm.LogFileCSVTarget);
        }

        /// <summary>
        /// Returns the text after the last backslash or directory separator, e.g.
        /// "C:\exports\dev1" gives "dev1". It returns an empty string when there is neither or the
        /// path ends in one.
        /// </summary>
        private string ParseDeviceFolderName(string folderPath)
        {
            string retString = "";
            // Scanning from the end, the first separator met is the last one in the path;
            // Remove(0, i + 1) drops everything up to and including it.
            for (int i = folderPath.Length - 1; i >= 0; i--)
            {
                if (folderPath[i].Equals('\\') || folderPath[i].Equals(System.IO.Path.DirectorySeparatorChar))
                {
                    retString = folderPath.Remove(0, i + 1);
                    break;
                }
            }
            return retString;
        }
    }
}
