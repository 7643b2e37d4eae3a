/*
 * Renders one table row by joining its cells' markup, with no separator, inside a tr element.
 */
using System.Collections.Generic;

namespace Tordador.Dg.Html.Bo
{
    public class Row : IRow
    {
        private const string crlf = "\r\n";
        public List<ICell> Cells
        {
            get;
            set;
        }

        /// <summary>
        /// Cells must be set, or the loop throws. If the list is empty, the row yields an empty
        /// string and is left out of its table.
        /// </summary>
        public override string ToString()
        {
            string text = string.Empty;
            foreach(ICell cell in this.Cells)
            {
                text = text + cell.ToString();
            }

            return this.GetTag("tr", text);
        }

        private string GetTag(string tag, string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            return string.Format("<{0}>{1}</{0}>", tag, text);
        }

        private string GetStringWithCrlf(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                return string.Format("{1}{0}", crlf, text);
            }

            return string.Empty;
        }
    }
}
