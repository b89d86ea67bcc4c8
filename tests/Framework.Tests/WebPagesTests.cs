using System.Net.Http;
using Xunit;

namespace Framework.Tests
{
    /// <summary>The upgrade pages through the running web host (hosting/start).</summary>
    public class WebPagesTests
    {
        /// <summary>
        /// .Result blocks until the body arrives, and a failed request surfaces as an
        /// AggregateException that fails the test.
        /// </summary>
        private static string Get(string page)
        {
            using (var client = new HttpClient())
                return client.GetStringAsync("http://127.0.0.1:8080/" + page).Result;
        }

        [Fact]
        public void AlleNexOpensWithTheReadmeAndTheUpgradeScriptOnItsButton()
        {
            string html = Get("AlleNex/upgrade.aspx");

            Assert.Contains("id=\"readme\"", html);
            // In the opening state the readme is shown, while the "over" and "upgraded" elements
            // must not be rendered yet.
            Assert.DoesNotContain("id=\"over\"", html);
            Assert.DoesNotContain("id=\"upgraded\"", html);
            Assert.Contains("onclick=\"doupgrade(this);\"", html);
            Assert.Contains("function doupgrade(", html);
        }

        [Fact]
        public void CalsalorOpensWithItsButton()
        {
            Assert.Contains("<input type=\"submit\" name=\"submit\" value=\"开始升级\" id=\"submit\" />", Get("calsalor/upgrade.aspx"));
        }

        [Fact]
        public void VelvozoAtVersion50OpensWithTheReadmeAndAnEnabledButton()
        {
            string html = Get("VELVOZO/upgrade.aspx");

            // The button markup must match exactly, including attribute order and the button text.
            Assert.Contains("<input type=\"submit\" name=\"submit\" value=\"开始升级\" id=\"submit\" />", html);
            Assert.Contains("升级期间站点暂停", html);
            Assert.DoesNotContain("升级完成", html);
            // The last two strings are texts that must be absent while the page is in its opening
            // state.
            Assert.DoesNotContain("非5.0版不能升5.1版", html);
        }
    }
}
