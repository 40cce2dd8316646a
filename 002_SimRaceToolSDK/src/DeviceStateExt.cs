/*
 * Fills a DeviceState from a status buffer of at least 38 bytes and returns the same instance it
 * modified.
 */
using SimRaceTool.SDK.Interface;
using System;

namespace SimRaceTool.SDK
{
    internal static class DeviceStateExt
    {
        internal static DeviceState Unpack(this  DeviceState state,byte[] data)
        {
            // Pedals, shift, handbrake and console count as connected only when their byte equals
            // exactly 1, while the wheel counts for any nonzero value.
            state.IsPedalsConnected = data[5] == 1;
            state.IsShiftConnected = data[11] == 1;
            state.IsHandbrakeConnected = data[17] == 1;
            state.IsConsoleConnected = data[27] == 1;
            state.IsWheelConnected = data[22] > 0;

            // The major number comes from the higher offset: bytes 3 = 2 and 4 = 1 give version
            // 1.2.
            state.AppVersion = new Version(data[4], data[3]);
            state.PedalsVersion = new Version(data[10], data[9]);
            state.ShiftVersion = new Version(data[16], data[15]);
            state.HandbrakeVersion = new Version(data[21], data[20]);
            state.WheelVersion = new Version(data[26], data[25]);
            state.ConsoleVersion = new Version(data[31], data[30]);

            // Each product id is a 16-bit value lying between a device's connected byte and its
            // version pair, read in host byte order.
            state.PedalsProductId = BitConverter.ToUInt16(data,7);
            state.ShiftProductId = BitConverter.ToUInt16(data, 13);         
            state.HandbrakeProductId = BitConverter.ToUInt16(data, 18);
            state.WheelProductId = BitConverter.ToUInt16(data, 23);
            state.ConsoleProductId = BitConverter.ToUInt16(data, 28);

            state.Temperature = data[32];
            state.RpmLightCount = data[35];
            state.ButtonLightCount = data[36];
            state.ButtonLightScheme = data[37];
 
            return state;

        }
    
    }
}
