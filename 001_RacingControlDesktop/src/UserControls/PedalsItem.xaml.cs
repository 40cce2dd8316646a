/*
 * Lets the user shape a response curve by dragging four thumbs, each a control point, over a
 * panel. Each point is mirrored into a line segment of a stroked path and of a clip that fills the
 * area under the curve. The points are kept as fractions of the panel in the PedalsItemModel found
 * in DataContext, read on Loaded and written on each drag step or preset. The model's InputValue
 * sizes a clip rectangle as a percentage of the panel width. Command runs when a drag ends or
 * after a preset is applied.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using RacingControl.Desktop.Models;

namespace RacingControl.Desktop.UserControls
{
    public partial class PedalsItem : UserControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(PedalsItem), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(PedalsItem));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        /// <summary>
        /// The position in this array is the point index, and it matches Tag, the CurveValues entry
        /// and the segment positions used below.
        /// </summary>
        readonly Thumb[] Thumbs = new Thumb[4];

        /// <summary>
        /// These collections are taken from the element geometries in the constructor and edited in
        /// place. They stay null when the geometry is not a PathGeometry, which is why every use
        /// goes through ?[].
        /// </summary>
        private readonly PathSegmentCollection StrokeSegments;
        private readonly PathSegmentCollection FillSegments;

        /// <summary>
        /// The model's handler added on Loaded and removed on Unloaded.
        /// </summary>
        private System.ComponentModel.PropertyChangedEventHandler? InputChanged;

        public PedalsItem()
        {
            InitializeComponent();

            Thumbs[0] = VerticalThumb1;
            Thumbs[1] = VerticalThumb2;
            Thumbs[2] = VerticalThumb3;
            Thumbs[3] = VerticalThumb4;

            for (int i = 0; i < Thumbs.Length; i++)
            {
                var thumb = Thumbs[i];
                // The index stored in Tag lets the single shared DragDelta handler tell which
                // point it is moving.
                thumb.Tag = i;
                thumb.DragDelta += DragVerticalThumb;
                thumb.DragCompleted += (o, e) =>
                {
                    if (o is Thumb t)
                    {
                        // Resets the raised z-order that was set while the thumb was dragged.
                        Panel.SetZIndex(t, 0);
                    }

                    CurvePath.IsEnabled = false;
                    Command?.Execute(null);
                };
            }

            if (CurvePath.Data is PathGeometry geometry && geometry.Figures[0] is PathFigure figure)
            {
                StrokeSegments = figure.Segments;
            }

            if (CurveRect.Clip is PathGeometry clip && clip.Figures[0] is PathFigure path)
            {
                FillSegments = path.Segments;
            }

            CurveButton1.Click += (o, e) => { SetPresetCurve(0); };
            CurveButton2.Click += (o, e) => { SetPresetCurve(1); };
            CurveButton3.Click += (o, e) => { SetPresetCurve(2); };
            CurveButton4.Click += (o, e) => { SetPresetCurve(3); };

            Loaded += (o, e) =>
            {
                if (DataContext is PedalsItemModel model)
                {
                    // Added on each Loaded and removed on Unloaded, so one handler is attached
                    // while the control is loaded.
                    model.PropertyChanged += InputChanged = (o, ev) =>
                    {
                        if (ev.PropertyName == nameof(PedalsItemModel.InputValue))
                        {

                            if (CurveRectPanel.Clip is RectangleGeometry cliprect)
                            {
                                // The width tracks InputValue as a percentage, so a panel 300 wide
                                // with an InputValue of 40 gives a rectangle 120 wide.
                                cliprect.Rect = new Rect(0, 0, CurveRectPanel.ActualWidth * model.InputValue / 100, CurveRectPanel.ActualHeight);
                            }
                        }
                    };

                    for (int i = 0; i < Thumbs.Length; i++)
                    {
                        var t = Thumbs[i];

                        // CurveValues are fractions of the panel with Y measured from the bottom,
                        // e.g. (0.4, 0.6) on 200 by 200 gives left 80, bottom 120.
                        double left = model.CurveValues[i].X * CurvePanel.ActualWidth;
                        double bottom = model.CurveValues[i].Y * CurvePanel.ActualHeight;

                        var margin = t.Margin;
                        // A margin places the thumb's edge, so half the thumb's size is subtracted
                        // to center it on the point.
                        margin.Left = left - t.ActualWidth / 2;
                        margin.Bottom = bottom - t.ActualHeight / 2;
                        t.Margin = margin;

                        // Geometry Y grows downward, so the bottom distance is flipped, and a
                        // bottom of 120 on a 200-high panel gives a Y of 80.
                        Point point = new Point(left, CurvePanel.ActualHeight - bottom);

                        // Fill segments are offset by one from stroke segments, so point i uses
                        // fill segment i + 1 and stroke segment i.
                        if (FillSegments?[i + 1] is LineSegment fillSegment)
                        {
                            fillSegment.Point = point;
                        }

                        if (StrokeSegments?[i] is LineSegment strokeSegment)
                        {
                            strokeSegment.Point = point;
                        }
                    }

                    // The clip is set here as well, because the handler above fires only on later
                    // InputValue changes.
                    if (CurveRectPanel.Clip is RectangleGeometry cliprect2)
                    {
                        cliprect2.Rect = new Rect(0, 0, CurveRectPanel.ActualWidth * model.InputValue / 100, CurveRectPanel.ActualHeight);
                    }
                }
            };

            Unloaded += (o, e) =>
            {
                // Removes the delegate stored in InputChanged from whichever model DataContext
                // holds when the control unloads.
                if (DataContext is PedalsItemModel model) model.PropertyChanged -= InputChanged;
            };
        }

        public void DragVerticalThumb(object o, DragDeltaEventArgs e)
        {
            if (o is Thumb t)
            {
                if (t.Tag is int i)
                {
                    CurvePath.IsEnabled = true;
                    // Raises the moving thumb above its neighbours, because clamping lets thumbs
                    // share a position.
                    Panel.SetZIndex(t, 1);

                    double left = t.Margin.Left;
                    double bottom = t.Margin.Bottom;

                    left += e.HorizontalChange;
                    // Dragging down gives a positive VerticalChange, so the change is subtracted
                    // from the bottom margin.
                    bottom -= e.VerticalChange;

                    // Each thumb is held between its neighbours' margins, and the end thumbs
                    // between the panel edges. This keeps both X and Y in order, so the curve
                    // never turns back or falls. For example, with thumb 2 at left 50 and thumb 4
                    // at left 120, thumb 3 stays between 50 and 120.
                    double minLeft = i > 0 ? Thumbs[i - 1].Margin.Left : -t.ActualWidth / 2;
                    double maxLeft = i < Thumbs.Length - 1 ? Thumbs[i + 1].Margin.Left : CurvePanel.ActualWidth - t.ActualWidth / 2;
                    left = Math.Max(minLeft, Math.Min(maxLeft, left));

                    double minBottom = i > 0 ? Thumbs[i - 1].Margin.Bottom : -t.ActualHeight / 2;
                    double maxBottom = i < Thumbs.Length - 1 ? Thumbs[i + 1].Margin.Bottom : CurvePanel.ActualHeight - t.ActualHeight / 2;
                    bottom = Math.Max(minBottom, Math.Min(maxBottom, bottom));

                    var margin = t.Margin;
                    margin.Left = left;
                    margin.Bottom = bottom;
                    t.Margin = margin;

                    // Converts the margins back to the thumb's center in geometry coordinates, the
                    // inverse of the placement done on Loaded.
                    Point point = new Point(left + t.ActualWidth / 2, CurvePanel.ActualHeight - bottom - t.ActualHeight / 2);

                    if (FillSegments?[i + 1] is LineSegment fillSegment)
                    {
                        fillSegment.Point = point;
                    }

                    if (StrokeSegments?[i] is LineSegment strokeSegment)
                    {
                        strokeSegment.Point = point;
                    }

                    if (DataContext is PedalsItemModel model)
                    {
                        // Stores the center as fractions of the panel, with Y measured from the
                        // bottom, which is the form the Loaded handler reads.
                        model.CurveValues[i] = new Point((left + t.ActualWidth / 2) / CurvePanel.ActualWidth, (bottom + t.ActualHeight / 2) / CurvePanel.ActualHeight);
                    }
                }
            }
        }

        private void SetPresetCurve(int type)
        {
            for (int i = 0; i < Thumbs.Length; i++)
            {
                var t = Thumbs[i];

                // The points sit at fixed X values of 0.2, 0.4, 0.6 and 0.8, and type 0 or any
                // unlisted type keeps Y equal to X.
                double xr = 0.2 * (i + 1);
                double yr = xr;

                switch (type)
                {
                    case 1:
                        // This eases out, so at an X of 0.4, Y is 1 - 0.6^3 = 0.784.
                        yr = 1 - Math.Pow(1 - xr, 3);
                        break;
                    case 2:
                        // At an X of 0.4, Y is 0.16.
                        yr = Math.Pow(xr, 2);
                        break;
                    case 3:
                        // This is smoothstep, so at an X of 0.4, Y is 0.48 - 0.128 = 0.352.
                        yr = Math.Pow(xr, 2) * 3 - Math.Pow(xr, 3) * 2;
                        break;
                }

                double left = CurvePanel.ActualWidth * xr;
                double bottom = CurvePanel.ActualHeight * yr;

                var margin = t.Margin;
                margin.Left = left - t.ActualWidth / 2;
                margin.Bottom = bottom - t.ActualHeight / 2;
                t.Margin = margin;

                if (DataContext is PedalsItemModel model)
                {
                    // Stores the exact preset fractions, not values derived back from the margins.
                    model.CurveValues[i] = new Point(xr, yr);
                }

                Point point = new Point(left, CurvePanel.ActualHeight - bottom);

                if (FillSegments?[i + 1] is LineSegment fillSegment)
                {
                    fillSegment.Point = point;
                }

                if (StrokeSegments?[i] is LineSegment strokeSegment)
                {
                    strokeSegment.Point = point;
                }
            }

            // Runs once for the whole preset, after all four points have moved.
            Command?.Execute(null);
        }
    }
}
