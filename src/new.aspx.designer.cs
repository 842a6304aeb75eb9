namespace HelpDesk
{
    public partial class WebForm18
    {
        protected global::System.Web.UI.WebControls.HyperLink hlInc;
        protected global::System.Web.UI.WebControls.DetailsView DetailsView1;
        protected global::System.Web.UI.WebControls.SqlDataSource dsDetails;
        protected global::System.Web.UI.WebControls.Literal litAttachment;
        protected global::System.Web.UI.WebControls.Repeater rptAttachment;
        protected global::System.Web.UI.WebControls.SqlDataSource dsAttachments;
    }
}
