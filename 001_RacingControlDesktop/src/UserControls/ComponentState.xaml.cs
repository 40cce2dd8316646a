/*
 * Hosts a single Text dependency property, defaulting to an empty string, for bindings in the
 * paired markup; the code-behind only loads that markup and holds no other state or behavior.
 */
using System.Windows;
using System.Windows.Controls;

namespace RacingControl.Desktop.UserControls
{
    /// <summary>
    /// Interaction logic for ComponentState.xaml
    /// </summary>
    public partial class ComponentState : UserControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(ComponentState), new PropertyMetadata(string.Empty));
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
        public ComponentState()
        {
            InitializeComponent();
        }
    }
}
