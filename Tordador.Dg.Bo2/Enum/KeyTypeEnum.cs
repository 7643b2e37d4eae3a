/*
 * Kind of table key, held in Key.KeyType.
 */
namespace Tordador.Dg.Bo2.Enum {
    public enum KeyTypeEnum {
        PK,
        UQ,
        F,
    }
}
