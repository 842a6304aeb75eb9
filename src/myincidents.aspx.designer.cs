namespace HelpDesk
{
    public partial class WebForm19
    {
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.SqlDataSource dsMy;
    }
}
