/*
 * Inventory query page built around a warehouse multi-select (cmbAlmacen), a product picker
 * (cmbProducto plus the ed_Producto key box) and the result grid Gr_Cabecera. Page_Load sets up
 * the persistence and message objects from session on every request and fills the warehouses on
 * the first load. Products are then listed through LlenaComboProductos or looked up by key in
 * BuscaProducto. Choosing a product runs MuestraProductoInv, which fills the grid. Checked grid
 * rows drive the detail view, which goes into the parent's second frame (imgConsultar) or through
 * a redirect (imgPartidas), or an Excel export built from a template (imgExcel). Both combos use
 * an extra union row with the value 88888 or 'Sin Seleccion' as the "nothing chosen" or "all"
 * entry.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Web.Services;
using System.Globalization;
using System.Threading;
using System.Data.SqlClient;
using FlexCel;
using FlexCel.Report;
using FlexCel.Core;
using FlexCel.Render;
using FlexCel.XlsAdapter;

namespace SylaLio
{
    public partial class FH_ConsultaInventarioCab : System.Web.UI.Page
    {
        private clsPersLorraVio oPers = new clsPersLorraVio();
        private clsMensajes oMensajes = new clsMensajes();

        /// <summary>
        /// oPers and oMensajes are new on each request, so the server, database and message texts
        /// in CBO_Mensajes are reloaded on postbacks too; every handler below depends on them.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            //Se crea objeto de clase para manejo de Permisos para el web services y se pasan datos de sesion
            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString();
            oMensajes.Idioma = Session["lang"].ToString();
            oMensajes.Pagina = "FH_ConsultaInventarioCab";
            oMensajes.Descripciones(Server.MapPath("mensajes.xml"), CBO_Mensajes);    //Carga de textos de mensajes
            if (!IsPostBack)   //solo la primera vez que carga la pagina
            {
                LlenaComboAlmacenes();    //Se llena y carga el control Almacenes seleccionados
                               
            }

            //SE DECLARA LA LIBRERIA PARA QUE SE APLIQUE EL IDIOMA AL FORMULARIO
            string lang = Session["lang"] == null ? null : Session["lang"].ToString();
            if (lang != null)
            {
                if (Session["lang"] == null) Session.Add("lang", lang);
                if (lang != "")
                {
                    try
                    {
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(lang);
                        Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(lang);
                    }
                    catch
                    {
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// ASP.NET calls InitializeCulture before the controls are created, so the culture set here
        /// is in effect for the rest of the page cycle.
        /// </summary>
        protected override void InitializeCulture()
        {
            string lang = Session["lang"] == null ? null : Session["lang"].ToString();
            if (lang != null)
            {
                if (lang != "")
                {
                    try
                    {
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(lang);
                        Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(lang);
                    }
                    catch
                    {
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }
        }

        protected void cmbAlmacen_SelectedIndexChanged(object sender, EventArgs e)
        {
            // 'Sin Seleccion' is the value of the extra item added by LlenaComboProductos.
            if (cmbProducto.SelectedValue == "Sin Seleccion" || cmbProducto.Items.Count == 0)
            {
                oPers.ShowMessage(oMensajes.Aviso("Err_NoProductoSel", CBO_Mensajes), this);
            }
            else
            {
                DataSet oData = null;
                // With a key in ed_Producto, every checked warehouse is queried for that product.
                // Without a key, only cmbAlmacen.SelectedValue is passed.
                if (ed_Producto.Text.Trim().Length > 0)
                {
                    oData = oPers.ConsultaInventario(cmbAlmacen.SelectedValuesToString(), ed_Producto.Text);

                }
                else
                {
                    oData = oPers.ConsultaInventario(cmbAlmacen.SelectedValue);
                }

                if (oData.Tables.Count > 0)    //verifica si existe datos
                {
                    if (oData.Tables[0].Rows.Count > 0)
                    {
                        Gr_Cabecera.DataSource = oData;
                        Gr_Cabecera.DataBind();
                    }
                    else
                    {
                        // An empty result clears the grid and points the detail frame back at the
                        // bare detail page. When no table comes back at all, nothing changes.
                        Gr_Cabecera.DataSource = null;
                        Gr_Cabecera.DataBind();
                        this.RegisterStartupScript("FrameRefresh1", "<script languaje=javascript>window.parent.frames[1].location='fh_ConsultainventarioDet.aspx';</script>");
                    }
                }
            }
        }

        /// <summary>
        /// Any exception leaves the warehouse combo unbound and shows no message.
        /// </summary>
        private void LlenaComboAlmacenes()
        {
            //Almacenes tiene que ser el permitido segun las variables de sesion
            string sqlA = "";
            try
            {
                sqlA = sqlA + "SELECT ltrim(rtrim(almacen)) as almacen, ltrim(rtrim(descripcion))+'-'+ltrim(rtrim(ciudad)) as descripcion FROM almacen with (nolock) ";
                if (Session["GlAlmacen"].ToString().Trim().Length > 0)
                    sqlA = sqlA + " where almacen in (" + Session["glalmacen"].ToString().Trim().Substring(1).Substring(0, Session["glalmacen"].ToString().Trim().Length - 2) + ")";

                sqlA = sqlA + " Union";

                if (Session["Lang"].ToString() == "es-MX")
                {
                    // The extra row has value 88888. Its leading space places it ahead of most
                    // descriptions when sorted by column 2.
                    sqlA = sqlA + " Select 88888,' Todos'";
                }
                else
                    sqlA = sqlA + " Select 88888,' All'";

                sqlA = sqlA + " Order by 2";
                cmbAlmacen.DataTextField = "descripcion";
                cmbAlmacen.DataValueField = "almacen";
                cmbAlmacen.DataSource = clsPersLorraVio.BuscaInfoTabla(oPers.Servidor, oPers.DataBase, sqlA).DefaultView;
                cmbAlmacen.DataBind();
            }
            catch (Exception)
            {
            }
        }

        protected void imgPartidas_Click(object sender, ImageClickEventArgs e)
        {
            //Partidas de una INV
            string lsClaveProducto = "";
            string lsAlmacen = "";
            string lsDepot = "";
            System.Web.UI.WebControls.DataGridColumn dgCol = (Gr_Cabecera.Columns[0] as System.Web.UI.WebControls.DataGridColumn);
            DataGridControls.CheckBoxColumn colCheck
                = (DataGridControls.CheckBoxColumn)dgCol;
            // Exactly one checked row is required. Cells 5, 2 and 1 give the warehouse, the
            // product key and the depot.
            if (colCheck.SelectedIndexes.Length == 0)
            {
                //Error, explicale al usuario que debe seleccionar un registro
                oPers.ShowMessage(oMensajes.Aviso("Err_NoProductoSel", CBO_Mensajes), this);
            }
            else if (colCheck.SelectedIndexes.Length > 1)
            {
                //Error, explicale al usuario que debe seleccionar un registro
                oPers.ShowMessage(oMensajes.Aviso("Err_SelMuchosProducto", CBO_Mensajes), this);
            }
            else
            {
                foreach (int intIndex in colCheck.SelectedIndexes)
                {
                    lsAlmacen = Gr_Cabecera.Items[intIndex].Cells[5].Text.Trim();
                    lsClaveProducto = Gr_Cabecera.Items[intIndex].Cells[2].Text.Trim();
                    lsDepot = Gr_Cabecera.Items[intIndex].Cells[1].Text.Trim();
                }
                HttpContext currentContext = HttpContext.Current;
                currentContext.Items.Add("Almacen", lsAlmacen);
                currentContext.Items.Add("claveproducto", lsClaveProducto);
                // El detalle lee almacen, producto y depot de la query string, no de Context.Items.
                Response.Redirect("FH_consultaInventarioDet.aspx?almacen=" + Server.UrlEncode(lsAlmacen) + "&Prod=" + Server.UrlEncode(lsClaveProducto) + "&Depot=" + Server.UrlEncode(lsDepot));
            }
        }
        /// <summary>
        /// One or more checked rows are allowed. Warehouse codes are padded to width 2 and joined,
        /// so rows 5 and 12 give " 5,12". The product key comes from the last checked row only.
        /// </summary>
        protected void imgConsultar_Click(object sender, ImageClickEventArgs e)
        {
            string lsAlmacen = "";
            string lsClaveProducto = "";
            string lsAlmacenes = "";
            System.Web.UI.WebControls.DataGridColumn dgCol = (Gr_Cabecera.Columns[0] as System.Web.UI.WebControls.DataGridColumn);
            DataGridControls.CheckBoxColumn colCheck
                = (DataGridControls.CheckBoxColumn)dgCol;
            if (colCheck.SelectedIndexes.Length == 0)
            {
                //Error, explicale al usuario que debe seleccionar un registro
                oPers.ShowMessage(oMensajes.Aviso("Err_NoProductoSel", CBO_Mensajes), this);
            }
            else
            {
                foreach (int intIndex in colCheck.SelectedIndexes)
                {
                    lsAlmacen = lsAlmacen + Gr_Cabecera.Items[intIndex].Cells[5].Text.Trim().PadLeft(2, ' ') + ",";
                    // & is changed to %26 before UrlEncode, so "A&B" reaches the URL as "A%2526B".
                    lsClaveProducto = Gr_Cabecera.Items[intIndex].Cells[2].Text.Trim().Replace("&","%26");
                    lsAlmacenes = lsAlmacenes + Gr_Cabecera.Items[intIndex].Cells[1].Text.Trim() + ",";
                }
                lsAlmacen = lsAlmacen.Substring(0, lsAlmacen.Length - 1);
                // Cuts the trailing comma. Cell 1 values are joined the same way and are
                // HtmlEncoded rather than UrlEncoded in the script.
                lsAlmacenes = lsAlmacenes.Substring(0, lsAlmacenes.Trim().Length - 1);

                this.RegisterStartupScript("FrameRefresh1", "<script languaje=javascript>window.parent.frames[1].location='fh_ConsultainventarioDet.aspx?almacen=" + Server.UrlEncode(lsAlmacen) + "&Prod=" + Server.UrlEncode(lsClaveProducto) + "&Depot=" + Server.HtmlEncode(lsAlmacenes) + "';</script>");
            }
        }
        /// <summary>
        /// Assumes cmbAlmacen has at least one item. Item 0 is selected and then every warehouse is
        /// unchecked, the product list is emptied and the detail frame is reset.
        /// </summary>
        protected void imgRefrescar_Click(object sender, ImageClickEventArgs e)
        {
            ed_Producto.Text = "";
            cmbProducto.ClearSelection();
            if (cmbProducto.Items.Count > 0)
                cmbProducto.Items[0].Selected = true;
            cmbAlmacen.ClearSelection();
            cmbAlmacen.Items[0].Selected = true;
            Gr_Cabecera.DataSource = null;
            Gr_Cabecera.DataBind();
            cmbProducto.Items.Clear();
            for (int x = 0; x < cmbAlmacen.Items.Count; x++)
            {
                cmbAlmacen.Items[x].Selected = false;
            }

            this.RegisterStartupScript("FrameRefresh1", "<script languaje=javascript>window.parent.frames[1].location='fh_ConsultainventarioDet.aspx';</script>");
            ListItem lstemp = cmbProducto.Items.FindByValue("88888");
            if (lstemp != null)
                lstemp.Selected = true;
        }

        /// <summary>
        /// Lists products that have an existence row in the checked warehouses. The display text is
        /// the key padded or cut to 20 characters, then two spaces and the language description, so
        /// key AB12 gets 16 spaces before the gap and the descriptions line up.
        /// </summary>
        private void LlenaComboProductos()
        {
            string strSQL = "";

            strSQL = "SELECT p.producto, claveproducto,Substring(ltrim(rtrim(claveproducto))+'                    ',1,20) + '  ' +ip.descripcion Descripcion FROM producto p  with (nolock) ";
            strSQL = strSQL + " INNER JOIN idiomaproducto ip  with (nolock) ON p.producto = ip.producto";
            strSQL = strSQL + " inner join existencia  e  with (nolock) on e.Producto=p.producto where ";

            string lsAlmacenes = cmbAlmacen.SelectedValuesToString();

            string[] Valores = lsAlmacenes.Split(',');

            // The raw split decides between IN and =, while the SQL gets only the numeric parts. A
            // single non-numeric entry therefore produces "e.almacen =NULL", which matches no
            // rows.
            string lsListaAlmacenes = ListaAlmacenesNumerica(lsAlmacenes);

            if (Valores.Length > 1)
            {
                strSQL = strSQL + " e.almacen in (" + lsListaAlmacenes + ")";
            }
            else
                strSQL = strSQL + " e.almacen =" + lsListaAlmacenes;

            strSQL = strSQL + " Union";
            // The extra row has producto 88888 and both its key and its text set to 'Sin
            // Seleccion'; Order by 3 sorts on the display text.
            strSQL = strSQL + " Select 88888,'Sin Seleccion','Sin Seleccion'";

            strSQL = strSQL + " Order by 3";


            cmbProducto.Items.Clear();
            cmbProducto.DataTextField = "descripcion";
            cmbProducto.DataValueField = "claveproducto";
            cmbProducto.DataSource = clsPersLorraVio.BuscaInfoTabla(Session["sServidor"].ToString(), Session["sBase"].ToString(), strSQL).DefaultView;
            this.DataBind();

            //Como el usuario no ha seleccionado un producto, entonces seleccionamos "Sin Seleccion"

            cmbProducto.ClearSelection();
            // After binding, the 'Sin Seleccion' item is selected and its value is copied into
            // ed_Producto.
            ListItem lstemp = cmbProducto.Items.FindByValue("Sin Seleccion");

            if (lstemp != null)
                lstemp.Selected = true;
            ed_Producto.Text = cmbProducto.SelectedValue.ToString();
        }

        /// <summary>
        /// Keeps only the entries that parse as integers, so " 3, x,12" becomes "3,12". Null input,
        /// empty input or no numeric entries return the literal NULL.
        /// </summary>
        private static string ListaAlmacenesNumerica(string fsValores)
        {
            System.Collections.Generic.List<string> loValores = new System.Collections.Generic.List<string>();
            foreach (string lsValor in (fsValores ?? "").Split(','))
            {
                long llValor;
                if (long.TryParse(lsValor.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out llValor))
                    loValores.Add(llValor.ToString(CultureInfo.InvariantCulture));
            }
            return loValores.Count > 0 ? string.Join(",", loValores.ToArray()) : "NULL";
        }
        protected void imgCatProducto_Click(object sender, ImageClickEventArgs e)
        {
            // Products can be listed only after at least one warehouse is checked.
            if (cmbAlmacen.SelectedValuesToString().Trim().Length > 0)
            {
                LlenaComboProductos();
            }
            else
                oPers.ShowMessage(oMensajes.Aviso("Err_NoSelAlmacen", CBO_Mensajes),this);
        }

        protected void cmbProducto_SelectedIndexChanged(object sender, EventArgs e)
        {

            if (cmbAlmacen.SelectedValue == "")
            {
                oPers.ShowMessage(oMensajes.Aviso("Err_NoProductoSel", CBO_Mensajes), this);
            }
            else  if (cmbProducto.SelectedValue == "88888" || cmbProducto.Items.Count == 0)
            {
                oPers.ShowMessage(oMensajes.Aviso("Err_NoProductoSel", CBO_Mensajes), this);
            }
            else
            {
                ed_Producto.Text = cmbProducto.SelectedValue;
                MuestraProductoInv();
            }
        }
        /// <summary>
        /// Chooses the two-argument or one-argument ConsultaInventario call the same way as
        /// cmbAlmacen_SelectedIndexChanged. Unlike that handler, it also shows Err_NoHayInventario
        /// when no rows come back.
        /// </summary>
        private void MuestraProductoInv()
        {
            DataSet oData = null;
            if (ed_Producto.Text.Trim().Length > 0)
            {
                oData = oPers.ConsultaInventario(cmbAlmacen.SelectedValuesToString(), ed_Producto.Text);
                
            }
            else
            {
                oData = oPers.ConsultaInventario(cmbAlmacen.SelectedValue);
            }

            if (oData.Tables.Count > 0)    //verifica si existe datos
            {
                if (oData.Tables[0].Rows.Count > 0)
                {
                    Gr_Cabecera.DataSource = oData;
                    Gr_Cabecera.DataBind();
                }
                else
                {
                    //aqui se agregar el mensaje
                    Gr_Cabecera.DataSource = null;
                    Gr_Cabecera.DataBind();
                    this.RegisterStartupScript("FrameRefresh1", "<script languaje=javascript>window.parent.frames[1].location='fh_ConsultainventarioDet.aspx';</script>");
                    oPers.ShowMessage(oMensajes.Aviso("Err_NoHayInventario", CBO_Mensajes), this);
                }
            }
        }

        protected void imgBusca_Click(object sender, ImageClickEventArgs e)
        {
            if (cmbAlmacen.SelectedValuesToString().Trim().Length == 0)
            {
                oPers.ShowMessage(oMensajes.Aviso("Err_NoSelAlmacen", CBO_Mensajes), this);
            }
            else
                BuscaProducto(ed_Producto.Text);
        }

        /// <summary>
        /// Finds products by key that have an existence row in the checked warehouses. Several
        /// warehouses give an IN join, one warehouse other than 88888 gives an equality join, and
        /// 88888 or none joins on any warehouse.
        /// </summary>
        private void BuscaProducto(string fsClaveProducto)
        {
            string ssqlT = "";
            string lsAlmacenes = "";
            DataSet dsProducto = new DataSet();

            cmbProducto.ClearSelection();
            ed_Producto.Text = fsClaveProducto;

            lsAlmacenes = cmbAlmacen.SelectedValuesToString();
            
            //Para la busqueda
            string[] Valores = lsAlmacenes.Split(',');
            string lsListaAlmacenes = ListaAlmacenesNumerica(lsAlmacenes);
            ssqlT = "SELECT Descripcion as producto, claveproducto from producto p with (nolock) ";

            if (lsAlmacenes.Trim().Length > 0)
            {
                
                
                if (Valores.Length > 1)
                {
                    ssqlT = ssqlT + " INNER JOIN Existencia e  with (nolock) ON e.Almacen in( " + lsListaAlmacenes + ") And e.Producto = p.Producto ";
                }
                else
                {
                    if (Valores[0] != "88888")
                        ssqlT = ssqlT + " INNER JOIN Existencia e  with (nolock) ON e.Almacen = " + lsListaAlmacenes + " And e.Producto = p.Producto ";
                    else
                        ssqlT = ssqlT + " INNER JOIN Existencia e  with (nolock) ON e.Producto = p.Producto ";
                }
            }
            else
                ssqlT = ssqlT + " INNER JOIN Existencia e  with (nolock) ON e.Producto = p.Producto ";

            //Este es el buscado
            ssqlT = ssqlT + " where claveproducto like '" + (fsClaveProducto ?? "").Replace("'", "''") + "'";
            // The union always adds an item with value 88888 to the results.
            ssqlT = ssqlT + " union select 'Sin Seleccion' as producto,'88888' as claveProducto";

            oPers.Sentencia = ssqlT;
            dsProducto = oPers.BuscaInfo();

            cmbProducto.Items.Clear();
            if (dsProducto.Tables[0].Rows.Count > 0)
            {
                ListItem item1 = null;
                foreach (DataRow dr in dsProducto.Tables[0].Rows)
                {
                    // Only the first row for each key is kept.
                    if (cmbProducto.Items.FindByValue(dr["claveProducto"].ToString()) == null)
                    {
                        item1 = new ListItem(dr["Producto"].ToString().Trim(), dr["claveProducto"].ToString()); // el val es el codigo
                        cmbProducto.Items.Add(item1);
                    }
                }
                // A single item left means only the union's 88888 row matched, so there is no
                // product with stock.
                if (cmbProducto.Items.Count == 1)
                {
                    cmbProducto.Items.Clear();
                    Gr_Cabecera.DataSource = null;
                    Gr_Cabecera.DataBind();
                    this.RegisterStartupScript("FrameRefresh1", "<script languaje=javascript>window.parent.frames[1].location='fh_ConsultainventarioDet.aspx';</script>");
                    oPers.ShowMessage(oMensajes.Aviso("Err_NoHayInventario", CBO_Mensajes), this);
                }
                // First looks for an item whose value is the uppercase key padded with spaces to
                // 30 characters, for example ab1 becomes AB1 followed by 27 spaces, and then for
                // the trimmed key as typed. When neither is found, the list stays for the user to
                // pick from.
                ListItem lstemp = cmbProducto.Items.FindByValue(ed_Producto.Text.ToUpper().PadRight(30, ' ')) ?? cmbProducto.Items.FindByValue(ed_Producto.Text.Trim());

                if (lstemp != null)
                {
                    lstemp.Selected = true;
                    MuestraProductoInv();
                }
            }
            else
            {
                this.RegisterStartupScript("FrameRefresh1", "<script languaje=javascript>window.parent.frames[1].location='fh_ConsultainventarioDet.aspx';</script>");
                oPers.ShowMessage(oMensajes.Aviso("Err_NoHayInventario", CBO_Mensajes), this);
            }
        }

        protected void imgImprime_Click(object sender, ImageClickEventArgs e)
        {
        }

        protected void Gr_Cabecera_ItemDataBound(object sender, DataGridItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Header)
            {
                // Every header cell except the last gets its text from GetHeader, keyed by cell
                // index, the page's runtime type name and the grid ID.
                for (int x = 0; x < e.Item.Cells.Count - 1; x++)
                {
                    e.Item.Cells[x].Text = oPers.GetHeader(x,this.ToString(), Gr_Cabecera.ID);
                }
            }
        }

        /// <summary>
        /// Collects the checked rows the same way as imgConsultar, runs sp_webdisponible with both
        /// arguments quote-escaped, fills the language's template with the result and sends the
        /// workbook as a download named after lbTitulo.
        /// </summary>
        protected void imgExcel_Click(object sender, ImageClickEventArgs e)
        {
            string lsAlmacen = "";
            string lsClaveProducto = "";

            System.Web.UI.WebControls.DataGridColumn dgCol = (Gr_Cabecera.Columns[0] as System.Web.UI.WebControls.DataGridColumn);
            DataGridControls.CheckBoxColumn colCheck
                = (DataGridControls.CheckBoxColumn)dgCol;
            if (colCheck.SelectedIndexes.Length == 0)
            {
                //Error, explicale al usuario que debe seleccionar un registro
                oPers.ShowMessage(oMensajes.Aviso("Err_NoProductoSel", CBO_Mensajes), this);
            }
            else
            {
                foreach (int intIndex in colCheck.SelectedIndexes)
                {
                    lsAlmacen = lsAlmacen + Gr_Cabecera.Items[intIndex].Cells[5].Text.Trim().PadLeft(2, ' ') + ",";
                    lsClaveProducto = Gr_Cabecera.Items[intIndex].Cells[2].Text.Trim().Replace("&","%26");
                }
                string ls_Archivo = "";
                lsAlmacen = lsAlmacen.Substring(0, lsAlmacen.Length - 1);
                DataSet oData;
                oPers.Sentencia = "sp_webdisponible '" + lsAlmacen.Replace("'", "''") + "','" + lsClaveProducto.Replace("'", "''") + "','',''";
                oData = oPers.BuscaInfo();

                if (Session["lang"].ToString() == "es-MX")
                {
                    ls_Archivo = "c:\\SylaLioPlantillas\\disponible_es-MX.xls";
                }
                else
                {
                    ls_Archivo = "c:\\SylaLioPlantillas\\disponible.xls";
                }

                // When no table comes back, nothing is downloaded and no message is shown.
                if (oData.Tables.Count == 0) return;

                FlexCelReport lo_Fcr = new FlexCelReport();
                // The data goes into the template under the table name Servicio.
                lo_Fcr.AddTable("Servicio", oData.Tables[0]);   //configurar  
                lo_Fcr.SetValue("BookCount", 0);   //0=no todas las hojas,  1 = todas las hojas

                byte[] lyContenido;

                // The template is opened read-only and shared for reading and writing. The output
                // is built in memory so that Content-Length is known before the bytes are written.
                using (var excelFile = new FileStream(ls_Archivo, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (var apmemstrm = new MemoryStream())
                    {
                        lo_Fcr.Run(excelFile, apmemstrm);
                        lyContenido = apmemstrm.ToArray();
                    }
                }
                Response.Clear();
                Response.AddHeader("Content-Disposition", "attachment; filename=" + lbTitulo.Text.ToString() + ".xls");
                Response.AddHeader("Content-Length", lyContenido.Length.ToString());
                Response.ContentType = "application/excel";
                Response.BinaryWrite(lyContenido);
                Response.End();
                lo_Fcr.ClearConnections();
            }
        }
    }
}
