/*
 * Validates and edits the data of a distribution order page. ValidaDatos walks the form fields in
 * a fixed order and, after showing a message, returns false at the first blocking problem, while a
 * few later checks only record the failure and keep going. Additional services are kept in
 * cboSolicitud as pipe-delimited item texts keyed by service id: imgAgregar_Click adds or replaces
 * an entry, MuestraSolSeleccionada copies every entry into dtOrdenDistribucion and rebinds the
 * grid, and grdServiciosAdicionales_ItemCommand loads a grid row back into the capture fields.
 * creatmpTabla has to run before MuestraSolSeleccionada, because the row lookup there needs the
 * primary key it sets. CargaTickets fills lstTickets with open tickets from a query built from
 * session values.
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
using System.Data.Sql;

namespace SylaLio
{
    public partial class FH_OrdenDistribucionCabEdit : System.Web.UI.Page
    {
        /// <summary>
        /// Returns true only when every rule passes. Most checks show one message through
        /// oPers.ShowMessage and return false at once, so the user sees only the first problem. The
        /// dimension and ticket checks near the end set boolResultado to false and carry on
        /// instead, so one call can show several messages. Messages come either from
        /// oMensajes.Aviso with a key or from text chosen by Session["Lang"]: "es-MX" gives
        /// Spanish, any other value gives English.
        /// </summary>
        private bool ValidaDatos()
        {
            bool boolResultado;
            string sSolicitud;

            boolResultado = true;
            sSolicitud = "";

            try
            { 
                // An empty appointment hour is allowed. A non-empty one must be accepted by
                // DateTime.Parse, and the catch turns the exception it throws on bad text into the
                // validation message.
                if (this.txtHoraCita.Text.Trim().Length > 0)  DateTime.Parse(this.txtHoraCita.Text);
               
            }
            catch
            {
                oPers.ShowMessage(oMensajes.Aviso("Err_HoraCteInco", CBO_Mensajes), this);
                return false;
            }

            // Unlike the appointment hour, the commitment start hour is required, and it must then
            // parse the same way.
            if (this.txtHoraIncioCompromiso.Text.Trim().Length == 0)
            {
                oPers.ShowMessage(oMensajes.Aviso("Err_HoraCteReq", CBO_Mensajes), this);
                return false;
            }
            else
            {
                try
                {
                    if (this.txtHoraIncioCompromiso.Text.Trim().Length > 0)  DateTime.Parse(this.txtHoraIncioCompromiso.Text);
                    
                }
                catch
                {
                    oPers.ShowMessage(oMensajes.Aviso("Err_HoraCteInco", CBO_Mensajes), this);
                    return false;
                }

                // Index 0 of each drop-down counts as no selection, so a real option must be at
                // index 1 or higher to pass.
                if (this.cmbProcedimiento.SelectedIndex == 0)
                {
                    oPers.ShowMessage(oMensajes.Aviso("Err_SelServ", CBO_Mensajes), this);
                    return false;
                }
                else if (this.lblIdSolicitante.Text.Trim().Length == 0)
                {
                    oPers.ShowMessage(oMensajes.Aviso("Err_SelSolic", CBO_Mensajes), this);
                    return false;
                }
                else if (this.cmbEstatus.SelectedIndex == 0)
                {
                    oPers.ShowMessage(oMensajes.Aviso("Err_Estatus", CBO_Mensajes), this);
                    return false;
                }
                else if (this.txtClienteOrigen.Text.Trim().Length == 0)
                {
                    oPers.ShowMessage(oMensajes.Aviso("Err_SelCteOri", CBO_Mensajes), this);
                    return false;
                }
                else if (int.Parse(this.txtIdClienteOrigen.Text.Trim()) <= 0)
                {
                    oPers.ShowMessage(Session["Lang"].ToString()=="es-MX"? "El Cliente origen es requerido": "The source customer is required", this);
                    return false;
                }
                else if (this.txtEntregaLugarOrigen.Text.Trim().Length == 0)
                {
                    oPers.ShowMessage(oMensajes.Aviso("Err_SelEntOri", CBO_Mensajes), this);
                    return false;
                }
                else if (this.txtIdClienteDestino.Text.Trim().Length == 0)
                {
                    // Here the destination id only has to be non-empty. Its positive-integer rule
                    // is checked later, after the lookup has confirmed the client and place pair.
                    oPers.ShowMessage(Session["Lang"].ToString() == "es-MX" ? "El Cliente destino es requerido" : "The target customer is required", this);
                    return false;
                }
                else
                {
                    // Checks that the destination client and delivery place pair exists in the
                    // entregalugar table of the session database. Single quotes in the ids are
                    // doubled so they stay inside the SQL string literals. The query is placed in
                    // oPers.Sentencia and run by oPers.BuscaInfo, and only the row count of the
                    // first returned table is used.
                    oPers.Sentencia = "select * from " + Session["sbase"].ToString() + "..entregalugar where cliente ='" + this.txtIdClienteDestino.Text.Replace("'", "''") + "' and entregalugar='" + this.txtIdLugarEntregaDestino.Text.Replace("'", "''") + "'";
                    DataSet dstEntregalugar = oPers.BuscaInfo();
                    if (dstEntregalugar.Tables[0].Rows.Count == 0)
                    {
                        oPers.ShowMessage(Session["Lang"].ToString() == "es-MX" ? "El lugar de entrega destino no es correcto" : "The place of delivery destination is not correct", this);
                        return false;
                    }
                    else
                    {
                        if (int.Parse(this.txtIdClienteDestino.Text.Trim()) <= 0)
                        {
                            oPers.ShowMessage(Session["Lang"].ToString() == "es-MX" ? "El Cliente destino es requerido" : "The target customer is required", this);
                            return false;
                        }
                        else if (this.txtLugarEntregaDestino.Text.Trim().Length == 0)
                        {
                            oPers.ShowMessage(oMensajes.Aviso("Err_SelEntDes", CBO_Mensajes), this);
                            return false;
                        }
                        else if (this.cmbTipoEnvio.SelectedIndex == 0)
                        {
                            oPers.ShowMessage(oMensajes.Aviso("Err_SelEnvio", CBO_Mensajes), this);
                            return false;
                        }
                        else if (this.cboTipoServicio.SelectedIndex == 0 && cboTipoServicio.Enabled)
                        {
                            oPers.ShowMessage(oMensajes.Aviso("Err_SelServ", CBO_Mensajes), this);
                            return false;
                        }
                        else if (this.cboUnidadMedida.SelectedIndex == 0)
                        {
                            oPers.ShowMessage(oMensajes.Aviso("Err_SelMedida", CBO_Mensajes), this);
                            return false;
                        }
                        else if (this.txtCantidad.Text.Trim().Length == 0)
                        {
                            oPers.ShowMessage(oMensajes.Aviso("Err_Cantidad", CBO_Mensajes), this);
                            return false;
                        }
                        else
                        {
                            // Quantity must pass EsNumerico and must not be negative, so 0 is
                            // accepted here, unlike the additional-service quantity in
                            // imgAgregar_Click.
                            if (EsNumerico(this.txtCantidad.Text))
                            {
                                if (float.Parse(this.txtCantidad.Text) < 0)
                                {
                                    oPers.ShowMessage(oMensajes.Aviso("Err_CantInco", CBO_Mensajes), this);
                                    return false;
                                }
                            }
                            else
                            {
                                oPers.ShowMessage(oMensajes.Aviso("Err_CantInco", CBO_Mensajes), this);
                                return false;
                            }

                            // For one of three specific carrier names in cboTransporte, a waybill
                            // and a weight become required. The comparison uses the visible text
                            // of the selected item, trimmed and case-sensitive.
                            if (this.cboTransporte.SelectedItem.Text.Trim() == "DHL" ||
                                this.cboTransporte.SelectedItem.Text.Trim() == "ESTAFETA" ||
                                this.cboTransporte.SelectedItem.Text.Trim()== "MULTIPACK")
                            {
                                if (this.ed_Guia.Text.Trim().Length == 0)
                                {
                                    oPers.ShowMessage(Session["Lang"].ToString() == "es-MX" ? "La guia es un dato requerido" : "Waybill is a required data", this);
                                    // Making the waybill box editable lets the user type the
                                    // missing value before submitting again.
                                    this.ed_Guia.ReadOnly = false;
                                    return false;
                                }
                                else if (txtPeso.Text.Trim().Length == 0)
                                {
                                    oPers.ShowMessage(Session["Lang"].ToString() == "es-MX" ? "El peso es un dato requerido" : "Weight is a required data", this);
                                    return false;
                                }
                                else
                                {
                                    int iNoGuia;
                                    DataSet dsParam;

                                    // The minimum waybill length defaults to 8 and is replaced by
                                    // the pag_valor of the parameter row read below, when that row
                                    // exists. For example, with a parameter of 10 a 9-character
                                    // waybill fails, and with no row an 8-character waybill
                                    // passes.
                                    iNoGuia = 8;
                                    oPers.Sentencia = @"select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro='ID_LongGuiaDHLEstafeta'";
                                    dsParam = oPers.BuscaInfo();
                                    if (dsParam.Tables[0].Rows.Count > 0)
                                    {
                                        iNoGuia = int.Parse(dsParam.Tables[0].Rows[0][0].ToString());
                                    }
                                    // The length rule applies only while the waybill box is
                                    // editable; a read-only waybill of any non-empty length
                                    // passes.
                                    if (this.ed_Guia.ReadOnly == false)
                                    {
                                        if (this.ed_Guia.Text.Trim().Length == 0 || this.ed_Guia.Text.Trim().Length < iNoGuia)
                                        {
                                            oPers.ShowMessage(oMensajes.Aviso("Err_Guia", CBO_Mensajes), this);
                                            return false;
                                        }
                                    }
                                }
                            }

                            // An export order needs a value in txtExportacion.
                            if (chkExportacion.Checked)
                            {
                                if (txtExportacion.Text.Trim().Length == 0)
                                {
                                    oPers.ShowMessage(oMensajes.Aviso("Err_Importe", CBO_Mensajes), this);
                                    return false;
                                }
                            }

                            // For one specific session database name, the destination zone must be
                            // filled in.
                            if (Session["sBase"].ToString() == "FH_BOSTON" && txtZonaDestino.Text.Trim().Length == 0)
                            {
                                oPers.ShowMessage("Es necesario establecer la zona del lugar de entrega", this);
                                return false;
                            }

                            // When the transport value is "18", at least one additional service
                            // must already be in grdServiciosAdicionales, and the message asks for
                            // the airline cost to be entered that way. The grid count reflects the
                            // last bind done by MuestraSolSeleccionada.
                            if (cboTransporte.SelectedValue == "18")
                            {
                                if (this.grdServiciosAdicionales.Items.Count == 0)
                                {
                                    oPers.ShowMessage("Debe proporcionar el costo para la linea aerea como servicio adicional", this);
                                    return false;
                                }
                            }

                            // The mileage and call center rules apply only to procedure ids "18",
                            // "22" and "23" in lblIdProcedimiento.
                            if (lblIdProcedimiento.Text.Trim() == "18" || 
                                lblIdProcedimiento.Text.Trim() == "22" || 
                                lblIdProcedimiento.Text.Trim() == "23")
                            {
                                // The range checks run only when mileage is entered and the
                                // session entity is "173". The minimum is 120, except for
                                // procedure "18" with priority "1", where it is 32. For example,
                                // 100 fails for procedure "22" but passes for procedure "18" at
                                // priority "1"; in that case 31 fails and 32 passes. A value of 0
                                // always gets the zero message first.
                                if (this.txtKmLongDistance.Text.Trim().Length > 0 && Session["Entidad"].ToString() == "173")
                                {
                                    if (!oPers.IsNumeric(this.txtKmLongDistance.Text.Trim()))
                                    {
                                        oPers.ShowMessage(Session["Lang"].ToString() == "es-MX" ? "El kilometraje de long distance debe ser numerico" : "The long distance mileage must be numeric", this);
                                        return false;
                                    }
                                    else if (int.Parse(this.txtKmLongDistance.Text) == 0)
                                    {
                                        oPers.ShowMessage(Session["Lang"].ToString() == "es-MX" ? "El kilometraje debe ser mayor a CERO" : "The mileage must be greater than zero", this);
                                        return false;
                                    }
                                    else if (int.Parse(this.txtKmLongDistance.Text) < 120 && (lblIdProcedimiento.Text != "18" || cmbPrioridad.SelectedValue != "1"))
                                    {
                                        oPers.ShowMessage(Session["Lang"].ToString() == "es-MX" ? "El kilometraje debe ser mayor a 120" : "The mileage must be greater than 120", this);
                                        return false;
                                    }
                                    else if (int.Parse(this.txtKmLongDistance.Text) < 32 && (lblIdProcedimiento.Text == "18" && cmbPrioridad.SelectedValue == "1"))
                                        {
                                            oPers.ShowMessage(Session["Lang"].ToString() == "es-MX" ? "El kilometraje debe ser mayor o igual a 32" : "The mileage must be greater than 31", this);
                                            return false;
                                        }
                                }

                                // Mileage and the call center contact go together: choosing any
                                // contact other than "-1" requires mileage, and entering mileage
                                // requires a contact. These checks and the numeric check between
                                // them apply to every listed procedure, whatever the session
                                // entity.
                                if (cboContactoCallCenter.SelectedValue!="-1" && this.txtKmLongDistance.Text.Trim().Length == 0)
                                {
                                    oPers.ShowMessage("Debe proporcionar la informacion necesaria para el Long Distance Drive ", this);
                                    return false;
                                }
                                if (!oPers.IsNumeric(this.txtKmLongDistance.Text))
                                {
                                    oPers.ShowMessage("El Kilometraje es incorrecto", this);
                                    return false;
                                }

                                if (this.txtKmLongDistance.Text.Trim().Length > 0)
                                {
                                    if (this.cboContactoCallCenter.SelectedValue == "-1")
                                    {
                                        oPers.ShowMessage("El contacto de call center es un dato requerido", this);
                                        return false;
                                    }
                                }
                            }

                            // These three dimension checks do not return. Each failure shows its
                            // own message and clears boolResultado, and validation continues.
                            if (!oPers.IsNumeric(this.txtLongitud.Text))
                            {
                                oPers.ShowMessage("La Longitud proporcionada no es un valor valido", this);
                                boolResultado = false;
                            }

                            if (!oPers.IsNumeric(this.txtAlto.Text))
                            {
                                oPers.ShowMessage("La altura proporcionada no es un valor valido", this);
                                boolResultado = false;
                            }

                            if (!oPers.IsNumeric(this.txtAncho.Text))
                            {
                                oPers.ShowMessage("La amplitud proporcionada no es un valor valido", this);
                                boolResultado = false;
                            }

                            sSolicitud = "";
                            // The ticket to check comes from txtTicket when it has text, and
                            // otherwise from the first item of lstTicketsSeleccionados. With
                            // neither, sSolicitud stays empty and the ticket rules are skipped.
                            if (lstTicketsSeleccionados.Items.Count > 0 && this.txtTicket.Text.Trim().Length == 0)
                            {
                                sSolicitud = lstTicketsSeleccionados.Items[0].Text;
                            }
                            else if (this.txtTicket.Text.Trim().Length > 0)
                            {
                                sSolicitud = this.txtTicket.Text;
                            }

                            if (sSolicitud.Trim().Length > 0)
                            {
                                DataSet dstResult1;

                                // Only tickets whose procedure is 19 or 20 are checked further;
                                // the count is read from the first cell of the result.
                                oPers.Sentencia = "select count(*) from fh_gestion..fh_incidencia with(nolock) where id_incidencia ='" + sSolicitud.Replace("'", "''") + "' and id_procedimiento in (19,20)";
                                dstResult1 = oPers.BuscaInfo();
                                if (int.Parse(dstResult1.Tables[0].Rows[0][0].ToString()) > 0)
                                {
                                    // Looks up the ticket's row in b2b_3b11cab of the session
                                    // database. If a row exists, service type "7" in cmbTipoServII
                                    // is rejected only when the first row's C3B11_SOHOrderType is
                                    // "Transfer Order". If no row exists, "7" is always rejected,
                                    // with a different message.
                                    oPers.Sentencia = "select * from " + Session["sBase"].ToString().Trim() + "..b2b_3b11cab with (nolock) where id_incidencia='" + sSolicitud.Replace("'", "''") + "'";
                                    DataSet ds3B11 = oPers.BuscaInfo();
                                    if (ds3B11.Tables[0].Rows.Count > 0)
                                    {
                                        if (ds3B11.Tables[0].Rows[0]["C3B11_SOHOrderType"].ToString().Trim() == "Transfer Order")
                                        {
                                            if( cmbTipoServII.SelectedValue=="7")
                                            {
                                                oPers.ShowMessage("No puede ser Zona extendida", this);
                                                boolResultado = false;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (cmbTipoServII.SelectedValue == "7")
                                        {
                                            oPers.ShowMessage("Para el tipo de servicio NBD, NO puede tener como modo de envio: Zona extendida", this);
                                            boolResultado = false;
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }
          
            return boolResultado;
        }
        
        /// <summary>
        /// Builds the in-memory schema of dtOrdenDistribucion, which MuestraSolSeleccionada fills
        /// and the grid shows. It does nothing when the table already holds rows, so existing data
        /// and columns survive. Otherwise it drops any existing columns and adds six.
        /// Sa_descripcion and Observaciones allow null; the numeric columns do not.
        /// </summary>
        private void creatmpTabla()
        {
            DataColumn[] PrimaryKeyColumns = new DataColumn[1];

            if (dtOrdenDistribucion.Rows.Count > 0)
                return;

            dtOrdenDistribucion.Clear();
            dtOrdenDistribucion.Columns.Clear();

            DataColumn column = new DataColumn();
            column.DataType = System.Type.GetType("System.Int32");
            column.ColumnName = "NoServAdicional";
            column.AllowDBNull = false;
            dtOrdenDistribucion.Columns.Add(column);

            // Make the ID column the primary key column.
            PrimaryKeyColumns[0] = column;
            // Rows.Find in MuestraSolSeleccionada needs this key. The single-column key also means
            // each additional service id can appear in at most one row.
            dtOrdenDistribucion.PrimaryKey = PrimaryKeyColumns;

            column = new DataColumn();
            column.DataType = System.Type.GetType("System.String");
            column.ColumnName = "Sa_descripcion";
            column.AllowDBNull = true;
            dtOrdenDistribucion.Columns.Add(column);

            column = new DataColumn();
            column.DataType = System.Type.GetType("System.Int32");
            column.ColumnName = "Cantidad";
            column.AllowDBNull = false;
            dtOrdenDistribucion.Columns.Add(column);

            column = new DataColumn();
            column.DataType = System.Type.GetType("System.Decimal");
            column.ColumnName = "Monto";
            column.AllowDBNull = false;
            dtOrdenDistribucion.Columns.Add(column);

            column = new DataColumn();
            column.DataType = System.Type.GetType("System.Int32");
            column.ColumnName = "NoPersonas";
            column.AllowDBNull = false;
            dtOrdenDistribucion.Columns.Add(column);

            column = new DataColumn();
            column.DataType = System.Type.GetType("System.String");
            column.ColumnName = "Observaciones";
            column.AllowDBNull = true;
            dtOrdenDistribucion.Columns.Add(column);
                
        }
        
        /// <summary>
        /// Validates the capture fields and then records the selected additional service in
        /// cboSolicitud. Quantity must always be numeric and, while editable, greater than zero.
        /// Amount and number of persons are checked only while their boxes are editable, and then
        /// they must be numeric and greater than zero. Any failure shows a message and leaves the
        /// list and the grid unchanged.
        /// </summary>
        private void imgAgregar_Click(object sender, ImageClickEventArgs e)
        {
            if (!EsNumerico(txtCantidadServAd.Text))
            {
                oPers.ShowMessage(oMensajes.Aviso("Err_CantInco", CBO_Mensajes), this);
                return;
            }
            if (float.Parse(txtCantidadServAd.Text) <= 0 && !txtCantidadServAd.ReadOnly)
            {
                oPers.ShowMessage(oMensajes.Aviso("Err_CantInco", CBO_Mensajes), this);
                return;
            }

            if (!txtMonto.ReadOnly)
            {
                if (!EsNumerico(txtMonto.Text))
                {
                    oPers.ShowMessage(oMensajes.Aviso("Err_Monto", CBO_Mensajes), this);
                    return;
                }
                if (float.Parse(txtMonto.Text) <= 0)
                {
                    oPers.ShowMessage(oMensajes.Aviso("Err_Monto", CBO_Mensajes), this);
                    return;
                }
            }

            if (!EsNumerico(txtNoPersonas.Text) || txtNoPersonas.Text.Trim().Length == 0)
            {
                if (!txtNoPersonas.ReadOnly)
                {
                    oPers.ShowMessage(oMensajes.Aviso("Err_PersonasIn", CBO_Mensajes), this);
                    return;
                }
            }

            if (!txtNoPersonas.ReadOnly)
            {
                if (float.Parse(txtNoPersonas.Text) <= 0)
                {
                    oPers.ShowMessage(oMensajes.Aviso("Err_PersonasIn", CBO_Mensajes), this);
                    return;
                }
            }


            // Nothing is added when no service is selected (index 0), even if every field passed.
            if (cboServicioAdicional.SelectedIndex>0)
            {
                System.Web.UI.WebControls.ListItem item;
                string sValue;
                string sCantidad;
                string sMonto;
                string sPersonas;

                item = null; sValue = "";
                sCantidad = "";
                sMonto = "";
                sPersonas = "";
                
                // An empty quantity, amount or number of persons is stored as "0" in the entry
                // text.
                sCantidad = txtCantidadServAd.Text.Trim().Length == 0 ? "0":txtCantidadServAd.Text.Trim();
                sMonto = txtMonto.Text.Trim().Length == 0 ? "0" : txtMonto.Text.Trim() ;
                sPersonas = txtNoPersonas.Text.Trim().Length == 0 ? "0" : txtNoPersonas.Text.Trim();

                // Each entry's text holds six '|'-separated fields in this order: id, name,
                // quantity, amount, persons, observations, for example
                // "5|Packing|2|150.50|1|fragile". MuestraSolSeleccionada reads the fields by
                // position, so neither the service name nor the observations can contain '|'
                // without shifting them.
                sValue = cboServicioAdicional.SelectedValue.Trim() + "|" + cboServicioAdicional.SelectedItem.Text.Trim() +
                "|" + sCantidad + "|" + sMonto + "|" + sPersonas + "|" + lblObservaciones.Text;

                // The item value is the service id, so adding the same service again replaces the
                // text of its existing entry instead of adding a second one.
                item = cboSolicitud.Items.FindByValue(cboServicioAdicional.SelectedValue);
                if (item == null)
                {
                    item = new ListItem(sValue, cboServicioAdicional.SelectedValue);
                    cboSolicitud.Items.Add(item);
                }
                else
                    item.Text = sValue;



                // Copies the updated list into dtOrdenDistribucion and rebinds the grid so the
                // change shows.
                MuestraSolSeleccionada();
            }
        }

      


        /// <summary>
        /// Makes dtOrdenDistribucion and grdServiciosAdicionales match cboSolicitud. Each list
        /// item's value is looked up by primary key; a missing row is created from the split text,
        /// and an existing row has its fields overwritten. Rows are only added or updated here,
        /// never removed. It relies on the primary key set in creatmpTabla.
        /// </summary>
        private void MuestraSolSeleccionada()
        {
            string sValue;
            string[] arrDatos;
            DataRow iDr;

            for (int k = 0; k < cboSolicitud.Items.Count; k++)
            {
                sValue = cboSolicitud.Items[k].Value.Trim();

                iDr = dtOrdenDistribucion.Rows.Find(sValue.Trim());
                arrDatos = cboSolicitud.Items[k].Text.Split('|');
                if (iDr == null)
                {
                    iDr = dtOrdenDistribucion.NewRow();

//ID,NOMBRE,CANTIDAD,MONTO, NO PERSONAS
                    iDr["NoServAdicional"] = sValue.Trim();
                    iDr["Sa_descripcion"] = arrDatos[1];
                    // Empty fields become 0. Field 0 of the split text is not read, because the id
                    // comes from the item value.
                    iDr["Cantidad"] = arrDatos[2].Trim().Length > 0 ? int.Parse(arrDatos[2]) : 0;
                    iDr["Monto"] = arrDatos[3].Trim().Length > 0 ? double.Parse(arrDatos[3]) : 0.0;
                    iDr["NoPersonas"] = arrDatos[4].Trim().Length > 0 ? int.Parse(arrDatos[4]) : 0;
                    // Observations are written only when a row is created, and an empty value is
                    // stored as a single space. The update branch below keeps a row's earlier
                    // observations.
                    iDr["Observaciones"] = arrDatos[5].Trim().Length > 0 ? arrDatos[5].Trim() : " ";
                    dtOrdenDistribucion.Rows.Add(iDr);
                }
                else
                {
                    iDr["NoServAdicional"] = sValue.Trim();
                    iDr["Sa_descripcion"] = arrDatos[1];
                    iDr["Cantidad"] = arrDatos[2].Trim().Length > 0 ? int.Parse(arrDatos[2]) : 0;
                    iDr["Monto"] = arrDatos[3].Trim().Length > 0 ? double.Parse(arrDatos[3]) : 0.0;
                    iDr["NoPersonas"] = arrDatos[4].Trim().Length > 0 ? int.Parse(arrDatos[4]) : 0;
                }
               
            }


            // Binding the default view shows the rows in table order, with no filter.
            this.grdServiciosAdicionales.DataSource = dtOrdenDistribucion.DefaultView;
            this.grdServiciosAdicionales.DataBind();
            iDr = null;

            
        }

        /// <summary>
        /// On a "Select" command, loads the chosen grid row back into the capture fields, so a
        /// later imgAgregar_Click overwrites that service's entry. The cell indexes assume this
        /// grid column order: service id in cell 1, quantity in 3, amount in 4, persons in 5, and a
        /// txtObservaciones text box in cell 6.
        /// </summary>
        private void grdServiciosAdicionales_ItemCommand(object source, DataGridCommandEventArgs e)
        {

            if (e.CommandName == "Select")
            {
                cboServicioAdicional.ClearSelection();

               System.Web.UI.WebControls.ListItem oItem=
               cboServicioAdicional.Items.FindByValue(e.Item.Cells[1].Text.Trim()  );
               // If the id is not found in cboServicioAdicional, the list stays cleared, and
               // imgAgregar_Click will then add nothing.
               if (oItem != null) oItem.Selected = true;

                HabilitaCapturaServAd();
                txtNoPersonas.Text = e.Item.Cells[5].Text;
                txtCantidadServAd.Text = e.Item.Cells[3].Text;
                txtMonto.Text = e.Item.Cells[4].Text;
                TextBox txtObservaciones = ((TextBox)e.Item.Cells[6].FindControl("txtObservaciones"));
                lblObservaciones.Text = txtObservaciones.Text.Trim();
            }
        }

        /// <summary>
        /// Fills lstTickets with ticket ids and does nothing when Entidad is "FHL". A ticket is
        /// listed when it is not already in fhl..ordendistribucion, its status is not 2, it belongs
        /// to the session entity, any matching salida row is not 'CANCELADO', and it is not
        /// excluded by the session database's ordensalida. Results are ordered by inc_fecha_alta.
        /// </summary>
        private void CargaTickets(string Entidad)
        {
            if (Entidad != "FHL")
            {
                oPers.Sentencia = "select i.id_incidencia from fh_gestion..fh_incidencia i with (nolock)";
                // The Entidad argument names the database joined here. The left outer join keeps
                // tickets with no salida row, and the "s.status is null" test below lets them
                // through.
                oPers.Sentencia += " left outer join " + Entidad + "..salida s with (nolock) on s.id_incidencia=i.id_incidencia";

                oPers.Sentencia += " where (not i.id_incidencia in (select id_incidencia from fhl..ordendistribucion  with (nolock)))";
                // With a ticket typed, only ordensalida rows linked to that ticket exclude a
                // candidate, so tickets linked to other distribution orders can still appear.
                // Without one, any ticket linked to some distribution order is excluded.
                if (this.txtTicket.Text.Trim().Length > 0)
                {
                    // The entity id filter comes from Session["Entidad"], not from the Entidad
                    // argument.
                    oPers.Sentencia += " and i.id_estatus!=2 and id_entidad=" + Session["Entidad"].ToString()
                        + " and (s.status is null or s.status <> 'CANCELADO') and i.id_incidencia not in (select id_incidencia from " + Session["sBase"].ToString()
                        + "..ordensalida where id_incidenciaordendistribucion='" + this.txtTicket.Text.Replace("'", "''") + "')";
                }
                else
                {
                    oPers.Sentencia += " and i.id_estatus!=2 and id_entidad=" + Session["Entidad"].ToString()
                        + " and (s.status is null or s.status <> 'CANCELADO') and i.id_incidencia not in (select id_incidencia from " + Session["sBase"].ToString() + "..ordensalida where not id_incidenciaordendistribucion is null)";
                }
                oPers.Sentencia += " order by inc_fecha_alta";
                DataSet dstListaTickets = oPers.BuscaInfo();
                this.lstTickets.DataSource = dstListaTickets;
                // Id_Incidencia is both the shown text and the value of each list item.
                this.lstTickets.DataTextField = "Id_Incidencia";
                this.lstTickets.DataValueField = "Id_Incidencia";
                this.lstTickets.DataBind();
                dstListaTickets = null;
            }
        }



        protected void cmbTicket_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cmbTicket.SelectedIndex != 0)
            { }
        }

    }
}
