/*
 * Declares the body contract: Add methods that append headings h1 to h6, paragraphs, tables and
 * line breaks, with an alignment value for headings and paragraphs, and ToString that returns the
 * body markup.
 */
using Tordador.Dg.Html.Enum;

namespace Tordador.Dg.Html
{
    public interface IBody
    {
        string Text
        {
            get;
            set;
        }

        void AddH1(string header1, AlignEnum align);
        void AddH2(string header2, AlignEnum align);
        void AddH3(string header3, AlignEnum align);
        void AddH4(string header4, AlignEnum align);
        void AddH5(string header5, AlignEnum align);
        void AddH6(string header6, AlignEnum align);
        void AddParagraph(string paragraph, AlignEnum aligne);
        void AddTable(ITable table);
        void AddBr();

        string ToString();
    }
}
