/*
 * Exposes an image, a label and a version string as bindable dependency properties for the paired
 * markup; the code-behind loads that markup and otherwise only stores the values, with no change
 * callbacks or validation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RacingControl.Desktop.UserControls
{
    /// <summary>
    /// Interaction logic for FirmwareItem.xaml
    /// </summary>
    public partial class FirmwareItem : UserControl
    {
        /// <summary>
        /// None of the three registrations supplies metadata, so Source, Text and Version read as
        /// null until something sets them.
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(ImageSource), typeof(FirmwareItem));
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(FirmwareItem));
        public static readonly DependencyProperty VersionProperty = DependencyProperty.Register("Version", typeof(string), typeof(FirmwareItem));

        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
        public string Version
        {
            get => (string)GetValue(VersionProperty);
            set => SetValue(VersionProperty, value);
        }
        public FirmwareItem()
        {
            InitializeComponent();
        }
    }
}
