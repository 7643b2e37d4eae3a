/*
 * Describes one routine parameter: its type, size, default value and output direction, with the
 * display text kept in DataTypeWithLenght. Its BaseEp is a bare ExtendedProperty with every level
 * null, so each level would be quoted as N'' if it were scripted.
 */
using Tordador.Dg.Bo2.Enum;

namespace Tordador.Dg.Bo2 {
    public class Parameter : DatabaseObjectBase {
        public string DataType { get; set; }
        public string SystemType { get; set; }
        public int Length { get; set; }
        public int NumericPrecision { get; set; }
        public int NumericScale { get; set; }
        public bool HasDefaultValue { get; set; }
        public string DefaultValue { get; set; }
        public bool IsOutputParameter { get; set; }
        public string DataTypeWithLenght { get; set; }
        public Parameter() {
            this.DefaulEpName = Description;
            this.Type = DatabaseObjectDescTypeEnum.Parameter;
        }
        public override void InitializeBaseEp() {
            this.BaseEp = new ExtendedProperty();
        }
    }
}
