/*
 * Declares a table row as a list of cells with rendered markup.
 */
using System.Collections.Generic;

namespace Tordador.Dg.Html
{
    public interface IRow
    {
        List<ICell> Cells
        {
            get;
            set;
        }

        string ToString();
    }
}
