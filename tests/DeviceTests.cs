using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using static FirmwareTool.Tests.TestWindow;

using FirmwareTool.Device;
using FirmwareTool.Installation;

namespace FirmwareTool.Tests
{
    /// <summary>
    /// Stand-in devices for the device tests: 5 an XP with an STD and an SAB IO module, 7 a TFT, 9 an
    /// XP that answers ping but no status request.
    /// </summary>
    public class StandInFixture : IDisposable
    {
        /// <summary>
        /// A GUID in the name keeps each fixture's files apart from other runs; Dispose removes the
        /// folder with everything in it.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "fwt-devices-" + Guid.NewGuid().ToString("N"));

        public StandInFixture()
        {
            Settings.device_network = StandInDevices.Network;
            // The two IO modules given here are the rows 0 and 1 that
            // PropertiesShowRepliesAndStartLoaderSwitchesMode reads back as "STD SAB".
            StandInDevices.Start(5, Path.Combine(Folder, "5"), "--type", "XP", "--io", "STD,SAB");
            StandInDevices.Start(7, Path.Combine(Folder, "7"), "--type", "TFT");
            StandInDevices.Start(9, Path.Combine(Folder, "9"), "--type", "XP", "--mute");
        }

        /// <summary>
        /// Restarts device 7 on its old folder after StoppedDeviceTurnsOfflineAndBackOnline has
        /// stopped it; no type arguments are passed this time.
        /// </summary>
        public void StartTFT()
        {
            StandInDevices.Start(7, Path.Combine(Folder, "7"));
        }

        public void Dispose()
        {
            StandInDevices.Stop(5, 7, 9);
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// J4-J7 from the main window against the stand-in devices.
    /// </summary>
    [Collection("Devices")]
    public class DeviceTests : IClassFixture<StandInFixture>
    {
        /// <summary>
        /// The same fixture instance is handed to every test of the class, so all of them share its
        /// Folder and devices.
        /// </summary>
        private readonly StandInFixture _devices;

        public DeviceTests(StandInFixture devices)
        {
            _devices = devices;
            // Reassigned for each test so the setting holds whatever another class in the
            // collection set before.
            Settings.device_network = StandInDevices.Network;
        }

        /// <summary>
        /// J4: Scan finds the stand-ins and adds them typed from their TYPE replies, the XP with its
        /// IO module nodes, and they turn online.
        /// </summary>
        [Fact]
        public void ScanAddsTheDevicesTypedFromTheirReplies()
        {
            RunWindow(window =>
            {
                ((Button)window.Controls.Find("buttonScan", true)[0]).PerformClick();

                // Scan results arrive asynchronously, so this waits up to 180 seconds until both
                // nodes exist and both show the online image.
                Assert.True(PumpUntil(() => Node(window, 5) != null && Node(window, 7) != null
                    && Node(window, 5).ImageIndex == (int)ImgIndex.ONLINE && Node(window, 7).ImageIndex == (int)ImgIndex.ONLINE, 180));
                Assert.Equal("XP - Processor", Node(window, 5).DeviceType);
                // The XP's eight child nodes are the IO module nodes the scan adds from its TYPE
                // reply.
                Assert.Equal(8, Node(window, 5).Nodes.Count);
                Assert.Equal("TFT - Display", Node(window, 7).DeviceType);
                Assert.Empty(Node(window, 7).Nodes);
            });
        }

        /// <summary>
        /// J5: a node turns offline when its stand-in stops and online when it returns, also after a
        /// setup folder without a system configuration is chosen.
        /// </summary>
        [Fact]
        public void StoppedDeviceTurnsOfflineAndBackOnline()
        {
            RunWindow(window =>
            {
                Detect(window, 7);
                Assert.True(PumpUntil(() => Node(window, 7).ImageIndex == (int)ImgIndex.ONLINE, 10));
                // An empty setup folder has no system configuration; the node must keep being
                // tracked after it is chosen.
                Directory.CreateDirectory(Path.Combine(_devices.Folder, "setup"));
                window.SetSetupFolder(Path.Combine(_devices.Folder, "setup") + "/");

                StandInDevices.Stop(7);
                Assert.True(PumpUntil(() => Node(window, 7).ImageIndex == (int)ImgIndex.OFFLINE, 10));

                _devices.StartTFT();
                Assert.True(PumpUntil(() => Node(window, 7).ImageIndex == (int)ImgIndex.ONLINE, 10));
            });
        }

        /// <summary>
        /// J6: the properties dialog shows the device's versions, IO modules and file CRCs from its
        /// replies; Start Loader and Start Application switch the device's mode.
        /// </summary>
        [Fact]
        public void PropertiesShowRepliesAndStartLoaderSwitchesMode()
        {
            RunWindow(window =>
            {
                Detect(window, 5);
                Form properties = null;
                List<string> seen = new List<string>();
                string deviceFolder = Path.Combine(_devices.Folder, "5");
                ushort appCRC = FirmwareChecker.GetFileCRC(Path.Combine(deviceFolder, "XP_FW.BIN"));
                ushort loaderCRC = FirmwareChecker.GetFileCRC(Path.Combine(deviceFolder, "XP_BL.BIN"));

                // The dialog is modal: a timer on this thread looks at it, answers the reset
                // question with Yes, and closes it.
                int step = 0;
                System.Windows.Forms.Timer driver = new System.Windows.Forms.Timer();
                driver.Interval = 100;
                driver.Tick += (sender, e) =>
                {
                    // A reset question is answered first, and the tick returns so the properties
                    // steps resume only once it has closed; setting DialogResult on a modal form
                    // closes it.
                    Form question = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name.Contains("MessageBox"));
                    if (question != null)
                    {
                        question.DialogResult = DialogResult.Yes;
                        return;
                    }
                    properties = Application.OpenForms.OfType<DeviceProperties>().FirstOrDefault();
                    if (properties == null)
                    {
                        return;
                    }
                    string mode = Text(properties, "labelLoaderModeDesc");
                    // Steps go 0 to 1 to 2 to 3 only when the shown mode matches. Waiting for a
                    // known App CRC in step 0 means the device's replies have filled the dialog.
                    if (step == 0 && mode == "In Application" && CRC(properties, "App") != "Unknown")
                    {
                        seen.Add(Text(properties, "labelLVerDesc") + " " + Text(properties, "labelFVerDesc") + " " + mode);
                        seen.Add(IOModule(properties, 0) + " " + IOModule(properties, 1) + " " + CRC(properties, "Loader") + " " + CRC(properties, "App"));
                        step = 1;
                        // Starting the loader asks the reset question, which the next ticks answer
                        // Yes.
                        Click(properties, "buttonSetLoader");
                    }
                    else if (step == 1 && mode == "In Loader")
                    {
                        seen.Add(mode);
                        step = 2;
                        Click(properties, "buttonSetApp");
                    }
                    else if (step == 2 && mode == "In Application")
                    {
                        seen.Add(mode);
                        step = 3;
                        properties.Close();
                    }
                };
                driver.Start();
                // If the steps stall, the dialog is closed after 30 seconds so the modal call
                // below returns and the list assertion fails instead of hanging.
                TimeoutClose(30, () => properties);
                Node(window, 5).TreeView.SelectedNode = Node(window, 5);
                // The handler opens the dialog modally, so this call blocks until it closes; the
                // driver's ticks run meanwhile.
                typeof(FormFirmwareTool).GetMethod("toolStripMenuItemProperties_Click", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(window, new object[] { null, EventArgs.Empty });
                driver.Stop();

                Assert.Equal(new[] {
                    "v1.0.0.3 v2.1.0.7 In Application",
                    "STD SAB " + loaderCRC.ToString("X4") + " " + appCRC.ToString("X4"),
                    "In Loader",
                    "In Application" }, seen);
            });
        }

        /// <summary>
        /// J7: choosing a type in the installation panel's device-type list retypes the selected
        /// node, with the IO module nodes of the new type, and the panel follows.
        /// </summary>
        [Fact]
        public void DeviceTypeListChangesTheSelectedDevicesType()
        {
            RunWindow(window =>
            {
                string firmware = Path.Combine(_devices.Folder, "firmware") + "/";
                Directory.CreateDirectory(firmware);
                File.Copy(Path.Combine(_devices.Folder, "5", "XP_BL.BIN"), firmware + "XP_BL.BIN", true);
                Directory.CreateDirectory(Path.Combine(_devices.Folder, "setup"));
                window.SetSetupFolder(Path.Combine(_devices.Folder, "setup") + "/");
                window.SetFirmwareFolder(firmware);
                Detect(window, 7);
                PraxisDeviceNode node = Node(window, 7);
                // As a TFT the node starts without a loader file.
                Assert.Null(node.installationForm.loaderFileName);
                node.TreeView.SelectedNode = node;
                Application.DoEvents();

                UserControlInstallation installation = (UserControlInstallation)window.Controls.Find("userControlInstallation", true)[0];
                ComboBox deviceTypes = (ComboBox)typeof(UserControlInstallation)
                    .GetField("comboBoxDeviceType", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(installation);
                Assert.Equal("TFT - Display", deviceTypes.SelectedItem);
                // Setting SelectedItem in code does not raise SelectionChangeCommitted, which
                // WinForms raises only for user changes, so the handler is invoked directly.
                deviceTypes.SelectedItem = "XP - Processor";
                typeof(UserControlInstallation).GetMethod("comboBoxDeviceType_SelectionChangeCommitted", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(installation, new object[] { deviceTypes, EventArgs.Empty });
                Application.DoEvents();

                Assert.Equal("XP - Processor", node.DeviceType);
                // The node text carries the two-digit device number ahead of the new type.
                Assert.Equal("07  ■    XP - Processor", node.Text);
                Assert.Equal(8, node.Nodes.Count);
                // Same object: the node refers to the XP entry of the shared device table, not a
                // copy.
                Assert.Same(FormFirmwareTool.MyApp.deviceTableCollection["XP"], node.DeviceFileInfo);
                Assert.Equal(firmware + "XP_BL.BIN", node.installationForm.loaderFileName);
                Assert.Same(node, installation.CurrentDevice);
                Assert.Equal("XP - Processor", deviceTypes.SelectedItem);
            });
        }

        /// <summary>
        /// A device that answers ping but no status request is added untyped (and online), and its
        /// properties stay unknown.
        /// </summary>
        [Fact]
        public void DeviceThatDoesNotAnswerStaysUntyped()
        {
            RunWindow(window =>
            {
                Detect(window, 9);
                PraxisDeviceNode node = Node(window, 9);
                Assert.Equal("Device Unknown", node.DeviceType);
                Assert.Empty(node.Nodes);
                Assert.True(PumpUntil(() => node.ImageIndex == (int)ImgIndex.ONLINE, 10));

                EthInfo_Collector collector = (EthInfo_Collector)typeof(FormFirmwareTool)
                    .GetField("_infoCollector", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window);
                using (DeviceProperties properties = new DeviceProperties(FormFirmwareTool.MyApp.deviceTableCollection, node, collector))
                {
                    Assert.True(properties.GetInfoFromMsg());
                    // The condition is never true, so this pumps for the full two seconds to let
                    // any reply arrive.
                    PumpUntil(() => false, 2);
                    properties.StopGetInfoFromMsg();
                    // With no reply, the firmware version is still invalid.
                    Assert.False(properties.userControlGeneralDevInfo1.ver_FirmwareVersion.IsValid());
                }
            });
        }

        /// <summary>
        /// A one-shot timer closes the form that form() returns when the time is up, and does
        /// nothing if form() is then null.
        /// </summary>
        private static void TimeoutClose(int seconds, Func<Form> form)
        {
            System.Windows.Forms.Timer timeout = new System.Windows.Forms.Timer();
            timeout.Interval = seconds * 1000;
            timeout.Tick += (sender, e) =>
            {
                timeout.Stop();
                if (form() != null)
                {
                    form().Close();
                }
            };
            timeout.Start();
        }

        /// <summary>
        /// Controls.Find searches all nested controls; an unknown name makes the [0] index throw.
        /// </summary>
        private static string Text(Control parent, string name)
        {
            return parent.Controls.Find(name, true)[0].Text;
        }

        /// <summary>
        /// Clicks from the message loop, so a modal question it opens does not block the caller.
        /// </summary>
        private static void Click(Control parent, string name)
        {
            Button button = (Button)parent.Controls.Find(name, true)[0];
            // PerformClick runs later from the message loop, so the timer tick that calls this
            // returns at once.
            parent.BeginInvoke((MethodInvoker)button.PerformClick);
        }

        private static string IOModule(Control properties, int index)
        {
            // Column 1 of the given row of the IO module list, the module type such as "STD".
            return ((ListView)properties.Controls.Find("listViewIOM", true)[0]).Items[index].SubItems[1].Text;
        }

        /// <summary>
        /// Picks the row whose first column is the file name, "Loader" or "App", and returns its
        /// CRC column.
        /// </summary>
        private static string CRC(Control properties, string file)
        {
            ListView crcs = (ListView)properties.Controls.Find("listViewFileCRCs", true)[0];
            return crcs.Items.Cast<ListViewItem>().First(item => item.Text == file).SubItems[1].Text;
        }
    }
}
