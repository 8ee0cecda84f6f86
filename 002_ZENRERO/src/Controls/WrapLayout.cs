using System;
using Xamarin.Forms;

namespace ZENRERO.Controls
{
    /// <summary>
    /// Lays its children out in a row (or a column) and starts a new row (or column) when the next
    /// child would not fit.
    /// </summary>
    public class WrapLayout : Layout<View>
    {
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

        Size Arrange(double x, double y, double width, double height, bool apply)
        {
            bool horizontal = Orientation == StackOrientation.Horizontal;
            // "Main" runs along a line, "cross" from one line to the next.
            double mainLimit = horizontal ? width : height;
            double main = 0, cross = 0, lineCross = 0, usedMain = 0;

            foreach (var child in Children)
            {
                if (!child.IsVisible)
                    continue;

                var request = horizontal
                    ? child.Measure(width, double.PositiveInfinity, MeasureFlags.IncludeMargins).Request
                    : child.Measure(double.PositiveInfinity, height, MeasureFlags.IncludeMargins).Request;
                double childMain = horizontal ? request.Width : request.Height;
                double childCross = horizontal ? request.Height : request.Width;

                if (main > 0 && main + childMain > mainLimit)
                {
                    main = 0;
                    cross += lineCross + Spacing;
                    lineCross = 0;
                }

                if (apply)
                {
                    var region = horizontal
                        ? new Rectangle(x + main, y + cross, childMain, childCross)
                        : new Rectangle(x + cross, y + main, childCross, childMain);
                    LayoutChildIntoBoundingRegion(child, region);
                }

                usedMain = Math.Max(usedMain, main + childMain);
                main += childMain + Spacing;
                lineCross = Math.Max(lineCross, childCross);
            }

            double usedCross = cross + lineCross;
            return horizontal ? new Size(usedMain, usedCross) : new Size(usedCross, usedMain);
        }
    }
}
