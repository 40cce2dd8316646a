// A plain stand-in for the wheel base, a device that can't be had here; not a model of its firmware.
//
// It is present only while the environment variable HIDAPI_STANDIN names it as decimal "vid:pid"
// (e.g. HIDAPI_STANDIN=4607:40965). The variable is read on every search, so clearing it unplugs
// the device; what it holds stays until the variable names another device.
//
// Working mode: a command interface (usage page 0xFF00, usage 1) and an input interface (usage page
// 0x01, usage 0x04). Requests on the command interface and their replies, each readable about 2 ms
// after the request, as over USB:
//   01 81 02          state, fixed: app version 2.3, release number 0x0102, pedals (product id 40993,
//                     version 1.0), wheel (product id 41219, version 1.5) and console (product id
//                     0x1234, version 3.4) connected, temperature 40, 10 RPM lights, 13 button
//                     lights, button scheme 0
//   01 81 E0 n        profile n as a 64-byte block (for n = 5, byte 4 is the group, byte 5 the scheme)
//   01 41 E0 n ...    replaces profile n (for n = 5, the one its bytes 4 and 5 name); 01 41 E0 00
//   01 FD cmd         calibration; 01 FD cmd 00
//   01 21 01 ...      game data, kept in LastGameData; no reply
//   01 FE 01          leaves, and comes back in upgrade mode
// Profile defaults: 4 linear pedal curves (points at 20, 40, 60 and 80 %), bite point 50, nothing
// reversed; 5 white colours at brightness 80, ten in the RPM group (0) and thirteen in the button
// group (1) of every scheme; 6 ten lamps at 10 to 100 %, threshold 95, telemetry mode 0; 9 MaxAngle
// 900, every gain 50, force feedback not reversed, hands-off protection off.
// The input interface returns the report that SetInput last set, about every 10 ms.
//
// Upgrade mode: listed under product id pid - 1, command interface only, 63-byte reports; every
// command 01 cmd ... is answered 01 00. Erase (MCU 0x81, wireless 0xC1, wheel 0xA1) clears that
// chip's image, write (0x80, 0xC0, 0xA0: 01 cmd 56 seq(2) data(56)) stores a packet by sequence
// number, finish is 0x83, 0xC3, 0xA3; 01 83 00 also brings it back in working mode.
using System.Collections.Concurrent;

namespace HidApiWarpper
{
    public class WheelBaseStandIn
    {
        /// <summary>
        /// The device that the environment variable last named.
        /// </summary>
        public static WheelBaseStandIn? Current { get; private set; }

        public int VendorId { get; }

        public int ProductId { get; }

        /// <summary>
        /// Every report written to it, in order.
        /// </summary>
        public List<byte[]> Received { get; } = [];

        public byte[]? LastGameData { get; private set; }

        private byte[] InputReport = [0x01, .. new byte[19]];

        private readonly Dictionary<(int Num, int Group, int Scheme), byte[]> Profiles = [];

        /// <summary>
        /// Each chip's flashed packets by sequence number, under the chip's write command.
        /// </summary>
        private readonly Dictionary<byte, SortedDictionary<int, byte[]>> Images = [];

        public bool InUpgradeMode { get; private set; }

        /// <summary>
        /// The interfaces it offers now; empty while unplugged.
        /// </summary>
        private List<Port> Ports = [];

        private WheelBaseStandIn(int vid, int pid)
        {
            VendorId = vid;
            ProductId = pid;
        }

        internal static List<HidDevice> Search(int vid, int pid)
        {
            var name = Environment.GetEnvironmentVariable("HIDAPI_STANDIN")?.Split(':');
            if (name?.Length != 2 || !int.TryParse(name[0], out var standInVid) || !int.TryParse(name[1], out var standInPid))
            {
                Current?.Unplug();
                return [];
            }
            if (Current == null || Current.VendorId != standInVid || Current.ProductId != standInPid)
            {
                Current?.Unplug();
                Current = new WheelBaseStandIn(standInVid, standInPid);
            }
            lock (Current)
            {
                if (Current.Ports.Count == 0) Current.PlugIn();
                return Current.Ports.Where(p => p.VendorId == vid && p.ProductId == pid).ToList<HidDevice>();
            }
        }

        /// <summary>
        /// Sets the report that the input interface returns: 01, X, Y, Throttle, LP, RP, Brake,
        /// Clutch (Int16 each), Dpad, then 32 button bits.
        /// </summary>
        public void SetInput(byte[] report)
        {
            InputReport = (byte[])report.Clone();
        }

        public byte[] Profile(int num, int group = 0, int scheme = 0)
        {
            lock (this)
            {
                var key = num == 5 ? (num, group, scheme) : (num, 0, 0);
                if (!Profiles.TryGetValue(key, out var profile))
                {
                    Profiles[key] = profile = DefaultProfile(num, group, scheme);
                }
                return (byte[])profile.Clone();
            }
        }

        /// <summary>
        /// The image flashed to the chip that the write command names (0x80 MCU, 0xC0 wireless,
        /// 0xA0 wheel), its packets joined in sequence order.
        /// </summary>
        public byte[] FlashedImage(byte writeCommand)
        {
            lock (this)
            {
                return Images.TryGetValue(writeCommand, out var packets) ? packets.Values.SelectMany(p => p).ToArray() : [];
            }
        }

        private void PlugIn()
        {
            Ports = InUpgradeMode
                ? [new Port(this, ProductId - 1, 0xFF00, 1)]
                : [new Port(this, ProductId, 0xFF00, 1), new Port(this, ProductId, 0x01, 0x04)];
        }

        /// <summary>
        /// Leaves and comes back at once in the other mode.
        /// </summary>
        private void Reenumerate(bool upgrade)
        {
            Ports.ForEach(p => p.Leave());
            InUpgradeMode = upgrade;
            PlugIn();
        }

        private void Unplug()
        {
            lock (this)
            {
                Ports.ForEach(p => p.Leave());
                Ports = [];
            }
        }

        private void Receive(Port port, byte[] data)
        {
            lock (this)
            {
                Received.Add((byte[])data.Clone());
                if (data.Length < 3 || data[0] != 0x01 || !Ports.Contains(port)) return;
                if (InUpgradeMode)
                {
                    Flash(port, data);
                    return;
                }
                switch (data[1], data[2])
                {
                    case (0x81, 0x02):
                        port.Reply(State());
                        break;
                    case (0x81, 0xE0):
                        var profile = Profile(data[3], data[4], data[5]);
                        profile[1] = 0x81;
                        port.Reply(profile);
                        break;
                    case (0x41, 0xE0):
                        var block = new byte[64];
                        Array.Copy(data, block, Math.Min(data.Length, block.Length));
                        Profiles[data[3] == 5 ? (5, data[4], data[5]) : (data[3], 0, 0)] = block;
                        port.Reply([0x01, 0x41, 0xE0, 0x00]);
                        break;
                    case (0xFD, _):
                        port.Reply([0x01, 0xFD, data[2], 0x00]);
                        break;
                    case (0x21, 0x01):
                        LastGameData = (byte[])data.Clone();
                        break;
                    case (0xFE, 0x01):
                        Reenumerate(true);
                        break;
                }
            }
        }

        private void Flash(Port port, byte[] data)
        {
            switch (data[1])
            {
                case 0x81 or 0xC1 or 0xA1:
                    Images[(byte)(data[1] - 1)] = [];
                    break;
                case 0x80 or 0xC0 or 0xA0 when data.Length >= 5 + data[2]:
                    if (!Images.TryGetValue(data[1], out var packets)) Images[data[1]] = packets = [];
                    packets[BitConverter.ToUInt16(data, 3)] = data[5..(5 + data[2])];
                    break;
            }
            port.Reply([0x01, 0x00]);
            if (data[1] == 0x83 && data[2] == 0x00) Reenumerate(false);
        }

        private static byte[] State()
        {
            var state = new byte[64];
            byte[] head = [0x01, 0x81, 0x02, 3, 2, 1];
            head.CopyTo(state, 0);
            BitConverter.GetBytes((ushort)40993).CopyTo(state, 7);
            state[10] = 1;
            state[22] = 1;
            BitConverter.GetBytes((ushort)41219).CopyTo(state, 23);
            state[25] = 5;
            state[26] = 1;
            state[27] = 1;
            BitConverter.GetBytes((ushort)0x1234).CopyTo(state, 28);
            state[30] = 4;
            state[31] = 3;
            state[32] = 40;
            state[35] = 10;
            state[36] = 13;
            return state;
        }

        private static byte[] DefaultProfile(int num, int group, int scheme)
        {
            var profile = new byte[64];
            profile[0] = 0x01;
            profile[2] = 0xE0;
            profile[3] = (byte)num;
            switch (num)
            {
                case 4:
                    for (int pedal = 0; pedal < 3; pedal++)
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            var value = BitConverter.GetBytes((ushort)(65535 * (i + 1) / 5));
                            value.CopyTo(profile, 4 + 16 * pedal + 4 * i);
                            value.CopyTo(profile, 6 + 16 * pedal + 4 * i);
                        }
                    }
                    profile[53] = 50;
                    break;
                case 5:
                    int count = group == 1 ? 13 : 10;
                    byte[] head = [(byte)group, (byte)scheme, 1, 1, (byte)count, 80];
                    head.CopyTo(profile, 4);
                    Array.Fill<byte>(profile, 255, 10, count * 3);
                    break;
                case 6:
                    profile[5] = 10;
                    profile[6] = 95 << 1;
                    for (int i = 0; i < 10; i++) profile[7 + i] = (byte)(10 * (i + 1));
                    break;
                case 9:
                    BitConverter.GetBytes((ushort)900).CopyTo(profile, 4);
                    Array.Fill<byte>(profile, 50, 6, 14);
                    profile[17] = 0;
                    profile[19] = 0;
                    break;
            }
            return profile;
        }

        /// <summary>
        /// One interface of the stand-in. Once the device leaves, it hands out the replies still
        /// pending and then reads nothing.
        /// </summary>
        private class Port : HidDevice
        {
            private readonly WheelBaseStandIn Owner;
            private readonly BlockingCollection<(DateTime Due, byte[] Report)> Replies = [];
            private readonly CancellationTokenSource Gone = new();
            private bool Connected;

            public Port(WheelBaseStandIn owner, int productId, int usagePage, int usage)
            {
                Owner = owner;
                VendorId = owner.VendorId;
                ProductId = productId;
                ReleaseNumber = 0x0102;
                UsagePage = usagePage;
                Usage = usage;
            }

            public override bool IsConnected => Connected;

            public override void Connect() => Connected = true;

            public void Reply(byte[] report) => Replies.Add((DateTime.UtcNow.AddMilliseconds(2), report));

            public void Leave() => Gone.Cancel();

            public override int ReadTimeout(byte[] buffer, int milliseconds)
            {
                byte[]? report = null;
                if (UsagePage == 0x01)
                {
                    Thread.Sleep(10);
                    if (!Gone.IsCancellationRequested) report = Owner.InputReport;
                }
                else if (Replies.TryTake(out var reply) || TakeReply(milliseconds, out reply))
                {
                    var wait = reply.Due - DateTime.UtcNow;
                    if (wait > TimeSpan.Zero) Thread.Sleep(wait);
                    report = reply.Report;
                }
                if (report == null) return 0;
                Array.Copy(report, buffer, Math.Min(report.Length, buffer.Length));
                return report.Length;
            }

            private bool TakeReply(int milliseconds, out (DateTime Due, byte[] Report) reply)
            {
                try
                {
                    return Replies.TryTake(out reply, milliseconds, Gone.Token);
                }
                catch (OperationCanceledException)
                {
                    reply = default;
                    Thread.Sleep(Math.Min(milliseconds, 20));
                    return false;
                }
            }

            public override void Write(byte[] data) => Owner.Receive(this, data);
        }
    }
}
