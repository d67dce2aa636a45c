/*
 * Draws a one-pixel horizontal line across the element bounds, 2 units below the given y position,
 * and reports a fixed height that defaults to 5.
 */
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace Workforce.Views.Core.Printing
{
    public class PrintPrimitiveRule : IPrintPrimitive
    {
        public PrintPrimitiveRule(float defaultSize)
        {
            m_size = defaultSize;
        }

        public PrintPrimitiveRule()
            : this(5.0f)
        {
        }

        float m_size = 5.0f;


        #region IPrintPrimitive Members

        public float CalculateHeight(PrintEngine engine, Graphics graphics)
        {
            return m_size;
        }

        public void Draw(PrintEngine engine, float yPos, Graphics graphics, Rectangle elementBounds)
        {
            // The pen uses the engine's brush so the rule matches the text colour.
            using (Pen pen = new Pen(engine.PrintBrush, 1))
            {
                graphics.DrawLine(pen, elementBounds.Left, yPos + 2, elementBounds.Right, yPos + 2);
            }
        }
        #endregion
    }
}
