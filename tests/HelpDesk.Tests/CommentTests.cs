/*
 * Tests commenting on requests with attachments, sending a request link to a directory user,
 * searching, and the help and error pages, mostly as the account jan. Each test reports its own
 * request through RequestTests.Report and works on that id, so mails and lists are told apart by
 * id. Attachments go through Browser.Submit's file upload. The file names it generates, soubor
 * plus the byte length, are what the listing and download checks expect.
 */
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace HelpDesk.Tests
{
    public class CommentTests
    {
        const string Jan = "localhost\\jan", Petr = "localhost\\petr";

        /// <summary>
        /// The comment button on the detail page leads to comment.aspx for the same id, as the
        /// first test checks.
        /// </summary>
        static Browser CommentPage(int id) => new Browser(Jan).Get("/detail.aspx?ID=" + id).Submit("btnComment");

        [Fact]
        public void CommentsWithAttachmentsAreStoredListedDownloadedAndMailed()
        {
            int id = RequestTests.Report(Jan, "Komentáře");
            // Each repeat is 21 bytes, so the file is 12600 bytes and is uploaded as
            // soubor12600.txt.
            byte[] file = Encoding.ASCII.GetBytes(string.Concat(Enumerable.Repeat("Protokol z tiskarny. ", 600)));
            var page = CommentPage(id);
            Assert.Equal("/comment.aspx?ID=" + id, page.Url.PathAndQuery);
            page.Submit("btnAkce", Browser.Fields("txtComment", "První komentář"), "soubor", file);
            Assert.DoesNotContain("chyb", page.Text);
            // The second comment carries <, & and > to check how it is stored and shown. Its
            // 13-byte file becomes soubor13.txt.
            CommentPage(id).Submit("btnAkce", Browser.Fields("txtComment", "Druhý komentář: tlak < 2 bar & teplota > 40"), "soubor", Encoding.ASCII.GetBytes("kratky soubor"));

            var detail = new Browser(Jan).Get("/detail.aspx?ID=" + id);
            Assert.Contains("První komentář", detail.Text);
            // The raw Html must hold the entities, so the text was encoded exactly once for
            // display.
            Assert.Contains("tlak &lt; 2 bar &amp; teplota &gt; 40", detail.Html);
            Assert.Contains("localhost\\jan: Přidání komentáře", detail.Text);
            // The comment mail holds the same encoded text, and the space after the id keeps a
            // longer id from matching.
            Assert.Contains(Browser.Mails(), mail => mail.Contains("jan@example.org") && mail.Contains("přidal komentář k požadavku č. " + id + " ") && mail.Contains("tlak &lt; 2 bar &amp; teplota &gt; 40"));

            var list = new Browser(Jan).Get("/new.aspx?ID=" + id);
            Assert.Contains("První komentář", list.Text);
            Assert.Contains("href=\"detail.aspx?id=" + id + "\"", list.Html);
            var links = Regex.Matches(list.Html, "href=\"(attachement.aspx\\?id=\\d+)\">([^<]*)<").ToList();
            // The attachment links come in the order in which the comments were added.
            Assert.Equal(new[] { "soubor" + file.Length + ".txt", "soubor13.txt" }, links.Select(link => link.Groups[2].Value));
            // Paging the DetailsView to its second record shows the second comment.
            Assert.Contains("Druhý komentář", list.Submit("DetailsView1", Browser.Fields("__EVENTARGUMENT", "Page$2")).Text);

            var download = new Browser(Jan).Get("/" + links[0].Groups[1].Value);
            // Html holds the raw body here, so the download must equal the uploaded bytes.
            Assert.Equal(Encoding.ASCII.GetString(file), download.Html);
            Assert.Equal("soubor" + file.Length + ".txt", download.ContentHeaders.ContentDisposition.FileName);
        }

        [Fact]
        public void MissingOrOversizedFileIsRefusedButTheCommentStays()
        {
            int id = RequestTests.Report(Jan, "Velikost");
            // An empty upload, sent with no file name, and one of 1048577 bytes, one over 1 MiB,
            // both get the size message.
            Assert.Contains("Velikost souboru není v povoleném rozsahu.", CommentPage(id).Submit("btnAkce", Browser.Fields("txtComment", "Bez souboru"), "soubor", new byte[0]).Text);
            Assert.Contains("Velikost souboru není v povoleném rozsahu.", CommentPage(id).Submit("btnAkce", Browser.Fields("txtComment", "Velký soubor"), "soubor", new byte[1048577]).Text);
            var list = new Browser(Jan).Get("/new.aspx?ID=" + id);
            // Neither refused file is listed as an attachment.
            Assert.DoesNotContain("attachement.aspx", list.Html);
            // The comment text is still saved although its file was refused.
            Assert.Contains("Bez souboru", new Browser(Jan).Get("/detail.aspx?ID=" + id).Text);

            // A comment on a request that no longer exists is refused, and its file is not stored.
            var missing = new Browser(Jan).Get("/comment.aspx?ID=999999").Submit("btnAkce", Browser.Fields("txtComment", "Ke smazanému"), "soubor", Encoding.ASCII.GetBytes("x"));
            Assert.Contains("Došlo k chybě", missing.Text);
            // No attachment link appears for that id either.
            Assert.DoesNotContain("attachement.aspx", new Browser(Jan).Get("/new.aspx?ID=999999").Html);
        }

        [Fact]
        public void LinkIsSentToAUserFoundInTheDirectory()
        {
            int id = RequestTests.Report(Jan, "Odkaz kolegovi");
            // From the detail page, btnSend leads to the link page, and a search for nikdo there
            // lists no one.
            var page = new Browser(Jan).Get("/detail.aspx?ID=" + id).Submit("btnSend").Submit("btnCheck", Browser.Fields("txtNames", "nikdo"));
            Assert.DoesNotContain("<option", page.Html);
            // Another user searching and picking someone else meanwhile does not change where this page sends.
            var other = new Browser(Petr).Get("/incident.aspx?ID=" + id).Submit("btnCheck", Browser.Fields("txtNames", "a"));
            // A directory entry without a mail address is listed with fixed text.
            Assert.Contains(">Sklad - žádný e-mail<", other.Text);
            page.Submit("btnCheck", Browser.Fields("txtNames", "pet"));
            // The send button stays disabled until a recipient is picked.
            Assert.Contains("disabled", Regex.Match(page.Html, "<input[^>]*btnSend[^>]*>").Value);
            page.Submit("lbNames", Browser.Fields("lbNames", "Petr Dvořák - petr@example.org"));
            Assert.DoesNotContain("disabled", Regex.Match(page.Html, "<input[^>]*btnSend[^>]*>").Value);
            // petr's page picks eva after jan's page picked petr, yet the mail must still go to
            // petr.
            other.Submit("lbNames", Browser.Fields("lbNames", "Eva Svobodová - eva@example.org"));
            page.Submit("btnSend", Browser.Fields("txtComment", "Podívej se prosím."));
            Assert.Contains("Hotovo", page.Text);
            // The body is HTML-decoded before the message is looked for, so the check holds
            // whether or not the mail encodes it.
            Assert.Contains(Browser.Mails(), mail => mail.Contains("X-RcptTo: petr@example.org") && mail.Contains("detail.aspx?ID=" + id + "\"") && WebUtility.HtmlDecode(mail).Contains("Podívej se prosím."));
            // Sending the link records a history line on the request.
            Assert.Contains("localhost\\jan: Odeslání odkazu na požadavek", new Browser(Jan).Get("/detail.aspx?ID=" + id).Text);
        }

        [Fact]
        public void SearchFindsRequestsAndCommentsByTextAndOpensAnId()
        {
            // The random suffix keeps this subject unique across runs, since search sees every
            // earlier request.
            int id = RequestTests.Report(Jan, "Zaseklý papír " + System.Guid.NewGuid().ToString("N").Substring(0, 6));
            // The file is zero-length, so the comment is kept without an attachment, as the
            // previous test shows.
            CommentPage(id).Submit("btnAkce", Browser.Fields("txtComment", "Vyměněn válec & šroub"), "soubor", new byte[0]);
            // Reads the subject back from the detail page, so the search uses exactly what was
            // stored.
            string subject = Regex.Match(new Browser(Jan).Get("/detail.aspx?ID=" + id).Text, "Zaseklý papír \\w+").Value;

            var search = new Browser(Jan).Get("/search.aspx").Submit("btnSearch", Browser.Fields("txtString", subject));
            Assert.Contains(subject + "<br />", search.Text);
            // Setting chbInc to null drops it from the post, which unchecks requests, and
            // chbComments on searches the comments. The hit shows the comment text HTML-encoded.
            search = new Browser(Jan).Get("/search.aspx").Submit("btnSearch", Browser.Fields("txtString", "válec", "chbInc", null, "chbComments", "on"));
            Assert.Contains("lec &amp; šroub<br />", search.Html);
            search = new Browser(Jan).Get("/search.aspx").Submit("btnSearch", Browser.Fields("txtString", "válec", "chbComments", "on"));
            // With both boxes on, the comment text leads to its request's subject.
            Assert.Contains(subject + "<br />", search.Text);
            // Two searches that must find nothing: an unknown text, and a comment-only text with
            // requests unchecked and comments left as the page sets them.
            foreach (var nothing in new[] { Browser.Fields("txtString", "nic takového"), Browser.Fields("txtString", "válec", "chbInc", null) })
            {
                search = new Browser(Jan).Get("/search.aspx").Submit("btnSearch", nothing);
                Assert.Equal("/search.aspx", search.Url.AbsolutePath);
                // Checks only the part after the last btnSearch, where each result would be
                // followed by <br /> and a line break.
                Assert.DoesNotContain("<br />\r\n", search.Html.Substring(search.Html.LastIndexOf("btnSearch")));
            }

            // Entering an id opens its detail page through a redirect.
            Assert.Equal("/detail.aspx?ID=" + id, new Browser(Jan).Get("/search.aspx").Submit("btnId", Browser.Fields("txtId", id.ToString())).Url.PathAndQuery);
        }

        [Fact]
        public void HelpAndErrorPagesAreShown()
        {
            Assert.Contains("<h1>Nápověda</h1>", new Browser(Jan).Get("/help.aspx").Text);
            // An unknown page gets the not-found page, and a direct request for Web.config gets
            // the forbidden page.
            Assert.Contains("Stránka nebyla nalezena.", new Browser(Jan).Get("/neni.aspx").Text);
            Assert.Contains("Přístup k této stránce je zakázán.", new Browser(Jan).Get("/Web.config").Text);
            var failed = new Browser(Jan).Get("/search.aspx").Submit("btnId", Browser.Fields("txtId", "x"));
            // A non-numeric id ends on the error page WebForm110.aspx.
            Assert.Equal("/WebForm110.aspx", failed.Url.AbsolutePath);
            Assert.Contains("došlo k chybě", failed.Text);
        }
    }
}
