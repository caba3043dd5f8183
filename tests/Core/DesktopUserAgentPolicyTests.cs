/*
 * Checks that the product token follows the existing user agent after a single space, even when
 * that agent already ends in one, and stands alone when the agent is null.
 */
using TeachDesktop.Core.Runtime;
using Xunit;

namespace TeachDesktop.Tests.Core
{
    public class DesktopUserAgentPolicyTests
    {
        [Fact]
        public void AppendsTheProductTokenToTheUserAgent()
        {
            Assert.Equal("Mozilla/5.0 Edg/120.0 TeachDesktop/1.2.3.4", DesktopUserAgentPolicy.AppendProductToken("Mozilla/5.0 Edg/120.0 ", "1.2.3.4"));
            Assert.Equal("TeachDesktop/1.2.3.4", DesktopUserAgentPolicy.AppendProductToken(null, "1.2.3.4"));
        }
    }
}
