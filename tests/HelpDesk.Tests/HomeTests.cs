/*
 * Checks the home page as jan (OK status, title, user name, ifr.aspx frame, no administration
 * link) and that eva's home page offers the administration link.
 */
using Xunit;

namespace HelpDesk.Tests
{
    public class HomeTests
    {
        [Fact]
        public void HomePageShowsTheSignedInUserUnderTheSitesTitle()
        {
            var jan = new Browser("localhost\\jan").Get("/");
            Assert.Equal(System.Net.HttpStatusCode.OK, jan.Status);
            // Carriage returns are removed so the title matches with either line ending.
            Assert.Contains("<title>\n\tHelpDesk\n</title>", jan.Html.Replace("\r", ""));
            Assert.Contains("localhost\\jan", jan.Html);
            Assert.Contains("ifr.aspx", jan.Html);
            Assert.DoesNotContain("admin/WebForm1.aspx", jan.Html);
        }

        [Fact]
        public void HomePageOffersAdministrationOnlyToAdmins()
        {
            Assert.Contains("admin/WebForm1.aspx", new Browser("localhost\\eva").Get("/").Html);
        }
    }
}
