/*
 * Lets the user pick an HSV color: dragging around an outer ring sets the hue from the pointer's
 * angle, and dragging inside an inner rectangle sets saturation across it and value down it. Each
 * drag step writes a new HSVColor to Color. The change callback on Color copies it into H, S and V
 * and redraws both thumbs. When the button is released after a drag, Command runs once with a null
 * parameter.
 */
using RacingControl.Desktop.Models;
using RacingControl.Desktop.Utils;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace RacingControl.Desktop.UserControls
{
    /// <summary>
    /// Interaction logic for ColorRing.xaml
    /// </summary>
    public partial class ColorRing : UserControl
    {
        /// <summary>
        /// Changes to Color, whether from a binding or from a drag, redraw the instance through
        /// OnColorChanged.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(HSVColor), typeof(ColorRing), new PropertyMetadata(null, changed));
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(ColorRing));
        public HSVColor Color
        {
            get => (HSVColor)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }
        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        private static void changed(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var view = (ColorRing)o;
            view.OnColorChanged();
        }

        /// <summary>
        /// Working copy of the color; these defaults are drawn while Color is null.
        /// </summary>
        private double H = 0;
        private double S = 1;
        private double V = 1;

        public ColorRing()
        {
            InitializeComponent();

            // Thumb placement needs ActualWidth and ActualHeight, which are zero before layout, so
            // the control is redrawn once it has loaded.
            Loaded += (o, e) => { OnColorChanged(); };

            OutsideRing.MouseLeftButtonDown += (o, e) => 
            {
                // Capture keeps MouseMove arriving when the pointer leaves the ring, and tells the
                // handlers which target owns the drag.
                Mouse.Capture(OutsideRing);
                MoveOutsideThumb(e);
            };

            OutsideRing.MouseMove += (o, e) => 
            {
                if (Mouse.LeftButton == MouseButtonState.Pressed && Mouse.Captured == OutsideRing)
                    MoveOutsideThumb(e);
            };

            InsideRect.MouseLeftButtonDown += (o, e) =>
            {
                Mouse.Capture(InsideRect);
                MoveInsideThumb(e);
            };

            InsideRect.MouseMove += (o, e) =>
            {
                if (Mouse.LeftButton == MouseButtonState.Pressed && Mouse.Captured == InsideRect)
                    MoveInsideThumb(e);
            };

            this.MouseUp += (o, e) =>
            {
                // Only a release that ends a captured drag runs the command; a release with
                // nothing captured does nothing.
                if (Mouse.Captured != null)
                {
                    Command?.Execute(null);
                    Mouse.Capture(null);
                }
            };
        }

        public void OnColorChanged()
        {
            if (Color != null)
            {
                (H, S, V) = Color.Get();
            }

            UpdateOutside();
            UpdateInside();
        }
        #region Select outside color
        private void MoveOutsideThumb(MouseEventArgs e)
        {
            var position = e.GetPosition(this);
            double cx = ActualWidth / 2;
            double cy = ActualHeight / 2;
            double dx = position.X - cx;
            double dy = position.Y - cy;
            // Screen Y grows downward, so after adding 90 the top is 0 and hue grows clockwise:
            // right is 90, below is 180 and left is 270. Up and to the left gives -45, which the
            // +360 modulo turns into 315.
            double angle = Math.Atan2(dy, dx) * 180 / Math.PI;
            angle += 90;
            H = (angle + 360) % 360;
            Color = new HSVColor(H, S, V);
        }
        private void UpdateOutside()
        {
            double cx = ActualWidth / 2;
            double cy = ActualHeight / 2;
            // The thumb rides a circle 12 units inside the nearer edge, and H - 90 reverses the
            // turn made in MoveOutsideThumb.
            double r = Math.Min(cx, cy) - 12;
            double angle = (H - 90) * Math.PI / 180;
            Point pos = new Point(cx + r * Math.Cos(angle), cy + r * Math.Sin(angle));
            var margin = OutsideThumb.Margin;
            margin.Left = pos.X - OutsideThumb.ActualWidth / 2;
            margin.Top = pos.Y - OutsideThumb.ActualHeight / 2;
            OutsideThumb.Margin = margin;
        }
        #endregion
        #region Select inside color

        private void MoveInsideThumb(MouseEventArgs e)
        {
            var position = e.GetPosition(InsideRect);
            double x = position.X / InsideRect.ActualWidth;
            double y = position.Y / InsideRect.ActualHeight;

            // Clamping keeps the color in range while dragging outside the rectangle. In a 100 by
            // 100 rectangle, a pointer at (50, 25) gives S = 0.5 and V = 0.75, because the top
            // edge is full value.
            x = Math.Min(1, Math.Max(0, x));
            y = Math.Min(1, Math.Max(0, y));
            S = x;
            V = 1 - y;
            Color = new HSVColor(H, S, V);
        }

        private void UpdateInside()
        {
            // The rectangle shows the pure hue, while the thumb shows the exact picked color. The
            // thumb is placed from the rectangle's origin, translated into this control's
            // coordinates.
            InsideRect.Fill = new SolidColorBrush(ColorUtils.HSVToRGB(H, 1, 1));
            InsideThumb.Background = new SolidColorBrush(ColorUtils.HSVToRGB(H, S, V));
            var pos = InsideRect.TranslatePoint(new Point(0, 0), this);

            var margin = InsideThumb.Margin;
            margin.Left = pos.X + InsideRect.ActualWidth * S - InsideThumb.ActualWidth / 2;
            margin.Top = pos.Y + InsideRect.ActualHeight * (1 - V) - InsideThumb.ActualHeight / 2;
            InsideThumb.Margin = margin;
        }
        #endregion
    }
}
