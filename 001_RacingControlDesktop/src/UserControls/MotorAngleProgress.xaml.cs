/*
 * Shows a signed input of about ±32767 as degrees and as a bar extending left or right from the
 * middle of a track. Changes to Value and Maximum both redraw through OnValueChanged, and Loaded
 * redraws once the track width is known.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace RacingControl.Desktop.UserControls
{
    /// <summary>
    /// Interaction logic for MotorAngleProgress.xaml
    /// </summary>
    public partial class MotorAngleProgress : UserControl
    {
        /// <summary>
        /// Gets or sets the current value displayed in the progress bar.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(int), typeof(MotorAngleProgress), new PropertyMetadata(0, (o, e) => ((MotorAngleProgress)o).OnValueChanged()));
        public int Value
        {
            get => (int)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }
        /// <summary>
        /// The default 1300 makes full scale 650°. Maximum is halved with integer division, so an
        /// odd maximum loses its half degree.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(int), typeof(MotorAngleProgress), new PropertyMetadata(1300, (o, e) => ((MotorAngleProgress)o).OnValueChanged()));
        public int Maximum
        {
            get => (int)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }
        public MotorAngleProgress()
        {
            InitializeComponent();

            Loaded += (o, e) => { OnValueChanged(); };
        }

        public void OnValueChanged()
        {
            // Keep horizontal width and progress bar to original width as much as possible
            var factor = Value / 32767.0;
            // Value -32767 gives a factor of -1 and, with the default Maximum, -650°. Value 8192
            // gives about 162.5, shown as 162°.
            var factoredVal = Maximum / 2 * factor;
            ValueText.Text = $"{(int)factoredVal}°";

            var trackWidth = TrackRect.ActualWidth - 2; // 2 for safe area
            var margin = ProgressRect.Margin;
            // Capping both margins at half the track anchors one end of the bar at the center.
            // Positive values shrink the right margin and negative ones the left, and the zero
            // floor holds values beyond ±32767 at the track edges.
            margin.Left = Math.Max(0, Math.Min(trackWidth / 2, (Value + 32767) / 65535.0 * trackWidth));
            margin.Right = Math.Max(0, Math.Min(trackWidth / 2, (32767 - Value) / 65535.0 * trackWidth));
            ProgressRect.Margin = margin;
        }
    }
}
