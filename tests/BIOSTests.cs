using System.Reflection;
using System.Windows.Forms;
using FirmwareTool.BIOS;
using Xunit;

namespace FirmwareTool.Tests
{
    public class BIOSTests
    {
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
    }
}
