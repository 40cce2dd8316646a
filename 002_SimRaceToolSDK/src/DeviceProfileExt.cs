/*
 * Converts motor, wheel-lighting, RPM-light and pedal-curve settings to and from 64-byte buffers.
 * Each Unpack fills the object it is given from fixed offsets starting at byte 4, and returns that
 * same object. Each Pack first copies rawData, sets byte 3 to a code for its type, then overwrites
 * only its own offsets. Bytes 0 to 2 and any unused tail therefore keep rawData's values, and they
 * stay zero when rawData is null. Multi-byte values go through BitConverter, so they follow the
 * host byte order, which is little-endian on common platforms.
 */
using SimRaceTool.SDK.Interface;
using System.Drawing;

namespace SimRaceTool.SDK
{
    internal static class DeviceProfileExt
    {
        /// <summary>
        /// The buffer needs at least 20 bytes: MaxAngle takes bytes 4 and 5, and each later setting
        /// takes one byte up to byte 19.
        /// </summary>
        internal static MotorParameters Unpack(this MotorParameters parameters,byte[] data)
        {
            parameters.MaxAngle = BitConverter.ToUInt16(data, 4);
            parameters.ForceFeedbackGain = data[6];
            parameters.GameSpringGain = data[7];
            parameters.GameDamperGain = data[8];
            parameters.GameSineGain = data[9];
            parameters.GameConstantGain = data[10];
            parameters.MaxTorque = data[11];
            parameters.MaxRPM = data[12];
            parameters.MachineSpringGain = data[13];
            parameters.MachineDamperGain = data[14];
            parameters.LoadSense = data[15];           
            parameters.InertiaGain = data[16];
            parameters.ForceFeedbackReverse = data[17];
            parameters.LockForceGain = data[18];
            parameters.HandFreeProtect = data[19];

            return parameters;
        }

        internal static byte[] Pack(this MotorParameters parameters,byte[] rawData)
        {
            var data = new byte[64];
            if(rawData != null)
            {
                Array.Copy(rawData, data, Math.Min(rawData.Length, data.Length));
            }
            data[3] = 0x09;
            // The Int16 cast keeps the low 16 bits. A MaxAngle of 900 is written as bytes 0x84,
            // 0x03 and reads back as 900 through ToUInt16, while values above 65535 lose their
            // high bits.
            BitConverter.GetBytes((Int16)parameters.MaxAngle).CopyTo(data, 4);
            // Each byte cast keeps only the low 8 bits in an unchecked context, so a gain of 300
            // is sent as 44.
            data[6] = (byte)parameters.ForceFeedbackGain;
            data[7] = (byte)parameters.GameSpringGain;
            data[8] = (byte)parameters.GameDamperGain;
            data[9] = (byte)parameters.GameSineGain;
            data[10] = (byte)parameters.GameConstantGain;
            data[11] = (byte)parameters.MaxTorque;
            data[12] = (byte)parameters.MaxRPM;
            data[13] = (byte)parameters.MachineSpringGain;
            data[14] = (byte)parameters.MachineDamperGain;
            data[15] = (byte)parameters.LoadSense;
            data[16] = (byte)parameters.InertiaGain;
            data[17] = (byte)parameters.ForceFeedbackReverse;
            data[18] = (byte)parameters.LockForceGain;
            data[19] = (byte)parameters.HandFreeProtect;

            return data;
        }


        internal static WheelLightings Unpack(this WheelLightings lightings,byte[] data) 
        {
            lightings.Type = data[4];
            lightings.Scheme = data[5];
            // PacketNum and Count are capped at 16, so at most 16 colours are read, and the last
            // one ends at byte 57.
            lightings.PacketNum = Math.Min(16, (int)data[6]);
            lightings.Count = Math.Min(16, (int)data[8]);
            lightings.Brightness = data[9];
            for (int i = 0; i < lightings.Count; i++)
            {
                byte r = data[10 + i * 3];
                byte g = data[11 + i * 3];
                byte b = data[12 + i * 3];
                // Colours are appended to the existing list rather than replacing it, so an object
                // that already holds colours ends up with both sets.
                lightings.Colors.Add(Color.FromArgb(r, g, b));
            }
            
            return lightings;
        }

       

        /// <summary>
        /// Byte 4 carries the group (1 buttons, 0 RPM) that the write method passes.
        /// </summary>
        internal static byte[] Pack(this WheelLightings lightings, byte[] rawData ,byte group)
        {
            var data = new byte[64];
            if (rawData != null)
            {
                Array.Copy(rawData, data, Math.Min(rawData.Length, data.Length));
            }

            data[3] = 0x05;
            data[4] = group;
            data[5] = (byte)lightings.Scheme;
            data[6] = (byte)lightings.PacketNum;
            data[7] = 1;
            // This count is the list's own length, with no cap at 16. With more than 18 colours,
            // the nineteenth would start at byte 64, and the loop throws IndexOutOfRangeException.
            data[8] = (byte)lightings.Colors.Count;
            data[9] = (byte)lightings.Brightness;
            for (int i = 0; i < lightings.Colors.Count; i++)
            {
                var color = lightings.Colors[i];
                data[10 + i * 3] = color.R;
                data[11 + i * 3] = color.G;
                data[12 + i * 3] = color.B;
            }
            return data;
        }


        internal static RpmSettings Unpack(this RpmSettings settings, byte[] data)
        {
            // Count comes straight from byte 5 with no cap. The loop reads byte 7 + i, so a count
            // above 57 runs past a 64-byte buffer and throws.
            settings.Count = data[5];
            // Byte 6 holds two values: bit 0 is TelemetryMode and bits 1 to 7 are Threshold. For
            // example, 0x15 gives mode 1 and threshold 10.
            settings.TelemetryMode = data[6] & 0x1;
            settings.Threshold = data[6] >> 1;
            for (int i = 0; i < settings.Count; i++)
            {               
                // Percentages are appended without clearing PercentList first.
                settings.PercentList.Add(data[7 + i]);
            }
            return settings;
        }

        internal static byte[] Pack(this RpmSettings settings, byte[] rawData)
        {
            var data = new byte[64];
            if (rawData != null)
            {
                Array.Copy(rawData, data, Math.Min(rawData.Length, data.Length));
            }

            data[3] = 0x06;
            data[5] = (byte)settings.PercentList.Count;
            // This reverses the byte-6 split in Unpack. A TelemetryMode above 1 would set
            // threshold bits, and a Threshold above 127 loses its top bit in the byte cast.
            data[6] = (byte)(settings.Threshold << 1 | settings.TelemetryMode);
            for (int i = 0; i < settings.PercentList.Count; i++)
            {                 
                data[7 + i] = (byte)settings.PercentList[i];
            }
            return data;
        }

        internal static PedalsCurve Unpack(this PedalsCurve pedals, byte[] data)
        {
            // Each curve sits in a 16-byte block, at offsets 4, 20 and 36, holding X then Y as
            // Int16 pairs, so four points fit per block. For example, brake point 2 is read from
            // bytes 28 and 30. The array lengths decide how many points are read.
            for(int i =  0; i < pedals.ThrottleCureve.Length; i++)
            {
                pedals.ThrottleCureve[i] = new System.Drawing.Point
                {
                    X = BitConverter.ToInt16(data, 4 + 4 * i),
                    Y = BitConverter.ToInt16(data, 6 + 4 * i),
                };
            }
            for (int i = 0; i < pedals.BrakeCureve.Length; i++)
            {
                pedals.BrakeCureve[i] = new System.Drawing.Point
                {
                    X = BitConverter.ToInt16(data, 20 + 4 * i),
                    Y = BitConverter.ToInt16(data, 22 + 4 * i),
                };
            }
            for (int i = 0; i < pedals.ClutchCureve.Length; i++)
            {
                pedals.ClutchCureve[i] = new System.Drawing.Point
                {
                    X = BitConverter.ToInt16(data, 36 + 4 * i),
                    Y = BitConverter.ToInt16(data, 38 + 4 * i),
                };
            }
            // Single-byte flags follow the three curve blocks, at bytes 52 to 56.
            pedals.PaddlesClutchMode = data[52];
            pedals.ClutchBitePoint = data[53];
            pedals.ThrottleReverse = data[54];
            pedals.BrakeReverse = data[55];
            pedals.ClutchReverse = data[56];

            return pedals;
        }

        internal static byte[] Pack(this PedalsCurve pedals, byte[] rawData)
        {
            var data = new byte[64];
            if (rawData != null)
            {
                Array.Copy(rawData, data, Math.Min(rawData.Length, data.Length));
            }

            data[3] = 0x04;
            for (int i = 0; i < pedals.ThrottleCureve.Length; i++)
            {
                // Each coordinate keeps only its low 16 bits. A curve array longer than four
                // points writes into the next curve's block.
                BitConverter.GetBytes((Int16)pedals.ThrottleCureve[i].X).CopyTo(data, 4 + 4 * i);
                BitConverter.GetBytes((Int16)pedals.ThrottleCureve[i].Y).CopyTo(data, 6 + 4 * i);
            }
            for (int i = 0; i < pedals.BrakeCureve.Length; i++)
            {
                BitConverter.GetBytes((Int16)pedals.BrakeCureve[i].X).CopyTo(data, 20 + 4 * i);
                BitConverter.GetBytes((Int16)pedals.BrakeCureve[i].Y).CopyTo(data, 22 + 4 * i);
            }
            for (int i = 0; i < pedals.ClutchCureve.Length; i++)
            {
                BitConverter.GetBytes((Int16)pedals.ClutchCureve[i].X).CopyTo(data, 36 + 4 * i);
                BitConverter.GetBytes((Int16)pedals.ClutchCureve[i].Y).CopyTo(data, 38 + 4 * i);
            }

            data[52] = (byte)pedals.PaddlesClutchMode;
            data[53] = (byte)pedals.ClutchBitePoint;
            data[54] = (byte)pedals.ThrottleReverse;
            data[55] = (byte)pedals.BrakeReverse;
            data[56] = (byte)pedals.ClutchReverse;

            return data;
        }
    }
}
