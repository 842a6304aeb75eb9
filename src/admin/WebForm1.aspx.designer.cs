namespace HelpDesk.admin
{
    public partial class WebForm1
    {
        protected global::System.Web.UI.WebControls.HyperLink hlNews;
        protected global::System.Web.UI.WebControls.HyperLink hlPerson;
        protected global::System.Web.UI.WebControls.HyperLink HlCategory;
    }
}
