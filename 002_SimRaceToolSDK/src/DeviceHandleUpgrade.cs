/*
 * Drives firmware updates for a HID device. UpgradeDevice is a singleton: once SearchDevice finds
 * a matching device, it runs a read loop and a write loop. The write loop sends queued
 * RequestCommands one at a time, and the read loop pairs each reply with the command in flight.
 * DeviceUpgrader downloads version files and firmware images over HTTP and turns them into queued
 * commands. Only one command is outstanding at a time, and the next goes out after a matching
 * reply or the five-second timeout clears it. A timeout drops everything still queued, so a flash
 * stops at its first failure.
 */
using HidApiWarpper;
using SimRaceTool.SDK.Commands;
using SimRaceTool.SDK.Interface;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace SimRaceTool.SDK
{
    internal class UpgradeDevice
    {
        private static readonly Lazy<UpgradeDevice> lazy = new(new UpgradeDevice());

        public static UpgradeDevice Instance => lazy.Value;

        /// <summary>
        /// The device the loops belong to, or null when none is connected; SearchDevice sets it and
        /// each loop stops once it no longer equals the device that loop started with.
        /// </summary>
        public HidDevice? Device = null;

        /// <summary>
        /// Tried in list order by SearchDevice; the first filter that finds a device wins.
        /// </summary>
        public List<DeviceFilter> Filters { get; } = [];

        /// <summary>
        /// Queue and CurrentCommand are touched by the read loop, the write loop, the timer thread
        /// and callers of Write, each under a lock on Queue.
        /// </summary>
        private readonly Queue<RequestCommand> Queue = new();
        /// <summary>
        /// The command written to the device and still waiting for its reply; while it is non-null
        /// the write loop sends nothing else.
        /// </summary>
        private RequestCommand? CurrentCommand = null;
        /// <summary>
        /// One-shot guard for CurrentCommand: started when a command is taken off the queue,
        /// stopped by a matching reply, and on expiry it fails that command.
        /// </summary>
        private readonly System.Timers.Timer TimeoutTimer;

        private UpgradeDevice()
        {
            TimeoutTimer = new(5000);
            // The queue is cleared only when a command was actually in flight, and OnError runs
            // after the lock is released with code 1.
            TimeoutTimer.Elapsed += (o, e) =>
            {
                RequestCommand? command;
                lock (Queue)
                {
                    command = CurrentCommand;
                    if (command is not null) Queue.Clear();
                    CurrentCommand = null;
                }
                command?.OnError?.Invoke(1);
            };
            TimeoutTimer.Enabled = true;
            // With AutoReset off, each Start raises Elapsed at most once, 5000 ms later, unless
            // Stop comes first; Stop leaves the timer idle until the write loop starts it.
            TimeoutTimer.AutoReset = false;
            TimeoutTimer.Stop();
        }

        /// <summary>
        /// Raises connection changes only on transitions: a newly found device starts both loops, a
        /// lost device clears Device and the queue, and if a different device is found while one is
        /// still set, nothing happens.
        /// </summary>
        public void SearchDevice()
        {
            HidDevice? device = null;

            foreach (var filter in Filters)
            {
                device = DeviceHelper.FindDevice(filter.vid, filter.pid, 0xff00, 1);
                if (device is not null) break;
            }

            if (device is not null && Device is null)
            {
                Device = device;
                // Both loops are async void and return at their first await, so SearchDevice goes
                // on at once; Write clears the queue before sending, so commands queued while no
                // device was connected are dropped here.
                Read();
                Write();
                SimApi.DeviceConnectionChanged?.Invoke(DeviceType.UPGRADE, true);
            }

            if (device is null && Device is not null)
            {
                Device = null;
                // Pending commands are discarded without any callback; CurrentCommand is left as
                // is, so a running timer still reports it through OnError.
                lock (Queue) Queue.Clear();
                SimApi.DeviceConnectionChanged?.Invoke(DeviceType.UPGRADE, false);
            }
        }

        public void ExitUpgradeMode()
        {
            // Queues the same three-byte command DeviceUpgrader builds from Chip.MCU.GetFinishCmd;
            // it waits behind anything already queued.
            Write(new RequestCommand([0x01, 0x83, 0x00]));
        }

        private async  void Read()
        {
            // The loop belongs to the device it started with, so it ends when that device leaves
            // even if another one has come in the meantime.
            var device = Device;
            while (device is not null && Device == device)
            {
                // The blocking read runs on the thread pool; the loop checks Device again after
                // each read returns.
                var resp = await Task.Run(() =>
                {
                    byte[] resp = new byte[63];
                    device.ReadTimeout(resp, 5000);
                    return resp;
                });
                RequestCommand? command = null;
                lock (Queue)
                {
                    // Only a reply whose first byte is 0x01 completes the outstanding command; any
                    // other report, or a reply while nothing is in flight, is ignored.
                    if (resp[0] == 0x01 && CurrentCommand is not null)
                    {
                        command = CurrentCommand;
                        CurrentCommand = null;
                        TimeoutTimer.Stop();
                    }
                }
                // The callback gets the reply's second byte and runs on the read loop outside the
                // lock; commands without a Callback, such as the erase commands, are just cleared.
                command?.Callback?.Invoke(resp[1]);
            }
        }

        private async void Write()
        {
            var device = Device;
            // Starts from an empty queue so leftovers from an earlier connection are never sent to
            // this device.
            lock (Queue)
            {
                Queue.Clear();
                CurrentCommand = null;
            }
            while (device is not null && Device == device)
            {
                RequestCommand? command = null;
                lock (Queue)
                {
                    if (CurrentCommand is null && Queue.Count > 0)
                    {
                        // Taking the command and starting the timer under the same lock means the
                        // read loop or the timer always sees a consistent CurrentCommand.
                        command = CurrentCommand = Queue.Dequeue();
                        // Started before the write, so a reply that comes at once stops it.
                        TimeoutTimer.Start();
                    }
                }
                if (command is not null)
                {
                    // A failed write is swallowed, so the command stays current and is failed by
                    // the timer after 5000 ms.
                    try { device.Write(command.Data); } catch { }
                    // The pause after each write comes on top of waiting for the reply; an erase
                    // with WaitTime 5000 holds the next command back for at least five seconds.
                    await Task.Delay(command.WaitTime);
                }
                else
                {
                    // Idle polling interval while nothing is queued or a reply is still pending.
                    await Task.Delay(1);
                }
            }
        }

        /// <summary>
        /// Only enqueues; the write loop sends it when it reaches the front and nothing is in
        /// flight.
        /// </summary>
        public void Write(RequestCommand command)
        {
            lock (Queue) Queue.Enqueue(command);
        }
    }

    /// <summary>
    /// Checks firmware versions online and flashes the wireless, MCU and wheel images through the
    /// UpgradeDevice queue.
    /// </summary>
    internal static class DeviceUpgrader
    {
        /// <summary>
        /// WIRELESS comes before MCU in both update arrays, which fixes the order versions are
        /// checked and images are flashed.
        /// </summary>
        private enum Chip { MCU, WIRELESS, WHEEL }

        /// <summary>
        /// One shared client for every check and download, routed through FirmwareServerHandler.
        /// </summary>
        private static readonly HttpClient HttpClient = new(new FirmwareServerHandler());

        /// <summary>
        /// When SIMRACETOOL_FIRMWARE_SERVER is set (e.g. http://127.0.0.1:8765/), requests go to
        /// its scheme, host and port with the same path; unset, the URLs stand as written.
        /// </summary>
        private class FirmwareServerHandler() : DelegatingHandler(new HttpClientHandler())
        {
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                var server = Environment.GetEnvironmentVariable("SIMRACETOOL_FIRMWARE_SERVER");
                if (!string.IsNullOrEmpty(server) && request.RequestUri is not null)
                {
                    // Because PathAndQuery begins with a slash, any path in the variable is
                    // replaced rather than prefixed; a value that is not an absolute URI throws
                    // here and reaches the callers' catch blocks as a failed request.
                    request.RequestUri = new Uri(new Uri(server), request.RequestUri.PathAndQuery);
                }
                return base.SendAsync(request, cancellationToken);
            }
        }

        internal static void CheckMotorUpdate(Action<bool> callback)
        {
            _ = Task.Run(async () =>
            {
                // chips and vers are parallel arrays: vers[i] is the installed version compared
                // with the server version for chips[i].
                Chip[] chips = [Chip.WIRELESS, Chip.MCU];
                var wirelessFwVersion = WorkingDevice.Instance.ReleaseNumber;
                // The release number's upper byte becomes the major part and its low byte the
                // minor part: 0x0203 (515) gives 515 >> 8 = 2 and (byte)515 = 3, so version 2.3.
                var wirelessVersion = new Version(wirelessFwVersion >> 8, (byte)wirelessFwVersion);
                var appVersion = WorkingDevice.Instance.DeviceState.AppVersion!;
                Version[] vers = [wirelessVersion, appVersion];
                int index = 0;
                int retryCount = 0;
                // Reports true as soon as any chip has a newer version, and false once both chips
                // were compared and none is newer, or after four failed attempts at one chip.
                while(index < chips.Length)
                {
                    try
                    {
                        string url = chips[index].GetVersionUrl();
                        using var resp = await HttpClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
                        resp.EnsureSuccessStatusCode();
                        // The response body is parsed as version text; text that does not parse
                        // throws and counts as a failed attempt.
                        var now = new Version(await resp.Content.ReadAsStringAsync());
                        // Version compares component by component, so a server version of 1.10 is
                        // newer than an installed 1.9.
                        if (now > vers[index])
                        {
                            callback(true);
                            break;
                        }
                        else index++;
                        // Resetting after a successful comparison gives each chip its own four
                        // attempts; retries follow at once, without delay.
                        retryCount = 0;
                    }
                    catch (Exception)
                    {
                        if (retryCount < 3) retryCount++;
                        else
                        {
                            callback(false);
                            break;
                        }
                    }
                }
                // Reached after the loop ends; on either break index is still below chips.Length,
                // so callback runs exactly once on every path.
                if (index == chips.Length) callback(false);
            });
        }

        /// <summary>
        /// Each failure, including reading WheelVersion, starts a fresh task with the count raised
        /// by one; starting from 0 this makes four attempts (0, 1, 2, 3) before reporting false.
        /// </summary>
        internal static void CheckWheelUpdate(Action<bool> callback, int retryCount = 0)
        {
            _ = Task.Run(async () =>
            {
                try
                {
                    var cur = WorkingDevice.Instance.DeviceState.WheelVersion!;
                    using var resp = await HttpClient.GetAsync(Chip.WHEEL.GetVersionUrl(), HttpCompletionOption.ResponseHeadersRead);
                    resp.EnsureSuccessStatusCode();
                    var now = new Version(await resp.Content.ReadAsStringAsync());
                    callback(now > cur);

                }
                catch (Exception)
                {
                    if (retryCount < 3) CheckWheelUpdate(callback, ++retryCount);
                    else callback(false);
                }
            });
        }

        /// <summary>
        /// Downloads every image before queueing anything, so a failed download sends nothing to
        /// the device; once queued, the whole flash is in UpgradeDevice's queue and this task ends
        /// long before the device finishes.
        /// </summary>
        internal static void UpdateMotor(Action<double>? progress = null, Action<int>? status = null)
        {
            _ = Task.Run(async () =>
            {
                Chip[] chips = [Chip.WIRELESS, Chip.MCU];
                byte[][] results = new byte[chips.Length][];
                int pkgCount = 0;
                const int pkgLen = 56;
                try
                {
                    for (int i = 0; i < chips.Length; i++)
                    {
                        Chip chip = chips[i];
                        using var resp = await HttpClient.GetAsync(chip.GetUrl(), HttpCompletionOption.ResponseHeadersRead);
                        resp.EnsureSuccessStatusCode();
                        // Packages per image are the length rounded up to whole 56-byte packages:
                        // a 130-byte image gives 130 / 56 = 2, remainder 18, so 3 packages;
                        // pkgCount sums both images.
                        var len = resp.Content.Headers.ContentLength / pkgLen;
                        if ((resp.Content.Headers.ContentLength % pkgLen) > 0) len += 1;
                        if (len.HasValue) pkgCount += (int)len.Value;
                        using var responseBody = await resp.Content.ReadAsStreamAsync();
                        var stream = new MemoryStream();
                        var buffer = new byte[8192];
                        int bytesRead;
                        while ((bytesRead = await responseBody.ReadAsync(buffer)) > 0)
                        {
                            await stream.WriteAsync(buffer.AsMemory(0, bytesRead));
                        }
                        results[i] = stream.ToArray();
                    }
                    int progressIndex = 0;
                    for (int m = 0; m < chips.Length; m++)
                    {
                        Chip chip = chips[m];
                        // Each image is preceded by its chip's erase command, which has no
                        // Callback and holds the write loop for its 5000 ms WaitTime.
                        UpgradeDevice.Instance.Write(new RequestCommand([0x01, chip.GetEraseCmd(), 0x00])
                        {
                            WaitTime = 5000,
                            OnError = _ => status?.Invoke(2)
                        });
                        var data = results[m];
                        int seq = 0;
                        for (int i = 0; i < data.Length; i += pkgLen)
                        {
                            // A package is 63 bytes: byte 0 is 0x01, byte 1 the chip's write
                            // command, byte 2 the payload length, bytes 3–4 the sequence number,
                            // bytes 5–60 the payload and bytes 61–62 zero; the 130-byte image
                            // above yields sequences 0, 1 and 2, the last with 18 data bytes.
                            byte[] pkg = new byte[63];
                            pkg[0] = 0x01;
                            pkg[1] = chip.GetWriteCmd();
                            pkg[2] = pkgLen;
                            // The sequence number is written in the machine's byte order and
                            // restarts at 0 for each chip, because seq is declared inside the chip
                            // loop.
                            BitConverter.GetBytes((short)seq).CopyTo(pkg, 3);
                            // Filling with 0xff first pads a short final chunk, and byte 2 still
                            // says 56 for that package.
                            Array.Fill<byte>(pkg, 0xff, 5, pkgLen);
                            Array.Copy(data, i, pkg, 5, Math.Min(data.Length - i, pkgLen));
                            UpgradeDevice.Instance.Write(new RequestCommand(pkg)
                            {
                                Callback = _ =>
                                {
                                    // progressIndex is shared by both chips and counts
                                    // acknowledged packages on the read loop, so progress rises to
                                    // 100 across the whole update: with 3 packages in total it
                                    // reports about 33.3, 66.7 and 100.
                                    progressIndex++;
                                    progress?.Invoke(progressIndex * 100.0 / pkgCount);
                                },
                                OnError = _ => status?.Invoke(2)
                            });
                            seq++;
                        }
                    }
                    // One MCU finish command ends the motor update after both images, and only its
                    // reply reports status 0.
                    UpgradeDevice.Instance.Write(new RequestCommand([0x01, Chip.MCU.GetFinishCmd(), 0x00])
                    {
                        Callback = _ => status?.Invoke(0),
                        OnError = _ => status?.Invoke(2)
                    });
                }
                catch (Exception)
                {
                    // Status 1 means the download or the queueing failed; a device error or
                    // timeout reports status 2 through OnError.
                    status?.Invoke(1);
                }
            });
        }

        /// <summary>
        /// Same package format and flow as UpdateMotor for the single wheel image, followed by the
        /// wheel's finish command and then the MCU finish command; status 0 comes only from the MCU
        /// finish reply.
        /// </summary>
        internal static void UpdateWheel(Action<double>? progress = null, Action<int>? status = null)
        {
            _ = Task.Run(async () =>
            {
                int pkgCount = 0;
                const int pkgLen = 56;
                try
                {
                    using var resp = await HttpClient.GetAsync(Chip.WHEEL.GetUrl(), HttpCompletionOption.ResponseHeadersRead);
                    resp.EnsureSuccessStatusCode();
                    var len = resp.Content.Headers.ContentLength / pkgLen;
                    if ((resp.Content.Headers.ContentLength % pkgLen) > 0) len += 1;
                    if (len.HasValue) pkgCount += (int)len.Value;
                    using var responseBody = await resp.Content.ReadAsStreamAsync();
                    var stream = new MemoryStream();
                    var buffer = new byte[8192];
                    int bytesRead;
                    while ((bytesRead = await responseBody.ReadAsync(buffer)) > 0)
                    {
                        await stream.WriteAsync(buffer.AsMemory(0, bytesRead));
                    }
                    var data = stream.ToArray();
                    UpgradeDevice.Instance.Write(new RequestCommand([0x01, Chip.WHEEL.GetEraseCmd(), 0x00])
                    {
                        WaitTime = 5000,
                        OnError = _ => status?.Invoke(2)
                    });
                    int progressIndex = 0;
                    int seq = 0;
                    for (int i = 0; i < data.Length; i += pkgLen)
                    {
                        byte[] pkg = new byte[63];
                        pkg[0] = 0x01;
                        pkg[1] = Chip.WHEEL.GetWriteCmd();
                        pkg[2] = pkgLen;
                        BitConverter.GetBytes((short)seq).CopyTo(pkg, 3);
                        Array.Fill<byte>(pkg, 0xff, 5, pkgLen);
                        Array.Copy(data, i, pkg, 5, Math.Min(data.Length - i, pkgLen));
                        UpgradeDevice.Instance.Write(new RequestCommand(pkg) 
                        { 
                            Callback = _ =>
                            {
                                progressIndex++;
                                progress?.Invoke(progressIndex * 100.0 / pkgCount);
                            },
                            OnError = _ => status?.Invoke(2)
                        });
                        seq++;
                    }
                    UpgradeDevice.Instance.Write(new RequestCommand([0x01, Chip.WHEEL.GetFinishCmd(), 0x00])
                    {
                        OnError = _ => status?.Invoke(2)
                    });
                    UpgradeDevice.Instance.Write(new RequestCommand([0x01, Chip.MCU.GetFinishCmd(), 0x00])
                    {
                        Callback = _ => status?.Invoke(0),
                        OnError = _ => status?.Invoke(2)
                    });
                }
                catch (Exception)
                {
                    status?.Invoke(1);
                }
            });
        }

        /// <summary>
        /// Takes vendor and product IDs from WorkingDevice first, then from UpgradeDevice. Each MCU
        /// case accepts two adjacent product IDs. A combination not listed falls through to
        /// NotImplementedException, which the update methods catch and report as a failure.
        /// WIRELESS always returns a URL, and WHEEL is chosen by the wheel's own product ID.
        /// </summary>
        private static string GetUrl(this Chip chip)
        {
            var vid = WorkingDevice.Instance.Device?.VendorId ?? UpgradeDevice.Instance.Device?.VendorId;
            var pid = WorkingDevice.Instance.Device?.ProductId ?? UpgradeDevice.Instance.Device?.ProductId;
            switch (chip)
            {
                case Chip.MCU:
                    if(vid is not null)
                    {
                        switch (vid)
                        {
                            case 14054:
                                if (pid is not null)
                                {
                                    switch (pid)
                                    {
                                        case 16386 or 16387:
                                            return "https://firmware.example/update/SimRaceTool/VD10_455_APP.bin";
                                        case 16396 or 16397:
                                            return "https://firmware.example/update/SimRaceTool/VD4_455_APP.bin";
                                        case 16398 or 16399:
                                            return "https://firmware.example/update/SimRaceTool/VD6_455_APP.bin";
                                    }
                                }
                                break;
                            case 4607:
                                if(pid is not null)
                                {
                                    switch(pid)
                                    {
                                        case 40960 or 40961: return "https://firmware.example/update/SimRaceTool/vd_455_fw.bin";
                                        case 40962 or 40963: return "https://firmware.example/update/SimRaceTool/DP1X_2NM_455_APP.bin";
                                        case 40964 or 40965: return "https://firmware.example/update/SimRaceTool/DM1T_4NM_455_APP.bin";
                                        case 40966 or 40967: return "https://firmware.example/update/SimRaceTool/DM1X_4NM_455_APP.bin";
                                        case 40968 or 40969: return "https://firmware.example/update/SimRaceTool/DM1X_6NM_455_APP.bin";
                                        case 40970 or 40971: return "https://firmware.example/update/SimRaceTool/DM1X_8NM_455_APP.bin";
                                        case 40972 or 40973: return "https://firmware.example/update/SimRaceTool/DM1X_10NM_455_APP.bin";
                                        case 40974 or 40975: return "https://firmware.example/update/SimRaceTool/DM1X_15NM_455_APP.bin";
                                        case 40976 or 40977: return "https://firmware.example/update/SimRaceTool/DDW_NITRO_455_APP.bin";
                                        case 40980 or 40981: return "https://firmware.example/update/SimRaceTool/DDW_PRS_455_APP.bin";
                                        case 40982 or 40983: return "https://firmware.example/update/SimRaceTool/DM1T_10NM_455_APP.bin";
                                        case 40984 or 40985: return "https://firmware.example/update/SimRaceTool/DM1T_15NM_455_APP.bin";
                                    }
                                }
                                break;
                        }
                    }
                    break;
                case Chip.WIRELESS:
                    if (vid is not null && vid == 4607 && pid is not null)
                    {
                        switch (pid)
                        {
                            case >= 40964 and <= 40965 or >= 40982 and <= 40985:
                                return "https://firmware.example/update/SimRaceTool/DM1T_582_APP.bin";
                            default:
                                return "https://firmware.example/update/SimRaceTool/VD_582_APP.bin";
                        }
                    }
                    return "https://firmware.example/update/SimRaceTool/VD_582_APP.bin";
                case Chip.WHEEL:
                    switch (WorkingDevice.Instance.DeviceState.WheelProductId)
                    {
                        case 40961: return "https://firmware.example/update/SimRaceTool/W_CS_R2_APP.bin";
                        case 40963: return "https://firmware.example/update/SimRaceTool/W_DS_R2_APP.bin";
                        case 40965: return "https://firmware.example/update/SimRaceTool/W_AS_APP.bin";
                        case 41219: return "https://firmware.example/update/SimRaceTool/W000A_APP.bin";
                        case 41221: return "https://firmware.example/update/SimRaceTool/W000T_APP.bin";
                    }
                    break;
            }
            throw new NotImplementedException();
        }

        /// <summary>
        /// Uses the same keys as GetUrl, so a device listed in one switch must be added to the
        /// other as well, or only its version check or only its download would work.
        /// </summary>
        private static string GetVersionUrl(this Chip chip)
        {
            var vid = WorkingDevice.Instance.Device?.VendorId ?? UpgradeDevice.Instance.Device?.VendorId;
            var pid = WorkingDevice.Instance.Device?.ProductId ?? UpgradeDevice.Instance.Device?.ProductId;
            switch (chip)
            {
                case Chip.MCU:
                    if (vid is not null)
                    {
                        switch (vid)
                        {
                            case 14054:
                                if (pid is not null)
                                {
                                    switch (pid)
                                    {
                                        case 16386 or 16387:
                                            return "https://firmware.example/update/SimRaceTool/VD10_455_VER.bin";
                                        case 16396 or 16397:
                                            return "https://firmware.example/update/SimRaceTool/VD4_455_VER.bin";
                                        case 16398 or 16399:
                                            return "https://firmware.example/update/SimRaceTool/VD6_455_VER.bin";
                                    }
                                }
                                break;
                            case 4607:
                                if (pid is not null)
                                {
                                    switch (pid)
                                    {
                                        case 40960 or 40961: return "https://firmware.example/update/SimRaceTool/vd_455_ver.bin";
                                        case 40962 or 40963: return "https://firmware.example/update/SimRaceTool/DP1X_2NM_455_VER.bin";
                                        case 40964 or 40965: return "https://firmware.example/update/SimRaceTool/DM1T_4NM_455_VER.bin";
                                        case 40966 or 40967: return "https://firmware.example/update/SimRaceTool/DM1X_4NM_455_VER.bin";
                                        case 40968 or 40969: return "https://firmware.example/update/SimRaceTool/DM1X_6NM_455_VER.bin";
                                        case 40970 or 40971: return "https://firmware.example/update/SimRaceTool/DM1X_8NM_455_VER.bin";
                                        case 40972 or 40973: return "https://firmware.example/update/SimRaceTool/DM1X_10NM_455_VER.bin";
                                        case 40974 or 40975: return "https://firmware.example/update/SimRaceTool/DM1X_15NM_455_VER.bin";
                                        case 40976 or 40977: return "https://firmware.example/update/SimRaceTool/DDW_NITRO_455_VER.bin";
                                        case 40980 or 40981: return "https://firmware.example/update/SimRaceTool/DDW_PRS_455_VER.bin";
                                        case 40982 or 40983: return "https://firmware.example/update/SimRaceTool/DM1T_10NM_455_VER.bin";
                                        case 40984 or 40985: return "https://firmware.example/update/SimRaceTool/DM1T_15NM_455_VER.bin";
                                    }
                                }
                                break;
                        }
                    }
                    break;
                case Chip.WIRELESS:
                    if (vid is not null && vid == 4607 && pid is not null)
                    {
                        switch (pid)
                        {
                            case >= 40964 and <= 40965 or >= 40982 and <= 40985:
                                return "https://firmware.example/update/SimRaceTool/DM1T_582_VER.bin";
                            default:
                                return "https://firmware.example/update/SimRaceTool/VD_582_VER.bin";
                        }
                    }
                    return "https://firmware.example/update/SimRaceTool/VD_582_VER.bin";
                case Chip.WHEEL:
                    switch (WorkingDevice.Instance.DeviceState.WheelProductId)
                    {
                        case 40961: return "https://firmware.example/update/SimRaceTool/W_CS_R2_VER.bin";
                        case 40963: return "https://firmware.example/update/SimRaceTool/W_DS_R2_VER.bin";
                        case 40965: return "https://firmware.example/update/SimRaceTool/W_AS_VER.bin";
                        case 41219: return "https://firmware.example/update/SimRaceTool/W000A_VER.bin";
                        case 41221: return "https://firmware.example/update/SimRaceTool/W000T_VER.bin";
                    }
                    break;
            }
            throw new NotImplementedException();
        }

        /// <summary>
        /// Each chip has its own erase, write and finish bytes, and every command sent by this
        /// class carries one of them in byte 1; the throwing arm is reachable only through a cast
        /// to an undefined Chip value.
        /// </summary>
        private static byte GetEraseCmd(this Chip chip)
        {
            return chip switch
            {
                Chip.MCU => 0x81,
                Chip.WIRELESS => 0xc1,
                Chip.WHEEL => 0xa1,
                _ => throw new NotImplementedException()
            };
        }

        private static byte GetWriteCmd(this Chip chip)
        {
            return chip switch
            {
                Chip.MCU => 0x80,
                Chip.WIRELESS => 0xc0,
                Chip.WHEEL => 0xa0,
                _ => throw new NotImplementedException()
            };
        }

        private static byte GetFinishCmd(this Chip chip)
        {
            return chip switch
            {
                Chip.MCU => 0x83,
                Chip.WIRELESS => 0xc3,
                Chip.WHEEL => 0xa3,
                _ => throw new NotImplementedException()
            };
        }
    }
}
