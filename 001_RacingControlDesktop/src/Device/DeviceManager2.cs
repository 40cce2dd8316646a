/*
 * Keeps one shared, bindable copy of the wheel base's state and settings, and moves it to and from
 * the device through SimApi. The constructor registers device filters and subscribes to connection
 * and input events. When a WORKING device connects, it reads the release number, waits, reads
 * every settings block, then starts a one-second timer that keeps polling the device state; on
 * disconnect it resets that state and stops the timer. Read methods replace a property only when
 * the callback returns an object of the expected type, and Write methods send whatever object the
 * property holds.
 */
using Prism.Mvvm;
using SimRaceTool.SDK;
using SimRaceTool.SDK.Interface;
using System.Threading.Tasks;
using System.Timers;
using Timer = System.Timers.Timer;

namespace RacingControl.Desktop.Device
{
    internal class DeviceManager2 : BindableBase
    {
        /// <summary>
        /// Lazy&lt;T&gt; in its default mode creates the single instance on first access to
        /// Instance, once even if several threads ask together, so the constructor's filter and
        /// event registration runs only once.
        /// </summary>
        public static DeviceManager2 Instance => Lazy.Value;
        private static readonly Lazy<DeviceManager2> Lazy = new Lazy<DeviceManager2>(() => new DeviceManager2());

        private bool _IsWorkingDeviceConnected;

        public bool IsWorkingDeviceConnected
        {
            get { return _IsWorkingDeviceConnected; }
            set { SetProperty(ref _IsWorkingDeviceConnected, value); }
        }

        private bool _IsUpgradeDeviceConnected;

        public bool IsUpgradeDeviceConnected
        {
            get { return _IsUpgradeDeviceConnected; }
            set { SetProperty(ref _IsUpgradeDeviceConnected, value); }
        }

        /// <summary>
        /// Starts as a default object rather than null because ReadDeviceState and
        /// ReadButtonLightings read ButtonLightScheme from it before any state has come back from
        /// the device.
        /// </summary>
        private DeviceState _DeviceState = new DeviceState();

        public DeviceState DeviceState
        {
            get { return _DeviceState; }
            set { SetProperty(ref _DeviceState, value); }
        }

        private InputData _InputData = new InputData();

        public InputData InputData
        {
            get { return _InputData; }
            set { SetProperty(ref _InputData, value); }
        }

        private MotorParameters _MotorParameters = new MotorParameters();

        public MotorParameters MotorParameters
        {
            get { return _MotorParameters; }
            set
            {
                SetProperty(ref _MotorParameters, value);

            }
        }

        private WheelLightings _ButtonLightings = new WheelLightings();

        public WheelLightings ButtonLightings
        {
            get { return _ButtonLightings; }
            set { SetProperty(ref _ButtonLightings, value); }
        }
        private WheelLightings _RpmLightings = new WheelLightings();

        public WheelLightings RpmLightings
        {
            get { return _RpmLightings; }
            set { SetProperty(ref _RpmLightings, value); }
        }
        private RpmSettings _RpmSettings = new RpmSettings();

        public RpmSettings RpmSettings
        {
            get { return _RpmSettings; }
            set { SetProperty(ref _RpmSettings, value); }
        }

        private PedalsCurve _PedalsCurve = new PedalsCurve();

        public PedalsCurve PedalsCurve
        {
            get { return _PedalsCurve; }
            set { SetProperty(ref _PedalsCurve, value); }
        }

        /// <summary>
        /// Polls the device state every 1000 ms while a WORKING device is connected; with no
        /// SynchronizingObject set, Elapsed runs on a thread-pool thread, so its property change
        /// notifications come off the UI thread.
        /// </summary>
        public readonly Timer StateTimer = new Timer(1000);

        private bool _IsDirectDriveMotor = true;

        public bool IsDirectDriveMotor
        {
            get { return _IsDirectDriveMotor; }
            set { SetProperty(ref _IsDirectDriveMotor, value); }
        }

        private int _ReleaseNumber = 0;

        public int ReleaseNumber
        {
            get { return _ReleaseNumber; }
            set { SetProperty(ref _ReleaseNumber, value); }
        }

        private DeviceManager2()
        {
            // Six vendor/product id pairs are registered, alternating three tagged WORKING and
            // three tagged UPGRADE; the connection handler below branches on that same DeviceType.
            SimApi.AddDeviceFilter(new DeviceFilter() { vid = 4607, pid = 40965 }, DeviceType.WORKING);
            SimApi.AddDeviceFilter(new DeviceFilter() { vid = 4607, pid = 40964 }, DeviceType.UPGRADE);
            SimApi.AddDeviceFilter(new DeviceFilter() { vid = 4607, pid = 40983 }, DeviceType.WORKING);
            SimApi.AddDeviceFilter(new DeviceFilter() { vid = 4607, pid = 40982 }, DeviceType.UPGRADE);
            SimApi.AddDeviceFilter(new DeviceFilter() { vid = 4607, pid = 40985 }, DeviceType.WORKING);
            SimApi.AddDeviceFilter(new DeviceFilter() { vid = 4607, pid = 40984 }, DeviceType.UPGRADE);

            // The handler is async, so it returns to its caller at the delay below, and a
            // disconnect event can run while a connect handler is still waiting.
            SimApi.DeviceConnectionChanged += async (type, connected) =>
            {

                if (type == DeviceType.WORKING)
                {
                    IsWorkingDeviceConnected = connected;
                    if (connected)
                    {

                        DeviceProperties properties = SimApi.GetDeviceProperties();
                        // Without properties the release number keeps its earlier value, which is
                        // 0 after a disconnect.
                        if (properties != null)
                        {
                            ReleaseNumber = properties.ReleaseNumber;
                        }

                        // Waits one second after connection before reading settings, unless the
                        // device has left again by then.
                        await Task.Delay(1000);
                        if (!IsWorkingDeviceConnected) return;

                        // ReadButtonLightings uses the scheme in DeviceState at call time; if the
                        // fresh state arrives later with another scheme, ReadDeviceState's
                        // callback issues a second lightings read for it.
                        ReadDeviceState();
                        ReadPedalsCurve();
                        ReadButtonLightings();
                        ReadRpmLightings();
                        ReadRpmSettings();
                        ReadMotorParameters();

                        StateTimer.Start();
                    }
                    else
                    {
                        // Only the release number and device state are reset; lightings, curves
                        // and motor settings keep their last values until the next connection
                        // reads them again.
                        ReleaseNumber = 0;
                        DeviceState = new DeviceState();
                        StateTimer.Stop();
                    }
                }

                if (type == DeviceType.UPGRADE)
                {
                    // An UPGRADE device only sets its flag; nothing is read from it here.
                    IsUpgradeDeviceConnected = connected;
                }
            };

            SimApi.DeviceInput += (o) =>
            {
                InputData = o;
            };

            StateTimer.Elapsed += (o, e) =>
            {
                ReadDeviceState();
            };
            // Enabled = true followed by Stop leaves the timer set to repeat but idle until a
            // WORKING device connects.
            StateTimer.AutoReset = true;
            StateTimer.Enabled = true;
            StateTimer.Stop();
        }

        public void SearchDevice()
        {
            SimApi.SearchDevice(DeviceType.WORKING);
            SimApi.SearchDevice(DeviceType.UPGRADE);
        }

        private void ReadDeviceState()
        {
            SimApi.ReadDeviceState((o) =>
            {
                if (o is DeviceState deviceState)
                {
                    // The scheme is compared before the assignment and the lightings read after
                    // it, since ReadButtonLightings takes its scheme from DeviceState: a change
                    // from scheme 1 to 2 sets lightingUpdated, stores the new state, then requests
                    // scheme 2.
                    bool lightingUpdated = DeviceState.ButtonLightScheme != deviceState.ButtonLightScheme;

                    DeviceState = deviceState;

                    if (lightingUpdated)
                    {
                        ReadButtonLightings();
                    }
                }
            });
        }

        public void ReadMotorParameters()
        {
            SimApi.ReadMotorParameters((o) =>
            {
                if (o is MotorParameters motorParameters)
                {
                    MotorParameters = motorParameters;
                }
            });
        }

        public void ReadButtonLightings()
        {
            // After the callback, Scheme is set to 0 on whichever object ButtonLightings then
            // holds: the new one on success, or the earlier one if the result was of another type.
            SimApi.ReadButtonLightings(DeviceState.ButtonLightScheme, (o) =>
            {
                if (o is WheelLightings buttonLightings)
                {
                    ButtonLightings = buttonLightings;
                }
                ButtonLightings.Scheme = 0;
            });
        }

        public void ReadRpmLightings()
        {
            SimApi.ReadRpmLightings((o) =>
            {
                if (o is WheelLightings rpmLightings)
                {
                    RpmLightings = rpmLightings;
                }
            });
        }

        public void ReadRpmSettings()
        {
            SimApi.ReadRpmSettings((o) =>
            {
                if (o is RpmSettings rpmSettings)
                {
                    RpmSettings = rpmSettings;
                }
            });
        }

        public void ReadPedalsCurve()
        {
            SimApi.ReadPedalsCurve((o) =>
            {
                if (o is PedalsCurve pedalsCurve)
                {
                    PedalsCurve = pedalsCurve;
                }
            });
        }

        public void WriteMotorParameters()
        {
            // Sends the object currently bound to MotorParameters, so edits made through bindings
            // reach the device only when this is called.
            SimApi.WriteMotorParameter(MotorParameters);
        }

        public void WriteButtonLightings()
        {
            SimApi.WriteButtonLightings(ButtonLightings);
        }

        public void WriteRpmLightings()
        {
            SimApi.WriteRpmLightings(RpmLightings);
        }

        public void WriteRpmSettings()
        {
            SimApi.WriteRpmSettings(RpmSettings);
        }

        public void WritePedalsCurve()
        {
            SimApi.WritePedalsCurve(PedalsCurve);
        }

        public void WriteGameData(GameData data)
        {
            SimApi.WriteGameData(data);
        }

        public void EnterCenterCalibration()
        {
            // Enter and exit are separate calls, and nothing here records whether a calibration is
            // in progress.
            SimApi.EnterCenterCalibration();
        }

        public void ExitCenterCalibration()
        {
            SimApi.ExitCenterCalibration();
        }

        public void EnterPaddlesCalibration()
        {
            SimApi.EnterPeddlesCalibration();
        }

        public void ExitPaddlesCalibration()
        {
            SimApi.ExitPeddlesCalibration();
        }


    }
}
