namespace HelpDesk.admin
{
    public partial class WebForm14
    {
        protected global::System.Web.UI.WebControls.TextBox txtSubject;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator valSubject;
        protected global::System.Web.UI.WebControls.TextBox txtMsg;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator valMsg;
        protected global::System.Web.UI.WebControls.TextBox txtFrom;
        protected global::System.Web.UI.WebControls.Button btnFrom;
        protected global::System.Web.UI.WebControls.Calendar calFrom;
        protected global::System.Web.UI.WebControls.Literal litTo;
        protected global::System.Web.UI.WebControls.TextBox txtTo;
        protected global::System.Web.UI.WebControls.Button btnTo;
        protected global::System.Web.UI.WebControls.Calendar calTo;
        protected global::System.Web.UI.WebControls.Literal litFrom;
        protected global::System.Web.UI.WebControls.Button btnSend;
    }
}
