namespace SimRaceTool.SDK.Interface
{
    /// <summary>
    /// Picks which device singleton a call goes to.
    /// </summary>
    public enum DeviceType
    {
        /// <summary>
        /// 工作模式设备
        /// </summary>
        WORKING,

        /// <summary>
        /// 升级模式设备
        /// </summary>
        UPGRADE,
    }
}
