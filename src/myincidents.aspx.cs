/*
 * Lists the incidents where the signed-in account is either the submitter or the assigned solver,
 * newest id first, through the dsMy data source.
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
    public partial class WebForm19 : System.Web.UI.Page
    {

        public string MyName = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            MyName = Page.User.Identity.Name;

            //
            // NACTENI DAT
            //
            dsMy.ConnectionString = ConfigurationManager.ConnectionStrings["HelpDesk"].ConnectionString;
            dsMy.SelectCommand = "SELECT [id], [established], [submitter], [priority], [subject], [state], [resitel], [subcat] FROM [hd_incidents] WHERE  ([resitel] = @MyName) OR ([submitter] = @MyName) ORDER BY [id] DESC";
            dsMy.SelectParameters.Add("MyName", MyName);
            dsMy.SelectParameters["MyName"].DefaultValue = MyName;
        }
    }
}
