/*
 * Sends a link to one incident by e-mail to a user picked from the directory and records that in
 * hd_history. Page_Load resolves the incident id from the query string and loads its subject on
 * every request, so btnSend_Click, which runs after it, can use both. The recipient is chosen in
 * two postbacks. btnCheck_Click fills lbNames from a search of the signed-in user's domain, and
 * lbNames_SelectedIndexChanged keeps the address in view state and enables btnSend only when one
 * exists.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.DirectoryServices;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Net.Mail;
using System.Net.Sockets;

namespace HelpDesk
{
    public partial class WebForm13 : System.Web.UI.Page
    {
        /// <summary>
        /// Plain fields, rebuilt by Page_Load on each request rather than kept across postbacks.
        /// </summary>
        public int incidentid = 0;
        public string subject = "";
        public string chyba = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            Page.Title =
                    publics.MailPrefix
                    + " - odkaz na požadavek";

            // 
            // ID INCIDENTU
            //
            if (Convert.ToInt32(Request.QueryString["ID"]) > 0)
            {
                // "?ID=42" gives 42; a missing ID converts to 0, and zero or negative values fall
                // back to 1, while non-numeric text throws FormatException.
                incidentid = Convert.ToInt32(Request.QueryString["ID"]);
            }
            else
            {
                incidentid = 1;
            }

            //
            // ZISKANI PREDMETU
            //
            SqlConnection incConn = new SqlConnection(
                                    ConfigurationManager.ConnectionStrings["HelpDesk"].ConnectionString);
            try
            {
                incConn.Open();
                SqlCommand incCmd = new SqlCommand("SELECT subject FROM hd_incidents WHERE id=@incidentid", incConn);
                incCmd.Parameters.AddWithValue("@incidentid",incidentid);
                SqlDataReader incReader = incCmd.ExecuteReader();

                // If no row matches, subject stays empty and the mail subject ends with ": ".
                if (incReader.Read())
                {
                    subject = incReader.GetValue(0).ToString();
                    
                }
                incReader.Close();
            }
            catch (Exception ex)
            {
                litError.Text += "Došlo k chybě (1070056): " + ex.Message + "<br />";
            }
            finally
            {
                incConn.Close();
            }

            Literal1.Text = chyba + "Váš komentář: ";
            Literal2.Text = "Příjemce:";
            Literal3.Text = "Vyberte uživatele ze seznamu nalezených: ";

            // The detail link uses the same id, so a fallback to 1 points at incident 1.
            HyperLink1.NavigateUrl = "~/detail.aspx?ID=" + incidentid ;
            HyperLink1.Text = "Detail požadavku";

        }
        //
        // Pomocne polozky
        //
        private string sMail { get { return ViewState["sMail"] as string ?? ""; } set { ViewState["sMail"] = value; } }
        /// <summary>
        /// Reset per request; it only carries each result's name while the search loop builds the
        /// list.
        /// </summary>
        private string sDisplayName = "";

        protected void btnSend_Click(object sender, EventArgs e)
        {
            string Comment = "";
            // User text is HTML-encoded because the mail body is sent as HTML.
            if (txtComment.Text != "") { Comment = "<h4>Komentář uživatele</h4>" + HttpUtility.HtmlEncode(txtComment.Text); };

            // GetHdServer appends a trailing slash when it is missing, so "detail.aspx" can be
            // concatenated directly.
            string hdserver = publics.GetHdServer();
            //
            // ODESLANI EMAILU
            //
            MailMessage message = new MailMessage();
            message.From = new System.Net.Mail.MailAddress(publics.FromMail, publics.FromName);
            // sMail comes from the view state set by the last selection; btnSend is enabled only
            // after an entry with an address was picked.
            message.To.Add(new System.Net.Mail.MailAddress(sMail));
            message.Subject = publics.MailPrefix
                            + " - odkaz na požadavek "
                            + incidentid
                            + ": "
                            + subject;
            message.Body = "Uživatel "
                            + Page.User.Identity.Name
                            + " Vám zaslal odkaz na požadavek č. "
                            + incidentid
                            + " - <a href=\""
                            + hdserver
                            + "detail.aspx?ID="
                            + incidentid
                            + "\">"
                            + hdserver
                            + "detail.aspx?ID="
                            + incidentid
                            + "</a>"
                            + Comment;
            message.IsBodyHtml = true;

            //
            // Poslani emailu
            //
            SmtpClient mailClient = new SmtpClient();
            // SmtpClient takes its host and port from the application's mail settings
            // configuration; if Send throws, the history insert below is never reached.
            mailClient.Send(message);
            message.Dispose();

            //
            // ZAPISOVANI HISTORIE
            //
            SqlConnection historyConn = new SqlConnection(
                                    ConfigurationManager.ConnectionStrings["HelpDesk"].ConnectionString);
            // History is written only after the mail was sent, with the sender's identity name as
            // the actor.
            SqlCommand historyCmd = new SqlCommand(
                    "INSERT INTO hd_history (cas, incidentid, name, akceid, akce)"
                    + "VALUES (GETDATE(), @incidentid, @name, @akceid, @akce)", historyConn);
            string akce = "Odeslání odkazu na požadavek";

            historyCmd.Parameters.AddWithValue("@incidentid", incidentid);
            historyCmd.Parameters.AddWithValue("@name", Page.User.Identity.Name);
            historyCmd.Parameters.AddWithValue("@akceid", 22);
            historyCmd.Parameters.AddWithValue("@akce", akce);
            try
            {
                historyConn.Open();
                historyCmd.ExecuteNonQuery();
                historyConn.Close();
                // Overwrites the comment prompt set in Page_Load with the success text.
                Literal1.Text = "Hotovo";
            }
            catch (Exception ex)
            {
                litError.Text = "Došlo k chybě (1070124): " + ex.Message + "<br />";
            }
        }
        protected void btnCheck_Click(object sender, EventArgs e)
        {
            //
            // VYCISTENI OBSAHU PRO POLOZKY
            //
            lbNames.Items.Clear();

            //
            // Nahrazení zadáných znaků do proměnných
            //
            string user = Page.User.Identity.Name;
            string userdomain = "";
            userdomain = user.Substring(0, user.IndexOf('\\'));

            //
            // NALEZENI PRISLUSNYCH UDAJU
            //
            if (userdomain != Environment.MachineName)
            {
                // Only domain accounts are searched; a local machine account leaves the list empty
                // and btnSend disabled.
                DirectoryEntry entry = new DirectoryEntry("LDAP://" + userdomain);
                DirectorySearcher mySearcher = new DirectorySearcher();

                mySearcher.SearchRoot = entry;
                // Escaping turns user wildcards and parentheses into literals, so "ab*" becomes
                // "ab\2a" inside the *...* substring match.
                mySearcher.Filter = "(&(objectClass=user)(SAMAccountName=*" + publics.EscapeLdapFilter(txtNames.Text) + "*))";
                mySearcher.SearchScope = SearchScope.Subtree;
                mySearcher.PropertiesToLoad.Add("DisplayName");
                mySearcher.PropertiesToLoad.Add("mail");

                try
                {
                    SearchResultCollection resultCol = mySearcher.FindAll();

                    foreach (SearchResult resEnt in resultCol)
                    {
                        sDisplayName = "";
                        // Reset per result so a user without mail gets the placeholder text
                        // instead of the previous address; after the loop it holds the last
                        // result's value.
                        sMail = "žádný e-mail";
                        foreach (string propertyName in resEnt.Properties.PropertyNames)
                        {
                            foreach (string property in resEnt.Properties[propertyName])
                            {
                                // SearchResult property names are lowercase, matching
                                // "displayname" and "mail".
                                if (propertyName == "displayname")
                                    sDisplayName = property;
                                if (propertyName == "mail")
                                {
                                    if (property.Length > 0)
                                    {
                                        sMail = property;
                                    }
                                    else
                                    {
                                        sMail = "žádný e-mail";
                                    }
                                }
                            }
                        }

                        // The " - " separator is what lbNames_SelectedIndexChanged splits on.
                        lbNames.Items.Add(sDisplayName + " - " + sMail);
                    }
                }
                catch (Exception ex)
                {
                    litError.Text = "Došlo k chybě (1070188): " + ex.Message + "<br />";
                }
            }
            // A new search clears the list, so sending waits for a fresh selection.
            btnSend.Enabled = false;
        }
        protected void lbNames_SelectedIndexChanged(object sender, EventArgs e)
        {
            string selectedText = lbNames.SelectedItem.ToString();
            // The name ends at the first " - " and the address starts after the last one, so "A -
            // B - c" yields name "A" and address "c".
            string displayName = selectedText.Substring(0, selectedText.IndexOf(" - "));
            sMail = selectedText.Substring(selectedText.LastIndexOf(" - ") + 3);
            // The placeholder for missing mail keeps btnSend disabled, so no MailAddress is built
            // from it.
            if (sMail != "žádný e-mail") { btnSend.Enabled = true; }
            else { btnSend.Enabled = false; }
            txtAddress.Text = displayName;
        }
    }
}
