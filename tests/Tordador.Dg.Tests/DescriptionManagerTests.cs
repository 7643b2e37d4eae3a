/*
 * Builds an HTML-tagged description document of TestDb through
 * DescriptionManager.StartByDocSettings and checks its text. DocSettings picks the kinds of
 * objects and the schemas. The manager's IsResultSetEnabled and IsDefinitionEnabled add Result Set
 * and Definition sections to routines. Generate points the settings at a random file in the temp
 * folder, reads it back and deletes it.
 */
using System.Collections.Generic;
using System.IO;
using Tordador.Dg.Cfg.Bo;
using Tordador.Dg.MsWord;
using Xunit;

namespace Tordador.Dg.Tests
{
    [Collection("SqlServer")]
    public class DescriptionManagerTests
    {
        [Fact]
        public void DocumentHoldsTheChosenObjectsOfTheChosenSchema()
        {
            var settings = new DocSettings { GenerateTable = true, GenerateStoredProcedure = true, GenerateView = true, FilterSchemas = new List<string> { "dbo" } };
            // The Definition section and the procedure body printed in it come from
            // IsDefinitionEnabled being set.
            string doc = Generate(new DescriptionManager { IsResultSetEnabled = true, IsDefinitionEnabled = true }, settings);

            Assert.Contains("for TestDb", doc);
            Assert.Contains("Database: [TestDb]", doc);
            Assert.Contains("Test database", doc);
            Assert.Contains("Table: [dbo].[Dept]</h2>", doc);
            Assert.Contains("<td>Department number</td>", doc);
            Assert.Contains("<td>int, not null</td>", doc);
            Assert.Contains("Stored Procedure: [dbo].[GetStaff]</h2>", doc);
            Assert.Contains("Definition</h3>", doc);
            Assert.Contains("CREATE PROCEDURE dbo.GetStaff", doc);
            // The dbo filter drops hr.Employee and also vActive, which belongs to hr, even though
            // GenerateView is set; with GenerateSchema off, no Schema section appears.
            Assert.DoesNotContain("[hr].[Employee]", doc);
            Assert.DoesNotContain("View:", doc);
            Assert.DoesNotContain("Schema: [dbo]", doc);
        }

        [Fact]
        public void SectionsOfRoutinesFollowTheirFlags()
        {
            // A new DescriptionManager leaves both section flags off. Without a schema filter, the
            // dbo procedure and the hr function both appear.
            string doc = Generate(new DescriptionManager(), new DocSettings { GenerateStoredProcedure = true, GenerateFunction = true });

            Assert.Contains("Stored Procedure: [dbo].[GetStaff]</h2>", doc);
            Assert.Contains("Function: [hr].[fnByDept]</h2>", doc);
            Assert.Contains("Employees of a department", doc);
            Assert.DoesNotContain("Definition</h3>", doc);
            Assert.DoesNotContain("Result Set</h3>", doc);
        }

        private static string Generate(DescriptionManager manager, DocSettings settings)
        {
            settings.Path = Path.GetTempPath();
            settings.FileName = Path.GetRandomFileName() + ".doc";
            manager.StartByDocSettings(settings);

            string file = Path.Combine(settings.Path, settings.FileName);
            string doc = File.ReadAllText(file);
            File.Delete(file);
            return doc;
        }
    }
}
