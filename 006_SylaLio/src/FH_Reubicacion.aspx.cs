/*
 * Relocates stock between locations of one warehouse. The user picks the warehouse, a product and
 * an origin location, and a stored procedure lists the matching stock lines in a checkbox grid;
 * the same listing can be downloaded as an Excel file built from a FlexCel template. Saving reads
 * the checked grid rows and writes each relocation inside one SQL transaction, then commits or
 * rolls back as a whole. The page shares session values for server, database, language, order
 * status, incident and warehouse. Catalogue buttons fill the dropdowns, whose picks are copied
 * into the text boxes that filter the search. The search must run first, because saving reads grid
 * cells and the export reads the dataset name the search stores in session.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Globalization;
using System.Threading;
using System.IO;
using System.Net.Mail;
using FlexCel.Core;
using FlexCel.Render;
using FlexCel.Report;
using DataGridControls;



namespace SylaLio
{
	/// <summary>
	/// Summary description for FH_Reubicacion.
	/// </summary>
	public class FH_Reubicacion : System.Web.UI.Page
	{
    ExcelFile Xls = null;
    String lsDataset = "";
    private clsPersLorraVio oPers = new clsPersLorraVio();
		private clsMensajes oMensajes = new clsMensajes();
    /// <summary>
    /// Order status copied from session on each load; PROCESADA or CANCELADA disables the inventory
    /// exit button.
    /// </summary>
    string status = "";
    int iReg = 0;
    /// <summary>
    /// Shared result holder reused by the catalogue loaders and by the save handler for each query
    /// and procedure result.
    /// </summary>
    DataSet ds = null;
    string strSQL = "";
    string connectionString = "";
    private string lsExcel;
    private DataSet dsReporte;
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    protected System.Web.UI.WebControls.Label lbTitulo;
    protected System.Web.UI.WebControls.DropDownList CBO_Mensajes;
    protected System.Web.UI.WebControls.Label lbReubicacion;
    protected System.Web.UI.WebControls.Label lbIncidencia;
    protected System.Web.UI.WebControls.TextBox txtincidencia;
    protected System.Web.UI.WebControls.Label lbAlmacen;
    protected System.Web.UI.WebControls.DropDownList cmbAlmacen;
    protected System.Web.UI.WebControls.Label lbProducto;
    protected System.Web.UI.WebControls.TextBox txtProducto;
    protected System.Web.UI.WebControls.ImageButton imgCatProductos;
    protected System.Web.UI.WebControls.DropDownList cmbProducto;
    protected System.Web.UI.WebControls.Label lbLocalidadOrigen;
    protected System.Web.UI.WebControls.TextBox txtLocalidadOrigen;
    protected System.Web.UI.WebControls.ImageButton ImgCatLocalidadOrigen;
    protected System.Web.UI.WebControls.DropDownList cmbLocalidadOrigen;
		protected System.Web.UI.WebControls.ImageButton ImageButton1;
		protected System.Web.UI.WebControls.ImageButton ImExcel;
    protected System.Web.UI.WebControls.DataGrid Gr_Ubicacion;
    protected System.Web.UI.WebControls.Label lblocalidadDestino;
    protected System.Web.UI.WebControls.TextBox txtLocalidadDestino;
    protected System.Web.UI.WebControls.ImageButton imgCatLocalidadDestino;
    protected System.Web.UI.WebControls.DropDownList cmbLocalidadDestino;
    protected System.Web.UI.WebControls.Label lbCantidad;
		protected System.Web.UI.WebControls.TextBox txtCantidad;
		protected System.Web.UI.WebControls.ImageButton imgSeleccionarTodos;
		protected System.Web.UI.WebControls.ImageButton imgSalidaInventario;
		protected System.Web.UI.WebControls.CheckBox chkSelTodos;

		protected void Page_Load(object sender, System.EventArgs e)
		{
      // Session keys are case-insensitive in ASP.NET, so "sbase" here and "sBase" elsewhere read
      // the same entry.
      oPers.DataBase = Session["sbase"].ToString();
			oPers.Servidor = Session["sservidor"].ToString();

      // Placeholder entries; the product one carries "-0" as its value, the location ones an empty
      // value.
      ListItem lItem = new ListItem(" Sin Seleccion", "-0");
      cmbProducto.Items.Add(lItem);

      ListItem lItem1 = new ListItem(" Sin Seleccion", "");
      cmbLocalidadOrigen.Items.Add(lItem1);

      ListItem lItem2 = new ListItem(" Sin Seleccion", "");
      cmbLocalidadDestino.Items.Add(lItem2);

			status = Session["Status"].ToString();
			if (status=="PROCESADA")
			{
				imgSalidaInventario.Enabled=false;
			}
			if (status=="CANCELADA")
			{
				imgSalidaInventario.Enabled=false;
			}
			// Messages, incident number and warehouse list are loaded only on the first request;
			// later postbacks keep them through view state.
			if (!this.Page.IsPostBack)
			{
				oMensajes.Idioma = Session["lang"].ToString();
        oMensajes.Pagina = "FH_Reubicacion.aspx";
				oMensajes.Descripciones(Server.MapPath("mensajes.xml"),CBO_Mensajes);

				txtincidencia.Text = Session["id_incidencia"].ToString();
				CargaAlmacen(cmbAlmacen);
				cmbAlmacen.Enabled=true;				
			}
      String lsLang = Session["lang"].ToString();
      if (lsLang != null)
      {
        if (Session["lang"] == null)
          Session.Add("lang", lsLang);
        // A non-empty language name becomes both the UI culture and the formatting culture of this
        // request; a name .NET does not know throws, and the catch shows a message and ends
        // Page_Load early.
        if (lsLang != "")
        {
          try 
          {
            Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(lsLang);
            Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(lsLang);
          }
          catch 
          {
            oPers.ShowMessage("Idioma no soportado",this);
            return;
          }
        }
      }
		}
		protected void imgCatProductos_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			CargaProducto(cmbProducto);
		}
		private void CargaAlmacen(DropDownList ocboDatos)
		{
			
			// Only the warehouse stored in session under AlmacenReu is listed, so the dropdown
			// normally holds just that one entry.
			oPers.Sentencia="SELECT almacen, rtrim(descripcion)+'-'+rtrim(ciudad) descripcion FROM almacen where almacen="+Session["AlmacenReu"].ToString()+" order by 2 ";
			ds=oPers.BuscaInfo();		

			ocboDatos.DataTextField="descripcion";
			ocboDatos.DataValueField="almacen";
			ocboDatos.DataSource = ds.Tables[0].DefaultView;
			ocboDatos.DataBind();

			// Select the first item
			ocboDatos.ClearSelection();
			// The display text is built with rtrim on both parts, so the trimmed first-row text
			// matches the bound item and selects it.
			ListItem lItem = ocboDatos.Items.FindByText( ds.Tables[0].Rows[0]["descripcion"].ToString().Trim());
			if(lItem!=null) lItem.Selected=true;

		}
		private void CargaProducto(DropDownList ocboDatos)
		{
			// Lists each product once that has non-zero stock in the chosen warehouse; the text
			// reads "key|description" and the value is the product id.
			oPers.Sentencia="SELECT distinct(p.producto), rtrim(p.claveproducto)+'|'+ltrim(p.descripcion)claveprod FROM producto p with(nolock)";
			oPers.Sentencia+="inner join existencia e with(nolock)on e.producto=p.producto ";
			oPers.Sentencia+="where e.existencia<>0 and e.almacen="+cmbAlmacen.SelectedValue+" order by claveprod";
			ds=oPers.BuscaInfo();		

			ocboDatos.DataTextField="claveprod";
			ocboDatos.DataValueField="producto";
			ocboDatos.DataSource = ds.Tables[0].DefaultView;
			ocboDatos.DataBind();

			ocboDatos.ClearSelection();
			// A "Sel." item with an empty value is appended at the end and left selected, so
			// nothing is picked until the user chooses.
			ListItem lItem = new ListItem("Sel.", "");
			lItem.Selected=true;
			ocboDatos.Items.Add(lItem);
		}
		private void CargaLocalidades(DropDownList ocboDatos)
		{
      // Sorts locations by their hyphen-separated parts: text before the first hyphen, then a
      // number after it, then the rest. Tracing "A-3-B": the first hyphen is at 2, SUBSTRING from
      // 0 for 2 gives "A"; the two characters after it are "3-", which contain a hyphen, so only
      // "3" is kept and converted to 3; the part after the second hyphen is "B". So "A-3-…" sorts
      // before "A-10-…". A name without a hyphen gets "ZZ", 99 and "ZZ", placing it last.
      oPers.Sentencia = "select tabla.Localizacion	,	tabla.orden1	, case when isnumeric(TABLA.orden2) = 1 then CONVERT(INT,TABLA.orden2) else 0 end ORDEN22 ,";
      oPers.Sentencia += "tabla.orden3	from (select case  when l.localizacion not like '%-%'  then 'ZZ' else SUBSTRING(l.localizacion ,0,CHARINDEX('-',l.localizacion,0)) end orden1,CASE WHEN (case  when l.localizacion not like '%-%' then '99' else SUBSTRING(l.localizacion ,CHARINDEX('-',l.localizacion,0) + 1 ,2)end ) LIKE '%-%' THEN SUBSTRING(l.localizacion , CHARINDEX('-',l.localizacion,0) + 1 ,1) ELSE SUBSTRING(l.localizacion , CHARINDEX('-',l.localizacion,0) + 1 ,2) END orden2,case  when l.localizacion not like '%-%'  then 'ZZ' else SUBSTRING(l.localizacion ,CHARINDEX('-',l.localizacion,CHARINDEX('-',l.localizacion,0)+1)+1 ,LEN(l.localizacion))enD orden3	,	localizacion from localizacion l where almacen= " + cmbAlmacen.SelectedValue + " ) tabla Order by orden1, orden22,orden3";
			ds=oPers.BuscaInfo();		

			ocboDatos.DataTextField="localizacion";
			ocboDatos.DataValueField="localizacion";
			ocboDatos.DataSource = ds.Tables[0].DefaultView;
			ocboDatos.DataBind();

			ocboDatos.ClearSelection();
			ListItem lItem = new ListItem("Sel.", "");
			lItem.Selected=true;
			ocboDatos.Items.Add(lItem);		
		}
    protected void ImgCatLocalidadOrigen_Click(object sender, System.Web.UI.ImageClickEventArgs e)
    {
      CargaLocalidades(cmbLocalidadOrigen);
    }
    protected void imgCatLocalidadDestino_Click(object sender, System.Web.UI.ImageClickEventArgs e)
    {
      CargaLocalidades(cmbLocalidadDestino);
    }
    protected void cmbProducto_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      // Copies the chosen text into the box the search uses, e.g. "key|description" for a product.
      txtProducto.Text = cmbProducto.SelectedItem.ToString();
    }
    protected void cmbLocalidadOrigen_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      txtLocalidadOrigen.Text = cmbLocalidadOrigen.SelectedItem.ToString();
    }
	#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
      base.OnInit(e);

      // Built once per request from the session server and database plus the credentials in
      // appSettings.
      this.connectionString = "server='" + Session["sServidor"].ToString().Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + Session["sBase"].ToString().Trim() + "'";
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{

		}
		#endregion
    protected void cmbLocalidadDestino_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      txtLocalidadDestino.Text = cmbLocalidadDestino.SelectedItem.ToString();
    }
    protected void Gr_Ubicacion_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
    {
      // Only the header row is rewritten: each column title comes from oPers.GetHeader by column
      // index, page and grid id.
      if (e.Item.ItemType == ListItemType.Header)
      {
        for (int i = 0; i < e.Item.Cells.Count; i++)
        {
          e.Item.Cells[i].Text = oPers.GetHeader(i, this.ToString(), Gr_Ubicacion.ID);
        }
      }
    }
    private void Gr_Ubicacion_PageIndexChanged(object source, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
    {
      Gr_Ubicacion.CurrentPageIndex = e.NewPageIndex;
    }
    private void CargaGrid(string fsServidor, string fsBase, bool Filtrar)
    {
      // Runs the stock listing for the selected warehouse and the typed product and origin texts;
      // single quotes are doubled so they stay inside the quoted arguments.
      strSQL = "execute sp_WebUbicacionPT '" + cmbAlmacen.SelectedValue + "','" + txtProducto.Text.Replace("'", "''") + "','" + txtLocalidadOrigen.Text.Replace("'", "''") + "'";

      Gr_Ubicacion.DataSource = clsPersLorraVio.BuscaInfoTabla(Session["sServidor"].ToString(), Session["sBase"].ToString(), strSQL).DefaultView;
      Gr_Ubicacion.DataBind();

      lsDataset = "Consulta";
      // The export uses this session value as the FlexCel table name, so it must be set by a
      // search before Excel is requested.
      Session["lsDataset"] = "Consulta";
    }
    private DataSet BuscaInfoParam(SqlTransaction oTrans, SqlConnection oConn, string sql, params object[] valores)
    {
      DataSet dsRes = new DataSet();
      using (SqlCommand cmd = new SqlCommand(sql, oConn, oTrans))
      {
        for (int i = 0; i < valores.Length; i++)
          cmd.Parameters.AddWithValue("@p" + i, valores[i] ?? (object)DBNull.Value);
        using (SqlDataAdapter da = new SqlDataAdapter(cmd))
          da.Fill(dsRes);
      }
      return dsRes;
    }
    /// <summary>What is left of a stock line to relocate: its quantity less what its open relocation already holds; null when none holds it.</summary>
    private int? CantidadLibre(SqlTransaction oTrans, SqlConnection oConn, string lsProducto, string lsConsecutivo, string lsCantidadOrigen, string lsLocalidadOrigen)
    {
      string strSQL = "select det.ORDet_Cantidad_Origen,det.ORDet_Cantidad_Destino from ordenreubicaciondet det ";
      strSQL += "inner join ordenreubicacioncab cab with(nolock) on cab.ID_OrdenReubicacion=det.ID_ORCab ";
      strSQL += "where det.ORDet_Producto=@p0 and det.ORDet_Consecutivo=@p1 and det.ORDet_Cantidad_Origen=@p2 and det.ORDet_Localidad_Origen=@p3";
      // Only detail lines whose order header has status 1 count as holding stock.
      strSQL += " and id_estatus=1";
      oPers.Sentencia = strSQL;
      DataSet ds = BuscaInfoParam(oTrans, oConn, strSQL, lsProducto, lsConsecutivo, lsCantidadOrigen, lsLocalidadOrigen);
      if (ds.Tables[0].Rows.Count == 0)
        return null;
      // Uses the first match only; with origin 10 and destination 4 the result is 6.
      return int.Parse(ds.Tables[0].Rows[0]["ORDet_Cantidad_Origen"].ToString().Trim()) - int.Parse(ds.Tables[0].Rows[0]["ORDet_Cantidad_Destino"].ToString().Trim());
    }
    protected void ImageButton1_Click(object sender, System.Web.UI.ImageClickEventArgs e)
    {
      CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), false);
    }
    protected void imgGuardaCab_Click(object sender, System.Web.UI.ImageClickEventArgs e)
    {
      SqlTransaction oTrans ;
      SqlConnection oConn = null;
      int iReg = -1;
      string lsorigen = "", lsCantidadOrigen = "", lsProducto = "", lsConsecutivo = "", lsProveedor = "", lsLote = "", lsLocalidadOrigen = "", lsCantdes = "", lsSerie = "";
    
      // Uses its own connection so every check and every procedure call below shares one
      // transaction; each early exit rolls it back and closes the connection.
      oConn = new SqlConnection("server='"+oPers.Servidor+"'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='"+oPers.DataBase.Trim()+"'");
		  oConn.Open();

		  oPers.Coneccion = oConn;
      oTrans = oConn.BeginTransaction() ;

      iReg = -1;
      lsorigen = "";
      lsCantidadOrigen = "";
      lsProducto = "";
      lsConsecutivo = "";
      lsProveedor = "";
      lsLote = "";
      lsLocalidadOrigen = "";
      lsCantdes = "";
      lsSerie = "";
      try
      {
        DataGridControls.CheckBoxColumn oCol;
        // The first grid column is the checkbox column; its SelectedIndexes are positions in
        // Gr_Ubicacion.Items.
        oCol = (DataGridControls.CheckBoxColumn)Gr_Ubicacion.Columns[0];
 	
        
        if (oCol.SelectedIndexes.Length == 0)
        {
          oTrans.Rollback();
          oConn.Close();
          oPers.ShowMessage("Es necesario seleccionar un registro ", this);
          return;
        }
      
        if(txtLocalidadDestino.Text == "")
        {
          oTrans.Rollback();
          oConn.Close();
			    oPers.ShowMessage("Es necesario la localidad destino", this);
			    return;
        }

        // One checked row may move a partial quantity; several checked rows each move their full
        // quantity.
        if(oCol.SelectedIndexes.Length ==1)
        {
          iReg = int.Parse(oCol.SelectedIndexes[0].ToString());
          // Grid cells used: 3 consecutive number, 4 quantity, 5 origin location, 6 warehouse, 7
          // product, 8 lot, 9 supplier.
          lsorigen = Gr_Ubicacion.Items[iReg].Cells[6].Text.Trim();
          lsCantidadOrigen = Gr_Ubicacion.Items[iReg].Cells[4].Text.Trim();
          lsProducto = Gr_Ubicacion.Items[iReg].Cells[7].Text.Trim();
          lsConsecutivo = Gr_Ubicacion.Items[iReg].Cells[3].Text.Trim();
          lsLocalidadOrigen = Gr_Ubicacion.Items[iReg].Cells[5].Text.Trim();
          lsLote = Gr_Ubicacion.Items[iReg].Cells[8].Text.Trim();
          // A DataGrid renders an empty cell as "&nbsp;", so it is turned back into an empty
          // string before being sent to the database.
          if (lsLote == "&nbsp;")
            lsLote = "";
          lsProveedor = Gr_Ubicacion.Items[iReg].Cells[9].Text.Trim();
          if (lsProveedor == "&nbsp;")
            lsProveedor = "";
          
          // An empty quantity box means the whole quantity of the row is moved.
          if (txtCantidad.Text == "")
          {
            lsCantdes = Gr_Ubicacion.Items[iReg].Cells[4].Text.Trim();
          }
          else
          {
            lsCantdes = txtCantidad.Text;
            if(oPers.IsNumeric(lsCantdes))
            {
              if(double.Parse(lsCantdes) > 0)
              {
                // With origin 10, entering 12 is rejected here, 4 is accepted, and 0 or a negative
                // value falls to the else branch below.
                if(double.Parse(lsCantdes) > double.Parse(lsCantidadOrigen))
                {
                  oTrans.Rollback();
                  oConn.Close();
                  oPers.ShowMessage("La Cantidad destino no puede ser mayor que la de origen", this);
                  return ;
                }
                lsCantdes = txtCantidad.Text;
              }
              else
              {
                oTrans.Rollback();
                oConn.Close();
                oPers.ShowMessage("La Cantidad destino No puede ser negativa", this);
                return ;
              }
            }
            else
            {
              oTrans.Rollback();
              oConn.Close();
              oPers.ShowMessage("Solo numero enteros en la cantidad destino", this);
              return ;
            }
          }

          if(lsLocalidadOrigen == txtLocalidadDestino.Text.Trim())
          {
            oTrans.Rollback();
            oConn.Close();
            oPers.ShowMessage("No se puede reubicar a la misma localidad", this);
            return ;
          }

         // The destination must be a location of the row's own warehouse (cell 6); no row means
         // another warehouse or an unknown location.
         strSQL = "select top 1 localizacion from localizacion with(nolock) where localizacion=@p0 and almacen=@p1";
          oPers.Sentencia = strSQL;
          ds = BuscaInfoParam(oTrans, oConn, strSQL, txtLocalidadDestino.Text.Trim(), lsorigen);
          if (ds.Tables.Count > 0)
          {
            if (ds.Tables[0].Rows.Count > 0)
            {
                // When an open relocation already holds this line, the requested amount must fit
                // in what is left: with 6 free, 4 passes and 8 is rejected. With no open
                // relocation the move goes ahead without that check.
                int? li = CantidadLibre(oTrans, oConn, lsProducto, lsConsecutivo, lsCantidadOrigen, lsLocalidadOrigen);
                if (li != null)
                {

                  if(li >= double.Parse(lsCantdes))
                  {
                    strSQL = "exec sp_ReubicarEdit @p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8";
                    oPers.Sentencia = strSQL;
                    ds = BuscaInfoParam(oTrans, oConn, strSQL, lsProducto, lsConsecutivo, lsLocalidadOrigen, lsCantidadOrigen, lsCantdes, txtLocalidadDestino.Text.Trim(), lsLote, lsProveedor, txtincidencia.Text);
                  
                  }
                  else
                  {
                    oTrans.Rollback();
                    oConn.Close();
                    oPers.ShowMessage("La cantidad ya fue apartada en otra reubicación", this);
                    return;
                  }

                }
                else
                {
                  strSQL = "exec sp_ReubicarEdit @p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8";
                  oPers.Sentencia = strSQL;
                  ds = BuscaInfoParam(oTrans, oConn, strSQL, lsProducto, lsConsecutivo, lsLocalidadOrigen, lsCantidadOrigen, lsCantdes, txtLocalidadDestino.Text.Trim(), lsLote, lsProveedor, txtincidencia.Text);
                }
            }
            else
            {
              oTrans.Rollback();
              oConn.Close();
              oPers.ShowMessage("La Localidad destino no corresponde al mismo almacen", this);
              return;
            }
          }
        }
        else
        {
          int[] fiarr ;
          fiarr = oCol.SelectedIndexes;
          // Every row is checked and written inside the same transaction, so a failure on any row
          // rolls back the rows already written in this loop.
          for (int i = 0; i < (fiarr.Length); i++)
          {
            iReg = fiarr[i];
            lsorigen = Gr_Ubicacion.Items[iReg].Cells[6].Text.Trim();
            lsCantidadOrigen = Gr_Ubicacion.Items[iReg].Cells[4].Text.Trim();
            lsProducto = Gr_Ubicacion.Items[iReg].Cells[7].Text.Trim();
            lsConsecutivo = Gr_Ubicacion.Items[iReg].Cells[3].Text.Trim();
            lsLocalidadOrigen = Gr_Ubicacion.Items[iReg].Cells[5].Text.Trim();
            lsLote = Gr_Ubicacion.Items[iReg].Cells[8].Text.Trim();
            if (lsLote == "&nbsp;")
              lsLote = "";
            lsProveedor = Gr_Ubicacion.Items[iReg].Cells[9].Text.Trim();
            if (lsProveedor == "&nbsp;")
              lsProveedor = "";

            if(lsLocalidadOrigen == txtLocalidadDestino.Text.Trim())
            {
              oTrans.Rollback();
              oConn.Close();
              oPers.ShowMessage("No se puede reubicar a la misma localidad", this);
              return ;
            }

            strSQL = "select top 1 localizacion from localizacion with(nolock) where localizacion=@p0 and almacen=@p1";
            oPers.Sentencia = strSQL;
            ds = BuscaInfoParam(oTrans, oConn, strSQL, txtLocalidadDestino.Text.Trim(), lsorigen);
            if (ds.Tables.Count > 0)
            {
              if (ds.Tables[0].Rows.Count > 0)
              {
                int? li = CantidadLibre(oTrans, oConn, lsProducto, lsConsecutivo, lsCantidadOrigen, lsLocalidadOrigen);
                if (li != null)
                {
                  // Here the whole origin quantity must still be free; with origin 10 and 6 free
                  // the row is rejected.
                  if(li < double.Parse(lsCantidadOrigen))
                  {
                    oTrans.Rollback();
                    oConn.Close();
                    oPers.ShowMessage("La cantidad ya fue apartada en otra reubicación", this);
                    return;
                  }
                }
                strSQL = "exec sp_ReubicarEdit @p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8";
                oPers.Sentencia = strSQL;
                // The origin quantity is passed as both origin and moved amount, so the quantity
                // box is ignored for several rows.
                ds = BuscaInfoParam(oTrans, oConn, strSQL, lsProducto, lsConsecutivo, lsLocalidadOrigen, lsCantidadOrigen, lsCantidadOrigen, txtLocalidadDestino.Text.Trim(), lsLote, lsProveedor, txtincidencia.Text);
              }
              else
              {
                oTrans.Rollback();
                oConn.Close();
                oPers.ShowMessage("La Localidad destino no corresponde al mismo almacen", this);
                return;
              }
            }
          }
        }
      }
      catch
      {
        oTrans.Rollback();
        oConn.Close();
        return;
      }
      // The decision reads the first cell of the last sp_ReubicarEdit result; with several rows
      // only the last call's value decides commit or rollback.
      if (int.Parse(ds.Tables[0].Rows[0][0].ToString()) > 0)
      {
        oTrans.Commit();
        oConn.Close();
        oPers.ShowMessage("Datos Guardados", this);
        // After a commit the page reloads the second frame of its parent window with the
        // relocation detail page.
        this.Page.RegisterStartupScript("FrameRefresh5", "<script languaje=javascript>window.parent.frames[1].location='FH_OrdenReubicacionDetEdit.aspx';</script>");
      }
      else
      {
        oTrans.Rollback();
        oConn.Close();
        oPers.ShowMessage("Datos no Guardados", this);
      }
    }
    protected void ImExcel_Click(object sender, System.Web.UI.ImageClickEventArgs e)
    {
      string strPath = "";
      // Reruns the same listing as the grid search, so the file reflects the current filter values
      // rather than the rows shown.
      oPers.Sentencia = "execute sp_WebUbicacionPT '" + cmbAlmacen.SelectedValue + "','" + txtProducto.Text.Replace("'", "''") + "','" + txtLocalidadOrigen.Text.Replace("'", "''") + "'";
      DataSet ds = oPers.BuscaInfo();


      // Only "es-MX" gets the Spanish template; every other language uses the default one.
      if (Session["lang"].ToString() == "es-MX")
      {
        strPath = @"c:\SylaLioPlantillas\Reubicaciones.es-MX.xls";
      }
      else
      {
        strPath = @"c:\SylaLioPlantillas\Reubicaciones.xls";
      }
      if (ds.Tables.Count == 0)
        return;

      FlexCelReport fr = new FlexCelReport();
      // The table name must match the one used in the template; it comes from the session value
      // the grid search stores.
      fr.AddTable(Session["lsDataset"].ToString(), ds.Tables[0]);
      fr.SetValue("BookCount", 0);

      byte[] result = null;

      using (FileStream templateStream = new FileStream(strPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
      using (MemoryStream resultStream = new MemoryStream())
      {
        // Fills the template into memory so its length is known for the Content-Length header
        // before anything is written.
        fr.Run(templateStream, resultStream);
        result = resultStream.ToArray();
      }
      Response.Clear();
      Response.AddHeader("Content-Disposition", "attachment; filename=Reubicaciones.xls");
      Response.AddHeader("Content-Length", result.Length.ToString());
      Response.ContentType = "application/excel";
      Response.BinaryWrite(result);
      Response.End();
      fr.ClearConnections();
    }
	protected void imgSeleccionarTodos_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			if(Gr_Ubicacion.Items.Count > 0)
			{
				// A hidden checkbox remembers the last state, so clicks alternate between checking
				// and clearing every row; nothing happens on an empty grid.
				chkSelTodos.Checked = !chkSelTodos.Checked;
				DataGridColumn oColumn = Gr_Ubicacion.Columns[0];
        DataGridControls.CheckBoxColumn oCol =(DataGridControls.CheckBoxColumn)oColumn;
				oCol.SeleccionarTodos(chkSelTodos.Checked);
			}
		}   

}
}
