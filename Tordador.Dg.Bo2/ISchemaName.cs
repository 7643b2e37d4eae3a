/*
 * Lets code read and set a schema name without knowing the object's class; TableBase implements
 * it.
 */
namespace Tordador.Dg.Bo2 {
    public interface ISchemaName {
        string SchemaName { get; set; }
    }
}
