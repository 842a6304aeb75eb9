/*
 * Page whose code only sets the title and points hlInc back to the detail page of the incident
 * given in the query string.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Security.Principal;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Net.Mail;
using System.Net.Sockets;
using System.Web.Mail;

namespace HelpDesk
{
    public partial class WebForm18 : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            int incidentid;
            // A missing or non-positive ID falls back to 1: "?ID=7" links to detail.aspx?id=7, and
            // no ID links to id=1. Non-numeric text throws FormatException.
            if (Convert.ToInt32(Request.QueryString["ID"]) > 0)
            {
                incidentid = Convert.ToInt32(Request.QueryString["ID"]);
            }
            else
            {
                incidentid = 1;
            }

            Page.Title =
                publics.MailPrefix
                + " - detail komentáře";

            hlInc.NavigateUrl = "~/detail.aspx?id=" + incidentid;
            hlInc.Text = "Detail požadavku";
        }
    }
}
