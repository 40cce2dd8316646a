/*
 * Two layout panels that line children up along one axis chosen by Orientation. SpacingPanel
 * stacks only visible children with a fixed Spacing gap, while SpreadPanel places every child with
 * equal gaps so the first starts at the panel's edge and the last ends at the far edge. Both
 * measure each child against the panel's whole available size, sum the desired sizes along the
 * axis and take the largest across it. During arrange, each child keeps its desired length along
 * the axis and is stretched to the panel's full size across it. SpacingPanel recounts its visible
 * children in both layout passes and shares that count through a field.
 */
using System.Windows;
using System.Windows.Controls;

namespace RacingControl.Desktop.UserControls
{
    class SpacingPanel : Panel
    {
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation",
                typeof(Orientation),
                typeof(SpacingPanel),
                new PropertyMetadata(Orientation.Horizontal));
        public Orientation Orientation
        {
            get => (Orientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        /// <summary>
        /// Gap between neighbouring visible children. AffectsMeasure makes a change rerun measure,
        /// and arrange follows.
        /// </summary>
        public static readonly DependencyProperty SpacingProperty =
            DependencyProperty.Register("Spacing",
                typeof(double),
                typeof(SpacingPanel),
                new FrameworkPropertyMetadata(
                    0.0,
                    FrameworkPropertyMetadataOptions.AffectsMeasure));
        public double Spacing
        {
            get => (double)GetValue(SpacingProperty);
            set => SetValue(SpacingProperty, value);
        }

        /// <summary>
        /// Set at the start of both MeasureOverride and ArrangeOverride; the measure helpers read
        /// it to count gaps, so it must be set before they run.
        /// </summary>
        private int VisibleCount = 0;

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Counted again here because visibility may have changed since measure; with no
            // visible child nothing is arranged and the panel keeps the final size.
            VisibleCount = (from UIElement x in InternalChildren where x.IsVisible select x).Count();
            if (VisibleCount == 0) return finalSize;

            if (Orientation == Orientation.Vertical) ArrangeVertical(finalSize);
            else ArrangeHorizontal(finalSize);

            return finalSize;
        }

        /// <summary>
        /// Places visible children left to right; hidden ones are skipped and leave no gap.
        /// Example: widths 40, 60, 20 with Spacing 8 start at x = 0, 48 and 116.
        /// </summary>
        private void ArrangeHorizontal(Size finalSize)
        {
            double currentPositionX = 0, childWidth, childHeight;

            foreach (UIElement child in InternalChildren)
                if (child.IsVisible)
                {
                    childWidth = child.DesiredSize.Width;
                    childHeight = child.DesiredSize.Height;
                    child.Arrange(new Rect(new Point(currentPositionX, 0), new Size(childWidth, finalSize.Height)));
                    currentPositionX += childWidth + Spacing;
                }
        }

        /// <summary>
        /// Mirror of ArrangeHorizontal: visible children top to bottom, each with its desired
        /// height and the panel's full width.
        /// </summary>
        private void ArrangeVertical(Size finalSize)
        {
            double currentPositionY = 0, childWidth, childHeight;
            foreach (UIElement child in InternalChildren)
                if (child.IsVisible)
                {
                    childWidth = child.DesiredSize.Width;
                    childHeight = child.DesiredSize.Height;
                    child.Arrange(new Rect(new Point(0, currentPositionY), new Size(finalSize.Width, childHeight)));
                    currentPositionY += childHeight + Spacing;
                }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            VisibleCount = (from UIElement x in InternalChildren where x.IsVisible select x).Count();
            // With nothing visible the panel asks for the whole available size; an unbounded
            // (infinite) side is asked as 0.
            if (VisibleCount == 0)
                return new Size(double.IsInfinity(availableSize.Width) ? 0 : availableSize.Width,
                    double.IsInfinity(availableSize.Height) ? 0 : availableSize.Height);

            var childConstraint = availableSize;

            Size totalSize = new Size();
            if (Orientation == Orientation.Vertical)
                MeasureVertical(ref totalSize, childConstraint);
            else
                MeasureHorizontal(ref totalSize, childConstraint);

            return totalSize;
        }

        /// <summary>
        /// Measures every child, visible or not, then adds one Spacing per gap between visible
        /// children. Example: widths 40, 60, 20, three visible and Spacing 8 give 120 + 2 × 8 =
        /// 136.
        /// </summary>
        private void MeasureHorizontal(ref Size totalSize, Size availableSize)
        {
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(availableSize);
                totalSize.Width += child.DesiredSize.Width;
                totalSize.Height = Math.Max(totalSize.Height, child.DesiredSize.Height);
            }

            totalSize.Width += (VisibleCount - 1) * Spacing;
        }

        /// <summary>
        /// Same as MeasureHorizontal with the axes swapped: heights summed, widths maxed, plus
        /// (VisibleCount - 1) gaps.
        /// </summary>
        private void MeasureVertical(ref Size totalSize, Size availableSize)
        {
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(availableSize);

                totalSize.Width = Math.Max(totalSize.Width, child.DesiredSize.Width);
                totalSize.Height += child.DesiredSize.Height;
            }

            totalSize.Height += (VisibleCount - 1) * Spacing;
        }
    }

    /// <summary>
    /// Spreads all children evenly along the axis; it has no spacing property and no visibility
    /// filter.
    /// </summary>
    class SpreadPanel : Panel
    {
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation",
                typeof(Orientation),
                typeof(SpreadPanel),
                new PropertyMetadata(Orientation.Horizontal));
        public Orientation Orientation
        {
            get => (Orientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // With no children there is nothing to place.
            if (InternalChildren.Count == 0) return finalSize;

            if (Orientation == Orientation.Vertical) ArrangeVertical(finalSize);
            else ArrangeHorizontal(finalSize);

            return finalSize;
        }

        private void ArrangeHorizontal(Size finalSize)
        {
            double totalChildrenWidth = InternalChildren.Cast<UIElement>().Sum(c => c.DesiredSize.Width);
            // The room left after the desired sizes is split into Count - 1 equal gaps. Example:
            // width 200 and children 40, 60, 20 give (200 - 120) / 2 = 40, so they start at x = 0,
            // 80 and 180 and the last ends at 200. When the children need more than the final
            // width, the gap is negative and they overlap.
            double spacing = (finalSize.Width - totalChildrenWidth) / (InternalChildren.Count - 1);

            double currentPositionX = 0;

            foreach (UIElement child in InternalChildren)
            {
                double childWidth = child.DesiredSize.Width;
                double childHeight = child.DesiredSize.Height;
                child.Arrange(new Rect(new Point(currentPositionX, 0), new Size(childWidth, finalSize.Height)));
                currentPositionX += childWidth + spacing;
            }
        }

        /// <summary>
        /// Mirror of ArrangeHorizontal on the vertical axis, using desired heights and the final
        /// height.
        /// </summary>
        private void ArrangeVertical(Size finalSize)
        {
            double totalChildrenHeight = InternalChildren.Cast<UIElement>().Sum(c => c.DesiredSize.Height);
            double spacing = (finalSize.Height - totalChildrenHeight) / (InternalChildren.Count - 1);

            double currentPositionY = 0;

            foreach (UIElement child in InternalChildren)
            {
                double childWidth = child.DesiredSize.Width;
                double childHeight = child.DesiredSize.Height;
                child.Arrange(new Rect(new Point(0, currentPositionY), new Size(finalSize.Width, childHeight)));
                currentPositionY += childHeight + spacing;
            }
        }

        /// <summary>
        /// Asks only for the children's combined size with no gaps; the gaps come solely from extra
        /// room given at arrange.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            var childConstraint = availableSize;

            Size totalSize = new Size();
            if (Orientation == Orientation.Vertical)
                MeasureVertical(ref totalSize, childConstraint);
            else
                MeasureHorizontal(ref totalSize, childConstraint);

            return totalSize;
        }

        private void MeasureHorizontal(ref Size totalSize, Size availableSize)
        {
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(availableSize);
                totalSize.Width += child.DesiredSize.Width;
                totalSize.Height = Math.Max(totalSize.Height, child.DesiredSize.Height);
            }
        }

        private void MeasureVertical(ref Size totalSize, Size availableSize)
        {
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(availableSize);

                totalSize.Width = Math.Max(totalSize.Width, child.DesiredSize.Width);
                totalSize.Height += child.DesiredSize.Height;
            }
        }
    }
}
