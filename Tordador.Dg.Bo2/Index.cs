/*
 * Index modelled as a ConstraintBase, so its property is addressed at the CONSTRAINT level under
 * its table.
 */
using Tordador.Dg.Bo2.Enum;

namespace Tordador.Dg.Bo2 {
    public class Index : ConstraintBase {
        public IndexTypeEnum IndexType { get; set; }
        public bool IsUnique { get; set; }
        public Index() {
            this.DefaulEpName = Description;
            this.Type = DatabaseObjectDescTypeEnum.Index;
        }
    }
}
