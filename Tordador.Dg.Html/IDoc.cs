/*
 * Declares a full page made of doctype text, head and body, rendered together through ToString.
 */
namespace Tordador.Dg.Html
{
    public interface IDoc
    {
        string Doctype
        {
            get;
            set;
        }

        IHead Head
        {
            get;
            set;
        }

        IBody Body
        {
            get;
            set;
        }

        string ToString();
    }
}
