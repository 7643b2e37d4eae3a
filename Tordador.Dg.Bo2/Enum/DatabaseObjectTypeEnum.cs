/*
 * Object codes whose member names are used as text, as TableTypeConverter does for U and V.
 */
namespace Tordador.Dg.Bo2.Enum
{
    public enum DatabaseObjectTypeEnum {
        AF,
        C,
        D,
        F,
        FN,
        FS,
       FT, 
        IF,
        IT,
        P,
        PC,
        PG,
        PK,
        R,
        RF,
       S, 
       SN, 
       SQ, 
       TA, 
       TF, 
       TR,
       TT,
       U,
       UQ,
       V, 
       X,
    }
}
