using System;
using System.Text;

namespace FirmwareTool.Device
{
    public class VersionInfo
    {
        private uint m_dwVersion;
        private bool m_bValid;

        /// <summary>
        /// GetBytes follows the machine's byte order; on little-endian machines index 3 is the most
        /// significant byte, so 0x01020304 yields 1, 2, 3, 4.
        /// </summary>
        void Dissect(ref byte o_Ver1, ref byte o_Ver2, ref byte o_Ver3, ref byte o_Ver4)
        {
            byte[] aBuffer = System.BitConverter.GetBytes(m_dwVersion);
            o_Ver1 = aBuffer[3];
            o_Ver2 = aBuffer[2];
            o_Ver3 = aBuffer[1];
            o_Ver4 = aBuffer[0];
        }

        public void MakeInvalid()
        {
            m_dwVersion = 0;
            m_bValid = false;
        }

        public VersionInfo()
        {
            MakeInvalid();
        }

        public override string ToString()
        {
            if (m_bValid)
            {
                byte ver1 = new byte();
                byte ver2 = new byte();
                byte ver3 = new byte();
                byte ver4 = new byte();
                Dissect(ref ver1, ref ver2, ref ver3, ref ver4);
                return ver1 + "." + ver2 + "." + ver3 + "." + ver4;
            }
            else
            {
                return _defaultUnknownText;
            }
        }

        public uint Get()
        {
            return m_dwVersion;
        }

        public bool IsValid()
        {
            return m_bValid;
        }

        public void Set(uint i_dwVersion)
        {
            m_dwVersion = i_dwVersion;
            m_bValid = true;
        }

        private void SetFromIDBlock(byte[] i_aBuffer, int i_Startindex)
        {
            byte[] aBuffer = new byte[4];
            // This throws if fewer than four bytes remain from the start index, and it does so
            // before either field changes.
            Array.ConstrainedCopy(i_aBuffer, i_Startindex, aBuffer, 0, 4);
            Array.Reverse(aBuffer);
            m_dwVersion = System.BitConverter.ToUInt32(aBuffer, 0);
            m_bValid = true;
        }

        public void SetFromTargetDevice(byte[] i_aBuffer, int i_Startindex)
        {
            SetFromIDBlock(i_aBuffer, i_Startindex);
        }

        public void SetFromFileToInstall(byte[] i_aBuffer, int i_Startindex)
        {
            SetFromIDBlock(i_aBuffer, i_Startindex);
        }

        private const string _defaultUnknownText = "Unknown";
    }
}
