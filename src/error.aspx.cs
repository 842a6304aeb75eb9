/*
 * Sets the title of the access-denied page to the shared mail prefix plus a fixed Czech suffix. No
 * other logic runs.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace HelpDesk
{
    public partial class WebForm111 : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            this.Page.Title = publics.MailPrefix + " - zakázán";
        }
    }
}
