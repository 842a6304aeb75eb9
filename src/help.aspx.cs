/*
 * Gives the help page its title from the shared mail prefix and a fixed suffix.
 */
using System;
using System.Web.UI;

namespace HelpDesk
{
    public partial class WebForm17 : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            this.Page.Title = publics.MailPrefix + " - nápověda";
        }
    }
}
