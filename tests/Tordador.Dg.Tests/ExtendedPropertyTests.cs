/*
 * Checks the DDL that ExtendedProperty.GetDdl builds and how ExtendedPropertyManager joins
 * property values for display. Each DDL test initializes its owner's base property, clones it and
 * sets a name and value, so the script carries the owner's schema, table and column levels.
 */
using System.Collections.Generic;
using Tordador.Dg.Bll;
using Tordador.Dg.Bo2;
using Xunit;

namespace Tordador.Dg.Tests
{
    public class ExtendedPropertyTests
    {
        [Fact]
        public void GetDdlQuotesTheAddressAndLeavesDefaultBare()
        {
            // The apostrophe in the table name checks that the fn_listextendedproperty and
            // procedure calls double it to O''Hara, while the header line keeps it single.
            var column = new Column { TableSchema = "dbo", TableName = "O'Hara", Name = "Id" };
            // InitializeBaseEp is called before BaseEp is read, and the clone carries the column's
            // three levels into the script.
            column.InitializeBaseEp();
            ExtendedProperty ep = column.BaseEp.Clone();
            ep.Name = "MS_Description";
            ep.Value = "It's the key";

            string ddl = ep.GetDdl();

            Assert.Contains(" MS_Description for SCHEMA = dbo; TABLE = O'Hara; COLUMN = Id;\r\n", ddl);
            Assert.Contains("IF EXISTS(SELECT * FROM fn_listextendedproperty(N'MS_Description', N'SCHEMA', N'dbo', N'TABLE', N'O''Hara', N'COLUMN', N'Id'))", ddl);
            Assert.Contains("EXEC sp_updateextendedproperty @name = N'MS_Description', @value = N'It''s the key', @level0type = N'SCHEMA'", ddl);
            // The script updates the property when it already exists and adds it otherwise, with
            // the quote in the value doubled in both branches.
            Assert.Contains("ELSE\r\nBEGIN\r\n    EXEC sp_addextendedproperty @name = N'MS_Description', @value = N'It''s the key'", ddl);
            Assert.EndsWith("END\r\nGO", ddl);
        }

        [Fact]
        public void GetDdlOfTheDatabasePassesDefaultForEveryLevel()
        {
            var db = new Database { Name = "Sales" };
            db.InitializeBaseEp();
            ExtendedProperty ep = db.BaseEp.Clone();
            ep.Name = "Description";
            ep.Value = "x";

            // A database-level property has no owner levels, so all six level arguments are the
            // keyword default rather than quoted strings.
            Assert.Contains("fn_listextendedproperty(N'Description', default, default, default, default, default, default)", ep.GetDdl());
        }

        [Fact]
        public void EmptyValueGivesNoScript()
        {
            var ep = new ExtendedProperty { Name = "Description", Value = "" };
            Assert.Equal(string.Empty, ep.GetDdl());
        }

        [Fact]
        public void GetAllExtendedPropertiesJoinsNonEmptyValues()
        {
            var table = new Table { ExtendedProperties = new List<ExtendedProperty>
            {
                new ExtendedProperty { Value = "" }, new ExtendedProperty { Value = "x" }, new ExtendedProperty { Value = "y" }
            } };
            // Empty values are skipped and the rest are joined with CRLF, so "", "x", "y" give
            // "x\r\ny".
            Assert.Equal("x\r\ny", ExtendedPropertyManager.GetAllExtendedProperties(table));

            table.ExtendedProperties = new List<ExtendedProperty> { new ExtendedProperty { Value = null } };
            // A list whose only value is null gives the HTML placeholder &nbsp, while a null list
            // gives an empty string.
            Assert.Equal("&nbsp", ExtendedPropertyManager.GetAllExtendedProperties(table));

            table.ExtendedProperties = null;
            Assert.Equal(string.Empty, ExtendedPropertyManager.GetAllExtendedProperties(table));
        }
    }
}
