/*
 * Shows the inventory detail for one product across a list of warehouses given on the query
 * string, filling six grids from SQL text and stored procedures run through one shared
 * clsPersLorraVio instance. Page_Load reads the "prod" and "Almacen" values into two fields,
 * reuses oPers.Sentencia for each query in turn and binds each returned DataSet to its grid. The
 * header ItemDataBound handlers relabel columns through oPers.GetHeader, and InitializeCulture and
 * Page_Load set the thread culture from Session["lang"]. imgExcel_Click reruns the availability
 * procedure with the same fields and streams the result as an Excel file built from a FlexCel
 * template.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Threading;
using System.Globalization;
using System.Resources;
using System.Data.OleDb;
using System.IO;
using FlexCel.Report;

namespace SylaLio
{
    public partial class FH_ConsultaInventarioDet : System.Web.UI.Page
    {
        /// <summary>
        /// Shared data access object: each query sets Sentencia and then calls BuscaInfo, so
        /// statements run one after another and each assignment replaces the previous text.
        /// </summary>
        clsPersLorraVio oPers = new clsPersLorraVio();
        clsMensajes oMensajes = new clsMensajes();

        /// <summary>
        /// Both fields start empty on every request and are filled only in Page_Load when the
        /// Almacen query value is present; imgExcel_Click relies on this, since Page_Load runs
        /// before postback click handlers.
        /// </summary>
        string lsProducto = "";
        string lsAlmacen = ""; 

        protected void Page_Load(object sender, EventArgs e)
        {

            // Session must already hold lang, sBase and sServidor before this page loads.
            oMensajes.Idioma = Session["lang"].ToString();
            oMensajes.Pagina = "FH_ConsultaInventarioCab";
            // Message descriptions for the current language are loaded from mensajes.xml into
            // CBO_Mensajes, keyed by the page name set on the line above.
            oMensajes.Descripciones(Server.MapPath("mensajes.xml"), CBO_Mensajes);

            ////// Busca info en db
                if (Request.QueryString["Almacen"] != null)
                {
                     
                    lblAlmacen.Text = HttpUtility.HtmlEncode(Request.QueryString["Depot"].ToString());
                    
                    
                    // The product code turns %26 back into & and doubles each single quote before
                    // it is placed inside quoted SQL literals below, so O'Ring becomes O''Ring.
                    lsProducto = Request.QueryString["prod"].ToString().Replace("%26","&").Replace("'", "''");
                    // Keeps only digits, commas, hyphens and spaces, so "3, 7;x" becomes "3, 7";
                    // the result is spliced unquoted into IN lists and quoted as a procedure
                    // argument.
                    lsAlmacen = new string(Request.QueryString["Almacen"].ToString().Where(c => char.IsDigit(c) || c == ',' || c == '-' || c == ' ').ToArray());
                    oPers.DataBase = Session["sBase"].ToString();
                    oPers.Servidor = Session["sServidor"].ToString();
                    // First grid: product code and description with the warehouse name, one row
                    // per listed warehouse that has an existencia row for the product.
                    oPers.Sentencia = " select ClaveProducto, p.Descripcion,a.Descripcion as Almacen from producto p with (nolock) "; 
                    oPers.Sentencia += " inner join existencia e  with (nolock) on e.producto=p.producto and e.almacen in (" + lsAlmacen + ") ";
                    oPers.Sentencia +=" inner join almacen a with (nolock) on e.almacen =a.almacen";
                    oPers.Sentencia += " where claveproducto='"+lsProducto+"' order by Almacen";
                    DataSet ds = oPers.BuscaInfo();

                    Gr_Parte.DataSource = ds;
                    Gr_Parte.DataBind();

                    // Outgoing movements take the warehouse list, product and language; the grid
                    // is bound only when a first table with at least one row comes back.
                    oPers.Sentencia = "sp_WebRptOut '" + lsAlmacen + "','" + lsProducto + "','" + Session["Lang"].ToString() + "'";

                    ds = oPers.BuscaInfo();
                    if (ds.Tables.Count > 0)
                    {
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            gr_out.DataSource = ds;
                            gr_out.DataBind();
                        }
                    }


                    // Received movements follow the same pattern and the same binding condition as
                    // the outgoing grid.
                    oPers.Sentencia = "sp_WebRptReceived '" + lsAlmacen + "','" + lsProducto + "','" + Session["Lang"].ToString() + "'";

                    ds = oPers.BuscaInfo();
                    if (ds.Tables.Count > 0)
                    {
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            gr_Receive.DataSource = ds;
                            gr_Receive.DataBind();
                        }
                    }

                    
                    // Pending receipts: B2B ship lines for the product in the listed warehouses
                    // whose incident has status 1 and has no row in entrada yet, joined to its
                    // entry order and warehouse name.
                    oPers.Sentencia = "select D3B2_ASIProductIdentification as [Part #],oen_fecha as DateExpected,C3B2_ASNShipIdentifier as ShipperID,";
                    oPers.Sentencia += " C3B2_ASNShipIdentifier as [RMA #],C3B2_ASNTrackingIdentifier as Courier , b2cab.id_incidencia as [Tracking #] ,i.id_incidencia, a.descripcion as Almacen";
                    oPers.Sentencia += " from b2b_3b2cab b2cab with (nolock) ";
                    oPers.Sentencia += " inner join b2b_3b2det b2det  with (nolock) on b2det.Id_B2B_3B2_Cab=b2cab.Id_B2B_3B2_Cab";
                    oPers.Sentencia += " inner join fh_gestion..fh_incidencia i  with (nolock) on b2cab.id_incidencia=i.id_incidencia";
                    oPers.Sentencia += " inner join ordenentrada oe  with (nolock) on b2cab.id_incidencia=oe.id_incidencia";
                    oPers.Sentencia += " inner join almacen a on a.almacen=b2cab.almacen ";
                    oPers.Sentencia += " where b2cab.Almacen in(" + lsAlmacen + ") and b2cab.id_incidencia not  in (select id_incidencia from entrada) and i.id_estatus=1";
                    oPers.Sentencia += " and D3B2_ASIProductIdentification='"+lsProducto+"' order by Almacen";
                    ds = oPers.BuscaInfo();
                    gr_Pendientes.DataSource = ds;
                    gr_Pendientes.DataBind();

                    //// Disponible

                    oPers.Sentencia = "sp_webdisponible '" + lsAlmacen + "','" + lsProducto + "','',''";
                    // Availability comes from sp_webdisponible with its two trailing arguments
                    // empty; imgExcel_Click repeats this same call for the export.
                    ds = oPers.BuscaInfo();
                    gr_Disponible.DataSource = ds;
                    gr_Disponible.DataBind();
                    
                    //////// Apartados
                    oPers.Sentencia = "Sp_WebApartadoConsulta -1,'"+lsProducto+"','','','"+lsAlmacen+"'";
                    // Reservations are queried with -1 as the first argument and the warehouse
                    // list as the last.
                    ds = oPers.BuscaInfo();
                    gr_Apartado.DataSource = ds;
                    gr_Apartado.DataBind();
                   
                }          
            
             // Culture is applied again from Session["lang"]; an unsupported name shows the
             // message and leaves Page_Load early, after all grids are already bound.
             string LanguageSelected = Session["lang"].ToString();
            if (LanguageSelected != null)
            {
                if (Session["lang"] == null)
                Session.Add("lang",LanguageSelected);
                if (LanguageSelected != "")
                {
                    try
                    {
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(LanguageSelected);
                        System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(LanguageSelected);
                    }
                    catch
                    {
                        oPers.ShowMessage("Idioma no soportado",this);
                        return; 
                    }               
                }
            }
        }
        /// <summary>
        /// ASP.NET calls this before controls load, so the culture set here governs parsing and
        /// formatting for the whole request; CreateSpecificCulture maps a neutral name such as "es"
        /// to a specific culture.
        /// </summary>
        protected override void InitializeCulture()
        {
            string LanguageSelected = Session["lang"].ToString();
            if (LanguageSelected != null)
            {
                if (LanguageSelected != "")
                {
                    try
                    {
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(LanguageSelected);
                        System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(LanguageSelected);
                    }
                    catch
                    {
                        oPers.ShowMessage("Idioma no soportado",this);
                        return; 
                    }
                }
            }
        }

        protected void imgImprime_Click(object sender, ImageClickEventArgs e)
        {
        }

        /// <summary>
        /// Replaces each header cell's text with what GetHeader returns for that column index, this
        /// page's name and the grid ID, so the SQL aliases are not what the user sees.
        /// </summary>
        protected void Gr_Parte_ItemDataBound(object sender, DataGridItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Header)
            {
                for (int i = 0; i < e.Item.Cells.Count; i++)
                {
                    e.Item.Cells[i].Text = oPers.GetHeader(i, this.ToString(), Gr_Parte.ID);
                }
            }
        }
        /// <summary>
        /// Same header relabelling as Gr_Parte, keyed by the gr_Receive ID.
        /// </summary>
        protected void gr_Receive_ItemDataBound(object sender, DataGridItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Header)
            {
                for (int i = 0; i < e.Item.Cells.Count; i++)
                {
                    e.Item.Cells[i].Text = oPers.GetHeader(i, this.ToString(), gr_Receive.ID);
                }
            }
        }
        /// <summary>
        /// Same header relabelling as Gr_Parte, keyed by the gr_Pendientes ID.
        /// </summary>
        protected void gr_Pendientes_ItemDataBound(object sender, DataGridItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Header)
            {
                for (int i = 0; i < e.Item.Cells.Count; i++)
                {
                    e.Item.Cells[i].Text = oPers.GetHeader(i, this.ToString(), gr_Pendientes.ID);
                }
            }
        }
        protected void gr__SelectedIndexChanged(object sender, EventArgs e)
        {

        }
        protected void imgImprime_Click1(object sender, ImageClickEventArgs e)
        {

        }

        protected void Gr_Parte_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        protected void imgExcel_Click(object sender, ImageClickEventArgs e)
        {
            string LocTemplate;
            LocTemplate = "";
             oPers.Sentencia = "sp_webdisponible '" + lsAlmacen + "','" + lsProducto + "','',''";
            DataSet dsDatos = oPers.BuscaInfo();

            // Only "es-MX" gets the Spanish template; any other language uses the default one.
            if (Session["lang"].ToString() == "es-MX")
            {
                LocTemplate = @"c:\SylaLioPlantillas\disponible_es-MX.xls";
            }
            else
            {
                LocTemplate = @"c:\SylaLioPlantillas\disponible.xls";
            }
            

            // With no table returned, no file is sent and the page completes its postback
            // normally.
            if (dsDatos.Tables.Count == 0) return;
            //Flexcel
            FlexCelReport fr = new FlexCelReport();
            // Template fields refer to this table by the name Servicio.
            fr.AddTable("Servicio", dsDatos.Tables[0]);
            // En las plantillas cada propiedad que deba mostrarse,colocar el nombre del campo de la tabla, entre corchetes, ejemplo[Email], como
            // se observa en plantillas
            fr.SetValue("BookCount", 0);

            byte[] outBuffer = null;
            // The template is opened read-only with FileShare.ReadWrite so it can be read while
            // another process has it open; the report is rendered into memory first so
            // Content-Length is known before writing.
            using (FileStream template = new FileStream(LocTemplate, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (MemoryStream result = new MemoryStream())
                {
                    fr.Run(template, result);
                    outBuffer = result.ToArray();
                }
            }

            Response.Clear();
            // The download name is the title label text plus .xls.
            Response.AddHeader("Content-Disposition", "attachment; filename=" + lbTitulo.Text.ToString() + ".xls");
            Response.AddHeader("Content-Length", outBuffer.Length.ToString());
            Response.ContentType = "application/excel";
            Response.BinaryWrite(outBuffer);
            // Response.End stops page processing once the file bytes are written.
            Response.End();

            fr.ClearConnections();



        }
    }
}
