namespace HelpDesk
{
    public partial class WebForm14
    {
        protected global::System.Web.UI.WebControls.Literal Literal1;
        protected global::System.Web.UI.WebControls.TextBox txtId;
        protected global::System.Web.UI.WebControls.Button btnId;
        protected global::System.Web.UI.WebControls.Literal Literal2;
        protected global::System.Web.UI.WebControls.TextBox txtString;
        protected global::System.Web.UI.WebControls.CheckBox chbInc;
        protected global::System.Web.UI.WebControls.CheckBox chbComments;
        protected global::System.Web.UI.WebControls.Button btnSearch;
        protected global::System.Web.UI.WebControls.Button Button2;
        protected global::System.Web.UI.WebControls.Literal Literal3;
    }
}
