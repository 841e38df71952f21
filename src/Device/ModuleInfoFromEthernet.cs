using System;
using ZalleLor_Global_DotNet;


namespace FirmwareTool.Device
{
    /// <summary>
    /// Module status decoded from a network record of either 12 or 14 bytes; any other size leaves
    /// the fields at their defaults.
    /// </summary>
    public class ModuleInfoFromEthernet
    {
        private BoardType m_nHWType = BoardType.BOARD_TYPE_NONE;
        private byte m_nSWType;
        private char m_nHWRev;
        private byte m_bPresent;
        private byte m_nLoaderMode;
        private byte m_nDummy;

        private ushort m_wCPU;

        private UInt32 m_dwLoaderVersion;
        private UInt32 m_dwAppVersion;

        public ModuleInfoFromEthernet()
        {
            m_nHWType = BoardType.BOARD_TYPE_NONE;
            m_nSWType = 0;
            m_nHWRev = '\0';
            m_bPresent = 0;
            m_nLoaderMode = 0;
            // Nonzero marks the record as not decoded; IsValid tests for zero.
            m_nDummy = 0xFF;                                              // Means 'Data integrity flag' is not normal
            m_wCPU = 0;
            m_dwLoaderVersion = 0;
            m_dwAppVersion = 0;

        }

        public void FromNetwork(byte[] Module, int Offset, UInt32 Size)
        {
            // Marked not decoded until one of the two layouts below clears it, so IsValid is false
            // for any other size.
            m_nDummy = 0xFF;

            if (Size == 12)
            {
                // Offset 0        :  Module type
                // Offset 1		   :  SW Type
                // Offset 2		   :  Flags1
                // Offset 3		   :  Flags2	- Module present flag and  - Module loader mode flag:  1:Loader 0:App
                // Offset 4 ..  7  :  Version Loader  
                // Offset 8 .. 11  :  Version App

                m_nHWType = (BoardType)Module[Offset + 0];	// 1 byte case of ENETBOARD
                m_nSWType = Module[Offset + 1];
                m_nHWRev = '\0';
                m_bPresent = Module[Offset + 3];
                // In the 12-byte layout the whole flag bytes are stored as they are, so any
                // nonzero value counts as present or as loader mode.
                m_nLoaderMode = Module[Offset + 2];
                m_wCPU = 0;
                m_nDummy = 0;
                // BitConverter reads in host order, so versions stay little-endian here, unlike
                // VersionInfo's ID block read, which reverses the bytes.
                m_dwLoaderVersion = BitConverter.ToUInt32(Module, Offset + 4);
                m_dwAppVersion = BitConverter.ToUInt32(Module, Offset + 8);
            }
            else if (Size == 14)
            {
                // Offset 0        :  Module type
                // Offset 1		   :  SW Type
                // Offset 2		   :  Flags1
                // Offset 3		   :  Flags2	- Module present flag and  - Module loader mode flag:  1:Loader 0:App
                // Offset 4 .. 5   :  CPU
                // Offset 6 .. 9   :  Version Loader  
                // Offset 10 ..  13 : Version App
                m_nHWType = (BoardType)Module[Offset + 0];	// 1 byte case of ENETBOARD
                m_nSWType = Module[Offset + 1];
                m_nHWRev = (char)Module[Offset + 3];
                // In the 14-byte layout bit 1 of the flags byte is the present flag and bit 0 the
                // loader-mode flag, and byte 3 is kept as the hardware revision.
                m_bPresent = (byte)((Module[Offset + 2] & 0x02) == 0 ? 0 : 1);
                m_nLoaderMode = (byte)((Module[Offset + 2] & 0x01) == 0 ? 0 : 1);
                m_nDummy = 0;
                m_wCPU = BitConverter.ToUInt16(Module, Offset + 4);
                m_dwLoaderVersion = BitConverter.ToUInt32(Module, Offset + 6);
                m_dwAppVersion = BitConverter.ToUInt32(Module, Offset + 10);
            }
        }

        public bool IsValid()
        {
            return m_nDummy == 0;
        }

        public bool IsPresent()
        {
            return m_bPresent != 0;
        }

        public bool IsRunningInLoader()
        {
            return m_nLoaderMode != 0;
        }

        public bool IsRunningInApp()
        {
            return m_nLoaderMode == 0;
        }

        public BoardType Get_HwType()
        {
            return m_nHWType;
        }

        public byte Get_SwType()
        {
            return m_nSWType;
        }

        public char Get_HwRev()
        {
            return m_nHWRev;
        }

        public ushort Get_CPU()
        {
            return m_wCPU;
        }

        public UInt32 Get_Version_Loader()
        {
            return m_dwLoaderVersion;
        }

        public UInt32 Get_Version_App()
        {
            return m_dwAppVersion;
        }
    }
}
