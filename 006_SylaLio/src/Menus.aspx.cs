/*
 * Shows the menu options assigned to one role in a DataGrid and lets the user filter them by
 * module, remove the checked ones, open an editing page or go back. The role id can arrive three
 * ways: the "op" query string, HttpContext.Items set by a page that transferred here, or
 * Session["Rol"]. Page_Load reconciles these, and later handlers read only Session["Rol"]. All
 * data access goes through a clsPersMenus instance whose server comes from Session["sServidor"].
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;


namespace SylaLio
{
	public class Menus : System.Web.UI.Page
	{
		/// <summary>
		/// Page_Load sets this instance's Servidor before any event handler runs, so handlers can
		/// use it directly.
		/// </summary>
		clsPersMenus oPers = new clsPersMenus();
		protected string sidMenu;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Label lblOpcionesAsignadas;
		protected System.Web.UI.WebControls.Label lblRoll;
		protected System.Web.UI.WebControls.CheckBox chkSelTodos;
		protected System.Web.UI.WebControls.DataGrid grdMenus;
		protected System.Web.UI.WebControls.ImageButton imgRegresar;
		protected System.Web.UI.WebControls.ImageButton imgEditar;
		protected System.Web.UI.WebControls.ImageButton imgQuitar;
		protected System.Web.UI.WebControls.Label lbMensaje;
		protected System.Web.UI.WebControls.Label lblOrigen;
		protected System.Web.UI.WebControls.DropDownList cmbModAsignados;
		protected System.Web.UI.WebControls.ImageButton imgPreview;
		/// <summary>
		/// These fields live for one request only, because each request builds a new page instance;
		/// bookMark is never changed after this initializer.
		/// </summary>
		int bookmarkIndex = 0;
		int itemCount = 0;
		bool bookMark = true;
		string op = "";

		protected void Page_Load(object sender, System.EventArgs e)
		{
		
			// Response.Redirect ends the response by default, so the session read on the next
			// lines is not reached without a server.
			if (Session["sServidor"] == null)
			{
				Response.Redirect("logout.asp");
			}

			op = Request.QueryString["op"];
			this.oPers.Servidor = Session["sServidor"].ToString();
			HttpContext urlContext = HttpContext.Current;

            // Items survive Server.Transfer because the same HttpContext is reused, which is how
            // the calling page passes its origin here.
            if (urlContext.Items["origen"] != null)
            {
                this.lblOrigen.Text = urlContext.Items["origen"].ToString();
            }

           

			if (!IsPostBack)
			{
				Session.Add("idMenu", "");
				Session.Add("Leer", "");
				Session.Add("Guardar", "");
				Session.Add("Item", "");
                // Seeds the request items with the query-string role only when neither the request
                // items nor the session already hold one.
                if (urlContext.Items["Rol"] == null && Session["Rol"]==null) urlContext.Items.Add("Rol", op.Trim());


                // With no query string the role comes from the session, or from Items when this
                // page was reached by transfer; the empty filter lists options from every module.
                if (op == null)
                {
                    if (Session["Rol"] == null && urlContext.Items["Rol"] != null)
                    {
                        Session.Add("Rol", urlContext.Items["Rol"].ToString());
                    }
                    this.oPers.MuestraMenus(grdMenus, Session["Rol"].ToString(), "");
                    lblOpcionesAsignadas.Text = this.grdMenus.Items.Count.ToString();
                }
                else
                {
                    // A query-string role replaces whatever role the session held.
                    Session["Rol"] = op;
                    this.oPers.MuestraMenus(grdMenus, op, "");
                }

                


				if (Session["sServidor"] == null)
				{
					Server.Transfer("logout.aspx");
				}

                // Items["Rol"] must be set before CargaModulos and BuscaRoll below. It keeps any
                // existing value, otherwise takes op, otherwise the session role.
                if(op !=null && urlContext.Items["Rol"]==null) urlContext.Items.Add("Rol", op);
                if(urlContext.Items["Rol"]==null && Session["Rol"]!=null) urlContext.Items.Add("Rol", Session["Rol"].ToString());
				oPers.CargaModulos(urlContext.Items["Rol"].ToString(), cmbModAsignados, true, "*");
				lblOpcionesAsignadas.Text = this.grdMenus.Items.Count.ToString();
				// Runs the client-side AbreVentana function in the browser instead of posting
				// back.
				imgPreview.Attributes.Add("onclick", "AbreVentana()");
				lblRoll.Text = this.oPers.BuscaRoll(urlContext.Items["Rol"].ToString());
			}
			// Runs on postbacks too, so a role passed in by transfer always reaches the session
			// that the handlers read.
			if (urlContext.Items["Rol"] != null) Session["Rol"] = urlContext.Items["Rol"].ToString();
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.imgRegresar.Click += new System.Web.UI.ImageClickEventHandler(this.imgRegresar_Click);
			this.imgEditar.Click += new System.Web.UI.ImageClickEventHandler(this.imgEditar_Click);
			this.imgQuitar.Click += new System.Web.UI.ImageClickEventHandler(this.imgQuitar_Click);

		}
		#endregion

		private void grdMenus_PageIndexChanged(object source, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
		{
			// The new page index must be set before rebinding; the rebind keeps the module
			// currently chosen in the dropdown.
			grdMenus.CurrentPageIndex = e.NewPageIndex;
			clsPersMenus oPers = new clsPersMenus();
            oPers.MuestraMenus(grdMenus, Session["Rol"].ToString(), cmbModAsignados.SelectedValue);
		}

		private void grdMenus_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			// Rows with a single cell are skipped. The highlight loops start at cell 1, so the
			// first column's cells are left unstyled.
			if (e.Item.Cells.Count!=1)
			{
				// All rows are cleared first and then only the clicked row is painted, so at most
				// one row stays highlighted.
				Session["idMenu"]=e.Item.Cells[1].Text;
				foreach(DataGridItem dgi in grdMenus.Items)
				{
					for(int i=1;i<e.Item.Cells.Count;i++)
					{
						dgi.Cells[i].BackColor=Color.White;
						dgi.Cells[i].Font.Bold=false;
					}
				}
				Session["Item"]=e.Item.ItemIndex;
				for(int i=1;i<e.Item.Cells.Count;i++)
				{
					e.Item.Cells[i].BackColor=Color.Beige;
					e.Item.Cells[i].Font.Bold=true;
				}

				if (e.CommandName == "Select")
				{
					if (bookMark)
					{
						bookmarkIndex = e.Item.ItemIndex;
						InsertScriptBlock();
					}
				}
			}
		}

		private void grdMenusDisponibles_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
		
			// Cells 1, 4 and 5 of the clicked row are stored in the session.
			if (e.Item.Cells.Count!=1)
			{
				Session["idMenu"]=e.Item.Cells[1].Text;
				Session["Leer"]=e.Item.Cells[4].Text;
				Session["Guardar"]=e.Item.Cells[5].Text;
				Control contMenu = e.Item.Controls[0].FindControl("chkLeer");
			}
			if (e.CommandName == "Select")
			{
				if (bookMark)
				{
					bookmarkIndex = e.Item.ItemIndex;
					InsertScriptBlock();
				}
			}
		}

		private void imgQuitar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			// Column 0 must be a DataGridControls.CheckBoxColumn or the cast throws.
			DataGridColumn dgCol = grdMenus.Columns[0];
			DataGridControls.CheckBoxColumn currCBColumn = (DataGridControls.CheckBoxColumn) dgCol;
			if (currCBColumn.SelectedIndexes.Length > 0)
			{
				int cont = 0;
				foreach(int valor in currCBColumn.SelectedIndexes)
				{
					// Cell 2 of each checked row is passed to EliminaOpcion, and each successful
					// call is counted.
					if(oPers.EliminaOpcion(Session["Rol"].ToString(),grdMenus.Items[valor].Cells[2].Text))
					{
						cont++;
					}
				}
				// The grid is rebound only when every removal succeeds. For example, with 3 rows
				// checked and 2 successes the grid keeps showing all 3 rows and the partial
				// message appears.
				if(cont == currCBColumn.SelectedIndexes.Length)
				{
					MuestraInfo();
					lbMensaje.Text="Menu actualizado";
				}
				else
					lbMensaje.Text="Menu no actualizado en su totalidad";
			}
			else
			{
				lbMensaje.Text="Debe seleccionar almenos una opcion";
			}
		}

		private void MuestraInfo()
		{
			// The rebind clears any module filter, and the label then shows the new row count.
			oPers.MuestraMenus(grdMenus, Session["Rol"].ToString(),"");
          
			lblOpcionesAsignadas.Text = this.grdMenus.Items.Count.ToString();
		
		}

		private void grdMenus_ItemCreated(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
		{
			if (e.Item.ItemType == ListItemType.Item ||
				e.Item.ItemType == ListItemType.AlternatingItem ||
				e.Item.ItemType == ListItemType.SelectedItem)
			{
				// Makes a click anywhere on the row post back as the row's first control. The id
				// uses ItemIndex+2, so ItemIndex 3 gives grdMenus$_ctl5$_ctl0; a change to the
				// grid's layout shifts these generated ids.
				e.Item.Attributes.Add("onClick","__doPostBack('grdMenus$_ctl" + (e.Item.ItemIndex+2).ToString() + "$_ctl0','')");
			}
		}
		private void grdMenus_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
		{
		}

		private void InsertScriptBlock()
		{
			
			StringBuilder sb = new StringBuilder();
			// The script jumps the browser to the anchor named after bookmarkIndex. The fixed
			// "Bookmark" key means only one such block is registered per request.
			sb.Append("<script language=\"JavaScript\">");
			sb.Append("location.href=\"#");
			sb.Append(bookmarkIndex.ToString());
			sb.Append("\";");
			sb.Append("</script>");
			RegisterClientScriptBlock("Bookmark",sb.ToString());
		}

		private void imgSeleccionarTodos_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			DataGridColumn dgCol = grdMenus.Columns[0];
			DataGridControls.CheckBoxColumn currCBColumn = (DataGridControls.CheckBoxColumn) dgCol;
			currCBColumn.SeleccionarTodos(true);
		}

		private void imgNoSeleccionar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			DataGridColumn dgCol = grdMenus.Columns[0];
			DataGridControls.CheckBoxColumn currCBColumn = (DataGridControls.CheckBoxColumn) dgCol;
			currCBColumn.SeleccionarTodos(false);
		}

		private void grdMenusDisponibles_ItemCreated(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
		{
			if (e.Item.ItemType == ListItemType.Item || 
				e.Item.ItemType == ListItemType.AlternatingItem ||
				e.Item.ItemType == ListItemType.SelectedItem)
			{
				e.Item.Attributes.Add("onClick","__doPostBack('grdMenusDisponibles$_ctl" + (e.Item.ItemIndex+2).ToString() + "$_ctl0','')");
			}
			if(bookMark)
			{
				// Anchor names come from itemCount, which counts items in creation order,
				// including any non-data items, rather than from ItemIndex.
				LiteralControl aName = new LiteralControl();
				aName.Text = "<a name=\"" + itemCount.ToString() + "\">";
				itemCount++;
				e.Item.Cells[2].Controls.Add(aName);
			}
		}

		protected void chkSelTodos_CheckedChanged(object sender, System.EventArgs e)
		{
			
			DataGridColumn dgCol = this.grdMenus.Columns[0];
			DataGridControls.CheckBoxColumn currCBColumn = (DataGridControls.CheckBoxColumn) dgCol;
			// The checkbox column's selection follows the state of the select-all box.
			currCBColumn.SeleccionarTodos(chkSelTodos.Checked);
		}

		protected void cmbModAsignados_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Rebinds the grid for the current role, limited to the module now selected.
			oPers.MuestraMenus(grdMenus, Session["Rol"].ToString(),cmbModAsignados.SelectedValue);
		}

		private void grdMenusDisponibles_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
		{
			if(bookMark)
			{
				LiteralControl aName = new LiteralControl();
				aName.Text = "<a name=\"" + itemCount.ToString() + "\">";
				itemCount++;
				e.Item.Cells[2].Controls.Add(aName);
			}

        }

        private void imgEditar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            HttpContext urlContext = HttpContext.Current;
            // Server.Transfer keeps the same HttpContext, so these items reach
            // fh_asignamenus.aspx. Hashtable.Add throws if either key is already present.
            urlContext.Items.Add("Rol", Session["Rol"].ToString());
            urlContext.Items.Add("origen", this.lblOrigen.Text);
            Server.Transfer("fh_asignamenus.aspx");
        }

        private void imgRegresar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // The label text persists across postbacks in view state, so the origin captured on
            // first load picks the target. "fh_catUsuarios" goes to fh_catUsuario.aspx; any other
            // value, including empty, goes to usuariorol.aspx.
            if (this.lblOrigen.Text.Equals("fh_catUsuarios"))
            {
                Server.Transfer("fh_catUsuario.aspx");
            }
            else
            { 
                Server.Transfer("usuariorol.aspx");
            }

        }


	}
}
