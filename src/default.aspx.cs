/*
 * Home page code that sets the title to the configured prefix and shows the administration link
 * only to members of the HdAdmins role.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace HelpDesk
{
    public partial class WebForm11 : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            //
            // NADPIS STRANKY
            //
            Page.Title = publics.MailPrefix;

            //
            // ZJISTENI, JESTLI UZIVATEL JE ADMINISTRATOR,
            // V PRIPADE ANO MUZE SPRAVOVAT DATABAZI
            //
            string HdAdmins = ConfigurationManager.AppSettings["HdAdmins"];
            // The role name comes from configuration, so changing HdAdmins changes both who sees
            // hlAdmin and who passes the admin master page check.
            if (User.IsInRole(HdAdmins))
            {
                //
                // EXISTENCE ADMINISTRACE
                //
                hlAdmin.Visible = true;
            }
            else
            {
                hlAdmin.Visible = false;
            }
        }
    }
}
