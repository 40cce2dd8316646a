/*
 * Declares fixed-offset structs for reading game telemetry out of shared memory, holding only the
 * fields used at their byte offsets; the bytes between them are ignored.
 */
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;

namespace RacingControl.Desktop.Models
{
    /// <summary>
    /// Backed by int in declaration order, 0 to 3, which fits the 4-byte Status slot read at offset
    /// 4 of Graphics.
    /// </summary>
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
    /// With explicit layout the struct's size ends at its last field, 88 bytes here, so reading
    /// this struct covers no more of the block than that.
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

    /// <summary>
    /// Assetto Corsa's shared-memory blocks (acpmf_static, acpmf_physics, acpmf_graphics), laid out
    /// with Pack 4 and wide chars; only the fields the receiver reads, at their offsets.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    internal struct StaticInfo
    {
        [FieldOffset(412)]
        public int MaxRpm;
    }

    [StructLayout(LayoutKind.Explicit)]
    internal struct Physics
    {
        [FieldOffset(16)]
        public int Gear;

        [FieldOffset(20)]
        public int Rpms;

        [FieldOffset(28)]
        public float SpeedKmh;
    }

    [StructLayout(LayoutKind.Explicit)]
    internal struct Graphics
    {
        [FieldOffset(4)]
        public AC_STATUS Status;

        [FieldOffset(132)]
        public int CompletedLaps;

        [FieldOffset(136)]
        public int Position;

        [FieldOffset(140)]
        public int iCurrentTime;

        [FieldOffset(144)]
        public int iLastTime;
    }
}
