using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using static FirmwareTool.Tests.TestWindow;

using FirmwareTool.Device;
using FirmwareTool.Installation;

namespace FirmwareTool.Tests
{
    /// <summary>
    /// J9-J11 and J20 from the main window against stand-in devices 12-17, and the rules they rest on.
    /// Every test starts its devices in folders of its own under _folder.
    /// </summary>
    [Collection("Devices")]
    public class InstallationTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "fwt-install-" + Guid.NewGuid().ToString("N"));
        private readonly List<int> _started = new List<int>();

        public InstallationTests()
        {
            Settings.device_network = StandInDevices.Network;
        }

        public void Dispose()
        {
            if (_started.Count > 0)
            {
                StandInDevices.Stop(_started.ToArray());
            }
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
        }

        /// <summary>
        /// J10: Select all and Install write the loader, the application and the setup file found
        /// for the device; it holds them and reports their CRCs, and the window reports success.
        /// </summary>
        [Fact]
        public void InstallWritesLoaderApplicationAndSetupToTheDevice()
        {
            string device = StartDevice(12, "--type", "XP");
            string firmware = _folder + "/Firmware/";
            Write(firmware + "XP_BL.BIN", Image("CPL-BL-ETH", "XP", "1.0.0.5", 2));
            Write(firmware + "XP_FW.BIN", Image("CPL-FW", "XP", "2.1.0.9", 2));
            string setup = _folder + "/setup/";
            Write(setup + "XP/XP12/SetupXP12_20260101.BIN", Image("CPL-SETUP", "XP", "1.0.0.1", 2));

            RunWindow(window =>
            {
                window.SetSetupFolder(setup);
                window.SetFirmwareFolder(firmware);
                Detect(window, 12);
                PraxisDeviceNode node = Node(window, 12);
                node.TreeView.SelectedNode = node;
                node.Checked = true;
                Click(window, "buttonSelectAll");
                Click(window, "buttonInstall");

                TextBox status = Find<TextBox>(window, "textBoxStatus");
                Assert.True(PumpUntil(() => status.Text == "Installation successful.", 150), status.Text);
                foreach (string file in new[] { "XP_BL.BIN", "XP_FW.BIN" })
                {
                    Assert.Equal(File.ReadAllBytes(firmware + file), File.ReadAllBytes(Path.Combine(device, file)));
                }
                Assert.Equal(File.ReadAllBytes(setup + "XP/XP12/SetupXP12_20260101.BIN"), File.ReadAllBytes(Path.Combine(device, "SetupXP12_20260101.BIN")));
                byte[] crcs = Reply(window, 12, ZalleLor_Global_DotNet.PAT_MSG_TYPE.MG_ES_MT_FILE_CRC);
                Assert.Equal(FirmwareChecker.GetFileCRC(firmware + "XP_BL.BIN"), BitConverter.ToUInt16(crcs, 2));
                Assert.Equal(FirmwareChecker.GetFileCRC(firmware + "XP_FW.BIN"), BitConverter.ToUInt16(crcs, 4));
                Assert.Equal(FirmwareChecker.GetFileCRC(setup + "XP/XP12/SetupXP12_20260101.BIN"), BitConverter.ToUInt16(crcs, 6));
                Assert.Equal(System.Drawing.Color.Green, node.ForeColor);
            });
        }

        /// <summary>
        /// J20: stand-alone panels take their loader and application from the Stand-alone Firmware
        /// Folder. Panel 16 receives them under their own names; panel 17, which answers only at
        /// .249 while in its loader, is reached there and receives PANEL_BL.BIN and PANEL_FW.BIN.
        /// Both end in their application, at their own number and address. Panel 17, stopped in
        /// a second run after it was reached at the alias, gets them back too.
        /// </summary>
        [Fact]
        public void StandAlonePanelsGetTheirFilesFromTheStandAloneFolder()
        {
            string panel = StartDevice(16, "--type", "WIPERS-CPL");
            string aliased = StartDevice(17, "--type", "WIPERS-CPL", "--alias");
            string standAlone = _folder + "/StandAlone/";
            Write(standAlone + "WIPERS_BL.BIN", Image("CPL-BL-USB", "WIPERS-CPL", "1.0.0.5", 4));
            Write(standAlone + "WIPERS_FW.BIN", Image("CPL-FW", "WIPERS-CPL", "2.1.0.9", 4));
            Directory.CreateDirectory(_folder + "/setup");

            RunWindow(window =>
            {
                window.SetSetupFolder(_folder + "/setup/");
                window.SetFirmwareFolderStdAlone(standAlone);
                Detect(window, 16, 17);
                Assert.Equal("WIPERS-CPL - Window Wiper Panel", Node(window, 17).DeviceType);
                foreach (int number in new[] { 16, 17 })
                {
                    Node(window, number).TreeView.SelectedNode = Node(window, number);
                    Node(window, number).Checked = true;
                    Click(window, "buttonSelectAll");
                }
                Assert.Equal("WIPERS_BL.BIN", Find<TextBox>(window, "textBoxLoader").Text);
                Assert.Equal("WIPERS_FW.BIN", Find<ComboBox>(window, "comboBoxApplication").Text);
                Click(window, "buttonInstall");

                TextBox status = Find<TextBox>(window, "textBoxStatus");
                Assert.True(PumpUntil(() => status.Text == "Installation successful.", 240), status.Text);
                Assert.Equal(File.ReadAllBytes(standAlone + "WIPERS_BL.BIN"), File.ReadAllBytes(Path.Combine(panel, "WIPERS_BL.BIN")));
                Assert.Equal(File.ReadAllBytes(standAlone + "WIPERS_FW.BIN"), File.ReadAllBytes(Path.Combine(panel, "WIPERS_FW.BIN")));
                Assert.Equal(File.ReadAllBytes(standAlone + "WIPERS_BL.BIN"), File.ReadAllBytes(Path.Combine(aliased, "PANEL_BL.BIN")));
                Assert.Equal(File.ReadAllBytes(standAlone + "WIPERS_FW.BIN"), File.ReadAllBytes(Path.Combine(aliased, "PANEL_FW.BIN")));
                Assert.Equal(17, Node(window, 17).DeviceNumber);
                Assert.Equal(StandInDevices.Address(17), Node(window, 17).IPAddress);
                foreach (int number in new[] { 16, 17 })
                {
                    // The loader flag of the TYPE reply: byte 4 of the short layout, bit 0 of byte 2 of the long one.
                    byte[] type = Reply(window, number, ZalleLor_Global_DotNet.PAT_MSG_TYPE.MG_ES_MT_TYPE);
                    Assert.Equal(0, type.Length == 110 ? type[4] : type[2] & 1);
                }

                PraxisDeviceNode aliasedNode = Node(window, 17);
                Node(window, 16).Checked = false;
                aliasedNode.TreeView.SelectedNode = aliasedNode;
                aliasedNode.Checked = true;
                Click(window, "buttonSelectAll");
                status.Text = "";
                Click(window, "buttonInstall");
                Assert.True(PumpUntil(() => aliasedNode.DeviceNumber == 249, 60));
                Click(window, "buttonStop");
                Assert.True(PumpUntil(() => status.Text == "Partial installation success." || status.Text == "Full installation failure.", 120), status.Text);
                Assert.Equal(17, aliasedNode.DeviceNumber);
                Assert.Equal(StandInDevices.Address(17), aliasedNode.IPAddress);
            });
        }

        /// <summary>
        /// J9: the panel shows the files located for the selected device; after Select all, Flag
        /// needed files keeps only what differs from the device: the application whose CRC differs
        /// (and the setup file with it) on 13, nothing on 12, whose loader, application and IO
        /// module versions match.
        /// </summary>
        [Fact]
        public void FlagNeededFilesKeepsOnlyTheFilesThatDiffer()
        {
            string device12 = StartDevice(12, "--type", "XP", "--io", "STD");
            StartDevice(13, "--type", "XP", "--app-version", "2.1.0.8");
            string firmware = _folder + "/Firmware/";
            Write(firmware + "XP_BL.BIN", File.ReadAllBytes(Path.Combine(device12, "XP_BL.BIN")));
            Write(firmware + "XP_FW.BIN", File.ReadAllBytes(Path.Combine(device12, "XP_FW.BIN")));
            Write(firmware + "Loader-IOM.bin", File.ReadAllBytes(Path.Combine(device12, "io1_cl.bin")));
            Write(firmware + "IOB_STD.BIN", File.ReadAllBytes(Path.Combine(device12, "io1_fw.bin")));
            string setup = _folder + "/setup/";
            Write(setup + "XP/XP12/SetupXP12_20260101.BIN", Image("CPL-SETUP", "XP", "1.0.0.1", 2));
            Write(setup + "XP/XP13/SetupXP13_20260101.BIN", Image("CPL-SETUP", "XP", "1.0.0.1", 2));

            RunWindow(window =>
            {
                window.SetSetupFolder(setup);
                window.SetFirmwareFolder(firmware);
                Detect(window, 12, 13);
                PraxisDeviceNode node12 = Node(window, 12);
                PraxisDeviceNode node13 = Node(window, 13);
                foreach (PraxisDeviceNode node in new[] { node12, node13 })
                {
                    node.TreeView.SelectedNode = node;
                    node.Checked = true;
                    Click(window, "buttonSelectAll");
                }
                Assert.Equal("XP_BL.BIN", Find<TextBox>(window, "textBoxLoader").Text);
                Assert.Equal("XP_FW.BIN", Find<ComboBox>(window, "comboBoxApplication").Text);
                Assert.Equal("SetupXP13_20260101.BIN", Find<TextBox>(window, "textBoxSetup").Text);
                Assert.True(node12.installationForm.loaderFile && node12.installationForm.applicationFile && node12.installationForm.setupFile);
                node12.Nodes[0].Checked = true;

                Click(window, "buttonFlagFiles");
                Assert.True(PumpUntil(() => !node12.Checked, 20));
                PumpUntil(() => false, 2);

                DeviceInstallationForm form12 = node12.installationForm;
                DeviceInstallationForm form13 = node13.installationForm;
                Assert.False(form12.loaderFile || form12.applicationFile || form12.setupFile || node12.Nodes[0].Checked);
                Assert.True(node13.Checked);
                Assert.Equal(new[] { false, true, true, false, false },
                    new[] { form13.loaderFile, form13.applicationFile, form13.setupFile, form13.p1131rFile, form13.p1131gFile });
                Assert.False(Find<CheckBox>(window, "checkBoxLoader").Checked);
                Assert.True(Find<CheckBox>(window, "checkBoxApplication").Checked);
            });
        }

        /// <summary>
        /// A device that does not answer the status request gets every file of its type flagged,
        /// and its IO modules unchecked, since its versions are unknown.
        /// </summary>
        [Fact]
        public void FlagNeededFilesFlagsEverythingForADeviceThatDoesNotAnswer()
        {
            string device = StartDevice(14, "--type", "XP", "--io", "STD");
            string firmware = _folder + "/Firmware/";
            Write(firmware + "XP_BL.BIN", File.ReadAllBytes(Path.Combine(device, "XP_BL.BIN")));
            Write(firmware + "XP_FW.BIN", File.ReadAllBytes(Path.Combine(device, "XP_FW.BIN")));
            Directory.CreateDirectory(_folder + "/setup");

            RunWindow(window =>
            {
                window.SetSetupFolder(_folder + "/setup/");
                window.SetFirmwareFolder(firmware);
                Detect(window, 14);
                PraxisDeviceNode node = Node(window, 14);
                node.Checked = true;
                node.Nodes[0].Checked = true;
                StartDevice(14, "--mute");
                EthInfo_Collector collector = Collector(window);
                ZalleLor_Global_DotNet.PraxisUDPMessage message = new ZalleLor_Global_DotNet.PraxisUDPMessage();
                Assert.True(PumpUntil(() => !collector.GetDeviceInfo(StandInDevices.Address(14), message), 15));

                Click(window, "buttonFlagFiles");
                Assert.True(PumpUntil(() => !node.Nodes[0].Checked, 20));

                Assert.True(node.Checked);
                Assert.True(node.installationForm.loaderFile && node.installationForm.applicationFile);
            });
        }

        /// <summary>
        /// J11: one IO module chosen in the IO module panel (range 1 to 1, its application) is
        /// installed after the devices as io1_cl.bin and io1_fw.bin and turns green. A stop between
        /// the next module's loader and its application leaves that module red and ticked, to be
        /// installed again, with its application not sent.
        /// </summary>
        [Fact]
        public void InstallPutsTheChosenIOModuleOnTheDevice()
        {
            string device = StartDevice(12, "--type", "XP", "--io", "STD,STD");
            string firmware = _folder + "/Firmware/";
            Write(firmware + "Loader-IOM.bin", Image("IOB-BL-CAN", "IOB", "1.0.0.5", 2));
            Write(firmware + "IOB_STD.BIN", Image("IOB-FW", "IOB", "2.1.0.9", 2));
            Directory.CreateDirectory(_folder + "/setup");
            byte[] module2 = File.ReadAllBytes(Path.Combine(device, "io2_fw.bin"));

            RunWindow(window =>
            {
                window.SetSetupFolder(_folder + "/setup/");
                window.SetFirmwareFolder(firmware);
                Detect(window, 12);
                PraxisIOMNode module = (PraxisIOMNode)Node(window, 12).Nodes[0];
                module.TreeView.SelectedNode = module;
                UserControlInstallation installation = Find<UserControlInstallation>(window, "userControlInstallation");
                Find<ComboBox>(window, "comboBoxIOMRangeMin").SelectedIndex = 0;
                Find<ComboBox>(window, "comboBoxIOMRangeMax").SelectedIndex = 0;
                Commit(installation, "comboBoxIOMRangeMax");
                Find<ComboBox>(window, "comboBoxIOMApp").SelectedItem = "IOB_STD.BIN";
                Commit(installation, "comboBoxIOMApp");
                Assert.True(module.Checked);
                Assert.False(module.NextNode.Checked);
                Assert.Equal("Loader-IOM.bin", module.installationForm.loaderFileName);

                Click(window, "buttonInstall");
                TextBox status = Find<TextBox>(window, "textBoxStatus");
                Assert.True(PumpUntil(() => status.Text == "Installation successful.", 150), status.Text);
                Assert.Equal(File.ReadAllBytes(firmware + "Loader-IOM.bin"), File.ReadAllBytes(Path.Combine(device, "io1_cl.bin")));
                Assert.Equal(File.ReadAllBytes(firmware + "IOB_STD.BIN"), File.ReadAllBytes(Path.Combine(device, "io1_fw.bin")));
                Assert.Equal(module2, File.ReadAllBytes(Path.Combine(device, "io2_fw.bin")));
                Assert.Equal(System.Drawing.Color.Green, module.ForeColor);

                PraxisIOMNode second = (PraxisIOMNode)module.NextNode;
                second.Checked = true;
                second.installationForm.loaderFileName = "Loader-IOM.bin";
                second.installationForm.applicationFileName = "IOB_STD.BIN";
                second.installationForm.loaderFile = true;
                second.installationForm.applicationFile = true;
                Click(window, "buttonInstall");
                Assert.True(PumpUntil(() => status.Text == "Device 12 IOModule 2 loader successfully installed.", 150), status.Text);
                Click(window, "buttonStop");
                PumpUntil(() => false, 3);
                Assert.Equal(System.Drawing.Color.Red, second.ForeColor);
                Assert.True(second.Checked);
                Assert.Equal(module2, File.ReadAllBytes(Path.Combine(device, "io2_fw.bin")));
            });
        }

        /// <summary>
        /// FirmwareChecker passes a file only with the expected binary type and product (whole
        /// names, not longer ones; the product is not asked of loaders), hardware (the EthID_HW
        /// bit or the whole idBlockHW) and CRC; a firmware folder
        /// whose application fails its CRC offers no application, only the loader.
        /// </summary>
        [Fact]
        public void FirmwareCheckerPassesOnlyMatchingTypeProductHardwareAndCRC()
        {
            string firmware = _folder + "/Firmware/";
            Write(firmware + "good.bin", Image("CPL-FW", "XP", "2.1.0.9", 2));
            Write(firmware + "word.bin", Image("CPL-FW", "XP", "2.1.0.9", 129));
            Write(firmware + "setup.bin", Image("CPL-SETUP", "XP", "2.1.0.9", 2));
            Write(firmware + "tft.bin", Image("CPL-FW", "TFT", "2.1.0.9", 2));
            Write(firmware + "xpx.bin", Image("CPL-FW", "XPX", "2.1.0.9", 2));
            Write(firmware + "fwx.bin", Image("CPL-FWX", "XP", "2.1.0.9", 2));
            Write(firmware + "hw.bin", Image("CPL-FW", "XP", "2.1.0.9", 4));
            Write(firmware + "XP_BL.BIN", Image("CPL-BL-ETH", "TFT", "1.0.0.5", 2));
            byte[] corrupt = Image("CPL-FW", "XP", "2.1.0.9", 2);
            corrupt[300] ^= 1;
            Write(firmware + "XP_FW.BIN", corrupt);

            Func<string, FirmwareChecker.BinaryTypeSignatures, FirmwareChecker.FirmwareCheckResults> check =
                (file, type) => FirmwareChecker.InternalFileCheck(firmware + file, 129, 129, type, "XP", true);
            Assert.Equal(FirmwareChecker.FirmwareCheckResults.Passed, check("good.bin", FirmwareChecker.BinaryTypeSignatures.CPL_FW));
            Assert.Equal(FirmwareChecker.FirmwareCheckResults.Passed, check("word.bin", FirmwareChecker.BinaryTypeSignatures.CPL_FW));
            Assert.Equal(FirmwareChecker.FirmwareCheckResults.FAILED_BinaryType, check("setup.bin", FirmwareChecker.BinaryTypeSignatures.CPL_FW));
            Assert.Equal(FirmwareChecker.FirmwareCheckResults.FAILED_IDProduct, check("tft.bin", FirmwareChecker.BinaryTypeSignatures.CPL_FW));
            Assert.Equal(FirmwareChecker.FirmwareCheckResults.FAILED_IDProduct, check("xpx.bin", FirmwareChecker.BinaryTypeSignatures.CPL_FW));
            Assert.Equal(FirmwareChecker.FirmwareCheckResults.FAILED_BinaryType, check("fwx.bin", FirmwareChecker.BinaryTypeSignatures.CPL_FW));
            Assert.Equal(FirmwareChecker.FirmwareCheckResults.FAILED_IDHWType, check("hw.bin", FirmwareChecker.BinaryTypeSignatures.CPL_FW));
            Assert.Equal(FirmwareChecker.FirmwareCheckResults.FAILED_CRC, check("XP_FW.BIN", FirmwareChecker.BinaryTypeSignatures.CPL_FW));
            Assert.Equal(FirmwareChecker.FirmwareCheckResults.Passed, check("XP_BL.BIN", FirmwareChecker.BinaryTypeSignatures.CPL_BL_ETH));

            RunWindow(window =>
            {
                PraxisDeviceNode node = new PraxisDeviceNode(null, 12, StandInDevices.Address(12), FormFirmwareTool.MyApp.deviceTableCollection["XP"]);
                Directory.CreateDirectory(_folder + "/setup");
                InstallationFormHandler.RefreshForm(node, node.DeviceFileInfo, firmware, _folder + "/setup/", null);
                Assert.Equal(firmware + "XP_BL.BIN", node.installationForm.loaderFileName);
                Assert.Null(node.installationForm.applicationFileName);
            });
        }

        /// <summary>
        /// The TFT loader version gate: a loader-tft.bin at 2.24 is refused for a device whose
        /// loader is 2.5 (below 6.0.0.6-U09's 2.6), then, with --skip-6.0.0.6-u09, for being below
        /// 6.0.1.11's 2.18; with --skip-6.0.1.11 as well it is installed. A loader-xp4e.bin goes to
        /// an XP whose loader is older than 2.17 (here 1.20) after loader-xp.bin.
        /// </summary>
        [Fact]
        public void LoaderVersionGateRefusesALoaderThatSkipsARelease()
        {
            string device = StartDevice(13, "--type", "TFT", "--loader-version", "2.5.0.0");
            string xp = StartDevice(12, "--type", "XP", "--loader-version", "1.20.0.0");
            string firmware = _folder + "/Firmware/";
            Write(firmware + "loader-tft.bin", Image("CPL-BL-ETH", "TFT", "2.24.0.0", 256));
            Write(firmware + "loader-xp.bin", Image("CPL-BL-ETH", "XP", "2.17.0.0", 2));
            Write(firmware + "loader-xp4e.bin", Image("CPL-BL-ETH", "XP", "2.20.0.0", 2));

            RunWindow(window =>
            {
                Detect(window, 13, 12);
                PraxisDeviceNode xpNode = Node(window, 12);
                xpNode.installationForm.loaderFile = true;
                xpNode.installationForm.loaderFileName = firmware + "loader-xp4e.bin";
                Assert.True(RunInstaller(window, xpNode));
                Assert.Equal(File.ReadAllBytes(firmware + "loader-xp.bin"), File.ReadAllBytes(Path.Combine(xp, "loader-xp.bin")));
                Assert.Equal(File.ReadAllBytes(firmware + "loader-xp4e.bin"), File.ReadAllBytes(Path.Combine(xp, "loader-xp4e.bin")));

                PraxisDeviceNode node = Node(window, 13);
                node.installationForm.loaderFile = true;
                node.installationForm.loaderFileName = firmware + "loader-tft.bin";
                try
                {
                    Assert.False(RunInstaller(window, node));
                    Settings.skip_test_6006u09 = true;
                    Assert.False(RunInstaller(window, node));
                    Assert.False(File.Exists(Path.Combine(device, "loader-tft.bin")));
                    Settings.skip_test_60111u00 = true;
                    Assert.True(RunInstaller(window, node));
                    Assert.Equal(File.ReadAllBytes(firmware + "loader-tft.bin"), File.ReadAllBytes(Path.Combine(device, "loader-tft.bin")));
                }
                finally
                {
                    Settings.skip_test_6006u09 = false;
                    Settings.skip_test_60111u00 = false;
                }
            });
        }

        /// <summary>
        /// A TFTP error from the device (it refuses a name it keeps for itself) fails the file and
        /// the device, which turns red.
        /// </summary>
        [Fact]
        public void TFTPErrorFailsTheFileAndTheDevice()
        {
            string device = StartDevice(12, "--type", "XP");
            string firmware = _folder + "/Firmware/";
            Write(firmware + ".XP_FW.BIN", Image("CPL-FW", "XP", "2.1.0.9", 2));

            RunWindow(window =>
            {
                Detect(window, 12);
                PraxisDeviceNode node = Node(window, 12);
                node.installationForm.applicationFile = true;
                node.installationForm.applicationFileName = firmware + ".XP_FW.BIN";

                Assert.False(RunInstaller(window, node));
                Assert.Equal((int)DeviceInstallResultForm.UploadSuccess.FailedAttempt, node.uploadResultForm.applicationUpload);
                Assert.Equal(System.Drawing.Color.Red, node.ForeColor);
                Assert.False(File.Exists(Path.Combine(device, ".XP_FW.BIN")));
            });
        }

        /// <summary>
        /// The OEM copy protection stays in force: with an OEM table the device's BIOS file is read
        /// first, and a device whose BIOS has no copy protection code (byte 0x15) is refused and
        /// turns red; once its BIOS has a code, the file is installed.
        /// </summary>
        [Fact]
        public void OEMInstallNeedsACopyProtectionCodeInTheDevicesBIOS()
        {
            string device = StartDevice(15, "--type", "XP");
            string firmware = _folder + "/Firmware/";
            Write(firmware + "XP_FW.BIN", Image("CPL-FW", "XP", "2.1.0.9", 2));
            byte[] bios = new byte[64];
            Write(Path.Combine(device, "bios.bin"), bios);
            Directory.CreateDirectory(_folder + "/setup/XP/XP15");

            RunWindow(window =>
            {
                window.SetSetupFolder(_folder + "/setup/");
                Detect(window, 15);
                PraxisDeviceNode node = Node(window, 15);
                FormFirmwareTool.MyApp.structTableOEM = new Table_OEM { RecordFound = true };
                node.installationForm.applicationFile = true;
                node.installationForm.applicationFileName = firmware + "XP_FW.BIN";

                Assert.False(RunInstaller(window, node));
                Assert.Equal(System.Drawing.Color.Red, node.ForeColor);
                Assert.NotEqual(File.ReadAllBytes(firmware + "XP_FW.BIN"), File.ReadAllBytes(Path.Combine(device, "XP_FW.BIN")));

                bios[0x15] = 3;
                Write(Path.Combine(device, "bios.bin"), bios);
                Assert.True(RunInstaller(window, node));
                Assert.Equal(File.ReadAllBytes(firmware + "XP_FW.BIN"), File.ReadAllBytes(Path.Combine(device, "XP_FW.BIN")));
            });
        }

        #region Helpers

        /// <summary>
        /// Starts stand-in device <paramref name="number"/> in a new folder and returns the folder.
        /// </summary>
        private string StartDevice(int number, params string[] options)
        {
            string folder = Path.Combine(_folder, "device" + number);
            StandInDevices.Start(number, folder, options);
            if (!_started.Contains(number))
            {
                _started.Add(number);
            }
            return folder;
        }

        private static void Write(string path, byte[] data)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, data);
        }

        /// <summary>
        /// A firmware, setup or IO module file in the documented layout: binary type at 0x58,
        /// product at 0x68, readable version at 136, version u32 BE at 152, hardware word at 0x9C,
        /// CRC-16/MODBUS of bytes 256..end at 200. The hardware word has the bit of the catalogue's
        /// EthID_HW set (bit 1 for 129). The body differs with the version.
        /// </summary>
        private static byte[] Image(string binaryType, string product, string version, uint hardwareWord)
        {
            byte[] data = new byte[256 + 1024];
            Encoding.ASCII.GetBytes(binaryType).CopyTo(data, 0x58);
            Encoding.ASCII.GetBytes(product).CopyTo(data, 0x68);
            Encoding.ASCII.GetBytes("v" + version).CopyTo(data, 136);
            byte[] parts = version.Split('.').Select(byte.Parse).ToArray();
            parts.CopyTo(data, 152);
            BitConverter.GetBytes(hardwareWord).CopyTo(data, 0x9C);
            for (int i = 256; i < data.Length; i++)
            {
                data[i] = (byte)(i * 7 + parts[3] * 13 + binaryType.Length);
            }
            BitConverter.GetBytes(Crc16(data, 256)).CopyTo(data, 200);
            return data;
        }

        /// <summary>
        /// Runs one DeviceInstaller for the node on a thread of its own, as ParallelDeviceInstaller
        /// does, and returns whether it installed.
        /// </summary>
        private static bool RunInstaller(FormFirmwareTool window, PraxisDeviceNode node)
        {
            ManualResetEvent done = new ManualResetEvent(false);
            DeviceInstaller installer = new DeviceInstaller(node, done, Find<TextBox>(window, "textBoxStatus"), Collector(window));
            ThreadPool.QueueUserWorkItem(installer.Install, new object[] { InstallModes.New_Attempt, false, false });
            Assert.True(PumpUntil(() => done.WaitOne(0), 120));
            return installer.SuccesfulInstall;
        }

        private static EthInfo_Collector Collector(FormFirmwareTool window)
        {
            return (EthInfo_Collector)typeof(FormFirmwareTool)
                .GetField("_infoCollector", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window);
        }

        /// <summary>
        /// Raises a combo box's SelectionChangeCommitted handler, as a choice by the user does.
        /// </summary>
        private static void Commit(UserControlInstallation installation, string comboBox)
        {
            typeof(UserControlInstallation).GetMethod(comboBox + "_SelectionChangeCommitted", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(installation, new object[] { null, EventArgs.Empty });
            Application.DoEvents();
        }

        /// <summary>
        /// The reply of the given type that the window's collector holds for the device.
        /// </summary>
        private static byte[] Reply(FormFirmwareTool window, int number, ZalleLor_Global_DotNet.PAT_MSG_TYPE messageType)
        {
            EthInfo_Collector collector = Collector(window);
            // The collector may cull its table between its check and its read, which leaves the
            // message empty; such a read is tried again.
            ZalleLor_Global_DotNet.PraxisUDPMessage message = null;
            Assert.True(PumpUntil(() => collector.GetDeviceInfo(StandInDevices.Address(number), message = new ZalleLor_Global_DotNet.PraxisUDPMessage()) && message.Length > 7, 5));
            return message.Messages[messageType].Data.Data;
        }

        private static void Click(Control parent, string name)
        {
            ((Button)parent.Controls.Find(name, true)[0]).PerformClick();
            Application.DoEvents();
        }

        #endregion
    }
}
