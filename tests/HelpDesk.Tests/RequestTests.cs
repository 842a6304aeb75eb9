/*
 * Tests a request's life cycle through main.aspx, the lists and detail.aspx as three accounts: jan
 * submits, petr is another user and eva is an admin. Report posts a new request and reads its id
 * back, and CommentTests and AdminTests use it too. Control and Enabled inspect the detail page's
 * rendered controls by name, so the role tests can tell a hidden control (null) from a disabled
 * one. Each test reports its own request, and the mail checks pick their mails by id.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace HelpDesk.Tests
{
    public class RequestTests
    {
        const string Jan = "localhost\\jan", Eva = "localhost\\eva", Petr = "localhost\\petr";

        // Reports a request from main.aspx (in the category of that catid) and returns its ID as last.aspx states it.
        internal static int Report(string user, string subject, string category = null, string priority = "rbPrioritaC")
        {
            var page = new Browser(user).Get("/main.aspx");
            // Choosing a category posts the page back first, so its subcategories load before
            // sending.
            if (category != null) { page.Submit("ddlCat", Browser.Fields("ddlCat", category)); }
            // priorita is the radio group, and its value is the ID of the chosen option,
            // rbPrioritaC unless one is given.
            page.Submit("btnSend", Browser.Fields("txtSubject", subject, "txtMessage", "Popis: " + subject, "priorita", priority));
            // If the id text is missing, the empty capture makes int.Parse throw and the test
            // fails there.
            return int.Parse(Regex.Match(page.Text, "pod ID (\\d+)").Groups[1].Value);
        }

        static Browser Detail(string user, int id) => new Browser(user).Get("/detail.aspx?ID=" + id);

        // The rendered button or field of that ID, or null where it is hidden.
        static string Control(Browser page, string id) =>
            Regex.Match(page.Text, "<(input|select)[^>]*name=\"[^\"]*\\$" + id + "\"[^>]*>").Value is var tag && tag.Length > 0 ? tag : null;

        /// <summary>
        /// Returns false both when the control is absent and when it has a disabled attribute in
        /// any letter case.
        /// </summary>
        static bool Enabled(Browser page, string id) => Control(page, id) is string tag && !tag.ToLower().Contains("disabled");

        [Fact]
        public void ReportedRequestIsStoredListedAndConfirmedByMail()
        {
            // Hardware takes value 0 and Software value 1.
            AdminTests.SaveCategories(new[] { "Hardware", "Software" }, "Tiskárna");
            int id = Report(Jan, "Nejde tiskárna", "1", "rbPrioritaA"); // Software

            var last = new Browser(Jan).Get("/last.aspx");
            Assert.Contains("<a href=\"detail.aspx?ID=" + id + "\">" + id + "</a>", last.Html);
            var detail = Detail(Jan, id);
            Assert.Contains("Požadavek č. " + id + ": Nejde tiskárna", detail.Text);
            // Nothing follows the slash after Software, because no subcategory was chosen.
            Assert.Contains("<td>Software / </td>", detail.Text);
            // rbPrioritaA shows as priority A.
            Assert.Contains("<td>A</td>", detail.Text);
            Assert.Contains("<td>Nahlášen</td>", detail.Text);
            Assert.Contains("localhost\\jan: Založení požadavku", detail.Text);
            // Viewing the detail adds no history line.
            Assert.DoesNotContain("Prohlížení požadavku", detail.Text);
            // The confirmation mail links to the detail page by the site's absolute address.
            Assert.Contains(Browser.Mails(), mail => mail.Contains("X-RcptTo: jan@example.org") && mail.Contains("přijat pod č. " + id + " - <a href=\"http://127.0.0.1:8080/detail.aspx?ID=" + id + "\""));
        }

        [Fact]
        public void MyRequestsListsTheOnesISubmitOrSolveAndNotOthers()
        {
            int mine = Report(Jan, "Můj požadavek"), petrs = Report(Petr, "Petrův požadavek");
            var my = new Browser(Jan).Get("/myincidents.aspx");
            Assert.Contains("detail.aspx?ID=" + mine + "\"", my.Html);
            Assert.DoesNotContain("detail.aspx?ID=" + petrs + "\"", my.Html);

            // eva's first btnGive takes the request over. The second, with txtGive, hands it to
            // jan, who then lists it as its solver.
            Detail(Eva, petrs).Submit("btnGive");
            Detail(Eva, petrs).Submit("btnGive", Browser.Fields("txtGive", Jan));
            Assert.Contains("detail.aspx?ID=" + petrs + "\"", new Browser(Jan).Get("/myincidents.aspx").Html);
        }

        [Fact]
        public void DetailButtonsFollowTheRolesOfSubmitterOtherUserAndAdmin()
        {
            int id = Report(Jan, "Role");
            var submitter = Detail(Jan, id);
            Assert.Contains("value=\"Uzavřít požadavek\"", Control(submitter, "btnClose"));
            Assert.True(Enabled(submitter, "btnClose"));
            Assert.False(Enabled(submitter, "btnInfo"));
            // Null means the control is not rendered at all, which differs from disabled.
            Assert.Null(Control(submitter, "btnGive"));
            Assert.Null(Control(submitter, "ddlPriority"));

            var other = Detail(Petr, id);
            Assert.True(Enabled(other, "btnInfo"));
            Assert.True(Enabled(other, "btnComment"));
            Assert.Null(Control(other, "btnClose"));
            Assert.Null(Control(other, "btnGive"));
            // The same user name under the machine name instead of localhost can still open the
            // detail.
            Assert.Contains("Požadavek č. " + id + ": Role", Detail(System.Environment.MachineName + "\\jan", id).Text);

            var admin = Detail(Eva, id);
            Assert.Contains("value=\"Převzít požadavek\"", Control(admin, "btnGive"));
            Assert.True(Enabled(admin, "btnGive"));
            // Before any take-over, eva sees the close button rendered but disabled, and the
            // priority and hand-over fields are disabled too.
            Assert.False(Enabled(admin, "btnClose"));
            Assert.False(Enabled(admin, "ddlPriority"));
            Assert.False(Enabled(admin, "txtGive"));
        }

        [Fact]
        public void AdminTakesOverSetsPriorityAndHandsOver()
        {
            int id = Report(Jan, "Převzetí");
            var eva = Detail(Eva, id).Submit("btnGive");
            // After the take-over, the same button offers to hand the request over.
            Assert.Contains("value=\"Předat požadavek\"", Control(eva, "btnGive"));

            // A fresh load shows eva as the solver and the priority list enabled.
            eva = Detail(Eva, id);
            Assert.Contains("<td>localhost\\eva</td>", eva.Text);
            Assert.True(Enabled(eva, "ddlPriority"));
            // Sets priority E, then hands the request to petr by account name.
            eva.Submit("btnPriority", Browser.Fields("ddlPriority", "E"));
            eva.Submit("btnGive", Browser.Fields("txtGive", Petr));
            // The mail goes to the solver concerned: none on taking over a request nobody solved, the new one on handing over.
            Assert.DoesNotContain(Browser.Mails(), mail => mail.Contains("převzal požadavek č. " + id + " "));
            Assert.Contains(Browser.Mails(), mail => mail.Contains("X-RcptTo: petr@example.org") && mail.Contains("Vám předal požadavek č. " + id + " "));

            var detail = Detail(Jan, id);
            Assert.Contains("<td>E</td>", detail.Text);
            Assert.Contains("<td>localhost\\petr</td>", detail.Text);
            Assert.Contains("localhost\\eva: Převzetí požadavku uživatelem localhost\\eva", detail.Text);
            Assert.Contains("localhost\\eva: Změna priority", detail.Text);
            Assert.Contains("localhost\\eva: Předání požadavku uživateli localhost\\petr", detail.Text);
            // petr, as the new solver, can now set the priority.
            Assert.True(Enabled(Detail(Petr, id), "btnPriority"));
        }

        [Fact]
        public void SubmitterClosesAndReopensWithHistoryAndMail()
        {
            foreach (string recipient in new[] { "Eva Svobodová - eva@example.org", "Petr Dvořák - petr@example.org" })
            {
                // The search text is the last word before the @, so the Eva Svobodová - eva entry
                // gives eva and the petr entry gives petr. Each pick is stored by sending on
                // WebForm13.aspx.
                new Browser(Eva).Get("/admin/WebForm13.aspx").Submit("btnCheck", Browser.Fields("txtNames", recipient.Split('@')[0].Split(' ').Last()))
                    .Submit("lbNames", Browser.Fields("lbNames", recipient)).Submit("btnSend");
            }
            int id = Report(Jan, "Uzavření");
            // One mail per close or reopen, to the submitter and to every recipient of all requests.
            void OneMailToAll(System.Collections.Generic.List<string> before, string action)
            {
                // Single fails unless exactly one mail is new since the snapshot.
                string mail = Assert.Single(Browser.Mails().Except(before));
                Assert.Contains(action + " požadavek č. " + id + " ", mail);
                // The submitter comes first, then eva, then petr, with other recipients allowed
                // between them.
                Assert.Matches("X-RcptTo: jan@example.org, (.*, )?eva@example.org, (.*, )?petr@example.org", mail);
            }
            var mails = Browser.Mails();
            Detail(Jan, id).Submit("btnClose");
            OneMailToAll(mails, "uzavřel");

            var closed = Detail(Jan, id);
            Assert.Contains("<td>Uzavřen</td>", closed.Text);
            // Closing turns the close button into a reopen button.
            Assert.Contains("value=\"Znovuotevřít požadavek\"", Control(closed, "btnClose"));
            // While the request is closed, commenting, sending a link, subscribing and setting the
            // priority are all disabled.
            Assert.False(Enabled(closed, "btnComment"));
            Assert.False(Enabled(closed, "btnSend"));
            Assert.False(Enabled(Detail(Petr, id), "btnInfo"));
            Assert.False(Enabled(Detail(Eva, id), "btnPriority"));
            Assert.Contains("Uzavření požadavku uživatelem", closed.Text);

            mails = Browser.Mails();
            // The same button now reopens the request and sends one more mail.
            closed.Submit("btnClose");
            OneMailToAll(mails, "znovuotevřel");
            var reopened = Detail(Jan, id);
            Assert.Contains("<td>Znovuotevřen</td>", reopened.Text);
            Assert.Contains("Znovuotevření požadavku uživatelem", reopened.Text);
            Assert.True(Enabled(reopened, "btnComment"));
        }

        [Fact]
        public void AnotherUserSubscribesAndUnsubscribes()
        {
            int id = Report(Jan, "Zájem");
            // btnInfo toggles petr's subscription, and each click changes its label and adds a
            // history line.
            Detail(Petr, id).Submit("btnInfo");
            var subscribed = Detail(Petr, id);
            Assert.Contains("value=\"Zrušit odběr řešení\"", Control(subscribed, "btnInfo"));
            Assert.Contains("localhost\\petr: Odhlášení odběru řešení", subscribed.Text);

            subscribed.Submit("btnInfo");
            var unsubscribed = Detail(Petr, id);
            Assert.Contains("value=\"Mám zájem o řešení\"", Control(unsubscribed, "btnInfo"));
            Assert.Contains("localhost\\petr: Přihlášení k odběru řešení", unsubscribed.Text);
        }

        [Fact]
        public void SendingALinkFromTheDetailOpensTheSendLinkPage()
        {
            int id = Report(Jan, "Odkaz");
            // The send-link button leads to incident.aspx for the same id.
            Assert.Equal("/incident.aspx?ID=" + id, Detail(Jan, id).Submit("btnSend").Url.PathAndQuery);
        }
    }
}
