/*
 * Backs a firmware entry with a bindable label, version text, command and command parameter, plus
 * an image that is pushed into the PlugginImage element when the control loads. Beyond copying
 * that image, the code-behind has no logic; the remaining values reach the paired markup through
 * the dependency properties.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace RacingControl.Desktop.UserControls
{
    /// <summary>
    /// Interaction logic for FirmwareVersion.xaml
    /// </summary>
    public partial class FirmwareVersion : UserControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(FirmwareVersion), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty VersionTextProperty = DependencyProperty.Register("VersionText", typeof(string), typeof(FirmwareVersion), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(FirmwareVersion));
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(FirmwareVersion));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
        public string VersionText
        {
            get => (string)GetValue(VersionTextProperty);
            set => SetValue(VersionTextProperty, value);
        }
        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }
        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        /// <summary>
        /// A plain CLR property, not a dependency property, so it cannot be a binding target and
        /// setting it raises no notification.
        /// </summary>
        public ImageSource ImageSource { get; set; }

        public FirmwareVersion()
        {
            InitializeComponent();

            Loaded += (o, e) => 
            {
                // The image is copied each time Loaded fires, so a change made after loading only
                // shows the next time the control is loaded.
                PlugginImage.Source = ImageSource;
            };
        }
    }
}
