/*
 * Runs DdlGenerator.GenerateDdl with chosen DocSettings and checks the script it writes. Each kind
 * flag adds the extended properties of that kind of object. Each property is tested with
 * fn_listextendedproperty and added with sp_addextendedproperty, closing with END and GO.
 * FilterSchemas keeps only objects of the listed schemas. Generate writes to a random file in the
 * temp folder and deletes it after reading.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Tordador.Dg.Bll;
using Tordador.Dg.Cfg.Bo;
using Xunit;

namespace Tordador.Dg.Tests
{
    [Collection("SqlServer")]
    public class DdlGeneratorTests
    {
        [Fact]
        public void ScriptHoldsThePropertiesOfTheChosenKinds()
        {
            string script = Generate(new DocSettings { GenerateTable = true, GenerateStoredProcedure = true });

            Assert.Contains("IF EXISTS(SELECT * FROM fn_listextendedproperty(N'Description', default, default, default, default, default, default))", script);
            // Levels an object does not use are written as default, so a table property stops at
            // level 1 while the column property below names COLUMN at level 2.
            Assert.Contains("EXEC sp_addextendedproperty @name = N'Description', @value = N'Departments', @level0type = N'SCHEMA', @level0name = N'dbo', @level1type = N'TABLE', @level1name = N'Dept', @level2type = default, @level2name = default\r\nEND\r\nGO", script);
            Assert.Contains("@value = N'Department of the employee', @level0type = N'SCHEMA', @level0name = N'hr', @level1type = N'TABLE', @level1name = N'Employee', @level2type = N'COLUMN', @level2name = N'DeptId'", script);
            Assert.Contains("@level2type = N'INDEX', @level2name = N'IX_Employee_DeptId'", script);
            Assert.Contains("@level2type = N'TRIGGER', @level2name = N'TR_Employee'", script);
            Assert.Contains("@level1type = N'PROCEDURE', @level1name = N'GetStaff'", script);
            // Schema and role texts, and any VIEW or FUNCTION level, must not appear, because
            // their flags are off.
            Assert.DoesNotContain("N'Default schema'", script);
            Assert.DoesNotContain("N'All staff'", script);
            Assert.DoesNotContain("N'VIEW'", script);
            Assert.DoesNotContain("N'FUNCTION'", script);
        }

        [Fact]
        public void SchemaFilterKeepsOnlyItsSchemas()
        {
            string script = Generate(new DocSettings { GenerateSchema = true, GenerateTable = true, GenerateView = true, GenerateFunction = true, FilterSchemas = new List<string> { "hr" } });

            // With only hr kept, the property of the hr schema itself appears, along with the
            // view, function and table in that schema.
            Assert.Contains("@value = N'People', @level0type = N'SCHEMA', @level0name = N'hr', @level1type = default", script);
            Assert.Contains("@level1type = N'VIEW', @level1name = N'vActive'", script);
            Assert.Contains("@level1type = N'FUNCTION', @level1name = N'fnByDept'", script);
            Assert.Contains("@level1name = N'Employee'", script);
            // No text names dbo, so every object of that schema is dropped, its schema property
            // included.
            Assert.DoesNotContain("N'dbo'", script);
        }

        private static string Generate(DocSettings settings)
        {
            settings.Path = Path.GetTempPath();
            settings.FileName = Path.GetRandomFileName() + ".sql";
            new DdlGenerator().GenerateDdl(settings);

            string file = Path.Combine(settings.Path, settings.FileName);
            // Reads the file as UTF-16, the encoding these tests expect the generator to write.
            string script = File.ReadAllText(file, Encoding.Unicode);
            File.Delete(file);
            return script;
        }
    }
}
