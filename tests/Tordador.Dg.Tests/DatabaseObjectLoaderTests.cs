/*
 * Loads the test database through DatabaseObjectLoader and checks what each level of the tree
 * receives: the server's user and system databases, the database's folders of objects, then the
 * columns, indexes, keys, triggers and parameters of single objects. Most tests call LoadDatabase
 * and Find, imported statically from SqlServerFixture, and then call Load on one object found by
 * name to read its details. Load skips an object whose IsLoaded is set. The sample and row-count
 * helpers run their own statements against a named schema and table.
 */
using System.Linq;
using Tordador.Dg.Bll;
using Tordador.Dg.Bo2;
using Tordador.Dg.Bo2.Enum;
using Xunit;
using static Tordador.Dg.Tests.SqlServerFixture;

namespace Tordador.Dg.Tests
{
    /// <summary>
    /// Joining the "SqlServer" collection shares the fixture's database with the other test classes
    /// and keeps them from running in parallel.
    /// </summary>
    [Collection("SqlServer")]
    public class DatabaseObjectLoaderTests
    {
        [Fact]
        public void ServerLoadsUserAndSystemDatabases()
        {
            var server = new Server();
            DatabaseObjectLoader.Load(server);

            // TestDb is the only user database, and system databases go to a separate list in name
            // order.
            Assert.Equal(new[] { "TestDb" }, server.Databases.Select(d => d.Name));
            Assert.Equal(new[] { "master", "model", "msdb", "tempdb" }, server.SystemDatabases.Select(d => d.Name));
        }

        [Fact]
        public void DatabaseLoadsTheFoldersOfTheTree()
        {
            Database db = LoadDatabase();

            Assert.Equal(new[] { "dbo", "hr" }, db.Schemas.Select(o => o.Name));
            Assert.Equal(new[] { "Staff" }, db.Roles.Select(o => o.Name));
            // sysLog is kept out of Tables and lands in SystemTables; the table named Odd]Name
            // shows a closing bracket in a name comes through as it stands.
            Assert.Equal(new[] { "dbo.Dept", "dbo.Odd]Name", "hr.Employee" }, db.Tables.Cast<TableBase>().Select(t => t.SchemaName + "." + t.Name));
            Assert.Equal(new[] { "sysLog" }, db.SystemTables.Select(o => o.Name));
            Assert.Equal(new[] { "vActive" }, db.Views.Select(o => o.Name));
            // The view's definition text is already present after the database load, before any
            // Load of the view itself.
            Assert.Contains("SELECT Id, Note", db.Views[0].Definition);
            Assert.Equal(new[] { "GetStaff" }, db.Procedures.Select(o => o.Name));
            Assert.Equal(new[] { "sp_internal" }, db.SystemProcedures.Select(o => o.Name));
            Assert.Equal(new[] { "fnByDept" }, db.Functions.Select(o => o.Name));
            Assert.Equal(new[] { "fnCount" }, db.ScalarFunctions.Select(o => o.Name));
            Assert.Equal("Test database", db.ExtendedProperties.Single().Value);
            Assert.True(db.IsLoaded);
        }

        [Fact]
        public void TableLoadsColumnsIndexesKeysAndTriggers()
        {
            Table employee = Find<Table>(LoadDatabase().Tables, "Employee");
            DatabaseObjectLoader.Load(employee);

            var columns = employee.Columns.Cast<Column>().ToList();
            // Type text takes the declaration form: precision and scale for decimal, (max) for a
            // max-length nvarchar, and no size for int or bit.
            Assert.Equal(new[] { "int", "int", "decimal(10,2)", "nvarchar(max)", "bit" }, columns.Select(c => c.DataTypeWithLenght));
            Assert.True(columns[0].IsPrimaryKeyColumn);
            Assert.False(columns[0].IsForeignKeyColumn);
            // Column 1 (DeptId) is the foreign key column and is not nullable, while column 3
            // accepts nulls.
            Assert.True(columns[1].IsForeignKeyColumn);
            Assert.False(columns[1].IsNullable);
            Assert.True(columns[3].IsNullable);

            var indexes = employee.Indexes.Cast<Index>().ToDictionary(i => i.Name);
            Assert.Equal(IndexTypeEnum.Nonclustered, indexes["IX_Employee_DeptId"].IndexType);
            // The index's BaseEp names INDEX as the level-2 object type, the form
            // sp_addextendedproperty uses for index properties.
            Assert.Equal("INDEX", indexes["IX_Employee_DeptId"].BaseEp.level2_object_type);
            Assert.Equal(IndexTypeEnum.Clustered, indexes["PK_Employee"].IndexType);
            Assert.True(indexes["PK_Employee"].IsUnique);

            var keys = employee.Keys.Cast<Key>().ToDictionary(k => k.Name, k => k.KeyType);
            Assert.Equal(KeyTypeEnum.F, keys["FK_Employee_Dept"]);
            Assert.Equal(KeyTypeEnum.PK, keys["PK_Employee"]);
            // Dept is loaded on its own because the unique constraint UQ_Dept_Name belongs to it,
            // not to Employee.
            Assert.Equal(KeyTypeEnum.UQ, Find<Key>(LoadTable("Dept").Keys, "UQ_Dept_Name").KeyType);

            Assert.Equal("TR_Employee", employee.Triggers.Single().Name);
            Assert.Contains("AFTER INSERT", employee.Triggers[0].Definition);
        }

        [Fact]
        public void ViewLoadsColumnsWithoutKeys()
        {
            View view = Find<View>(LoadDatabase().Views, "vActive");
            DatabaseObjectLoader.Load(view);

            Assert.Equal(new[] { "Id", "Note" }, view.Columns.Select(c => c.Name));
            // A view column gets no primary key flag; Indexes is an empty list, while Keys is left
            // null.
            Assert.False(((Column)view.Columns[0]).IsPrimaryKeyColumn);
            Assert.Empty(view.Indexes);
            Assert.Null(view.Keys);
        }

        [Fact]
        public void ProcedureLoadsItsParameters()
        {
            var procedure = Find<StoredProcedure>(LoadDatabase().Procedures, "GetStaff");
            DatabaseObjectLoader.Load(procedure);

            var parameters = procedure.Parameters.Cast<Parameter>().ToList();
            // Parameters keep their declaration order and their @ prefix; @Name has a default
            // value and @Count is an OUTPUT parameter.
            Assert.Equal(new[] { "@DeptId", "@Name", "@Count" }, parameters.Select(p => p.Name));
            Assert.Equal("nvarchar(50)", parameters[1].DataTypeWithLenght);
            Assert.True(parameters[1].HasDefaultValue);
            Assert.True(parameters[2].IsOutputParameter);
            Assert.False(parameters[0].IsOutputParameter);
        }

        [Fact]
        public void FunctionsLoadTheirResultColumnsAndParameters()
        {
            Database db = LoadDatabase();
            var tableFunction = Find<TableFunction>(db.Functions, "fnByDept");
            var scalarFunction = Find<ScalarFunction>(db.ScalarFunctions, "fnCount");
            DatabaseObjectLoader.Load(tableFunction);
            DatabaseObjectLoader.Load(scalarFunction);

            // The table-valued function gets its result column and its parameter, and the scalar
            // function gets its parameter.
            Assert.Equal("Id", tableFunction.Columns.Single().Name);
            Assert.Equal("@DeptId", tableFunction.Parameters.Single().Name);
            Assert.Equal("@DeptId", scalarFunction.Parameters.Single().Name);
        }

        [Fact]
        public void LoadReadsAnObjectOnceUntilItsFlagIsCleared()
        {
            // LoadTable has already run Load, so IsLoaded is set; clearing Columns then shows
            // whether a second Load reads again.
            Table dept = LoadTable("Dept");
            dept.Columns.Clear();

            // With IsLoaded still true, Load reads nothing and the cleared list stays empty.
            DatabaseObjectLoader.Load(dept);
            Assert.Empty(dept.Columns);

            // Clearing the flag makes the next Load read Dept's two columns again.
            dept.IsLoaded = false;
            DatabaseObjectLoader.Load(dept);
            Assert.Equal(2, dept.Columns.Count);
        }

        [Fact]
        public void TableSampleRunsTheChosenStatementAndCountsAllRows()
        {
            // The statement is a format string with {0} for the schema and {1} for the table
            // inside brackets; top (2) returns 2 of Employee's 4 rows, and top (50) percent also
            // returns 2.
            Assert.Equal(2, DatabaseObjectLoader.GetDataTableSample("hr", "Employee", "select top (2)  * from [{0}].[{1}]").Rows.Count);
            Assert.Equal(2, DatabaseObjectLoader.GetDataTableSample("hr", "Employee", "select top (50) percent * from [{0}].[{1}] order by newid()").Rows.Count);
            // Dept has 3 rows and all 3 come back here, with Research in the second row.
            var sample = DatabaseObjectLoader.GetDataTableSample("dbo", "Dept", "select * from [{0}].[{1}] tablesample (10 rows)");
            Assert.Equal(3, sample.Rows.Count);
            Assert.Equal("Research", sample.Rows[1]["Name"]);
            // Odd]Name is found, so its closing bracket is handled before the name goes into
            // [{1}].
            Assert.Equal(7, DatabaseObjectLoader.GetDataTableSample("dbo", "Odd]Name", "select top (10)  * from [{0}].[{1}]").Rows[0]["Id"]);

            // GetTotalRows counts all 4 rows, whatever the sample returned. A missing table gives
            // 0, while an empty schema gives null, and so does a null table name for the sample.
            Assert.Equal(4, DatabaseObjectLoader.GetTotalRows("hr", "Employee"));
            Assert.Equal(0, DatabaseObjectLoader.GetTotalRows("hr", "Missing"));
            Assert.Null(DatabaseObjectLoader.GetTotalRows("", "Employee"));
            Assert.Null(DatabaseObjectLoader.GetDataTableSample("hr", null, "select 1"));
        }

        /// <summary>
        /// Finds the table in a freshly loaded database and runs Load on it, so the caller gets a
        /// table whose columns, keys and the rest are already read.
        /// </summary>
        private static Table LoadTable(string name)
        {
            Table table = Find<Table>(LoadDatabase().Tables, name);
            DatabaseObjectLoader.Load(table);
            return table;
        }
    }
}
