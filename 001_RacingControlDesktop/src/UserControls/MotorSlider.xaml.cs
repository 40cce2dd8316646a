/*
 * Exposes an integer Value, range bounds, several label strings and a Command as dependency
 * properties, with Value binding two-way by default. When the control loads, it fills any empty
 * left, right or center label from Minimum and Maximum. When a drag ends, it runs Command with no
 * parameter. The control keeps no other state of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace RacingControl.Desktop.UserControls
{

    public partial class MotorSlider : UserControl
    {
        public static readonly DependencyProperty SuffixProperty = DependencyProperty.Register(nameof(Suffix), typeof(string), typeof(MotorSlider), new PropertyMetadata("%"));
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(MotorSlider), new PropertyMetadata(string.Empty));
        /// <summary>
        /// Because this is registered with BindsTwoWayByDefault, a plain binding on Value writes
        /// changes back to its source without setting Mode to TwoWay.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(int), typeof(MotorSlider), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        /// <summary>
        /// Minimum and Maximum default to a range of 0 to 100, and the Loaded handler also uses
        /// them to build the default labels.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(nameof(Maximum), typeof(int), typeof(MotorSlider), new PropertyMetadata(100));
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(nameof(Minimum), typeof(int), typeof(MotorSlider), new PropertyMetadata(0));
        public static readonly DependencyProperty LeftTextProperty = DependencyProperty.Register(nameof(LeftText), typeof(string), typeof(MotorSlider), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty RightTextProperty = DependencyProperty.Register(nameof(RightText), typeof(string), typeof(MotorSlider), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty CenterTextProperty = DependencyProperty.Register(nameof(CenterText), typeof(string), typeof(MotorSlider), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty TipTextProperty = DependencyProperty.Register(nameof(TipText), typeof(string), typeof(MotorSlider), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(MotorSlider));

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

        public string LeftText
        {
            get => (string)GetValue(LeftTextProperty);
            set => SetValue(LeftTextProperty, value);
        }

        public string RightText
        {
            get => (string)GetValue(RightTextProperty);
            set => SetValue(RightTextProperty, value);
        }

        public string CenterText
        {
            get => (string)GetValue(CenterTextProperty);
            set => SetValue(CenterTextProperty, value);
        }

        public string TipText
        {
            get => (string)GetValue(TipTextProperty);
            set => SetValue(TipTextProperty, value);
        }
        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public MotorSlider()
        {
            InitializeComponent();

            // This runs on every Loaded, but it sets a label only while that label is null or
            // empty. A label set once, by a caller or by an earlier load, is therefore kept even
            // if Minimum or Maximum changes later.
            Loaded += (o, e) =>
            {
                if (string.IsNullOrEmpty(LeftText))
                {
                    LeftText = Minimum.ToString();
                }

                if (string.IsNullOrEmpty(RightText))
                {
                    RightText = Maximum.ToString();
                }

                if (string.IsNullOrEmpty(CenterText))
                {
                    // This is an integer midpoint, so a Minimum of 0 and a Maximum of 255 give
                    // "127", and an odd sum is truncated toward zero.
                    CenterText = $"{(Maximum + Minimum) / 2}";
                }
            };
        }

        /// <summary>
        /// Command runs once when the drag ends, not on each move, and gets null as its parameter,
        /// so no value reaches it through the parameter.
        /// </summary>
        void DragCompleted(object sender, DragCompletedEventArgs e)
        {
            Command?.Execute(null);
        }
    }
}
