/*
 * Sends 01 81 02; the matching reply is unpacked into DeviceState.
 */
namespace SimRaceTool.SDK.Commands
{
    internal class ReadStateCommand : RequestCommand
    {
        public ReadStateCommand() : base(new byte[] { 0x01, 0x81, 0x02 })
        {
        }
    }
}
