using PC8824.Utils;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PC8824.Tests
{
    public class LoginInputTests
    {
        [Theory]
        [InlineData("192.168.1.10", "5000")]
        [InlineData("pbx.example.com", "65535")]
        [InlineData("10.0.0.1", "1")]
        public void AcceptsAnAddressOrDomainAndAPortInRange(string ip, string port)
        {
            Assert.True(UrlVerifyUtils.IsLegalIpOrDomain(ip));
            Assert.True(UrlVerifyUtils.IsLegalPort(port));
        }

        [Theory]
        [InlineData("")]
        [InlineData("localhost")]
        [InlineData("256.1.1.1")]
        [InlineData("0.1.2.3")]
        public void RefusesAnAddressThatIsEmptyBareOrOutOfRange(string ip)
        {
            Assert.False(UrlVerifyUtils.IsLegalIpOrDomain(ip));
        }

        [Theory]
        [InlineData("")]
        [InlineData("0")]
        [InlineData("65536")]
        [InlineData("80a")]
        public void RefusesAPortThatIsEmptyOrOutOfRange(string port)
        {
            Assert.False(UrlVerifyUtils.IsLegalPort(port));
        }
    }
}
