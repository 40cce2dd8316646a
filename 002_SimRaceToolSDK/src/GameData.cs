/*
 * Holds one snapshot of game telemetry, which Pack writes into a 64-byte report.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SimRaceTool.SDK
{
    /// <summary>
    /// 游戏遥测数据
    /// </summary>
    public class GameData
    {
        public short MaxRPM { get; set; }
        public short EngineRPM { get; set; }
        public short Speed { get; set; }
        public byte Gear { get; set; }
        public byte Position { get; set; }
        public byte Lap { get; set; }
        public int LapTime { get; set; }
        public int LastTime { get; set; }
        public int BestTime { get; set; }
    }

    internal static class GameDataExt
    {
        internal static byte[] Pack(this GameData game)
        {
            // Shorts go to offsets 3, 5 and 7, the three byte fields to 9–11, and the int times to
            // 16, 20 and 24, all in the machine's byte order; bytes 0–2, 12–15 and 28–63 are left
            // zero.
            byte[]raw = new byte[64];
            BitConverter.GetBytes(game.MaxRPM).CopyTo(raw, 3);
            BitConverter.GetBytes(game.EngineRPM).CopyTo(raw, 5);
            BitConverter.GetBytes(game.Speed).CopyTo(raw, 7);
            raw[9] = game.Gear;
            raw[10] = game.Position;
            raw[11] = game.Lap;
            BitConverter.GetBytes(game.LapTime).CopyTo(raw, 16);
            BitConverter.GetBytes(game.LastTime).CopyTo(raw, 20);
            BitConverter.GetBytes(game.BestTime).CopyTo(raw, 24);
            return raw;
        }
    }
}
