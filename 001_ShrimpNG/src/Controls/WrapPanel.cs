using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Windows.Foundation;

namespace ShrimpNG.Controls;

/// <summary>
/// Chips in rows: left to right, and on to the next row where the width runs out. The chips bring
/// their own margins, so the panel adds no spacing.
/// </summary>
public sealed class WrapPanel : Panel
{
    protected override Size MeasureOverride(Size availableSize)
    {
        foreach (var child in Children)
            child.Measure(new Size(availableSize.Width, double.PositiveInfinity));
        return Place(availableSize.Width, arrange: false);
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        Place(finalSize.Width, arrange: true);
        return finalSize;
    }

    // Walks the children in rows; a child wider than the whole row still gets a row of its own.
    private Size Place(double width, bool arrange)
    {
        double x = 0, y = 0, row = 0, widest = 0;
        foreach (var child in Children)
        {
            var size = child.DesiredSize;
            if (x > 0 && x + size.Width > width)
            {
                y += row;
                x = row = 0;
            }
            if (arrange) child.Arrange(new Rect(x, y, size.Width, size.Height));
            x += size.Width;
            row = Math.Max(row, size.Height);
            widest = Math.Max(widest, x);
        }
        return new Size(widest, y + row);
    }
}
