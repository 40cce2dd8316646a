/*
 * Holds the bindable inputs of a progress display: a caption, a suffix, a value and its minimum
 * and maximum. No code here reacts to changes, relates Value to the bounds or draws anything; the
 * markup loaded by InitializeComponent decides how the values appear.
 */
using System.Windows;
using System.Windows.Controls;

namespace RacingControl.Desktop.UserControls
{
    /// <summary>
    /// Interaction logic for HomeProgress.xaml
    /// </summary>
    public partial class HomeProgress : UserControl
    {
        /// <summary>
        /// The suffix defaults to a percent sign, and the text to an empty string.
        /// </summary>
        public static readonly DependencyProperty SuffixProperty = DependencyProperty.Register("Suffix", typeof(string), typeof(HomeProgress), new PropertyMetadata("%"));
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(HomeProgress), new PropertyMetadata(string.Empty));
        /// <summary>
        /// These integer properties have no coercion or validation callbacks, so any value set is
        /// stored as given; Value and Minimum default to 0 and Maximum to 100.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(int), typeof(HomeProgress), new PropertyMetadata(0));
        
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(int), typeof(HomeProgress), new PropertyMetadata(100));
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(int), typeof(HomeProgress), new PropertyMetadata(0));
        
        public string Suffix
        {
            get => (string)GetValue(SuffixProperty);
            set => SetValue(SuffixProperty, value);
        }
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
        public int Maximum
        {
            get => (int)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }
        public int Minimum
        {
            get => (int)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }
        public HomeProgress()
        {
            InitializeComponent();
        }
    }
}
