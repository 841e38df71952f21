using System.ComponentModel;

namespace FirmwareTool.Device
{
    /// <summary>
    /// Hardware type of an IO module as a device reports it; the description is what the
    /// properties dialog shows.
    /// </summary>
    public enum BoardType : byte
    {
        [Description("STD")]
        BOARD_TYPE_STD = 1,
        [Description("SAB")]
        BOARD_TYPE_SAB = 2,
        [Description("PMS")]
        BOARD_TYPE_PMS = 3,
        [Description("AFAS")]
        BOARD_TYPE_AFAS = 4,
        [Description("BMS")]
        BOARD_TYPE_BMS = 5,
        [Description("HPI")]
        BOARD_TYPE_HPI = 6,
        [Description("HPI-DSP")]
        BOARD_TYPE_HPI_DSP = 7,
        [Description("None")]
        BOARD_TYPE_NONE = 255
    }
}
