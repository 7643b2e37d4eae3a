/*
 * Plain stand-in for Microsoft Word's interop types (Microsoft.Office.Interop.Word), written from
 * the calls Tordador.Dg.MsWord makes; it is not Office's interop assembly and starts no Word. A
 * range spans one paragraph (of the body or of a table cell), the whole body, or is a collapsed
 * position in front of a body block (none meaning the end). A paragraph holds runs of text, each
 * with the font size, italics, bold and spacing in force when it was added: Font and Paragraphs
 * settings affect only text added afterwards, and Range.Text += adds the new tail as its own run.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Word
{
    public class Range
    {
        internal readonly Document Doc;
        internal readonly Paragraph Para;
        internal readonly object Anchor;
        private readonly bool wholeBody;

        internal Range(Document doc, Paragraph para, object anchor, bool wholeBody)
        {
            Doc = doc;
            Para = para;
            Anchor = anchor;
            this.wholeBody = wholeBody;
        }

        private IList<Paragraph> Covered
        {
            get
            {
                if (wholeBody)
                {
                    return Doc.BodyParagraphs;
                }
                return Para == null ? new Paragraph[0] : new[] { Para };
            }
        }

        /// <summary>
        /// Setting is only possible on a paragraph's range. A value that starts with the current
        /// text (as from +=) adds just the rest as a new run; any other value replaces all runs.
        /// </summary>
        public string Text
        {
            get { return string.Join("\r", Covered.Select(p => p.Text)); }
            set
            {
                if (Para == null)
                {
                    throw new NotSupportedException("The stand-in sets text on a paragraph's range only.");
                }
                Para.SetText(value);
            }
        }

        public Font Font => new Font(Covered);

        public Paragraphs Paragraphs => new Paragraphs(Doc, Covered);

        /// <summary>
        /// Adds a blank paragraph after the last body paragraph of the range; does nothing in a
        /// table cell.
        /// </summary>
        public void InsertParagraphAfter()
        {
            Paragraph last = Covered.LastOrDefault();
            int index = Doc.Blocks.IndexOf(last);
            if (index >= 0)
            {
                Doc.Blocks.Insert(index + 1, new Paragraph(Doc));
            }
        }

        /// <summary>
        /// Always a page break, put in front of the range's paragraph or position; unlike Word, the
        /// paragraph's text is kept rather than replaced.
        /// </summary>
        public void InsertBreak(ref object Type)
        {
            Doc.Insert(new PageBreak(), Para ?? Anchor);
        }
    }

    public class Font
    {
        private readonly IList<Paragraph> paragraphs;

        internal Font(IList<Paragraph> paragraphs) => this.paragraphs = paragraphs;

        private Format First => paragraphs.Count == 0 ? new Format() : paragraphs[0].Format;

        /// <summary>
        /// In points; 0 while the style's size applies.
        /// </summary>
        public float Size
        {
            get { return First.Size ?? 0; }
            set { foreach (Paragraph p in paragraphs) p.Format.Size = value; }
        }

        public int Italic
        {
            get { return First.Italic; }
            set { foreach (Paragraph p in paragraphs) p.Format.Italic = value; }
        }

        public int Bold
        {
            get { return First.Bold; }
            set { foreach (Paragraph p in paragraphs) p.Format.Bold = value; }
        }
    }

    public class Paragraphs
    {
        private readonly Document doc;
        private readonly IList<Paragraph> items;

        internal Paragraphs(Document doc, IList<Paragraph> items)
        {
            this.doc = doc;
            this.items = items;
        }

        public Paragraph Last => items[items.Count - 1];

        /// <summary>
        /// In points, before and after each paragraph.
        /// </summary>
        public float SpaceBefore
        {
            get { return items.Count == 0 ? 0 : items[0].Format.SpaceBefore ?? 0; }
            set { foreach (Paragraph p in items) p.Format.SpaceBefore = value; }
        }

        public float SpaceAfter
        {
            get { return items.Count == 0 ? 0 : items[0].Format.SpaceAfter ?? 0; }
            set { foreach (Paragraph p in items) p.Format.SpaceAfter = value; }
        }

        /// <summary>
        /// Adds at the end of the document whatever Range is: the final paragraph is returned
        /// while it is blank, otherwise a new blank paragraph is appended and returned.
        /// </summary>
        public Paragraph Add(ref object Range)
        {
            Paragraph last = (Paragraph)doc.Blocks[doc.Blocks.Count - 1];
            if (!last.IsBlank)
            {
                last = new Paragraph(doc);
                doc.Blocks.Add(last);
            }
            return last;
        }
    }

    public class Paragraph
    {
        internal readonly Document Doc;
        internal readonly List<Run> Runs = new List<Run>();
        internal readonly Format Format = new Format();
        internal WdBuiltinStyle Style = WdBuiltinStyle.wdStyleNormal;

        internal Paragraph(Document doc) => Doc = doc;

        public Range Range => new Range(Doc, this, null, false);

        /// <summary>
        /// Takes a boxed WdBuiltinStyle or its number; style names are not supported.
        /// </summary>
        public void set_Style(ref object Style)
        {
            this.Style = (WdBuiltinStyle)Convert.ToInt32(Style);
        }

        internal string Text => string.Concat(Runs.Select(r => r.Text));

        internal bool IsBlank => Runs.Count == 0;

        /// <summary>
        /// 1 to 3 for the Heading 1 to 3 styles, else 0.
        /// </summary>
        internal int HeadingLevel
        {
            get
            {
                switch (Style)
                {
                    case WdBuiltinStyle.wdStyleHeading1: return 1;
                    case WdBuiltinStyle.wdStyleHeading2: return 2;
                    case WdBuiltinStyle.wdStyleHeading3: return 3;
                    default: return 0;
                }
            }
        }

        internal void SetText(string value)
        {
            value = value ?? "";
            string current = Text;
            if (Runs.Count > 0 && value.StartsWith(current, StringComparison.Ordinal))
            {
                value = value.Substring(current.Length);
            }
            else
            {
                Runs.Clear();
            }
            if (value.Length > 0)
            {
                Runs.Add(new Run { Text = value, Format = Format.Clone() });
            }
        }
    }

    /// <summary>
    /// Character and paragraph settings; null means the style's own value.
    /// </summary>
    internal class Format
    {
        public float? Size;
        public int Italic;
        public int Bold;
        public float? SpaceBefore;
        public float? SpaceAfter;

        public Format Clone()
        {
            return (Format)MemberwiseClone();
        }
    }

    internal class Run
    {
        public string Text;
        public Format Format;
    }
}
