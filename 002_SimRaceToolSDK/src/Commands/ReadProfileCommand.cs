/*
 * Builds the six-byte request 01 81 E0 num, and keeps Num so the reader can match it against byte
 * 3 of a reply.
 */
namespace SimRaceTool.SDK.Commands
{
    internal class ReadProfileCommand : RequestCommand
    {
        public byte Num;

        public ReadProfileCommand(byte num) : base(new byte[6])
        {
            Data[0] = 0x01;
            Data[1] = 0x81;
            Data[2] = 0xE0;
            Data[3] = num;

            Num = num;
        }
    }
}
