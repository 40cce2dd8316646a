/*
 * Reads profile 5, with the lighting group in byte 4 and the scheme in byte 5.
 */
namespace SimRaceTool.SDK.Commands
{
    internal class ReadLightingsCommand : ReadProfileCommand
    {
        public ReadLightingsCommand(byte group, byte scheme = 0x00) : base(0x05)
        {
            Data[4] = group;
            Data[5] = scheme;
        }

    }
}
