using System.Collections;
using System.Web.UI.WebControls;

namespace DataGridControls
{
    /// <summary>
    /// Columna de DataGrid con una casilla por renglon; tras el postback dice que renglones vienen marcados.
    /// </summary>
    public class CheckBoxColumn : DataGridColumn
    {
        public override void InitializeCell(TableCell cell, int columnIndex, ListItemType itemType)
        {
            base.InitializeCell(cell, columnIndex, itemType);
            if (itemType == ListItemType.Item || itemType == ListItemType.AlternatingItem
                || itemType == ListItemType.SelectedItem || itemType == ListItemType.EditItem)
            {
                CheckBox chk = new CheckBox();
                chk.ID = "chkSel" + columnIndex;
                cell.Controls.Add(chk);
            }
        }

        /// <summary>Indices (en Items del grid) de los renglones marcados.</summary>
        public int[] SelectedIndexes
        {
            get
            {
                ArrayList indices = new ArrayList();
                foreach (DataGridItem item in Owner.Items)
                {
                    CheckBox chk = Casilla(item);
                    if (chk != null && chk.Checked)
                        indices.Add(item.ItemIndex);
                }
                return (int[])indices.ToArray(typeof(int));
            }
        }

        public void SeleccionarTodos(bool bMarcar)
        {
            foreach (DataGridItem item in Owner.Items)
            {
                CheckBox chk = Casilla(item);
                if (chk != null)
                    chk.Checked = bMarcar;
            }
        }

        private CheckBox Casilla(DataGridItem item)
        {
            int iColumna = Owner.Columns.IndexOf(this);
            if (iColumna < 0 || iColumna >= item.Cells.Count)
                return null;
            return item.Cells[iColumna].FindControl("chkSel" + iColumna) as CheckBox;
        }
    }
}
