namespace HelpDesk
{
    public partial class WebForm11
    {
        protected global::System.Web.UI.WebControls.HyperLink hlLast;
        protected global::System.Web.UI.WebControls.HyperLink hlAdmin;
    }
}
