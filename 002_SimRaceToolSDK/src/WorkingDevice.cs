/*
 * Drives one connected HID device. SearchDevice adopts the first device that matches a filter,
 * then starts a reply reader, an input reader on a second interface and a send loop. Public calls
 * wrap each request in a command and enqueue it. The send loop writes one command at a time and
 * holds the next until the reply reader clears IsWaiting on a reply matching CurrentCommand, which
 * also runs that command's callback with the decoded reply. Profile replies are cached raw in
 * ProfileRawData, and later writes use that cache as their packing base.
 */
using HidApiWarpper;
using SimRaceTool.SDK.Commands;
using SimRaceTool.SDK.Interface;
using System.Collections.Concurrent;

namespace SimRaceTool.SDK
{
    internal class WorkingDevice
    {
        public List<DeviceFilter> Filters { get; set; } = [];

        public DeviceState DeviceState { get; set; } = new DeviceState();

        private static readonly Lazy<WorkingDevice> lazy = new(new WorkingDevice());
        public static WorkingDevice Instance { get { return lazy.Value; } }

        /// <summary>
        /// Commands wait here until SendCommand writes them; only one is in flight, tracked by
        /// CurrentCommand. Callers on any thread enqueue while the send loop dequeues.
        /// </summary>
        private readonly ConcurrentQueue<RequestCommand> Queue = new();
        private RequestCommand? CurrentCommand;

        /// <summary>
        /// Holds the last raw reply for each profile number, indexed by byte 3 of any 01 81 E0
        /// reply, whether requested or not; write methods hand their profile's slot to Pack, and a
        /// slot stays null until such a reply arrives.
        /// </summary>
        private readonly byte[][] ProfileRawData = new byte[10][];

        private WorkingDevice()
        {

        }

        /// <summary>
        /// The vendor interface used for requests and replies; ReceiveData and SendCommand stop
        /// once this no longer refers to the device they started with.
        /// </summary>
        internal HidDevice? Device { get; set; }

        /// <summary>
        /// A second interface found by the same vendor and product IDs and read only by
        /// ReceiveInput; it may be null while Device is set, and then no input is reported.
        /// </summary>
        internal HidDevice? Controller { get; set; }

        public int ReleaseNumber => Device?.ReleaseNumber ?? 0;

        public DeviceProperties? DeviceProperties { get; set; }

        public void SearchDevice()
        {
            HidDevice? device = null;
            foreach (var filter in Filters)
            {
                device = DeviceHelper.FindDevice(filter.vid, filter.pid, 0xFF00, 1);
                if (device != null) break;
            }

            // Only a change from no device to a device acts here; finding any device while one is
            // already held, even a different one, changes nothing.
            if (device != null && Device == null)
            {
                Device = device;
                Controller = DeviceHelper.FindDevice(Device.VendorId, Device.ProductId, 0x01, 0x04);

                DeviceProperties = new DeviceProperties()
                {
                    VendorId = Device.VendorId,
                    ProductId = Device.ProductId,
                    ReleaseNumber = Device.ReleaseNumber,
                };

                // Each async void loop runs until its first await and then returns, so starting
                // all three does not block this call.
                ReceiveData();
                ReceiveInput();
                SendCommand();
                // The event fires after the loops start and Device is set, so handlers can issue
                // requests at once and Enqueue accepts them.
                SimApi.DeviceConnectionChanged?.Invoke(DeviceType.WORKING, true);
            }

            if (device == null && Device != null)
            {
                // Clearing Device and Controller ends all three loops, each after its current read
                // or delay finishes, which for a read can take up to its 5000 ms timeout.
                Device = null;
                Controller = null;
                DeviceProperties = null;
                // Pending commands are dropped, and their callbacks never run.
                Queue.Clear();
                SimApi.DeviceConnectionChanged?.Invoke(DeviceType.WORKING, false);
            }
        }

        public void ReadDeviceState(Action<object>? action)
        {
            Enqueue(new ReadStateCommand()
            {
                Callback = action
            });
        }

        public void ReadMotorParameters(Action<object>? action)
        {
            // Profile 9 replies are decoded as MotorParameters, profile 4 as PedalsCurve and
            // profile 6 as RpmSettings.
            Enqueue(new ReadProfileCommand(9)
            {
                Callback = action
            });
        }

        public void ReadPedalsCurve(Action<object>? action)
        {
            Enqueue(new ReadProfileCommand(4)
            {
                Callback = action
            });
        }

        public void ReadButtonLightings(int scheme, Action<object>? action)
        {
            // Both lighting reads are profile 5 requests, so their replies are decoded the same
            // way and only the group and scheme bytes differ.
            Enqueue(new ReadLightingsCommand(1, (byte)scheme)
            {
                Callback = action
            });
        }

        public void ReadRpmLightings(Action<object>? action)
        {
            Enqueue(new ReadLightingsCommand(0)
            {
                Callback = action
            });
        }

        public void ReadRpmSettings(Action<object>? action)
        {
            Enqueue(new ReadProfileCommand(6)
            {
                Callback = action
            });
        }

        public void WriteMotorParameter(MotorParameters parameters, Action<object>? action)
        {
            Enqueue(new WriteProfileCommand(parameters.Pack(ProfileRawData[9])) { Callback = action });
        }

        public void WritePedalsCurve(PedalsCurve pedals, Action<object>? action)
        {
            Enqueue(new WriteProfileCommand(pedals.Pack(ProfileRawData[4])) { Callback = action });
        }

        public void WriteButtonLightings(WheelLightings lightings, Action<object>? action)
        {
            WriteLightings(lightings, action, 1);
        }

        public void WriteRpmLightings(WheelLightings lightings, Action<object>? action)
        {
            WriteLightings(lightings, action, 0);
        }

        private void WriteLightings(WheelLightings lightings, Action<object>? action, byte group = 0x00)
        {
            // Button and RPM lightings share cache slot 5, so each lighting write starts from
            // whichever lighting reply was cached last.
            Enqueue(new WriteProfileCommand(lightings.Pack(ProfileRawData[5], group)) { Callback = action });
        }

        public void WriteRpmSettings(RpmSettings settings, Action<object>? action)
        {
            Enqueue(new WriteProfileCommand(settings.Pack(ProfileRawData[6])) { Callback = action });
        }

        public void WriteGameData(GameData data)
        {
            Enqueue(new WriteGameDataCommand(data.Pack()));
        }

        public void EnterCenterCalibration(Action<object>? action)
        {
            WriteCalibration(0x01, action);
        }

        public void ExitCenterCalibration(Action<object>? action)
        {
            WriteCalibration(0x02, action);
        }

        public void EnterPaddlesCalibration(Action<object>? action)
        {
            WriteCalibration(0x03, action);
        }

        public void ExitPaddlesCalibration(Action<object>? action)
        {
            WriteCalibration(0x04, action);
        }

        private void WriteCalibration(byte cmd, Action<object>? action)
        {
            Enqueue(new WriteCalibrationCommand(cmd) { Callback = action });
        }

        public void EnterUpgradeMode()
        {
            // Sent as a plain RequestCommand with IsWaiting false, so no reply handler is involved
            // and the next command follows after the one-millisecond WaitTime.
            Enqueue(new RequestCommand(new byte[] { 0x01, 0xFE, 0x01 }) { IsWaiting = false });
        }

        private void Enqueue(RequestCommand command)
        {
            // With no device, the command is discarded silently and its callback never runs.
            if (Device != null)
            {
                Queue.Enqueue(command);
            }
        }

        private async void ReceiveInput()
        {
            // Each loop ends with the interface it started with, even when a new one is already
            // connected.
            var controller = Controller;
            while (controller != null && Controller == controller)
            {
                byte[] buf = await Task.Run(() =>
                {
                    byte[] b = new byte[64];
                    controller.ReadTimeout(b, 5000);
                    return b;
                });

                // A buffer whose first byte is still zero, as when nothing was written into the
                // fresh array, is ignored.
                if (buf[0] == 0x01)
                {
                    SimApi.DeviceInput?.Invoke(new InputData().Unpack(buf));
                }
            }
        }

        private async void ReceiveData()
        {
            var device = Device;
            while (device != null && Device == device)
            {
                // Each read gets a fresh array because the buffer may be kept in ProfileRawData
                // and later packed into; reusing one array would overwrite the cache.
                byte[] buf = await Task.Run(() =>
                {
                    byte[] b = new byte[64];
                    device.ReadTimeout(b, 5000);
                    return b;
                });

                // Replies are routed by bytes 1 and 2 to the current command only when its type
                // matches, along with its number for profiles and calibration; anything else is
                // dropped, apart from updating the profile cache.
                if (buf[0] == 0x01)
                {
                    switch (buf[1])
                    {
                        case 0x81:
                            {
                                switch (buf[2])
                                {
                                    case 0x02:
                                        {
                                            if (CurrentCommand is ReadStateCommand command)
                                            {
                                                // Clearing IsWaiting releases the send loop;
                                                // callbacks run on this loop's continuation, which
                                                // resumes on the synchronization context
                                                // SearchDevice was called from, if it had one.
                                                command.IsWaiting = false;
                                                DeviceState = new DeviceState().Unpack(buf);
                                                command.Callback?.Invoke(DeviceState);
                                            }
                                            break;
                                        }
                                    case 0xE0:
                                        {
                                            var num = buf[3];
                                            // The reply is cached before the match check, so
                                            // profile replies that are unsolicited or unmatched
                                            // still update the base for later writes.
                                            ProfileRawData[num] = buf;

                                            // ReadLightingsCommand is a ReadProfileCommand with
                                            // Num 5, so it is matched here too.
                                            if (CurrentCommand is ReadProfileCommand command && command.Num == num)
                                            {
                                                command.IsWaiting = false;
                                                // A matched number with no case below still releases
                                                // the send loop but calls no callback.
                                                switch (num)
                                                {
                                                    case 0x04: command.Callback?.Invoke(new PedalsCurve().Unpack(buf)); break;
                                                    case 0x05: command.Callback?.Invoke(new WheelLightings().Unpack(buf)); break;
                                                    case 0x06: command.Callback?.Invoke(new RpmSettings().Unpack(buf)); break;
                                                    case 0x09: command.Callback?.Invoke(new MotorParameters().Unpack(buf)); break;
                                                }
                                            }
                                            break;
                                        }
                                }
                                break;
                            }
                        case 0x41:
                            {
                                // No profile number is compared, so any 01 41 E0 reply completes
                                // whichever WriteProfileCommand is current.
                                if (buf[2] == 0xE0)
                                {
                                    if (CurrentCommand is WriteProfileCommand command)
                                    {
                                        command.IsWaiting = false;
                                        command.Callback?.Invoke(buf[3]);
                                    }
                                }
                                break;
                            }
                        case 0xfd:
                            {
                                if (CurrentCommand is WriteCalibrationCommand command)
                                {
                                    if (command.Cmd == buf[2])
                                    {
                                        command.IsWaiting = false;
                                        command.Callback?.Invoke(buf[3]);
                                    }
                                }
                                break;
                            }
                    }
                }
            }
        }

        private async void SendCommand()
        {
            var device = Device;
            // The loop starts from an empty queue and no current command, discarding anything left
            // over from an earlier connection.
            Queue.Clear();
            CurrentCommand = null;

            while (device != null && Device == device)
            {
                // A command stays current until a matching reply clears IsWaiting; meanwhile the
                // loop polls every millisecond and sends nothing else.
                if (CurrentCommand != null && CurrentCommand.IsWaiting)
                {
                    await Task.Delay(1);
                }
                else if (Queue.TryDequeue(out var command))
                {
                    CurrentCommand = command;
                    try
                    {
                        device.Write(command.Data);
                    }
                    // A failed write gets no reply, so the command stops waiting for one.
                    catch { command.IsWaiting = false; }
                    // WaitTime, one millisecond by default, spaces consecutive writes, even for
                    // commands that need no reply.
                    await Task.Delay(command.WaitTime);
                }
                else
                {
                    await Task.Delay(1);
                }
            }
        }
    }
}
