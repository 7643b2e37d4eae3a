/*
 * Plain stand-in for Microsoft Word's interop types (Microsoft.Office.Interop.Word), written from
 * the calls Tordador.Dg.MsWord makes; it is not Office's interop assembly and starts no Word. These
 * are the enumerations those calls use, with only the members used and Word's documented values.
 */
namespace Microsoft.Office.Interop.Word
{
    public enum WdBreakType
    {
        wdPageBreak = 7
    }

    public enum WdBuiltinStyle
    {
        wdStyleNormal = -1,
        wdStyleHeading1 = -2,
        wdStyleHeading2 = -3,
        wdStyleHeading3 = -4,
        wdStyleTitle = -63,
        wdStyleBodyText = -67,
        wdStyleBookTitle = -265
    }

    public enum WdGoToItem
    {
        wdGoToPage = 1
    }

    public enum WdGoToDirection
    {
        wdGoToNext = 2
    }

    public enum WdSaveOptions
    {
        wdDoNotSaveChanges = 0,
        wdSaveChanges = -1,
        wdPromptToSaveChanges = -2
    }
}
