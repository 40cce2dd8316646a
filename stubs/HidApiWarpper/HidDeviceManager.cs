using HidSharp;

namespace HidApiWarpper
{
    /// <summary>
    /// Lists the HID interfaces of a vendor and product id: the wheel-base stand-in's while
    /// HIDAPI_STANDIN names it, and the real devices that HidSharp finds.
    /// </summary>
    public class HidDeviceManager
    {
        private static readonly HidDeviceManager Manager = new();

        /// <summary>
        /// Real interfaces by device path, so that one found again keeps its open stream.
        /// </summary>
        private readonly Dictionary<string, HidSharpDevice> Found = [];

        public static HidDeviceManager GetManager() => Manager;

        public List<HidDevice> SearchDevices(int vid, int pid)
        {
            var devices = WheelBaseStandIn.Search(vid, pid);
            lock (Found)
            {
                var present = DeviceList.Local.GetHidDevices(vid, pid).ToList();
                foreach (var gone in Found.Values.Where(d => d.VendorId == vid && d.ProductId == pid
                    && !present.Any(p => p.DevicePath == d.Path)).ToList())
                {
                    gone.Close();
                    Found.Remove(gone.Path);
                }
                foreach (var device in present)
                {
                    if (!Found.TryGetValue(device.DevicePath, out var found))
                    {
                        Found[device.DevicePath] = found = new HidSharpDevice(device);
                    }
                    devices.Add(found);
                }
            }
            return devices;
        }
    }
}
