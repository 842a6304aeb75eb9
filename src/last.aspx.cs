/*
 * Receives the new-incident form that WebForm15 posts across and stores it as an incident. Every
 * load first deletes incidents established more than one day earlier. On a cross-page submission
 * it reads category, subcategory, subject, message and the checked priority through WebForm15's
 * public properties. It looks up the submitter's directory mail unless the domain part is the
 * machine name, then inserts the incident, a history row and a recipient row, and mails the
 * submitter a link to the detail page. The new id is kept in incidentid; it stays 0 after a failed
 * insert, which suppresses the mail.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

using System.DirectoryServices;
using System.Net.Mail;

namespace HelpDesk
{
    public partial class last_aspx : System.Web.UI.Page
    {
        /// <summary>
        /// Id of the incident inserted on this request. A value of 0 means none was stored, and the
        /// confirmation mail is sent only when it is above 0.
        /// </summary>
        public int incidentid = 0;

        protected void Page_Load(object sender, EventArgs e)
        {
            this.Page.Title = publics.MailPrefix + " - poslední požadavky";

            // Default heading. The success message replaces it, and error texts are appended to
            // it.
            Literal1.Text = "Poslední vložené požadavky";

            // smazani pozadavku starsich nez 1 den
            SqlConnection sc2 = new SqlConnection(ConfigurationManager.ConnectionStrings["HelpDesk"].ConnectionString);
            // Runs on every request, postbacks included. A request at 10:00 removes incidents
            // established before 10:00 the previous day, and errors are ignored so the page still
            // loads.
            SqlCommand deleteCmd = new SqlCommand("DELETE FROM hd_incidents WHERE established < @vcera", sc2);
            deleteCmd.Parameters.AddWithValue("@vcera", DateTime.Now.AddDays(-1));
            try
            {
                sc2.Open();
                deleteCmd.ExecuteNonQuery();
                // The connection must be closed here because the incident insert below opens the
                // same sc2 again.
                sc2.Close();
            }
            catch { }

            if (!this.Page.IsPostBack)
            {
                // For a cross-page post, the target page's IsPostBack is false, so both checks
                // pass only for the form submission. A direct visit skips the insert.
                if (PreviousPage != null && PreviousPage.IsCrossPagePostBack)
                {
                    // ziskani dat
                    string cat = "";
                    string subcat = "";
                    string niceSubject = "";
                    string niceMessage = "";
                    string priority = "";
                    // With no category selected, the category becomes an empty string.
                    // SelectedValue is already empty when nothing is selected.
                    cat = PreviousPage.cat.SelectedItem == null ? "" : PreviousPage.cat.SelectedItem.Text;
                    subcat = PreviousPage.subCat.SelectedValue;
                    niceSubject = PreviousPage.subj.Text;
                    niceMessage = PreviousPage.msg.Text;
                    // The first checked button, in A to E order, supplies its Text as the
                    // priority. If none is checked, the priority stays empty.
                    if (PreviousPage.rbA.Checked)
                        priority = PreviousPage.rbA.Text;
                    else if (PreviousPage.rbB.Checked)
                        priority = PreviousPage.rbB.Text;
                    else if (PreviousPage.rbC.Checked)
                        priority = PreviousPage.rbC.Text;
                    else if (PreviousPage.rbD.Checked)
                        priority = PreviousPage.rbD.Text;
                    else if (PreviousPage.rbE.Checked)
                        priority = PreviousPage.rbE.Text;

                    // ziskani nastaveni
                    string serverUri = publics.GetHdServer();

                    string recipient = "";

                    // ziskani mailu uzivatele
                    string userName = this.Page.User.Identity.Name;
                    string domainName = "";
                    string accName = "";

                    // The domain part chooses the LDAP server, and the account part is matched
                    // against SAMAccountName.
                    domainName = userName.Substring(0, userName.IndexOf('\\'));
                    accName = userName.Substring(userName.LastIndexOf('\\') + 1);

                    // A domain part equal to the machine name denotes a local account, so no
                    // directory is queried and recipient stays empty.
                    if (domainName != Environment.MachineName)
                    {
                        DirectoryEntry root = new DirectoryEntry("LDAP://" + domainName);
                        DirectorySearcher mySearcher = new DirectorySearcher();
                        mySearcher.SearchRoot = root;
                        mySearcher.Filter = "(&(objectClass=user)(SAMAccountName=" + accName + "))";
                        mySearcher.SearchScope = SearchScope.Subtree;
                        mySearcher.PropertiesToLoad.Add("mail");

                        try
                        {
                            SearchResultCollection result = mySearcher.FindAll();

                            // Every value is visited, so the last non-empty mail value found is
                            // kept.
                            foreach (SearchResult resEnt in result)
                            {
                                foreach (string propName in resEnt.Properties.PropertyNames)
                                {
                                    foreach (string propValue in resEnt.Properties[propName])
                                    {
                                        if (propName == "mail")
                                        {
                                            if (propValue.Length > 0)
                                            {
                                                recipient = propValue;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Lookup errors are appended, and the incident is still stored without
                            // a submitter address.
                            Literal1.Text += "Došlo k chybě (1020134): " + ex.Message + "<br />";
                        }
                    }

                    // zapis do databaze
                    SqlCommand cmd1 = new SqlCommand("INSERT INTO hd_incidents (established, submitter, priority, cat, subcat, subject, msg, vstate) VALUES (GETDATE(), @submitter, @priority, @cat, @subcat, @subject, @msg, @vstate)SELECT SCOPE_IDENTITY()", sc2);
                    // The preceding insert and SELECT SCOPE_IDENTITY() run as one batch, so
                    // ExecuteScalar returns the new incident's id. The initial state comes from
                    // the HdState1 appSetting.
                    cmd1.Parameters.AddWithValue("@submitter", this.Page.User.Identity.Name);
                    cmd1.Parameters.AddWithValue("@priority", priority);
                    cmd1.Parameters.AddWithValue("@cat", cat);
                    cmd1.Parameters.AddWithValue("@subcat", subcat);
                    cmd1.Parameters.AddWithValue("@subject", niceSubject);
                    cmd1.Parameters.AddWithValue("@msg", niceMessage);
                    cmd1.Parameters.AddWithValue("@vstate", ConfigurationManager.AppSettings["HdState1"]);
                    try
                    {
                        sc2.Open();
                        // The decimal identity is converted to the int used by the history and
                        // recipient rows.
                        incidentid = Convert.ToInt32(cmd1.ExecuteScalar());

                        // Logs action id 1 and registers the submitter's address as a recipient of
                        // this incident, even when it is empty. comment.aspx later mails these
                        // addresses but skips empty ones.
                        SqlCommand cmd2 = new SqlCommand("INSERT INTO hd_history (cas, incidentid, name, akceid, akce) VALUES (GETDATE(), @incidentid, @name, @akceid, @akce)INSERT INTO hd_recipients (incidentid, recipient) VALUES (@incidentid, @recipient)", sc2);
                        cmd2.Parameters.AddWithValue("@incidentid", incidentid);
                        cmd2.Parameters.AddWithValue("@name", this.Page.User.Identity.Name);
                        cmd2.Parameters.AddWithValue("@akceid", 1);
                        cmd2.Parameters.AddWithValue("@akce", "Založení požadavku");
                        cmd2.Parameters.AddWithValue("@recipient", recipient);
                        cmd2.ExecuteNonQuery();

                        Literal1.Text = "Váš požadavek byl úspěšně uložen do databáze pod ID " + incidentid;

                        sc2.Close();
                    }
                    catch (Exception ex)
                    {
                        Literal1.Text += "Došlo k chybě (1020184): " + ex.Message + "<br />";
                        // Resetting the id to 0 marks the failure, so no confirmation mail is
                        // sent.
                        incidentid = 0;
                    }

                    // Mail is sent only when an address was found and the incident was stored.
                    if (recipient.Length > 0 && incidentid > 0)
                    {

                        // odeslani mailu uzivateli
                        MailMessage mailmsg1 = new MailMessage();
                        mailmsg1.From = new MailAddress(publics.FromMail, publics.FromName);
                        mailmsg1.Subject = publics.MailPrefix + " - založení požadavku " + incidentid + ": " + niceSubject;
                        mailmsg1.Body = "Váš požadavek byl přijat pod č. " + incidentid + " - <a href=\"" + serverUri + "detail.aspx?ID=" + incidentid + "\">" + serverUri + "detail.aspx?ID=" + incidentid + "</a>";
                        mailmsg1.IsBodyHtml = true;
                        mailmsg1.To.Add(new MailAddress(recipient));

                        // SmtpClient takes its server settings from configuration. A send failure
                        // is only reported on the page.
                        SmtpClient smtp = new SmtpClient();
                        try
                        {
                            smtp.Send(mailmsg1);
                        }
                        catch (Exception ex)
                        {
                            Literal1.Text += "Došlo k chybě (1020212): " + ex.Message + "<br />";
                        }
                        finally
                        {
                            // The message is disposed whether or not sending succeeded.
                            mailmsg1.Dispose();
                        }
                    }
                    Literal1.Text += recipient;
                }
            }
        }

        // Vytvorime si vlastni public property, ktera umozni prohledat UI tridu PreviousPage
        public WebForm15 PreviousPage
        {
            // Hides Page.PreviousPage with a typed version so that WebForm15's public properties
            // can be read. The cast throws if the posting page is of another type.
            get
            {
                return (WebForm15)base.PreviousPage;
            }
        }
    }
}
