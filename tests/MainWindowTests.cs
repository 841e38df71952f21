using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// Windows made by tests of different classes at once crash the test host under Mono.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FirmwareTool.Tests
{
    [Collection("Devices")]
    public class MainWindowTests
    {
        /// <summary>
        /// J1 and J2: the main window, created and shown as Program.Main does, reads the shipped
        /// catalogue and lists its device types in the installation panel.
        /// </summary>
        [Fact]
        public void MainWindowListsCatalogueDeviceTypes()
        {
            using (FormFirmwareTool mainWindow = new FormFirmwareTool())
            {
                mainWindow.Show();

                Assert.True(FormFirmwareTool.MyApp.deviceTableCollection.ContainsKey("XP"));
                Control installation = mainWindow.Controls.Find("userControlInstallation", true)[0];
                ComboBox deviceTypes = (ComboBox)typeof(Installation.UserControlInstallation)
                    .GetField("comboBoxDeviceType", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(installation);
                Assert.Contains("XP - Processor", deviceTypes.Items.Cast<object>());
                mainWindow.Close();
            }
        }

        /// <summary>
        /// The catalogue keeps up to eight application files of a device, and skips a device
        /// without product or hardware ID; elements with no whitespace between them and empty
        /// ones such as &lt;retain_file/&gt; are read as the indented pairs are.
        /// </summary>
        [Fact]
        public void CatalogueKeepsEightApplicationFiles()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(folder);
            string applications = string.Concat(Enumerable.Range(1, 9).Select(i => "<application_file>APP" + i + ".BIN</application_file>\n"));
            File.WriteAllText(folder + "catalogue.xml", "<device_configuration>\n<device_collection>\n"
                + "<device>\n<idBlockProduct>XP</idBlockProduct>\n<idBlockHW>129</idBlockHW><ethIDHW>130</ethIDHW><deviceType>XP</deviceType>\n"
                + "<deviceFunction>Processor</deviceFunction>\n<files>\n" + applications + "<retain_file/><log_file/></files>\n</device>\n"
                + "<device>\n<idBlockProduct>TFT</idBlockProduct>\n<deviceType>TFT</deviceType>\n<deviceFunction>Display</deviceFunction>\n</device>\n"
                + "</device_collection>\n</device_configuration>\n");

            DeviceConfigurationExtractor catalogue = new DeviceConfigurationExtractor(folder, "catalogue.xml");
            Assert.Equal(1, catalogue.PopulateDeviceInformation());

            Assert.Equal(new[] { "XP - Processor" }, catalogue.GetDeviceFileInfoCollection());
            DeviceFileInformation xp = catalogue.GetDeviceTableCollection()["XP"];
            Assert.Equal(Enumerable.Range(1, 8).Select(i => "APP" + i + ".BIN"), xp.GetApplicationFiles());
            Assert.Equal(130, xp.EthID_HW);
            Assert.True(xp.retainFile && xp.logFile);
            Directory.Delete(folder, true);
        }
    }
}
