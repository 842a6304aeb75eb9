/*
 * Lets an administrator find directory users and save one chosen e-mail address as a recipient row
 * with incident id 0. btnCheck_Click fills lbNames with "display name - mail" entries.
 * lbNames_SelectedIndexChanged parses the chosen entry back and enables btnSend only for a real
 * address, which btnSend_Click then inserts. sMail is kept in ViewState because the address must
 * survive the postbacks between these steps.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.DirectoryServices;
using System.Data.SqlClient;

namespace HelpDesk.admin
{
    public partial class WebForm13 : System.Web.UI.Page
    {
        public string chyba = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            Page.Title = 
                publics.MailPrefix 
                + " - správa administrátorů";
        }
        //
        // pomocné proměnné
        //
        
        private string sMail { get { return ViewState["sMail"] as string ?? ""; } set { ViewState["sMail"] = value; } }
        private string sDisplayName = "";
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

                // Only domain accounts are searched; a local machine account skips this block,
                // leaving the list empty and btnSend disabled.
                DirectoryEntry entry = new DirectoryEntry("LDAP://" + userdomain);
                DirectorySearcher mySearcher = new DirectorySearcher();

                mySearcher.SearchRoot = entry;
                // Substring match on account name; input "ab*" is escaped to "ab\2a", giving
                // (SAMAccountName=*ab\2a*), so user text cannot add wildcards or groups to the
                // filter.
                mySearcher.Filter = "(&(objectClass=user)(SAMAccountName=*" + publics.EscapeLdapFilter(txtNames.Text) + "*))";
                mySearcher.SearchScope = SearchScope.Subtree;
                mySearcher.PropertiesToLoad.Add("DisplayName");
                mySearcher.PropertiesToLoad.Add("mail");

                try
                {
                    SearchResultCollection resultCol = mySearcher.FindAll();

                    foreach (SearchResult resEnt in resultCol)
                    {
                        // Both values are reset per result, so an entry missing displayName or
                        // mail does not inherit the previous user's values.
                        sDisplayName = "";
                        sMail = "žádný e-mail";
                        foreach (string propertyName in resEnt.Properties.PropertyNames)
                        {
                            foreach (string property in resEnt.Properties[propertyName])
                            {
                                // Property names in a SearchResult come back in lowercase, so
                                // "displayname" matches the DisplayName property loaded above.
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

                        // The " - " separator is what lbNames_SelectedIndexChanged splits on to
                        // recover the name and the address.
                        lbNames.Items.Add(sDisplayName + " - " + sMail);
                    }
                }
                catch (Exception ex)
                {
                    Literal1.Text += "Došlo k chybě: " + ex.Message;
                }
            }
            // A new search clears the list, so sending waits until an entry is picked again.
            btnSend.Enabled = false;
        }
        protected void lbNames_SelectedIndexChanged(object sender, EventArgs e)
        {
            string selectedText = lbNames.SelectedItem.ToString();
            // The name runs up to the first " - " and the address starts after the last one, so
            // for "A - B - c" the name is "A" and the address is "c".
            string displayName = selectedText.Substring(0, selectedText.IndexOf(" - "));
            string userMail = selectedText.Substring(selectedText.LastIndexOf(" - ") + 3);
            sMail = userMail;
            // The placeholder text used for users without mail keeps btnSend disabled.
            if (userMail != "žádný e-mail") { btnSend.Enabled = true; }
            else { btnSend.Enabled = false; }
            txtAddress.Text = displayName;
        }
        protected void btnSend_Click(object sender, EventArgs e)
        {
            //
            // ULOZENI PRIJEMCE
            //
            SqlConnection recipientConn = new SqlConnection(
                    ConfigurationManager.ConnectionStrings["HelpDesk"].ConnectionString);
            SqlCommand recipientCmd = new SqlCommand(
                  "INSERT INTO hd_recipients (incidentid, recipient)"
                + "VALUES (0, @recipient)", recipientConn);
            recipientCmd.Parameters.AddWithValue("@recipient", sMail);
            try
            {
                recipientConn.Open();
                recipientCmd.ExecuteNonQuery();
                recipientConn.Close();
                Literal1.Text = "Hotovo";
            }
            catch
            {
                chyba = chyba + "Chyba 103<br />";
            }
        }
    }
}
