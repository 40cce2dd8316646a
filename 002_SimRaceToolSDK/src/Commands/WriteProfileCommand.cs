/*
 * Stamps 01 41 E0 into the packed array; a 01 41 E0 reply acknowledges it.
 */
namespace SimRaceTool.SDK.Commands
{
    internal class WriteProfileCommand : RequestCommand
    {
        public WriteProfileCommand(byte[] data) : base(data)
        {
            data[0] = 0x01;
            data[1] = 0x41;
            data[2] = 0xE0;
        }
    }
}
