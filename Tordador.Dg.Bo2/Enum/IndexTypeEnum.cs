/*
 * Storage kind of an index, held in Index.IndexType.
 */
namespace Tordador.Dg.Bo2.Enum {
    public enum IndexTypeEnum {
        Heap,
        Clustered,
        Nonclustered
    }
}
