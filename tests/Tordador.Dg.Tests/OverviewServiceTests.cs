/*
 * Runs OverviewService on objects loaded from the database that SqlServerFixture serves and checks
 * the HTML stored in OverviewAsHtml. The SqlServer collection shares one fixture across these
 * tests, and each test loads a fresh Database and then looks up its object by name.
 */
using Tordador.Dg.Bll;
using Tordador.Dg.Bo2;
using Xunit;
using static Tordador.Dg.Tests.SqlServerFixture;

namespace Tordador.Dg.Tests
{
    [Collection("SqlServer")]
    public class OverviewServiceTests
    {
        [Fact]
        public void TableOverviewListsColumnsWithDescriptionsAndChildren()
        {
            Table employee = Find<Table>(LoadDatabase().Tables, "Employee");
            OverviewService.GenerateOverviewForObject(employee);

            string html = employee.OverviewAsHtml;
            Assert.Contains("<h4>Overview for the Table <i>hr.Employee</i></h4>", html);
            Assert.Contains("<tr><td>Owner</td><td>HR team</td></tr>", html);
            // A property with an empty value still gets a row, with an empty value cell.
            Assert.Contains("<tr><td>Reviewer</td><td></td></tr>", html);
            Assert.Contains("<tr><td>FK</td><td>DeptId</td><td>int, not null</td><td>Department of the employee</td></tr>", html);
            Assert.Contains("<tr><td>IX_Employee_DeptId</td><td>By department</td></tr>", html);
            Assert.Contains("<h5>Keys</h5>", html);
            Assert.Contains("<tr><td>TR_Employee</td><td>Audit</td></tr>", html);
        }

        [Fact]
        public void ViewOverviewShowsItsHighlightedDefinition()
        {
            View view = Find<View>(LoadDatabase().Views, "vActive");
            OverviewService.GenerateOverviewForObject(view);

            string html = view.OverviewAsHtml;
            Assert.Contains("<h4>Overview for the View <i>hr.vActive</i></h4>", html);
            Assert.Contains("<h5>Definition</h5>", html);
            // The definition is syntax highlighted, so SELECT appears inside a span element rather
            // than as plain text.
            Assert.Matches("<span[^>]*>SELECT</span>", html);
            Assert.Contains("hr.Employee", html);
        }
    }
}
