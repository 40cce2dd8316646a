/*
 * Stamps the header 01 21 01 into the caller's packed array and sends it without waiting for any
 * reply.
 */
namespace SimRaceTool.SDK.Commands
{
    internal class WriteGameDataCommand : RequestCommand
    {
        public WriteGameDataCommand(byte[] data) : base(data)
        {
            data[0] = 0x01;
            data[1] = 0x21;
            data[2] = 0x01;

            IsWaiting = false;
        }
    }
}
