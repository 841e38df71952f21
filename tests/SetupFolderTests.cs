using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using FirmwareTool.Device;
using FirmwareTool.Device.Upload_XmlData;
using Xunit;

namespace FirmwareTool.Tests
{
    /// <summary>
    /// J3 (setup folder and device tree) and J8 (system configuration save and load).
    /// </summary>
    [Collection("Devices")]
    public class SetupFolderTests
    {
        // Three devices as a configuration file from the field holds them; device 1 runs PMS
        // modules with module 2 unchecked, and has BIOS settings.
        private const string SysConfigThreeDevices =
@"<?xml version=""1.0"" encoding=""utf-8""?>
<system_configurations>
  <system name=""System"">
    <device>
      <device_number>1</device_number>
      <device_ip>198.18.1.1</device_ip>
      <device_productid>XP</device_productid>
      <language_pack>none</language_pack>
      <checked>true</checked>
      <iom_collection>
        <iomodule>
          <iom_number>1</iom_number>
          <checked>true</checked>
          <application>pms</application>
          <check_ldr>false</check_ldr>
          <check_app>true</check_app>
        </iomodule>
        <iomodule>
          <iom_number>2</iom_number>
          <checked>false</checked>
          <application>pms</application>
          <check_ldr>true</check_ldr>
          <check_app>true</check_app>
        </iomodule>
      </iom_collection>
      <bios_settings>
        <networksettings>true</networksettings>
        <lcssupport>true</lcssupport>
        <vlansupport>2</vlansupport>
        <edgeport>5</edgeport>
        <debugmode>1</debugmode>
        <debugports>3</debugports>
      </bios_settings>
    </device>
    <device>
      <device_number>2</device_number>
      <device_ip>198.18.1.2</device_ip>
      <device_productid>XP-CAN</device_productid>
      <language_pack>none</language_pack>
      <checked>false</checked>
      <iom_collection />
    </device>
    <device>
      <device_number>3</device_number>
      <device_ip>198.18.1.3</device_ip>
      <device_productid>TFT</device_productid>
      <language_pack>none</language_pack>
      <checked>true</checked>
      <iom_collection />
    </device>
  </system>
</system_configurations>
";

        // Processor 1 (an XP with PMS modules), processor 2 (an XP-CAN) and EAS panel 1
        // (device 76); panel 2 is a TFT panel, which is not a device of its own.
        private const string TablesThreeDevices =
@"<?xml version=""1.0"" encoding=""utf-8""?>
<firmwaretool_tables>
  <Table_XP XP=""1"" IPAddress=""198.18.1.1"" BackupProc=""0"" CopyOfNr=""0"" />
  <Table_XP XP=""2"" IPAddress=""198.18.1.2"" />
  <Table_Board XP=""1"" BoardNr=""0"" HW_ID=""129"" SW_ID=""0"" BoardType=""0"" />
  <Table_Board XP=""1"" BoardNr=""1"" BoardType=""6034802"" />
  <Table_Board XP=""2"" BoardNr=""0"" HW_ID=""129"" SW_ID=""1"" />
  <Table_EAS Number=""1"" IPAddress=""198.18.1.76"" UseTFTPanel=""false"" UseMPCPanel=""false"" />
  <Table_EAS Number=""2"" IPAddress=""198.18.1.77"" UseTFTPanel=""true"" />
  <Table_LCD_GeneralMenu XP=""2"" />
  <List_Type_Logging Number=""1"" Type=""2"" />
  <Table_OEM />
</firmwaretool_tables>
";

        private static string NewSetupFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "ft_setup_" + Guid.NewGuid().ToString("N")) + "/";
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// A setup file as the device folders hold it: the CPL-SETUP type and the product name.
        /// </summary>
        private static void WriteSetupFile(string setupFolder, int deviceNumber, string product)
        {
            string deviceFolder = setupFolder + "XP/XP" + deviceNumber.ToString("00") + "/";
            Directory.CreateDirectory(deviceFolder);
            byte[] data = new byte[256];
            Encoding.ASCII.GetBytes("CPL-SETUP").CopyTo(data, 0x58);
            Encoding.ASCII.GetBytes(product).CopyTo(data, 0x68);
            File.WriteAllBytes(deviceFolder + "SetupXP" + deviceNumber.ToString("00") + "_1.bin", data);
        }

        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        private static TreeView DeviceTree(FormFirmwareTool mainWindow)
        {
            return (TreeView)mainWindow.Controls.Find("treeViewDevices", true)[0];
        }

        private static PraxisDeviceNode Device(FormFirmwareTool mainWindow, int index)
        {
            return (PraxisDeviceNode)DeviceTree(mainWindow).Nodes[index];
        }

        /// <summary>
        /// Load configuration as its button does once the file is chosen.
        /// </summary>
        private static void LoadConfig(FormFirmwareTool mainWindow, string configFile)
        {
            DeviceConfigFile_Assigner.AssignDevices(DeviceTree(mainWindow).Nodes, configFile, FormFirmwareTool.MyApp.deviceTableCollection,
                Field<Dictionary<string, IOModuleConfigurationInformation>>(mainWindow, "_iomConfigCollection"));
        }

        private static void SaveConfig(FormFirmwareTool mainWindow)
        {
            ((Button)mainWindow.Controls.Find("buttonSaveConfig", true)[0]).PerformClick();
        }

        /// <summary>
        /// J3: a setup folder holding a configuration file gives its three devices, typed from the
        /// file or from a device folder's setup file, marked where a setup file names an unknown
        /// product, and registered with the collector.
        /// </summary>
        [Fact]
        public void SetupFolderWithSysConfigShowsItsDevices()
        {
            string setupFolder = NewSetupFolder();
            File.WriteAllText(setupFolder + "firmwaretool_sysconfig.xml", SysConfigThreeDevices);
            WriteSetupFile(setupFolder, 2, "XP4E-1131");
            WriteSetupFile(setupFolder, 3, "FOO");
            using (FormFirmwareTool mainWindow = new FormFirmwareTool())
            {
                mainWindow.Show();
                mainWindow.SetSetupFolder(setupFolder);

                Assert.Equal(setupFolder, FormFirmwareTool.MyApp.strSetupFolder);
                Assert.Equal(3, DeviceTree(mainWindow).Nodes.Count);
                PraxisDeviceNode xp = Device(mainWindow, 0);
                Assert.Equal(1, xp.DeviceNumber);
                Assert.Equal(IPAddress.Parse("198.18.1.1"), xp.IPAddress);
                Assert.Equal("XP", xp.DeviceFileInfo.idBlockProduct);
                Assert.True(xp.Checked);
                Assert.Equal(8, xp.Nodes.Count);
                Assert.Equal("IOB_PMS.BIN", ((PraxisIOMNode)xp.Nodes[1]).installationForm.applicationFileName);
                Assert.False(xp.Nodes[1].Checked);
                Assert.Equal(5, xp.biosForm.EdgePortValue);
                Assert.Equal("XP4E-1131", Device(mainWindow, 1).DeviceFileInfo.idBlockProduct);
                PraxisDeviceNode tft = Device(mainWindow, 2);
                Assert.Equal("TFT", tft.DeviceFileInfo.idBlockProduct);
                Assert.Equal((int)ImgIndex.OFFLINE_WARN, tft.ImageIndex);
                Assert.Equal((int)ImgIndex.OFFLINE, xp.ImageIndex);
                Dictionary<IPAddress, byte[]> registered = Field<Dictionary<IPAddress, byte[]>>(Field<EthInfo_Collector>(mainWindow, "_infoCollector"), "_infoTable");
                Assert.True(registered.ContainsKey(IPAddress.Parse("198.18.1.3")));
                mainWindow.Close();
            }
        }

        /// <summary>
        /// J3: without a configuration file the tables' data file gives the tree: the processors
        /// typed from their boards, their IO modules from the board types, and the EAS panels.
        /// </summary>
        [Fact]
        public void SetupFolderWithTablesShowsTheirDevices()
        {
            string setupFolder = NewSetupFolder();
            File.WriteAllText(setupFolder + SystemTables_Loader.TablesFileName, TablesThreeDevices);
            using (FormFirmwareTool mainWindow = new FormFirmwareTool())
            {
                mainWindow.Show();
                mainWindow.SetSetupFolder(setupFolder);

                Assert.Equal(3, DeviceTree(mainWindow).Nodes.Count);
                PraxisDeviceNode xp = Device(mainWindow, 0);
                Assert.Equal(IPAddress.Parse("198.18.1.1"), xp.IPAddress);
                Assert.Equal("XP", xp.DeviceFileInfo.idBlockProduct);
                Assert.Equal("IOB_PMS.BIN", ((PraxisIOMNode)xp.Nodes[0]).installationForm.applicationFileName);
                Assert.Equal("XP-CAN", Device(mainWindow, 1).DeviceFileInfo.idBlockProduct);
                Assert.Equal(76, Device(mainWindow, 2).DeviceNumber);
                Assert.Equal(IPAddress.Parse("198.18.1.76"), Device(mainWindow, 2).IPAddress);
                Assert.Equal(2, FormFirmwareTool.MyApp.GetTypeLogging(1));
                Assert.Equal(1, FormFirmwareTool.MyApp.GetTypeLogging(2));
                Assert.True(FormFirmwareTool.MyApp.structTableOEM.RecordFound);
                mainWindow.Close();
            }
        }

        /// <summary>
        /// J8: Save writes the tree to the setup folder; a Load straight after it gives back the
        /// devices, their IO-module choices and BIOS settings changed in between, a Save
        /// straight after the Load writes the same file again, and choosing the setup folder
        /// again reads it with the language pack in the firmware folder.
        /// </summary>
        [Fact]
        public void SaveThenLoadGivesBackTheTree()
        {
            string setupFolder = NewSetupFolder();
            File.WriteAllText(setupFolder + "firmwaretool_sysconfig.xml", SysConfigThreeDevices);
            string firmwareFolder = NewSetupFolder();
            using (FormFirmwareTool mainWindow = new FormFirmwareTool())
            {
                mainWindow.Show();
                mainWindow.SetFirmwareFolder(firmwareFolder);
                mainWindow.SetSetupFolder(setupFolder);
                PraxisDeviceNode xp = Device(mainWindow, 0);
                Device(mainWindow, 2).installationForm.lpFileName = firmwareFolder + "TFT_LP.BIN";
                PraxisIOMNode module3 = (PraxisIOMNode)xp.Nodes[2];
                module3.installationForm.applicationFileName = "IOB_PMS.BIN";
                module3.installationForm.loaderFile = false;
                xp.installationForm.iomSetupFiles[0].loaderFile = false;
                xp.Nodes[4].Checked = false;
                xp.biosForm.DebugPortsValue = 9;
                Device(mainWindow, 1).Checked = true;

                SaveConfig(mainWindow);
                string configFile = setupFolder + "firmwaretool_sysconfig.xml";
                string saved = File.ReadAllText(configFile);

                // Change what was saved, then load it back.
                xp.SetDeviceType(FormFirmwareTool.MyApp.deviceTableCollection["XP-CAN"]);
                xp.biosForm.EdgePortValue = 0;
                xp.biosForm.DebugPortsValue = 0;
                Device(mainWindow, 1).Checked = false;
                LoadConfig(mainWindow, configFile);

                Assert.Equal("XP", xp.DeviceFileInfo.idBlockProduct);
                Assert.Equal(8, xp.Nodes.Count);
                Assert.True(xp.Nodes[0].Checked);
                Assert.False(xp.Nodes[1].Checked);
                Assert.False(xp.Nodes[4].Checked);
                Assert.False(xp.installationForm.iomSetupFiles[0].loaderFile);
                Assert.Equal("IOB_PMS.BIN", xp.installationForm.iomSetupFiles[2].applicationFileName);
                Assert.False(xp.installationForm.iomSetupFiles[2].loaderFile);
                Assert.Equal("IOB_STD.BIN", xp.installationForm.iomSetupFiles[3].applicationFileName);
                Assert.True(xp.biosForm.EdgePort);
                Assert.True(xp.biosForm.LongCableSupportValue);
                Assert.Equal(2, xp.biosForm.VlanPortValue);
                Assert.Equal(5, xp.biosForm.EdgePortValue);
                Assert.Equal(1, xp.biosForm.DebugModeValue);
                Assert.Equal(9, xp.biosForm.DebugPortsValue);
                Assert.True(Device(mainWindow, 1).Checked);

                // Load leaves the language pack to the search in the firmware folder, which finds
                // none here.
                Device(mainWindow, 2).installationForm.lpFileName = firmwareFolder + "TFT_LP.BIN";
                SaveConfig(mainWindow);
                Assert.Equal(saved, File.ReadAllText(configFile));

                // Choosing the setup folder again builds the tree from the saved file.
                mainWindow.SetSetupFolder(setupFolder);
                Assert.Equal(9, Device(mainWindow, 0).biosForm.DebugPortsValue);
                Assert.Equal(firmwareFolder + "TFT_LP.BIN", Device(mainWindow, 2).installationForm.lpFileName);
                mainWindow.Close();
            }
        }

        /// <summary>
        /// A configuration file that lists only some IO modules sets each listed one, also those
        /// after a module it leaves out.
        /// </summary>
        [Fact]
        public void LoadSetsModulesAfterAnUnlistedOne()
        {
            string setupFolder = NewSetupFolder();
            File.WriteAllText(setupFolder + "firmwaretool_sysconfig.xml", SysConfigThreeDevices);
            string gapConfig = setupFolder + "gap.xml";
            File.WriteAllText(gapConfig, SysConfigThreeDevices.Replace("<iom_number>2</iom_number>\n          <checked>false</checked>",
                "<iom_number>3</iom_number>\n          <checked>true</checked>"));
            using (FormFirmwareTool mainWindow = new FormFirmwareTool())
            {
                mainWindow.Show();
                mainWindow.SetSetupFolder(setupFolder);
                PraxisDeviceNode xp = Device(mainWindow, 0);

                LoadConfig(mainWindow, gapConfig);

                Assert.False(xp.Nodes[1].Checked);
                Assert.True(xp.Nodes[2].Checked);
                Assert.Equal("IOB_PMS.BIN", xp.installationForm.iomSetupFiles[2].applicationFileName);
                mainWindow.Close();
            }
        }

        /// <summary>
        /// A configuration file written without whitespace between its elements loads as the
        /// indented one does, and a device entry without a number, listed first with a module and
        /// BIOS settings, is skipped without losing the devices after it.
        /// </summary>
        [Fact]
        public void LoadReadsACompactFileAndSkipsAnIncompleteDevice()
        {
            string setupFolder = NewSetupFolder();
            File.WriteAllText(setupFolder + "firmwaretool_sysconfig.xml", SysConfigThreeDevices);
            string incomplete = "<device><device_ip>198.18.1.9</device_ip><iom_collection><iomodule><iom_number>1</iom_number></iomodule>"
                + "</iom_collection><bios_settings><edgeport>1</edgeport></bios_settings></device>";
            File.WriteAllText(setupFolder + "compact.xml", System.Text.RegularExpressions.Regex.Replace(SysConfigThreeDevices, @">\s+<", "><")
                .Replace("<system name=\"System\">", "<system name=\"System\">" + incomplete));
            using (FormFirmwareTool mainWindow = new FormFirmwareTool())
            {
                mainWindow.Show();
                mainWindow.SetSetupFolder(setupFolder);
                PraxisDeviceNode xp = Device(mainWindow, 0);
                xp.Nodes[0].Checked = false;
                xp.biosForm.EdgePortValue = 0;
                xp.biosForm.DebugPortsValue = 0;
                Device(mainWindow, 1).Checked = true;

                LoadConfig(mainWindow, setupFolder + "compact.xml");

                Assert.True(xp.Nodes[0].Checked);
                Assert.False(xp.Nodes[1].Checked);
                Assert.Equal(5, xp.biosForm.EdgePortValue);
                Assert.Equal(3, xp.biosForm.DebugPortsValue);
                Assert.False(Device(mainWindow, 1).Checked);
                mainWindow.Close();
            }
        }

        /// <summary>
        /// A missing or malformed configuration file loads nothing and leaves the tree as it was;
        /// without either file the setup folder gives no devices.
        /// </summary>
        [Fact]
        public void MissingOrMalformedConfigChangesNothing()
        {
            string setupFolder = NewSetupFolder();
            File.WriteAllText(setupFolder + "firmwaretool_sysconfig.xml", SysConfigThreeDevices);
            string malformed = setupFolder + "malformed.xml";
            File.WriteAllText(malformed, SysConfigThreeDevices.Replace("<checked>false</checked>", "<checked>maybe</checked>"));
            using (FormFirmwareTool mainWindow = new FormFirmwareTool())
            {
                mainWindow.Show();
                mainWindow.SetSetupFolder(setupFolder);
                PraxisDeviceNode xp = Device(mainWindow, 0);
                xp.biosForm.EdgePortValue = 0;

                LoadConfig(mainWindow, setupFolder + "missing.xml");
                LoadConfig(mainWindow, malformed);

                Assert.Equal(0, xp.biosForm.EdgePortValue);
                Assert.Null(StartUpConfig_Loader.LoadConfiguration(null, NewSetupFolder(), FormFirmwareTool.MyApp.deviceTableCollection,
                    new Dictionary<string, IOModuleConfigurationInformation>(), null, null, mainWindow));
                mainWindow.Close();
            }
        }

        /// <summary>
        /// A malformed tables' data file leaves the tables empty, also when a folder chosen
        /// before had filled them.
        /// </summary>
        [Fact]
        public void MalformedTablesLeaveTheTablesEmpty()
        {
            string goodFolder = NewSetupFolder();
            File.WriteAllText(goodFolder + SystemTables_Loader.TablesFileName, TablesThreeDevices);
            string badFolder = NewSetupFolder();
            File.WriteAllText(badFolder + SystemTables_Loader.TablesFileName, TablesThreeDevices.Replace("XP=\"2\" IPAddress", "XP=\"two\" IPAddress"));
            FormFirmwareTool.MyApp = new GlobalApp();

            Assert.True(SystemTables_Loader.LoadTables(goodFolder));
            Assert.False(SystemTables_Loader.LoadTables(badFolder));

            Assert.Empty(FormFirmwareTool.MyApp.Table_XP_List);
            Assert.Empty(FormFirmwareTool.MyApp.Table_Board_List);
            Assert.False(FormFirmwareTool.MyApp.structTableOEM.RecordFound);
        }
    }
}
