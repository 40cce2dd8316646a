/*
 * Exposes the SDK as static calls that forward to the WorkingDevice and UpgradeDevice singletons
 * and to DeviceUpgrader. Read and write calls only queue a request on the working device. The
 * request is dropped when no device is connected. An optional callback runs later, from the
 * device's receive loop, once a matching reply arrives. Each SearchDevice call compares what it
 * finds with what is held, so a disconnect is noticed only on a later call and is reported through
 * DeviceConnectionChanged.
 */
namespace SimRaceTool.SDK.Interface
{
    public static class SimApi
    {
        public delegate void ConnectionChangedDelegate(DeviceType type, bool connected);
        /// <summary>
        /// This is a plain static delegate field, so assigning with = replaces every earlier
        /// subscriber while += keeps them; WorkingDevice raises it with true when it adopts a
        /// device and with false when a later search finds none.
        /// </summary>
        public static ConnectionChangedDelegate? DeviceConnectionChanged;

        public delegate void DeviceInputDelegate(InputData data);
        /// <summary>
        /// Receives each report from the controller interface whose first byte is 0x01, already
        /// unpacked into InputData by the input loop that starts on connect.
        /// </summary>
        public static DeviceInputDelegate? DeviceInput;

        /// <summary>
        /// 添加设备筛选器，除默认设备外，可添加其它兼容设备
        /// </summary>
        public static void AddDeviceFilter(DeviceFilter filter, DeviceType type)
        {
            // WorkingDevice tries its filters in insertion order and takes the first one that
            // finds a device, so filters added earlier win.
            switch (type)
            {
                case DeviceType.WORKING: WorkingDevice.Instance.Filters.Add(filter); break;
                case DeviceType.UPGRADE: UpgradeDevice.Instance.Filters.Add(filter); break;
            }
        }

        public static void SearchDevice(DeviceType type)
        {
            // For WORKING, one call either adopts a newly found device or drops a vanished one;
            // repeated calls that find no change do nothing.
            switch (type)
            {
                case DeviceType.WORKING: WorkingDevice.Instance.SearchDevice(); break;
                case DeviceType.UPGRADE: UpgradeDevice.Instance.SearchDevice(); break;
            }
        }

        /// <summary>
        /// 获取连接设备的属性信息
        /// </summary>
        public static DeviceProperties? GetDeviceProperties()
        {
            // Null until a working device is adopted, and null again after it is dropped.
            return WorkingDevice.Instance.DeviceProperties;
        }

        public static void ReadDeviceState(Action<object>? action = null)
        {
            // The callback receives the new DeviceState, which also replaces
            // WorkingDevice.DeviceState.
            WorkingDevice.Instance.ReadDeviceState(action);
        }

        public static void ReadMotorParameters(Action<object>? action = null)
        {
            WorkingDevice.Instance.ReadMotorParameters(action);
        }

        public static void ReadButtonLightings(int scheme, Action<object>? action = null)
        {
            // scheme is cast to byte, so only its low eight bits reach the device, e.g. 257
            // becomes 1; the callback receives a WheelLightings unpacked from the profile 5 reply.
            WorkingDevice.Instance.ReadButtonLightings(scheme, action);
        }

        public static void ReadRpmLightings(Action<object>? action = null)
        {
            // Uses lighting group 0 with scheme 0, whereas button lightings use group 1.
            WorkingDevice.Instance.ReadRpmLightings(action);
        }

        public static void ReadRpmSettings(Action<object>? action = null)
        {
            WorkingDevice.Instance.ReadRpmSettings(action);
        }

        public static void ReadPedalsCurve(Action<object>? action = null)
        {
            WorkingDevice.Instance.ReadPedalsCurve(action);
        }

        public static void WriteMotorParameter(MotorParameters parameters, Action<object>? action = null)
        {
            // Each write packs into the last raw reply cached for the same profile, which stays
            // null until that profile has been read; the callback gets byte 3 of the
            // acknowledgement, boxed as object.
            WorkingDevice.Instance.WriteMotorParameter(parameters, action);
        }

        public static void WriteButtonLightings(WheelLightings lightings, Action<object>? action = null)
        {
            WorkingDevice.Instance.WriteButtonLightings(lightings, action);
        }

        public static void WriteRpmLightings(WheelLightings lightings, Action<object>? action = null)
        {
            WorkingDevice.Instance.WriteRpmLightings(lightings, action);
        }

        public static void WriteRpmSettings(RpmSettings settings, Action<object>? action = null)
        {
            WorkingDevice.Instance.WriteRpmSettings(settings, action);
        }

        public static void WritePedalsCurve(PedalsCurve pedals, Action<object>? action = null)
        {
            WorkingDevice.Instance.WritePedalsCurve(pedals, action);
        }

        /// <summary>
        /// 游戏遥测数据
        /// </summary>
        /// <param name="data"></param>
        public static void WriteGameData(GameData data)
        {
            // Queued without a callback and marked as not waiting, so the send loop moves on to
            // the next command after its one-millisecond pause.
            WorkingDevice.Instance.WriteGameData(data);
        }

        /// <summary>
        /// 进入方向盘中心校准模式
        /// </summary>
        public static void EnterCenterCalibration(Action<object>? action = null)
        {
            // Calibration calls send 01 FD followed by a code: 1 and 2 enter and exit center
            // calibration, 3 and 4 do the same for the paddles; the callback gets byte 3 of the
            // reply that echoes the code.
            WorkingDevice.Instance.EnterCenterCalibration(action);
        }

        /// <summary>
        /// 退出方向盘中心校准模式
        /// </summary>
        public static void ExitCenterCalibration(Action<object>? action = null)
        {
            WorkingDevice.Instance.ExitCenterCalibration(action);
        }

        /// <summary>
        /// 进入离合器最大推动距离校准模式
        /// </summary>
        public static void EnterPeddlesCalibration(Action<object>? action = null)
        {
            WorkingDevice.Instance.EnterPaddlesCalibration(action);
        }

        /// <summary>
        /// 退出离合器最大推动距离的校准模式
        /// </summary>
        public static void ExitPeddlesCalibration(Action<object>? action = null)
        {
            WorkingDevice.Instance.ExitPaddlesCalibration(action);
        }


        /// <summary>
        /// 进入升级模式，手动连接升级设备
        /// </summary>
        public static void EnterUpgradeMode()
        {
            // Only queues 01 FE 01 without waiting for a reply; connecting the upgrade-mode device
            // is left to a separate SearchDevice call with UPGRADE.
            WorkingDevice.Instance.EnterUpgradeMode();
        }

        /// <summary>
        /// 方向盘固件版本号
        /// </summary>
        public static int ReleaseNumber => WorkingDevice.Instance.ReleaseNumber;

        /// <summary>
        /// 检测电机是否有升级
        /// </summary>
        public static void CheckMotorUpdate(Action<bool> callback)
        {
            DeviceUpgrader.CheckMotorUpdate(callback);
        }

        /// <summary>
        /// 检测方向盘是否有升级
        /// </summary>
        public static void CheckWheelUpdate(Action<bool> callback)
        {
            DeviceUpgrader.CheckWheelUpdate(callback, 0);
        }

        /// <summary>
        /// 电机升级
        /// </summary>
        /// <param name="progress">升级进度</param>
        /// <param name="status">升级状态信息</param>
        public static void StartUpdateMotor(Action<double>? progress = null, Action<int>? status = null)
        {
            DeviceUpgrader.UpdateMotor(progress, status);
        }

        /// <summary>
        /// 方向盘升级
        /// </summary>
        /// <param name="progress">升级进度</param>
        /// <param name="status">升级状态信息</param>
        public static void StartUpdateWheel(Action<double>? progress = null, Action<int>? status = null)
        {
            DeviceUpgrader.UpdateWheel(progress, status);
        }

        /// <summary>
        /// 退出升级模式
        /// </summary>
        public static void ExitUpgradeMode()
        {
            // Goes to UpgradeDevice, whereas EnterUpgradeMode goes through WorkingDevice.
            UpgradeDevice.Instance.ExitUpgradeMode();
        }
    }
}
