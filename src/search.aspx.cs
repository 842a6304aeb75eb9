using System;
using System.Data.SqlClient;
using System.Configuration;

namespace HelpDesk
{
    public partial class WebForm14 : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            this.Page.Title = publics.MailPrefix + " - vyhledávání";
        }

        protected void btnSearch_Click(object sender, EventArgs e)
        {
            // connection
            SqlConnection connect = new SqlConnection(ConfigurationManager.ConnectionStrings["HelpDesk"].ConnectionString);
            connect.Open();

            string tables = "";
            string tmp = "";

            if (chbInc.Checked)
            {
                tables += "hd_incidents";
                tmp = ", ";
            }
            if (chbComments.Checked)
            {
                tables += tmp + "hd_comments";
            }
            SqlCommand cmd = new SqlCommand("SELECT * FROM " + tmp + "WHERE ", connect);
            SqlDataReader reader = cmd.ExecuteReader();

            while (reader.Read())
            {
                Literal3.Text += reader.GetValue(1).ToString() + "<br />";
            }

            reader.Close();
        }
    }
}
