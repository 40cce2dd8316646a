/*
 * Offers one command that writes the device manager's current motor parameters to the device.
 */
using RacingControl.Desktop.Device;
using System.Windows.Input;

namespace RacingControl.Desktop.ViewModels;

internal class MotorForceViewModel
{
    public ICommand? WriteCommand { get; set; }

    public MotorForceViewModel()
    {
        WriteCommand = new DelegateCommand(() =>
        {
            DeviceManager2.Instance.WriteMotorParameters();
        });
    }
}
