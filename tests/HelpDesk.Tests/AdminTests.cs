/*
 * Drives the admin pages through Browser as the admin account eva, and checks the results as the
 * non-admin account jan. It covers the categories page WebForm11.aspx, the recipients page
 * WebForm13.aspx and the announcement pages. The tests change shared server state (categories,
 * stored recipients, announcements), so the assembly attribute below makes xUnit run the test
 * classes one at a time. RequestTests also calls SaveCategories to set known categories before
 * reporting. Recipients tells who got the close mail of a fresh request.
 */
using System;
using System.Linq;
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
            // Clears the list first, so the saved set is exactly the arguments. After the clear,
            // the first category added carries value 0, which is why selecting value 0 picks it.
            // With no subcategories given, the first category is saved with none.
            var eva = new Browser("localhost\\eva").Get("/admin/WebForm11.aspx").Submit("btnClear");
            foreach (string name in categories) { eva.Submit("btnAdd", Browser.Fields("txtAdd", name)); }
            eva.Submit("btnCat").Submit("lbCat", Browser.Fields("lbCat", "0")).Submit("btnSubClear");
            foreach (string name in subcategories) { eva.Submit("btnSubAdd", Browser.Fields("txtSubAdd", name)); }
            eva.Submit("btnSave");
        }

        [Fact]
        public void NonAdminIsSentHomeAndAdminSeesTheAdministration()
        {
            // A non-admin asking for an admin page is redirected, and Browser follows the
            // redirects, so Url is where the chain ends.
            Assert.EndsWith("/default.aspx", new Browser("localhost\\jan").Get("/admin/news.aspx").Url.AbsolutePath);
            var eva = new Browser("localhost\\eva").Get("/admin/WebForm1.aspx");
            Assert.Contains("href=\"news.aspx\"", eva.Html);
            Assert.Contains("href=\"WebForm13.aspx\"", eva.Html);
            Assert.Contains("href=\"WebForm11.aspx\"", eva.Html);
        }

        [Fact]
        public void CategoriesAndSubcategoriesSavedAreOfferedWhenReporting()
        {
            // After the clear, Hardware gets value 0 and Software value 1, so Tiskárna and Monitor
            // go under Hardware.
            SaveCategories(new[] { "Hardware", "Software" }, "Tiskárna", "Monitor");

            var main = new Browser("localhost\\jan").Get("/main.aspx");
            // The \s* between the options allows only whitespace between them, so the pattern
            // checks both their order and that they are adjacent.
            Assert.Matches("<option[^>]*>Hardware</option>\\s*<option[^>]*>Software</option>", main.Text);
            Assert.Matches("<option[^>]*>Tiskárna</option>\\s*<option[^>]*>Monitor</option>", main.Text);
            // Choosing value 1 (Software) posts the list back, and Hardware's subcategories must
            // no longer be offered.
            main.Submit("ddlCat", Browser.Fields("ddlCat", "1"));
            Assert.DoesNotContain("Tiskárna", main.Text);
        }

        [Fact]
        public void CategoryEditingRemovesClearsAndIgnoresAnEmptyName()
        {
            var eva = new Browser("localhost\\eva").Get("/admin/WebForm11.aspx").Submit("btnClear")
                .Submit("btnAdd", Browser.Fields("txtAdd", "Síť")).Submit("btnAdd", Browser.Fields("txtAdd", ""));
            // Only Síť is listed, so adding the empty name added nothing.
            Assert.Single(Regex.Matches(eva.Html, "<option"));
            // Síť holds value 0 after the clear, so removing value 0 removes it and leaves
            // Tiskárny with value 1.
            eva.Submit("btnAdd", Browser.Fields("txtAdd", "Tiskárny")).Submit("btnRemove", Browser.Fields("lbCat", "0"));
            Assert.DoesNotContain(">Síť<", eva.Text);
            Assert.Contains(">Tiskárny<", eva.Text);
            // Clearing the subcategories drops Laser before any save, so it appears nowhere on the
            // page.
            eva.Submit("lbCat", Browser.Fields("lbCat", "1")).Submit("btnSubAdd", Browser.Fields("txtSubAdd", "Laser")).Submit("btnSubClear");
            Assert.DoesNotContain("Laser", eva.Html);
            // A new category takes the id after the highest, and its subcategories are saved under that id, not its position.
            eva.Submit("btnAdd", Browser.Fields("txtAdd", "Monitory"));
            // Síť had 0 and Tiskárny 1, so Monitory gets 2 although it is now only the second
            // entry.
            Assert.Contains("value=\"2\">Monitory<", eva.Html);
            eva.Submit("btnCat").Submit("lbCat", Browser.Fields("lbCat", "2")).Submit("btnSubAdd", Browser.Fields("txtSubAdd", "LCD")).Submit("btnSave");
            // A fresh session reads the saved data back from the server rather than from the
            // page's own state.
            Assert.Contains(">LCD<", new Browser("localhost\\eva").Get("/admin/WebForm11.aspx").Submit("lbCat", Browser.Fields("lbCat", "2")).Html);
            Assert.Contains(">LCD<", new Browser("localhost\\jan").Get("/main.aspx").Submit("ddlCat", Browser.Fields("ddlCat", "2")).Html);
        }

        [Fact]
        public void RecipientForAllRequestsIsFoundInTheDirectoryAndStored()
        {
            // Searching for a lists the matching directory entries as name - mail, and shows an
            // entry without an address with fixed text instead.
            var eva = new Browser("localhost\\eva").Get("/admin/WebForm13.aspx").Submit("btnCheck", Browser.Fields("txtNames", "a"));
            Assert.Contains(">Jan Novák - jan@example.org<", eva.Text);
            Assert.Contains(">Eva Svobodová - eva@example.org<", eva.Text);
            Assert.Contains(">Sklad - žádný e-mail<", eva.Text);
            Assert.DoesNotContain("petr@example.org", eva.Html);
            // The counts are taken before sending, so the final check depends only on the change
            // this page makes.
            int[] before = Recipients();
            eva.Submit("lbNames", Browser.Fields("lbNames", "Jan Novák - jan@example.org"));
            // Another admin picking someone else meanwhile does not change whom this page stores.
            new Browser("localhost\\eva").Get("/admin/WebForm13.aspx").Submit("btnCheck", Browser.Fields("txtNames", "petr"))
                .Submit("lbNames", Browser.Fields("lbNames", "Petr Dvořák - petr@example.org"));
            eva.Submit("btnSend");
            Assert.Contains("Hotovo", eva.Html);
            // jan is one more recipient and petr is unchanged, so the stored pick is the one made
            // in this page's session.
            Assert.Equal(new[] { before[0] + 1, before[1] }, Recipients());
        }

        // How many times jan and petr are among the recipients of the close mail of a new request of eva's.
        static int[] Recipients()
        {
            // A new request reported and closed by eva yields one close mail. Because jan and petr
            // are not its submitter, their counts come from the stored recipients.
            int id = RequestTests.Report("localhost\\eva", "Příjemci");
            new Browser("localhost\\eva").Get("/detail.aspx?ID=" + id).Submit("btnClose");
            // The space after the id keeps request 12 from matching the mail of request 123.
            // Single fails the test unless exactly one mail matches, and only the X-RcptTo header
            // line is searched.
            string to = Regex.Match(Browser.Mails().Single(mail => mail.Contains("uzavřel požadavek č. " + id + " ")), "X-RcptTo: .*").Value;
            // Returns the counts of jan@ and petr@ in that header, in that order.
            return new[] { Regex.Matches(to, "jan@").Count, Regex.Matches(to, "petr@").Count };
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
            // The random suffix keeps the title unique, so announcements left by earlier runs
            // cannot satisfy the checks.
            string title = "Odstávka " + Guid.NewGuid().ToString("N").Substring(0, 6);
            // The calendar's postback argument is the number of days since the start of 2000, as
            // ASP.NET's Calendar control encodes a picked day.
            int yesterday = (DateTime.Today.AddDays(-1) - new DateTime(2000, 1, 1)).Days;
            // btnFrom shows the calendar, which the next assertion checks.
            var eva = new Browser("localhost\\eva").Get("/admin/WebForm14.aspx").Submit("btnFrom");
            Assert.Contains("Skrýt kalendář", eva.Text);
            eva.Submit("calFrom", Browser.Fields("__EVENTARGUMENT", yesterday.ToString()));
            // The picked day's number must show up in the txtFrom input.
            Assert.Contains(DateTime.Today.AddDays(-1).Day.ToString(), Regex.Match(eva.Html, "<input[^>]*txtFrom[^>]*>").Value);
            eva.Submit("btnSend", Browser.Fields("txtSubject", title, "txtMsg", "Server nepoběží."));
            Assert.Contains(title + "</b>", new Browser("localhost\\jan").Get("/ifr.aspx").Text);

            var news = new Browser("localhost\\eva").Get("/admin/news.aspx");
            Assert.Contains("href=\"WebForm14.aspx\"", news.Html);
            // Counts the <tr tags before the title, which include the header row and the title's
            // own row, so subtracting 2 gives the zero-based data row index. For example, a title
            // in the third data row gives 4 - 2 = 2 and is posted as Delete$2.
            int row = Regex.Matches(news.Text.Substring(0, news.Text.IndexOf(title)), "<tr").Count - 2;
            news.Submit("GridView1", Browser.Fields("__EVENTARGUMENT", "Delete$" + row));
            Assert.DoesNotContain(title, news.Text);
            // Deleting also removes the announcement from the home page frame.
            Assert.DoesNotContain(title, new Browser("localhost\\jan").Get("/ifr.aspx").Text);
        }
    }
}
