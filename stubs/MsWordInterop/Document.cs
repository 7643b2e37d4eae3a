/*
 * Plain stand-in for Microsoft Word's interop types (Microsoft.Office.Interop.Word), written from
 * the calls Tordador.Dg.MsWord makes; it is not Office's interop assembly and starts no Word. A
 * document is a list of body blocks in order: paragraphs, tables, tables of contents and page
 * breaks. Like Word's final paragraph mark, the last block is always a paragraph; something added
 * at the end goes in front of that paragraph while it is still blank. SaveAs writes the blocks as
 * plain HTML, whatever the file name or format asked for.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Microsoft.Office.Interop.Word
{
    public interface _Document
    {
        Range Content { get; }
        Tables Tables { get; }
        Bookmarks Bookmarks { get; }
        TablesOfContents TablesOfContents { get; }

        void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password,
                    ref object AddToRecentFiles, ref object WritePassword, ref object ReadOnlyRecommended,
                    ref object EmbedTrueTypeFonts, ref object SaveNativePictureFormat, ref object SaveFormsData,
                    ref object SaveAsAOCELetter, ref object Encoding, ref object InsertLineBreaks,
                    ref object AllowSubstitutions, ref object LineEnding, ref object AddBiDiMarks);

        void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
    }

    public class Document : _Document
    {
        /// <summary>
        /// Paragraph, Table, TableOfContents or PageBreak objects in document order.
        /// </summary>
        internal readonly List<object> Blocks = new List<object>();
        private Documents owner;

        internal Document(Documents owner)
        {
            this.owner = owner;
            Blocks.Add(new Paragraph(this));
            Tables = new Tables(this);
            Bookmarks = new Bookmarks(this);
            TablesOfContents = new TablesOfContents(this);
        }

        public Range Content => new Range(this, null, null, true);

        public Tables Tables { get; private set; }
        public Bookmarks Bookmarks { get; private set; }
        public TablesOfContents TablesOfContents { get; private set; }

        /// <summary>
        /// Writes the document as UTF-8 HTML to FileName; every other argument is ignored.
        /// </summary>
        public void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password,
                           ref object AddToRecentFiles, ref object WritePassword, ref object ReadOnlyRecommended,
                           ref object EmbedTrueTypeFonts, ref object SaveNativePictureFormat, ref object SaveFormsData,
                           ref object SaveAsAOCELetter, ref object Encoding, ref object InsertLineBreaks,
                           ref object AllowSubstitutions, ref object LineEnding, ref object AddBiDiMarks)
        {
            string path = (string)FileName;
            File.WriteAllText(path, HtmlWriter.Write(this, Path.GetFileNameWithoutExtension(path)),
                              new UTF8Encoding(false));
        }

        /// <summary>
        /// Releases the document from its application without saving or prompting.
        /// </summary>
        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            if (owner != null)
            {
                owner.Items.Remove(this);
                owner = null;
            }
        }

        internal IList<Paragraph> BodyParagraphs => Blocks.OfType<Paragraph>().ToList();

        /// <summary>
        /// Puts the block in front of anchor. Without an anchor (or one not in the body, such as a
        /// cell's paragraph) it goes at the end: in front of the final paragraph while that is
        /// blank, otherwise after it, followed by a new blank final paragraph.
        /// </summary>
        internal void Insert(object block, object anchor)
        {
            int index = anchor == null ? -1 : Blocks.IndexOf(anchor);
            if (index < 0)
            {
                if (!((Paragraph)Blocks[Blocks.Count - 1]).IsBlank)
                {
                    Blocks.Add(new Paragraph(this));
                }
                index = Blocks.Count - 1;
            }
            Blocks.Insert(index, block);
        }

        /// <summary>
        /// A collapsed range at the start of the page: in front of the block after the
        /// (page - 1)th page break, or after the last break when there are fewer.
        /// </summary>
        internal Range PageStart(int page)
        {
            int breaks = 0;
            int index = 0;
            for (int i = 0; i < Blocks.Count && breaks < page - 1; i++)
            {
                if (Blocks[i] is PageBreak)
                {
                    breaks++;
                    index = i + 1;
                }
            }
            return new Range(this, null, Blocks[index], false);
        }
    }

    internal class PageBreak
    {
    }

    public class Bookmarks
    {
        private readonly Document doc;

        internal Bookmarks(Document doc) => this.doc = doc;

        /// <summary>
        /// Only Word's predefined bookmarks \startofdoc, \endofdoc and \doc.
        /// </summary>
        public Bookmark get_Item(ref object Index)
        {
            switch (((string)Index).ToLowerInvariant())
            {
                case @"\startofdoc":
                    return new Bookmark(doc.PageStart(1));
                case @"\endofdoc":
                    return new Bookmark(new Range(doc, null, null, false));
                case @"\doc":
                    return new Bookmark(doc.Content);
                default:
                    throw new ArgumentException("The requested member of the collection does not exist.");
            }
        }
    }

    public class Bookmark
    {
        internal Bookmark(Range range) => Range = range;

        public Range Range { get; private set; }
    }

    public class Tables
    {
        private readonly Document doc;

        internal Tables(Document doc) => this.doc = doc;

        /// <summary>
        /// The table goes in front of the range (a paragraph range is kept, not replaced); the
        /// behaviour arguments are ignored.
        /// </summary>
        public Table Add(Range Range, int NumRows, int NumColumns, ref object DefaultTableBehavior, ref object AutoFitBehavior)
        {
            Table table = new Table(doc, NumRows, NumColumns);
            doc.Insert(table, Range.Para ?? Range.Anchor);
            return table;
        }
    }

    public class Table
    {
        internal readonly Cell[,] Cells;

        internal Table(Document doc, int rows, int columns)
        {
            Cells = new Cell[rows, columns];
            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < columns; c++)
                {
                    Cells[r, c] = new Cell(new Paragraph(doc));
                }
            }
        }

        /// <summary>
        /// Row and Column count from 1, as in Word.
        /// </summary>
        public Cell Cell(int Row, int Column)
        {
            return Cells[Row - 1, Column - 1];
        }
    }

    public class Cell
    {
        internal readonly Paragraph Paragraph;

        internal Cell(Paragraph paragraph) => Paragraph = paragraph;

        public Range Range => Paragraph.Range;
    }

    public class TablesOfContents
    {
        private readonly Document doc;

        internal TablesOfContents(Document doc) => this.doc = doc;

        /// <summary>
        /// Lists the Heading 1 to 3 paragraphs in the body at the time of the call, like a table of
        /// contents that is never updated; the other arguments are ignored.
        /// </summary>
        public TableOfContents Add(Range Range, ref object UseHeadingStyles, ref object UpperHeadingLevel,
                                   ref object LowerHeadingLevel, ref object UseFields, ref object TableID,
                                   ref object RightAlignPageNumbers, ref object IncludePageNumbers,
                                   ref object AddedStyles, ref object UseHyperlinks, ref object HidePageNumbersInWeb,
                                   ref object UseOutlineLevels)
        {
            TableOfContents toc = new TableOfContents();
            foreach (Paragraph p in doc.BodyParagraphs.Where(p => p.HeadingLevel > 0))
            {
                toc.Entries.Add(Tuple.Create(p, p.HeadingLevel, p.Text));
            }
            doc.Insert(toc, Range.Para ?? Range.Anchor);
            return toc;
        }
    }

    public class TableOfContents
    {
        /// <summary>
        /// Heading paragraph, its level and its text when the contents were added.
        /// </summary>
        internal readonly List<Tuple<Paragraph, int, string>> Entries = new List<Tuple<Paragraph, int, string>>();
    }
}
