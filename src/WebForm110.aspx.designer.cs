namespace HelpDesk
{
    public partial class WebForm110
    {
        protected global::System.Web.UI.WebControls.Literal litError;
    }
}
