/*
 * Form for adding an announcement to hd_news with a heading, text and an optional validity window.
 * Each date box is read-only and filled from its own calendar, which a button shows or hides.
 * btnSend_Click converts the chosen dates and inserts the row, defaulting the start to now and
 * leaving the end NULL when blank.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace HelpDesk.admin
{
    public partial class WebForm14 : System.Web.UI.Page
    {
        public static string calName = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            Page.Title = 
                publics.MailPrefix 
                + " - přidání oznámení";

            // Recomputed on every request so each button's label matches its calendar's current
            // visibility.
            if (calFrom.Visible == true) btnFrom.Text = "Skrýt kalendář";
            else btnFrom.Text = "Zobrazit kalendář";

            if (calTo.Visible == true) btnTo.Text = "Skrýt kalendář";
            else btnTo.Text = "Zobrazit kalendář";

            // Read-only boxes take their dates only from the calendar handlers below, not from
            // typing.
            txtFrom.ReadOnly = true;
            txtTo.ReadOnly = true;

            if (!IsPostBack)
            {
                // On first load both dates start empty, which btnSend_Click reads as "start now,
                // no end".
                txtFrom.Text = "";
                txtTo.Text = "";
            }
        }
        protected void btnSend_Click(object sender, EventArgs e)
        {
            SqlConnection conn = new SqlConnection(
                    ConfigurationManager.ConnectionStrings["HelpDesk"].ConnectionString);
            SqlCommand cmd = new SqlCommand(
                    "INSERT INTO hd_news (nadpis, Text, Od, Do) " +
                    "VALUES (@nadpis, @text, @od, @do)", conn);
            cmd.Parameters.AddWithValue("@nadpis", txtSubject.Text);
            cmd.Parameters.AddWithValue("@text", txtMsg.Text);

            if (txtFrom.Text.Length > 0)
            {
                // Convert.ToDateTime parses with the current culture, matching the
                // SelectedDate.ToString() text; unparseable text throws FormatException.
                cmd.Parameters.AddWithValue("@od", Convert.ToDateTime(txtFrom.Text));
            }
            else
            {
                cmd.Parameters.AddWithValue("@od", System.DateTime.Now);
            }

            if (txtTo.Text.Length > 0)
            {
                cmd.Parameters.AddWithValue("@do", Convert.ToDateTime(txtTo.Text));
            }
            else
            {
                // A NULL end date is what the news page lists as open-ended and shows as N/A.
                cmd.Parameters.AddWithValue("@do", DBNull.Value);
            }

            conn.Open();
            cmd.ExecuteNonQuery();
            conn.Close();
            // Only the heading and text are cleared; the chosen dates stay for the next
            // announcement.
            txtSubject.Text = "";
            txtMsg.Text = "";
        }
        protected void btnFrom_Click(object sender, EventArgs e)
        {
            if (calFrom.Visible == false)
            {
                calFrom.Visible = true;
                btnFrom.Text = "Skrýt kalendář";
            }
            else
            {
                calFrom.Visible = false;
                btnFrom.Text = "Zobrazit kalendář";
            }
        }
        protected void btnTo_Click(object sender, EventArgs e)
        {
            if (calTo.Visible == false)
            {
                calTo.Visible = true;
                btnTo.Text = "Skrýt kalendář";
            }
            else
            {
                calTo.Visible = false;
                btnTo.Text = "Zobrazit kalendář";
            }
        }
        protected void calFrom_SelectionChanged(object sender, EventArgs e)
        {
            // SelectedDate has no time part, so the box shows the date at midnight.
            txtFrom.Text = calFrom.SelectedDate.ToString();
        }
        protected void calTo_SelectionChanged(object sender, EventArgs e)
        {
            txtTo.Text = calTo.SelectedDate.ToString();
        }
    }
}
