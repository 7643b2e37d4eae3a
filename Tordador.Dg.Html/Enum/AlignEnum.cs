/*
 * Lists the alignment choices taken by the body's heading and paragraph methods.
 */
using System;

namespace Tordador.Dg.Html.Enum
{
    public enum AlignEnum
    {
        left,
        center,
        right,
        justify
    }
}
