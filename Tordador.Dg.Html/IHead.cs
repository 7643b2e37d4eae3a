/*
 * Declares the head of a page as seven string parts, from title to object, that an implementation
 * renders into head markup when ToString is called.
 */
namespace Tordador.Dg.Html
{
    public interface IHead
    {
        string Title
        {
            get;
            set;
        }

        string Meta
        {
            get;
            set;
        }

        string Base
        {
            get;
            set;
        }

        string Link
        {
            get;
            set;
        }

        string Script
        {
            get;
            set;
        }

        string Style
        {
            get;
            set;
        }

        string Object
        {
            get;
            set;
        }

        string ToString();
    }
}
