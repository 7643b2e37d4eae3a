/*
 * Assembles the whole page: an optional doctype line, then an html element holding the head and
 * body markup, each followed by CRLF.
 */
namespace Tordador.Dg.Html.Bo
{
    public class Doc : IDoc
    {
        private const string crlf = "\r\n";
        public string Doctype
        {
            get;
            set;
        }

        public IHead Head
        {
            get;
            set;
        }

        public IBody Body
        {
            get;
            set;
        }

        /// <summary>
        /// Head and Body must be set, or these calls throw NullReferenceException. The head part
        /// always begins with CRLF, so the html element is never dropped; with a null Doctype and
        /// an empty body the result is
        /// "&lt;html&gt;\r\n&lt;head&gt;…&lt;/head&gt;\r\n&lt;/html&gt;".
        /// </summary>
        public override string ToString()
        {
            string head = string.Format("{0}{1}", crlf, this.Head.ToString());
            string body = this.Body.ToString();

            string html = GetStringWithCrlf(head) + GetStringWithCrlf(body);
            html = GetTag("html", html);

            html = GetStringWithCrlf(this.Doctype) + html;
            return html;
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
