/*
 * Looks up HID devices by vendor and product id and returns one whose usage page and usage match.
 * Each non-null device found is connected first, so its usage values can be compared.
 */
using System.Collections.Concurrent;
using System.Net.Http.Json;
using HidApiWarpper;
using SimRaceTool.SDK.Interface;
using static HidApiWarpper.HidDevice;

namespace SimRaceTool.SDK
{
    public class DeviceHelper
    {
        /// <summary>
        /// The defaults 0x01 and 0x04 select the HID Generic Desktop joystick usage. If the search
        /// finds nothing, null is returned.
        /// </summary>
        public static HidDevice? FindDevice(int vid, int pid, int usagePage = 0x01, int usage = 0x04)
        {
            HidDevice? realDevice = null;
            var devices = HidDeviceManager.GetManager().SearchDevices(vid, pid);

            if(devices.Count == 0)
            {
                return realDevice;
            }

            foreach (var device in devices)
            {
                if(device != null)
                {
                    if (!device.IsConnected)
                    {
                        device.Connect();
                    }
                    // The loop never breaks, so when several interfaces match, the last one in
                    // search order is returned.
                    if (device.Usage == usage && device.UsagePage == usagePage)
                    {
                        realDevice = device;
                    }
                }
            }

            return realDevice;
        }
    }
}
