/*
 * Renders one table cell as a td element, with text and optional attribute text set at
 * construction or later through the properties.
 */
namespace Tordador.Dg.Html.Bo
{
    public class Cell : ICell
    {
        private const string crlf = "\r\n";
        public string Text
        {
            get;
            set;
        }

        /// <summary>
        /// Attribute text placed verbatim inside the opening tag, e.g. Style "align=right" with
        /// Text "5" gives "&lt;td align=right&gt;5&lt;/td&gt;".
        /// </summary>
        public string Style
        {
            get;
            set;
        }

        public Cell(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            this.Text = text;
        }

        public Cell(string text, string style)
        {
            if (!string.IsNullOrEmpty(text))
            {
                this.Text = text;
            }

            if (string.IsNullOrEmpty(style))
            {
                return;
            }

            this.Style = style;
        }

        public override string ToString()
        {
            return GetTag("td", this.Text);
        }

        /// <summary>
        /// Empty text gives an empty td, so the cells after it keep their columns.
        /// </summary>
        private string GetTag(string tag, string text)
        {
            if (string.IsNullOrEmpty(this.Style))
            {
                return string.Format("<{0}>{1}</{0}>", tag, text);
            }

            return string.Format("<{0} {2}>{1}</{0}>", tag, text, this.Style);
        }
    }
}
