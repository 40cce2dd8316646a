/*
 * Holds a device's vendor id, product id and release number as settable integers.
 */
namespace SimRaceTool.SDK{

    public class DeviceProperties{
        public int VendorId { get; set; }

        public int ProductId { get; set; }
        
        public int ReleaseNumber { get; set; }   

    }
}
