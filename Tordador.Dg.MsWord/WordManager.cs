/*
 * Drives a Word instance through COM interop to fill and save the database documentation. oWord
 * and oDoc hold the application and document that all members share, and optional COM arguments
 * are passed by reference as oMissing. AddTitle writes the title page and InsertBreak adds page
 * breaks. ContentTable inserts the table of contents on page 2 from the heading styles, and
 * SaveAndOpenDoc saves the file and then either shows Word or closes it.
 */
using System;
using System.IO;
using Microsoft.Office.Interop.Word;
using Tordador.Dg.Bo2;
using Tordador.Dg.Cfg;

namespace Tordador.Dg.MsWord
{
    public partial class WordManager : IWordManager
    {
        private const string myUrl = "http://www.author-site.example/expeditor.html";

        /// <summary>
        /// Passed by reference for every optional COM parameter so that Word applies its own
        /// default.
        /// </summary>
        private object oMissing = System.Reflection.Missing.Value;
        private object bookMarkDoc = @"\doc";
        private object oStartOfDoc = @"\startofdoc";
        private object oEndOfDoc = @"\endofdoc";

        private _Application oWord;
        public _Document oDoc;

        public void InsertBreak()
        {
            // The break type is boxed into an object because the interop InsertBreak takes it by
            // reference; it goes in at the last paragraph, which is the current end of the
            // document.
            object oBreak = WdBreakType.wdPageBreak;
            oDoc.Content.Paragraphs.Last.Range.InsertBreak(ref oBreak);
        }

        public void AddTitle(string databaseName)
        {
            Paragraph oParagraph;
            // The title page is one paragraph whose text grows step by step; before each append,
            // the font size, italic and spacing are set on the whole range of that paragraph.
            oParagraph = oDoc.Content.Paragraphs.Add(ref oMissing);

            oParagraph.Range.Text = "";

            oParagraph.Range.Paragraphs.SpaceAfter = 102;
            oParagraph.Range.Paragraphs.SpaceBefore = 0;
            oParagraph.Range.Font.Size = 8;
            // string.Format uses only the indices in the format string, so this yields the fixed
            // heading, "for {1}" below gives "for " plus the database name, and "{2}" gives
            // today's short date.
            oParagraph.Range.Text += string.Format("Database Documentation", 
                                                   Environment.NewLine, databaseName, DateTime.Now.ToShortDateString());

            oParagraph.Range.Font.Size = 36;
            oParagraph.Range.Paragraphs.SpaceBefore = 0;
            oParagraph.Range.Paragraphs.SpaceAfter = 0;
            oParagraph.Range.Text += string.Format("for {1}", Environment.NewLine, databaseName, DateTime.Now.ToShortDateString());

            oParagraph.Range.Font.Size = 24;
            oParagraph.Range.Paragraphs.SpaceBefore = 0;
            oParagraph.Range.Paragraphs.SpaceAfter = 30;
            oParagraph.Range.Text += string.Format("{2}", Environment.NewLine, databaseName, DateTime.Now.ToShortDateString());

            oParagraph.Range.Font.Size = 16;
            oParagraph.Range.Paragraphs.SpaceBefore = 0;
            oParagraph.Range.Paragraphs.SpaceAfter = 60;
            oParagraph.Range.Text += "Generated with";

            oParagraph.Range.Font.Size = 16;
            oParagraph.Range.Paragraphs.SpaceBefore = 0;
            oParagraph.Range.Paragraphs.SpaceAfter = 0;
            oParagraph.Range.Text += string.Format("{0}", SettingsManager.AssemblyProduct);

            oParagraph.Range.Font.Size = 16;
            oParagraph.Range.Font.Italic = 1;
            oParagraph.Range.Paragraphs.SpaceBefore = 0;
            oParagraph.Range.Paragraphs.SpaceAfter = 0;
            oParagraph.Range.Text += string.Format("Version: {0}", SettingsManager.AssemblyVersion);

            oParagraph.Range.Font.Size = 16;
            oParagraph.Range.Font.Italic = 0;
            oParagraph.Range.Paragraphs.SpaceBefore = 0;
            oParagraph.Range.Paragraphs.SpaceAfter = 0;
            oParagraph.Range.Text += string.Format("{1}", Environment.NewLine, myUrl);

			oParagraph.Range.Font.Size = 16;
			oParagraph.Range.Font.Italic = 0;
			oParagraph.Range.Paragraphs.SpaceBefore = 0;
			oParagraph.Range.Paragraphs.SpaceAfter = 0;
			oParagraph.Range.Text += "";

            oParagraph.Range.Paragraphs.SpaceAfter = 0;
            oParagraph.Range.Paragraphs.SpaceBefore = 0;

            oParagraph.Range.Font.Size = 8;
            // Ends the title paragraph so that later content starts in a paragraph of its own.
            oParagraph.Range.InsertParagraphAfter();
        }

        /// <summary>
        /// Built-in styles are held as boxed objects because Word's style setters take an object.
        /// Heading 1 to 3 are the levels the contents table picks up, and definitions use the same
        /// body-text style as ordinary text.
        /// </summary>
        public object StyleTitle = WdBuiltinStyle.wdStyleTitle;
        public object StyleHeading1 = WdBuiltinStyle.wdStyleHeading1;
        public object StyleHeading2 = WdBuiltinStyle.wdStyleHeading2;
        public object StyleHeading3 = WdBuiltinStyle.wdStyleHeading3;
        public object StyleTableHeading1 = WdBuiltinStyle.wdStyleBookTitle;
        public object StyleText = WdBuiltinStyle.wdStyleBodyText;
        public object StyleDefinition = WdBuiltinStyle.wdStyleBodyText;

        public void ContentTable()
        {
            // Insert Table of Content on page 2
            object oPos;
            object oRange;
            object oTocRange;
            object oPageName;

            // GoTo with wdGoToPage, wdGoToNext and the name "2" moves the selection to page 2, the
            // blank page left by the two breaks after the title.
            oPos = WdGoToItem.wdGoToPage;
            oRange = WdGoToDirection.wdGoToNext;
            oTocRange = null;
            oPageName = "2";
            oWord.Selection.GoTo(ref oPos, ref oRange, ref oTocRange, ref oPageName);

            // Add Table of Content
            oDoc.TablesOfContents.Add(oWord.Selection.Range, ref oMissing, ref oMissing,
                                      ref oMissing, ref oMissing, ref oMissing,
                                      ref oMissing, ref oMissing, ref oMissing,
                                      ref oMissing, ref oMissing, ref oMissing);
        }

        public void SaveAndOpenDoc(IDocSettings doc)
        {
            // The target path is doc.Path combined with doc.FileName; SaveAs gets only this name,
            // so Word chooses the format and other options itself.
            string path = Path.Combine(doc.Path, doc.FileName);
            FileInfo file = new FileInfo(path);
            object fileName = path;

            // Save Doc
            oDoc.SaveAs(ref fileName, ref oMissing, ref oMissing, ref oMissing, ref oMissing,
                        ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing,
                        ref oMissing, ref oMissing, ref oMissing, ref oMissing, ref oMissing);

            // With OpenFile set, Word is made visible and left running with the document open;
            // otherwise the document is closed and Word is quit.
            if (doc.OpenFile)
            {
                oWord.Visible = doc.OpenFile;
            }
            else
            {
                oDoc.Close(ref oMissing, ref oMissing, ref oMissing);
                wApp_Close();
            }
        }

        /// <summary>
        /// //OnApplicationQuit
        /// </summary>
        private void wApp_Close()
        {
            // Quit is told to prompt for unsaved changes; when called from SaveAndOpenDoc, the
            // generated document has already been saved and closed.
            object saveChanges = WdSaveOptions.wdPromptToSaveChanges;
            object originalFormat = System.Reflection.Missing.Value;
            object routeDocument = System.Reflection.Missing.Value;
            oWord.Quit(ref saveChanges, ref originalFormat, ref routeDocument);
        }
    }
}
