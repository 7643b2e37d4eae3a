/*
 * Table column with its type, size, nullability and key flags. Unlike the other objects, its
 * default property name is MS_Description. InitializeBaseEp copies TableSchema, TableName and Name
 * into a SCHEMA, TABLE, COLUMN address, so those must be set first.
 */
using System;
using Tordador.Dg.Bo2.Enum;

namespace Tordador.Dg.Bo2 {
    public class Column : DatabaseObjectBase {
        public string TableSchema { get; set; }
        public string TableName { get; set; }
        public string OrdinalPosition { get; set; }
        public bool IsNullable { get; set; }
        public string DataType { get; set; }
        public string DataTypeWithLenght { get; set; }
        public int CharacterMaximunLength { get; set; }
        public int NumericPrecision { get; set; }
        public int NumericScale { get; set; }
        public int DatetimePrecision { get; set; }
        public string ConstraintType { get; set; }
        public bool IsPrimaryKeyColumn { get; set; }
        public bool IsForeignKeyColumn { get; set; }

        public string PrimaryKey = "PRIMARY_KEY_CONSTRAINT";
        public string ForeignKey = "FOREIGN_KEY_CONSTRAINT";

        public Column() {
            this.DefaulEpName = MsDescription;
            this.Type = DatabaseObjectDescTypeEnum.Column;
        }
        /// <summary>
        /// Example: column Id of dbo.Orders gives SCHEMA dbo, TABLE Orders, COLUMN Id. Name stays
        /// 'default', which Quotename emits as the bare DEFAULT keyword.
        /// </summary>
        public override void InitializeBaseEp() {
            this.BaseEp = new ExtendedProperty();
            this.BaseEp.Name = "default";
            this.BaseEp.level0_object_type = "SCHEMA";
            this.BaseEp.level0_object_name = this.TableSchema;
            this.BaseEp.level1_object_type = "TABLE";
            this.BaseEp.level1_object_name = this.TableName;
            this.BaseEp.level2_object_type = "COLUMN";
            this.BaseEp.level2_object_name = this.Name;
        }
    }
}
