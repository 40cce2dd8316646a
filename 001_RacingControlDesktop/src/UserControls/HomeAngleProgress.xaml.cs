/*
 * Shows a signed input of about ±32767 as a degree reading and as a bar growing from the middle of
 * a track. Value and Maximum redraw through change callbacks, and Loaded redraws once the track
 * width is measured. Maximum also rewrites the end labels.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace RacingControl.Desktop.UserControls
{
    /// <summary>
    /// Interaction logic for HomeAngleProgress.xaml
    /// </summary>
    public partial class HomeAngleProgress : UserControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(int), typeof(HomeAngleProgress), new PropertyMetadata(0, (o, e)=> ((HomeAngleProgress)o).OnValueChanged()));
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(int), typeof(HomeAngleProgress), new PropertyMetadata(90, (o, e) => ((HomeAngleProgress)o).OnMaximumChanged()));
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

        public HomeAngleProgress()
        {
            InitializeComponent();

            Loaded += (o, e) => { OnValueChanged(); };
        }

        public void OnMaximumChanged()
        {
            // Integer division: the default 90 gives labels of -45° and 45°.
            var maximum = Maximum / 2;
            LeftText.Text = $"-{maximum}°";
            RightText.Text = $"{maximum}°";
            OnValueChanged();
        }
        public void OnValueChanged()
        {
            // Keep horizontal width and progress bar to original width as much as possible
            var factor = Value / 32767.0;
            // Value 16384 with the default Maximum gives 45 × 0.50002 ≈ 22.5, which is shown
            // truncated as 22°.
            var factoredVal = Maximum / 2 * factor;
            ValueText.Text = $"{(int)factoredVal}°";

            var trackWidth = TrackRect.ActualWidth - 2; // 2 for safe area
            var margin = ProgressRect.Margin;
            // Each margin is capped at half the track, so the bar starts at the center. With a
            // 200-wide track and Value 16384, Left = min(100, 150) = 100 and Right = 50, so the
            // bar runs from the center to 150. Negative values mirror this to the left.
            margin.Left = Math.Max(0, Math.Min(trackWidth / 2, (Value + 32767) / 65535.0 * trackWidth));
            margin.Right = Math.Max(0, Math.Min(trackWidth / 2, (32767 - Value) / 65535.0 * trackWidth));
            ProgressRect.Margin = margin;
        }
    }
}
