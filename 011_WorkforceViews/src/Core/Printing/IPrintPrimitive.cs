using System.Drawing;

namespace Workforce.Views.Core.Printing
{
    /// <summary>
    /// A primitive that can measure and draw itself on a printed page.
    /// </summary>
    public interface IPrintPrimitive
    {
        float CalculateHeight(PrintEngine engine, Graphics graphics);
        void Draw(PrintEngine engine, float yPos, Graphics graphics, Rectangle elementBounds);
    }

    /// <summary>
    /// An object that can print itself into a print element.
    /// </summary>
    public interface IPrintable
    {
        void Print(PrintElement element);
    }
}
