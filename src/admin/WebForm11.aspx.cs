/*
 * Edits a two-level category list kept in hd_category. Top-level rows have catlevel 0 and their
 * own catid, while subcategory rows have catlevel above 0 and carry their parent's catid.
 * Top-level categories are loaded into lbCat on the first request and edited in the list, then
 * btnCat writes them back as a whole. Selecting a category loads its subcategories into lbSubcat,
 * and btnSave writes those back for that parent. Page_Load recomputes the next free id on every
 * request, so the add handlers that run after it can use that id.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.DirectoryServices;

namespace HelpDesk.admin
{
    public partial class WebForm11 : System.Web.UI.Page
    {
        /// <summary>
        /// Next id for a new top-level category; it is recalculated in Page_Load on each request
        /// rather than kept between requests.
        /// </summary>
        public int newCatId = 0;
        public void GetCategories()
        {
            lbCat.Items.Clear();
            using (SqlConnection MyConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["HelpDesk"].ConnectionString))
            {
                MyConnection.Open();
                SqlCommand MyCommand = new SqlCommand("SELECT * FROM hd_category WHERE catlevel=0", MyConnection);
                SqlDataReader reader = MyCommand.ExecuteReader();
                while (reader.Read())
                {
                    // SELECT * is read by position: column 1 gives the shown name and column 4 the
                    // id, so the table's column order must match these indexes.
                    ListItem itm = new ListItem(reader.GetValue(1).ToString(), reader.GetValue(4).ToString()); //nazev, id
                    lbCat.Items.Add(itm);
                }
                reader.Close();
                MyConnection.Close();
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            this.Page.Title = "Helpdesk - správa kategorií";
            if (!this.Page.IsPostBack)
            {
                this.GetCategories();
            }
            // This runs on postbacks too, after the list items have been restored, so newCatId
            // ends one above the largest id shown. For example, ids 3 and 7 give 8, and an empty
            // list gives 0. A non-numeric item value makes Convert.ToInt32 throw.
            foreach (ListItem itm in lbCat.Items) { newCatId = Math.Max(newCatId, Convert.ToInt32(itm.Value) + 1); }
        }

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            if (txtAdd.Text.Length > 0)
            {
                // Empty input is ignored, and the new item exists only in the list until btnCat
                // saves it.
                ListItem itm = new ListItem(txtAdd.Text, newCatId.ToString()); //nazev, id
                lbCat.Items.Add(itm);
                newCatId++;
                txtAdd.Text = "";
            }
        }

        protected void btnRemove_Click(object sender, EventArgs e)
        {
            // Removal only edits the list; the table changes when btnCat runs.
            lbCat.Items.Remove(lbCat.SelectedItem);
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            if (this.Page.IsPostBack)
            {
                using (SqlConnection MyConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["HelpDesk"].ConnectionString))
                {
                    MyConnection.Open();
                    // With no category selected, -1 is used as the parent id, so the delete and
                    // the inserts both target catid -1.
                    string subcatid = lbCat.SelectedIndex < 0 ? "-1" : lbCat.SelectedValue; // catid vybrané kategorie
                    // Replaces all subcategories of the selected parent: existing rows with that
                    // catid are deleted, then one row per lbSubcat item is inserted with catlevel
                    // 1.
                    SqlCommand MyCommand = new SqlCommand("DELETE FROM hd_category WHERE catlevel>0 AND catid=@subcatid", MyConnection);
                    MyCommand.Parameters.AddWithValue("@subcatid", subcatid);
                    MyCommand.ExecuteNonQuery();
                    for (int i = 0; i < lbSubcat.Items.Count; i++)
                    {
                        SqlCommand cmd = new SqlCommand("INSERT INTO hd_category (catname, catlevel, catid) VALUES (@subcatname, 1, @subcatid)", MyConnection);
                        cmd.Parameters.AddWithValue("@subcatname", lbSubcat.Items[i].Text);
                        cmd.Parameters.AddWithValue("@subcatid", subcatid);
                        cmd.ExecuteNonQuery();
                    }
                    MyConnection.Close(); 
                }
            }    
        }

        protected void btnClear_Click(object sender, EventArgs e)
        {
            // Clears only the list; top-level rows leave the table only if btnCat runs afterwards.
            lbCat.Items.Clear();
        }

        protected void btnSubClear_Click(object sender, EventArgs e)
        {
            lbSubcat.Items.Clear();
        }

        protected void btnSubAdd_Click(object sender, EventArgs e)
        {
            if (txtSubAdd.Text.Length > 0)
            {
                // The text doubles as the value, and btnSave stores only the text.
                ListItem itm = new ListItem(txtSubAdd.Text, txtSubAdd.Text); //nazev, id
                lbSubcat.Items.Add(itm);
                txtSubAdd.Text = "";
            }
        }

        protected void btnSubRemove_Click(object sender, EventArgs e)
        {
            lbSubcat.Items.Remove(lbSubcat.SelectedItem);
        }

        protected void btnCat_Click(object sender, EventArgs e)
        {
            using (SqlConnection MyConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["HelpDesk"].ConnectionString))
            {
                // Deletes every top-level row and reinserts lbCat's items, using their values as
                // catid, so saving an empty list leaves no top-level categories. Subcategory rows
                // are not touched.
                SqlCommand MyCommand = new SqlCommand("DELETE FROM hd_category WHERE catlevel=0" , MyConnection);
                MyConnection.Open();
                MyCommand.ExecuteNonQuery();
                for (int i = 0; i < lbCat.Items.Count; i++)
                {
                        SqlCommand cmd = new SqlCommand("INSERT INTO hd_category (catname, catlevel, catid) VALUES (@catname, 0, @catid)", MyConnection);
                        cmd.Parameters.AddWithValue("@catname", lbCat.Items[i].Text);
                        cmd.Parameters.AddWithValue("@catid", lbCat.Items[i].Value);         
                    cmd.ExecuteNonQuery();
                }
                MyConnection.Close();  
            }
            lbCat.DataBind();
        }

        protected void lbCat_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Clearing first keeps subcategories of the previously selected parent from staying in
            // the list.
            lbSubcat.Items.Clear();
            using (SqlConnection MyConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["HelpDesk"].ConnectionString))
            {
                MyConnection.Open();
                // Subcategories are found by their catid matching the selected parent's id; the
                // same positional columns 1 and 4 give name and id.
                SqlCommand MyCommand = new SqlCommand("SELECT * FROM hd_category WHERE catlevel>0 AND catid=@catid", MyConnection);
                MyCommand.Parameters.AddWithValue("@catid", lbCat.SelectedValue);
                SqlDataReader reader = MyCommand.ExecuteReader();
                while (reader.Read())
                {
                    ListItem itm = new ListItem(reader.GetValue(1).ToString(), reader.GetValue(4).ToString()); //nazev, id
                    lbSubcat.Items.Add(itm);
                }
                reader.Close();
                MyConnection.Close();
            }
        }
    }
}
