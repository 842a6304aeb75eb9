/*
 * Offers two searches: a jump to the detail page by a typed id, and a text search over incident
 * subjects and messages, comments, or both. The text search builds its table list and WHERE clause
 * from the two check boxes and binds the text as a LIKE pattern. It appends the second column of
 * each result row, HTML-encoded, to Literal3.
 */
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
            string where = "";

            if (chbInc.Checked)
            {
                tables += "hd_incidents";
                tmp = ", ";
                where = "(subject LIKE @text OR msg LIKE @text)";
            }
            // When both boxes are checked, the tables are joined, giving WHERE
            // hd_comments.incidentid=hd_incidents.id AND ((subject LIKE @text OR msg LIKE @text)
            // OR comment LIKE @text). When only comments is checked, the clause is (comment LIKE
            // @text).
            if (chbComments.Checked)
            {
                tables += tmp + "hd_comments";
                where = (where.Length > 0 ? "hd_comments.incidentid=hd_incidents.id AND (" + where + " OR " : "(") + "comment LIKE @text)";
            }
            // With neither box checked there is nothing to search, so the already opened
            // connection is closed before returning.
            if (tables.Length == 0)
            {
                connect.Close();
                return;
            }
            SqlCommand cmd = new SqlCommand("SELECT * FROM " + tables + " WHERE " + where, connect);
            // The text is wrapped in % on both sides, so it matches anywhere. An empty box matches
            // every non-null value.
            cmd.Parameters.AddWithValue("@text", "%" + txtString.Text + "%");
            SqlDataReader reader = cmd.ExecuteReader();

            while (reader.Read())
            {
                // Column 1 is the second column of whichever table is listed first. Results are
                // appended, so earlier output stays.
                Literal3.Text += Server.HtmlEncode(reader.GetValue(1).ToString()) + "<br />";
            }

            reader.Close();
            connect.Close();
        }

        protected void btnId_Click(object sender, EventArgs e)
        {
            // Response.Redirect sends the browser to the detail page for the id as typed.
            Response.Redirect("~/detail.aspx?ID=" + txtId.Text);
        }
    }
}
