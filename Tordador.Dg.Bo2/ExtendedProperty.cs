/*
 * Holds one extended property and its three-level address, and writes the T-SQL that reads, adds,
 * updates or drops it. GetDdl combines the pieces: fn_listextendedproperty tests whether the
 * property exists, and the script then calls sp_updateextendedproperty or sp_addextendedproperty,
 * all built from the same quoted arguments. Every argument passes through Quotename, and
 * GetFullName with ConcatenateTypeAndName builds a readable address for the header comment.
 */
using System;

namespace Tordador.Dg.Bo2 {
    public class ExtendedProperty : PropertyBase {
        public string level0_object_type { get; set; }
        public string level0_object_name { get; set; }
        public string level1_object_type { get; set; }
        public string level1_object_name { get; set; }
        public string level2_object_type { get; set; }
        public string level2_object_name { get; set; }
        public bool IsBadSave { get; set; }
        
        /// <summary>
        /// Copies only the name, value and address; OldName, IsEdited and IsBadSave start at their
        /// defaults on the copy.
        /// </summary>
        public ExtendedProperty Clone() {
            return new ExtendedProperty {
                Name             = this.Name,
                Value            = this.Value,
                level0_object_type = this.level0_object_type,
                level0_object_name = this.level0_object_name,
                level1_object_type = this.level1_object_type,
                level1_object_name = this.level1_object_name,
                level2_object_type = this.level2_object_type,
                level2_object_name = this.level2_object_name
            };
        }
        /// <summary>
        /// For a column with Value set, the output is a dashed header naming the time, the property
        /// and the address. It is followed by IF EXISTS(SELECT * FROM fn_listextendedproperty(...))
        /// with an update branch and ELSE with an add branch, each wrapped in BEGIN/END, and it
        /// ends with GO.
        /// </summary>
        public string GetDdl() {
            // GetFullName always holds at least its two separating spaces, so a length above 2
            // means some level names something, and ' for ' is added.
            var comment = string.Format("-- {0} {3}{4}{2}{1}",
                DateTime.Now.ToString(),
                "\r\n",
                this.GetFullName(),
                this.Name,
                this.GetFullName().Length > 2 ? " for " : string.Empty);

            // The dashed rule matches the header line's length, which includes its trailing line
            // break.
            var breaker = new string(c: '-', count: comment.Length);
            comment = string.Format(format: "{0}\r\n{1}{0}\r\n",
                arg0: breaker,
                arg1: comment);
            // A null or empty Value makes GetDdl return no script at all.
            if (string.IsNullOrEmpty(Value)) {
                return string.Empty;
            }
            return string.Format("{7}IF EXISTS(SELECT * FROM {0}){1}{2}{1}{6}EXEC {4}{1}{3}{1}ELSE{1}{2}{1}{6}EXEC {5}{1}{3}{1}GO",
                this.fn_listextendedproperty(),
                "\r\n",
                "BEGIN",
                "END",
                this.sp_updateextendedproperty(),
                this.sp_addextendedproperty(),
                "    ",
                comment);
        }
        public string fn_listextendedproperty() {
            return string.Format(format: "fn_listextendedproperty({0})",
                arg0: GetSelectParam());
        }
        public string sp_dropextendedproperty() {
            return string.Format(format: "sp_dropextendedproperty {0}",
                arg0: GetGetterParam());
        }
        public string sp_addextendedproperty() {
            return string.Format(format: "sp_addextendedproperty {0}",
                arg0: GetSetterParam());
        }
        public string sp_updateextendedproperty() {
            return string.Format(format: "sp_updateextendedproperty {0}",
                arg0: GetSetterParam());
        }

        private string GetSetterParam() {
            return string.Format(format: "@name = {0}, @value = {1}, {2}",
                arg0: Quotename(this.Name),
                arg1: Quotename(this.Value),
                arg2: this.GetLevelParam());
        }
        /// <summary>
        /// Used by the drop call, which needs no value.
        /// </summary>
        private string GetGetterParam() {
            return string.Format(format: "@name = {0}, {1}",
                arg0: Quotename(this.Name),
                arg1: this.GetLevelParam());
        }
        private string GetLevelParam() {
            return string.Format(
                "@level0type = {0}, @level0name = {1}, @level1type = {2}, @level1name = {3}, @level2type = {4}, @level2name = {5}",
                Quotename(this.level0_object_type),
                Quotename(this.level0_object_name),
                Quotename(this.level1_object_type),
                Quotename(this.level1_object_name),
                Quotename(this.level2_object_type),
                Quotename(this.level2_object_name));
        }
        /// <summary>
        /// Positional arguments for the table function: the name first, then the three type/name
        /// pairs.
        /// </summary>
        private string GetSelectParam() {
            return string.Format("{0}, {1}, {2}, {3}, {4}, {5}, {6}",
                Quotename(this.Name),
                Quotename(this.level0_object_type),
                Quotename(this.level0_object_name),
                Quotename(this.level1_object_type),
                Quotename(this.level1_object_name),
                Quotename(this.level2_object_type),
                Quotename(this.level2_object_name));
        }
        private string GetFullName() {
            return string.Format(format: "{0} {1} {2}",
                arg0: ConcatenateTypeAndName(this.level0_object_type, this.level0_object_name),
                arg1: ConcatenateTypeAndName(this.level1_object_type, this.level1_object_name),
                arg2: ConcatenateTypeAndName(this.level2_object_type, this.level2_object_name));
        }
        /// <summary>
        /// Treats 'default', 'null' and empty as missing. Both parts give 'SCHEMA = dbo;', a single
        /// part gives that part plus ';', and none gives an empty string. A column therefore reads
        /// 'SCHEMA = dbo; TABLE = Orders; COLUMN = Id;'.
        /// </summary>
        private static string ConcatenateTypeAndName(string type, string name) {
            if (type == "default" || type == "null" || string.IsNullOrEmpty(value: type)) {
                type = string.Empty;
            }
            if (name == "default" || name == "null" || string.IsNullOrEmpty(value: name)) {
                name = string.Empty;
            }
            if (!string.IsNullOrEmpty(value: type) && !string.IsNullOrEmpty(value: name)) {
                return string.Format(format: "{0} = {1};",
                    arg0: type,
                    arg1: name);
            }
            if (!string.IsNullOrEmpty(value: type) || !string.IsNullOrEmpty(value: name)) {
                return string.Format(format: "{0}{1};",
                    arg0: type,
                    arg1: name);
            }
            return string.Empty;
        }
        /// <summary>
        /// The exact text 'default' passes through unquoted and becomes the T-SQL DEFAULT keyword.
        /// Everything else becomes a Unicode literal with its single quotes doubled, and null
        /// becomes N''.
        /// </summary>
        private static string Quotename(string value) {
            return value == "default" ? value : "N'" + (value ?? string.Empty).Replace(oldValue: "'", newValue: "''") + "'";
        }
    }
}
