/*
 * Renders the current announcements from hd_news as HTML paragraphs into litNews, each showing the
 * heading, the validity range and the text. Rows come sorted by end date, then start date, then
 * ID, all descending.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace HelpDesk
{
    public partial class ifr : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            //
            // Nacitani novinek
            //

            SqlConnection conn = new SqlConnection(
                        ConfigurationManager.ConnectionStrings["HelpDesk"].ConnectionString);

            try
            {
                conn.Open();
                // In SQL Server NULLs sort lowest, so open-ended notices appear after dated ones.
                SqlCommand cmd = new SqlCommand(
                    "SELECT * FROM hd_news " +
                    "WHERE od<GETDATE() AND do>GETDATE() OR do IS NULL " +
                    "ORDER BY [Do] DESC, [Od] DESC, [ID] DESC", conn);
                SqlDataReader nReader = cmd.ExecuteReader();

                while (nReader.Read())
                {
                    string validTo = "";
                    // Column ordinals follow the table layout: 1 heading, 2 text, 3 start, 4 end;
                    // a NULL end is shown as N/A.
                    if (nReader.GetValue(4) == System.DBNull.Value)
                    {
                        validTo = "N/A";
                    }
                    else
                    {
                        validTo = nReader.GetValue(4).ToString();
                    }
                    // Every database value is HTML-encoded before being appended, because the
                    // Literal renders its text as markup.
                    litNews.Text = litNews.Text
                        + "<p><b>"
                        + HttpUtility.HtmlEncode(nReader.GetValue(1).ToString())
                        + "</b> ("
                        + HttpUtility.HtmlEncode(nReader.GetValue(3).ToString())
                        + " - "
                        + HttpUtility.HtmlEncode(validTo)
                        + ")<br />"
                        + HttpUtility.HtmlEncode(nReader.GetValue(2).ToString())
                        + "</p>";
                }
                nReader.Close();
                conn.Close();
            }
            catch (Exception ex)
            {
                // Any failure in opening, querying or reading is written straight into the
                // response with its message, ahead of the normal page output.
                Response.Write("Došlo k chybě (101041): " + ex.Message);
            }
        }
    }
}
