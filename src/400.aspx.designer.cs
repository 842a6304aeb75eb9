namespace HelpDesk
{
    public partial class error404
    {
        protected global::System.Web.UI.WebControls.Literal litError;
    }
}
