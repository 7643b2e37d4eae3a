/*
 * Declares a table of one header row and body rows; ToString returns its markup.
 */
using System.Collections.Generic;

namespace Tordador.Dg.Html
{
    public interface ITable
    {
        IRow Header
        {
            get;
            set;
        }

        List<IRow> Rows
        {
            get;
            set;
        }

        string ToString();
    }
}
