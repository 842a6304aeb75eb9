namespace HelpDesk
{
    public partial class WebForm15
    {
        protected global::System.Web.UI.WebControls.Literal litCat;
        protected global::System.Web.UI.WebControls.Literal litError;
        protected global::System.Web.UI.WebControls.DropDownList ddlCat;
        protected global::System.Web.UI.WebControls.Literal litSubcat;
        protected global::System.Web.UI.WebControls.DropDownList ddlSubCat;
        protected global::System.Web.UI.WebControls.Literal litSubject;
        protected global::System.Web.UI.WebControls.TextBox txtSubject;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator valSubject;
        protected global::System.Web.UI.WebControls.Literal litMessage;
        protected global::System.Web.UI.WebControls.TextBox txtMessage;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator valMessage;
        protected global::System.Web.UI.WebControls.Literal litPriorita;
        protected global::System.Web.UI.WebControls.RadioButton rbPrioritaA;
        protected global::System.Web.UI.WebControls.RadioButton rbPrioritaB;
        protected global::System.Web.UI.WebControls.RadioButton rbPrioritaC;
        protected global::System.Web.UI.WebControls.RadioButton rbPrioritaD;
        protected global::System.Web.UI.WebControls.RadioButton rbPrioritaE;
        protected global::System.Web.UI.WebControls.Button btnSend;
    }
}
