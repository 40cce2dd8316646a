namespace SimRaceTool.SDK.Commands
{
    internal partial class WriteCalibrationCommand : RequestCommand
    {
        /// <summary>
        /// Sub-command byte that the device must echo in buf[2] of the reply.
        /// </summary>
        public byte Cmd;
    }
}
