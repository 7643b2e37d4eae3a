/*
 * Principal kind held in PrincipalBase.PrincipalType; Role sets R.
 */
namespace Tordador.Dg.Bo2.Enum {
    public enum PrincipalTypeEnum {
        S,
        U,
        G,
        A,
        R,
        C,
        K
    }
}
