/*
 * Static string helpers that cut parts out of device folder names and retain file paths by fixed
 * character positions.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace FirmwareTool.Export
{
    internal class ExportFormHandler
    {
        public static void RefreshForm(ref ExportForm formToHandle, string deviceFolder)
        {
        }

        private static void RefreshRetainCSV(ref FileExportNode nodeToHandle, string deviceFolder)
        {
            switch (nodeToHandle.BinaryType)
            {
                default:
                    break;
            }
        }
        private static string GetDeviceNumber(string deviceFolder)
        {
            return deviceFolder.Remove(deviceFolder.Length - 3, 2);
        }

        /// <summary>
        /// Takes the file name, drops its first 11 characters, then removes the four characters
        /// before the last one. For a 20-character name, characters 11 to 14 and the final
        /// character remain. A name shorter than 16 characters makes Remove throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static string GetRetainDate(string retainFilePath)
        {
            string fileName = GetFileNameFromPath(retainFilePath).Remove(0, 11);
            return fileName.Remove(fileName.Length - 5, 4);
        }

        /// <summary>
        /// Only a backslash counts as a separator here, and an empty path throws
        /// IndexOutOfRangeException on the first index.
        /// </summary>
        private static string GetFileNameFromPath(string retainFilePath)
        {
            string fileName = "";
            // A trailing backslash is dropped, then the name after the last one is returned; a
            // path with none gives "".
            if (retainFilePath[retainFilePath.Length - 1].Equals('\\'))
            {
                retainFilePath = retainFilePath.Remove(retainFilePath.Length - 1, 1);
            }
            for (int i = retainFilePath.Length - 1; i >= 0; i--)
            {
                if (retainFilePath[i].Equals('\\'))
                {
                    fileName = retainFilePath.Remove(0, i + 1);
                    break;
                }
            }
            return fileName;
        }
    }
}
