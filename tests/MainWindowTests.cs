using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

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
    }
}
