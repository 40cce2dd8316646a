/*
 * Carries motor settings as plain integer properties with no logic or range checks of its own;
 * each value stays zero until it is set.
 */
namespace SimRaceTool.SDK
{
    /// <summary>
    /// 电机参数
    /// </summary>
    public class MotorParameters
    {
        public int MaxAngle { get; set; }
        public int ForceFeedbackGain { get; set; }
        public int GameSpringGain { get; set; }
        public int GameDamperGain { get; set; }
        public int GameSineGain { get; set; }
        public int GameConstantGain { get; set; }
        public int MaxTorque { get; set; }
        public int MaxRPM { get; set; }
        public int MachineSpringGain { get; set; }
        public int MachineDamperGain { get; set; }
        public int LoadSense { get; set; }
        public int InertiaGain { get; set; }
        public int ForceFeedbackReverse { get; set; }
        public int LockForceGain { get; set; }
        public int HandFreeProtect { get; set; }
    }
}
