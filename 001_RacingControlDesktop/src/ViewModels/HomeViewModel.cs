/*
 * Turns the raw pedal and paddle axes from the device manager's InputData into 0–100 percentages
 * whenever InputData changes. It then announces all six properties.
 */
using RacingControl.Desktop.Device;
using SimRaceTool.SDK;

namespace RacingControl.Desktop.ViewModels;

internal class HomeViewModel : BindableBase
{
    /// <summary>
    /// These setters raise nothing, so the UI updates only through the explicit
    /// RaisePropertyChanged calls below.
    /// </summary>
    public int LP { get; set; }
    public int RP { get; set; }
    public int Handbrake { get; set; }
    public int Throttle { get; set; }
    public int Brake { get; set; }
    public int Clutch { get; set; }

    public HomeViewModel()
    {
        DeviceManager2.Instance.PropertyChanged += (o, e) =>
        {
            if (e.PropertyName == "InputData")
            {
                var input = DeviceManager2.Instance.InputData;
                // The low 16 bits are scaled to a percentage. Example: 0x8000 gives 50.0008, which
                // becomes 50. LP and RP are rounded, while the other axes are truncated. Handbrake
                // is read from the Y axis.
                LP = (int)Math.Round((input.LP & 0xFFFF) * 100 / (float)0xFFFF);
                RP = (int)Math.Round((input.RP & 0xFFFF) * 100 / (float)0xFFFF);
                Handbrake = (int)((input.Y & 0xFFFF) * 100 / (float)0xFFFF);
                Throttle = (int)((input.Throttle & 0xFFFF) * 100 / (float)0xFFFF);
                Brake = (int)((input.Brake & 0xFFFF) * 100 / (float)0xFFFF);
                Clutch = (int)((input.Clutch & 0xFFFF) * 100 / (float)0xFFFF);
                RaisePropertyChanged("LP");
                RaisePropertyChanged("RP");
                RaisePropertyChanged("Throttle");
                RaisePropertyChanged("Brake");
                RaisePropertyChanged("Clutch");
                RaisePropertyChanged("Handbrake");
            }
        };
    }
}
