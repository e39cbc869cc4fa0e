/*
 * Saves a distribution order from its edit form. GuardaDistribucion checks the input, then does
 * one of two things: for a new order, or one whose status is not Terminado, it builds a positional
 * call to Sp_WebOrdenDistribucionCabEdit; for a numbered order marked Terminado, it runs a narrow
 * UPDATE of contacts and a few other columns. Every statement is assembled as text on the shared
 * oPers helper by setting Sentencia and then calling BuscaInfo or EjecutaSQL, so each Sentencia
 * must be set right before the call that runs it. EscapaSQL and NumeroSQL check or escape the
 * values spliced into that text. After a save the code relinks the selected exit tickets to the
 * saved incidence, saves the additional-services grid, and may mail a Long Distance Drive notice
 * through EnviaNotificacionLDD. Two image buttons run the same save with the notification flag on
 * or off, and a third passes the ticket through Session to the billing page.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Services;
using Westwind.Web.Controls;

namespace SylaLio
{
    public partial class FH_OrdenDistribucionCabEdit : System.Web.UI.Page
    {
        protected string IdOrden = "";
        /// <summary>
        /// Shared persistence helper: each query is staged in its Sentencia property and run by the
        /// next BuscaInfo or EjecutaSQL call. After GuardaOrdenDistribucion, its Incidencia is read
        /// as the ticket of the saved order.
        /// </summary>
        clsPersOrdenDistribucion oPers = new clsPersOrdenDistribucion();
        clsPersLorraVio oPersWeb = new clsPersLorraVio();
        string Entidad = "";
        /// <summary>
        /// Text of the stored-procedure call, rebuilt from the start on each save by
        /// GuardaDistribucion.
        /// </summary>
        string strSQL = "";
        /// <summary>
        /// 1 when an existing order number is updated, 2 for an insert; passed to
        /// GuardaOrdenDistribucion along with the built call.
        /// </summary>
        int accion = 0;
        clsMensajes oMensajes = new clsMensajes();
        System.Data.DataTable dtOrdenDistribucion = new System.Data.DataTable("OrdenDist");
        private string callBackResult = "";
        private bool bEsB2B = false;
        #region metodos

        /// <summary>
        /// Checks the form and saves the order; EnviarNotificacionGalrolor is only forwarded to
        /// GuardaOrdenDistribucion. Each rejection below shows a message and returns before any
        /// write, and nothing happens at all when ValidaDatos returns false.
        /// </summary>
        private void GuardaDistribucion(bool EnviarNotificacionGalrolor)
        {
            string Err = "";
            string PiezasAux = "";
            string GeneraOrdenRecoleccionSalida = "";
            // Dimensions default to the SQL literal null, so an empty box passes NULL to the
            // procedure rather than leaving an empty slot in the argument list.
            string LongitudAux = "null";
            string AltoAux = "null";
            string AnchoAux = "null";
            string ReferenAux = "";
            if (ValidaDatos())
            {
                if (Session["AlmacenOS"] != null)
                {
                    // For one base, carrier value 7 is rejected when the session warehouse is
                    // anything other than 1 or 0; no carrier check is made when AlmacenOS is
                    // absent from Session.
                    if (Session["sBase"].ToString().Trim() == "FH_CALRANEX" && Session["AlmacenOS"].ToString().Trim() != "1" && Session["AlmacenOS"].ToString().Trim() != "0" && cboTransporte.SelectedValue.ToString().Trim() == "7")
                    {
                        oPers.ShowMessage("El carrier no puede ser ventanilla para este almacen ", this);
                        return;
                    }
        
                }

                #region ValidacionReferencia
                // For this base the reference is required and must not already exist in
                // fhl..ordendistribucion.
                if (Session["sBase"].ToString().Trim() == "FH_GALDEVIA")
                {
                    if (txtReferencia.Text == "")
                    {
                        oPers.ShowMessage("La Referencia no puede ir vacia", this);
                        return;
                    }
                    // When editing, the current order number is excluded from the search, so
                    // re-saving an order does not collide with its own reference.
                    oPers.Sentencia = "select odi_referencia from fhl..ordendistribucion with (nolock) where odi_referencia='" + EscapaSQL(txtReferencia.Text) + "'" +
                        (Ed_Orden.Text.Trim().Length > 0 ? " and odi_orden<>'" + EscapaSQL(Ed_Orden.Text.Trim()) + "'" : "");
                    System.Data.DataSet dsReferencia = oPers.BuscaInfo();
                    if (dsReferencia.Tables[0].Rows.Count > 0)
                    {
                        ReferenAux = dsReferencia.Tables[0].Rows[0]["odi_referencia"].ToString();
                    }
                    if (ReferenAux != "")
                    {
                        oPers.ShowMessage("La Referencia no se puede repetir ", this);
                        return;
                    }

                }
                #endregion
                // Rejects the placeholder street text in either spelling, compared in upper case
                // so letter case does not matter.
                if (txtCalleCteDestino.Text.ToUpper() == "Sin direccion".ToUpper() || txtCalleCteDestino.Text.ToUpper() == "Sin dirección".ToUpper())
                {
                    oPers.ShowMessage("Direccion invalida", this);
                    return;
                }

                // Reduces to: no order number yet, or a status other than Terminado. Only an
                // existing order with status Terminado falls to the else branch, which updates a
                // few columns instead of calling the procedure.
                if ((Ed_Orden.Text.Trim().Length == 0) && ((Ed_Orden.Text.Trim().Length == 0) || (Session["Entidad"].ToString() == "173")) ||
                    (cmbEstatus.SelectedItem.Text.ToUpper().Trim() != "Terminado".ToUpper()))
                {
                    // @anio is declared in the same batch so the current year can be passed as a
                    // positional argument further down.
                    strSQL = " declare @anio int;";
                    strSQL += "set @anio =year(getdate());";
                    strSQL += "exec Sp_WebOrdenDistribucionCabEdit ";
                    // First argument: -1 with no id, the id itself when it is numeric, otherwise
                    // 0.
                    if (lblIdOrdenDistribucion.Text.Trim().Length == 0)
                    {
                        strSQL += "-1,";
                    }
                    else
                    {
                        if (oPers.IsNumeric(lblIdOrdenDistribucion.Text))
                        {
                            strSQL = strSQL + lblIdOrdenDistribucion.Text + ",";
                        }
                        else
                            strSQL += "0,";
                    }
                    // Ticket argument: exactly one selected exit ticket wins; with none or several
                    // selected, the ticket box is used, or 0 when that box is empty.
                    if (lstTicketsSeleccionados.Items.Count == 1)
                    {
                        strSQL = strSQL + NumeroSQL(lstTicketsSeleccionados.Items[0].Value.ToString()) + ",'";
                    }
                    else
                    {
                        if (txtTicket.Text.Trim().Length == 0)
                        {
                            strSQL += "0,'";
                        }
                        else
                        {
                            strSQL = strSQL + NumeroSQL(txtTicket.Text.Trim()) + ",'";
                        }
                    };
                    // Dates go to SQL as yyyyMMdd, a space and a time. The delivery date takes the
                    // appointment time typed by the user; the service date takes the server's
                    // current hour and minute.
                    string FechaEntrega = System.DateTime.Parse(dtpFechaEntrega.Text).Year.ToString() + System.DateTime.Parse(dtpFechaEntrega.Text).Month.ToString().PadLeft(2, '0') + System.DateTime.Parse(dtpFechaEntrega.Text).Day.ToString().PadLeft(2, '0');
                    FechaEntrega = FechaEntrega + " " + EscapaSQL(txtHoraCita.Text);
                    string FechaServicio = System.DateTime.Parse(dtpFechaServicio.Text).Year.ToString() + System.DateTime.Parse(dtpFechaServicio.Text).Month.ToString().PadLeft(2, '0') + System.DateTime.Parse(dtpFechaServicio.Text).Day.ToString().PadLeft(2, '0');
                    FechaServicio = FechaServicio + " " + System.DateTime.Now.Hour.ToString().PadLeft(2, '0') + ":" + System.DateTime.Now.Minute.ToString().PadLeft(2, '0');
                    strSQL = strSQL + Session["sBase"].ToString().Trim() + "',";
                    strSQL = strSQL + NumeroSQL(txtIdClienteOrigen.Text) + "," + NumeroSQL(txtIdClienteDestino.Text);
                    string Lugar = "";
                    string Lugar2 = txtIdLugarEntregaDestino.Text;
                    string NumeroInterior = "null";
                    // A confirmed address arrives in Session as place|interior. For 45|3 the place
                    // becomes 45 and the interior number 3, while 45|0 leaves the interior as
                    // NULL. One base skips this and keeps the place from the text box.
                    if (Session["EsDireccionConfirmada"] != null && Session["sBase"].ToString().ToUpper() != "FH_GALROLOR")
                    {
                        Lugar = Session["EsDireccionConfirmada"].ToString();
                        Lugar2 = Lugar.Substring(0, Lugar.IndexOf("|"));
                        if (Lugar.Substring(Lugar.IndexOf("|") + 1) != "0")
                        {
                            NumeroInterior = Lugar.Substring(Lugar.IndexOf("|") + 1);
                        }

                    }
                    string Auxllamador = lblIdSolicitante.Text;
                    // For one base, persona 25 is sent as the caller when it differs from the
                    // requester shown on the form.
                    if (Session["sBase"].ToString().Trim() == "FH_GALROLOR")
                    {
                        if (Session["id_Persona"].ToString().Trim() != lblIdSolicitante.Text && Session["id_Persona"].ToString().Trim() == "25")
                            Auxllamador = Session["id_Persona"].ToString().Trim();
                    }
                    strSQL = strSQL + "," + NumeroSQL(lblIDEntregaLugarOrigen.Text) + "," + NumeroSQL(Lugar2) + "," + NumeroSQL(Auxllamador);
                    // From here on, the argument order must match the procedure's parameter order,
                    // because the call is positional. The literals 0, 1 and @anio fill fixed
                    // positions.
                    strSQL = strSQL + "," + cmbTipoUnidad.SelectedValue + ",0," + cmbProcedimiento.SelectedValue + "," + cboUnidadMedida.SelectedValue;
                    strSQL = strSQL + "," + cboTransporte.SelectedValue + ",1,@anio,'" + EscapaSQL(Ed_Orden.Text) + "','";
                    strSQL = strSQL + FechaServicio + "','" + FechaEntrega + "','" +
                        cboTipoServicio.SelectedValue + "'," + cmbTipoEnvio.SelectedValue + ",'";
                    strSQL = strSQL + "0','" + EscapaSQL(ed_Guia.Text.ToUpper()) + "','" + EscapaSQL(ed_Contacto.Text.Trim().ToUpper()) + "','" + EscapaSQL(ed_ContactoDestino.Text.Trim().ToUpper()) + "'," + NumeroSQL(txtCantidad.Text) + "," + NumeroSQL(txtPeso.Text) + ",'";
                    strSQL = strSQL + "   ',";
                    string aux = ((chkMatPeligroso.Checked == true) ? "1" : "0");
                    string aux2 = ((chkRestriccionCamion.Checked == true) ? "1" : "0");
                    strSQL = strSQL + aux2 + "," + aux + ",'";
                    // Observations are upper-cased and cut to their first 250 characters.
                    if (Ed_Obs.Text.Trim().Length > 250)
                    {
                        strSQL = strSQL + EscapaSQL(Ed_Obs.Text.ToUpper().Substring(0, 250)) + "',";
                    }
                    else
                        strSQL = strSQL + EscapaSQL(Ed_Obs.Text.ToUpper()) + "',";
                    // Whether an order number exists decides both the mode string sent to the
                    // procedure and the value of accion.
                    if (Ed_Orden.Text.Trim().Length != 0)
                    {
                        accion = 1;
                        strSQL = strSQL + "'UPDATE',";
                    }
                    else
                    {
                        accion = 2;
                        strSQL = strSQL + "'INSERT',";
                    }
                    // An empty billed-packages box is written back as 0, so the form also shows
                    // the value that was sent.
                    if (txtBultosFact.Text.Trim().Length == 0)
                        txtBultosFact.Text = "0";
                    strSQL = strSQL + cmbEstatus.SelectedValue + ",'";
                    strSQL = strSQL + EscapaSQL(txtHoraCita.Text) + "'," + NumeroSQL(txtBultosFact.Text.Trim()) + ",'" + EscapaSQL(txtSolicita.Text) + "','" + EscapaSQL(cboTransporte.SelectedItem.Text.Trim()) + "'";
                    // Channel argument: 1 for mayorista only, 2 for minorista only, NULL when
                    // neither box is checked.
                    if (chkMayorista.Checked == true && (chkMinorista.Checked == false))
                        strSQL = strSQL + ",1";
                    if (chkMayorista.Checked == false && chkMinorista.Checked == true)
                        strSQL = strSQL + ",2";
                    if (chkMayorista.Checked == false && chkMinorista.Checked == false)
                        strSQL = strSQL + ",Null";
                    // Import/export goes as a type and quantity pair: 1 with the import quantity
                    // or 2 with the export quantity. It is 0,0 when neither box is checked or the
                    // import checkbox is disabled.
                    if (chkImportacion.Enabled == true)
                    {
                        if (chkImportacion.Checked == false && chkExportacion.Checked == false)
                        {
                            strSQL = strSQL + ",0,0";
                        }
                        else
                        {
                            if (chkImportacion.Checked == true)
                                strSQL = strSQL + ",1," + NumeroSQL(txtImportacion.Text) + "";
                            if (chkExportacion.Checked == true)
                                strSQL = strSQL + ",2," + NumeroSQL(txtExportacion.Text);
                        }
                    }
                    else
                        strSQL = strSQL + ",0,0";
                    // The first entry of the second service-type list is sent as 0 rather than its
                    // own value.
                    if (cmbTipoServII.SelectedIndex == 0)
                    {
                        strSQL = strSQL + ",0";
                    }
                    else
                        strSQL = strSQL + "," + cmbTipoServII.SelectedItem.Value + "";

                    Err = "";
                    int r = 0;
                    if (txtPiezas.Text.Trim().Length > 0)
                    {
                        PiezasAux = NumeroSQL(txtPiezas.Text);
                    }
                    else
                        PiezasAux = "0";

                    strSQL = strSQL + "," + Session["sRol"].ToString() + ",'" + EscapaSQL(txtReferencia.Text.Trim()) + "'";
                    // -1 means no billing client. A non-integer in the box makes int.Parse throw
                    // before the procedure is called.
                    int IDClienteAFacturar = -1;
                    if (txtIDClienteAFacturar.Text.Trim().Length > 0)
                    {
                        IDClienteAFacturar = (int.Parse(txtIDClienteAFacturar.Text));
                    }
                    if (txtLongitud.Text.Trim().Length > 0)
                        LongitudAux = NumeroSQL(txtLongitud.Text);
                    if (txtAlto.Text.Trim().Length > 0)
                        AltoAux = NumeroSQL(txtAlto.Text);
                    if (txtAncho.Text.Trim().Length > 0)
                        AnchoAux = NumeroSQL(txtAncho.Text);
                    // Unit, pieces (0 when empty), billing client, start time, interior number and
                    // the three dimensions follow in this order.
                    strSQL = strSQL + "," + cboUnidadMedidas.SelectedValue + "," + PiezasAux + "," + IDClienteAFacturar + ",'";
                    strSQL = strSQL + EscapaSQL(txtHoraIncioCompromiso.Text) + "'," + NumeroInterior;
                    strSQL = strSQL + "," + LongitudAux + "," + AltoAux + "," + AnchoAux;
                    // Procedure 16 with exactly one selected ticket counts that ticket's
                    // exit-order lines whose product is RECOLECTABLE. For entity 173, with a new
                    // order and a count above zero, a follow-up pickup statement is handed to
                    // GuardaOrdenDistribucion.
                    if (cmbProcedimiento.SelectedValue == "16")
                    {
                        if (lstTicketsSeleccionados.Items.Count == 1)
                        {
                            oPers.Sentencia = "select count(*) from " + Session["sBase"].ToString() + "..ordensalidadetalle osd";
                            oPers.Sentencia = oPers.Sentencia + " inner join " + Session["sBase"].ToString() + "..ordensalida osa on osd.id_ordensalida = osa.id_ordensalida";
                            oPers.Sentencia = oPers.Sentencia + " inner join " + Session["sBase"].ToString() + "..producto p on p.producto=osd.producto";
                            oPers.Sentencia = oPers.Sentencia + " where id_incidencia=" + NumeroSQL(lstTicketsSeleccionados.Items[0].Text) + " and p.subcollection='RECOLECTABLE'";
                            System.Data.DataSet ds = oPers.BuscaInfo();
                            if (Session["Entidad"].ToString() == "173")
                            {
                                if ((int)ds.Tables[0].Rows[0][0] > 0 && Ed_Orden.Text.Trim().Length == 0)
                                {
                                    GeneraOrdenRecoleccionSalida = GeneraSentenciaOrdenDistribucionRecoleccion();
                                }

                            }

                        }
                    }

                    // Closing arguments: order text, responsible company, origin and destination
                    // states, billing service type and cedis.
                    strSQL = strSQL + ",'" + EscapaSQL(TxtPedido.Text.ToString().Trim()) + "'," + cboEmpresaResponsable.SelectedItem.Value;
                    strSQL = strSQL + "," + cmbEstadoOrigen.SelectedValue + "," + cmbEstadoDestino.SelectedValue + "," + cboTipoServicioFacturacion.SelectedValue + "," + ddlCedis.SelectedValue + " ";
                    oPers.Sentencia = strSQL;
                    // Sends the built call together with the additional-services grid. Err
                    // receives any error text, and result is treated below as the success flag.
                    bool result = oPers.GuardaOrdenDistribucion(grdServiciosAdicionales, Session["entidad"].ToString(), ref Err, this, GeneraOrdenRecoleccionSalida, EnviarNotificacionGalrolor, accion);
                    // Entity 173 gets a second update of contacts, guide, zone, Long Distance
                    // data, carrier, weight and call-center contact. It is keyed by the incidence
                    // returned from the save, and the services grid is then saved again.
                    if (Session["Entidad"].ToString().Equals("173") && result)
                    {
                        string aux1 = ed_ContactoDestino.Text.Trim();
                        // The destination contact is limited to 50 characters and is upper-cased
                        // only when it gets cut.
                        if (aux1.Length > 50)
                            aux1 = aux1.ToUpper().Substring(0, 50);
                        oPers.Sentencia = "update ordendistribucion set Odi_ContactoOrigen=' " + EscapaSQL(ed_Contacto.Text.Trim()) +
                                          "', Odi_ContactoDestino='" + EscapaSQL(aux1) + "',Odi_Guia='" + EscapaSQL(ed_Guia.Text.Trim()) + "'";
                        oPers.Sentencia = oPers.Sentencia + ",Id_ZonaEntrega=" + NumeroSQL(txtZonaDestino.Text);
                        oPers.Sentencia = oPers.Sentencia + ",odi_KilometrajeLongDistance='" + EscapaSQL(txtKmLongDistance.Text.Trim()) +
                            "',odi_AutorizacionLongDistance='" + EscapaSQL(txtAutorizaLongDistance.Text.Trim()) + "'";

                        oPers.Sentencia = oPers.Sentencia + ",odi_FechaAutorizaLongDistance=getdate()"+",id_Carrier=" + cboTransporte.SelectedItem.Value;
                        oPers.Sentencia = oPers.Sentencia + ",odi_peso=" + NumeroSQL(txtPeso.Text) + ", odi_ContactoCallCenter=" +  cboContactoCallCenter.SelectedValue.ToString();

                            
                        oPers.Sentencia = oPers.Sentencia + " where Id_Incidencia=" + oPers.Incidencia;
                        Err = "";
                        r = oPers.EjecutaSQL(ref Err);
                        oPers.GuardaServiciosAdicionales(grdServiciosAdicionales, Session["Entidad"].ToString());
                        // For procedures 18, 22 and 23, the Long Distance notice goes out only
                        // when a kilometre value is entered and differs from lblKmLDD. Re-saving
                        // an unchanged distance therefore sends nothing.
                        if (lblIdProcedimiento.Text.Trim() =="18" || lblIdProcedimiento.Text.Trim() =="22" || lblIdProcedimiento.Text.Trim() =="23")
                        {
                            if (txtKmLongDistance.Text.Trim().Length > 0 && Session["Entidad"].ToString() == "173")
                            {
                                if (lblKmLDD.Text.Trim() != txtKmLongDistance.Text.Trim() && txtKmLongDistance.Text.Trim().Length > 0)
                                    EnviaNotificacionLDD(false, false);
                            }

                        }


                    }

                    // The error message appears only when Err has text and result is false; any
                    // other outcome takes the success path.
                    if (Err.Trim().Length != 0 && !result)
                    {
                        oPers.ShowMessage(oMensajes.Aviso("err_DataSaving", CBO_Mensajes) + "\\nMotivo: " + Err, this);

                    }
                    else
                    {
                        // Ticket links are rebuilt. Exit orders pointing at the ticket in
                        // txtTicket are cleared first, then each selected ticket is pointed at the
                        // saved incidence, so a deselected ticket loses its link.
                        if (oPers.Incidencia.Trim().Length > 0)
                        {
                            if (txtTicket.Text.Trim().Length > 0)
                            {
                                oPers.Sentencia = "update " + Session["sBase"].ToString() + "..ordensalida set ID_IncidenciaOrdenDistribucion =null where ID_IncidenciaOrdenDistribucion=" + NumeroSQL(txtTicket.Text);
                                oPers.EjecutaSQL(ref Err);
                            }
                            for (int i = 0; i < lstTicketsSeleccionados.Items.Count; i++)
                            {
                                oPers.Sentencia = "update " + Session["sBase"].ToString() + "..ordensalida set ID_IncidenciaOrdenDistribucion =" + oPers.Incidencia
                                                  + " where id_incidencia=" + NumeroSQL(lstTicketsSeleccionados.Items[i].Value.ToString());
                                oPers.EjecutaSQL(ref Err);
                            }
                        }
                        // Session keys are case-insensitive, so SBase reads the same entry as
                        // sBase. GlAlmacen is tested as a substring, so any text containing 8, 9
                        // or 10 (18, for example) triggers the missing-guide warning for that
                        // base.
                        if (Session["SBase"].ToString() == "FH_GALROLOR" && (Session["GlAlmacen"].ToString().IndexOf('8') >= 0 ||
                            Session["GlAlmacen"].ToString().IndexOf('9') >= 0 || Session["GlAlmacen"].ToString().IndexOf("10") >= 0) && ed_Guia.Text.Trim().Length == 0)
                        {
                            oPers.ShowMessage("Se guardo la Orden, pero la guia no fue capturada", this);
                        }
                        else
                        {

                            oPers.ShowMessage(oMensajes.Aviso("err_Guardados", CBO_Mensajes), this);
                        }
                    }
                    // Clears the staged statement and sets TerminarTran on the helper once the
                    // save attempt is over.
                    oPers.Sentencia = "";
                    oPers.TerminarTran = true;
                }
                else
                {
                    // Closed-order branch: only descriptive columns change, matched on both the
                    // order number and the ticket in txtTicket. Entity 173 also updates zone, Long
                    // Distance data, carrier and send mode, adding weight and call-center contact
                    // only for persona 248. Entity 268 may also change the guide.
                    if (Session["Entidad"].ToString().Equals("173"))
                    {
                        oPers.Sentencia = "update ordendistribucion set Odi_ContactoOrigen=' " + EscapaSQL(ed_Contacto.Text.Trim()) + "', Odi_ContactoDestino='" + EscapaSQL(ed_ContactoDestino.Text.Trim().ToUpper()) + "',Odi_Guia='" + EscapaSQL(ed_Guia.Text.Trim()) +"'";
                        oPers.Sentencia = oPers.Sentencia + ",Id_ZonaEntrega=" + NumeroSQL(txtZonaDestino.Text);
                        oPers.Sentencia = oPers.Sentencia + ",odi_KilometrajeLongDistance='" + EscapaSQL(txtKmLongDistance.Text.Trim()) +
                        "',odi_AutorizacionLongDistance='" + EscapaSQL(txtAutorizaLongDistance.Text.Trim()) + "'";


                        oPers.Sentencia = oPers.Sentencia + ",odi_FechaAutorizaLongDistance=getdate()" + ",id_Carrier=" +
                            cboTransporte.SelectedItem.Value + ",odi_ModoEnvio=" + cmbTipoServII.SelectedValue;
                        if (Session["id_Persona"].ToString() == "248")
                        {
                            oPers.Sentencia = oPers.Sentencia + ",odi_peso=" + NumeroSQL(txtPeso.Text) + ", odi_ContactoCallCenter=" + cboContactoCallCenter.SelectedValue.ToString();

                        }
                        oPers.Sentencia = oPers.Sentencia + " where Odi_Orden='" + EscapaSQL(Ed_Orden.Text.Trim()) + "' and Id_Incidencia=" + NumeroSQL(txtTicket.Text.Trim());
                 
                    }
                    else
                    {
                        oPers.Sentencia = "update ordendistribucion set Odi_ContactoOrigen=' " + EscapaSQL(ed_Contacto.Text.Trim()) + "', Odi_ContactoDestino='" + EscapaSQL(ed_ContactoDestino.Text.Trim().ToUpper()) + "'";
                        if (Session["Entidad"].ToString().Trim() == "268")
                            oPers.Sentencia = oPers.Sentencia + " , odi_guia='" + EscapaSQL(ed_Guia.Text.ToUpper().Trim())  + "'"; 
                        oPers.Sentencia = oPers.Sentencia + " where Odi_Orden='" + EscapaSQL(Ed_Orden.Text.Trim()) + "' and Id_Incidencia=" + NumeroSQL(txtTicket.Text.Trim());

                    }
                    Err = "";
                    int r = oPers.EjecutaSQL(ref Err);
                    // When at least one row changed, the order's id is read back into
                    // oPers.OrdenDistribucion before the services grid is saved. Rows[0] requires
                    // the order number to exist in fhl..ordendistribucion.
                    if (r > 0)
                    {
                        oPers.Sentencia = "select Id_OrdenDistribucion from fhl..ordendistribucion where odi_orden='" + EscapaSQL(Ed_Orden.Text) + "'";
                        System.Data.DataSet ds = oPers.BuscaInfo();
                        oPers.OrdenDistribucion = double.Parse(ds.Tables[0].Rows[0]["Id_OrdenDistribucion"].ToString());
                        ds = null;
                        if (oPers.GuardaServiciosAdicionales(grdServiciosAdicionales, Session["Entidad"].ToString()))
                        {
                            // In this branch the notice depends on persona 248 and an entered
                            // distance, with no comparison to the previous kilometre value.
                            if (Session["Id_persona"].ToString()=="248" )
                            {
                                if (lblIdProcedimiento.Text.Trim() =="18" || lblIdProcedimiento.Text.Trim() =="22" || lblIdProcedimiento.Text.Trim() =="23")
                                {
                                    if (txtKmLongDistance.Text.Trim().Length > 0 && Session["Entidad"].ToString() == "173")
                                    {
                                        if (txtKmLongDistance.Text.Trim().Length > 0)
                                            EnviaNotificacionLDD(false, false);
                                    }
                                }

                            }
                            if (Session["SBase"].ToString() == "FH_GALROLOR" && (Session["GlAlmacen"].ToString().IndexOf('8') >= 0 || Session["GlAlmacen"].ToString().IndexOf('9') >= 0 || Session["GlAlmacen"].ToString().IndexOf("10") >= 0) && ed_Guia.Text.Trim().Length == 0)
                            {
                                oPers.ShowMessage("Se guardo la Orden, pero la guia no fue capturada", this);
                            }
                            else
                            {
                                oPers.ShowMessage(oMensajes.Aviso("Err_Actuali", CBO_Mensajes), this);
                            }
                        }
                        else
                            oPers.ShowMessage(oMensajes.Aviso("Err_NoActuali", CBO_Mensajes), this);
                    }
                    else
                        oPers.ShowMessage(oMensajes.Aviso("Err_NoActuali", CBO_Mensajes), this);
                }
            }

        }
        /// <summary>
        /// Save button that passes true as EnviarNotificacionGalrolor.
        /// </summary>
        private void imgGuarda_Click(object sender, ImageClickEventArgs e)
        {
            GuardaDistribucion(true);
        }

        /// <summary>
        /// Runs the same save with the notification flag off.
        /// </summary>
        protected void imgGuardaSinNotificar_Click(object sender, ImageClickEventArgs e)
        {
            GuardaDistribucion(false);
        }

        /// <summary>
        /// Sentencia que GuardaOrdenDistribucion corre ya creada la orden (@id_incidencia es el ticket nuevo):
        /// genera la recoleccion de los productos RECOLECTABLE del ticket de salida.
        /// </summary>
        private string GeneraSentenciaOrdenDistribucionRecoleccion()
        {
            return "exec fhl..sp_WebOrdenDistribucionRecoleccion @id_incidencia," + NumeroSQL(lstTicketsSeleccionados.Items[0].Value)
                + ",'" + EscapaSQL(Session["sBase"].ToString().Trim()) + "'";
        }

        /// <summary>
        /// Avisa por correo el kilometraje de Long Distance Drive capturado, como FH_AutorizaLDD: a los correos
        /// de notificacion, o de confirmacion con NotificarCALRANEX; Paso se acepta por igual.
        /// </summary>
        private void EnviaNotificacionLDD(bool NotificarCALRANEX, bool Paso)
        {
            // Uses the incidence from the last save, falling back to the ticket box when there is
            // none.
            string Ticket = oPers.Incidencia.Trim().Length > 0 ? oPers.Incidencia.Trim() : txtTicket.Text.Trim();
            string Para = "";
            // Recipients are read from FH_GESTION on the helper's server, with login values from
            // app settings and query parameters for the key and entity. Each matching row adds one
            // address to a comma-separated list.
            using (System.Data.SqlClient.SqlConnection cnx = new System.Data.SqlClient.SqlConnection("server='" + oPers.Servidor + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='FH_GESTION'"))
            {
                System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand("select pag_valor from fh_gestionparametro where pag_parametro=@Parametro and id_persona=@Entidad", cnx);
                cmd.Parameters.AddWithValue("@Parametro", NotificarCALRANEX ? "ID_b2b_correosLDDConfirmacion" : "ID_b2b_correosLDDNotificacion");
                cmd.Parameters.AddWithValue("@Entidad", Session["Entidad"].ToString());
                cnx.Open();
                using (System.Data.IDataReader dr = cmd.ExecuteReader())
                    while (dr.Read())
                        Para += (Para.Length > 0 ? "," : "") + dr[0].ToString().Trim();
            }
            // No configured recipients means no mail and no message to the user.
            if (Para.Length == 0)
                return;

            // Sender, SMTP server, credentials and port all come from the first row of this
            // procedure's result.
            oPers.Sentencia = "EXec FH_GESTION..sp_FHL_ParametrosCorreo";
            DataTable oParametros = oPers.BuscaInfo().Tables[0];
            // User-entered values are HTML-encoded because the body is sent as HTML.
            string Texto = "Ticket: " + Server.HtmlEncode(Ticket) + "<br>Distancia: " + Server.HtmlEncode(txtKmLongDistance.Text.Trim())
                + " Km<br>Autorizado por: " + Server.HtmlEncode(txtAutorizaLongDistance.Text.Trim());
            System.Net.Mail.MailMessage mail = new System.Net.Mail.MailMessage(oParametros.Rows[0]["Usuario"].ToString().Trim(), Para,
                "Administrador de servicios FHL.  " + Session["sBase"].ToString().Trim() + "  Ticket " + Ticket + " Notificacion de Long Distance Drive", Texto);
            mail.IsBodyHtml = true;
            System.Net.Mail.SmtpClient mailClient = new System.Net.Mail.SmtpClient(oParametros.Rows[0]["Servidor"].ToString().Trim());
            mailClient.Credentials = new System.Net.NetworkCredential(oParametros.Rows[0]["Usuario"].ToString().Trim(), oParametros.Rows[0]["Password"].ToString().Trim());
            mailClient.Port = int.Parse(oParametros.Rows[0]["PuertoSMTP"].ToString());
            // A send failure is shown to the user instead of being thrown, so the save that called
            // this still finishes its own messages.
            try
            {
                mailClient.Send(mail);
            }
            catch (Exception ex)
            {
                oPers.ShowMessage("No se logro enviar el correo:\n" + Server.HtmlEncode(ex.Message), this);
            }
        }

        /// <summary>
        /// Fills the responsible-company list from the cliente table of the session base, then
        /// appends a Seleccione... item with value -1. ClearSelection runs before the add, so the
        /// appended item is the one left selected.
        /// </summary>
        private void CargaEmpresaResponsables()
        {
            oPers.Sentencia = "select cliente, RazonSocial from cliente";
            oPers.DataBase = Session["sBase"].ToString();
            System.Data.DataSet ds = oPers.BuscaInfo();
            cboEmpresaResponsable.DataSource = ds;
            cboEmpresaResponsable.DataTextField = "RazonSocial";
            cboEmpresaResponsable.DataValueField = "cliente";
            cboEmpresaResponsable.DataBind();
            ListItem item = new ListItem();
            item.Text = "Seleccione...";
            item.Value = "-1";
            item.Selected = true;
            cboEmpresaResponsable.ClearSelection();
            cboEmpresaResponsable.Items.Add(item);
            
                
        }
        /// <summary>
        /// Opens the distribution billing page for the current ticket, passed in Session under the
        /// key Ticket. With no ticket, it shows a message and stays on the page.
        /// </summary>
        protected void imgRegistroTarifaFacDist_Click(object sender, ImageClickEventArgs e)
        {
            if (txtTicket.Text.Trim() == "")
            {
                oPers.ShowMessage("Para entrar a esta opcion debe de existir un ticket", this);
                return;
            }
            Session.Add("Ticket", txtTicket.Text.Trim());
            Response.Redirect("FH_Fac_DistribucionCabEdit.aspx");
        }
        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted SQL literal: it's becomes
        /// it''s. Null passes through unchanged.
        /// </summary>
        private string EscapaSQL(string valor)
        {
            if (valor == null)
                return valor;
            return valor.Replace("'", "''");
        }
        /// <summary>
        /// Returns the text unchanged when it is empty or parses as an invariant-culture decimal
        /// with Float style (sign, point, exponent). So 12.5 and 1e3 pass while 12,5 throws
        /// FormatException. While the procedure call is being built, that exception stops the save
        /// before anything is sent.
        /// </summary>
        private string NumeroSQL(string valor)
        {
            decimal numero;
            if (valor == null || valor.Trim().Length == 0 ||
                decimal.TryParse(valor, NumberStyles.Float, CultureInfo.InvariantCulture, out numero))
                return valor;
            throw new FormatException("Valor numerico invalido: " + valor);
        }


        #endregion
    }
}
