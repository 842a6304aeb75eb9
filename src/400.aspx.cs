/*
 * Gives the not-found page its title: the shared mail prefix followed by a fixed Czech suffix.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace HelpDesk
{
    public partial class error404 : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            this.Page.Title = publics.MailPrefix + " - nenalezeno";
        }
    }
}
