/*
 * Supports authorizing a long-distance drive on the ticket held in session. It lists the ticket's
 * products, shows the warehouses that stock one chosen product, and builds, stores and mails an
 * HTML notification. Every query goes through the shared oPers object. Page_Load copies its server
 * and database from session before any statement is placed in Sentencia. The send handler checks
 * the client and how many mails were already stored, then sends at once or shows a confirmation
 * prompt and keeps the notification type in Session["Envio"]. The postback that follows a
 * confirmed prompt, with a "do" query value, is handled by Page_Load, which finishes the send.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;

using System.Net.Mail;
using System.IO;
using System.Net;
using System.Data.SqlClient;


namespace SylaLio
{
    public partial class FH_AutorizaLDD : System.Web.UI.Page
    {
        /// <summary>
        /// Shared data-access object. Each query first writes its text into Sentencia and then runs
        /// BuscaInfo, which returns a DataSet, or Ejecuta. Any later statement replaces the earlier
        /// one.
        /// </summary>
        clsPersLorraVio oPers = new clsPersLorraVio();
        /// <summary>
        /// Written only in imgBuscar_Click. As a page field it is empty again on every request,
        /// because ASP.NET creates a new page instance for each request.
        /// </summary>
        string Almacen = "";

        /// <summary>
        /// Requires sServidor, sBase and id_incidencia in session. Calling ToString on a missing
        /// entry throws before anything is rendered.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString();
            if (!this.Page.IsPostBack)
            {
                // The ticket's status decides what the page offers. Only statuses 1 and 3 load the
                // product grid.
                oPers.Sentencia = "select id_estatus from fh_gestion..fh_incidencia where id_incidencia =" + Session["id_incidencia"].ToString();
                DataSet oDatos = oPers.BuscaInfo();

                if (oDatos.Tables[0].Rows.Count > 0)
                {
                    lbtitulo.Text = lbtitulo.Text + " - Ticket " + Session["id_Incidencia"].ToString();
                    //Estado 1 (Programada)
                    //Estado 3 (Atendiendo)
                    if (oDatos.Tables[0].Rows[0]["id_estatus"].ToString() == "1" || oDatos.Tables[0].Rows[0]["id_estatus"].ToString() == "3")
                    {
                        // Empty arguments select the product-list mode of CargaGrid. That mode
                        // also enables or disables the three action buttons according to the
                        // number of rows.
                        CargaGrid("","");
                        // The trimmed parameter value is a text list of person ids, searched below
                        // for the current user.
                        oPers.Sentencia = "SELECT RTRIM(Pag_Valor) FROM FH_Gestion..FH_GestionParametro WHERE Pag_Parametro='ID_EmiteCorreoLDD'";
                        DataSet oDSIDPersona = oPers.BuscaInfo();
                        if (oDSIDPersona.Tables[0].Rows.Count > 0)
                        {
                            // Wrapping the id in commas makes IndexOf match whole entries only.
                            // With a stored list ",12,45,", person 45 searches for ",45," and is
                            // found, while person 4 searches for ",4," and is not.
                            string id_Persona = "," + Session["Id_persona"].ToString() + ",";

                            // Only status 3 changes the send button's visibility here. On status 1
                            // the button keeps its markup setting.
                            if (oDatos.Tables[0].Rows[0]["id_estatus"].ToString() == "3" && oDSIDPersona.Tables[0].Rows[0][0].ToString().Trim().IndexOf(id_Persona) >= 0)
                            {
                                imgEnviaCorreo.Visible = true;
                            }
                            else if (oDatos.Tables[0].Rows[0]["id_estatus"].ToString() == "3" && oDSIDPersona.Tables[0].Rows[0][0].ToString().Trim().IndexOf(id_Persona) == -1)
                            {
                                imgEnviaCorreo.Visible = false;
                            }
                        }                      
                    }
                    else
                    {
                        // For any other status, search and POD are hidden, and the send button
                        // stays visible only for one fixed person id.
                        imgBuscar.Visible = false;
                        imgGeneraPOD.Visible = false;
                        imgEnviaCorreo.Visible = (Session["Id_persona"].ToString() == "248");
                        oPers.ShowMessage("Estatus de ticket invalido", this);
                    }
                }
            }
            else
            {
                //Cuando se produce el postback por la reprogramacion de la orden
                if (Request.QueryString["do"] != null)
                {
                    // Envio holds the type saved before the confirmation prompt. Removing it right
                    // after sending keeps a later postback with the same query value from sending
                    // again.
                    if (Session["Envio"] != null)
                    {
                        // The first flag true selects the confirmation recipient lists, and Paso
                        // false with a non-empty type skips the prompt check.
                        EnviaNotificacionLDD(true, false, Session["Envio"].ToString());
                        Session.Remove("Envio");
                    }
                }
            }
        }

        /// <summary>
        /// The mode depends on ID. A non-blank product id binds grdAlmacenes with the warehouses
        /// holding stock of that product. A blank id binds grdProductos with the ticket's products
        /// and fills the two authorization boxes.
        /// </summary>
        private void CargaGrid(string ID, string queAlmacen)
        {
            if (ID.Trim().Length > 0)
            {
                // Sums quantity per warehouse. When the city is null or blank, the warehouse
                // description stands in for it, and rows are ordered by that value.
                oPers.Sentencia = "select convert(int,sum(cantidad)) Existencia,rtrim(ltrim(a.descripcion)) descripcion,case when not ciudad is null and len(rtrim(ltrim(ciudad)))>0  then rtrim(ltrim(ciudad)) else rtrim(ltrim(a.descripcion)) end as ciudad,esl.almacen,rtrim(ltrim(p.claveproducto)) claveproducto from ubicacionpt esl";
                oPers.Sentencia += " inner join almacen a on esl.almacen=a.almacen";
                oPers.Sentencia += " inner join producto p on esl.producto=p.producto";
                // Only rows with positive quantity count. ID is concatenated as a bare number into
                // the filter.
                oPers.Sentencia += " where cantidad >0 and esl.producto =" + ID;                
                oPers.Sentencia += " group by a.descripcion,ciudad,esl.almacen,p.claveproducto";
                oPers.Sentencia += " order by ciudad "; 
                grdAlmacenes.DataSource = oPers.BuscaInfo();
                grdAlmacenes.DataBind();
            }
            else
            {
                oPers.Sentencia = "sp_WebConsultaProductosOrdenSalida " + Session["id_incidencia"].ToString() ;
                grdProductos.DataSource = oPers.BuscaInfo();
                grdProductos.DataBind();
                // The send handler later reads cell 6 of the first product row into the mail body,
                // so the buttons are enabled only when at least one row exists.
                if (grdProductos.Items.Count > 0)
                {
                    imgEnviaCorreo.Enabled = true;
                    imgBuscar.Enabled = true;
                    imgGeneraPOD.Enabled = true;
                }
                else
                {
                    imgEnviaCorreo.Enabled = false;
                    imgBuscar.Enabled = false;
                    imgGeneraPOD.Enabled = false;
                }
                // Only the first distribution-order row is read. With no row, both boxes are
                // cleared.
                oPers.Sentencia = "select * from fhl..ordendistribucion where id_incidencia=" + Session["id_incidencia"].ToString();
                DataSet oTemporal = oPers.BuscaInfo();
                if (oTemporal.Tables[0].Rows.Count > 0)
                {
                    txtAutorizaLDD.Text = oTemporal.Tables[0].Rows[0]["odi_autorizacionLongDistance"].ToString().Trim();
                    txtKmLDD.Text = oTemporal.Tables[0].Rows[0]["odi_KilometrajeLongDistance"].ToString().Trim();
                }
                else
                {
                    txtAutorizaLDD.Text = "";
                    txtKmLDD.Text = "";
                }
            }
        }

        protected void imgGeneraPOD_Click(object sender, ImageClickEventArgs e)
        {
            // Ensures both session keys exist before the redirect. The POD page is reached only
            // when the ticket has an order-number row.
            if (Session["NoIncidencia"] == null) Session.Add("NoIncidencia", "");
            if (Session["No_Orden"] == null) Session.Add("No_Orden", "");

            oPers.Sentencia = "select C3B11_SOHOrderNumber from b2b_3b11cab with (nolock) where id_incidencia=" + Session["id_incidencia"].ToString();
            DataSet oOrden = oPers.BuscaInfo();
            if (oOrden.Tables[0].Rows.Count > 0)
            {
                // ASP.NET session keys ignore case, so id_Incidencia reads the same entry as
                // id_incidencia.
                Session["NoIncidencia"] = Session["id_Incidencia"];
                Response.Redirect("fh_GeneraPOD.aspx");
            }
            else
            {
                oPers.ShowMessage("No tiene orden esta incidencia", this);
            }
        }

        protected void imgEnviaCorreo_Click(object sender, ImageClickEventArgs e)
        {
            bool bClienteEspecial = false;
            bool bPideAutorizacion = false;
            string Cliente = "";
            if (grdProductos.Items.Count == 0)
            {
                oPers.ShowMessage("No hay productos en esta orden\\nVerifique por favor", this);
            }
            else
            {
                oPers.Sentencia = "select razonsocial from fhl..ordendistribucion od with (nolock) ";
                oPers.Sentencia += " inner join fh_calranex..cliente c with (nolock) on c.cliente=od.id_clientedestino";
                oPers.Sentencia += " where id_incidencia =" + Session["id_incidencia"].ToString();
                DataSet oCliente = oPers.BuscaInfo();
                Cliente = oCliente.Tables[0].Rows[0][0].ToString().Trim();

                int Km;
                // Blank or non-numeric kilometres parse to 0, which is what the procedure then
                // receives.
                int.TryParse(txtKmLDD.Text.Trim(), out Km);
                // The procedure is qualified with the session database. Single quotes in the
                // client name are doubled so the name stays inside its string literal.
                oPers.Sentencia = @""+ Session["sBase"].ToString() +"..sp_WebValidaLDDCliente_Especial '" + Cliente.Replace("'", "''") + "'," + Km.ToString() + "";               
                DataSet oValClient = oPers.BuscaInfo();
                // Both result columns are parsed as integers, and any positive value counts as
                // true.
                bClienteEspecial = (int.Parse(oValClient.Tables[0].Rows[0]["ClienteEspecial"].ToString()) > 0);
                bPideAutorizacion = (int.Parse(oValClient.Tables[0].Rows[0]["PideAutorizacion"].ToString())>0);

                // The test is true exactly when PideAutorizacion is positive. ClienteEspecial does
                // not change the outcome.
                if ((bClienteEspecial && bPideAutorizacion) || (bClienteEspecial == false && bPideAutorizacion == true))
                {
                    if (txtAutorizaLDD.Text.Trim().Length == 0)
                    {
                        oPers.ShowMessage("La persona que autoriza el LDD es requerida", this);
                        return;
                    }
                    else
                    {
                        // All flags are false and the type is empty. EnviaNotificacionLDD then
                        // decides itself, from earlier mail count and kilometres, whether to
                        // prompt first.
                        EnviaNotificacionLDD(false, false,"");
                    }
                }
                else
                {
                    // Chooses by mail count. Exactly 1 sends a confirmation now, 2 or more asks
                    // first, and 0 stops with a message.
                    oPers.Sentencia = "Select isnull(count(id_incidencia),0) from fh_gestion..fh_correo with (nolock)where id_incidencia=" + Session["id_incidencia"].ToString();
                    DataSet oTemporal = oPers.BuscaInfo();
                    if (int.Parse(oTemporal.Tables[0].Rows[0][0].ToString()) == 1)
                    {
                        // Paso true skips the prompt inside EnviaNotificacionLDD, and type "3"
                        // gives the Confirmacion subject.
                        EnviaNotificacionLDD(true, true, "3");
                        return;
                    }
                    else
                    {
                        if (int.Parse(oTemporal.Tables[0].Rows[0][0].ToString()) >= 2)
                        {
                            // Shows the prompt. The "3" saved in Envio is what Page_Load sends
                            // once the confirmed postback arrives.
                            oPers.ConfirmaAccion("FH_AutorizaLDD.aspx", this, "form1", "Ya existe una confirmacion para el Ticket " + Session["id_Incidencia"].ToString() + "\\nDesea enviarla nuevamente");
                            if (Session["Envio"] == null) Session.Add("Envio", "3");
                            else Session["Envio"] = "3";
                            return;
                        }
                        else
                        {
                            if (int.Parse(oTemporal.Tables[0].Rows[0][0].ToString()) == 0)
                            {
                                oPers.ShowMessage("No se ha generado notificacion a call center", this);
                                return;
                            }                                
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Merges ticket data into an HTML template and chooses the recipient list. It may stop at
        /// a confirmation prompt; otherwise it inserts an fh_correo row, can save the authorizer,
        /// then mails through SMTP. NotificarCALRANEX chooses the confirmation lists over the
        /// notification lists. Paso true or a non-empty type skips the prompt.
        /// </summary>
        private void EnviaNotificacionLDD(bool NotificarCALRANEX, bool Paso, string TipoDeNotificacion)
        {
            string FromMail = "", Para = "", Servidor = "", MailAdminSMTP = "", Texto = "", Destino="";
            // One row supplies origin and destination cities, the ticket identifier, client,
            // observations and call-center contact. With no row, only the final message is shown.
            string SQL = "select rtrim(ltrim(a.ciudad))Origen, e.ciudad Destino,inc_identificador,razonsocial,odi_observaciones,rtrim(ltrim(p.per_nombre))+' '+rtrim(ltrim(isnull(p.per_paterno,''))) as ContactoCallCenter   from fh_calranex..ordensalida osa with (nolock) ";
                SQL+=" inner join fh_calranex..almacen a with (nolock) on a.almacen=osa.almacen";
                SQL+=" inner join fh_calranex..entregalugar e with (nolock) on e.cliente=osa.id_cliente and osa.entregalugar=e.entregalugar";
                SQL += " inner join fH_gestion..fh_incidencia i with (nolock) on i.id_incidencia=osa.id_incidencia";
                SQL += " inner join fHl..ordendistribucion odi with (nolock) on odi.id_incidencia=osa.id_incidencia";
                SQL += " inner join fh_gestion..fh_persona p with (nolock) on p.id_persona=odi.odi_contactoCallCenter";
                SQL+=" inner join fh_calranex..cliente c with (nolock) on c.cliente=odi.id_clientedestino" +
                                        " where osa.id_incidencia =" + Session["Id_incidencia"].ToString();

            oPers.Sentencia = SQL; 

            DataSet oDatos = oPers.BuscaInfo();
            if (oDatos.Tables[0].Rows.Count > 0)
            {
                // The template is read from a fixed local path on each call, and its #Name#
                // placeholders are replaced below.
                StreamReader sr = new StreamReader(@"C:\SylaLioPlantillas\FormatoLDD.htm");

                Texto = sr.ReadToEnd();
                
                sr.Close();

                string RMA = oDatos.Tables[0].Rows[0]["inc_identificador"].ToString().Trim();
                Texto = Texto.Replace("#RMA#", RMA);
                Texto = Texto.Replace("#ClienteDestino#", oDatos.Tables[0].Rows[0]["RazonSocial"].ToString());
                // User-typed values are HTML-encoded before insertion, while database values go in
                // as stored.
                Texto = Texto.Replace("#Distancia#", Server.HtmlEncode(txtKmLDD.Text.Trim()));
                // Reads the seventh cell of the first product row, so grdProductos must hold at
                // least one row.
                Texto = Texto.Replace("#Depot#", grdProductos.Items[0].Cells[6].Text.Trim());
                Texto = Texto.Replace("#Destino#", oDatos.Tables[0].Rows[0]["Destino"].ToString());
                Texto = Texto.Replace("#TiempoViaje#", oDatos.Tables[0].Rows[0]["odi_observaciones"].ToString().Trim());
                Texto = Texto.Replace("#ContactoCallCenter#", oDatos.Tables[0].Rows[0]["ContactoCallCenter"].ToString().Trim());
                Texto = Texto.Replace("#Autorizadopor#", Server.HtmlEncode(txtAutorizaLDD.Text));

                //Productos
                oPers.Sentencia = "select claveproducto, osd_cantidad ";
                // One table row per order-detail line, with product key and quantity, is appended
                // after the template text. No detail lines means no table.
                oPers.Sentencia += " from FH_Calranex..OrdenSalidaDetalle osd";
                oPers.Sentencia += " inner join FH_Calranex..OrdenSalida osa on osd.ID_OrdenSalida =osa.ID_OrdenSalida";
                oPers.Sentencia += " inner join FH_Calranex..Producto p on p.Producto =osd.Producto ";
                oPers.Sentencia += " where ID_Incidencia =" + Session["Id_incidencia"].ToString();

                
                DataSet oItems = oPers.BuscaInfo();
                if (oItems.Tables[0].Rows.Count > 0)
                {
                    Texto += "<h1><font face='Verdana' Size='4'>Details</font></h1><br>";

                    Texto += "<div align='left' style='width:30%'>";
                    Texto += "<Table width='30%' cellpadding='0' cellspacing='0' border='1'>";
                    Texto += "<tr aligin='Center'>";
                    Texto += "<td>";
                    Texto += "<font face='Verdana' Size='3'><B>Item</B></font>";
                    Texto += "</td>";
                    Texto += "<td>";
                    Texto += "<font face='Verdana' Size='3'><B>Quantity</B></font>";
                    Texto += "</td>";
                    Texto += "</tr>";

                    foreach (DataRow row in oItems.Tables[0].Rows)
                    {
                        Texto += "<tr>";
                        Texto += "<td><font face='Verdana' Size='2'>";
                        Texto += row["ClaveProducto"].ToString().Trim();
                        Texto += "</font></td>";
                        Texto += "<td><font face='Verdana' Size='2'>";
                        Texto += row["osd_cantidad"].ToString().Trim();
                        Texto += "</font></td>";
                        Texto += "</tr>";
                    }
                    Texto += "</table>";
                    Texto += "</div>";
                }



                // Filtered by the session entidad. A missing row ends the method silently, before
                // any insert or mail.
                oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='ID_ServidorCorreoSMTP' and id_persona= " + Session["entidad"];
                DataSet oDatosC = oPers.BuscaInfo();
                if (oDatosC.Tables[0].Rows.Count > 0)
                {
                    Servidor = oDatosC.Tables[0].Rows[0][0].ToString().Trim();
                }
                else
                    return;

                // Four recipient parameters exist. The flag selects notification or confirmation,
                // and an origin city equal to the fixed string selects the MEX variant.
                if (NotificarCALRANEX == false)
                {
                    if (oDatos.Tables[0].Rows[0]["Origen"].ToString().Trim() == "MEXICO D.F.")
                        SQL = "select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='ID_b2b_correosLDDNotificacionMEX' and id_persona= " + Session["entidad"];
                    else

                        SQL = "select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='ID_b2b_correosLDDNotificacion' and id_persona= " + Session["entidad"];
                }
                else
                {
                    if (oDatos.Tables[0].Rows[0]["Origen"].ToString().Trim() == "MEXICO D.F.")
                        SQL = "select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='ID_b2b_correosLDDConfirmacionMEX' and id_persona= " + Session["entidad"];
                    else
                        SQL = "select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='ID_b2b_correosLDDConfirmacion' and id_persona= " + Session["entidad"];
                }

                oPers.Sentencia = SQL;
                DataSet oCorreos = oPers.BuscaInfo();
                Para = "";
                if (oCorreos.Tables[0].Rows.Count > 0)
                {
                    // Several rows are joined with commas. Rows "A" and "B" give "A,B,", and
                    // cutting the last character leaves "A,B". A single row is used as is, and no
                    // rows leave Para empty.
                    if (oCorreos.Tables[0].Rows.Count > 1)
                    {
                        foreach (DataRow row in oCorreos.Tables[0].Rows)
                        {
                            Para = Para + row[0].ToString().Trim() + ",";
                        }
                        Para = Para.Substring(0, Para.Trim().Length - 1);
                    }
                    else
                        Para = oCorreos.Tables[0].Rows[0][0].ToString().Trim();
                }

                string TipoAccion = "Notificacion";
                // Type "2" gives Autorizacion and "3" gives Confirmacion. Anything else, including
                // empty, keeps Notificacion. A non-empty non-numeric type throws in int.Parse.
                if (TipoDeNotificacion.Trim().Length > 0)
                {
                    switch (int.Parse(TipoDeNotificacion))
                    {
                        case 2:
                            TipoAccion = "Autorizacion";
                            break;
                        case 3:
                            TipoAccion = "Confirmacion";
                            break;
                    }
                }
                SQL = "select count(isnull(id_correo,0)) as Nocorreos from fh_Gestion..fh_correo with (nolock) where id_incidencia=" + Session["id_incidencia"].ToString();
                oPers.Sentencia = SQL;
                oDatos = oPers.BuscaInfo();
                
                int Km;
                int.TryParse(txtKmLDD.Text.Trim(), out Km);
                // Reached only by the direct call from imgEnviaCorreo_Click, with both flags false
                // and an empty type, when at least one mail is stored. This branch always returns
                // before any insert or send.
                if (int.Parse(oDatos.Tables[0].Rows[0][0].ToString().Trim()) > 0 && NotificarCALRANEX == false && Paso == false && TipoDeNotificacion.Trim().Length == 0)
                {
                    string Mensaje = "";
                    // Two cases set type "3": over 240 km with one or more mails, or 121 to 240 km
                    // with exactly one mail. For example, 150 km with 2 mails matches neither, so
                    // Mensaje and the saved type stay empty.
                    if (Km > 240 && int.Parse(oDatos.Tables[0].Rows[0][0].ToString().Trim()) >= 1 && TipoDeNotificacion.Trim().Length == 0)
                    {
                        TipoDeNotificacion = "3";
                        Mensaje = "desea enviar Confirmacion a NORVANTA";
                    }
                    else
                        if (Km > 120 && Km <= 240 && int.Parse(oDatos.Tables[0].Rows[0][0].ToString().Trim()) == 1 && TipoDeNotificacion.Trim().Length == 0)
                        {
                            Mensaje = "Desea enviar Confirmacion a NORVANTA para el ticket: " + Session["id_incidencia"].ToString();
                            TipoDeNotificacion = "3";
                        }

                // Once the user confirms, the postback makes Page_Load send with the value stored
                // in Envio.
                oPers.ConfirmaAccion("FH_autorizaldd.aspx", this, "form1", Mensaje);
                Session.Add("Envio", TipoDeNotificacion);
                return;

                }

                // An empty type is stored and sent as 1.
                if (TipoDeNotificacion.Trim().Length == 0) TipoDeNotificacion = "1";
                // The new id is the current maximum plus one, computed in the same batch as the
                // insert. An empty table gives 1.
                SQL = "declare @id_correo numeric; select @id_correo= isnull(max(id_correo),0)+1 from fh_Gestion..fh_Correo;";
                SQL += "Insert into fh_Gestion..fh_correo (Id_Correo, Id_Entidad, Id_Incidencia, Cor_De, Cor_Para, Cor_Asunto, Cor_FechaEnvio, Cor_CuerpoMensaje, Cor_Tipo,id_Estatus)";
                SQL += " values (@id_correo," + Session["Entidad"].ToString() + "," + Session["id_Incidencia"].ToString() + ",";
                SQL += "'','" + Para + "','Administrador de servicios FHL.  " + Session["sBase"].ToString().Trim() + "  Generacion de Long Distance Drive'";
                // Quotes in the body are doubled to fit the SQL literal. Para and the session
                // values are concatenated as they are.
                SQL += ",getdate(),'" + Texto.Replace("'", "''");
                SQL += "'," + TipoDeNotificacion + ",110)";
                oPers.Sentencia = SQL;
                oPers.Ejecuta();

                // The authorizer is saved only above 240 km. Shorter distances leave the stored
                // value unchanged.
                if (Km > 240 && txtAutorizaLDD.Text.Trim().Length > 0)
                {// Se guarda la autorizacion del CallCenter
                    oPers.Sentencia = "Update fhl..ordendistribucion set odi_autorizacionLongDIstance ='" + txtAutorizaLDD.Text.Trim().Replace("'", "''") + "' where id_incidencia=" + Session["id_incidencia"].ToString();
                    oPers.Ejecuta();
                }
                //Extraer datos del correo
                DataSet oParametros = new DataSet();
                // Sender, SMTP host, credentials and port all come from the first row of this
                // procedure.
                oPers.Sentencia = "EXec FH_GESTION..sp_FHL_ParametrosCorreo";
                oParametros = oPers.BuscaInfo();
                string From = oParametros.Tables[0].Rows[0]["Usuario"].ToString().Trim();
                string To = Para.Trim();
                // The subject combines the database name, ticket, action word and the ticket
                // identifier read earlier.
                MailMessage mail = new MailMessage(From, To, "Administrador de servicios FHL.  "+ Session["sBase"].ToString().Trim() +"  Ticket "+ Session["id_Incidencia"].ToString() +" "+ TipoAccion + " de Long Distance Drive Referencia " + RMA, Texto);
                mail.IsBodyHtml = true;

                SmtpClient mailClient = new SmtpClient(oParametros.Tables[0].Rows[0]["Servidor"].ToString().Trim());
                mailClient.Credentials = new System.Net.NetworkCredential(
                    oParametros.Tables[0].Rows[0]["Usuario"].ToString().Trim(),
                    oParametros.Tables[0].Rows[0]["Password"].ToString().Trim());
                mailClient.Port = int.Parse(oParametros.Tables[0].Rows[0]["PuertoSMTP"].ToString());
                // The fh_correo row is inserted before this point, so a failed send still leaves
                // it stored. The error text is HTML-encoded before display.
                try
                {
                    mailClient.Send(mail);
                    oPers.ShowMessage("Se envio notificacion", this);
                }
                catch (Exception ex)
                {
                    oPers.ShowMessage("No se logro enviar el correo:\n" + Server.HtmlEncode(ex.Message), this);
                }
                mail = null;
            }
            else
            {
                oPers.ShowMessage("No se ha generado notificacion a callcenter", this);
            }
        }
        
        /// <summary>
        /// Exactly one product row must be checked. Its cell 1 holds the product id passed to
        /// CargaGrid, and cell 5 the warehouse.
        /// </summary>
        protected void imgBuscar_Click(object sender, ImageClickEventArgs e)
        {
            int Seleccion = -1;
            DataGridControls.CheckBoxColumn check = (DataGridControls.CheckBoxColumn)grdProductos.Columns[0];
            if (check.SelectedIndexes.Length == 0)
            {
                oPers.ShowMessage("Debe seleccionar almenos un producto", this);
                return;
            }

            if (check.SelectedIndexes.Length > 1)
            {
                oPers.ShowMessage("Seleccione solo un producto", this);
                return;
            }
            Seleccion = check.SelectedIndexes[0];            
            Almacen = grdProductos.Items[Seleccion].Cells[5].Text.Trim();
            CargaGrid(grdProductos.Items[Seleccion].Cells[1].Text.Trim(), grdProductos.Items[Seleccion].Cells[5].Text.Trim());

            // Re-runs the statement left in Sentencia, which after CargaGrid is the warehouse
            // query, and binds grdAlmacenes again.
            grdAlmacenes.DataSource = oPers.BuscaInfo();
            grdAlmacenes.DataBind();
        }

        protected void imgBack_Click(object sender, ImageClickEventArgs e)
        {
            Response.Redirect("fh_ordendistribucioncab.aspx");
        }

        protected void grdAlmacenes_ItemDataBound(object sender, DataGridItemEventArgs e)
        {
           
        }

        protected void imgOrdenDistribucion_Click(object sender, ImageClickEventArgs e)
        {
            Response.Redirect("FH_Ordendistribucioncabedit.aspx");
        }
    }
}
