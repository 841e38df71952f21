using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

using FirmwareTool.Device;

namespace FirmwareTool.Tests
{
    /// <summary>
    /// What the tests share to drive the main window: finding its controls and nodes, letting it
    /// work until a condition holds, and handing it devices as its scan does.
    /// </summary>
    internal static class TestWindow
    {
        static TestWindow()
        {
            // Jobs of earlier tests may still hold pool threads that the scan's and the status
            // checker's pings need; Mono adds pool threads only slowly.
            ThreadPool.SetMinThreads(100, 100);
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        public static PraxisDeviceNode Node(FormFirmwareTool window, int number)
        {
            TreeView tree = Find<TreeView>(window, "treeViewDevices");
            return tree.Nodes.OfType<PraxisDeviceNode>().FirstOrDefault(n => n.DeviceNumber == number);
        }

        /// <summary>
        /// Runs the window's message loop until the condition holds; false when the time is up.
        /// </summary>
        public static bool PumpUntil(Func<bool> condition, int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                {
                    return false;
                }
                Application.DoEvents();
                Thread.Sleep(50);
            }
            return true;
        }

        public static void RunWindow(Action<FormFirmwareTool> body)
        {
            FormFirmwareTool window = new FormFirmwareTool();
            try
            {
                window.Show();
                body(window);
            }
            finally
            {
                window.Close();
                window.Dispose();
            }
        }

        /// <summary>
        /// Hands addresses to the window as its scan does when they answer ping, on a thread of
        /// their own, and waits until their nodes are in the tree.
        /// </summary>
        public static void Detect(FormFirmwareTool window, params int[] numbers)
        {
            LinkedList<IPAddress> found = new LinkedList<IPAddress>(numbers.Select(StandInDevices.Address));
            MethodInfo handler = typeof(FormFirmwareTool).GetMethod("deviceDetector_DevicesDetected", BindingFlags.NonPublic | BindingFlags.Instance);
            Thread scan = new Thread(() => handler.Invoke(window, new object[] { null, new DevicesDetectedEventArgs(found) }));
            scan.IsBackground = true;
            scan.Start();
            Assert.True(PumpUntil(() => !scan.IsAlive && numbers.All(n => Node(window, n) != null), 20));
            PumpUntil(() => false, 1);
        }

        /// <summary>
        /// Writes a system configuration listing checked XP devices at their stand-in addresses,
        /// each with one unchecked IO module, so choosing the setup folder shows them.
        /// </summary>
        public static void WriteSysConfig(string setupFolder, params int[] numbers)
        {
            string devices = string.Concat(numbers.Select(n => "<device>\n<device_number>" + n + "</device_number>\n<device_ip>"
                + StandInDevices.Address(n) + "</device_ip>\n<device_productid>XP</device_productid>\n<language_pack>none</language_pack>\n"
                + "<checked>true</checked>\n<iom_collection>\n<iomodule>\n<iom_number>1</iom_number>\n<checked>false</checked>\n"
                + "<application>std</application>\n<check_ldr>false</check_ldr>\n<check_app>false</check_app>\n</iomodule>\n"
                + "</iom_collection>\n</device>\n"));
            File.WriteAllText(setupFolder + "firmwaretool_sysconfig.xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n"
                + "<system_configurations>\n<system name=\"System\">\n" + devices + "</system>\n</system_configurations>\n");
        }

        /// <summary>
        /// CRC-16/MODBUS of data from start to its end, as the ID block stores it.
        /// </summary>
        public static ushort Crc16(byte[] data, int start)
        {
            ushort crc = 0xFFFF;
            for (int i = start; i < data.Length; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
                }
            }
            return crc;
        }
    }
}
