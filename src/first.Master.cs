/*
 * Main master page that shows the signed-in account name and a fixed "HelpDesk" label, then
 * derives the current page name from the request URL.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace HelpDesk
{
    public partial class first : System.Web.UI.MasterPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            litRight.Text = Page.User.Identity.Name;

            litLeft.Text = "HelpDesk";

            //
            // AKTIVOVANA HLAVNI STRANKA
            //
            string aktpage = Request.ServerVariables["url"];
            // "/new.aspx" becomes "new"; a URL without ".aspx" makes Remove throw.
            aktpage = aktpage.Remove(0, 1);
            aktpage = aktpage.Remove(aktpage.LastIndexOf(".aspx"), 5);
        }
    }
}
