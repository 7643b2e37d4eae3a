/*
 * Plain stand-in for Microsoft Word's interop types (Microsoft.Office.Interop.Word), written from
 * the calls Tordador.Dg.MsWord makes; it is not Office's interop assembly and starts no Word. This
 * writes a document as plain HTML that Word and LibreOffice open even under a .doc name: Heading
 * 1 to 3 paragraphs become h1 to h3 (with anchors the contents link to), other paragraphs p with
 * their style as class, and each run of a paragraph its own line with its font and spacing.
 * Tables become table, page breaks a br with page-break-before, and a table of contents a list.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;

namespace Microsoft.Office.Interop.Word
{
    internal static class HtmlWriter
    {
        private const string Css =
            "body { font-family: Calibri, Arial, sans-serif; font-size: 11pt; }\n" +
            "h1 { font-size: 16pt; } h2 { font-size: 13pt; } h3 { font-size: 12pt; }\n" +
            "p.Title { font-size: 28pt; } p.BookTitle { font-weight: bold; font-style: italic; }\n" +
            "table { border-collapse: collapse; width: 100%; }\n" +
            "td { border: 1px solid silver; padding: 2pt 4pt; vertical-align: top; }\n" +
            "ul.toc { list-style: none; padding-left: 0; }";

        internal static string Write(Document doc, string title)
        {
            Dictionary<Paragraph, string> anchors = new Dictionary<Paragraph, string>();
            foreach (Paragraph p in doc.BodyParagraphs.Where(p => p.HeadingLevel > 0))
            {
                anchors[p] = "_Toc" + (anchors.Count + 1);
            }

            StringBuilder html = new StringBuilder();
            html.AppendLine("<html xmlns:o=\"urn:schemas-microsoft-com:office:office\" " +
                            "xmlns:w=\"urn:schemas-microsoft-com:office:word\" xmlns=\"http://www.w3.org/TR/REC-html40\">");
            html.AppendLine("<head>");
            html.AppendLine("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">");
            html.AppendLine("<meta name=\"ProgId\" content=\"Word.Document\">");
            html.AppendLine("<title>" + Encode(title) + "</title>");
            html.AppendLine("<style>\n" + Css + "\n</style>");
            html.AppendLine("</head>");
            html.AppendLine("<body>");
            foreach (object block in doc.Blocks)
            {
                if (block is PageBreak)
                {
                    html.AppendLine("<br clear=\"all\" style=\"page-break-before:always\">");
                }
                else if (block is Table)
                {
                    WriteTable(html, (Table)block);
                }
                else if (block is TableOfContents)
                {
                    WriteContents(html, (TableOfContents)block, anchors);
                }
                else
                {
                    WriteParagraph(html, (Paragraph)block, anchors);
                }
            }
            html.AppendLine("</body>");
            html.AppendLine("</html>");
            return html.ToString();
        }

        /// <summary>
        /// A blank paragraph writes nothing.
        /// </summary>
        private static void WriteParagraph(StringBuilder html, Paragraph p, Dictionary<Paragraph, string> anchors)
        {
            string tag = p.HeadingLevel > 0 ? "h" + p.HeadingLevel : "p";
            string cls = p.HeadingLevel > 0 ? "" : " class=\"" + p.Style.ToString().Replace("wdStyle", "") + "\"";
            string anchor;
            anchors.TryGetValue(p, out anchor);
            foreach (Run run in p.Runs)
            {
                html.Append("<" + tag + cls + StyleAttribute(run.Format) + ">");
                if (anchor != null)
                {
                    html.Append("<a name=\"" + anchor + "\"></a>");
                    anchor = null;
                }
                html.AppendLine(Encode(run.Text) + "</" + tag + ">");
            }
        }

        private static void WriteTable(StringBuilder html, Table table)
        {
            html.AppendLine("<table border=\"1\" cellspacing=\"0\" cellpadding=\"4\">");
            for (int r = 0; r < table.Cells.GetLength(0); r++)
            {
                html.Append("<tr>");
                for (int c = 0; c < table.Cells.GetLength(1); c++)
                {
                    html.Append("<td>");
                    foreach (Run run in table.Cells[r, c].Paragraph.Runs)
                    {
                        string style = StyleAttribute(run.Format);
                        html.Append(style.Length == 0 ? Encode(run.Text) : "<span" + style + ">" + Encode(run.Text) + "</span>");
                    }
                    html.Append("</td>");
                }
                html.AppendLine("</tr>");
            }
            html.AppendLine("</table>");
        }

        /// <summary>
        /// Each entry is a link indented 18pt per level below 1, so a Heading 3 entry gets 36pt. No
        /// page numbers are written, unlike Word's table of contents, which can show them.
        /// </summary>
        private static void WriteContents(StringBuilder html, TableOfContents toc, Dictionary<Paragraph, string> anchors)
        {
            html.AppendLine("<ul class=\"toc\">");
            foreach (var entry in toc.Entries)
            {
                string anchor;
                string text = Encode(entry.Item3);
                if (anchors.TryGetValue(entry.Item1, out anchor))
                {
                    text = "<a href=\"#" + anchor + "\">" + text + "</a>";
                }
                html.AppendLine("<li style=\"margin-left:" + (entry.Item2 - 1) * 18 + "pt\">" + text + "</li>");
            }
            html.AppendLine("</ul>");
        }

        private static string StyleAttribute(Format format)
        {
            List<string> parts = new List<string>();
            if (format.Size.HasValue && format.Size > 0)
            {
                parts.Add("font-size:" + Points(format.Size.Value));
            }
            if (format.Italic != 0)
            {
                parts.Add("font-style:italic");
            }
            if (format.Bold != 0)
            {
                parts.Add("font-weight:bold");
            }
            if (format.SpaceBefore.HasValue)
            {
                parts.Add("margin-top:" + Points(format.SpaceBefore.Value));
            }
            if (format.SpaceAfter.HasValue)
            {
                parts.Add("margin-bottom:" + Points(format.SpaceAfter.Value));
            }
            return parts.Count == 0 ? "" : " style=\"" + string.Join(";", parts) + "\"";
        }

        private static string Points(float value)
        {
            return value.ToString(CultureInfo.InvariantCulture) + "pt";
        }

        /// <summary>
        /// Escapes the text; line and paragraph marks become br, and runs of spaces and tabs are
        /// kept with non-breaking spaces.
        /// </summary>
        private static string Encode(string text)
        {
            // A tab becomes four non-breaking spaces, so text that Word would line up at its tab
            // stops does not line up here.
            return WebUtility.HtmlEncode(text ?? "")
                .Replace("\r\n", "\n").Replace('\r', '\n').Replace('\v', '\n').Replace("\n", "<br>")
                .Replace("\t", "&nbsp;&nbsp;&nbsp;&nbsp;").Replace("  ", "&nbsp; ");
        }
    }
}
