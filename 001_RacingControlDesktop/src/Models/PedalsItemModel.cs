/*
 * Bindable state for one pedal: its curve points, a reversed flag and the current input value,
 * with changes to the two scalars raising notifications.
 */
using System.Collections.ObjectModel;
using System.Windows;
using Prism.Mvvm;

namespace RacingControl.Desktop.Models
{
    internal class PedalsItemModel : BindableBase
    {
        public ObservableCollection<Point> CurveValues { get; set; } = new ObservableCollection<Point>();

        private bool _IsReversed;

        public bool IsReversed
        {
            get { return _IsReversed; }
            set { SetProperty(ref _IsReversed, value); }
        }

        private int _InputValue;

        public int InputValue
        {
            get { return _InputValue; }
            set { SetProperty(ref _InputValue, value); }
        }

        public PedalsItemModel()
        { 
             
            // Seeds four points on the diagonal, x equal to y from 0.2 to 0.8, a straight
            // one-to-one curve; the 0 and 1 ends are not stored.
            CurveValues.Add(new Point(0.2, 0.2));
            CurveValues.Add(new Point(0.4, 0.4));
            CurveValues.Add(new Point(0.6, 0.6));
            CurveValues.Add(new Point(0.8, 0.8));
        }

    }
}
