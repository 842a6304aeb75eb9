using System;
using System.Text.RegularExpressions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HelpDesk.Tests
{
    public class AdminTests
    {
        // Saves the level 0 categories, and the subcategories of the first one, through the categories page.
        internal static void SaveCategories(string[] categories, params string[] subcategories)
        {
            var eva = new Browser("localhost\\eva").Get("/admin/WebForm11.aspx").Submit("btnClear");
            foreach (string name in categories) { eva.Submit("btnAdd", Browser.Fields("txtAdd", name)); }
            eva.Submit("btnCat").Submit("lbCat", Browser.Fields("lbCat", "0")).Submit("btnSubClear");
            foreach (string name in subcategories) { eva.Submit("btnSubAdd", Browser.Fields("txtSubAdd", name)); }
            eva.Submit("btnSave");
        }

        [Fact]
        public void NonAdminIsSentHomeAndAdminSeesTheAdministration()
        {
            Assert.EndsWith("/default.aspx", new Browser("localhost\\jan").Get("/admin/news.aspx").Url.AbsolutePath);
            var eva = new Browser("localhost\\eva").Get("/admin/WebForm1.aspx");
            Assert.Contains("href=\"news.aspx\"", eva.Html);
            Assert.Contains("href=\"WebForm13.aspx\"", eva.Html);
            Assert.Contains("href=\"WebForm11.aspx\"", eva.Html);
        }

        [Fact]
        public void CategoriesAndSubcategoriesSavedAreOfferedWhenReporting()
        {
            SaveCategories(new[] { "Hardware", "Software" }, "Tiskárna", "Monitor");

            var main = new Browser("localhost\\jan").Get("/main.aspx");
            Assert.Matches("<option[^>]*>Hardware</option>\\s*<option[^>]*>Software</option>", main.Text);
            Assert.Matches("<option[^>]*>Tiskárna</option>\\s*<option[^>]*>Monitor</option>", main.Text);
            main.Submit("ddlCat", Browser.Fields("ddlCat", "Software"));
            Assert.DoesNotContain("Tiskárna", main.Text);
        }

        [Fact]
        public void CategoryEditingRemovesClearsAndIgnoresAnEmptyName()
        {
            var eva = new Browser("localhost\\eva").Get("/admin/WebForm11.aspx").Submit("btnClear")
                .Submit("btnAdd", Browser.Fields("txtAdd", "Síť")).Submit("btnAdd", Browser.Fields("txtAdd", ""));
            Assert.Single(Regex.Matches(eva.Html, "<option"));
            eva.Submit("btnAdd", Browser.Fields("txtAdd", "Tiskárny")).Submit("btnRemove", Browser.Fields("lbCat", "0"));
            Assert.DoesNotContain(">Síť<", eva.Text);
            Assert.Contains(">Tiskárny<", eva.Text);
            eva.Submit("lbCat", Browser.Fields("lbCat", "1")).Submit("btnSubAdd", Browser.Fields("txtSubAdd", "Laser")).Submit("btnSubClear");
            Assert.DoesNotContain("Laser", eva.Html);
        }

        [Fact]
        public void RecipientForAllRequestsIsFoundInTheDirectoryAndStored()
        {
            var eva = new Browser("localhost\\eva").Get("/admin/WebForm13.aspx").Submit("btnCheck", Browser.Fields("txtNames", "a"));
            Assert.Contains(">Jan Novák - jan@example.org<", eva.Text);
            Assert.Contains(">Eva Svobodová - eva@example.org<", eva.Text);
            Assert.DoesNotContain("petr@example.org", eva.Html);
            eva.Submit("lbNames", Browser.Fields("lbNames", "Jan Novák - jan@example.org")).Submit("btnSend");
            Assert.Contains("Hotovo", eva.Html);
        }

        [Fact]
        public void DirectorySearchThatFindsNobodyListsNoOne()
        {
            var eva = new Browser("localhost\\eva").Get("/admin/WebForm13.aspx").Submit("btnCheck", Browser.Fields("txtNames", "nikdo"));
            Assert.DoesNotContain("<option", eva.Html);
            Assert.DoesNotContain("chybě", eva.Text);
        }

        [Fact]
        public void AnnouncementFromACalendarDateShowsOnTheHomePageUntilDeleted()
        {
            string title = "Odstávka " + Guid.NewGuid().ToString("N").Substring(0, 6);
            int yesterday = (DateTime.Today.AddDays(-1) - new DateTime(2000, 1, 1)).Days;
            var eva = new Browser("localhost\\eva").Get("/admin/WebForm14.aspx").Submit("btnFrom");
            Assert.Contains("Skrýt kalendář", eva.Text);
            eva.Submit("calFrom", Browser.Fields("__EVENTARGUMENT", yesterday.ToString()));
            Assert.Contains(DateTime.Today.AddDays(-1).Day.ToString(), Regex.Match(eva.Html, "<input[^>]*txtFrom[^>]*>").Value);
            eva.Submit("btnSend", Browser.Fields("txtSubject", title, "txtMsg", "Server nepoběží."));
            Assert.Contains(title + "</b>", new Browser("localhost\\jan").Get("/ifr.aspx").Text);

            var news = new Browser("localhost\\eva").Get("/admin/news.aspx");
            Assert.Contains("href=\"WebForm14.aspx\"", news.Html);
            int row = Regex.Matches(news.Text.Substring(0, news.Text.IndexOf(title)), "<tr").Count - 2;
            news.Submit("GridView1", Browser.Fields("__EVENTARGUMENT", "Delete$" + row));
            Assert.DoesNotContain(title, news.Text);
            Assert.DoesNotContain(title, new Browser("localhost\\jan").Get("/ifr.aspx").Text);
        }
    }
}
