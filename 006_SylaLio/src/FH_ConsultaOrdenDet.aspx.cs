/*
 * Builds a printable, read-only detail view of one order, keyed by an incidence id taken from the
 * "inc" query string or from the session. Page_Load runs a chain of queries through the shared
 * oPers object, each time overwriting its Sentencia before calling BuscaInfo, in this order:
 * header fields, guide and long-distance data, product lines, delivery dates, process history,
 * package-reference registration and guide detail. The header's "movto" value decides which
 * product query runs and whether the delivery section is shown. InitializeCulture applies the
 * session language before loading, and the two ItemDataBound handlers replace grid header texts by
 * column index.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.Mail;
using System.Globalization;


///<summary> 
///<para>Proceso:   Consulta Detalle de Ordenes de Salida</para>
///</summary> 
namespace SylaLio
{
    public partial class FH_ConsultaOrdenDet : System.Web.UI.Page
    {
        /// <summary>
        /// Session must already hold the server, database, language, entity, role and person keys;
        /// a missing key inside the try block ends that block with the generic notice, while one
        /// read after it is not caught here.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            DataSet ds = null;
            DataSet dsLD = null;
            DataSet dsDetalle = null;
            string sMovto = "";
                       
            // Only a value that parses as a long replaces the session id: "inc=123" stores "123",
            // while "inc=abc" is ignored and the id already in session is used.
            if (Request.QueryString["inc"] != null)
            {
                long lIncidencia;
                if (long.TryParse(Request.QueryString["inc"].ToString(), out lIncidencia))
                {
                    Session["Id_incidencia"] = Request.QueryString["inc"].ToString();
                }
            }

            // The print image is wired to the browser's window.print, so clicking it prints the
            // current page on the client and sends no request to the server.
            imgPedidoPDF.Attributes.Add("OnClick", "javascript:window.print();");
            string sLeng = "";
            try
            {   
                oPers.Servidor = Session["sServidor"].ToString();
                oPers.DataBase = Session["sBase"].ToString();          
                
                //Encabezados    
                oPers.Sentencia = "Sp_WebOrdenSalidaDetConsultaRpt " + Session["Id_Incidencia"].ToString()+",'"+SqlTexto(Session["lang"].ToString().Trim())+"'";

                // The header procedure receives the incidence id and the session language, with
                // quotes in the language doubled by SqlTexto.
                ds = oPers.BuscaInfo();

                // Only the table count is checked; a result table with no rows makes Rows[0]
                // throw, which skips the rest of the try block and shows the generic notice.
                if (ds.Tables.Count > 0)
                {
                    txtEstatus.Text = ds.Tables[0].Rows[0]["estatus"].ToString().Trim();
                    // The stored status is relabelled for display in both languages: "Activo"
                    // becomes "Abierto" and "Active" becomes "Open"; any other value is shown as
                    // returned.
                    if (txtEstatus.Text == "Activo")
                    {
                        txtEstatus.Text = "Abierto";
                    }
                    if (txtEstatus.Text == "Active")
                    {
                        txtEstatus.Text = "Open";
                    }
                    txtOrden.Text = ds.Tables[0].Rows[0]["Inc_Identificador"].ToString().Trim();
                    txtTipoServ.Text = ds.Tables[0].Rows[0]["Servicio"].ToString().Trim();
                    txtFechaAlmacen.Text = ds.Tables[0].Rows[0]["osa_fecha"].ToString().Trim();
                    txtETA.Text = ds.Tables[0].Rows[0]["osa_fechasolentrega"].ToString().Trim();
                    txtFechaConfirmacion.Text = ds.Tables[0].Rows[0]["Odi_FechaSolicitud"].ToString().Trim();
                    txtNumReta.Text = ds.Tables[0].Rows[0]["NumReta"].ToString().Trim();

                    txtAlmacen.Text = ds.Tables[0].Rows[0]["C3B11_SOHTpLocation"].ToString().Trim();
                    txtcalle.Text = ds.Tables[0].Rows[0]["calle"].ToString().Trim();
                    txtciudad.Text = ds.Tables[0].Rows[0]["Ciudad"].ToString().Trim();
                    txtestado.Text = ds.Tables[0].Rows[0]["estado"].ToString().Trim();
                    txtPais.Text = ds.Tables[0].Rows[0]["descripcion"].ToString().Trim();
                    txtcp.Text = ds.Tables[0].Rows[0]["cp"].ToString().Trim();

                    txtContacto.Text = ds.Tables[0].Rows[0]["C3B11_SOHShipToContactName"].ToString().Trim();
                    txtcondes.Text = ds.Tables[0].Rows[0]["C3B11_SOHshipto"].ToString().Trim();
                    txtdir1.Text = ds.Tables[0].Rows[0]["C3B11_SOHshiptoadd1"].ToString().Trim();
                    txtdir2.Text = ds.Tables[0].Rows[0]["C3B11_SOHshiptoadd2"].ToString().Trim();
                    txtdir3.Text = ds.Tables[0].Rows[0]["C3B11_SOHshiptoadd3"].ToString().Trim();
                    txtdir4.Text = ds.Tables[0].Rows[0]["C3B11_SOHshiptoadd4"].ToString().Trim();
                    txtciud.Text = ds.Tables[0].Rows[0]["C3B11_SOHShipToCity"].ToString().Trim();
                    txtcd.Text = ds.Tables[0].Rows[0]["C3B11_SOHShipToState"].ToString().Trim();
                    txtcp2.Text = ds.Tables[0].Rows[0]["C3B11_SOHShipToPostal"].ToString().Trim();
                    txttel.Text = ds.Tables[0].Rows[0]["C3B11_SOHShipToTelephone"].ToString().Trim();
                    txtNotas.Text = ds.Tables[0].Rows[0]["Inc_nota"].ToString().Trim();
                    // sMovto selects the product query and the delivery section below; if the
                    // header could not be read it stays "", which leads to the non-"S" branches.
                    sMovto = ds.Tables[0].Rows[0]["movto"].ToString().Trim();
                }

                // The guide comes from OrdenDistribucion unless it is null or '----', in which
                // case it falls back to the package guide whose reference starts with the
                // incidence id and a space. The substring up to the first space recovers that id
                // for the join, so the reference "123 ORD9" yields "123".
                oPers.Sentencia = "select case when Odi_Guia is null or Odi_Guia ='----' then paq.Guia else odi.Odi_Guia  end odi_guia,odi_FechaAutorizaLongDistance,odi_AutorizacionLongDistance,odi_KilometrajeLongDistance";
                oPers.Sentencia += " from  fhl..OrdenDistribucion odi";
                oPers.Sentencia += " LEFT OUTER JOIN (";
                oPers.Sentencia += " select top 1 substring(rtrim(imppaq_referencia),0,charindex(' ',rtrim(imppaq_referencia))) Id_incidencia,ImpPaq_Guia Guia";
                oPers.Sentencia += " from fhl_imppaqueteriaA ";
                oPers.Sentencia += " where imppaq_referencia like '" + SqlTexto(Session["id_incidencia"].ToString().Trim()) + " %'";
                oPers.Sentencia += " ) paq on paq.Id_incidencia =odi.Id_Incidencia ";
                oPers.Sentencia += " Where odi.Id_incidencia =" + Session["id_incidencia"].ToString().Trim();
                dsLD = oPers.BuscaInfo();

                // Only the first returned row fills the guide, authorization date, authorization
                // and mileage labels.
                if (dsLD.Tables[0].Rows.Count>0)
                {
                    if (dsLD.Tables[0].Rows[0]["Odi_Guia"] != null)
                    {
                        Guia.Text = dsLD.Tables[0].Rows[0]["Odi_Guia"].ToString();
                    }
                    else
                        Guia.Text = "";

                    if (dsLD.Tables[0].Rows[0]["odi_FechaAutorizaLongDistance"] != null)
                    {
                        FechaAutorizaLongDistance.Text = dsLD.Tables[0].Rows[0]["odi_FechaAutorizaLongDistance"].ToString();
                    }
                    else
                        FechaAutorizaLongDistance.Text = "";

                    if (dsLD.Tables[0].Rows[0]["odi_AutorizacionLongDistance"] != null)
                    {
                        AutorizaLongDistance.Text = dsLD.Tables[0].Rows[0]["odi_AutorizacionLongDistance"].ToString();
                    }
                    else
                        AutorizaLongDistance.Text = "";

                    if (dsLD.Tables[0].Rows[0]["odi_KilometrajeLongDistance"] != null)
                    {
                        Kilometraje.Text = dsLD.Tables[0].Rows[0]["odi_KilometrajeLongDistance"].ToString();
                    }
                    else
                        Kilometraje.Text = "";
                }

                // For "S" the lines come from b2b_3b13det with the guide from the same fallback
                // subquery; the other branch reads entry detail joined to serial stock and
                // products and returns a null guide. Both queries produce the same column aliases,
                // so the one grid can bind either result.
                if (sMovto == "S")
                {
                    oPers.Sentencia = "select D3B13_SCDProduct claveproducto,D3B13_SCSSerialNumber serie,D3B13_SCDQuantity Cantidad ,Id_Incidencia,(";
                    oPers.Sentencia += " select case when Odi_Guia is null or Odi_Guia ='----' then paq.Guia else odi.Odi_Guia  end odi_guia";
                    oPers.Sentencia += " from  fhl..OrdenDistribucion odi";
                    oPers.Sentencia += " LEFT OUTER JOIN (";
                    oPers.Sentencia += " select top 1 substring(rtrim(imppaq_referencia),0,charindex(' ',rtrim(imppaq_referencia))) Id_incidencia,ImpPaq_Guia Guia";
                    oPers.Sentencia += " from fhl_imppaqueteriaA ";
                    oPers.Sentencia += " where imppaq_referencia like '" + SqlTexto(Session["Id_incidencia"].ToString().Trim()) + " %'";
                    oPers.Sentencia += " ) paq on paq.Id_incidencia =odi.Id_Incidencia ";
                    oPers.Sentencia += " Where odi.Id_incidencia = " + Session["Id_incidencia"].ToString().Trim();
                    oPers.Sentencia += " ) as Odi_Guia from b2b_3b13det  with (nolock) where id_incidencia = " + Session["Id_incidencia"].ToString().Trim();
                }
                else
                {
                    oPers.Sentencia = " Select distinct "; 
                    oPers.Sentencia += " ClaveProducto,Serie,Convert(int,d.cantidad) as cantidad,Id_Incidencia,null Odi_Guia ";
                    oPers.Sentencia += " from Entrada e  with (nolock) "; 
                    oPers.Sentencia += "   Inner Join DetalleEntrada d  with (nolock) on e.Entradapt = d.Entradapt and e.Almacen = d.Almacen and e.Añoept = d.Añoept ";
                    oPers.Sentencia += "   Inner Join ExistenciaSerielote esl  with (nolock) on esl.Almacen = d.Almacen and esl.Producto = d.Producto and esl.Consecutivo = d.Consecutivo ";
                    oPers.Sentencia += "   Inner Join Producto p  with (nolock) On d.Producto = p.Producto ";
                    oPers.Sentencia += " Where Id_Incidencia = " + Session["Id_incidencia"].ToString();
                }
                
                
                // Binding raises Gr_Producto_ItemDataBound, which replaces the header texts.
                dsDetalle = oPers.BuscaInfo();
                Gr_Producto.DataSource = dsDetalle;
                Gr_Producto.DataBind();

                if (sMovto == "S")
                {
                    // The commitment date converts osa_fechasolentrega with style 103
                    // (dd/mm/yyyy); the real date is the end date of the incidence detail row with
                    // process 8. The first is shown in txtFechallegadaReal and the second in
                    // txtHrPOD.
                    oPers.Sentencia = "select Convert(datetime,osa_fechasolentrega,103) FechaEntregaCompromiso,(select ide_fechatermino from fh_gestion..fh_incidenciadetalle   with (nolock) where id_incidencia =" + Session["Id_Incidencia"].ToString() + " and id_proceso = 8) FechaEntregaReal from ordensalida  with (nolock) where id_incidencia =" + Session["Id_Incidencia"].ToString();

                    ds = oPers.BuscaInfo();

                    if (ds.Tables.Count > 0)
                    {
                        txtFechallegadaReal.Text = ds.Tables[0].Rows[0]["FechaEntregaCompromiso"].ToString().Trim();
                        txtHrPOD.Text = ds.Tables[0].Rows[0]["FechaEntregaReal"].ToString().Trim();
                        // The receiver shown defaults to the contact name already read from the
                        // header.
                        txtRecibe.Text = txtContacto.Text;
                    }
                }
                else
                {
                    // Orders that are not "S" hide the delivery labels and the proof-of-delivery
                    // panel, since no dates are loaded for them.
                    lbETA.Visible = false;
                    lbFechaSalida.Visible = false;
                    lbNumVecesETA.Visible = false;
                    Label3.Visible = false;
                    lbRecibe.Visible = false;
                    lbExpide.Visible = false;
                    paPOD.Visible = false;

                }
                   

                //Detalle watchtower y notas

                oPers.Sentencia = "select dateadd(Hour,a.DiferenciaZonaHoraria, Ide_FechaInicio)  FechaInicio,dateadd(Hour,a.DiferenciaZonaHoraria, Ide_FechaTermino) FechaTermino, ";
                // Start and end dates are shifted by the warehouse's DiferenciaZonaHoraria hours,
                // so 10:00 with a difference of -2 shows as 08:00; without a matching warehouse
                // the left join gives a null difference and DATEADD returns null. The process name
                // is the English column only when the language is exactly 'en-US', and rows follow
                // Ide_Secuencia.
                oPers.Sentencia += " Case '" + SqlTexto(Session["lang"].ToString().Trim()) + "' When 'en-US' then prc_nombre_en_us else prc_nombre end as proceso, ";
                oPers.Sentencia += " Est_Nombre Notas ";
                oPers.Sentencia += " from Fh_Gestion..FH_IncidenciaDetalle d  with (nolock) ";
                oPers.Sentencia += "    Inner Join FH_Gestion..FH_Incidencia i  with (nolock) On i.Id_incidencia = d.Id_incidencia ";
                oPers.Sentencia += "    Inner Join FH_Gestion..FH_Proceso p  with (nolock) On p.Id_proceso = d.Id_proceso ";
                oPers.Sentencia += "    Left Outer Join FH_Gestion..FH_Estatus e  with (nolock) On e.Id_estatus = d.Id_motivoRetraso ";
                oPers.Sentencia += "    Left Outer Join FH_Calranex..Almacen a  with (nolock) On a.Almacen = i.Almacen ";
                oPers.Sentencia += " where d.id_incidencia = " + Session["Id_Incidencia"].ToString() + " Order by Ide_Secuencia ";

                dsDetalle = oPers.BuscaInfo();
                Gr_Nota.DataSource = dsDetalle;
                Gr_Nota.DataBind();

                ds = null;
            }
            catch
            {
                // Any exception in the steps above shows this one notice; execution then continues
                // with the package-reference steps below.
                oPers.ShowMessage(oMensajes.Aviso("No es posible desplegar información", CBO_Mensajes), this);
            }

            // This lookup runs outside the try block and matches on the displayed order number,
            // which is empty if the header failed. The session database name is used as the prefix
            // of OrdenSalida.
            oPers.Sentencia = "select i.id_incidencia,cp from " + Session["sBase"].ToString().Trim() + "..OrdenSalida osa with (nolock)";
            oPers.Sentencia += " inner join FH_Gestion..FH_Incidencia i with (nolock) on i.ID_Incidencia =osa.ID_Incidencia ";
            oPers.Sentencia += "inner join EntregaLugar el with (nolock) on osa.ID_Cliente =el.Cliente and osa.EntregaLugar =el.EntregaLugar ";
            oPers.Sentencia += "where Inc_Identificador ='" + SqlTexto(txtOrden.Text) + "'";
            
            ds = oPers.BuscaInfo();

            // The package reference is built as "incidence id, space, order number", the same
            // shape the guide subqueries match with 'id %'; for id 123 and order "ORD9" it is "123
            // ORD9".
            FHL_ImpFedex.clsFHL_Prc_impFedex ocls = new FHL_ImpFedex.clsFHL_Prc_impFedex();

            if (ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    ocls.Referencia = ds.Tables[0].Rows[0]["id_incidencia"].ToString().Trim()+" "+txtOrden.Text.Trim();
                    ocls.CP = ds.Tables[0].Rows[0]["CP"].ToString().Trim();
                }
                else
                {
                    // Without a matching row the reference is only the order number and the postal
                    // code is empty; when no table comes back, only the postal code is cleared.
                    ocls.Referencia = txtOrden.Text.Trim();
                    ocls.CP = "";
                }
            }
            else
                ocls.CP = "";
            
            ocls.BaseDatos = Session["sBase"].ToString();
            
            // GuardaInfoReferencia runs with the reference, postal code and database set just
            // above, so those assignments must precede it.
            bool blnRes = ocls.GuardaInfoReferencia();

            // Procedure type 6 is called with an empty guide, the entity, the order number as
            // reference, the incidence id and history turned off.
            oPers.Sentencia = "Execute SP_FHL_ImpPaqueteriaA  @tipo = 6,@ImpPaq_Guia='',@id_Entidad=" + Session["Entidad"].ToString().Trim() + ",@ImpPaq_Referencia='" + SqlTexto(txtOrden.Text) + "',@id_incidencia='"+SqlTexto(Session["id_incidencia"].ToString().Trim())+"',@MostrarHistorial=0";
           
           DataSet Dset=oPers.BuscaInfo();

           if (Dset.Tables.Count > 0)
           {
               if (Dset.Tables[0].Rows.Count > 0)
               {
                   // Only the first row's Contacto fills the label, but the whole result is bound
                   // to the guide grid below, even when it has no rows.
                   lblContacto.Text = Dset.Tables[0].Rows[0]["Contacto"].ToString();

               }
           }
           
            grdDetalleGuia.DataSource = Dset;
            grdDetalleGuia.DataBind();

            //Permisos a controles para el perfil
            oPers.PermisosxPersonaFH(this, Session["sRol"].ToString(), Session["Entidad"].ToString(), Session["Id_persona"].ToString());

            // The session language is applied to the thread again after loading; an unknown
            // culture name shows "Idioma no soportado" and leaves the method.
            sLeng = Session["lang"] == null ? null : Session["lang"].ToString();
            if (sLeng != null)
            {
                if (Session["lang"] == null)
                    Session.Add("lang", sLeng);

                if (sLeng != "")
                {
                    //Se Checa el cambio de Idioma
                    try
                    {
                        CultureInfo culture = new CultureInfo(sLeng);
                        System.Threading.Thread.CurrentThread.CurrentUICulture = culture;
                        System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(sLeng);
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
        /// Runs before Page_Load, so formatting during the load already uses the session language.
        /// Convert.ToString turns a missing value into "", which leaves the culture unchanged. The
        /// UI culture takes the name as given, while CreateSpecificCulture turns a neutral name
        /// such as "en" into a specific one such as "en-US" for number and date formats.
        /// </summary>
        protected override void InitializeCulture()
        {
            string sLeng = Convert.ToString(Session["lang"]);

            if (sLeng != null)
            {
                if (sLeng != "")
                {
                    //Se Checa el cambio de Idioma
                    try
                    {
                        CultureInfo culture = new CultureInfo(sLeng);
                        System.Threading.Thread.CurrentThread.CurrentUICulture = culture;
                        System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(sLeng);
                    }
                    catch
                    {
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }
        }
        protected void Gr_Cabecera_SelectedIndexChanged(object sender, EventArgs e)
        {

        }
               
        /// <summary>
        /// Header cells are replaced by index with texts that oPers.GetHeader looks up by the
        /// page's type name and the grid's ID; data rows are left as bound.
        /// </summary>
        protected void Gr_Producto_ItemDataBound(object sender, DataGridItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Header)
            {
                for (int i = 0; i < e.Item.Cells.Count; i++)
                {
                    e.Item.Cells[i].Text = oPers.GetHeader(i,this.ToString(), Gr_Producto.ID);
                }
            }
        }

        /// <summary>
        /// Same header replacement as for the product grid, keyed by the notes grid's ID.
        /// </summary>
        protected void Gr_Nota_ItemDataBound(object sender, DataGridItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Header)
            {
                for (int i = 0; i < e.Item.Cells.Count; i++)
                {
                    e.Item.Cells[i].Text = oPers.GetHeader(i, this.ToString(), Gr_Nota.ID);
                }
            }
        }
        
        protected void ImgeButton1_Click(object sender, ImageClickEventArgs e)
        {

        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a SQL string literal, turning
        /// O'Neil into O''Neil; null becomes "".
        /// </summary>
        private static string SqlTexto(string sValor)
        {
            return sValor == null ? "" : sValor.Replace("'", "''");
        }

        private clsMensajes oMensajes = new clsMensajes();
        /// <summary>
        /// A single instance is shared by every query on the page; each step sets Sentencia and
        /// then calls BuscaInfo, so a step reads only the statement written just before it.
        /// </summary>
        private clsPersLorraVio oPers = new clsPersLorraVio();
        
    }
}
