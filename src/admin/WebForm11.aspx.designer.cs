namespace HelpDesk.admin
{
    public partial class WebForm11
    {
        protected global::System.Web.UI.WebControls.TextBox txtAdd;

        protected global::System.Web.UI.WebControls.Button btnAdd;

        protected global::System.Web.UI.WebControls.ListBox lbCat;

        protected global::System.Web.UI.WebControls.Button btnRemove;

        protected global::System.Web.UI.WebControls.Button btnClear;

        protected global::System.Web.UI.WebControls.Button btnCat;

        protected global::System.Web.UI.WebControls.TextBox txtSubAdd;

        protected global::System.Web.UI.WebControls.Button btnSubAdd;

        protected global::System.Web.UI.WebControls.SqlDataSource dsCat;

        protected global::System.Web.UI.WebControls.ListBox lbSubcat;

        protected global::System.Web.UI.WebControls.Button btnSubRemove;

        protected global::System.Web.UI.WebControls.Button btnSubClear;

        protected global::System.Web.UI.WebControls.Button btnSave;
    }
}
