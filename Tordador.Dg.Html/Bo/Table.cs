/*
 * Renders a table from a header row and a list of body rows, putting the header in thead, the rows
 * joined by CRLF in tbody, and both inside a table element.
 */
using System.Collections.Generic;

namespace Tordador.Dg.Html.Bo
{
    public class Table : ITable
    {
        private const string crlf = "\r\n";
        public IRow Header
        {
            get;
            set;
        }

        public List<IRow> Rows
        {
            get;
            set;
        }

        /// <summary>
        /// Implemented explicitly, so the markup comes only through an ITable reference, as
        /// Body.AddTable uses; Header and Rows must both be set, though either may render empty.
        /// </summary>
        string ITable.ToString()
        {
            string cacheHeader = GetStringWithCrlf(GetTag("thead", this.Header.ToString()));

            return GetTag("table", cacheHeader + GetTag("tbody", RowsToString(this.Rows)));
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
        private string RowsToString(List<IRow> rows)
        {
            string text = "";
            foreach(IRow row in rows)
            {
                text = text + (string.IsNullOrEmpty(text) ? "" : crlf) + row.ToString();
            }

            return text;
        }
    }
}
