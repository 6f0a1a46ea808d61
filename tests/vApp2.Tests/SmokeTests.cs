using Xunit;

namespace vApp2.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void UserIdRule()
        {
            Assert.True(clsVappValidationUtils.isValidUserId("u1@vpn.test"));
        }
    }
}
