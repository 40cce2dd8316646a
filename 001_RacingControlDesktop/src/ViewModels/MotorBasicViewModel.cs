/*
 * Exposes a command that asks the device manager to write its current motor parameters to the
 * device.
 */
using RacingControl.Desktop.Device;
using System.Windows.Input;

namespace RacingControl.Desktop.ViewModels;

internal class MotorBasicViewModel : BindableBase
{
    public ICommand? CalibrateCommand { get; set; }

    public ICommand? WriteCommand { get; set; }

    public MotorBasicViewModel()
    {
        WriteCommand = new DelegateCommand(() =>
        {
            DeviceManager2.Instance.WriteMotorParameters();
        });
    }
}
