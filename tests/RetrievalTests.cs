using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using static FirmwareTool.Tests.TestWindow;

namespace FirmwareTool.Tests
{
    /// <summary>
    /// Stand-in devices for the retrieval tests, each holding a retain, a factory and a log
    /// setup/data file: 21 in its application, 23 the same without its factory file, 24 in its
    /// loader.
    /// </summary>
    public class RetrievalFixture : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "fwt-retrieval-" + Guid.NewGuid().ToString("N"));

        public RetrievalFixture()
        {
            Settings.device_network = StandInDevices.Network;
            StandInDevices.Start(21, DeviceFolder(21, true), "--type", "XP");
            StandInDevices.Start(23, DeviceFolder(23, false), "--type", "XP");
            StandInDevices.Start(24, DeviceFolder(24, true), "--type", "XP", "--loader");
        }

        /// <summary>
        /// The device's own files: log_setup.bin and log_data.bin (over one TFTP block each)
        /// filled with the device number, so each part can be found in the merged log.
        /// </summary>
        private string DeviceFolder(int number, bool withFactory)
        {
            string folder = Path.Combine(Folder, number.ToString());
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, "retain.bin"), Enumerable.Repeat((byte)(0x40 + number), 1300).ToArray());
            if (withFactory)
            {
                File.WriteAllBytes(Path.Combine(folder, "factory.bin"), Enumerable.Repeat((byte)(0x60 + number), 700).ToArray());
            }
            File.WriteAllBytes(Path.Combine(folder, "log_setup.bin"), Enumerable.Repeat((byte)0x53, 1400).ToArray());
            File.WriteAllBytes(Path.Combine(folder, "log_data.bin"), Enumerable.Repeat((byte)number, 3000).ToArray());
            return folder;
        }

        public void Dispose()
        {
            StandInDevices.Stop(21, 23, 24);
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// J12: retrieving retain, factory-default and log files from the main window.
    /// </summary>
    [Collection("Devices")]
    public class RetrievalTests : IClassFixture<RetrievalFixture>
    {
        private readonly RetrievalFixture _devices;

        public RetrievalTests(RetrievalFixture devices)
        {
            _devices = devices;
            Settings.device_network = StandInDevices.Network;
        }

        /// <summary>
        /// J12: a device node shows its retrieval form with destinations in its folder under
        /// &lt;setup&gt;XP; select all and Retrieve give its retain and factory files and the
        /// merged log (80-byte header, log_setup.bin, log_data.bin padded to 6 MB), and the
        /// node, the status box and the panel show the success.
        /// </summary>
        [Fact]
        public void RetrieveGivesTheDevicesFilesInItsSetupFolder()
        {
            RunWindow(new[] { 21 }, (window, setupFolder) =>
            {
                PraxisDeviceNode node = Select(window, 0);
                Assert.Equal(setupFolder + "XP\\XP21", Find<TextBox>(Panel(window), "textBoxRetBinDest").Text);
                Assert.False(Find<CheckBox>(Panel(window), "checkBoxLogRetrieval").Checked);
                Find<Button>(window, "buttonRetrieveSelectAll").PerformClick();
                Assert.True(Find<CheckBox>(Panel(window), "checkBoxRetBin").Checked);
                Assert.True(Find<CheckBox>(Panel(window), "checkBoxFacDef").Checked);
                Assert.True(Find<CheckBox>(Panel(window), "checkBoxLogRetrieval").Checked);

                Retrieve(window, "All retrieves successful.");

                string date = DateTime.Now.ToString("yyyyMMdd");
                string deviceFolder = setupFolder + "XP/XP21/";
                Assert.Equal(File.ReadAllBytes(Path.Combine(_devices.Folder, "21", "retain.bin")), File.ReadAllBytes(deviceFolder + "RetainXP21_" + date + ".BIN"));
                Assert.Equal(File.ReadAllBytes(Path.Combine(_devices.Folder, "21", "factory.bin")), File.ReadAllBytes(deviceFolder + "FactoryXP21_" + date + ".BIN"));
                byte[] log = File.ReadAllBytes(deviceFolder + "LogXP21_" + date + ".bin");
                Assert.Equal(80 + 1400 + 6291456, log.Length);
                Assert.Equal("CPL-LOG", Encoding.ASCII.GetString(log, 0, 7));
                Assert.Equal(1400u, BitConverter.ToUInt32(log, 52));
                Assert.True(log.Skip(80).Take(1400).All(b => b == 0x53));
                Assert.True(log.Skip(80 + 1400).Take(3000).All(b => b == 21));
                Assert.True(log.Skip(80 + 1400 + 3000).All(b => b == 0));
                Assert.Equal(3, Directory.GetFiles(deviceFolder).Length);
                Assert.Equal(System.Drawing.Color.Green, node.ForeColor);
                Assert.True(PumpUntil(() => Find<TextBox>(Panel(window), "textBoxLogDestination").ForeColor == System.Drawing.Color.Green, 5));
            });
        }

        /// <summary>
        /// A device lacking its factory file fails that file (red) and the device, while a
        /// device in its loader is reset to its application and then gives its log: a partial
        /// success.
        /// </summary>
        [Fact]
        public void MissingFileFailsItsDeviceAndLoaderDeviceGivesItsLog()
        {
            RunWindow(new[] { 23, 24 }, (window, setupFolder) =>
            {
                PraxisDeviceNode lacking = Select(window, 0);
                Find<Button>(window, "buttonRetrieveSelectAll").PerformClick();
                PraxisDeviceNode inLoader = Select(window, 1);
                Find<Button>(window, "buttonRetrieveSelectAll").PerformClick();

                Retrieve(window, "Partial retrieve success.");

                string date = DateTime.Now.ToString("yyyyMMdd");
                Assert.Equal(2, lacking.retrieveResultForm.FactoryDefaultFile);
                Assert.Equal(1, lacking.retrieveResultForm.retainBinFile);
                Assert.Equal(1, lacking.retrieveResultForm.logFile);
                Assert.Equal(System.Drawing.Color.Red, lacking.ForeColor);
                Assert.Equal(1, inLoader.retrieveResultForm.logFile);
                Assert.True(File.Exists(setupFolder + "XP/XP24/LogXP24_" + date + ".bin"));
                Assert.Equal(System.Drawing.Color.Green, inLoader.ForeColor);

                Select(window, 0);
                Assert.Equal(System.Drawing.Color.Red, Find<TextBox>(Panel(window), "textBoxFacDefDest").ForeColor);
                Assert.Equal(System.Drawing.Color.Green, Find<TextBox>(Panel(window), "textBoxRetBinDest").ForeColor);
            });
        }

        /// <summary>
        /// A device that does not answer (no stand-in at 25) fails its file, and so does a retain
        /// file that cannot be written (a folder of its name is in the way): all retrieves fail.
        /// Only retain files are asked for, as a log waits up to 90 ping rounds for a device.
        /// </summary>
        [Fact]
        public void DeviceThatDoesNotAnswerOrFileThatCannotBeWrittenFails()
        {
            RunWindow(new[] { 25, 21 }, (window, setupFolder) =>
            {
                PraxisDeviceNode silent = Select(window, 0);
                Find<CheckBox>(Panel(window), "checkBoxRetBin").Checked = true;
                PraxisDeviceNode blocked = Select(window, 1);
                Find<CheckBox>(Panel(window), "checkBoxRetBin").Checked = true;
                Directory.CreateDirectory(setupFolder + "XP/XP21/RetainXP21_" + DateTime.Now.ToString("yyyyMMdd") + ".BIN");

                Retrieve(window, "All retrieves failed.");

                Assert.Equal(2, silent.retrieveResultForm.retainBinFile);
                Assert.Equal(System.Drawing.Color.Red, silent.ForeColor);
                Assert.Equal(2, blocked.retrieveResultForm.retainBinFile);
            });
        }

        /// <summary>
        /// Shows the main window with a setup folder whose configuration lists the given devices.
        /// </summary>
        private static void RunWindow(int[] numbers, Action<FormFirmwareTool, string> body)
        {
            string setupFolder = Path.Combine(Path.GetTempPath(), "fwt-retrieval-setup-" + Guid.NewGuid().ToString("N")) + "/";
            Directory.CreateDirectory(setupFolder);
            WriteSysConfig(setupFolder, numbers);
            FormFirmwareTool window = new FormFirmwareTool();
            try
            {
                window.Show();
                window.SetSetupFolder(setupFolder);
                // The retrieval panel and its buttons are on their own tab.
                Find<TabControl>(window, "tabControlMain").SelectedTab = Find<TabPage>(window, "tabPageRetrieval");
                Application.DoEvents();
                body(window, setupFolder);
            }
            finally
            {
                window.Close();
                window.Dispose();
                Directory.Delete(setupFolder, true);
            }
        }

        private static PraxisDeviceNode Select(FormFirmwareTool window, int index)
        {
            TreeView tree = Find<TreeView>(window, "treeViewDevices");
            tree.SelectedNode = tree.Nodes[index];
            Application.DoEvents();
            return (PraxisDeviceNode)tree.Nodes[index];
        }

        /// <summary>
        /// Clicks Retrieve and waits for the status box to show the outcome.
        /// </summary>
        private static void Retrieve(FormFirmwareTool window, string outcome)
        {
            Find<Button>(window, "buttonRetrieve").PerformClick();
            TextBox status = Find<TextBox>(window, "textBoxStatus");
            Assert.True(PumpUntil(() => status.Text.Contains("retrieves") || status.Text.Contains("retrieve success"), 150), status.Text);
            Assert.Equal(outcome, status.Text);
            Application.DoEvents();
        }

        /// <summary>
        /// The retrieval panel; the installation panel has controls of the same names.
        /// </summary>
        private static Control Panel(FormFirmwareTool window)
        {
            return window.Controls.Find("userControlRetrieve", true)[0];
        }
    }
}
