/*
 * Plain stand-in for Microsoft Word's interop types (Microsoft.Office.Interop.Word), written from
 * the calls Tordador.Dg.MsWord makes; it is not Office's interop assembly and starts no Word. The
 * application only holds its open documents, a Visible flag and the selection, a collapsed
 * position in the active (most recently added) document that GoTo can move to the start of a page.
 */
using System;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Word
{
    public interface _Application
    {
        Documents Documents { get; }
        Selection Selection { get; }
        bool Visible { get; set; }
        void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
    }

    public class Application : _Application
    {
        public Application()
        {
            Documents = new Documents();
            Selection = new Selection(Documents);
        }

        public Documents Documents { get; private set; }
        public Selection Selection { get; private set; }

        /// <summary>
        /// Only stored; there is no window to show.
        /// </summary>
        public bool Visible { get; set; }

        /// <summary>
        /// Nothing is prompted or saved, whatever SaveChanges says: documents still open are just
        /// released.
        /// </summary>
        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            object missing = System.Reflection.Missing.Value;
            while (Documents.Items.Count > 0)
            {
                Documents.Items[0].Close(ref missing, ref missing, ref missing);
            }
            Visible = false;
        }
    }

    public class Documents
    {
        internal readonly List<Document> Items = new List<Document>();

        /// <summary>
        /// Always a new blank document; the template and other arguments are not looked at.
        /// </summary>
        public Document Add(ref object Template, ref object NewTemplate, ref object DocumentType, ref object Visible)
        {
            Document doc = new Document(this);
            Items.Add(doc);
            return doc;
        }

        internal Document Active
        {
            get
            {
                if (Items.Count == 0)
                {
                    throw new InvalidOperationException("No document is open.");
                }
                return Items[Items.Count - 1];
            }
        }
    }

    public class Selection
    {
        private readonly Documents documents;
        private Range position;

        internal Selection(Documents documents) => this.documents = documents;

        /// <summary>
        /// Collapsed; it starts at the beginning of the active document.
        /// </summary>
        public Range Range
        {
            get
            {
                Document doc = documents.Active;
                if (position == null || position.Doc != doc)
                {
                    position = doc.PageStart(1);
                }
                return position;
            }
        }

        /// <summary>
        /// Only pages: the selection moves to the start of the page numbered by Name, or else by
        /// Count (Which is not looked at). Pages are counted by page breaks, so page 2 starts right
        /// after the first break; a page past the last one gives the start of the last page.
        /// </summary>
        public Range GoTo(ref object What, ref object Which, ref object Count, ref object Name)
        {
            if (!(What is WdGoToItem) || (WdGoToItem)What != WdGoToItem.wdGoToPage)
            {
                throw new NotSupportedException("The stand-in goes to pages only.");
            }
            int page;
            if (!int.TryParse(Name as string, out page))
            {
                page = Count is int ? (int)Count : 1;
            }
            position = documents.Active.PageStart(page);
            return position;
        }
    }
}
