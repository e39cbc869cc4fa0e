using System.Collections;
using System.Collections.Specialized;
using System.Web.UI.WebControls;

namespace DataGridControls
{
    /// <summary>
    /// Columna de DataGrid con una casilla por renglon; tras el postback dice que renglones vienen marcados.
    /// </summary>
    public class CheckBoxColumn : DataGridColumn
    {
        // Rows that came ticked, kept when the page binds the grid again before reading them.
        private readonly ArrayList marcados = new ArrayList();

        public override void InitializeCell(TableCell cell, int columnIndex, ListItemType itemType)
        {
            base.InitializeCell(cell, columnIndex, itemType);
            if (itemType == ListItemType.Item || itemType == ListItemType.AlternatingItem
                || itemType == ListItemType.SelectedItem || itemType == ListItemType.EditItem)
            {
                CheckBox chk = new CasillaSel(this);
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
                    if (chk != null && (chk.Checked || marcados.Contains(item.ItemIndex)))
                        indices.Add(item.ItemIndex);
                }
                return (int[])indices.ToArray(typeof(int));
            }
        }

        public void SeleccionarTodos(bool bMarcar)
        {
            marcados.Clear();
            foreach (DataGridItem item in Owner.Items)
            {
                CheckBox chk = Casilla(item);
                if (chk != null)
                    chk.Checked = bMarcar;
            }
        }

        private class CasillaSel : CheckBox
        {
            private readonly CheckBoxColumn columna;

            public CasillaSel(CheckBoxColumn columna) { this.columna = columna; }

            protected override bool LoadPostData(string postDataKey, NameValueCollection postCollection)
            {
                bool cambio = base.LoadPostData(postDataKey, postCollection);
                DataGridItem item = NamingContainer as DataGridItem;
                if (Checked && item != null && !columna.marcados.Contains(item.ItemIndex))
                    columna.marcados.Add(item.ItemIndex);
                return cambio;
            }

            // Nothing listens to the box's own change, which may come from a grid bound again.
            protected override void RaisePostDataChangedEvent() { }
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
