using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RepositoryMG
{
    public partial class SelectColumnTemplate
    {
        /// <summary>
        /// One CheckBox a cell, ticked from the row's SelectorEntry while the grid binds.
        /// </summary>
        public void InstantiateIn(Control container)
        {
            CheckBox myCheckBox = new CheckBox();
            myCheckBox.DataBinding += new EventHandler(this.BindName);
            container.Controls.Add(myCheckBox);
        }
    }
}
