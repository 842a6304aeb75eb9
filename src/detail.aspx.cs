using System;
using System.Net.Mail;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Configuration;
using System.DirectoryServices;

namespace HelpDesk
{
    /// <summary>
    /// A new instance serves each request, so the public fields below are per-request state that
    /// Page_Load rebuilds before any click handler reads them.
    /// </summary>
    public class detail_aspx : System.Web.UI.Page
    {
        public bool isAdmin;            // je požadavek přihlášeného uživatele v referenci HD_Admins?
        public bool isRecipient;        // je přihlášený uživatel registrován pro řešení daného požadavku?
        public bool isResitel;          // je přihlášený uživatel zapsaný jako řešitel požadavku v seznamu řešitelů požadavku?
        public bool isSubmitter;        // je přihlášený uživatel zakladatelem (odesílatelem) požadavku?
        public bool isClosed;           // je požadavek uzavřený?
        /// <summary>
        /// Any ID that converts to 0 or less, including a missing parameter, becomes 1 in
        /// Page_Load.
        /// </summary>
        public int incidentid = 0;      // identifikátor požadavku z URL parametru
        /// <summary>
        /// If no row matches incidentid, state keeps 0, so the page treats the request as closed
        /// and disables most controls.
        /// </summary>
        public int state = 0;           // stav požadavku (State) ... 0: uzavřen 1: nahlášen 2: v řešení 3: znovuotevřen
        /// <summary>
        /// Filled only by btnClose_Click, from the subject column; elsewhere it keeps its empty
        /// initial value.
        /// </summary>
        public string incidentname = "";// předmět požadavku
        /// <summary>
        /// Holds the resitel column as text. Page_Load compares it by exact string match with the
        /// login to set isResitel, and btnGive_Click uses it as the login whose mail gets the
        /// takeover notice.
        /// </summary>
        public string oldResitel = "";  // aktuální řešitel požadavku
        public string sState = "";      // textový popis stavu požadavku
        public string MyURL;
        /// <summary>
        /// Concatenated directly in front of detail.aspx in mail links, so it has to carry its own
        /// trailing separator.
        /// </summary>
        public string HdServer = publics.GetHdServer(); // název serveru, na kterém je HelpDesk nainstalován
        /// <summary>
        /// Only zero versus non-zero matters. For example, 2 matching rows still just mean the user
        /// is a recipient.
        /// </summary>
        public int isrecp = 0;          // počet záznamů přihlášeného uživatele mezi příjemci požadavku
        public int issub = 0;           // počet požadavků, jejichž zakladatelem je přihlášený uživatel

        /// <summary>
        /// btnGive.Text switches between these two labels: GIVE for the current solver, GET for an
        /// admin who isn't the solver.
        /// </summary>
        public const string GIVE = "Předat požadavek";  // konstanta pro popisek button na předání požadavku
        public const string GET  = "Převzít požadavek"; // konstanta pro popisek button na převzetí požadavku

        protected DataList DataList1;
        protected Button btnInfo;
        protected Button btnComment;
        protected Button btnSend;
        protected Button btnClose;
        protected Button btnGive;
        protected TextBox txtGive;
        protected Button btnPriority;
        protected DropDownList ddlPriority;
        protected Literal Literal1;
        protected DataList DataList2;
        protected DataList dlComments;
        protected SqlDataSource dsComments;
        protected SqlDataSource dsHistory;
        protected SqlDataSource dsDetails;

        protected void Page_Load(object sender, EventArgs e)
        {
            // The same MailPrefix also starts the subject of mails sent by btnGive_Click.
            Page.Title = publics.MailPrefix + " - detail požadavku";

            // Convert.ToInt32 turns a missing ID into 0 and throws on text that isn't a number.
            // Example: ID=42 gives 42, while ID=-5 or no ID gives 1.
            if (Convert.ToInt32(Request.QueryString["ID"]) > 0)
            {
                incidentid = Convert.ToInt32(Request.QueryString["ID"]);
            }
            else
            {
                incidentid = 1;
            }

            // The comment and send buttons post to other pages and carry the same ID in their
            // query string.
            btnComment.PostBackUrl = "~/comment.aspx?ID=" + incidentid;
            btnSend.PostBackUrl = "~/incident.aspx?ID=" + incidentid;
            // Cleared on each request; every caught error later appends a line with a numeric code
            // and a <br /> to it.
            Literal1.Text = "";

            // Supplies the configured HdActionID to dsHistory as the parameter akceid.
            dsHistory.SelectParameters.Add("akceid", ConfigurationManager.AppSettings["HdActionID"]);

            // kontrola, zda jsme ve skupině HD_Admins:
            if (User.IsInRole(ConfigurationManager.AppSettings["HdAdmins"]))
            {
                // isAdmin only widens what the admin block below shows; none of the click handlers
                // reads it.
                isAdmin = true;
            }
            else
            {
                isAdmin = false;
            }

            // All five commands share this connection and run in one open/close pass below: the
            // view insert, the two counts, the solver read, then the state read.
            SqlConnection SQLcon2 = new SqlConnection(ConfigurationManager.ConnectionStrings["HelpDesk"].ConnectionString);
            // Logs a view (akceid 2) on every load. There is no IsPostBack check, so a click on
            // any button also adds a view row before the handler adds its own row.
            SqlCommand SQLcmd3 = new SqlCommand("INSERT INTO hd_history (cas, incidentid, name, akceid, akce) VALUES (GETDATE(), @incidentid, @name, @akceid, @akce)", SQLcon2);
            SQLcmd3.Parameters.AddWithValue("@incidentid", incidentid);
            SQLcmd3.Parameters.AddWithValue("@name", Page.User.Identity.Name);
            SQLcmd3.Parameters.AddWithValue("@akceid", 2);                      // Prohlížení požadavku
            SQLcmd3.Parameters.AddWithValue("@akce", "Prohlížení požadavku");   // Prohlížení požadavku
            // zjištění, zda jsou v hd_recipients data pro incidentid a Page.User.Identity.Name
            // pokud ano, v daném požadavku je přihlášený uživatel registrován jako min. jeden z příjemců
            SqlCommand SQLcmd4 = new SqlCommand("SELECT COUNT (*) FROM hd_recipients WHERE incidentid=@incidentid AND recipient=@recipient", SQLcon2);
            SQLcmd4.Parameters.AddWithValue("@incidentid", incidentid);
            // příjemci jsou zapsáni e-mailem (btnInfo_Click), proto se hledá e-mail přihlášeného uživatele
            string adUser = Page.User.Identity.Name;
            string adDomene = adUser.Substring(0, adUser.IndexOf('\\'));
            SearchResult adEntry = null;
            try
            {
                // Accounts local to this machine are not searched in the directory, so adEntry
                // stays null and the login itself is used below.
                if (adDomene != System.Environment.MachineName)
                {
                    // FindOne returns the first user whose SAMAccountName equals the part after
                    // the last backslash, or null when nothing matches.
                    adEntry = new DirectorySearcher(new DirectoryEntry("LDAP://" + adDomene), "(&(objectClass=user)(SAMAccountName=" + adUser.Substring(adUser.LastIndexOf('\\') + 1) + "))").FindOne();
                }
            }
            catch (Exception ex)
            {
                Literal1.Text = Literal1.Text + "Chyba (1040089): " + ex.Message + "<br />";
            }
            // Recipients are stored as e-mail addresses where the directory has one, so the count
            // compares against the first mail value. With no entry or no mail value, it falls back
            // to the login name.
            SQLcmd4.Parameters.AddWithValue("@recipient", adEntry != null && adEntry.Properties["mail"].Count > 0 ? adEntry.Properties["mail"][0] : adUser);
            // zjištění aktuálního řešitele požadavku
            SqlCommand SQLcmd5 = new SqlCommand("SELECT resitel FROM hd_incidents WHERE id=@incidentid", SQLcon2);
            SQLcmd5.Parameters.AddWithValue("@incidentid", incidentid);
            SQLcmd5.Parameters.AddWithValue("@resitel", Page.User.Identity.Name);
            // zjištění, kdo je zakladatelem (odesílatelem) daného požadavku
            SqlCommand SQLcmd6 = new SqlCommand("SELECT COUNT (*) FROM hd_incidents WHERE id=@incidentid AND submitter=@submitter", SQLcon2);
            SQLcmd6.Parameters.AddWithValue("@incidentid", incidentid);
            SQLcmd6.Parameters.AddWithValue("@submitter", Page.User.Identity.Name);
            // získání aktuálního stavu požadavku
            SqlCommand SQLcmd7 = new SqlCommand("SELECT state FROM hd_incidents WHERE id=@incidentid", SQLcon2);
            SQLcmd7.Parameters.AddWithValue("@incidentid", incidentid);

            try
            {
                // Each SqlDataReader is closed before the next command runs, because by default
                // one connection allows only one open reader at a time.
                SQLcon2.Open();
                SQLcmd3.ExecuteNonQuery();
                // COUNT(*) comes back as int, so the direct cast holds.
                isrecp = (int)SQLcmd4.ExecuteScalar();
                issub = (int)SQLcmd6.ExecuteScalar();

                // načtení aktuálního řešitele

                SqlDataReader SQLreader5 = SQLcmd5.ExecuteReader();
                // With no matching row, oldResitel keeps its empty string.
                if (SQLreader5.Read())
                {
                    oldResitel = SQLreader5.GetValue(0).ToString();
                }
                SQLreader5.Close();

                // načtení aktuální hodnoty proměnné state

                SqlDataReader SQLreader7 = SQLcmd7.ExecuteReader();
                if (SQLreader7.Read())
                {
                    state = Convert.ToInt32(SQLreader7.GetValue(0));
                }
                SQLreader7.Close();

                SQLcon2.Close();
            }
            catch (Exception ex)
            {
                // A failure anywhere in this block leaves the fields not yet read at their
                // defaults (isrecp 0, issub 0, oldResitel empty, state 0), so the page then shows
                // the request as closed.
                Literal1.Text = Literal1.Text + "Chyba (1040132): " + ex.Message + "<br />";
            }

            // sState is only a label, and the controls below are chosen from state itself.
            // Example: state 2 gives "v řešení", and 7 gives "jiný stav".
            switch (state)
            {
                case 0:
                    sState = "uzavřený";
                    break;
                case 1:
                    sState = "nahlášený";
                    break;
                case 2:
                    sState = "v řešení";
                    break;
                case 3:
                    sState = "znovuotevřený";
                    break;
                default:
                    sState = "jiný stav";
                    break;
            }

            // Later blocks assign the same controls again, and the last assignment wins. For
            // example, on a closed request btnGive and the priority controls are enabled again
            // further down if the user is its solver.
            if (state == 0)
            {
                // požadavek je uzavřený, uživatel, který ho uzavřel, ho může znovu otevřít
                btnClose.Text = "Znovuotevřít požadavek";
                btnInfo.Enabled = false;
                btnComment.Enabled = false;
                btnSend.Enabled = false;
                btnGive.Enabled = false;
                txtGive.Enabled = false;
                btnPriority.Enabled = false;
                ddlPriority.Enabled = false;
            }
            else
            {
                // požadavek je otevřený, uživatel, který ho má uzavřít, mu odpoví a klikne na tlačítko Uzavřít požadavek
                btnClose.Text = "Uzavřít požadavek";
            }

            // Worked case: an admin on an open request who is neither submitter nor solver ends
            // with btnClose shown but disabled, btnGive shown, enabled and labelled GET by the
            // else branch below, and txtGive and the priority controls shown but disabled.
            if (isAdmin)
            {
                //** Admin vidí všechny ovládací prvky
                btnInfo.Visible = true;
                btnComment.Visible = true;
                btnClose.Visible = true;
                btnClose.Enabled = false;
                btnGive.Visible = true;
                txtGive.Visible = true;
                txtGive.Enabled = false;
                if (!isResitel) { btnGive.Text = GET; }
                btnPriority.Visible = true;
                ddlPriority.Visible = true;
                btnPriority.Enabled = false;
                ddlPriority.Enabled = false;
            }

            // isRecipient decides what btnInfo_Click does on the postback: false adds a
            // hd_recipients row, true deletes the matching rows.
            if (isrecp == 0)
            {
                // požadavek není sledován a uživatel chce žádost o řešení
                isRecipient = false;
                btnInfo.Text = "Mám zájem o řešení";
            }
            else
            {
                // požadavek je sledován a uživatel požádal o zastavení dodávky mailu
                isRecipient = true;
                btnInfo.Text = "Zrušit odběr řešení"; // příp. Odhlásit se z odběru mailů
            }

            // The submitter is matched by login name. For the submitter, btnInfo is disabled and
            // btnClose is enabled, even on a closed request, where its text offers reopening.
            if (issub == 0)
            {
                // není zakladatelem požadavku
                isSubmitter = false;
            }
            else
            {
                // je zakladatelem požadavku
                isSubmitter = true;
                btnInfo.Enabled = false;
                btnInfo.ToolTip = "Založením požadavku jste automaticky příjemci řešení";
                btnClose.Visible = true;
                btnClose.Enabled = true; // zakladatel může požadavek uzavřít
            }

            if (oldResitel == Page.User.Identity.Name)
            {
                // aktuální uživatel je zapsán jako aktuální řešitel požadavku
                isResitel = true;
                btnInfo.Enabled = false;
                btnClose.Visible = true;
                btnClose.Enabled = true;
                btnGive.Visible = true;
                btnGive.Enabled = true;
                btnGive.Text = GIVE;
                txtGive.Visible = true;
                txtGive.Enabled = true;
                btnPriority.Visible = true;
                ddlPriority.Visible = true;
                btnPriority.Enabled = true;
                ddlPriority.Enabled = true;
            }
            else
            {
                // aktuální uživatel není zapsán jako aktuální řešitel požadavku
                isResitel = false;

                if (isAdmin)
                {
                    //** Admin zatím jen přes Převzít požadavek a to, co z toho vyplývá
                    btnGive.Visible = true;
                    btnGive.Enabled = true;
                    btnGive.Text = GET;
                }
            }
        }

        /// <summary>
        /// Runs after Page_Load, so incidentid is already set. The new priority is the dropdown's
        /// posted selected value.
        /// </summary>
        protected void btnPriority_Click(object sender, EventArgs e)
        {
            // změna priority požadavku
            SqlConnection SQLcon4 = new SqlConnection(ConfigurationManager.ConnectionStrings["HelpDesk"].ConnectionString);
            // Both statements run as one batch and share the parameters. There is no explicit
            // transaction, so each statement commits on its own; if the history insert fails, the
            // priority is still changed.
            SqlCommand SQLcmd11 = new SqlCommand("UPDATE hd_incidents SET priority=@priority WHERE id=@incidentid INSERT INTO hd_history (cas, incidentid, name, akceid, akce) VALUES (GETDATE(), @incidentid, @name, @akceid, @akce)", SQLcon4);
            SQLcmd11.Parameters.AddWithValue("@priority", ddlPriority.SelectedValue);
            SQLcmd11.Parameters.AddWithValue("@incidentid", incidentid);
            SQLcmd11.Parameters.AddWithValue("@name", Page.User.Identity.Name);
            SQLcmd11.Parameters.AddWithValue("@akceid", 21);                // Změna priority
            SQLcmd11.Parameters.AddWithValue("@akce", "Změna priority");    // Změna priority

            try
            {
                SQLcon4.Open();
                SQLcmd11.ExecuteNonQuery();
                SQLcon4.Close();
            }
            catch (Exception ex)
            {
                Literal1.Text = Literal1.Text + "Chyba (1040278): " + ex.Message + "<br />";
            }
        }

        /// <summary>
        /// Toggles the signed-in user's subscription to this request's notices, choosing insert or
        /// delete from the isRecipient value Page_Load computed on this same postback.
        /// </summary>
        protected void btnInfo_Click(object sender, EventArgs e)
        {
            string akce = "";
            int akceid = 0;
            string sql = "";
            string recipient;
            string adUser;
            string adDomene;
            string adJmeno;

            // isRecipient se nastavuje v Page_Load
            if (isRecipient == false)
            {
                // požadavek je odeslaný, ale uživatel o něm nechce dostávat informace (není příjemcem)
                akceid = 16;
                akce = "Odhlášení odběru řešení";
                // The INSERT does not check for an existing row, and Page_Load's count treats any
                // number of rows as subscribed.
                sql = "INSERT INTO hd_recipients (incidentid, recipient) VALUES (@incidentid, @recipient)";
                btnInfo.Text = "Odhlásit odběr řešení"; // příp. Nechci odebírat informace
                btnInfo.ToolTip = "Ukončí příjem informačních e-mailů k tomuto požadavku";
            }
            else
            {
                // požadavek je odeslaný a uživatel o něm chce dostávat informace (je příjemcem)
                akceid = 15;
                akce = "Přihlášení k odběru řešení";
                // Removes every row for this recipient and incident, duplicates included.
                sql = "DELETE FROM hd_recipients WHERE recipient=@recipient AND incidentid=@incidentid";
                btnInfo.Text = "Mám zájem o řešení"; // příp. Odebírat informace
                btnInfo.ToolTip = "Umožní příjem informačních e-mailů k tomuto požadavku";
            }

            // získání mailu přihlášeného uživatele
            recipient = "";
            adUser = Page.User.Identity.Name;
            adDomene = "";
            adJmeno = "";
            adDomene = adUser.Substring(0, adUser.IndexOf('\\'));
            adJmeno = adUser.Substring(adUser.LastIndexOf('\\') + 1);
            if (adDomene != System.Environment.MachineName)
            {
                DirectoryEntry ldapConnection = new DirectoryEntry("LDAP://" + adDomene);
                DirectorySearcher searcher = new DirectorySearcher();
                searcher.SearchRoot = ldapConnection;
                searcher.Filter = "(&(objectClass=user)(SAMAccountName=" + adJmeno + "))";
                searcher.SearchScope = SearchScope.Subtree;
                // Only mail is requested, but the loops below still check each property name and
                // skip everything except mail.
                searcher.PropertiesToLoad.Add("mail");
                try
                {
                    // FindAll can return several users, and the last non-empty mail of the last
                    // result wins. Example: two results with mails a and b leave recipient as b.
                    SearchResultCollection results = searcher.FindAll();

                    foreach (SearchResult searchResult in results)
                    {
                        foreach (string strPropertyName in searchResult.Properties.PropertyNames)
                        {
                            foreach (string strValue in searchResult.Properties[strPropertyName])
                            {
                                if (strPropertyName == "mail")
                                {
                                    if (strValue.Length > 0)
                                    {
                                        recipient = strValue;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Literal1.Text = Literal1.Text + "Došlo k chybě (1040353): " + ex.Message + "<br />";
                }
            }

            SqlConnection SQLcon2 = new SqlConnection(ConfigurationManager.ConnectionStrings["HelpDesk"].ConnectionString);
            // sql is one of the two fixed statements above, prefixed to the history insert, so
            // both statements share the same five parameters.
            SqlCommand SQLcmd3 = new SqlCommand(sql + " INSERT INTO hd_history (cas, incidentid, name, akceid, akce) VALUES (GETDATE(), @incidentid, @name, @akceid, @akce)", SQLcon2);
            SQLcmd3.Parameters.AddWithValue("@recipient", recipient);
            SQLcmd3.Parameters.AddWithValue("@incidentid", incidentid);
            SQLcmd3.Parameters.AddWithValue("@name", Page.User.Identity.Name);
            SQLcmd3.Parameters.AddWithValue("@akceid", akceid);
            SQLcmd3.Parameters.AddWithValue("@akce", akce);
            try
            {
                SQLcon2.Open();
                SQLcmd3.ExecuteNonQuery();
                SQLcon2.Close();
            }
            catch (Exception ex)
            {
                Literal1.Text = Literal1.Text + "Došlo k chybě (1040386): " + ex.Message + "<br />";
            }
        }

        /// <summary>
        /// Either takes the request over, when the user is not the solver, or hands it to the login
        /// typed in txtGive, when the user is the solver; then it mails the other party.
        /// </summary>
        protected void btnGive_Click(object sender, EventArgs e)
        {
            // předání (resp. převzetí) požadavku aktuálním uživatelem
            string uzivatel = "";                                           // zde je uživatel, kterému má / jsem byl předán požadavek
            int akceid = 0;
            string akce = "";
            string predani = "";                                            // Převzetí nebo Předání
            string predal = "";                                             // převzal nebo předal
            string recipient = "";                                          // mail resitele

            // Example: user B clicks while A is solver, so resitel becomes B and A is mailed. If A
            // clicks with C in txtGive, resitel becomes C and C is mailed.
            if (isResitel == false)
            {
                uzivatel = Page.User.Identity.Name;
                akceid = 13;                                                // Převzetí
                akce = "Převzetí požadavku uživatelem " + uzivatel;         // Převzetí
                predani = "Převzetí";
                predal = "převzal";
                recipient = oldResitel;                                     // oldResitel je načten ve Page_Load, na SQLreader5
                btnGive.Text = GIVE;
                txtGive.Enabled = false;
            }
            else
            {
                uzivatel = txtGive.Text;
                akceid = 12;                                                // Předání
                akce = "Předání požadavku uživateli " + uzivatel;           // Předání
                predani = "Předání";
                predal = "Vám předal";
                recipient = txtGive.Text;
                btnGive.Text = GET;
                txtGive.Enabled = true;
            }

            // vlastní update

            SqlConnection SQLcon3 = new SqlConnection(ConfigurationManager.ConnectionStrings["HelpDesk"].ConnectionString);
            // The update and the history insert share one batch, and the history text names the
            // new solver.
            SqlCommand SQLcmd9 = new SqlCommand("UPDATE hd_incidents SET resitel=@resitel WHERE id=@incidentid INSERT INTO hd_history (cas, incidentid, name, akceid, akce) VALUES (GETDATE(), @incidentid, @name, @akceid, @akce)", SQLcon3);
            SQLcmd9.Parameters.AddWithValue("@resitel", uzivatel);
            SQLcmd9.Parameters.AddWithValue("@incidentid", incidentid);
            SQLcmd9.Parameters.AddWithValue("@name", Page.User.Identity.Name);
            SQLcmd9.Parameters.AddWithValue("@akceid", akceid);
            SQLcmd9.Parameters.AddWithValue("@akce", akce);
            try
            {
                SQLcon3.Open();
                SQLcmd9.ExecuteNonQuery();
                SQLcon3.Close();
            }
            catch (Exception ex)
            {
                Literal1.Text = Literal1.Text + "Došlo k chybě (1040453): " + ex.Message + "<br />";
            }

            // získání mailu řešitele, od kterého byl požadavek převzat nebo kterému byl předán
            string mail = "";
            string adUser = recipient;
            string adDomene = "";
            string adJmeno = "";
            adDomene = adUser.Substring(0, Math.Max(adUser.IndexOf('\\'), 0));
            adJmeno = adUser.Substring(adUser.LastIndexOf('\\') + 1);
            if (adDomene.Length > 0 && adDomene != System.Environment.MachineName)
            {
                DirectoryEntry ldapConnection = new DirectoryEntry("LDAP://" + adDomene);
                DirectorySearcher searcher = new DirectorySearcher();
                searcher.SearchRoot = ldapConnection;
                searcher.Filter = "(&(objectClass=user)(SAMAccountName=" + adJmeno + "))";
                searcher.SearchScope = SearchScope.Subtree;
                searcher.PropertiesToLoad.Add("mail");
                try
                {
                    // As in btnInfo_Click, the last non-empty mail found wins.
                    SearchResultCollection results = searcher.FindAll();

                    foreach (SearchResult searchResult in results)
                    {
                        foreach (string strPropertyName in searchResult.Properties.PropertyNames)
                        {
                            foreach (string strValue in searchResult.Properties[strPropertyName])
                            {
                                if (strPropertyName == "mail")
                                {
                                    if (strValue.Length > 0)
                                    {
                                        mail = strValue;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Literal1.Text = Literal1.Text + "Došlo k chybě (1040503): " + ex.Message + "<br />";
                }
            }

            // odeslání informačního mailu
            MailMessage email = new MailMessage();
            // The sender comes from the publics settings; the only addressee is the looked-up
            // mail, if there is one.
            email.From = new MailAddress(publics.FromMail, publics.FromName);
            // With no mail the To list stays empty and the send below is skipped, so no notice
            // goes out.
            if (mail.Length > 0) { email.To.Add(new MailAddress(mail)); }
            email.Subject = publics.MailPrefix+ " - " + predani + " požadavku " + incidentid + ": " + incidentname;
            // The body is HTML with a link built from HdServer and the request ID.
            email.Body = "Uživatel " + Page.User.Identity.Name + " " + predal + " požadavek č. " + 
                incidentid + " - <a href=\"" + HdServer + "detail.aspx?ID=" + incidentid + "\">" + HdServer + "detail.aspx?ID=" + incidentid + "</a>";
            email.IsBodyHtml = true;
            SmtpClient smtp = new SmtpClient();
            try
            {
                if (email.To.Count > 0) { smtp.Send(email); }
            }
            catch (Exception ex)
            {
                Literal1.Text = Literal1.Text + "Došlo k chybě (1040523): " + ex.Message + "<br />";
            }
            email.Dispose();
        }

        /// <summary>
        /// Switches the request between closed (0) and reopened (3) based on state from Page_Load.
        /// Any state above 0 (1, 2 or 3) is closed, and only 0 is reopened.
        /// </summary>
        protected void btnClose_Click(object sender, EventArgs e)
        {
            // Uzavření, resp. znovuotevření požadavku
            string akce = "";
            int akceid = 0;
            string uzavrel = "";                                            // Uzavřel nebo znovuotevřel
            string uzavreni = "";                                           // Uzavření nebo znovuotevření
            string vstate = "";

            if (state > 0)                                                  // 0:uzavřen 1:nahlášen 2:v řešení 3:znovuotevřen
            {
                // akceid records who acted: 17 or 18 when closing, 19 or 20 when reopening, solver
                // first.
                if (isResitel == true)
                {
                    akceid = 17;                                            // Uzavření požadavku řešitelem
                    akce = "Uzavření požadavku řešitelem";                  // Uzavření požadavku řešitelem
                }
                else
                {
                    akceid = 18;                                            // Uzavření požadavku uživatelem
                    akce = "Uzavření požadavku uživatelem";                 // Uzavření požadavku uživatelem
                }
                // These control settings repeat Page_Load's state 0 block, so this response
                // already shows the closed layout.
                btnClose.Text = "Znovuotevřít požadavek";
                btnInfo.Enabled = false;
                btnComment.Enabled = false;
                btnSend.Enabled = false;
                btnGive.Enabled = false;
                txtGive.Enabled = false;
                btnPriority.Enabled = false;
                ddlPriority.Enabled = false;

                state = 0;
                uzavrel = "uzavřel";
                uzavreni = "uzavření";
                // vstate is the configured text for the new state, stored beside the number in
                // hd_incidents: HdState0 for closed, HdState3 for reopened.
                vstate = ConfigurationManager.AppSettings["HdState0"];      // Uzavřen
            }
            else
            {
                if (isResitel == true)
                {
                    akceid = 19;                                            // Znovuotevření požadavku řešitelem
                    akce = "Znovuotevření požadavku řešitelem";             // Znovuotevření požadavku řešitelem
                    btnInfo.Enabled = false;
                }
                else
                {
                    akceid = 20;                                            // Znovuotevření požadavku uživatelem
                    akce = "Znovuotevření požadavku uživatelem";            // Znovuotevření požadavku uživatelem
                }
                btnClose.Text = "Uzavřít požadavek";
                btnComment.Enabled = true;
                btnSend.Enabled = true;
                btnGive.Enabled = true;
                txtGive.Enabled = true;
                btnPriority.Enabled = true;
                ddlPriority.Enabled = true;

                // Reopening always sets 3, never 1 or 2.
                state = 3;
                uzavrel = "znovuotevřel";
                uzavreni = "znovuotevření";
                vstate = ConfigurationManager.AppSettings["HdState3"];      // Znovuotevřen
            }

            SqlConnection SQLcon17 = new SqlConnection(ConfigurationManager.ConnectionStrings["HelpDesk"].ConnectionString);
            // State, its text and the history row are written in one batch, each statement
            // committing on its own.
            SqlCommand SQLcmd17 = new SqlCommand("UPDATE hd_incidents SET state=@state, vstate=@vstate WHERE id=@incidentid INSERT INTO hd_history (cas, incidentid, name, akceid, akce) VALUES (GETDATE(), @incidentid, @name, @akceid, @akce)", SQLcon17);
            SQLcmd17.Parameters.AddWithValue("@state", state);
            SQLcmd17.Parameters.AddWithValue("@incidentid", incidentid);
            SQLcmd17.Parameters.AddWithValue("@name", Page.User.Identity.Name);
            SQLcmd17.Parameters.AddWithValue("@akceid", akceid);
            SQLcmd17.Parameters.AddWithValue("@akce", akce);
            SQLcmd17.Parameters.AddWithValue("@vstate", vstate);

            // Reads the subject after the update, on the same connection, to fill incidentname for
            // the mail subject.
            SqlCommand SQLcmd18 = new SqlCommand("SELECT subject FROM hd_incidents WHERE id=@incidentid", SQLcon17);
            SQLcmd18.Parameters.AddWithValue("@incidentid", incidentid);

            try
            {
                SQLcon17.Open();
                SQLcmd17.ExecuteNonQuery();
                // ExecuteNonQuery has finished before this reader opens, so the single connection
                // is free for it.
                SqlDataReader SQLreader18 = SQLcmd18.ExecuteReader();
                if (SQLreader18.Read())
                {
                    incidentname = SQLreader18.GetValue(0).ToString();
                }
                SQLreader18.Close();
                SQLcon17.Close();
            }
            catch (Exception ex)
            {
                Literal1.Text = Literal1.Text + "Došlo k chybě (1040632): " + ex.Message + "<br />";
            }

            // získání mailu přihlášeného uživatele
            string mail = "";
            // Same directory lookup as in btnInfo_Click, here for the user who clicked.
            string adUser = Page.User.Identity.Name;
            string adDomene = "";
            string adJmeno = "";
            adDomene = adUser.Substring(0, adUser.IndexOf('\\'));
            adJmeno = adUser.Substring(adUser.LastIndexOf('\\') + 1);
            if (adDomene != System.Environment.MachineName)
            {
                DirectoryEntry ldapConnection = new DirectoryEntry("LDAP://" + adDomene);
                DirectorySearcher searcher = new DirectorySearcher();
                searcher.SearchRoot = ldapConnection;
                searcher.Filter = "(&(objectClass=user)(SAMAccountName=" + adJmeno + "))";
                searcher.SearchScope = SearchScope.Subtree;
                searcher.PropertiesToLoad.Add("mail");
                try
                {
                    SearchResultCollection results = searcher.FindAll();

                    foreach (SearchResult searchResult in results)
                    {
                        foreach (string strPropertyName in searchResult.Properties.PropertyNames)
                        {
                            foreach (string strValue in searchResult.Properties[strPropertyName])
                            {
                                if (strPropertyName == "mail")
                                {
                                    if (strValue.Length > 0)
                                    {
                                        mail = strValue;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Literal1.Text = Literal1.Text + "Došlo k chybě (1040683): " + ex.Message + "<br />";
                }
            }

            // message to uzivatel
            MailMessage email = new MailMessage();

            // The subject starts with the fixed text HelpDesk rather than publics.MailPrefix.
            email.Subject = "HelpDesk - " + uzavreni + " požadavku " + incidentid + ": " + incidentname;
            email.Body = "Uživatel " + Page.User.Identity.Name + " " + uzavrel + " požadavek č. " + incidentid + " - <a href=\"" + HdServer + "detail.aspx?ID=" + incidentid + "\">" + HdServer + "detail.aspx?ID=" + incidentid + "</a>";
            email.IsBodyHtml = true;

            try
            {
                // If no mail was found, new MailAddress("") throws. The catch reports it, and
                // nobody is mailed, stored recipients included.
                email.To.Add(new MailAddress(mail));

                SQLcon17.Open();
                // Rows with incidentid 0 are recipients of every request, so they get each close
                // or reopen notice along with this request's own recipients.
                SqlCommand SQLcmd9b = new SqlCommand("SELECT recipient FROM hd_recipients WHERE incidentid=0 OR incidentid=@incidentid", SQLcon17);
                SQLcmd9b.Parameters.AddWithValue("@incidentid", incidentid);
                SqlDataReader SQLreader9b = SQLcmd9b.ExecuteReader();
                while (SQLreader9b.Read())
                {
                    // Each stored recipient must parse as an address; one that doesn't aborts the
                    // whole send.
                    email.To.Add(new MailAddress(SQLreader9b.GetValue(0).ToString()));
                }
                // SmtpClient created without arguments takes its host and port from the
                // application configuration.
                SmtpClient smtp = new SmtpClient();
                smtp.Send(email);
                SQLreader9b.Close();
                SQLcon17.Close();
                email.Dispose();
            }
            catch (Exception ex)
            {
                Literal1.Text = Literal1.Text + "Došlo k chybě (1040721): " + ex.Message + "<br />";
            }
            // Rebinding after the update makes DataList1 query its data source again, so this
            // response reflects the new state.
            DataList1.DataBind();
        }
    }
}
