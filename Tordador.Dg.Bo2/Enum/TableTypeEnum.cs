/*
 * Kind of TableBase object, mapped to text by TableTypeConverter.
 */
namespace Tordador.Dg.Bo2.Enum {
    public enum TableTypeEnum {
        Table,
        View,
        SystemView,
        Routine
    }
}
