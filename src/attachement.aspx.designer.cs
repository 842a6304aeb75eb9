namespace HelpDesk
{
    public partial class attachement
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
