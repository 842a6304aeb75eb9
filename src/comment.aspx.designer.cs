namespace HelpDesk
{
    public partial class comment
    {
        protected global::System.Web.UI.WebControls.HyperLink hlDetail;
        protected global::System.Web.UI.WebControls.Literal litError;
        protected global::System.Web.UI.WebControls.TextBox txtComment;
        protected global::System.Web.UI.WebControls.Literal litPrilohy;
        protected global::System.Web.UI.HtmlControls.HtmlInputFile soubor;
        protected global::System.Web.UI.WebControls.Button btnAkce;
        protected global::System.Web.UI.WebControls.Literal Literal1;
    }
}
