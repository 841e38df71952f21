/*
 * Exports the checked file nodes of a two-level tree, with device folders over file nodes, to CSV
 * and colours each node by its outcome. ExportFiles first resets every node to black. For each
 * device folder it then looks up a logging type from the folder's number and runs NodeExport on
 * each checked child. NodeExport runs the retain or log export chosen on the node's ExportForm,
 * records returns of 1 or 0 in FileExportResult, and paints the node green or red. Progress goes
 * to the console and is queued to a status text box on its UI thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Drawing;

using FirmwareTool.TFT_Logging;
using FirmwareTool.TFT_Logging_1131;

namespace FirmwareTool.Export
{
    class FileExporter
    {
        public FileExporter(TreeNodeCollection collectionToHandle, TextBox textBoxStatus)
        {
            collectionToExport = collectionToHandle;
            this.textBoxStatus = textBoxStatus;
        }

        /// <summary>
        /// The logging type is set only when the folder name, with every "XP" removed, is all
        /// digits; for "XP12" it is GetTypeLogging(12). Otherwise the previous folder's value
        /// carries over, and 0 is used before any match. A digit string too large for Int32 makes
        /// Int32.Parse throw.
        /// </summary>
        public void ExportFiles()
        {
            ResetCollectionStatus(collectionToExport);
            Console.WriteLine("Starting Export Procedure.");
            WriteStatusBox("Starting Export Procedure.");
            string deviceFolderName;
            int currentLogging = 0;
            int iParsedNumber;

            for (int i = 0; i < collectionToExport.Count; i++)
            {
                deviceFolderName = collectionToExport[i].Text;
                if (deviceFolderName != null)
                {
                    deviceFolderName = deviceFolderName.Replace("XP", "");
                    if (Regex.IsMatch(deviceFolderName, @"^\d+$"))
                    {
                        iParsedNumber = Int32.Parse(deviceFolderName);
                        currentLogging = FormFirmwareTool.MyApp.GetTypeLogging(iParsedNumber);
                    }
                }

                // Only checked child nodes are exported; the device folder's own check state is
                // not consulted here.
                for (int j = 0; j < collectionToExport[i].Nodes.Count; j++)
                {
                    if (collectionToExport[i].Nodes[j].Checked)
                    {
                        FileExportNode exportNode = collectionToExport[i].Nodes[j] as FileExportNode;
                        exportNode.LoggingType = currentLogging;
                        NodeExport(exportNode);
                    }
                }
            }
        }

        /// <summary>
        /// Recursively paints every node at every depth black, so colours from an earlier run do
        /// not remain.
        /// </summary>
        private void ResetCollectionStatus(TreeNodeCollection collectionToReset)
        {
            for (int i = 0; i < collectionToReset.Count; i++)
            {
                collectionToReset[i].ForeColor = FileExporter.defaultColor;
                if (collectionToReset[i].Nodes.Count > 0)
                {
                    ResetCollectionStatus(collectionToReset[i].Nodes);
                }
            }
        }

        /// <summary>
        /// Each export adds its return value to checkBoxActionCount, or adds 1 when it is not
        /// selected, and the node turns green only when the total reaches 2. For example, a failed
        /// retain export (0) with log export unselected (+1) gives 1, so the node turns red. Result
        /// entries are written only for returns of 0 or 1; otherwise, and for unselected exports,
        /// they keep their earlier value.
        /// </summary>
        private void NodeExport(FileExportNode nodeToHandle)
        {
            int checkBoxActionCount = 0;
            ExportForm exportForm = nodeToHandle.FileExportForm;

            if (exportForm.RetainCSVExport)
            {
                int retCSVResult = RetainCSVExport(exportForm.RetainCSVTarget,
                    exportForm.RetainCSVDestination);
                checkBoxActionCount += retCSVResult;
                if (retCSVResult == 1)
                {
                    nodeToHandle.FileExportResult.RetainCSV = (int)ExportResultForm.ExportSuccess.Successful;
                }
                if (retCSVResult == 0)
                {
                    nodeToHandle.FileExportResult.RetainCSV = (int)ExportResultForm.ExportSuccess.FailedAttempt;
                }
            }
            else
            {
                checkBoxActionCount++;
            }

            if (exportForm.LogFileCSVExport)
            {
                int logFileCSVResult = LogFileCSVExport(exportForm.LogFileCSVTarget, exportForm.LogFileCSVDestination, nodeToHandle.LoggingType);

                checkBoxActionCount += logFileCSVResult;
                if (logFileCSVResult == 1)
                {
                    nodeToHandle.FileExportResult.LogFileCSV = (int)ExportResultForm.ExportSuccess.Successful;
                }
                if (logFileCSVResult == 0)
                {
                    nodeToHandle.FileExportResult.LogFileCSV = (int)ExportResultForm.ExportSuccess.FailedAttempt;
                }
            }
            else
            {
                checkBoxActionCount++;
            }


            if (checkBoxActionCount < 2)
            {
                nodeToHandle.ForeColor = failedExportColor;
            }
            else
            {
                nodeToHandle.ForeColor = successfulExportColor;
            }

        }

        /// <summary>
        /// Returns 1 after writing three header lines and the record rows, or 0 when the source
        /// cannot be opened or the output cannot be created. The output path is the destination
        /// folder plus the source file name with ".csv" added. Target C:\s\XP3\r.bin and
        /// destination C:\s\XP3 give C:\s\XP3\r.bin.csv, which is overwritten if present.
        /// </summary>
        private int RetainCSVExport(string targetFilePath, string targetDestinationPath)
        {
            Console.WriteLine("Exporting file " + ParseDeviceFolderName(targetFilePath));
            WriteStatusBox("Exporting file " + ParseDeviceFolderName(targetFilePath));
            FileStream CPLRetain;
            try
            {
                CPLRetain = new FileStream(targetFilePath, FileMode.Open);
            }
            catch
            {
                Console.WriteLine("Error opening " + ParseDeviceFolderName(targetFilePath) + ". File does not exist or application does not have proper permissions.");
                WriteStatusBox("Error opening " + ParseDeviceFolderName(targetFilePath) + ". File does not exist or application does not have proper permissions.");
                return 0;
            }

            FileStream CPLRetainOutput;

            try
            {
                CPLRetainOutput = new FileStream(targetDestinationPath + "\\" + ParseDeviceFolderName(targetFilePath) + ".csv", FileMode.Create);
            }
            catch
            {
                Console.WriteLine("Error creating " + ParseDeviceFolderName(targetDestinationPath) + ". Application might not have sufficient write permissions.");
                WriteStatusBox("Error creating " + ParseDeviceFolderName(targetDestinationPath) + ". Application might not have sufficient write permissions.");
                // The source is already open at this point, so it is closed before returning.
                CPLRetain.Close();
                return 0;
            }

            BinaryReader retainBinReader = new BinaryReader(CPLRetain);
            // ASCII encoding writes any byte above 0x7F, cast to char, as '?'.
            StreamWriter retainCSVWriter = new StreamWriter(CPLRetainOutput, System.Text.Encoding.ASCII);
            int deviceDataLocation = 0x10;
            int deviceNameLocation = 0x58;
            int deviceNameSize = 0x10;
            int retainDateLocation = 0x68;
            int retainDataSize = 0x08;
            int configDateLocation = 0x88;

            // The three header lines come from fixed offsets: 16 bytes at 0x58, 16 bytes at 0x68
            // and 8 bytes at 0x88, each byte becoming one character.
            WriteCSVRetainStringInfo(deviceNameLocation, deviceNameSize, ref retainBinReader, ref retainCSVWriter);
            WriteCSVRetainStringInfo(retainDateLocation, deviceNameSize, ref retainBinReader, ref retainCSVWriter);
            WriteCSVRetainStringInfo(configDateLocation, retainDataSize, ref retainBinReader, ref retainCSVWriter);
            WriteCSVRetainData(ref retainBinReader, ref retainCSVWriter);

            Console.WriteLine("Export of file: " + ParseDeviceFolderName(targetFilePath) + " successful.");
            WriteStatusBox("Export of file: " + ParseDeviceFolderName(targetFilePath) + " successful.");
            retainBinReader.Close();
            retainCSVWriter.Close();
            return 1;
        }

        /// <summary>
        /// Chooses the parser from the logging type: 0 uses TFTLogDataSet and 1 uses
        /// TFTLog1131DataSet. Any other type runs no export and leaves the result at 0, which is
        /// reported and returned as a failure. A return other than 0 or 1 prints neither message.
        /// </summary>
        private int LogFileCSVExport(string targetFilePath, string targetDestinationPath, int i_iLogFileType)
        {
            Console.WriteLine("Exporting file " + ParseDeviceFolderName(targetFilePath));
            WriteStatusBox("Exporting file " + ParseDeviceFolderName(targetFilePath));
            int exportResult = 0;

            if (i_iLogFileType == cst_iTraditionalLogging)
            {
                exportResult = TFTLogExport.ExportTFTLogData(new TFTLogDataSet(targetFilePath), targetDestinationPath);
            }
            else if (i_iLogFileType == cst_i1131Logging)
            {
                exportResult = TFTLogExport.ExportTFTLog1131Data(new TFTLog1131DataSet(targetFilePath), targetDestinationPath);
            }

            if (exportResult == 0)
            {
                Console.WriteLine("Export of file: " + ParseDeviceFolderName(targetFilePath) + " failed.");
                WriteStatusBox("Export of file: " + ParseDeviceFolderName(targetFilePath) + " failed.");
            }

            if (exportResult == 1)
            {
                Console.WriteLine("Export of file: " + ParseDeviceFolderName(targetFilePath) + " successful.");
                WriteStatusBox("Export of file: " + ParseDeviceFolderName(targetFilePath) + " successful.");
            }
            return exportResult;
        }

        /// <summary>
        /// Seeks to an absolute offset, so earlier reads do not affect where it starts. If fewer
        /// than infoSize bytes remain, the unread tail of the buffer stays zero and is written as
        /// NUL characters. The line always ends with a newline.
        /// </summary>
        private void WriteCSVRetainStringInfo(int infoLocation, int infoSize, ref BinaryReader retainBinReader, ref StreamWriter retainCSVWriter)
        {
            retainBinReader.BaseStream.Position = infoLocation;
            byte[] dataBuffer = new byte[infoSize];
            retainBinReader.Read(dataBuffer, 0, infoSize);
            for (int i = 0; i < dataBuffer.Length; i++)
            {
                retainCSVWriter.Write((char)dataBuffer[i]);
            }
            retainCSVWriter.WriteLine();
            return;
        }

        /// <summary>
        /// Reads 9-byte records starting at offset 0x100. Each record holds device, board and
        /// channel bytes, then a little-endian 32-bit channel value in bytes 3 to 6, then alarm and
        /// acknowledge bytes. For example, bytes 3 to 6 of 0x01 0x02 0x00 0x00 give 513. Each
        /// record becomes one CSV row ending in a trailing comma.
        /// </summary>
        private void WriteCSVRetainData(ref BinaryReader retainBinReader, ref StreamWriter retainCSVWriter)
        {
            int retainStartLocation = 0x100;
            int retainDataSize = 9;
            retainBinReader.BaseStream.Position = retainStartLocation;

            retainCSVWriter.WriteLine("Device, Board, Channel, Channel Value, Alarm, Ack");

            // The loop ends when fewer than two bytes remain, or at a record whose five
            // single-byte fields are all 0xFF, whatever its value bytes hold. A short final record
            // is read into a fresh zeroed buffer, so its missing bytes appear as 0.
            while (retainBinReader.BaseStream.Position < (retainBinReader.BaseStream.Length - 1))
            {
                byte deviceNo;
                byte boardId;
                byte channelNumber;
                UInt32 channelValue;
                byte alarmStatus;
                byte acknowledge;
                byte[] dataBuffer = new byte[retainDataSize];

                retainBinReader.Read(dataBuffer, 0, retainDataSize);

                deviceNo = dataBuffer[0];
                boardId = dataBuffer[1];
                channelNumber = dataBuffer[2];
                channelValue = (UInt32)(dataBuffer[6] << 24) + (UInt32)(dataBuffer[5] << 16) +
                    (UInt32)(dataBuffer[4] << 8) + (UInt32)(dataBuffer[3]);
                alarmStatus = dataBuffer[7];
                acknowledge = dataBuffer[8];
                if ((deviceNo == 0xFF) &&
                    (boardId == 0xFF) &&
                    (channelNumber == 0xFF) &&
                    (alarmStatus == 0xFF) &&
                    (acknowledge == 0xFF))
                {
                    return;
                }
                retainCSVWriter.Write(Convert.ToString(deviceNo) + ",");
                retainCSVWriter.Write(Convert.ToString(boardId) + ",");
                retainCSVWriter.Write(Convert.ToString(channelNumber) + ",");
                retainCSVWriter.Write(Convert.ToString(channelValue) + ",");
                retainCSVWriter.Write(Convert.ToString(alarmStatus) + ",");
                retainCSVWriter.WriteLine(Convert.ToString(acknowledge) + ",");
            }
        }

        /// <summary>
        /// Returns the text after the last backslash or platform separator; here it names files in
        /// messages and in the output path. A trailing separator, no separator, or an empty path
        /// gives an empty string.
        /// </summary>
        private string ParseDeviceFolderName(string folderPath)
        {
            string deviceFolderName = "";

            for (int i = folderPath.Length - 1; i >= 0; i--)
            {
                if (folderPath[i].Equals('\\') || folderPath[i].Equals(Path.DirectorySeparatorChar))
                {
                    deviceFolderName = folderPath.Remove(0, i + 1);
                    break;
                }
            }
            return deviceFolderName;
        }

        private string ParseParentDirectory(string childPath)
        {
            string parentDirectory = "";

            if (childPath[childPath.Length - 1].Equals('\\'))
            {
                childPath = childPath.Remove(childPath.Length - 1, 1);
            }

            for (int i = childPath.Length - 1; i >= 0; i--)
            {
                if (childPath[i].Equals('\\'))
                {
                    parentDirectory = childPath.Remove(i, childPath.Length - i);
                    break;
                }
            }
            return parentDirectory;
        }

        private void textBoxUpdate(String textToUpdate)
        {
            textBoxStatus.Text = textToUpdate;
        }

        private delegate void UpdateLog(String textToUpdate);

        /// <summary>
        /// BeginInvoke queues the update on the text box's UI thread and returns without waiting.
        /// Each message replaces the box's whole text, so only the latest one stays visible.
        /// </summary>
        private void WriteStatusBox(String textToWrite)
        {
            textBoxStatus.BeginInvoke(new UpdateLog(textBoxUpdate),
                new object[] { textToWrite });
        }

        /// <summary>
        /// Compared with the value from GetTypeLogging to choose the log parser.
        /// </summary>
        private const int cst_iTraditionalLogging = 0;
        private const int cst_i1131Logging = 1;

        private TreeNodeCollection collectionToExport;

        private TextBox textBoxStatus;

        private static Color defaultColor = Color.Black;
        private static Color successfulExportColor = Color.Green;
        private static Color failedExportColor = Color.Red;
    }
}
