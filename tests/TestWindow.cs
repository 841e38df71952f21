using System;
using System.Collections.Generic;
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
