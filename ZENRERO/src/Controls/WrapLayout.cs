/*
 * Works out sizes and positions in one shared pass, Arrange. OnMeasure runs it only to get the
 * size it needs, and LayoutChildren runs it again to place each child where that pass puts it.
 * Children go left to right, 7 units apart. A child that would pass the right edge starts a new
 * row, placed below the tallest child of the row before.
 */
using System;
using Xamarin.Forms;

namespace ZENRERO.Controls
{
    /// <summary>
    /// Lays its children out in a row and starts a new row when the next child would not fit.
    /// </summary>
    public class WrapLayout : Layout<View>
    {
        /// <summary>
        /// The same gap is used between children in a row and between rows.
        /// </summary>
        const double Spacing = 7;

        public static readonly BindableProperty OrientationProperty = BindableProperty.Create(
            nameof(Orientation),
            typeof(StackOrientation),
            typeof(WrapLayout),
            StackOrientation.Horizontal,
            propertyChanged: (bindable, oldValue, newValue) => ((WrapLayout)bindable).InvalidateLayout());

        public StackOrientation Orientation
        {
            get => (StackOrientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            var size = Arrange(0, 0, widthConstraint, heightConstraint, false);
            return new SizeRequest(size);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            Arrange(x, y, width, height, true);
        }

        /// <summary>
        /// With apply false it only computes the size. It returns the widest row's width and the
        /// bottom of the last row.
        /// </summary>
        Size Arrange(double x, double y, double width, double height, bool apply)
        {
            double left = 0, top = 0, lineHeight = 0, usedWidth = 0;

            foreach (var child in Children)
            {
                // Hidden children take no room and add no gap.
                if (!child.IsVisible)
                    continue;

                var request = child.Measure(width, double.PositiveInfinity, MeasureFlags.IncludeMargins).Request;

                // The left > 0 test means a child wider than the whole width still goes first in a
                // row instead of leaving a row empty. Example: width 100 and children 60 wide: the
                // first sits at 0 and left becomes 67; 67 + 60 = 127 > 100, so the second starts a
                // new row.
                if (left > 0 && left + request.Width > width)
                {
                    left = 0;
                    top += lineHeight + Spacing;
                    lineHeight = 0;
                }

                if (apply)
                    LayoutChildIntoBoundingRegion(child, new Rectangle(x + left, y + top, request.Width, request.Height));

                // The gap after the last child of a row is not counted in the width.
                usedWidth = Math.Max(usedWidth, left + request.Width);
                left += request.Width + Spacing;
                lineHeight = Math.Max(lineHeight, request.Height);
            }

            // Example: rows 20 and 30 tall give top 27, so the height is 27 + 30 = 57. With no
            // visible child the size is 0 by 0.
            return new Size(usedWidth, top + lineHeight);
        }
    }
}
