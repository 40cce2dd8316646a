/*
 * Shows a slider at one tenth of the integer Value, so a Value of 90 puts the thumb at 9. A change
 * to Value from code or a binding moves the slider through OnValueChanged. Ending a drag writes
 * the slider back into Value, which runs OnValueChanged again, and then runs Command.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace RacingControl.Desktop.UserControls
{

    public partial class MotorAngleSlider : UserControl
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(MotorAngleSlider));

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(int), typeof(MotorAngleSlider), new FrameworkPropertyMetadata(90, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (o, e) =>
        {
            (o as MotorAngleSlider).OnValueChanged();
        }));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(nameof(Maximum), typeof(int), typeof(MotorAngleSlider), new PropertyMetadata(260));

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public int Value
        {
            get => (int)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public int Maximum
        {
            get => (int)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        public MotorAngleSlider()
        {
            InitializeComponent();
        }

        public void OnValueChanged()
        {
            // Integer division drops the last digit, so a Value of 95 puts the slider at 9.
            CoreSlider.Value = Value / 10;
        }

        void DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // Scaling then truncating turns a slider at 12.37 into 123. The change callback then
            // moves the slider to 12.
            Value = (int)(CoreSlider.Value * 10);
            Command?.Execute(null);
        }
    }
}
