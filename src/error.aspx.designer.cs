namespace HelpDesk
{
    public partial class WebForm111
    {
        protected global::System.Web.UI.WebControls.Literal litError;
    }
}
