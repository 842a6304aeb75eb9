namespace HelpDesk.admin
{
    public partial class news
    {
        protected global::System.Web.UI.WebControls.Literal Literal1;
        protected global::System.Web.UI.WebControls.GridView GridView1;
        protected global::System.Web.UI.WebControls.SqlDataSource dsNews;
        protected global::System.Web.UI.WebControls.HyperLink hlAdd;
    }
}
