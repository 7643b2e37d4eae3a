/*
 * Checks how DbTypeManager.GetTypeWithLenght turns a type name and its sizes into declaration
 * text, and that it returns null for a name it does not know.
 */
using Tordador.Dg.Bo2;
using Xunit;

namespace Tordador.Dg.Tests
{
    public class DbTypeManagerTests
    {
        /// <summary>
        /// A length of -1 reads as max; decimal uses precision and scale, datetime2 its own
        /// precision, and int ignores the length and precision it is given.
        /// </summary>
        [Theory]
        [InlineData("nvarchar", -1, 0, 0, 0, "nvarchar(max)")]
        [InlineData("varchar", 50, 0, 0, 0, "varchar(50)")]
        [InlineData("decimal", 0, 18, 2, 0, "decimal(18,2)")]
        [InlineData("datetime2", 0, 0, 0, 7, "datetime2(7)")]
        [InlineData("int", 4, 10, 0, 0, "int")]
        public void GivesTheDeclarationText(string type, int length, int precision, int scale, int datetimePrecision, string expected)
        {
            Assert.Equal(expected, DbTypeManager.GetTypeWithLenght(type, length, precision, scale, datetimePrecision));
        }

        [Fact]
        public void UnknownTypeGivesNull()
        {
            Assert.Null(DbTypeManager.GetTypeWithLenght("MyUserType", 10, 0, 0, 0));
        }
    }
}
