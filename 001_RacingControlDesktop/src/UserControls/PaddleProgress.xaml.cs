/*
 * Holds a Text label and an integer Value as dependency properties and adds no behaviour beyond
 * loading its component.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace RacingControl.Desktop.UserControls
{
    public partial class PaddleProgress : UserControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(PaddleProgress), new PropertyMetadata(string.Empty));

        /// <summary>
        /// This uses plain PropertyMetadata, so a binding on Value is one-way by default, unlike
        /// the two-way Value of the slider controls.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(int), typeof(PaddleProgress), new PropertyMetadata(0));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public int Value
        {
            get => (int)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public PaddleProgress()
        {
            InitializeComponent();
        }
    }
}
