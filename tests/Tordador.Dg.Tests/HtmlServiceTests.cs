/*
 * Builds a table in memory, with no database, and checks the HTML that
 * HtmlService.GetTableOverview renders for it: the heading, the table's extended properties and
 * one row per column.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Tordador.Dg.Bll;
using Tordador.Dg.Bo2;
using Xunit;

namespace Tordador.Dg.Tests
{
    public class HtmlServiceTests
    {
        [Fact]
        public void TablePageShowsColumnsWithKeysTypesAndDescriptions()
        {
            // Id sets both key flags, so its key cell reads "PK,FK", and its MS_Description value
            // fills the description cell.
            var id = new Column { Name = "Id", DataTypeWithLenght = "int", IsPrimaryKeyColumn = true, IsForeignKeyColumn = true, IsExtendedPropertiesLoaded = true,
                ExtendedProperties = new List<ExtendedProperty> { new ExtendedProperty { Name = "MS_Description", Value = "Order id" } } };
            // Note has no keys and no properties, so its key and description cells both show
            // &nbsp, and IsNullable makes its type cell "nvarchar(max), null".
            var note = new Column { Name = "Note", DataTypeWithLenght = "nvarchar(max)", IsNullable = true, IsExtendedPropertiesLoaded = true,
                ExtendedProperties = new List<ExtendedProperty>() };
            var table = new Table { SchemaName = "dbo", Name = "Orders",
                ExtendedProperties = new List<ExtendedProperty> { new ExtendedProperty { Name = "Description", Value = "All orders" } },
                Columns = new ObservableCollection<IDatabaseObject> { id, note } };

            string html = HtmlService.GetTableOverview(table);

            Assert.Contains("<h4>Overview for the Table <i>dbo.Orders</i></h4>", html);
            Assert.Contains("<h5>Extended Properties</h5>", html);
            Assert.Contains("<tr><td>Description</td><td>All orders</td></tr>", html);
            Assert.Contains("<tr><td>PK,FK</td><td>Id</td><td>int, not null</td><td>Order id</td></tr>", html);
            Assert.Contains("<tr><td>&nbsp</td><td>Note</td><td>nvarchar(max), null</td><td>&nbsp</td></tr>", html);
            // The table has no indexes, so the Indexes heading is left out.
            Assert.DoesNotContain("<h5>Indexes</h5>", html);
        }
    }
}
