/*
 * Renders the head element from seven optional string parts, each in its own tag in a fixed
 * order: title, meta, base, link, script, style, object. Meta, base and link hold the attribute
 * text of their void tags.
 */
using System;

namespace Tordador.Dg.Html.Bo
{
    public class Head : IHead
    {
        private const string crlf = "\r\n";
        public string Title
        {
            get;
            set;
        }

        /// <summary>
        /// Attribute text for a single meta tag, written inside the tag and never closed, e.g.
        /// "charset=utf-8" gives "&lt;meta charset=utf-8&gt;".
        /// </summary>
        public string Meta
        {
            get;
            set;
        }

        public string Base
        {
            get;
            set;
        }

        public string Link
        {
            get;
            set;
        }

        public string Script
        {
            get;
            set;
        }

        public string Style
        {
            get;
            set;
        }

        public string Object
        {
            get;
            set;
        }

        public override string ToString()
        {
            // Every slot is followed by CRLF even when its part is empty, so unset parts leave
            // blank lines and the string is never empty; a head with nothing set still renders as
            // a head tag around eight line breaks.
            string head = string.Format("{0}{1}{0}{2}{0}{3}{0}{4}{0}{5}{0}{6}{0}{7}{0}", 
                crlf,
                GetTag("title", this.Title),
                GetTagWithoutClose("meta", this.Meta),
                GetTagWithoutClose("base", this.Base),
                GetTagWithoutClose("link", this.Link), 
                GetTag("script", this.Script),
                GetTag("style", this.Style),
                GetTag("object", this.Object));

            return GetTag("head", head);
        }

        private string GetTag(string tag, string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            return string.Format("<{0}>{1}</{0}>", tag, text);
        }
        private string GetTagWithoutClose(string tag, string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            return string.Format("<{0} {1}>", tag, text);
        }
    }
}
