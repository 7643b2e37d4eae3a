/*
 * Kind of each modelled object, stored in Type. Default is zero, so any object whose constructor
 * never sets Type, such as PrincipalBase, reads as Default.
 */
namespace Tordador.Dg.Bo2.Enum {
    public enum DatabaseObjectDescTypeEnum {
        Default,
        Server,
        Database,
        SystemDatabase,
        Schema,
        Role,
        User,
        Table,
        SystemTable,
        Column,
        Index,
        Key,
        Trigger,
        View,
        SystemView,
        Parameter,
        StoredProcedure,
        SystemStoredProcedure,
        TableValuedFunction,
        SystemTableValuedFunction,
        ScalarFunction,
        SystemScalarFunction,
        AggregateFunction,
        ForeignKey,
        SpatialIndex,
        Alias,
        PermissionClass,
        Rule,
        Statistic,
        Constraint,
        UserType,
        XmlSchema,
        Dummy
    }
}
