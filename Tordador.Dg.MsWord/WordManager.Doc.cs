/*
 * The document-building part of WordManager. CreateDoc starts Word and opens a new blank document
 * in oWord and oDoc. AddParagraph and AddDefinition add a paragraph at the end of the document in
 * the given built-in style, each followed by a new paragraph for what comes next. AddTable writes
 * the column table of a table, view or routine at the end of the document with the four columns
 * of the HTML overview: key, name, data type with nullability, and description.
 */
using System;
using Microsoft.Office.Interop.Word;
using Tordador.Dg.Bll;
using Tordador.Dg.Bo2;

namespace Tordador.Dg.MsWord
{
    public partial class WordManager
    {
        public void CreateDoc()
        {
            oWord = new Application();
            oDoc = oWord.Documents.Add(ref oMissing, ref oMissing, ref oMissing, ref oMissing);
        }

        public void AddParagraph(string text, object style)
        {
            Paragraph oParagraph = oDoc.Content.Paragraphs.Add(ref oMissing);
            oParagraph.Range.Text = text;
            oParagraph.set_Style(ref style);
            oParagraph.Range.InsertParagraphAfter();
        }

        public void AddDefinition(string text, object style)
        {
            // The definition's line ends become manual line breaks, so the whole definition stays
            // one paragraph in the given style instead of one paragraph per line.
            AddParagraph(ToLineBreaks(text), style);
        }

        public void AddTable(TableBase table)
        {
            // A routine without a result set has no columns, and then no table is added.
            if (table.Columns == null || table.Columns.Count == 0)
            {
                return;
            }

            string[] header = { "Key", "Name", "Data Type", "Description" };
            Range oRange = oDoc.Bookmarks.get_Item(ref oEndOfDoc).Range;
            Microsoft.Office.Interop.Word.Table oTable = oDoc.Tables.Add(oRange, table.Columns.Count + 1, header.Length,
                                                                         ref oMissing, ref oMissing);

            for (int c = 0; c < header.Length; c++)
            {
                oTable.Cell(1, c + 1).Range.Font.Bold = 1;
                oTable.Cell(1, c + 1).Range.Text = header[c];
            }

            int row = 2;
            foreach (Column column in table.Columns)
            {
                ExtendedPropertyManager.Load(column);

                // The same cells as HtmlService's column table: the key text, the name, the type
                // with its nullability such as "int, not null", and the joined extended
                // properties, where the HTML's "&nbsp" placeholder becomes empty text.
                string key = HtmlService.GetKeyText(column);
                string dataType = HtmlService.GetDataTypeText(column);
                string description = ExtendedPropertyManager.GetAllExtendedProperties(column);
                if (description == "&nbsp")
                {
                    description = "";
                }

                oTable.Cell(row, 1).Range.Text = key;
                oTable.Cell(row, 2).Range.Text = column.Name;
                oTable.Cell(row, 3).Range.Text = dataType;
                oTable.Cell(row, 4).Range.Text = ToLineBreaks(description);
                row++;
            }
        }

        /// <summary>
        /// Turns CR LF, CR and LF into Word's manual line break (vertical tab).
        /// </summary>
        private static string ToLineBreaks(string text)
        {
            return (text ?? "").Replace("\r\n", "\v").Replace('\r', '\v').Replace('\n', '\v');
        }
    }
}
