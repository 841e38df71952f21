using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using FirmwareTool.BIOS;
using Xunit;
using static FirmwareTool.Tests.TestWindow;

namespace FirmwareTool.Tests
{
    /// <summary>
    /// J17 Get BIOS and J18 Set BIOS from the main window against stand-in devices 31-33 (39 is
    /// never started: a device that does not answer), and J19 BIOS login.
    /// </summary>
    [Collection("Devices")]
    public class BIOSTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "fwt-bios-" + Guid.NewGuid().ToString("N"));

        public BIOSTests()
        {
            Settings.device_network = StandInDevices.Network;
        }

        public void Dispose()
        {
            StandInDevices.Stop(31, 32, 33);
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
        }

        private static BIOSLogin LoginWith(string publicKey, string password)
        {
            FormFirmwareTool.MyApp = new GlobalApp();
            BIOSLogin login = new BIOSLogin();
            ((TextBox)login.Controls["textBox_pk"]).Text = publicKey;
            ((TextBox)login.Controls["textBox_pwd"]).Text = password;
            typeof(BIOSLogin).GetMethod("CheckPasswords", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(login, null);
            return login;
        }

        /// <summary>
        /// J19: a seven-digit public key with its developer password logs in; the adjustment
        /// password and a wrong one do not.
        /// </summary>
        [Fact]
        public void LoginAcceptsOnlyTheDeveloperPassword()
        {
            Assert.True(LoginWith("1234567", "7008").LoginOK);
            Assert.Equal(-5, LoginWith("1234567", "5300").iResult);
            Assert.Equal(-7, LoginWith("1234567", "7009").iResult);
            Assert.Equal(-3, LoginWith("key", "7008").iResult);
        }

        /// <summary>
        /// J19 from the main window: BIOS Login with the developer password shows the debug options
        /// and marks them to be written.
        /// </summary>
        [Fact]
        public void LoginFromTheMainWindowShowsTheDebugOptions()
        {
            string setupFolder = SetupWithDevices(new byte[0][], 39);
            RunWindow(setupFolder, window =>
            {
                Assert.False(Find<Panel>(window, "panelDebugMode").Visible);
                System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer();
                answer.Interval = 500;
                answer.Tick += (sender, e) =>
                {
                    BIOSLogin login = Application.OpenForms.OfType<BIOSLogin>().FirstOrDefault();
                    if (login != null)
                    {
                        answer.Stop();
                        ((TextBox)login.Controls["textBox_pk"]).Text = "1234567";
                        ((TextBox)login.Controls["textBox_pwd"]).Text = "7008";
                        ((Button)login.Controls["button_ok"]).PerformClick();
                    }
                };
                answer.Start();
                Find<Button>(window, "buttonBIOSLogin").PerformClick();

                Assert.True(Find<Panel>(window, "panelDebugMode").Visible);
                Assert.True(Find<Panel>(window, "panelDebugPorts").Visible);
                Assert.True(Node(window, 0).biosForm.ShowDebugOptions);
            });
        }

        /// <summary>
        /// A bios.bin: every byte a pattern, the options (BIOSWriter's layout, 0x10-0x15) as given.
        /// </summary>
        private static byte[] BiosFile(byte lcs, byte vlan, byte edgePorts, byte debugMode, byte debugPorts, byte copyProtection)
        {
            byte[] data = Enumerable.Range(0, 256).Select(i => (byte)(0xA5 ^ i)).ToArray();
            new byte[] { lcs, vlan, edgePorts, debugMode, debugPorts, copyProtection }.CopyTo(data, 0x10);
            return data;
        }

        /// <summary>
        /// Starts the stand-ins, the first ones with the given bios.bin, and returns a setup folder
        /// whose system configuration lists all of them, checked.
        /// </summary>
        private string SetupWithDevices(byte[][] biosFiles, params int[] numbers)
        {
            for (int i = 0; i < numbers.Length && i < biosFiles.Length; i++)
            {
                string deviceFolder = DeviceFolder(numbers[i]);
                Directory.CreateDirectory(deviceFolder);
                if (biosFiles[i] != null)
                {
                    File.WriteAllBytes(Path.Combine(deviceFolder, "bios.bin"), biosFiles[i]);
                }
                StandInDevices.Start(numbers[i], deviceFolder, "--type", "XP");
            }
            string setupFolder = Path.Combine(_folder, "setup") + "/";
            Directory.CreateDirectory(setupFolder);
            WriteSysConfig(setupFolder, numbers);
            return setupFolder;
        }

        private string DeviceFolder(int number)
        {
            return Path.Combine(_folder, "dev" + number);
        }

        /// <summary>
        /// Opens the main window on the setup folder with its first device selected and the BIOS
        /// tab shown.
        /// </summary>
        private static void RunWindow(string setupFolder, Action<FormFirmwareTool> body)
        {
            FormFirmwareTool window = new FormFirmwareTool();
            try
            {
                window.Show();
                window.SetSetupFolder(setupFolder);
                TreeView tree = (TreeView)window.Controls.Find("treeViewDevices", true)[0];
                tree.SelectedNode = tree.Nodes[0];
                Find<TabControl>(window, "tabControlMain").SelectedTab = Find<TabPage>(window, "tabPageBIOS");
                body(window);
            }
            finally
            {
                window.Close();
                window.Dispose();
            }
        }

        private static PraxisDeviceNode Node(FormFirmwareTool window, int index)
        {
            return (PraxisDeviceNode)Find<TreeView>(window, "treeViewDevices").Nodes[index];
        }

        /// <summary>
        /// Clicks Get BIOS or Set BIOS and waits for the job's closing status text and for the
        /// panel to show the selected device again; returns that status text.
        /// </summary>
        private static string RunBIOSJob(FormFirmwareTool window, string button, int seconds)
        {
            string[] closingTexts =
            {
                "All devices BIOS options successfully retrieved.", "Failed to retrieve device BIOS options.",
                "Partial success retrieving device BIOS options.", "All devices BIOS options successfully set.",
                "Failed to set device BIOS options.", "Partial success setting device BIOS options."
            };
            TextBox status = Find<TextBox>(window, "textBoxStatus");
            status.Text = "";
            Find<Button>(window, button).PerformClick();
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!closingTexts.Contains(status.Text) && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            for (int i = 0; i < 10; i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            return status.Text;
        }

        private static bool[] Checked(FormFirmwareTool window, string prefix)
        {
            return "ABCD".Select(port => Find<CheckBox>(window, prefix + port).Checked).ToArray();
        }

        /// <summary>
        /// J17: Get BIOS fetches the device's bios.bin and the panel shows its values, copy
        /// protection included; the device's file is not written back.
        /// </summary>
        [Fact]
        public void GetBIOSShowsTheValuesOfTheDevicesBiosFile()
        {
            string setupFolder = SetupWithDevices(new[] { BiosFile(1, 2, 5, 1, 3, 1) }, 31);
            string deviceBios = Path.Combine(DeviceFolder(31), "bios.bin");
            DateTime written = File.GetLastWriteTimeUtc(deviceBios);
            RunWindow(setupFolder, window =>
            {
                Assert.Equal("All devices BIOS options successfully retrieved.", RunBIOSJob(window, "buttonGetBIOS", 90));

                Assert.Equal("True", Find<ComboBox>(window, "comboBoxLCS").Text);
                Assert.Equal(new[] { false, false, false, true }, Checked(window, "checkBoxVlanPort"));
                Assert.Equal(new[] { true, false, true, false }, Checked(window, "checkBoxEdgePort"));
                Assert.Equal("Serial ComPort", Find<ComboBox>(window, "comboBoxDebugMode").Text);
                Assert.Equal("CalvaTra", Find<ComboBox>(window, "comboBoxProtectCopy").Text);
                Assert.Equal(1, FormFirmwareTool.MyApp._biosFileRead.ProtectCopyCheck);
                Assert.Equal(written, File.GetLastWriteTimeUtc(deviceBios));
            });
        }

        /// <summary>
        /// J18: the VLAN mode and edge ports chosen in the panel are written into the device's
        /// bios.bin by Set BIOS; its other bytes, copy protection included, stay as they were.
        /// </summary>
        [Fact]
        public void SetBIOSWritesThePanelsValuesIntoTheDevicesBiosFile()
        {
            byte[] original = BiosFile(1, 2, 5, 1, 3, 1);
            string setupFolder = SetupWithDevices(new[] { original }, 32);
            RunWindow(setupFolder, window =>
            {
                Find<CheckBox>(window, "checkBoxNetworkSettings").Checked = true;
                Find<CheckBox>(window, "checkBoxVlanPortC").Checked = true;
                Find<CheckBox>(window, "checkBoxVlanPortD").Checked = true;
                Find<CheckBox>(window, "checkBoxEdgePortB").Checked = true;
                Find<CheckBox>(window, "checkBoxEdgePortD").Checked = true;

                Assert.Equal("All devices BIOS options successfully set.", RunBIOSJob(window, "buttonSetBIOS", 120));
            });

            byte[] expected = (byte[])original.Clone();
            expected[0x10] = 0;
            expected[0x11] = (byte)BIOSPanelHandler.BIOSVlanMode.VLAN_AB_CD;
            expected[0x12] = 10;
            Assert.Equal(expected, File.ReadAllBytes(Path.Combine(DeviceFolder(32), "bios.bin")));
        }

        /// <summary>
        /// J17 after the one-device read an OEM install makes first: Get BIOS still reads every
        /// checked device, not only that one.
        /// </summary>
        [Fact]
        public void GetBIOSAfterAOneDeviceReadReadsEveryCheckedDevice()
        {
            string setupFolder = SetupWithDevices(new[] { BiosFile(1, 2, 5, 1, 3, 1), BiosFile(0, 1, 2, 0, 0, 2) }, 31, 32);
            RunWindow(setupFolder, window =>
            {
                Thread oneDevice = new Thread(() => FormFirmwareTool.MyApp.GetBIOSFile(31));
                oneDevice.IsBackground = true;
                oneDevice.Start();
                Assert.True(PumpUntil(() => !oneDevice.IsAlive, 90));

                Assert.Equal("All devices BIOS options successfully retrieved.", RunBIOSJob(window, "buttonGetBIOS", 90));
                Assert.True(File.Exists(setupFolder + "XP/XP32/BIOSXP32_" + DateTime.Now.ToString("yyyyMMdd") + ".BIN"));
            });
        }

        /// <summary>
        /// J18 error path: a device whose every write of bios.bin fails (the stand-in writes
        /// through .bios.bin.part, here a folder) fails Set BIOS, also on the retry, and turns red.
        /// </summary>
        [Fact]
        public void SetBIOSFailsForADeviceThatTakesNoBiosFile()
        {
            string setupFolder = SetupWithDevices(new[] { BiosFile(1, 2, 5, 1, 3, 1) }, 33);
            Directory.CreateDirectory(Path.Combine(DeviceFolder(33), ".bios.bin.part"));
            RunWindow(setupFolder, window =>
            {
                Find<CheckBox>(window, "checkBoxNetworkSettings").Checked = true;
                Assert.Equal("Failed to set device BIOS options.", RunBIOSJob(window, "buttonSetBIOS", 180));
                Assert.Equal(System.Drawing.Color.Red, Node(window, 0).ForeColor);
            });
        }

        /// <summary>
        /// J17 error paths: a device without bios.bin and a device that does not answer both fail
        /// and turn red, and the status says so.
        /// </summary>
        [Fact]
        public void GetBIOSFailsForADeviceWithoutBiosFileAndForASilentDevice()
        {
            string setupFolder = SetupWithDevices(new byte[][] { null }, 33, 39);
            RunWindow(setupFolder, window =>
            {
                Assert.Equal("Failed to retrieve device BIOS options.", RunBIOSJob(window, "buttonGetBIOS", 240));
                Assert.Equal(System.Drawing.Color.Red, Node(window, 0).ForeColor);
                Assert.Equal(System.Drawing.Color.Red, Node(window, 1).ForeColor);
            });
        }
    }
}
