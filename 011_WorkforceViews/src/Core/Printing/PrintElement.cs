/*
 * One printed block: the primitives (text lines, blank lines, rules) that an IPrintable adds to it
 * in its Print. PrintEngine measures a block as a whole and draws its primitives one below the
 * other, so a block is never split over two pages.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Workforce.Views.Core.Printing
{
    public class PrintElement : IPrintPrimitive
    {
        public PrintElement(IPrintable printObject)
        {
            m_printObject = printObject;
        }

        /// <summary>
        /// Lets the print object fill this element; an element without one (header, footer) keeps
        /// what was added to it directly.
        /// </summary>
        public void Print()
        {
            if (m_printObject != null)
            {
                m_printObject.Print(this);
            }
        }

        public void AddText(String text)
        {
            m_printPrimitives.Add(new PrintPrimitiveText(text));
        }

        public void AddHeader(String text)
        {
            m_printPrimitives.Add(new PrintPrimitiveText(text, new Font("Arial", 12, FontStyle.Bold)));
        }

        public void AddBlankLine()
        {
            m_printPrimitives.Add(new PrintPrimitiveText(String.Empty));
        }

        public void AddHorizontalRule()
        {
            m_printPrimitives.Add(new PrintPrimitiveRule());
        }

        #region IPrintPrimitive Members

        public float CalculateHeight(PrintEngine engine, Graphics graphics)
        {
            float height = 0;
            foreach (IPrintPrimitive primitive in m_printPrimitives)
            {
                height += primitive.CalculateHeight(engine, graphics);
            }
            return height;
        }

        public void Draw(PrintEngine engine, float yPos, Graphics graphics, Rectangle elementBounds)
        {
            foreach (IPrintPrimitive primitive in m_printPrimitives)
            {
                primitive.Draw(engine, yPos, graphics, elementBounds);
                yPos += primitive.CalculateHeight(engine, graphics);
            }
        }

        #endregion

        private IPrintable m_printObject;
        private List<IPrintPrimitive> m_printPrimitives = new List<IPrintPrimitive>();
    }
}
