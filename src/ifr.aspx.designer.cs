namespace HelpDesk
{
    public partial class ifr
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Literal litNews;
    }
}
