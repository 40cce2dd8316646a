using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;

namespace RacingControl.Desktop.Models
{
    public enum AC_STATUS
    {
        AC_OFF,
        AC_REPLAY,
        AC_LIVE,
        AC_PAUSE
    }

    public struct Coordinates
    {
        public float X;
        public float Y;
        public float Z;
    }

    /// <summary>
    /// Explicit offsets place each field at a fixed byte position in a memory block read as a
    /// whole; fields must not move.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    internal struct Ets2Data
    {
        [FieldOffset(24)]
        public float speed;

        [FieldOffset(64)]
        public int gear;

        [FieldOffset(80)]
        public float engineRpm;

        [FieldOffset(84)]
        public float engineRpmMax;
    }
}
