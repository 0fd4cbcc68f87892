using Xunit;
namespace SearchData.Tests
{
    public class NewSearchTests
    {
        [Fact]
        public void Smoke() { Assert.True(true); }
    }
}
