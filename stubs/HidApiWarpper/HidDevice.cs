namespace HidApiWarpper
{
    /// <summary>
    /// One HID interface (a top-level collection) of a device, with the usage page and usage that
    /// tell the interfaces of one device apart.
    /// </summary>
    public abstract class HidDevice
    {
        public int VendorId { get; protected set; }

        public int ProductId { get; protected set; }

        public int ReleaseNumber { get; protected set; }

        public int UsagePage { get; protected set; }

        public int Usage { get; protected set; }

        public abstract bool IsConnected { get; }

        public abstract void Connect();

        /// <summary>
        /// Reads one report into buffer and returns its length, or 0 when none came within the
        /// timeout or the device is gone.
        /// </summary>
        public abstract int ReadTimeout(byte[] buffer, int milliseconds);

        public abstract void Write(byte[] data);
    }
}
