/*
 * Sets each select-column checkbox from the Selected flag of its row's bound data item.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Repository;

namespace RepositoryMG
{
    public partial class SelectColumnTemplate : ITemplate
    {
        private void BindName(Object sender, EventArgs e)
        {
            CheckBox myCheckBox = (CheckBox)sender;
            // The row is the checkbox's naming container; its DataItem holds the bound record.
            DataGridItem myItem = (DataGridItem)myCheckBox.NamingContainer;
            SelectorEntry mySelectorEntry = (SelectorEntry)myItem.DataItem;
            if (mySelectorEntry.Selected)
                myCheckBox.Checked = true;
            else
                myCheckBox.Checked = false;
        }
    }
}
