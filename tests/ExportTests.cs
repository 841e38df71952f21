using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using static FirmwareTool.Tests.TestWindow;

using FirmwareTool.Export;
using FirmwareTool.TFT_Logging;

namespace FirmwareTool.Tests
{
    /// <summary>
    /// Builds retain and log files in the layouts the program reads (retain: FileExporter and
    /// FirmwareChecker; logs: DeviceFileRetrieval.LogFileMerge and the TFT_Logging and
    /// TFT_Logging_1131 parsers).
    /// </summary>
    internal static class ExportTestFiles
    {
        public const int SectorSize = 131072;

        /// <summary>
        /// A retain binary: "CPL-RETAIN" at 0x58, 9-byte records from 0x100 (device, board,
        /// channel, value u32 LE, alarm, ack), an end record of 0xFF, and the CRC-16/MODBUS of
        /// bytes 256..end at 200.
        /// </summary>
        public static byte[] Retain(byte[][] records, byte[] afterEnd)
        {
            byte[] file = new byte[0x100 + 9 * records.Length + 9 + afterEnd.Length];
            Ascii("CPL-RETAIN").CopyTo(file, 0x58);
            Ascii("XP").CopyTo(file, 0x68);
            Ascii("v6.0.1.11").CopyTo(file, 136);
            for (int i = 0; i < records.Length; i++)
            {
                records[i].CopyTo(file, 0x100 + 9 * i);
            }
            for (int i = 0; i < 9; i++)
            {
                file[0x100 + 9 * records.Length + i] = 0xFF;
            }
            afterEnd.CopyTo(file, file.Length - afterEnd.Length);
            ushort crc = Crc16(file, 256);
            file[200] = (byte)crc;
            file[201] = (byte)(crc >> 8);
            return file;
        }

        public static byte[] RetainRecord(byte device, byte board, byte channel, uint value, byte alarm, byte ack)
        {
            byte[] record = { device, board, channel, 0, 0, 0, 0, alarm, ack };
            BitConverter.GetBytes(value).CopyTo(record, 3);
            return record;
        }

        /// <summary>
        /// A log file as retrieval writes it: the 80-byte header, log_setup, then log_data.
        /// </summary>
        public static void WriteLog(string path, byte[] setup, params byte[][] sectors)
        {
            LogFileHeader header = new LogFileHeader();
            header.TimeDate.Year = "2024";
            header.TimeDate.Month = "03";
            header.TimeDate.Day = "06";
            header.TimeDate.Hour = "12";
            header.TimeDate.Minute = "00";
            header.TimeDate.Second = "00";
            header.SetupSize = (uint)setup.Length;
            header.DataSize = (uint)(sectors.Length * SectorSize);
            header.FileSize = 5 + header.SetupSize + header.DataSize;
            header.Write(new FileStream(path, FileMode.Create), 0);
            using (FileStream log = new FileStream(path, FileMode.Append))
            {
                log.Write(setup, 0, setup.Length);
                foreach (byte[] sector in sectors)
                {
                    log.Write(sector, 0, sector.Length);
                }
            }
        }

        /// <summary>
        /// TFT log_setup, version 1: two status text stores of 5976 bytes, the channel count, then
        /// 56-byte channel records. Channel 0 "TEMP1" (analog alarm, stat 40, unit "degC"),
        /// channel 1 "PRESS" (analog status, stat 50, trigger delta 1.5, unit "bar"). The status
        /// texts of stat 40 are Normal/Alarm, of stat 50 Ok/High.
        /// </summary>
        public static byte[] TftSetup()
        {
            byte[] setup = new byte[2 * 5976 + 2 + 2 * 56];
            StatusTexts(setup, 40, "Normal", "Alarm");
            StatusTexts(setup, 50, "Ok", "High");
            setup[2 * 5976] = 2;
            TftChannel(setup, 2 * 5976 + 2, 0, 40, 2500, "TEMP1", "degC");
            TftChannel(setup, 2 * 5976 + 2 + 56, 1, 50, 1500, "PRESS", "bar");
            return setup;
        }

        private static void StatusTexts(byte[] setup, int statIndex, string text0, string text1)
        {
            int statusText = statIndex * 92;
            Utf16(text0).CopyTo(setup, statusText);
            Utf16(text1).CopyTo(setup, statusText + 23);
        }

        private static void TftChannel(byte[] setup, int at, ushort index, byte statIndex, ushort triggerDelta, string tag, string unit)
        {
            BitConverter.GetBytes(index).CopyTo(setup, at);
            BitConverter.GetBytes(triggerDelta).CopyTo(setup, at + 6);
            setup[at + 8] = statIndex;
            Utf16(tag).CopyTo(setup, at + 10);
            Utf16(unit).CopyTo(setup, at + 32);
        }

        /// <summary>
        /// A TFT sector: 18-byte header, 18-byte memories, the padding to 16, 16-byte events; the
        /// rest erased (0xFF).
        /// </summary>
        public static byte[] TftSector(ushort sequence, uint alarmCount, ushort alarmCRC, byte[][] memories, byte[][] events)
        {
            byte[] sector = Erased();
            BitConverter.GetBytes(sequence).CopyTo(sector, 0);
            BitConverter.GetBytes(alarmCount).CopyTo(sector, 2);
            BitConverter.GetBytes(alarmCRC).CopyTo(sector, 6);
            BitConverter.GetBytes((uint)events.Length).CopyTo(sector, 8);
            BitConverter.GetBytes((ushort)0).CopyTo(sector, 12);
            BitConverter.GetBytes((uint)memories.Length).CopyTo(sector, 14);
            for (int i = 0; i < memories.Length; i++)
            {
                memories[i].CopyTo(sector, 18 + 18 * i);
            }
            int eventStart = 18 + 18 * memories.Length + (SectorSize - (18 + 18 * memories.Length)) % 16;
            for (int i = 0; i < events.Length; i++)
            {
                events[i].CopyTo(sector, eventStart + 16 * i);
            }
            return sector;
        }

        public static byte[] TftMemory(ushort channel, ushort count, int value, byte status, byte[] time)
        {
            byte[] memory = new byte[18];
            BitConverter.GetBytes(channel).CopyTo(memory, 0);
            BitConverter.GetBytes(count).CopyTo(memory, 2);
            BitConverter.GetBytes(value).CopyTo(memory, 4);
            memory[8] = status;
            time.CopyTo(memory, 10);
            return memory;
        }

        public static byte[] TftEvent(byte[] time, ushort channel, int value, byte status, EventInfo.EventTypes type)
        {
            byte[] record = new byte[16];
            time.CopyTo(record, 0);
            BitConverter.GetBytes(channel).CopyTo(record, 8);
            BitConverter.GetBytes(value).CopyTo(record, 10);
            record[14] = status;
            record[15] = (byte)type;
            return record;
        }

        /// <summary>
        /// 1131 log_setup: channel count and 32-byte channels, sized so that log_data, and with
        /// it the start header the parser reads at file offset 56792, follows it.
        /// </summary>
        public static byte[] Setup1131()
        {
            byte[] setup = new byte[56792 - 80];
            setup[0] = 1;
            Utf16("PUMP").CopyTo(setup, 2 + 10);
            return setup;
        }

        /// <summary>
        /// The first 1131 sector: header (sequence 1, item count, time), the item headers
        /// (8 bytes and a 50-byte name each), then from where the parser starts them the item
        /// values and, 4 bytes on, the events. Items: PUMP_SPEED (index 0) and TANK_LEVEL[1..3]
        /// (indexes 1-3).
        /// </summary>
        public static byte[] Sector1131First(byte[] time, byte[][] values, byte[][] events)
        {
            string[] names = { "PUMP_SPEED", "TANK_LEVEL[1..3]" };
            byte[][] spans = { new byte[] { 0, 0 }, new byte[] { 1, 3 } };
            byte[] sector = Header1131(1, 4, time);
            for (int i = 0; i < names.Length; i++)
            {
                int at = 14 + 58 * i;
                BitConverter.GetBytes((ushort)i).CopyTo(sector, at);
                sector[at + 2] = spans[i][0];
                sector[at + 3] = spans[i][1];
                Array.Clear(sector, at + 4, 4 + 50);
                Ascii(names[i]).CopyTo(sector, at + 8);
            }
            int headersLength = 58 * names.Length + 22;
            int recordStart = 14 + headersLength + (SectorSize - headersLength) % 14;
            for (int i = 0; i < values.Length; i++)
            {
                values[i].CopyTo(sector, recordStart + 14 * i);
            }
            for (int i = 0; i < events.Length; i++)
            {
                events[i].CopyTo(sector, recordStart + 14 * (values.Length + i) + 4);
            }
            return sector;
        }

        public static byte[] Sector1131(ushort sequence, byte[] time, byte[][] events)
        {
            byte[] sector = Header1131(sequence, 4, time);
            for (int i = 0; i < events.Length; i++)
            {
                events[i].CopyTo(sector, 14 + 14 * i);
            }
            return sector;
        }

        private static byte[] Header1131(ushort sequence, uint items, byte[] time)
        {
            byte[] sector = Erased();
            BitConverter.GetBytes(sequence).CopyTo(sector, 0);
            BitConverter.GetBytes(items).CopyTo(sector, 2);
            time.CopyTo(sector, 6);
            return sector;
        }

        public static byte[] Record1131(byte[] time, ushort index, int value)
        {
            byte[] record = new byte[14];
            time.CopyTo(record, 0);
            BitConverter.GetBytes(index).CopyTo(record, 8);
            BitConverter.GetBytes(value).CopyTo(record, 10);
            return record;
        }

        /// <summary>
        /// Log time: year, month, day, hour, minute, second, centisecond, valid.
        /// </summary>
        public static byte[] Time(byte year, byte month, byte day, byte hour, byte minute, byte second)
        {
            return new byte[] { year, month, day, hour, minute, second, 0, 1 };
        }

        public static byte[] Erased()
        {
            byte[] sector = new byte[SectorSize];
            for (int i = 0; i < sector.Length; i++)
            {
                sector[i] = 0xFF;
            }
            return sector;
        }

        private static byte[] Ascii(string text)
        {
            return Encoding.ASCII.GetBytes(text);
        }

        private static byte[] Utf16(string text)
        {
            return Encoding.Unicode.GetBytes(text);
        }
    }

    [Collection("Devices")]
    public class ExportTests : IDisposable
    {
        private readonly string _setupFolder;

        public ExportTests()
        {
            _setupFolder = Path.Combine(Path.GetTempPath(), "ExportTests" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
        }

        public void Dispose()
        {
            Directory.Delete(_setupFolder, true);
        }

        private string DeviceFolder(string deviceFolderName)
        {
            return Directory.CreateDirectory(Path.Combine(_setupFolder, "XP", deviceFolderName)).FullName;
        }

        private static FileExportNode FileNode(TreeView exportTree, string deviceFolderName, string fileName)
        {
            TreeNode deviceNode = exportTree.Nodes.Cast<TreeNode>().FirstOrDefault(n => n.Text == deviceFolderName);
            return deviceNode == null ? null : deviceNode.Nodes.Cast<FileExportNode>().FirstOrDefault(n => n.Text == fileName);
        }

        /// <summary>
        /// As its user does it, once the setup folder is chosen: select the file in the export tab's
        /// tree, tick the panel's export box (or, with none named, the file's box in the tree) and
        /// press Export; returns the node once coloured.
        /// </summary>
        private static FileExportNode ExportFromMainWindow(FormFirmwareTool mainWindow, string deviceFolderName, string fileName, string exportCheckBox)
        {
            Find<TabControl>(mainWindow, "tabControlMain").SelectedTab = Find<TabPage>(mainWindow, "tabPageExport");
            TreeView exportTree = Find<TreeView>(mainWindow, "treeViewExport");
            FileExportNode node = FileNode(exportTree, deviceFolderName, fileName);
            exportTree.SelectedNode = node;
            if (exportCheckBox != null)
            {
                Find<CheckBox>(mainWindow, exportCheckBox).Checked = true;
            }
            else
            {
                // The tree raises AfterCheck ByMouse for a click on the node's box.
                node.Checked = true;
                typeof(FormFirmwareTool).GetMethod("treeViewExport_AfterCheck", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(mainWindow, new object[] { exportTree, new TreeViewEventArgs(node, TreeViewAction.ByMouse) });
            }
            Find<Button>(mainWindow, "buttonExport").PerformClick();
            PumpUntil(() => node.ForeColor != Color.Black, 20);
            PumpUntil(() => Find<TextBox>(mainWindow, "textBoxStatus").Text.StartsWith("Export of file"), 20);
            return node;
        }

        /// <summary>
        /// J13: the export tree lists a device folder's retain and log files when the setup folder
        /// is chosen, and drops a file deleted afterwards.
        /// </summary>
        [Fact]
        public void ExportTreeListsRetainAndLogFilesAndDropsDeletedOne()
        {
            string xp05 = DeviceFolder("XP05");
            File.WriteAllBytes(Path.Combine(xp05, "RetainXP05_20240306.BIN"), ExportTestFiles.Retain(new byte[0][], new byte[0]));
            string logFile = Path.Combine(xp05, "LogXP05_20240306.bin");
            ExportTestFiles.WriteLog(logFile, ExportTestFiles.TftSetup(), ExportTestFiles.Erased());

            using (FormFirmwareTool mainWindow = new FormFirmwareTool())
            {
                mainWindow.Show();
                mainWindow.SetSetupFolder(_setupFolder);
                TreeView exportTree = Find<TreeView>(mainWindow, "treeViewExport");

                Assert.Equal((int)FileExportNode.binaryTypeSignatures.CPL_RETAIN, FileNode(exportTree, "XP05", "RetainXP05_20240306.BIN").BinaryType);
                Assert.Equal((int)FileExportNode.binaryTypeSignatures.TFT_LOG, FileNode(exportTree, "XP05", "LogXP05_20240306.bin").BinaryType);

                File.Delete(logFile);
                PumpUntil(() => FileNode(exportTree, "XP05", "LogXP05_20240306.bin") == null, 20);
                Assert.Null(FileNode(exportTree, "XP05", "LogXP05_20240306.bin"));
                Assert.NotNull(FileNode(exportTree, "XP05", "RetainXP05_20240306.BIN"));
                mainWindow.Close();
            }
        }

        /// <summary>
        /// J14: a retain binary exported to a chosen destination gives one CSV row per record, up
        /// to the end record.
        /// </summary>
        [Fact]
        public void RetainExportWritesItsRecordsAsCsvRows()
        {
            string xp05 = DeviceFolder("XP05");
            byte[][] records = {
                ExportTestFiles.RetainRecord(5, 1, 3, 123456, 0, 1),
                ExportTestFiles.RetainRecord(5, 2, 7, 4000000000, 1, 0)
            };
            byte[] afterEnd = ExportTestFiles.RetainRecord(9, 9, 9, 9, 9, 9);
            File.WriteAllBytes(Path.Combine(xp05, "RetainXP05_20240306.BIN"), ExportTestFiles.Retain(records, afterEnd));
            string destination = Directory.CreateDirectory(Path.Combine(_setupFolder, "csv")).FullName;

            using (FormFirmwareTool mainWindow = new FormFirmwareTool())
            {
                mainWindow.Show();
                mainWindow.SetSetupFolder(_setupFolder);
                // What the panel's destination picker sets.
                FileNode(Find<TreeView>(mainWindow, "treeViewExport"), "XP05", "RetainXP05_20240306.BIN").FileExportForm.RetainCSVDestination = destination;
                FileExportNode node = ExportFromMainWindow(mainWindow, "XP05", "RetainXP05_20240306.BIN", "checkBoxExpRet");

                Assert.Equal(Color.Green, node.ForeColor);
                string[] csv = File.ReadAllLines(Path.Combine(destination, "RetainXP05_20240306.BIN.csv"));
                Assert.StartsWith("CPL-RETAIN", csv[0]);
                Assert.Equal(new[] { "Device, Board, Channel, Channel Value, Alarm, Ack", "5,1,3,123456,0,1,", "5,2,7,4000000000,1,0," }, csv.Skip(3));
                mainWindow.Close();
            }
        }

        /// <summary>
        /// J15: a TFT log, checked in the export tree, gives the Statistical CSV (each channel's memory of the newest sector,
        /// updated by that sector's events) and the Chronological CSV (the events of the sectors
        /// of one log, oldest first).
        /// </summary>
        [Fact]
        public void TftLogExportWritesStatisticalAndChronologicalCsv()
        {
            string xp05 = DeviceFolder("XP05");
            byte[] t0 = ExportTestFiles.Time(24, 3, 5, 10, 0, 0);
            byte[] t1 = ExportTestFiles.Time(24, 3, 5, 10, 15, 30);
            byte[] t2 = ExportTestFiles.Time(24, 3, 5, 11, 20, 45);
            byte[] t3 = ExportTestFiles.Time(24, 3, 5, 12, 0, 0);
            byte[] sector1 = ExportTestFiles.TftSector(1, 1, 0x1234,
                new[] { ExportTestFiles.TftMemory(0, 3, 21500, 0, t0), ExportTestFiles.TftMemory(1, 1, 1000, 0, t0) },
                new[] { ExportTestFiles.TftEvent(t1, 0, 25750, 1, EventInfo.EventTypes.Alarm) });
            byte[] sector2 = ExportTestFiles.TftSector(2, 1, 0x1234,
                new[] { ExportTestFiles.TftMemory(0, 4, 25750, 1, t1), ExportTestFiles.TftMemory(1, 1, 1000, 0, t0) },
                new[] { ExportTestFiles.TftEvent(t2, 1, 2500, 1, EventInfo.EventTypes.Event), ExportTestFiles.TftEvent(t3, 0, 19000, 0, EventInfo.EventTypes.Alarm) });
            ExportTestFiles.WriteLog(Path.Combine(xp05, "LogXP05_20240306.bin"), ExportTestFiles.TftSetup(), sector1, sector2);

            using (FormFirmwareTool mainWindow = new FormFirmwareTool())
            {
                mainWindow.Show();
                mainWindow.SetSetupFolder(_setupFolder);
                FileExportNode node = ExportFromMainWindow(mainWindow, "XP05", "LogXP05_20240306.bin", null);

                Assert.Equal(Color.Green, node.ForeColor);
                Assert.Equal(new[] {
                    "Date,Time,Tag,Value,Unit,Trigger,Status,Count",
                    "24-03-05,12:00:00,TEMP1,19,degC,<a>,Normal,5",
                    "24-03-05,11:20:45,PRESS,2.5,bar,1.5,High,2"
                }, File.ReadAllLines(Path.Combine(xp05, "StatisticalLogXP05_20240306.bin.csv")));
                Assert.Equal(new[] {
                    "Date,Time,Tag,Value,Unit,Trigger,Status",
                    "24-03-05,10:15:30,TEMP1,25.75,degC,<a>,Alarm",
                    "24-03-05,11:20:45,PRESS,2.5,bar,1.5,High",
                    "24-03-05,12:00:00,TEMP1,19,degC,<a>,Normal"
                }, File.ReadAllLines(Path.Combine(xp05, "ChronologicalLogXP05_20240306.bin.csv")));
                mainWindow.Close();
            }
        }

        /// <summary>
        /// J16: the log of a device whose logging type is 1131 gives the 1131 Chronological CSV:
        /// the item values, then the events, named after the log's item headers.
        /// </summary>
        [Fact]
        public void Pal1131LogExportWritesChronologicalCsv()
        {
            string xp07 = DeviceFolder("XP07");
            byte[] t0 = ExportTestFiles.Time(24, 3, 5, 9, 0, 0);
            byte[] sector1 = ExportTestFiles.Sector1131First(t0,
                new[] {
                    ExportTestFiles.Record1131(t0, 0, 1234), ExportTestFiles.Record1131(t0, 1, 1500),
                    ExportTestFiles.Record1131(t0, 2, 2750), ExportTestFiles.Record1131(t0, 3, -500)
                },
                new[] { ExportTestFiles.Record1131(ExportTestFiles.Time(24, 3, 5, 9, 30, 15), 2, 880) });
            byte[] sector2 = ExportTestFiles.Sector1131(2, ExportTestFiles.Time(24, 3, 6, 8, 0, 0),
                new[] { ExportTestFiles.Record1131(ExportTestFiles.Time(24, 3, 6, 8, 5, 0), 0, 4321) });
            ExportTestFiles.WriteLog(Path.Combine(xp07, "LogXP07_20240306.bin"), ExportTestFiles.Setup1131(), sector1, sector2);

            using (FormFirmwareTool mainWindow = new FormFirmwareTool())
            {
                mainWindow.Show();
                mainWindow.SetSetupFolder(_setupFolder);
                FormFirmwareTool.MyApp.List_XP_TypeLogging.Add(new List_Type_Logging { Number = 7, Type = 1 });
                FileExportNode node = ExportFromMainWindow(mainWindow, "XP07", "LogXP07_20240306.bin", "checkBoxExpLogFile");

                Assert.Equal(Color.Green, node.ForeColor);
                Assert.Equal(new[] {
                    "Date,Time,Name,Index,Value",
                    "24-03-05,09:00:00,PUMP_SPEED,0,1.234",
                    "24-03-05,09:00:00,TANK_LEVEL[1],1,1.5",
                    "24-03-05,09:00:00,TANK_LEVEL[2],2,2.75",
                    "24-03-05,09:00:00,TANK_LEVEL[3],3,-0.5",
                    "24-03-05,09:30:15,TANK_LEVEL[2],2,0.88",
                    "24-03-06,08:05:00,PUMP_SPEED,0,4.321"
                }, File.ReadAllLines(Path.Combine(xp07, "ChronologicalLogXP07_20240306.bin.csv")));
                Assert.False(File.Exists(Path.Combine(xp07, "StatisticalLogXP07_20240306.bin.csv")));
                mainWindow.Close();
            }
        }
        /// <summary>
        /// The tree lists a retain file only when its CRC matches; a retain file too short to hold
        /// the checked part (here 100 bytes) does not pass.
        /// </summary>
        [Fact]
        public void ExportTreeLeavesOutBadCrcAndTooShortFiles()
        {
            string xp05 = DeviceFolder("XP05");
            byte[] badCRC = ExportTestFiles.Retain(new[] { ExportTestFiles.RetainRecord(5, 1, 3, 7, 0, 0) }, new byte[0]);
            badCRC[0x103]++;
            File.WriteAllBytes(Path.Combine(xp05, "BadCRC.BIN"), badCRC);
            byte[] tooShort = new byte[100];
            Array.Copy(ExportTestFiles.Retain(new byte[0][], new byte[0]), tooShort, tooShort.Length);
            File.WriteAllBytes(Path.Combine(xp05, "TooShort.BIN"), tooShort);

            using (TreeView exportTree = new TreeView())
            {
                ExportFileTreePopulator populator = new ExportFileTreePopulator(exportTree);
                populator.SetupFolder = _setupFolder;
                populator.AddNewFile(Path.Combine(xp05, "TooShort.BIN"));
                populator.AddNewFile(Path.Combine(xp05, "BadCRC.BIN"));

                Assert.Empty(exportTree.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()));
            }
        }

        /// <summary>
        /// Erased (0xFF) sectors and the zero padding retrieval adds up to 6 MB give no rows: the
        /// CSVs hold only the written sector's values, for both log parsers.
        /// </summary>
        [Fact]
        public void LogExportsSkipErasedAndPaddingSectors()
        {
            string folder = DeviceFolder("XP05");
            byte[] t0 = ExportTestFiles.Time(24, 3, 5, 10, 0, 0);
            byte[] t1 = ExportTestFiles.Time(24, 3, 5, 10, 15, 30);
            byte[] tftSector = ExportTestFiles.TftSector(1, 1, 0x1234,
                new[] { ExportTestFiles.TftMemory(0, 3, 21500, 0, t0) },
                new[] { ExportTestFiles.TftEvent(t1, 0, 25750, 1, EventInfo.EventTypes.Alarm) });
            string tftLog = Path.Combine(folder, "Tft.bin");
            ExportTestFiles.WriteLog(tftLog, ExportTestFiles.TftSetup(), ExportTestFiles.Erased(), tftSector, new byte[ExportTestFiles.SectorSize]);
            byte[] sector1131 = ExportTestFiles.Sector1131First(t0, new[] { ExportTestFiles.Record1131(t0, 0, 1234) },
                new[] { ExportTestFiles.Record1131(t1, 2, 880) });
            string log1131 = Path.Combine(folder, "Pal1131.bin");
            ExportTestFiles.WriteLog(log1131, ExportTestFiles.Setup1131(), sector1131, ExportTestFiles.Erased(), new byte[ExportTestFiles.SectorSize]);

            Assert.Equal(1, TFTLogExport.ExportTFTLogData(new TFTLogDataSet(tftLog), folder));
            Assert.Equal(1, TFTLogExport.ExportTFTLog1131Data(new TFT_Logging_1131.TFTLog1131DataSet(log1131), folder));

            Assert.Equal(new[] { "Date,Time,Tag,Value,Unit,Trigger,Status,Count", "24-03-05,10:15:30,TEMP1,25.75,degC,<a>,Alarm,4" },
                File.ReadAllLines(Path.Combine(folder, "StatisticalTft.bin.csv")));
            Assert.Equal(new[] { "Date,Time,Tag,Value,Unit,Trigger,Status", "24-03-05,10:15:30,TEMP1,25.75,degC,<a>,Alarm" },
                File.ReadAllLines(Path.Combine(folder, "ChronologicalTft.bin.csv")));
            Assert.Equal(new[] { "Date,Time,Name,Index,Value", "24-03-05,10:00:00,PUMP_SPEED,0,1.234", "24-03-05,10:15:30,TANK_LEVEL[2],2,0.88" },
                File.ReadAllLines(Path.Combine(folder, "ChronologicalPal1131.bin.csv")));
        }

        /// <summary>
        /// The TFT log setup keeps channel tags and units as 16-bit characters, low byte first: a
        /// tag and a unit beyond Latin-1 read as written.
        /// </summary>
        [Fact]
        public void TftLogSetupReadsSixteenBitTagsAndUnits()
        {
            byte[] setup = ExportTestFiles.TftSetup();
            int channel1 = 2 * 5976 + 2 + 56;
            Encoding.Unicode.GetBytes("\u0394P\0\0\0").CopyTo(setup, channel1 + 10);
            Encoding.Unicode.GetBytes("k\u03A9\0").CopyTo(setup, channel1 + 32);
            string logFile = Path.Combine(DeviceFolder("XP05"), "LogXP05_20240306.bin");
            ExportTestFiles.WriteLog(logFile, setup, ExportTestFiles.Erased());

            TFTLogSetup parsed = new TFTLogDataSet(logFile).CurrentLogSetup;
            Assert.Equal("\u0394P", parsed.GetAssociatedTag(1));
            Assert.Equal("k\u03A9", parsed.GetAssociatedEngUnit(1));
        }

        /// <summary>
        /// A log file cut short of a whole sector holds no log: its export fails, shown in red and
        /// in the status box, and writes no CSV.
        /// </summary>
        [Fact]
        public void TruncatedLogExportFails()
        {
            string xp05 = DeviceFolder("XP05");
            string logFile = Path.Combine(xp05, "LogXP05_20240306.bin");
            ExportTestFiles.WriteLog(logFile, ExportTestFiles.TftSetup(), new byte[ExportTestFiles.SectorSize - 1]);

            using (FormFirmwareTool mainWindow = new FormFirmwareTool())
            {
                mainWindow.Show();
                mainWindow.SetSetupFolder(_setupFolder);
                FileExportNode node = ExportFromMainWindow(mainWindow, "XP05", "LogXP05_20240306.bin", "checkBoxExpLogFile");

                Assert.Equal(Color.Red, node.ForeColor);
                Assert.Equal("Export of file: LogXP05_20240306.bin failed.", Find<TextBox>(mainWindow, "textBoxStatus").Text);
                Assert.Equal(new[] { logFile }, Directory.GetFiles(xp05));
                mainWindow.Close();
            }
        }
    }
}
