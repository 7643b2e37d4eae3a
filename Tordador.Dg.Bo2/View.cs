/*
 * View object: TableType View gives 'VIEW' as the level1 type in TableBase's address.
 */
using Tordador.Dg.Bo2.Enum;

namespace Tordador.Dg.Bo2 {
    public class View : TableBase {
        public View() {
            this.DefaulEpName = Description;
            this.Type = DatabaseObjectDescTypeEnum.View;
        }
        public override TableTypeEnum TableType { get { return TableTypeEnum.View; } }
    }
}
