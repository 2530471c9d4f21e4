/*
 * Extends the data grid with a leading checkbox column, added when the control initializes, and
 * reports which rows are checked as a list of row positions paired with checkbox states.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Repository;

namespace RepositoryMG {
    public class MultiGrid : DataGrid
    {
        public MultiGrid()
        {
            this.Init += new EventHandler(this.OnInit);
        }
        public ArrayList SelectedItems
        {
            get
            {
                ArrayList selItems = new ArrayList();
                int index = 0;
                foreach (DataGridItem dgi in this.Items)
                {
                    // Assumes the select column sits at cell 0 with the checkbox as its first
                    // control; the cast fails otherwise.
                    CheckBox myCheckBox = (CheckBox)dgi.Cells[0].Controls[0];
                    selItems.Add(new SelectedEntry(index++, myCheckBox.Checked));
                }
                return(selItems);
            }
        }
        private void OnInit(object sender, EventArgs e)
        {
            this.AddSelectColumn();
        }
        private void AddSelectColumn()
        {
            TemplateColumn myColumn;
            myColumn = new TemplateColumn();
            myColumn.ItemStyle.BackColor = Color.SkyBlue;
            myColumn.ItemTemplate = new SelectColumnTemplate();
            // Inserting at 0 shifts any declared columns right.
            this.Columns.AddAt(0, myColumn);
        }
    }
}
