/*
 * Master page for the admin section that sends anyone outside the role named by HdAdmins back to
 * the home page.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace HelpDesk.admin
{
    public partial class admin : System.Web.UI.MasterPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            //
            // Zjisteni jestli je clen spravnym adminem
            //
            string HdAdmins = ConfigurationManager.AppSettings["HdAdmins"];
            // Redirect ends the response, so a content page's click handlers never run for
            // non-members.
            if (!Page.User.IsInRole(HdAdmins))
            {
                Response.Redirect("~/default.aspx");
            }
        }
    }
}
