using HidSharp;

namespace HidApiWarpper
{
    /// <summary>
    /// A real HID interface, read and written through HidSharp.
    /// </summary>
    internal class HidSharpDevice : HidDevice
    {
        private readonly HidSharp.HidDevice Device;
        private HidStream? Stream;

        public string Path => Device.DevicePath;

        public HidSharpDevice(HidSharp.HidDevice device)
        {
            Device = device;
            VendorId = device.VendorID;
            ProductId = device.ProductID;
            ReleaseNumber = device.ReleaseNumberBcd;
        }

        public override bool IsConnected => Stream != null;

        /// <summary>
        /// Reads the usage from the report descriptor and opens the interface; a device that can't
        /// be opened stays unconnected.
        /// </summary>
        public override void Connect()
        {
            try
            {
                var usage = Device.GetReportDescriptor().DeviceItems[0].Usages.GetAllValues().First();
                UsagePage = (int)(usage >> 16);
                Usage = (int)(usage & 0xFFFF);
            }
            catch (Exception) { }
            Device.TryOpen(out Stream);
        }

        public override int ReadTimeout(byte[] buffer, int milliseconds)
        {
            if (Stream == null) return 0;
            try
            {
                var report = new byte[Device.GetMaxInputReportLength()];
                Stream.ReadTimeout = milliseconds;
                var length = Stream.Read(report, 0, report.Length);
                Array.Copy(report, buffer, Math.Min(length, buffer.Length));
                return length;
            }
            catch (Exception ex) when (ex is TimeoutException or IOException)
            {
                return 0;
            }
        }

        /// <summary>
        /// Pads the data to the interface's output report length, as the system requires.
        /// </summary>
        public override void Write(byte[] data)
        {
            var report = new byte[Math.Max(data.Length, Device.GetMaxOutputReportLength())];
            data.CopyTo(report, 0);
            Stream?.Write(report);
        }

        public void Close()
        {
            Stream?.Dispose();
            Stream = null;
        }
    }
}
