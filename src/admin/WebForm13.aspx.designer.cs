namespace HelpDesk.admin
{
    public partial class WebForm13
    {
        protected global::System.Web.UI.WebControls.Literal Literal1;
        protected global::System.Web.UI.WebControls.TextBox txtNames;
        protected global::System.Web.UI.WebControls.Button btnCheck;
        protected global::System.Web.UI.WebControls.ListBox lbNames;
        protected global::System.Web.UI.WebControls.TextBox txtAddress;
        protected global::System.Web.UI.WebControls.Button btnSend;
    }
}
