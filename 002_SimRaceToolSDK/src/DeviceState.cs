/*
 * Holds a status snapshot for pedals, shift, handbrake, wheel and console: a connected flag,
 * product id and Version for each, plus temperature, light counts and a button-light scheme. All
 * values are plain settable properties, filled by the Unpack extension that reads the status
 * buffer.
 */
namespace SimRaceTool.SDK
{
    public class DeviceState
    {
        public bool IsPedalsConnected { get; set; }
        public bool IsWheelConnected { get; set; }
        public bool IsShiftConnected { get; set; }

        public bool IsConsoleConnected { get; set; }

        public bool IsHandbrakeConnected { get; set; }
        public int RpmLightCount { get; set; }

        public int ButtonLightCount { get; set; }       

        public int ButtonLightScheme { get; set; }
        public int Temperature { get; set; }

        public int PedalsProductId { get; set; }
        public int ShiftProductId { get; set; }

        public int WheelProductId { get; set; }
        public int HandbrakeProductId { get; set; }
        public int ConsoleProductId { get; set; }


        /// <summary>
        /// Each Version starts as 0.0 rather than null, so reading one before any Unpack gives 0.0.
        /// </summary>
        public Version AppVersion { get; set; } = new Version();
        public Version PedalsVersion { get; set; } = new Version();
        public Version ShiftVersion { get; set; } = new Version();
        public Version HandbrakeVersion { get; set; } = new Version();
        public Version WheelVersion { get; set; } = new Version();
        public Version ConsoleVersion { get; set; } = new Version();


    }
}
