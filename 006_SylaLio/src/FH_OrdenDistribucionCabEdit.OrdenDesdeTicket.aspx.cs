/*
 * Loads and manages the header of a distribution order from support tickets, and turns capture
 * controls on or off by carrier and by session values. imgAgregaTicket_Click checks each typed
 * ticket with ValidaTicket and adds it to lstTicketsSeleccionados. When the list is empty, the
 * first ticket also goes through OrdenDesdeTicket, which queries the outbound-order tables through
 * oPers and fills the destination, date, quantity and origin controls. imgRetiraTicket_Click
 * removes the selected tickets, and once none remain it clears and unlocks what OrdenDesdeTicket
 * filled. Session keys such as sBase, Entidad, id_persona, EsDireccionConfirmada, TicketsEntrada
 * and TicketsSalida are read and written across these handlers.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;


namespace SylaLio
{
    public partial class FH_OrdenDistribucionCabEdit : System.Web.UI.Page
    {
        /// <summary>
        /// Fills the order header from one ticket, reading only the first row of the joined query.
        /// Before any check it drops EsDireccionConfirmada from the session and hides cmbTicket, so
        /// even a rejected ticket leaves those two cleared. It then returns without filling
        /// anything when the trimmed ticket is not a long, or when the entity database named in
        /// lblEntidad has no salida rows for it.
        /// </summary>
        private void OrdenDesdeTicket(string sTicket)
        {

            string sValida = "";


            // Dropped first so a confirmation left by an earlier ticket never survives; it is
            // added back only when the order query returns a row.
            Session.Remove("EsDireccionConfirmada");
            
            cmbTicket.ClearSelection();
            cmbTicket.Visible = false;

            long iTicket;
            // Null or non-numeric text ends here with nothing filled: " 1234 " passes after
            // trimming, while "12a" returns.
            if (sTicket == null || !long.TryParse(sTicket.Trim(), out iTicket))
                return;

            // The result is used below only to choose which expression supplies the delivery date.
            sValida = ValidaTicket(sTicket);
            
            oPers.Sentencia = "Select * from " + lblEntidad.Text.Trim() +  "..salida with (nolock) where id_incidencia=" + sTicket;
            DataSet oDataV = oPers.BuscaInfo();

            // With no salida rows, the user is told that no inventory was affected for the ticket,
            // and no field is touched.
            if (oDataV.Tables[0].Rows.Count == 0)
            {
                oPers.ShowMessage("No se ha afectado inventario de este ticket " + sTicket, this);
                return;
            }

            // DireccionConfimada takes os.entregalugar only when both the confirmed place and the
            // warehouse cliente are null, and otherwise the confirmed id. EsDireccionConfirmada
            // joins both ids as "place|confirmed" with 0 for nulls, e.g. entregalugar 15 and no
            // confirmation give "15|0".
            oPers.Sentencia = "select el.calle, el.cp, el.colonia, el.estado,el.Contacto ContactoEL, ";
            oPers.Sentencia += " case when os.id_entregalugarconfirmado  is null and a.cliente is null then os.entregalugar else os.id_entregalugarconfirmado end DireccionConfimada,";
            oPers.Sentencia += " rtrim(convert(char(10),isnull(os.entregalugar,0)))+'|' + rtrim(convert(char(10),";
            oPers.Sentencia += " isnull(os.id_entregalugarconfirmado,0))) EsDireccionConfirmada,";



            // Only when ValidaTicket returned "9" and the session base is that one named base is
            // Osa_FechaSolEntrega passed through that base's Calendario_CalculaProximoDiaLaboral
            // function. In every other case the stored value is used as is.
            if (sValida == "9" && Session["sBase"].ToString() == "FH_VIASTARA")
            {
                oPers.Sentencia += " case when el.foraneolocal=0 then 'Local' else 'Foraneo' end LocalForaneo,el.zona ," + Session["sBase"].ToString().Trim() + ".dbo.Calendario_CalculaProximoDiaLaboral(Osa_FechaSolEntrega) Osa_FechaSolEntrega, ID_Cliente,"; 
            }
            else
            {
                oPers.Sentencia += " case when el.foraneolocal=0 then 'Local' else 'Foraneo' end LocalForaneo,el.zona ,Osa_FechaSolEntrega, ID_Cliente,";
            }
            oPers.Sentencia += " RazonSocial, os.Almacen,  os.id_procedimiento, pro_Nombre, ZonaExtendida, inc_identificador, ";
            // Piezas sums osd_cantidad over every detail row of every ordensalida for the ticket,
            // read from the session base rather than the lblEntidad one. It is null when there are
            // no detail rows.
            oPers.Sentencia += " (select sum(osd_cantidad) from " + Session["sbase"].ToString() + "..ordensalidadetalle with (nolock) where id_ordensalida in ";
            oPers.Sentencia += " (select id_ordensalida from " + Session["sbase"].ToString() + "..ordensalida with (nolock) where  id_incidencia=" + sTicket + ")) Piezas,os.entregalugar EntregaLugarDestino";
            oPers.Sentencia += " from " + lblEntidad.Text + "..ordensalida os with (nolock)";
            oPers.Sentencia += " inner join " + lblEntidad.Text + "..almacen a with (nolock) on a.almacen=os.almacen";
            oPers.Sentencia += " inner join " + lblEntidad.Text + "..cliente c with (nolock) on c.cliente=os.id_cliente";
            oPers.Sentencia += " inner join " + lblEntidad.Text + "..entregalugar el with (nolock) on os.entregalugar=el.entregalugar and el.cliente=os.id_cliente";
            oPers.Sentencia += " inner join FH_GESTION..FH_procedimiento p with (nolock) on p.id_procedimiento=os.id_procedimiento";
            oPers.Sentencia += " inner join fh_Gestion..fh_incidencia i with (nolock) on i.id_incidencia=os.id_incidencia";
            // ZonaExtendida is 1 only when the postal-code row has cod_830, cod_11, cod_14 and
            // cod_24 all 0 and cod_2d equal to 1. Codes are compared as integers, so "01234"
            // matches "1234". The left join leaves the column null when no postal row matches.
            oPers.Sentencia += " Left outer join (select cod_cp,case when cod_830=0 and cod_11=0 and cod_14=0 and cod_24=0 and cod_2d=1 then 1 else 0 end ZonaExtendida  from codigopostal) tt  on convert(int,tt.cod_cp)=convert(int,el.cp)";
            oPers.Sentencia += " where os.id_incidencia=" + sTicket;
            DataSet oDat = oPers.BuscaInfo();
            // If the inner joins drop every row, for example because the client or delivery place
            // is missing, the fields keep their previous contents and no message is shown.
            if(oDat.Tables[0].Rows.Count>0)
            {
                // Osa_FechaSolEntrega must hold a parseable date. Hours and minutes are each
                // padded to two digits, so 9:03 becomes "09:03" and 14:05 becomes "14:05".
                dtpFechaEntrega.Text=  DateTime.Parse(oDat.Tables[0].Rows[0]["Osa_FechaSolEntrega"].ToString()).ToShortDateString();

                string sHora = DateTime.Parse(oDat.Tables[0].Rows[0]["Osa_FechaSolEntrega"].ToString()).TimeOfDay.Hours.ToString().PadLeft(2, '0') + ":";
                sHora += DateTime.Parse(oDat.Tables[0].Rows[0]["Osa_FechaSolEntrega"].ToString()).TimeOfDay.Minutes.ToString().PadLeft(2, '0');

                txtHoraCita.Text = sHora;
                txtClienteDestino.Text = oDat.Tables[0].Rows[0]["RazonSocial"].ToString();
                ed_ContactoDestino.Text = oDat.Tables[0].Rows[0]["ContactoEL"].ToString();
                Session["AlmacenOS"] = oDat.Tables[0].Rows[0]["Almacen"].ToString();

                // The "place|confirmed" text is kept in the session for later steps of the page.
                Session.Add("EsDireccionConfirmada", oDat.Tables[0].Rows[0]["EsDireccionConfirmada"].ToString());
                
                if (oDat.Tables[0].Rows[0]["DireccionConfimada"].ToString().Trim() != "0")
                {
                    txtIdLugarEntregaDestino.Text = oDat.Tables[0].Rows[0]["DireccionConfimada"].ToString().Trim();
                }
                txtIdClienteDestino.Text = oDat.Tables[0].Rows[0]["ID_Cliente"].ToString();
                txtIdLugarEntregaDestino.Text = oDat.Tables[0].Rows[0]["EntregaLugarDestino"].ToString().Trim();
                txtCalleCteDestino.Text = oDat.Tables[0].Rows[0]["Calle"].ToString().Trim();
                // The street text also serves as the visible delivery-place text.
                txtLugarEntregaDestino.Text = oDat.Tables[0].Rows[0]["Calle"].ToString().Trim();
                txtColoniaCteDestino.Text = oDat.Tables[0].Rows[0]["Colonia"].ToString().Trim();
                txtCPDestino.Text = oDat.Tables[0].Rows[0]["cp"].ToString().Trim();
                txtEntidadDestino.Text = oDat.Tables[0].Rows[0]["estado"].ToString().Trim();
                txtLocaForaneoDest.Text = oDat.Tables[0].Rows[0]["LocalForaneo"].ToString().Trim();
                txtZonaDestino.Text = oDat.Tables[0].Rows[0]["zona"].ToString();
                txtReferencia.Text = oDat.Tables[0].Rows[0]["inc_identificador"].ToString().Trim();

                cmbTipoServII.ClearSelection();

                // With no detail rows, Piezas is null and the quantity defaults to 1.
                if (oDat.Tables[0].Rows[0]["piezas"] != DBNull.Value)
                {
                    txtCantidad.Text = oDat.Tables[0].Rows[0]["piezas"].ToString();
                }
                else
                    txtCantidad.Text = "1";

                lblIdProcedimiento.Text = oDat.Tables[0].Rows[0]["id_procedimiento"].ToString();

                // A missing procedure name falls back to "Origen", the same text
                // imgRetiraTicket_Click restores.
                if (oDat.Tables[0].Rows[0]["pro_Nombre"] != DBNull.Value)
                {
                    lblOrigen.Text = oDat.Tables[0].Rows[0]["pro_Nombre"].ToString().Trim();
                }
                else
                    lblOrigen.Text = "Origen";

                // The item is selected only if cmbTipoServII has an item with that exact text;
                // otherwise the selection stays cleared.
                if (oDat.Tables[0].Rows[0]["ZonaExtendida"] != DBNull.Value)
                {
                    if (int.Parse(oDat.Tables[0].Rows[0]["ZonaExtendida"].ToString()) == 1)
                    {
                        cmbTipoServII.ClearSelection();
                        ListItem oItem = cmbTipoServII.Items.FindByText("Zona Extendida");
                        if (oItem != null)
                            oItem.Selected = true;
                    }
                }

                // The service date stays locked while a ticket is loaded; imgRetiraTicket_Click
                // unlocks it once the list empties.
                dtpFechaServicio.Enabled = false;
                dtpFechaServicio.ReadOnly = true;

                // && binds tighter than ||, so this reads (user "25" and the first named base) or
                // the second named base. In the second base the destination controls unlock for
                // every user.
                if (Session["id_persona"].ToString().Trim() == "25" && Session["sBase"].ToString().ToUpper() == "FH_VIASTARA" || Session["sBase"].ToString().ToUpper() == "FH_CRODA")
                {
                    imgBuscaClienteDestino.Enabled = true;
                    imgBuscaLugarEntregaDestino.Enabled = true;
                    txtIdClienteDestino.Enabled = true;
                    txtClienteDestino.Enabled = true;
                    txtLugarEntregaDestino.Enabled = true;
                    txtIdLugarEntregaDestino.Enabled = true;
                    cmbClienteDestino.Enabled = true;
                    cmbLugarEntregaDestino.Enabled = true;
                }
                else
                {
                    imgBuscaClienteDestino.Enabled = false;
                    imgBuscaLugarEntregaDestino.Enabled = false;
                    txtIdClienteDestino.Enabled = false;
                    txtClienteDestino.Enabled = false;
                    txtLugarEntregaDestino.Enabled = false;
                    txtIdLugarEntregaDestino.Enabled = false;
                    cmbClienteDestino.Enabled = false;
                    cmbLugarEntregaDestino.Enabled = false;
                }
                // The appointment time and delivery date stay locked in every branch because they
                // come from the order.
                txtHoraCita.Enabled = false;
                dtpFechaEntrega.Enabled = false;

                // Runs after the enabling above, with the session role, entity and person id, so
                // anything it sets on the page lands on top of those states.
                oPersWeb.PermisosxPersona(this, Session["sRol"].ToString(), Session["Entidad"].ToString(), Session["Id_persona"].ToString());

                // In this base, the ticket checked against b2b_3b11cab is picked again. It is
                // txtTicket when no tickets are selected, and otherwise the first selected ticket.
                // When both are empty, the argument is kept.
                if (Session["sBase"].ToString().Trim() == "FH_CALRANEX")
                {
                    if (txtTicket.Text.Trim().Length > 0 && lstTicketsSeleccionados.Items.Count == 0)
                    {
                        sTicket = txtTicket.Text.Trim();
                    }
                    else if (txtTicket.Text.Trim().Length > 0 && lstTicketsSeleccionados.Items.Count > 0)
                    {
                        sTicket = lstTicketsSeleccionados.Items[0].Text;
                    }
                    else if (txtTicket.Text.Trim().Length == 0 && lstTicketsSeleccionados.Items.Count > 0)
                    {
                        sTicket = lstTicketsSeleccionados.Items[0].Text;
                    }
                    
                    // Parsed again because sTicket may now come from txtTicket or from the list
                    // instead of the argument.
                    if (sTicket.Trim().Length > 0 && long.TryParse(sTicket.Trim(), out iTicket))
                    {
                        oPers.Sentencia = "select * from " + Session["sBase"].ToString() + "..b2b_3b11cab where id_incidencia=" + sTicket;
                        oDat = oPers.BuscaInfo();
                        // Both sides of the id list are wrapped in commas so that an id matches
                        // whole: ",28," is not found inside ",280,". The contact and delivery
                        // place lock only when a b2b_3b11cab row exists and the user id is in the
                        // list.
                        if (oDat.Tables[0].Rows.Count == 0 || ",185,279,280,281,".IndexOf("," + Session["id_Persona"].ToString() + ",") < 0)
                        {
                            ed_ContactoDestino.Enabled = true;
                            cmbLugarEntregaDestino.Enabled = true;
                        }
                        else
                        {
                            ed_ContactoDestino.Enabled = false;
                            cmbLugarEntregaDestino.Enabled = false;
                        }
                    }
                    else
                    {
                        ed_ContactoDestino.Enabled = true;
                        cmbLugarEntregaDestino.Enabled = true;
                    }
                }

                // In this base the guide number becomes writable, limited to 30 characters.
                if (Session["sBase"].ToString().Trim() == "FH_OCE")
                {
                    ed_Guia.ReadOnly = false;
                    ed_Guia.MaxLength = 30;
                }
            }

        
        }

        /// <summary>
        /// Rebuilds the text of a cboSolicitud item from the current additional-service inputs as
        /// "id|name|quantity|amount|persons|observations". The item is removed, and the view
        /// refreshed through MuestraSolSeleccionada, only when that text matches an item exactly;
        /// any change in the inputs since the item was added leaves the list unchanged.
        /// </summary>
        private void imgEliminaServAd_Click(object sender, ImageClickEventArgs e)
        {
            string sValor = "";
            sValor = cboServicioAdicional.SelectedValue.Trim() + "|" + cboServicioAdicional.SelectedItem.Text.Trim() + "|" + txtCantidadServAd.Text + "|" + string.Format(txtMonto.Text, "#####.###0") + "|"; 
            sValor += txtNoPersonas.Text + "|" + lblObservaciones.Text;
            ListItem oItem = cboSolicitud.Items.FindByText(sValor);

            if (oItem != null)
            {
                cboSolicitud.Items.Remove(oItem);
                MuestraSolSeleccionada();
            }
        }

        protected void cboServicioAdicional_SelectedIndexChanged(object sender, EventArgs e)
        {

            // Index 0 is skipped; only a later item prepares the capture fields.
            if (cboServicioAdicional.SelectedIndex > 0)
            {
                HabilitaCapturaServAd();
                
            }
        }

        /// <summary>
        /// Looks up the chosen additional service and clears the amount, persons and quantity
        /// inputs. The amount and persons inputs become read-only when their flag renders as
        /// "False", which is how a false bit column prints. A non-numeric value or a missing row
        /// returns with the inputs unchanged.
        /// </summary>
        private void HabilitaCapturaServAd()
        {
            long iServicioAdicional;
            if (!long.TryParse(cboServicioAdicional.SelectedValue.Trim(), out iServicioAdicional))
                return;

            oPers.Sentencia = "select * from ServiciosAdicionales with (nolock) where id_servicioadicional=" + iServicioAdicional.ToString();
            DataSet oData = oPers.BuscaInfo();
            if (oData.Tables[0].Rows.Count > 0)
            {
                txtMonto.Text = "";
                txtNoPersonas.Text = "";
                txtCantidadServAd.Text = "";
                txtMonto.ReadOnly = oData.Tables[0].Rows[0]["sa_pidemonto"].ToString() == "False";
                txtNoPersonas.ReadOnly = oData.Tables[0].Rows[0]["sa_pidepersonas"].ToString() == "False";
            }
        }

        protected void cmbTipoEnvio_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 1 disables the guide field; every other index enables it.
            if (cmbTipoEnvio.SelectedIndex == 1)
                ed_Guia.Enabled = false;
            else
                ed_Guia.Enabled = true;
        }

        private void imgMuestraTickets_Click(object sender, ImageClickEventArgs e)
        {
            // The Origen session value is written before the popup opens, so the page opened in
            // the new window can read it. Because the script block is keyed "Onclick", it is
            // registered at most once per request.
            Session.Add("Origen", "Ordensalida");
            string sWin = "<script LANGUAGE='JavaScript'>newwindow=window.open('fh_ordensalidacab.aspx','SalidaCab','height=560,width=850');</script>";
            this.Page.RegisterClientScriptBlock("Onclick", sWin);

        }


        protected void cboTipoServicio_SelectedIndexChanged(object sender, EventArgs e)
        {
         
            }

        #region "Metodosde recepcion de SA"

        private void imgRefresh_Click(object sender, ImageClickEventArgs e)
        {

        }

        private void imgActualiza_Click(object sender, ImageClickEventArgs e)
        {
           

        
        }

        #endregion
        protected void chkMayorista_CheckedChanged(object sender, EventArgs e)
        {
            // Checking one box unchecks the other, but unchecking never checks the other, so both
            // can end up unchecked.
            if (chkMayorista.Checked)
            {
                chkMinorista.Checked = false;
            }
        }

        protected void chkMinorista_CheckedChanged(object sender, EventArgs e)
        {
            if (chkMinorista.Checked)
            {
                chkMayorista.Checked = false;
            }
        }
        /// <summary>
        /// Returns true when float.Parse accepts the text under the current culture. For example
        /// "12.5" and "1e3" pass, while null, "" and "abc" throw inside the try and give false.
        /// </summary>
        private static bool EsNumerico(string Valor)
        {
            float iValor=0;
            bool bResultado=false;
            try
            {
                iValor=float.Parse(Valor);
                bResultado=true;
            }
            catch
            {
                bResultado=false;
            }
            return bResultado;
        }

        /// <summary>
        /// Acts only for entity "173" with transport value "7"; every other combination just shows
        /// the invalid-procedure message.
        /// </summary>
        protected void cboTransporte_SelectedIndexChanged(object sender, EventArgs e)
        {
            
          
                if (Session["Entidad"].ToString() == "173" && cboTransporte.SelectedValue.ToString() == "7" && (lblIdProcedimiento.Text != "19" || lblIdProcedimiento.Text != "20"))
                {

                    // For the three listed carrier names, the guide becomes writable only if it is
                    // already enabled. Any other carrier resets cmbEstatus to index 1 and, unless
                    // the entity is "268", empties and locks the guide.
                    if (cboTransporte.SelectedItem.Text.Trim() == "DHL" || cboTransporte.SelectedItem.Text.Trim() == "ESTAFETA" || cboTransporte.SelectedItem.Text.Trim() == "MULTIPACK")
                    {
                        if (ed_Guia.Enabled)
                            ed_Guia.ReadOnly = false;
                    }
                    else
                    {
                       
                        cmbEstatus.ClearSelection();
                        cmbEstatus.SelectedIndex = 1; 

                        if (Session["Entidad"].ToString().Trim() == "268")
                        {
                            ed_Guia.ReadOnly = false;
                            ed_Guia.MaxLength = 30;
                        }
                        else
                        {
                            ed_Guia.Text = "";
                            ed_Guia.ReadOnly = true;
                        }
                    }



                    // Entity "268" ends with a writable guide of at most 30 characters, whichever
                    // carrier branch ran.
                    if (Session["Entidad"].ToString().Trim() == "268")
                    {
                        ed_Guia.ReadOnly = false;
                        ed_Guia.MaxLength = 30;
                    }


                }
                else
                {
                    oPers.ShowMessage("Procedimiento invalido para el carrier", this);
                }
        }

        protected void chkImportacion_CheckedChanged(object sender, EventArgs e)
        {
            // Checking import unchecks export and locks its amount at "0". Unchecking import does
            // not reopen txtExportacion.
            if (chkImportacion.Checked) {
                chkExportacion.Checked = false;
                txtExportacion.Text = "0";
                txtExportacion.ReadOnly = true;
            }
        }

        protected void chkExportacion_CheckedChanged(object sender, EventArgs e)
        {
            // Mirrors the import handler: checking export zeroes and locks the import amount and
            // leaves it locked afterwards.
            if (chkExportacion.Checked) {
                chkImportacion.Checked = false;
                txtImportacion.Text = "0";
                txtImportacion.ReadOnly = true;
            }
        }
        /// <summary>
        /// Enables a fixed set of header, carrier and load controls and makes the guide writable.
        /// The destination client and place lookups are left as they are.
        /// </summary>
        private void HabilitaCamposFHL()
        {
            cmbProcedimiento.Enabled = true;
      
            dtpFechaEntrega.Enabled = true;
            txtHoraCita.Enabled = true;
            txtHoraIncioCompromiso.Enabled = true;
            cmbEstatus.Enabled = true;
            chkMayorista.Enabled = true;
            chkMinorista.Enabled = true;
            txtClienteDestino.Enabled = true;
            ed_Contacto.Enabled = true;
            ed_ContactoDestino.Enabled = true;
            TxtPedido.Enabled = true;
            cboTipoServicio.Enabled = true;
            cboTransporte.Enabled = true;
            cboUnidadMedida.Enabled = true;
            txtCantidad.Enabled = true;
            txtPeso.Enabled = true;
            chkRestriccionCamion.Enabled = true;
            cmbTipoUnidad.Enabled = true;
            chkMatPeligroso.Enabled = true;
            ed_Guia.Enabled = true;
            chkImportacion.Enabled = true;
            chkExportacion.Enabled = true;
            cmbTipoEnvio.Enabled = true;
            ed_Guia.ReadOnly = false;

        }

        protected void cbotransporte_SelectedIndexChanged(object sender, EventArgs e)
        {

            // The procedure check runs only once a procedure is loaded. Entity "173" with
            // transport "7" and a procedure other than 15, 19 or 20 hides the save button and
            // stops; otherwise save becomes visible. With no procedure loaded, the save button
            // keeps its visibility.
            if (lblIdProcedimiento.Text.Trim().Length > 0)
            {
                if (Session["Entidad"].ToString() == "173" && cboTransporte.SelectedValue.ToString() == "7" && (lblIdProcedimiento.Text != "19" && lblIdProcedimiento.Text != "20" && lblIdProcedimiento.Text != "15"))
                {
                    imgGuarda.Visible = false;
                    oPers.ShowMessage("Procedimiento invalido para el carrier", this);
                    return;
                }
                else
                    imgGuarda.Visible = true;

            }

            // The three listed carrier names enable and unlock the guide. Any other carrier sets
            // cmbEstatus to index 1 and empties and locks the guide, except for entity "268",
            // which keeps it writable at 30 characters.
            if (cboTransporte.SelectedItem.Text.Trim() == "DHL" || cboTransporte.SelectedItem.Text.Trim() == "ESTAFETA" || cboTransporte.SelectedItem.Text.Trim() == "MULTIPACK")
            {
                ed_Guia.Enabled = true;
                ed_Guia.ReadOnly = false;
            }
            else
            {
                cmbEstatus.ClearSelection();
                cmbEstatus.SelectedIndex = 1;

                if (Session["Entidad"].ToString().Trim() == "268")
                {
                    ed_Guia.ReadOnly = false;
                    ed_Guia.MaxLength = 30;
                }
                else
                {
                    ed_Guia.Text = "";
                    ed_Guia.ReadOnly = true;
                }
            }


        }
        protected void cboTicket_SelectedIndexChanged(object sender, EventArgs e)
        {


        }
        protected void lstTickets_SelectedIndexChanged(object sender, EventArgs e)
        {


        }
        protected void imgAgregaTicket_Click(object sender, ImageClickEventArgs e)
        {
            string sMensaje = "Resultado de la Validacion";
            string sValida = "";
            int iIndex = 0;
            ListItem oItem=null;
            string[] sTickets;
            string sTicket;
            

            // The list path runs only when a comma appears after position 0. Text such as ",123"
            // goes to the single-ticket path as one string.
            if (txtIncidenciasSalida.Text.IndexOf(',') > 0)
            {
                sTickets=txtIncidenciasSalida.Text.Split(',');
                
                foreach (string st in sTickets)
                {
                    sTicket = st;

                    if (sTicket.Trim().Length == 0)
                        continue;

                    // Empty entries skip the iIndex increment, so this is the first non-empty
                    // entry. It loads the header before validation, and only when nothing was
                    // selected yet; e.g. "101,102" on an empty list loads from 101.
                    if ((iIndex == 0) && (lstTicketsSeleccionados.Items.Count == 0))//Solo considero el primer ticket capturado.
                        OrdenDesdeTicket(sTicket);


                    oItem = lstTicketsSeleccionados.Items.FindByText(sTicket);

                    if (oItem == null)//El Ticket no esta en la lista de seleccionados
                    {
                        // A non-empty result from ValidaTicket means the ticket exists; the same
                        // result picks the carriers in CargaTransporte.
                        sValida = ValidaTicket(sTicket);
                        if (sValida.Trim().Length > 0)//El ticket existe
                        {
                            oItem = new ListItem();
                            oItem.Value = sTicket;
                            oItem.Text = sTicket;
                            lstTicketsSeleccionados.Items.Add(oItem);
                            // Appends the text box as it stands, before this ticket is taken out
                            // of it.
                            Session["TicketsEntrada"] = Session["TicketsEntrada"] + "," + txtIncidenciasSalida.Text;

                            // The three replacements cover the ticket at the start ("101,"), after
                            // a comma (",102") or alone. For example "101,102" becomes "102" after
                            // 101 is added.
                            txtIncidenciasSalida.Text = txtIncidenciasSalida.Text.Replace(sTicket + ",", "");
                            txtIncidenciasSalida.Text = txtIncidenciasSalida.Text.Replace("," + sTicket, "");
                            txtIncidenciasSalida.Text = txtIncidenciasSalida.Text.Replace(sTicket, "");

                            CargaTransporte(sValida);

                        }
                        else
                        {
                            // The doubled backslash puts the two characters \ and n into the
                            // message rather than a newline.
                            sMensaje += "\\nEl Ticket " + sTicket + " No existe";
                        }
                    }
                    else
                    {
                        sMensaje += "\\nEl Ticket " + sTicket + " ya fue seleccionado";
                    }
                    oItem = null;
                    iIndex++;
                }
            }
            else
            {
                // In the single path, the whole text box is one ticket, and the header loads only
                // after validation passes and only while the list is empty.
                oItem = lstTicketsSeleccionados.Items.FindByText(txtIncidenciasSalida.Text);
                if (oItem == null)
                {

                    sValida = ValidaTicket(txtIncidenciasSalida.Text);
                    if (sValida.Trim().Length > 0)
                    {
                        if (lstTicketsSeleccionados.Items.Count == 0)
                            OrdenDesdeTicket(txtIncidenciasSalida.Text);

                        oItem = new ListItem();
                        oItem.Value = txtIncidenciasSalida.Text;
                        oItem.Text = txtIncidenciasSalida.Text;
                        lstTicketsSeleccionados.Items.Add(oItem);
                        txtIncidenciasSalida.Text = "";
                        Session["TicketsEntrada"] = Session["TicketsEntrada"] + "," + txtIncidenciasSalida.Text;

                        CargaTransporte(sValida);

                    }
                    else
                    {
                        sMensaje += "\\nEl Ticket " + txtIncidenciasSalida.Text + " No existe";
                    }

                }
                else
                {
                    sMensaje="\\nEl Ticket " + txtIncidenciasSalida.Text + " ya fue seleccionado";
                }
            }

            // A lone comma left over by the replacements is cleared.
            if (txtIncidenciasSalida.Text == ",")
                txtIncidenciasSalida.Text = "";
            // The message is shown only when some entry failed, because only failures change it
            // from the starting text.
            if (sMensaje != "Resultado de la Validacion")
                oPers.ShowMessage(sMensaje, this);
        }
        /// <summary>
        /// Removes every selected ticket from lstTicketsSeleccionados and strips each one from
        /// Session["TicketsSalida"]. The key is dropped once only "," remains.
        /// </summary>
        protected void imgRetiraTicket_Click(object sender, ImageClickEventArgs e)
        {
            string sSeleccionados = "";
            lstTickets.ClearSelection();

            for (int i = 0; i < lstTicketsSeleccionados.Items.Count; i++)
            {
                if (lstTicketsSeleccionados.Items[i].Selected)
                {
                    sSeleccionados += lstTicketsSeleccionados.Items[i].Value.ToString() + "|";
                }
            }

            // Values are gathered first and removed afterwards, so removing items does not shift
            // the indexes of the loop above. The trailing "|" leaves an empty last element, which
            // matches no item unless one has an empty value.
            string[] sTicket = sSeleccionados.Split('|');
            ListItem oItem=null;

            for (int i = 0; i < sTicket.Length; i++)
            {
                oItem = lstTicketsSeleccionados.Items.FindByValue(sTicket[i]);
                if (oItem != null)
                {
                    lstTicketsSeleccionados.Items.Remove(oItem);
                    if ((Session["TicketsSalida"] != null) && (Session["TicketsSalida"].ToString().Length > 1))
                        Session["TicketsSalida"] = Session["TicketsSalida"].ToString().Replace(sTicket[i], "");
                }
            }
            if (Session["TicketsSalida"] != null)
            {
                if (Session["TicketsSalida"].ToString() == ",")
                {
                    Session.Remove("TicketsSalida");
                }
            }

            // The origin label is reset even when other tickets remain.
            lblOrigen.Text = "Origen";
            lstTickets.ClearSelection();
            lstTicketsSeleccionados.ClearSelection();

            // With no tickets left, this clears the destination, reference and order fields that
            // OrdenDesdeTicket filled. It also re-enables the lookups, time and service date and
            // drops the address confirmation, so the next added ticket starts from a blank header.
            if (lstTicketsSeleccionados.Items.Count == 0)
            {
                txtIdClienteDestino.Text = "";
                txtClienteDestino.Text = "";
                txtCalleCteDestino.Text = "";
                txtColoniaCteDestino.Text = "";
                txtCPDestino.Text = "";
                txtEntidadDestino.Text = "";
                txtLocaForaneoDest.Text = "";
                txtZonaDestino.Text = "";
                txtAutorizaLongDistance.Text = "";
                txtKmLongDistance.Text = "";
                ed_ContactoDestino.Text = "";
                txtIdLugarEntregaDestino.Text = "";
                txtLugarEntregaDestino.Text = "";
                imgBuscaClienteDestino.Enabled = true;
                imgBuscaLugarEntregaDestino.Enabled = true;
                txtLugarEntregaDestino.Enabled = true;
                txtClienteDestino.Enabled = true;
                txtHoraCita.Enabled = true;
                txtHoraCita.Text = "";
                txtReferencia.Text = "";
                TxtPedido.Text = "";
                 TxtPedido.Text="";
                dtpFechaServicio.Enabled = true;
                Session.Remove("EsDireccionConfirmada");
            }
        
        
        }

        }
}
