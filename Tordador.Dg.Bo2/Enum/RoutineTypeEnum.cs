/*
 * Routine kind that RoutineTypeConverter turns into address and query text.
 */
namespace Tordador.Dg.Bo2.Enum {
    public enum RoutineTypeEnum {
        StoredProcedure,
        TableFunction,
        InlineFunction,
        SclarFunction,
    }
}
