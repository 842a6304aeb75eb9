/*
 * Adds a comment to an existing incident. The incident id is read from the ID query-string value
 * on every load. The button handler then runs four stages in order: it reads the incident subject,
 * inserts the comment and a history row and keeps the new comment id, stores an optional uploaded
 * file linked to that id, and finally looks up the user's directory mail and mails everyone listed
 * for this incident or for incident 0. A failure in the first stage ends the handler, while errors
 * in later stages are written to litError and the handler carries on.
 */
using System;
using System.Data.SqlClient;
using System.Configuration;
using System.IO;
using System.Data;
using System.Net.Mail;
using System.DirectoryServices;
using System.Linq;

namespace HelpDesk
{
    public partial class comment : System.Web.UI.Page
    {
        /// <summary>
        /// Assigned in Page_Load on every request, postbacks included, so it is already set when
        /// btnAkce_Click runs.
        /// </summary>
        public int incidentid;
        /// <summary>
        /// Identity of the comment row inserted by btnAkce_Click. The attachment row stores it in
        /// its cid column, which ties the file to the comment.
        /// </summary>
        public int cid = 0;
        /// <summary>
        /// The incident subject read at the start of btnAkce_Click and reused in the mail subject.
        /// </summary>
        public string mailsubject = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            this.Page.Title = publics.MailPrefix + " - přidání komentáře";

            // Convert.ToInt32 gives 0 for a missing ID, and any value of 0 or below falls back to
            // incident 1. For example, ID=-5 yields 1, and non-numeric text throws.
            if (Convert.ToInt32(Request.QueryString["ID"]) > 0)
            {
                incidentid = Convert.ToInt32(Request.QueryString["ID"]);
            }
            else
            {
                incidentid = 1;
            }
            hlDetail.NavigateUrl = "~/detail.aspx?ID=" + incidentid;
            hlDetail.Text = "Detail požadavku";
        }

        protected void btnAkce_Click(object sender, EventArgs e)
        {
            SqlConnection sc2 = new SqlConnection(ConfigurationManager.ConnectionStrings["HelpDesk"].ConnectionString);
            try
            {
                sc2.Open();
                SqlCommand cmd = new SqlCommand("SELECT subject FROM hd_incidents WHERE id=@incidentid", sc2);
                cmd.Parameters.AddWithValue("@incidentid", incidentid);
                // ExecuteScalar returns null when no incident has this id. ToString then throws,
                // and the catch ends the handler before anything is inserted.
                mailsubject = cmd.ExecuteScalar().ToString();

                // The comment insert, SELECT SCOPE_IDENTITY() and the history insert (action id
                // 14) run as one batch. ExecuteScalar returns the first column of the first result
                // set, which is the new comment's identity.
                SqlCommand cmd1 = new SqlCommand(
                    "INSERT INTO hd_comments (cas, incidentid, name, comment) VALUES (GETDATE(), @incidentid, @name, @comment)SELECT SCOPE_IDENTITY()" +
                    "INSERT INTO hd_history (cas, incidentid, name, akceid, akce)" +
                    "VALUES (GETDATE(), @incidentid, @name, @akceid, @akce)", sc2);
                    cmd1.Parameters.AddWithValue("@incidentid", incidentid);
                    cmd1.Parameters.AddWithValue("@name", this.Page.User.Identity.Name);
                    cmd1.Parameters.AddWithValue("@comment", txtComment.Text);
                    cmd1.Parameters.AddWithValue("@akceid", 14);
                    cmd1.Parameters.AddWithValue("@akce", "Přidání komentáře");

                    // SCOPE_IDENTITY returns a decimal, so it is converted to the int that the
                    // attachment row needs.
                    cid = Convert.ToInt32(cmd1.ExecuteScalar());
              
            }
            catch (Exception ex)
            {
                mailsubject = "";
                litError.Text = "Došlo k chybě (1050059): " + ex.Message + "<br />";
                // Returning here skips the attachment and mail stages, so no file or mail refers
                // to a comment that was not created.
                return;
            }
            finally
            {
                sc2.Close();
            }

            // uloz prilohu
            SqlConnection sc = new SqlConnection(ConfigurationManager.ConnectionStrings["HelpDesk"].ConnectionString);
            try
            {
                sc.Open();
                SqlCommand cmd = new SqlCommand("INSERT INTO hd_attachments (cas, incidentid, filename, attachment, cid, contenttype) VALUES (GETDATE(), @incidentid, @filename, @attachment, @cid, @contenttype)", sc);
            
                string ctype = "";
                ctype = soubor.PostedFile.ContentType;
                // The MaxFileSize appSetting is compared with ContentLength in bytes. A missing
                // setting converts to 0, and then every file is rejected.
                int maxsize = Convert.ToInt32(ConfigurationManager.AppSettings["MaxFileSize"]);

                // velikost souboru
                if (soubor.PostedFile.ContentLength < maxsize && soubor.PostedFile.ContentLength > 0)
                {
                    // Execution reaches here only for a non-empty upload strictly smaller than
                    // MaxFileSize. For example, with MaxFileSize 1048576, a file of exactly
                    // 1048576 bytes goes to the else branch. The buffer is sized to the declared
                    // length and filled by one Read call.
                    byte[] data = new byte[soubor.PostedFile.ContentLength];
                    // reads data from bytes
                    soubor.PostedFile.InputStream.Read(data, 0, soubor.PostedFile.ContentLength);
                    // add the file contents to the insert command parameters
                    SqlParameter param = new SqlParameter("@attachment", SqlDbType.Binary);
                    param.Value = data;
                    cmd.Parameters.Add(param);

                    // filename
                    string filename = soubor.PostedFile.FileName;
                    // Path.GetFileName keeps only the last segment in case the client sent a full
                    // path.
                    string fname = Path.GetFileName(filename);

                    // pridej content-type
                    SqlParameter content = new SqlParameter("@contenttype", SqlDbType.VarChar, 200);
                    content.Value = ctype;
                    cmd.Parameters.Add(content);

                    cmd.Parameters.AddWithValue("@filename", fname);
                    cmd.Parameters.AddWithValue("@incidentid", incidentid);
                    cmd.Parameters.AddWithValue("@name", this.Page.User.Identity.Name);
                    cmd.Parameters.AddWithValue("@comment", txtComment.Text);
                    cmd.Parameters.AddWithValue("@cid", cid);
                    cmd.ExecuteNonQuery();
                }
                else
                {
                    // Appending with += keeps any message already present in litError.
                    litError.Text += "Velikost souboru není v povoleném rozsahu.";
                }
            }
            catch (Exception ex)
            {
                litError.Text = "Došlo k chybě (1050134): " + ex.Message + "<br />";
            }
            finally
            {
                sc.Close();
            }

            // This connection is opened only when the recipient list is read, and it is closed and
            // disposed in that stage's finally block.
            SqlConnection sc2b = new SqlConnection(ConfigurationManager.ConnectionStrings["HelpDesk"].ConnectionString);

            // ziskani nastaveni
            string serverUri = publics.GetHdServer();

            // ziskani mailu uzivatele
            string userName = this.Page.User.Identity.Name;
            string domainName = "";
            string accName = "";

            domainName = userName.Substring(0, userName.IndexOf('\\'));
            accName = userName.Substring(userName.LastIndexOf('\\') + 1);

            // Searches the user's domain subtree for the account and loads only its mail
            // attribute.
            DirectoryEntry root = new DirectoryEntry("LDAP://" + domainName);
            DirectorySearcher mySearcher = new DirectorySearcher();
            mySearcher.SearchRoot = root;
            mySearcher.Filter = "(&(objectClass=user)(SAMAccountName=" + accName + "))";
            mySearcher.SearchScope = SearchScope.Subtree;
            mySearcher.PropertiesToLoad.Add("mail");

            string recipient = "";
            try
            {
                SearchResultCollection result = mySearcher.FindAll();

                // Every value of every result is visited, so the last non-empty mail value wins.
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
                // A directory failure is reported, but the mail stage still runs.
                litError.Text = "Došlo k chybě (1050189): " + ex.Message + "<br />";
            }

            // odeslani mailu
            MailMessage mailmsg = new MailMessage();
            
            string m_text = "";
            // The comment is HTML-encoded because the mail body is sent as HTML.
            if (txtComment.Text.Length > 0)
            {
                m_text = Server.HtmlEncode(txtComment.Text);
            }

            mailmsg.From = new MailAddress(publics.FromMail, publics.FromName);
            mailmsg.Subject = "HelpDesk - přidání komentáře k požadavku " + incidentid + ": " + mailsubject;
            mailmsg.Body = 
                "Uživatel " + this.Page.User.Identity.Name + " přidal komentář k požadavku č. " + incidentid + " - " +
                "<a href=\"" + serverUri + "detail.aspx?ID=" + incidentid + "\">" +
                serverUri + "detail.aspx?ID=" + incidentid + "</a><br />" + m_text;
            mailmsg.IsBodyHtml = true;

            // nacteni prijemcu a odeslani mailu
            try
            {
                sc2b.Open();
                // Recipient rows with incidentid 0 receive mail for every incident, while the
                // other rows receive mail only for their own incident.
                SqlCommand cmd5 = new SqlCommand("SELECT recipient FROM hd_recipients WHERE incidentid=0 OR incidentid=@incidentid", sc2b);
                cmd5.Parameters.AddWithValue("@incidentid", incidentid);
                SqlDataReader rec5 = cmd5.ExecuteReader();
                while (rec5.Read())
                {
                    string address = rec5.GetValue(0).ToString();
                    // Empty addresses are skipped because MailAddress rejects an empty string.
                    if (address.Length > 0)
                    {
                        mailmsg.To.Add(new MailAddress(address));
                    }
                }
                rec5.Close();

                // Nothing is sent when no recipient was found. The parameterless SmtpClient takes
                // its server settings from configuration.
                if (mailmsg.To.Count > 0)
                {
                    SmtpClient smtp = new SmtpClient();
                    smtp.Send(mailmsg);
                }
            }
            catch (Exception ex)
            {
                litError.Text = "Došlo k chybě (1050235): " + ex.Message + "<br />";
            }
            finally
            {
                mailmsg.Dispose();
                sc2b.Close();
                sc2b.Dispose();
            }

            // The box is cleared after all stages, even when the attachment or mail stage reported
            // an error.
            txtComment.Text = "";
        }
    }
}
