namespace SimRaceTool.SDK.Commands
{
    /// <summary>
    /// Calibration request 01 FD cmd; a reply under 0xFD that echoes cmd completes it.
    /// </summary>
    internal partial class WriteCalibrationCommand(byte cmd) : RequestCommand([0x01, 0xFD, cmd])
    {
        /// <summary>
        /// Sub-command byte that the device must echo in buf[2] of the reply.
        /// </summary>
        public byte Cmd = cmd;
    }
}
