/*
 * Holds a vendor id and product id pair as two public fields.
 */
namespace SimRaceTool.SDK
{
    public class DeviceFilter
    {
        public int vid;
        public int pid;
    }
}
