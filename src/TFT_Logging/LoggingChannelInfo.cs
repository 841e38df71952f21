/*
 * Holds one log channel's settings as public fields, plus a two-slot engineering unit collection
 * created with the object. Tag stays null until it is assigned.
 */
namespace FirmwareTool.TFT_Logging
{
    /// <summary>
    /// Contains information about a log channel
    /// </summary>
    class LoggingChannelInfo
    {
        #region Members
        /// <summary>
        /// Per-channel size that LoggingChannelInfoCollection multiplies by its count.
        /// </summary>
        public const int ByteLength = 56;
        public ushort ChannelIndex;
        public ChannelType Number;
        public byte Trigger;
        public ushort TriggerDelta;
        public byte StatIndex;
        public byte LimitType;
        public ChannelTag Tag;

        private EngineeringUnitCollection _engUnits = new EngineeringUnitCollection();

        public EngineeringUnitCollection EngineeringUnits
        {
            get { return _engUnits; }
        }
        #endregion
    }
}
