using Tordador.Dg.Bo2;
using Xunit;

namespace Tordador.Dg.Tests
{
    public class DbTypeManagerTests
    {
        [Fact]
        public void VariableLengthMinusOneIsMax()
        {
            Assert.Equal("nvarchar(max)", DbTypeManager.GetTypeWithLenght("nvarchar", -1, 0, 0, 0));
        }
    }
}
