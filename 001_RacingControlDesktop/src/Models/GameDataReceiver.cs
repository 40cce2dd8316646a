/*
 * Base for telemetry receivers: subclasses fill the one Data object in Start and raise
 * DataReceived, and stop on Stop.
 */
using SimRaceTool.SDK;

namespace RacingControl.Desktop.Models
{
    internal abstract class GameDataReceiver
    {
        public Action<GameData> DataReceived;
        public abstract void Start();
        public abstract void Stop();

        protected readonly GameData Data = new GameData();
        protected bool running;
    }
}
