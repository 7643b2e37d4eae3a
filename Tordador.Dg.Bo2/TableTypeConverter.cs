/*
 * Extension methods that turn a TableTypeEnum into text. ToUiString gives the table-type words,
 * and AllObjectTypeToUiString gives an object code taken from a DatabaseObjectTypeEnum member
 * name.
 */
using Tordador.Dg.Bo2.Enum;

namespace Tordador.Dg.Bo2 {
    public static class TableTypeConverter {
        private const string BaseTable = "BASE TABLE";
        private const string View = "VIEW";

        private static void Log(string message, string method, string args) {
        }

        /// <summary>
        /// SystemView and Routine have no entry here and give null.
        /// </summary>
        public static string ToUiString(this TableTypeEnum tableType) {
            Log("Call", "ToUiString", tableType.ToString());
            switch (tableType) {
                case TableTypeEnum.Table:
                    return BaseTable;
                case TableTypeEnum.View:
                    return TableTypeConverter.View;
                default:
                    return null;
            }
        }
        /// <summary>
        /// Returns the enum member's name, so Table gives 'U' and both view kinds give 'V'; Routine
        /// gives null.
        /// </summary>
        public static string AllObjectTypeToUiString(this TableTypeEnum tableType) {
            Log("Call", "ToUiString", tableType.ToString());
            switch (tableType) {
                case TableTypeEnum.Table:
                    return DatabaseObjectTypeEnum.U.ToString();
                case TableTypeEnum.View:
                case TableTypeEnum.SystemView:
                    return DatabaseObjectTypeEnum.V.ToString();
                default:
                    return null;
            }
        }
    }
}
