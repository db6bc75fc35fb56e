/*
 * Checks the login window's rules on addresses and ports, and that ConnectServer answers false
 * instead of throwing for an address with no IPv4 form. The assembly attribute turns off parallel
 * test runs for the whole test assembly, not only this class.
 */
using System.Threading.Tasks;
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
        public void AcceptsAnAddressOrDomainAndAPortInRange(string ip, string port)
        {
            // Both a dotted address and a domain name must pass, and 65535 is the top of the port
            // range.
            Assert.True(UrlVerifyUtils.IsLegalIpOrDomain(ip));
            Assert.True(UrlVerifyUtils.IsLegalPort(port));
        }

        [Theory]
        [InlineData("256.1.1.1")]
        public void RefusesAnAddressOutOfRange(string ip)
        {
            Assert.False(UrlVerifyUtils.IsLegalIpOrDomain(ip));
        }

        /// <summary>
        /// Covers a value just above 65535, one with a non-digit, and one too large for an int.
        /// </summary>
        [Theory]
        [InlineData("65536")]
        [InlineData("80a")]
        [InlineData("99999999999")]
        public void RefusesAPortThatIsNotANumberOrOutOfRange(string port)
        {
            Assert.False(UrlVerifyUtils.IsLegalPort(port));
        }

        /// <summary>
        /// The login window waits on ConnectServer's answer: an address it cannot connect to must
        /// give false, not throw. "::1" resolves, without a lookup, to no IPv4 address.
        /// </summary>
        [Fact]
        public async Task AnAddressWithNoIPv4FailsTheConnect()
        {
            SocketUtils sockets = SocketUtils.GetInstance();
            try
            {
                Assert.False(await sockets.ConnectServer("::1", 8824));
            }
            finally
            {
                // Runs in finally, so the instance from GetInstance is closed even when the
                // assertion fails.
                sockets.Closed();
            }
        }
    }
}
