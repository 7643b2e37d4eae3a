/*
 * Declares a table cell with text, attribute text and its td markup.
 */
namespace Tordador.Dg.Html
{
    public interface ICell
    {
        string Text
        {
            get;
            set;
        }

        string Style
        {
            get;
            set;
        }

        string ToString();
    }
}
