/*
 * Turns a SQL Server type name and its length, precision and scale values into declaration text,
 * choosing for each type which of those numbers to show. GetTypeWithLenght holds the mapping and
 * calls CharacterLenghtToString for the variable-length types, where -1 becomes max.
 */
using Tordador.Dg.Bo2.Enum;

namespace Tordador.Dg.Bo2 {
    public static class DbTypeManager {
        private static void Log(string message, string method, string args) {
        }

        public static string GetTypeWithLenght(string DATA_TYPE, 
            int CHARACTER_MAXIMUM_LENGTH, 
            int NUMERIC_PRECISION, 
            int NUMERIC_SCALE, 
            int DATETIME_PRECISION) {
            Log("Call", "GetTypeWithLenght", null);
            // Matching is exact and case-sensitive, so 'INT' or 'Varchar' falls through to null.
            // Only the arguments the chosen type needs are read; the others are ignored.
            switch (DATA_TYPE) {
                case "bigint":
                    // Fixed-size types show the bare name: bigint with any numbers gives 'bigint'.
                    return string.Format("{0}", DATA_TYPE);
                case "binary":
                    // Fixed-length byte and character types show the length as given: binary with
                    // 16 gives 'binary(16)'.
                    return string.Format("{0}({1})", DATA_TYPE, CHARACTER_MAXIMUM_LENGTH);
                case "bit":
                    return string.Format("{0}", DATA_TYPE);
                case "char":
                    return string.Format("{0}({1})", DATA_TYPE, CHARACTER_MAXIMUM_LENGTH);
                case "date":
                    return string.Format("{0}", DATA_TYPE);
                case "datetime":
                    return string.Format("{0}", DATA_TYPE);
                case "datetime2":
                    // Date and time types with fractional seconds show DATETIME_PRECISION:
                    // datetime2 with 7 gives 'datetime2(7)'.
                    return string.Format("{0}({1})", DATA_TYPE, DATETIME_PRECISION);
                case "datetimeoffset":
                    return string.Format("{0}({1})", DATA_TYPE, DATETIME_PRECISION);
                case "decimal":
                    // Exact numerics show precision and scale with no space between them: decimal
                    // with 18 and 2 gives 'decimal(18,2)'.
                    return string.Format("{0}({1},{2})", DATA_TYPE, NUMERIC_PRECISION, NUMERIC_SCALE);
                case "float":
                    return string.Format("{0}", DATA_TYPE);
                case "geography":
                    return string.Format("{0}", DATA_TYPE);
                case "geometry":
                    return string.Format("{0}", DATA_TYPE);
                case "hierarchyid":
                    return string.Format("{0}", DATA_TYPE);
                case "image":
                    return string.Format("{0}", DATA_TYPE);
                case "int":
                    return string.Format("{0}", DATA_TYPE);
                case "money":
                    return string.Format("{0}", DATA_TYPE);
                case "nchar":
                    return string.Format("{0}({1})", DATA_TYPE, CHARACTER_MAXIMUM_LENGTH);
                case "ntext":
                    return string.Format("{0}", DATA_TYPE);
                case "numeric":
                    return string.Format("{0}({1},{2})", DATA_TYPE, NUMERIC_PRECISION, NUMERIC_SCALE);
                case "nvarchar":
                    // Variable-length types pass the length through CharacterLenghtToString, so
                    // nvarchar with -1 gives 'nvarchar(max)' and with 50 gives 'nvarchar(50)'.
                    return string.Format("{0}({1})", DATA_TYPE, CharacterLenghtToString(CHARACTER_MAXIMUM_LENGTH));
                case "real":
                    return string.Format("{0}", DATA_TYPE);
                case "smalldatetime":
                    return string.Format("{0}", DATA_TYPE);
                case "smallint":
                    return string.Format("{0}", DATA_TYPE);
                case "smallmoney":
                    return string.Format("{0}", DATA_TYPE);
                case "sql_variant":
                    return string.Format("{0}", DATA_TYPE);
                case "sysname":
                    return string.Format("{0}", DATA_TYPE);
                case "text":
                    return string.Format("{0}", DATA_TYPE);
                case "time":
                    return string.Format("{0}({1})", DATA_TYPE, DATETIME_PRECISION);
                case "timestamp":
                    return string.Format("{0}", DATA_TYPE);
                case "tinyint":
                    return string.Format("{0}", DATA_TYPE);
                case "uniqueidentifier":
                    return string.Format("{0}", DATA_TYPE);
                case "varbinary":
                    return string.Format("{0}({1})", DATA_TYPE, CharacterLenghtToString(CHARACTER_MAXIMUM_LENGTH));
                case "varchar":
                    return string.Format("{0}({1})", DATA_TYPE, CharacterLenghtToString(CHARACTER_MAXIMUM_LENGTH));
                case "xml":
                    return string.Format("{0}", DATA_TYPE);
            }

            // Any type not listed above, such as a user-defined type name, yields null rather than
            // a fallback text.
            return null;
        }

        /// <summary>
        /// Only -1 maps to max; every other number, including 0 and other negatives, is printed as
        /// it is.
        /// </summary>
        private static string CharacterLenghtToString(int CHARACTER_MAXIMUM_LENGTH) {
            Log("Call", "CharacterLenghtToString", CHARACTER_MAXIMUM_LENGTH.ToString());
            if (CHARACTER_MAXIMUM_LENGTH != -1) {
                return CHARACTER_MAXIMUM_LENGTH.ToString();  
            }
            else {
                return "max";
            }
        }
    }
}
