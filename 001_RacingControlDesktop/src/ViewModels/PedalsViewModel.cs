/*
 * Keeps the clutch, brake and throttle item models in step with the device manager's PedalsCurve.
 * Update copies the reverse flags and curve points into the models as 0–1 fractions. The write
 * command copies them back as 0–65535 integers and asks the device to store them. Each InputData
 * change refreshes every model's live InputValue, and a PedalsCurve change re-runs Update.
 */
using RacingControl.Desktop.Device;
using RacingControl.Desktop.Models;
using SimRaceTool.SDK;
using SimRaceTool.SDK.Interface;
using System.Windows.Input;

namespace RacingControl.Desktop.ViewModels;

internal class PedalsViewModel
{
    public ICommand? WriteCommand { get; set; }
    /// <summary>
    /// Read through to the device manager on every access, so a replaced curve object is picked up.
    /// </summary>
    public PedalsCurve PedalsCurve => DeviceManager2.Instance.PedalsCurve;
    public InputData InputData => DeviceManager2.Instance.InputData;
    public PedalsItemModel ClutchModel { get; set; } = new();
    public PedalsItemModel BrakeModel { get; set; } = new();
    public PedalsItemModel ThrottleModel { get; set; } = new();

    public PedalsViewModel()
    {
        WriteCommand = new DelegateCommand(() =>
        {
            // 写入踏板反转
            PedalsCurve.ClutchReverse = ClutchModel.IsReversed ? 1 : 0;
            PedalsCurve.BrakeReverse = BrakeModel.IsReversed ? 1 : 0;
            PedalsCurve.ThrottleReverse = ThrottleModel.IsReversed ? 1 : 0;
            // 写入踏板曲线
            for (var i = 0; i < ClutchModel.CurveValues.Count; i++)
            {
                var x = (int)(ClutchModel.CurveValues[i].X * 65535);
                var y = (int)(ClutchModel.CurveValues[i].Y * 65535);
                PedalsCurve.ClutchCureve[i] = new(x, y);
            }
            for (var i = 0; i < BrakeModel.CurveValues.Count; i++)
            {
                var x = (int)(BrakeModel.CurveValues[i].X * 65535);
                var y = (int)(BrakeModel.CurveValues[i].Y * 65535);
                PedalsCurve.BrakeCureve[i] = new(x, y);
            }
            for (var i = 0; i < ThrottleModel.CurveValues.Count; i++)
            {
                var x = (int)(ThrottleModel.CurveValues[i].X * 65535);
                var y = (int)(ThrottleModel.CurveValues[i].Y * 65535);
                PedalsCurve.ThrottleCureve[i] = new(x, y);
            }
            DeviceManager2.Instance.WritePedalsCurve();
        });
        // Subscribed on the singleton, so this handler stays attached for the life of the device
        // manager.
        DeviceManager2.Instance.PropertyChanged += (o, e) =>
        {
            if (e.PropertyName == "InputData")
            {
                // Truncated percentage of the 16-bit axis, for the live marker on each pedal.
                ClutchModel.InputValue = (int)((InputData.Clutch & 0xFFFF) * 100 / (float)0xFFFF);
                BrakeModel.InputValue = (int)((InputData.Brake & 0xFFFF) * 100 / (float)0xFFFF);
                ThrottleModel.InputValue = (int)((InputData.Throttle & 0xFFFF) * 100 / (float)0xFFFF);
            }

            if (e.PropertyName == "PedalsCurve")
                Update();
        };
        // Fills the models from the current curve before any change notification arrives.
        Update();
    }

    private void Update()
    {
        ClutchModel.IsReversed = PedalsCurve.ClutchReverse == 1;
        BrakeModel.IsReversed = PedalsCurve.BrakeReverse == 1;
        ThrottleModel.IsReversed = PedalsCurve.ThrottleReverse == 1;
        for (var i = 0; i < ClutchModel.CurveValues.Count; i++)
        {
            var point = PedalsCurve.ClutchCureve[i];
            // Inverse of the write scaling: 16383 becomes about 0.24999. The value comes back
            // slightly below what was written, because of truncation.
            var x = (point.X & 0xFFFF) / (double)0xFFFF;
            var y = (point.Y & 0xFFFF) / (double)0xFFFF;
            ClutchModel.CurveValues[i] = new(x, y);
        }
        for (var i = 0; i < BrakeModel.CurveValues.Count; i++)
        {
            var point = PedalsCurve.BrakeCureve[i];
            var x = (point.X & 0xFFFF) / (double)0xFFFF;
            var y = (point.Y & 0xFFFF) / (double)0xFFFF;
            BrakeModel.CurveValues[i] = new(x, y);
        }
        for (var i = 0; i < ThrottleModel.CurveValues.Count; i++)
        {
            var point = PedalsCurve.ThrottleCureve[i];
            var x = (point.X & 0xFFFF) / (double)0xFFFF;
            var y = (point.Y & 0xFFFF) / (double)0xFFFF;
            ThrottleModel.CurveValues[i] = new(x, y);
        }
    }
}
