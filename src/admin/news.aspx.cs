/*
 * Sets the news administration page's title from the shared mail prefix and a fixed suffix.
 */
using System;

namespace HelpDesk.admin
{
    public partial class news : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            this.Page.Title = publics.MailPrefix + " - správa oznámení";
        }
    }
}
