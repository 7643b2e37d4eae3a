/*
 * User table: TableType Table becomes 'BASE TABLE', which TableBase rewrites to TABLE in the
 * property address.
 */
using Tordador.Dg.Bo2.Enum;

namespace Tordador.Dg.Bo2 {
    public class Table : TableBase {
        public Table() {
            this.DefaulEpName = Description;
            this.Type = DatabaseObjectDescTypeEnum.Table;
        }
        public override TableTypeEnum TableType { get { return TableTypeEnum.Table; } }
    }
}
