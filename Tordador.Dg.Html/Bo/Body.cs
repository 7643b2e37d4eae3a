/*
 * Collects body markup in one growing string: each Add method appends an element to Text, and
 * ToString wraps the whole in a body tag. Headings and paragraphs sit between line breaks, and a
 * table is appended as its own markup.
 */
using Tordador.Dg.Html.Enum;

namespace Tordador.Dg.Html.Bo
{
    public class Body : IBody
    {
        private const string crlf = "\r\n";
        public string Text
        {
            get;
            set;
        }

        public void AddH1(string header1, AlignEnum align)
        {
            Text += GetTagAsRow("h1", header1);
        }

        public void AddH2(string header2, AlignEnum align)
        {
            Text += GetTagAsRow("h2", header2);
        }

        public void AddH3(string header3, AlignEnum align)
        {
            Text += GetTagAsRow("h3", header3);
        }

        public void AddH4(string header4, AlignEnum align)
        {
            Text += GetTagAsRow("h4", header4);
        }

        public void AddH5(string header5, AlignEnum align)
        {
            Text += GetTagAsRow("h5", header5);
        }

        public void AddH6(string header6, AlignEnum align)
        {
            Text += GetTagAsRow("h6", header6);
        }

        public void AddParagraph(string paragraph, AlignEnum aligne)
        {
            Text += GetTagAsRow("p", paragraph);
        }

        public void AddTable(ITable table)
        {
            // Calls through ITable, which reaches Table's explicit implementation and so gets the
            // table markup.
            Text += table.ToString();
        }

        public void AddBr()
        {
            Text += "</br>";
        }

        /// <summary>
        /// Yields an empty string while Text is empty, which lets Doc leave the body out.
        /// </summary>
        public override string ToString()
        {
            return GetTag("body", this.Text);
        }

        /// <summary>
        /// Pads an element with CRLF on both sides, e.g. ("p", "Hi") gives
        /// "\r\n&lt;p&gt;Hi&lt;/p&gt;\r\n"; empty text still appends the two line breaks.
        /// </summary>
        private string GetTagAsRow(string tag, string text)
        {
            return string.Format("{0}{1}{0}", crlf, GetTag(tag, text));
        }

        private string GetTag(string tag, string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            return string.Format("<{0}>{1}</{0}>", tag, text);
        }
    }
}
