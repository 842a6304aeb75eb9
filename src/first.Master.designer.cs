namespace HelpDesk
{
    public partial class first
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Literal litLeft;
        protected global::System.Web.UI.WebControls.Literal litRight;
        protected global::System.Web.UI.WebControls.HyperLink hlDefault;
        protected global::System.Web.UI.WebControls.HyperLink hlLast;
        protected global::System.Web.UI.WebControls.HyperLink hlMyincidents;
        protected global::System.Web.UI.WebControls.ContentPlaceHolder cphMain;
    }
}
