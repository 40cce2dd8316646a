/*
 * Backs the settings page: language choice, device connection flags, firmware versions and the
 * firmware update flow. It listens to DeviceManager2.Instance change notifications and turns them
 * into its own notifications and update checks. Updating takes two steps. First, UpdateMotor or
 * UpdateWheel records a target in UpdateTarget and asks a running device to enter upgrade mode.
 * Then, when the device reports as an upgrade device, the handler starts the transfer for that
 * target, and the SDK callbacks report progress and a result code that clears the target.
 */
using Prism.Mvvm;
using RacingControl.Desktop.Device;
using RacingControl.Desktop.Properties;
using SimRaceTool.SDK.Interface;
using System;
using System.Windows;

namespace RacingControl.Desktop.ViewModels
{
    class SettingsViewModel : BindableBase
    {
        public int LanguageIndex
        {
            get => _LanguageIndex;
            // The callback runs only when the index changes. Index 0 maps to zh-TW, 1 to zh-CN,
            // and any other value to en-US. The choice is saved to settings before the resource
            // culture switches.
            set => SetProperty(ref _LanguageIndex, value, () =>
            {
                var culture = "en-US";
                switch (value)
                {
                    case 0:
                        culture = "zh-TW";
                        break;
                    case 1:
                        culture = "zh-CN";
                        break;
                }
                Properties.Settings.Default.Language = culture;
                Properties.Settings.Default.Save();
                Properties.ResourcesManager.Instance.ChangeCulture(culture);
            });
        }

        public bool IsDebug
        {
            get => false;
        }

        public DeviceManager2 DeviceManager
        {
            get => DeviceManager2.Instance;
        }


        public bool IsMotorConnected => 
                DeviceManager.IsWorkingDeviceConnected ||
                DeviceManager.IsUpgradeDeviceConnected;


        public bool IsWheelConnected
        {
            get
            {
                // While in upgrade mode for a wheel update, the wheel counts as connected even
                // when DeviceState says it is not.
                if (DeviceManager.IsUpgradeDeviceConnected && UpdateTarget == 2)
                    return true;

                if (DeviceManager.DeviceState.IsWheelConnected)
                    return true;

                return false;
            }
        }


        public string MotorVersion
        {
            get
            {
                // The bits above the low byte give the major number, and the low byte gives the
                // minor: 0x0105 (261) shows as V1.05.
                int releaseNumber = DeviceManager.ReleaseNumber;
                int major = releaseNumber >> 8;
                byte minor = (byte)releaseNumber;

                return $"V{major}.{minor:D2}";
            }
        }

        public string WheelVersion
        {
            // Minor is zero-padded to two digits, so version 2.3 shows as V2.03. Before any device
            // state arrives, the empty Version shows as V0.00.
            get => $"V{WheelCurrentVersion.Major}.{WheelCurrentVersion.Minor:D2}";
        }


        public bool IsMotorUpgradable
        {
            get => _IsMotorUpgradable;
            set => SetProperty(ref _IsMotorUpgradable, value);
        }

        public bool IsWheelUpgradable
        {
            get => _IsWheelUpgradable;
            set => SetProperty(ref _IsWheelUpgradable, value);
        }

        public bool IsFirmwareUpgrading
        {
            get => _IsFirmwareUpgrading;
            set => SetProperty(ref _IsFirmwareUpgrading, value);
        }


        public double FirmwareUpgradeProgress
        {
            get => _FirmwareUpgradeProgress;
            set => SetProperty(ref _FirmwareUpgradeProgress, value);
        }


        public int FirmwareUpgradeResult
        {
            get => _FirmwareUpgradeResult;
            set => SetProperty(ref _FirmwareUpgradeResult, value);
        }


        public string[] Languages { get; } =
        [
            "繁体中文",
            "简体中文",
            "English",
        ];

        public Version AppCurrentVersion { get; } = new(System.Reflection.Assembly.GetExecutingAssembly()?.GetName()?.Version?.ToString() ?? "0.0.0.0");


        private Version MotorCurrentVersion = new();

        private Version WheelCurrentVersion = new();


        private int _LanguageIndex;
        /// <summary>
        /// 0 means no pending update, 1 the motor and 2 the wheel. It is set before upgrade mode is
        /// requested so that the reconnect handler knows which transfer to start.
        /// </summary>
        private int UpdateTarget;
        private bool _IsMotorUpgradable;
        private bool _IsWheelUpgradable;
        private bool _IsFirmwareUpgrading;
        private double _FirmwareUpgradeProgress;
        /// <summary>
        /// -1 is the value held before any result arrives, and it is restored at the start of each
        /// update.
        /// </summary>
        private int _FirmwareUpgradeResult = -1;


        public SettingsViewModel()
        {
            DeviceManager.PropertyChanged += (o, e) =>
            {
                // Any change of the working-device flag clears both upgradable flags until a later
                // version change runs a new check.
                if (e.PropertyName == nameof(DeviceManager.IsWorkingDeviceConnected))
                {
                    IsMotorUpgradable = false;
                    IsWheelUpgradable = false;

                    RaisePropertyChanged(nameof(IsMotorConnected));
                    RaisePropertyChanged(nameof(IsWheelConnected));
                }

                if (e.PropertyName == nameof(DeviceManager.ReleaseNumber))
                {
                    RaisePropertyChanged(nameof(MotorVersion));
                }

                if (e.PropertyName == nameof(DeviceManager.DeviceState))
                {
                    var appVersion = DeviceManager.DeviceState.AppVersion;
                    // Update checks run only when the reported version differs from the cached
                    // one, not on every DeviceState notification.
                    if (appVersion != MotorCurrentVersion)
                    {
                        MotorCurrentVersion = appVersion;

                        CheckMotorUpdate();
                    }

                    var wheelVersion = DeviceManager.DeviceState.WheelVersion;
                    if (wheelVersion != WheelCurrentVersion)
                    {
                        WheelCurrentVersion = wheelVersion;

                        RaisePropertyChanged(nameof(WheelVersion));

                        CheckWheelUpdate();
                    }

                    RaisePropertyChanged(nameof(IsWheelConnected));
                }

                if (e.PropertyName == nameof(DeviceManager.IsUpgradeDeviceConnected))
                {
                    // In upgrade mode both upgrades are offered without running an update check.
                    IsMotorUpgradable = true;
                    IsWheelUpgradable = true;

                    RaisePropertyChanged(nameof(IsMotorConnected));
                    RaisePropertyChanged(nameof(IsWheelConnected));

                    // This is the second step of UpdateMotor or UpdateWheel. Once the device
                    // reconnects as an upgrade device, the recorded target decides which transfer
                    // starts, and target 0 starts nothing.
                    if (DeviceManager2.Instance.IsUpgradeDeviceConnected)
                    {
                        switch (UpdateTarget)
                        {
                            case 1:
                                IsFirmwareUpgrading = true;
                                SimApi.StartUpdateMotor(FirmwareUpdateProgress, FirmwareUpdateStatus);
                                break;

                            case 2:
                                IsFirmwareUpgrading = true;
                                SimApi.StartUpdateWheel(FirmwareUpdateProgress, UpdateWheelStatus);
                                break;
                        }
                    }
                    else
                    {
                        // 升级状态下，设备意外断开（或者升级完成）
                        if (IsFirmwareUpgrading)
                        {
                            // Passing result 3 through FirmwareUpdateStatus clears the upgrading
                            // flag and the target.
                            FirmwareUpdateStatus(3);
                        }
                    }
                }
            };


            // Runs after the handler is attached. It writes the backing field directly, so loading
            // neither saves settings nor switches the culture.
            LoadSettings();
        }


        private void LoadSettings()
        {
            // A stored language that matches no case leaves the index at 0.
            switch (Settings.Default.Language)
            {
                case "zh-TW":
                    _LanguageIndex = 0;
                    break;

                case "zh-CN":
                    _LanguageIndex = 1;
                    break;

                case "en-US":
                    _LanguageIndex = 2;
                    break;
            }
        }

        private void CheckMotorUpdate()
        {
            SimApi.CheckMotorUpdate(b =>
            {
                IsMotorUpgradable = b;
            });
        }

        private void CheckWheelUpdate()
        {
            SimApi.CheckWheelUpdate(b =>
            {
                IsWheelUpgradable = b;
            });
        }

        public void UpdateMotor()
        {
            FirmwareUpgradeResult = -1;

            // If both flags are set, upgrade mode is requested and the transfer also starts at
            // once. If neither is set, only the result is reset.
            if (DeviceManager.IsWorkingDeviceConnected)
            {
                UpdateTarget = 1;

                SimApi.EnterUpgradeMode();
            }

            if (DeviceManager.IsUpgradeDeviceConnected)
            {
                UpdateTarget = 1;

                IsFirmwareUpgrading = true;

                SimApi.StartUpdateMotor(FirmwareUpdateProgress, FirmwareUpdateStatus);
            }
        }

        public void UpdateWheel()
        {
            FirmwareUpgradeResult = -1;

            if (DeviceManager.IsWorkingDeviceConnected)
            {
                UpdateTarget = 2;

                SimApi.EnterUpgradeMode();
            }

            if (DeviceManager.IsUpgradeDeviceConnected)
            {
                UpdateTarget = 2;

                IsFirmwareUpgrading = true;

                SimApi.StartUpdateWheel(FirmwareUpdateProgress, UpdateWheelStatus);
            }
        }

        /// <summary>
        /// Stores the progress value as given, on whatever thread the SDK calls from.
        /// </summary>
        private void FirmwareUpdateProgress(double p)
        {
            FirmwareUpgradeProgress = p;
        }

        /// <summary>
        /// Dispatcher.Invoke applies the end state on the UI thread and blocks the caller until it
        /// has run.
        /// </summary>
        private void FirmwareUpdateStatus(int result)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                IsFirmwareUpgrading = false;

                UpdateTarget = 0;

                FirmwareUpgradeResult = result;
            });
        }

        private void UpdateWheelStatus(int result)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                IsFirmwareUpgrading = false;

                UpdateTarget = 0;

                FirmwareUpgradeResult = result;

                // Only the wheel path leaves upgrade mode itself, and only on result 2.
                if (result == 2)
                {
                    SimApi.ExitUpgradeMode();
                }
            });
        }

    }
}
