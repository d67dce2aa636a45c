/*
 * Draws one line of text at the left edge of the bounds, using its own font if one was given and
 * the engine's PrintFont otherwise. Tokens such as [pagenum] are replaced through the engine at
 * draw time, and the reported height is one line of the chosen font.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace Workforce.Views.Core.Printing
{
    public class PrintPrimitiveText : IPrintPrimitive
    {
        public PrintPrimitiveText(String text)
        {
            m_text = text ;
        }

        public PrintPrimitiveText(String text, Font font)
            : this(text)
        {
            m_font = font;
        }

        #region IPrintPrimitive Members

        public float CalculateHeight(PrintEngine engine, Graphics graphics)
        {
            Font font = m_font ?? engine.PrintFont;
            return font.GetHeight(graphics);
        }

        public void Draw(PrintEngine engine, float yPos, Graphics graphics, Rectangle elementBounds)
        {
            Font font;

            if (m_font == null)
                font = engine.PrintFont;
            else
                font = m_font;

            // Only a starting point is passed, not a layout rectangle, so this call does not wrap
            // long text.
            using (StringFormat format = new StringFormat())
                graphics.DrawString(engine.ReplaceTokens(m_text), font, engine.PrintBrush, elementBounds.Left, yPos, format);
        }

        #endregion

        private Font m_font;
        private string m_text = String.Empty;
    }
}
