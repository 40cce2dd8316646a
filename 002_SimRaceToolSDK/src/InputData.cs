/*
 * Holds decoded controller input; Unpack overwrites the given object from a raw report and returns
 * that same object.
 */
using System;
using SimRaceTool.SDK;

namespace SimRaceTool.SDK
{
    /// <summary>
    /// 输入数据
    /// </summary>
    public class InputData
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Throttle { get; set; }
        public int Brake { get; set; }
        public int Clutch { get; set; }
        public int LP { get; set; }
        public int RP { get; set; }
        public int Dpad { get; set; }
        public bool[] Buttons { get; set; } = new bool[32];
    }

    internal static class InputDataExt
    {
        internal static InputData Unpack(this InputData input, byte[] data)
        {
            // Axes are signed 16-bit values from offset 1 onward in the order X, Y, Throttle, LP,
            // RP, Brake, Clutch, which differs from the property order; data needs at least 20
            // bytes.
            input.X = BitConverter.ToInt16(data, 1);
            input.Y = BitConverter.ToInt16(data, 3);
            input.Throttle = BitConverter.ToInt16(data, 5);
            input.LP = BitConverter.ToInt16(data, 7);
            input.RP = BitConverter.ToInt16(data, 9);
            input.Brake = BitConverter.ToInt16(data, 11);
            input.Clutch = BitConverter.ToInt16(data, 13);
            input.Dpad = data[15];
            for (int i = 16; i < 20; i++)
            {
                for (int j = 0; j < 8; j++)
                {
                    // Bytes 16–19 carry one bit per button, lowest bit first, so bit 2 of byte 17
                    // sets button 10; the check below skips bits beyond a shorter Buttons array.
                    var index = (i - 16) * 8 + j;
                    if (index < input.Buttons.Length)
                    {
                        input.Buttons[index] = (data[i] & (1 << j)) != 0;
                    }
                }
            }
            return input;
        }
    }
}
