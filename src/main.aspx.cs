/*
 * Shows the new-incident form, which has category and subcategory lists from hd_category, subject
 * and message boxes, and five priority buttons whose tooltips come from appSettings. Categories
 * are bound only on the first request, and changing the category rebinds the subcategories. The
 * read-only properties at the end expose the controls so that the page receiving the cross-page
 * post can read the entered values.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

namespace HelpDesk
{
    public partial class WebForm15 : System.Web.UI.Page
    {
        // pripoji se k databazi
        public SqlConnection connect = new SqlConnection(ConfigurationManager.ConnectionStrings["HelpDesk"].ConnectionString);

        protected void Page_Load(object sender, EventArgs e)
        {
            this.Page.Title = publics.MailPrefix + " - hlášení požadavku";

            litCat.Text = "Kategorie";
            litSubcat.Text = "Podkategorie";
            litSubject.Text = "Předmět";
            litMessage.Text = "Popis problému";

            // Each priority button reads its tooltip from its own appSettings key, HdPriorityA to
            // HdPriorityE, on every request.
            rbA.ToolTip = ConfigurationManager.AppSettings["HdPriorityA"];
            rbB.ToolTip = ConfigurationManager.AppSettings["HdPriorityB"];
            rbC.ToolTip = ConfigurationManager.AppSettings["HdPriorityC"];
            rbD.ToolTip = ConfigurationManager.AppSettings["HdPriorityD"];
            rbE.ToolTip = ConfigurationManager.AppSettings["HdPriorityE"];

            // uvodni ziskani dat z tabulky hd_category a naplneni listboxu
            if (!IsPostBack)
            {
                // Binding only on the first request lets view state keep the lists and the user's
                // selection across postbacks.
                try
                {
                    connect.Open();
                    // kategorie
                    SqlCommand cmd = new SqlCommand("SELECT * FROM hd_category WHERE catlevel=0", connect);
                    // Top-level categories are the rows with catlevel 0. The catname column is
                    // displayed, and the catid column becomes the item value.
                    ddlCat.Items.Clear();
                    SqlDataReader read1 = cmd.ExecuteReader();
                    ddlCat.DataSource = read1;
                    ddlCat.DataTextField = "catname";
                    ddlCat.DataValueField = "catid";
                    ddlCat.DataBind();
                    read1.Close();

                    // podkategorie
                    SqlCommand cmd2 = new SqlCommand("SELECT * FROM hd_category WHERE catlevel=@catlevel AND catid=@catid", connect);
                    // Subcategories are the catlevel 1 rows sharing the selected category's catid.
                    // After DataBind the first category is selected, so its subcategories appear
                    // initially, and an empty category list gives an empty SelectedValue.
                    cmd2.Parameters.AddWithValue("@catlevel", 1);
                    cmd2.Parameters.AddWithValue("@catid", ddlCat.SelectedValue);
                    ddlSubCat.Items.Clear();
                    SqlDataReader read2 = cmd2.ExecuteReader();
                    ddlSubCat.DataSource = read2;
                    ddlSubCat.DataTextField = "catname";
                    // No DataValueField is set, so each subcategory's value equals its displayed
                    // name. That name is what last.aspx stores as the subcategory.
                    ddlSubCat.DataBind();
                    read2.Close();

                    connect.Close();
                }
                catch (Exception ex)
                {
                    litError.Text = "Došlo k chybě (1030063): " + ex.Message;
                }
            }
        }
        protected void ddlCat_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Runs on postback when the category changes. It repeats the initial subcategory query
            // for the newly selected catid.
            try
            {
                connect.Open();
                SqlCommand cmd3 = new SqlCommand("SELECT * FROM hd_category WHERE catlevel=@catlevel AND catid=@catid", connect);
                cmd3.Parameters.AddWithValue("@catlevel", 1);
                cmd3.Parameters.AddWithValue("@catid", ddlCat.SelectedValue);
                ddlSubCat.Items.Clear();
                ddlSubCat.DataSource = cmd3.ExecuteReader();
                ddlSubCat.DataTextField = "catname";
                ddlSubCat.DataBind();
                connect.Close();

            }
            catch (Exception ex)
            {
                litError.Text = "Došlo k chybě (1030086): " + ex.Message;
            }
        }
        /// <summary>
        /// These accessors return the controls themselves, so the receiving page reads their posted
        /// state.
        /// </summary>
        public DropDownList cat
        {
            get { return ddlCat; }
        }
        public DropDownList subCat
        {
            get { return ddlSubCat; }
        }
        public TextBox subj
        {
            get { return txtSubject; }
        }
        public TextBox msg
        {
            get { return txtMessage; }
        }
        public RadioButton rbA
        {
            get { return rbPrioritaA; }
        }
        public RadioButton rbB
        {
            get { return rbPrioritaB; }
        }
        public RadioButton rbC
        {
            get { return rbPrioritaC; }
        }
        public RadioButton rbD
        {
            get { return rbPrioritaD; }
        }
        public RadioButton rbE
        {
            get { return rbPrioritaE; }
        }
    }
}
