/*
 * Sends one stored attachment to the browser as a file download. The attachment row is found by
 * the id query-string value, and its stored file name becomes the download name.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Configuration;

namespace HelpDesk
{
    public partial class attachement : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            this.Page.Title = publics.MailPrefix + " - příloha";

            // The connection is created outside the try block so that the finally block can close
            // it on every path.
            SqlConnection sc = new SqlConnection(ConfigurationManager.ConnectionStrings["HelpDesk"].ConnectionString);
            try
            {
                sc.Open();
                SqlCommand select = new SqlCommand("SELECT filename, attachment FROM hd_attachments WHERE id=@id", sc);
                select.Parameters.AddWithValue("@id", Request.QueryString["id"]);
                SqlDataReader reader = select.ExecuteReader();
                // Only the first matching row is used. If no row matches, or the empty catch
                // swallows a database error, the page renders its normal markup instead of a file.
                if (reader.Read())
                {
                    Response.AppendHeader("Content-Disposition", "attachment; filename=" + reader["filename"].ToString());
                    Response.BinaryWrite((Byte[])reader["attachment"]);
                    // Response.End stops the page after the bytes, so no page markup is appended
                    // to the file. The finally block still closes the connection.
                    Response.End();
                }
            }
            catch { }
            finally
            {
                // close connection
                sc.Close();
            }
        }
    }
}
