/*
 * Backs a page that lists the telephones of one person, identified by Session["NoPersona"], in a
 * grid and lets the user add or edit them in a form. Every query and command goes through oPers as
 * a SQL string set on Sentencia and run by BuscaInfo. The server comes from the session and the
 * database is fixed to FH_Gestion. Picking a grid row loads that phone into the form and switches
 * Session["AccionTel"] to Update, while the new button clears the form and switches it to Insert.
 * Saving validates the form, builds an FHLsp_PersonaTelefono call for the current mode, then
 * reloads the grid and shows the message the procedure returns.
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
    public partial class FHL_Cat_PersonaTelefonoCab : System.Web.UI.Page
    {
        #region Definicion de variables
        /// <summary>
        /// Shared SQL text for CargaTelefono, CargaTelefonoIMEI and ImgGuardar_Click; each one
        /// overwrites it completely before use.
        /// </summary>
        string strSQL = "";
        /// <summary>
        /// Filled only by CargaTelefono; the other methods declare their own local DataSet with the
        /// same name, which hides this field.
        /// </summary>
        DataSet dsTemp = null;
        /// <summary>
        /// ASP.NET creates a new page object for each request, so this helper is new each time and
        /// Page_Load must set Servidor and DataBase on every request, postbacks included, before
        /// any event handler runs a query.
        /// </summary>
        clsPersLorraVio oPers = new clsPersLorraVio();
        clsMensajes oMensajes = new clsMensajes();
        /// <summary>
        /// Used only by CargaTelefonoIMEI to hold the status item that matches the loaded row, or
        /// null when none matches.
        /// </summary>
        ListItem liSeleccionado = null;
        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
            oPers.Servidor = Session["sServidor"].ToString().Trim();
            oPers.DataBase = "FH_Gestion";

            // The message list, the grid and the status list are filled only on the first request.
            // After a save, ImgGuardar_Click refreshes the grid itself through CargaTelefono.
            if (!Page.IsPostBack)
            {
                oMensajes.Idioma = Session["lang"].ToString();
                oMensajes.Pagina = "FH_Cat_PerdonaTelenofoCab";
                // Loads the texts for this page key and the session language from mensajes.xml
                // into CBO_Mensajes.
                oMensajes.Descripciones(Server.MapPath("mensajes.xml"), CBO_Mensajes);

                if (Session["NoPersona"] != null)
                {
                    CargaTelefono(Session["NoPersona"].ToString().Trim());
                    TxtIdPersona.Text = Session["NoPersona"].ToString().Trim();
                    LblTitulo.Text = Session["RazonSocial"].ToString().Trim();
                    // CargaEstatus adds items to DDLEstatus without clearing it first, so it is
                    // called only here, on the first request.
                    CargaEstatus();
                }
                else
                {
                    // Without a selected person the page cannot work, so the browser goes back to
                    // MELVIFEN_Cat_PersonaCab.aspx.
                    Response.Redirect("MELVIFEN_Cat_PersonaCab.aspx");
                }
            }
            // This runs on every request, and Page_Load runs before click handlers. As a result,
            // the DateTime.TryParse and DateTime.Parse calls in ImgGuardar_Click read the typed
            // dates with this culture.
            string culture = Session["lang"].ToString();
            if (culture != null)
            {
                if (Session["lang"] == null)
                    Session.Add("lang", culture);
                if (culture != "")
                {
                    try
                    {
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(culture);
                        // CreateSpecificCulture turns a neutral name such as "es" into a specific
                        // culture, which is needed for date and number formatting; the UI culture
                        // can stay neutral.
                        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(culture);
                    }
                    catch
                    {
                        // An unknown culture name shows a message and ends Page_Load early.
                        // Postback event handlers still run after it, using the thread's previous
                        // culture.
                        oPers.ShowMessage(("Idioma no soportado"), this);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Carga combo de estatus
        /// </summary>
        private void CargaEstatus()
        {
            // Only status ids 1 and 2 are offered. Item values are ID_Estatus, so
            // CargaTelefonoIMEI can match them with FindByValue and ImgGuardar_Click can send
            // SelectedValue.
            oPers.Sentencia = "SELECT ID_Estatus,RTRIM(Est_Nombre)Est_Nombre FROM FH_Estatus WITH(NOLOCK) WHERE ID_Estatus IN (1,2)";
            DataSet dsTemp = oPers.BuscaInfo();
            if (dsTemp.Tables[0].Rows.Count > 0)
            {
                this.DDLEstatus.SelectedIndex = 0;
                foreach (DataRow dr in dsTemp.Tables[0].Rows)
                {
                    ListItem li = new ListItem(dr["Est_Nombre"].ToString().Trim(), dr["ID_Estatus"].ToString().Trim());
                    DDLEstatus.Items.Add(li);
                }
            }
        }

        /// <summary>
        /// Carga Datagrid
        /// </summary>
        /// <param name="NoPersona">Clave de la persona</param>
        private void CargaTelefono(string NoPersona)
        {
            // The aliases NoPersona, IMEI, DN, MC, Descripcion and Estatus are the column names
            // the grid binds to. The grid's cell positions read in DGPersonaTel_ItemCommand depend
            // on them.
            strSQL = "SELECT RTRIM(PteI_ID_Persona)NoPersona,RTRIM(PteC_IMEI)IMEI,RTRIM(PteC_DN)DN,RTRIM(PteC_MC)MC,RTRIM(PteC_Descripcion)Descripcion,RTRIM(e.Est_Nombre)Estatus ";
            strSQL += "FROM FH_Gestion..FHL_PersonaTelefono t WITH(NOLOCK) INNER JOIN FH_Gestion..FH_Estatus e WITH(NOLOCK) ON e.ID_Estatus=t.PteI_ID_Estatus ";
            // Sorting by status id descending lists rows with the higher status id first.
            strSQL += "WHERE PteI_ID_Persona=" + NoPersona.Trim() + " ORDER BY PteI_ID_Estatus DESC ";
            
            oPers.Sentencia = strSQL;
            dsTemp = oPers.BuscaInfo();
            DGPersonaTel.DataSource = dsTemp;
            // Page.DataBind binds the page and all its child controls, which includes
            // DGPersonaTel.
            DataBind();
            
            // The grid is hidden when the person has no phones, so an empty table never shows.
            if (dsTemp.Tables[0].Rows.Count > 0)
            {
                DGPersonaTel.Visible = true;
            }
            else
            {
                DGPersonaTel.Visible = false;
            }
        }

        /// <summary>
        /// Limpia los texbox
        /// </summary>
        private void Refresh()
        {
            TxtDescripcion.Text = "";
            TxtDN.Text = "";
            TxtFechaActivacion.Text = "";
            TxtFechaEntregado.Text = "";
            TxtFechaVerificacion.Text = "";
            TxtIMEI.Text = "";
            TxtMC.Text = "";
            TxtPlanGPRS.Text = "";
            TxtPlanTarifa.Text = "";
            TxtSerieChip.Text = "";
            TxtPlazo.Text = "";
            TxtComentario.Text = "";
            TxtFechaActualiza.Text = "";
            TxtFechaRegistro.Text = "";
            // Only the selection is cleared; the items loaded by CargaEstatus stay in the list.
            this.DDLEstatus.ClearSelection();

            // Turns save back on, since DGPersonaTel_ItemCommand disables it after a click on an
            // inactive row.
            ImgGuardar.Enabled = true;

            // With Insert as the mode, the next save calls the procedure with action 1. A
            // successful save resets the mode this way too, because it calls Refresh.
            Session["AccionTel"] = "Insert";
        }

        /// <summary>
        /// Duplica las comillas simples de un texto para la sentencia SQL
        /// </summary>
        /// <param name="valor">Texto a incluir entre comillas</param>
        private static string EscapaComillas(string valor)
        {
            // Doubling quotes keeps the value inside its SQL string literal: a'b becomes a''b. A
            // null input is returned as null.
            return valor == null ? valor : valor.Replace("'", "''");
        }

        /// <summary>
        /// Comprueba que un valor sea un número entero antes de incluirlo en la sentencia SQL
        /// </summary>
        /// <param name="valor">Texto con el número</param>
        private static string ValorEntero(string valor)
        {
            string texto = (valor ?? "").Trim();
            // The parsed number is discarded; the call only checks the text. An empty or null
            // input, any character other than a leading sign and digits, or a value outside the
            // long range throws, and the exception reaches the caller before any SQL is sent. " 12
            // " returns "12", "-7" passes, "1.5" throws.
            long.Parse(texto, System.Globalization.NumberStyles.AllowLeadingSign, System.Globalization.CultureInfo.InvariantCulture);
            return texto;
        }

        /// <summary>
        /// Carga el IMEI en la información en base a la persona y Servicio
        /// </summary>
        /// <param name="ID_NoPersona">Clave de la persona seleccionada</param>
        /// <param name="IMEI"></param>
        private void CargaTelefonoIMEI(string ID_NoPersona, string IMEI)
        {
            DataSet dsTemp = new DataSet();

            strSQL = "SELECT * ";
            // The person id must be an integer, and the IMEI is quoted and escaped, so both stay
            // values within the WHERE clause.
            strSQL += "FROM FH_Gestion..FHL_PersonaTelefono WITH(NOLOCK) WHERE PteI_ID_Persona=" + ValorEntero(ID_NoPersona) + " ";
            strSQL += " AND PteC_IMEI='" + EscapaComillas(IMEI.Trim()) + "'";

            oPers.Sentencia = strSQL;
            dsTemp = oPers.BuscaInfo();

            // If no row matches, the form and Session["AccionTel"] stay as they were.
            if (dsTemp.Tables[0].Rows.Count > 0)
            {
                Session["AccionTel"] = "Update";
                // The loaded IMEI is stored so that ImgGuardar_Click can tell whether the user
                // changed it and can choose action 2 or 3.
                Session["PteC_IMEI"] = dsTemp.Tables[0].Rows[0]["PteC_IMEI"].ToString().Trim();
                TxtIMEI.Text = dsTemp.Tables[0].Rows[0]["PteC_IMEI"].ToString().Trim();
                TxtSerieChip.Text = dsTemp.Tables[0].Rows[0]["PteC_NumeroSerieChip"].ToString().Trim();
                TxtDN.Text = dsTemp.Tables[0].Rows[0]["PteC_DN"].ToString().Trim();
                TxtMC.Text = dsTemp.Tables[0].Rows[0]["PteC_MC"].ToString().Trim();
                TxtDescripcion.Text = dsTemp.Tables[0].Rows[0]["PteC_Descripcion"].ToString().Trim();
                TxtPlanGPRS.Text = dsTemp.Tables[0].Rows[0]["PteC_PlanGPRS"].ToString().Trim();
                TxtPlanTarifa.Text = dsTemp.Tables[0].Rows[0]["PteC_PlanTarifario"].ToString().Trim();
                TxtPlazo.Text = dsTemp.Tables[0].Rows[0]["PteC_Plazo"].ToString().Trim();
                TxtFechaEntregado.Text = dsTemp.Tables[0].Rows[0]["PteD_FechaEntregado"].ToString().Trim();
                TxtFechaActivacion.Text = dsTemp.Tables[0].Rows[0]["PteD_FechaActivacion"].ToString().Trim();
                TxtFechaVerificacion.Text = dsTemp.Tables[0].Rows[0]["PteD_FechaVerificacion"].ToString().Trim();
                TxtComentario.Text = dsTemp.Tables[0].Rows[0]["PteT_Comentario"].ToString().Trim();
                // A DropDownList fails to render when more than one item is selected, so the old
                // selection is cleared before the stored status is marked.
                this.DDLEstatus.ClearSelection();
                // The row's status id is matched against the item values from CargaEstatus. Any
                // other id leaves nothing selected.
                liSeleccionado = this.DDLEstatus.Items.FindByValue(Convert.ToString(dsTemp.Tables[0].Rows[0]["PteI_ID_Estatus"]).Trim());
                if (liSeleccionado != null) liSeleccionado.Selected = true; 
                TxtFechaActualiza.Text = dsTemp.Tables[0].Rows[0]["PteD_FechaUltCambio"].ToString().Trim();
                TxtFechaRegistro.Text = dsTemp.Tables[0].Rows[0]["PteD_FechaRegistro"].ToString().Trim();
            }
        }

        /// <summary>
        /// Limpia pantalla para capturar un nuevo registro
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void ImgNuevo_Click(object sender, ImageClickEventArgs e)
        {
            Refresh();
        }

        /// <summary>
        /// Regresa a la pagina anterior
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void ImgRegresar_Click(object sender, ImageClickEventArgs e)
        {
            Response.Redirect("MELVIFEN_Cat_PersonaCab.aspx");
        }

        /// <summary>
        /// Guarda datos de la persona
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void ImgGuardar_Click(object sender, ImageClickEventArgs e)
        {
            //Validacion de campos
            if (TxtIMEI.Text.Length == 0)
            {
                // Required fields are checked in screen order; only the first empty one is
                // reported, and nothing is saved. The comment and the status are not checked here.
                oPers.ShowMessage(("Ingrese el IMEI."), this);
                return;
            }
            if (TxtSerieChip.Text.Length == 0)
            {
                oPers.ShowMessage(("Ingrese el Número de Serie/Chip."), this);
                return;
            }
            if (TxtDN.Text.Length == 0)
            {
                oPers.ShowMessage(("Ingrese el DN."), this);
                return;
            }
            if (TxtMC.Text.Length == 0)
            {
                oPers.ShowMessage(("Ingrese el MC."), this);
                return;
            }
            if (TxtDescripcion.Text.Length == 0)
            {
                oPers.ShowMessage(("Ingrese la Descripción."), this);
                return;
            }
            if (TxtPlanGPRS.Text.Length == 0)
            {
                oPers.ShowMessage(("Ingrese el Plan GPRS."), this);
                return;
            }
            if (TxtPlanTarifa.Text.Length == 0)
            {
                oPers.ShowMessage(("Ingrese el Plan Tarifario."), this);
                return;
            }
            if (TxtPlazo.Text.Length == 0)
            {
                oPers.ShowMessage(("Ingrese el Plazo."), this);
                return;
            }
            if (TxtFechaEntregado.Text.Length == 0)
            {
                oPers.ShowMessage(("Ingrese la Fecha de Entrega."), this);
                return;
            }
            if (TxtFechaActivacion.Text.Length == 0)
            {
                oPers.ShowMessage(("Ingrese la Fecha de Activación."), this);
                return;
            }
            if (TxtFechaVerificacion.Text.Length == 0)
            {
                oPers.ShowMessage(("Ingrese la Fecha de Verificación."), this);
                return;
            }
            DateTime fechaValida;
            // All three dates must parse under the current culture. The parsed value is thrown
            // away, and the short-circuit stops at the first failure.
            if (!DateTime.TryParse(TxtFechaEntregado.Text, out fechaValida)
                || !DateTime.TryParse(TxtFechaActivacion.Text, out fechaValida)
                || !DateTime.TryParse(TxtFechaVerificacion.Text, out fechaValida))
            {
                oPers.ShowMessage(("Ingrese una fecha válida."), this);
                return;
            }

            //Limite del comentario
            if (TxtComentario.Text.Length > 199)
            {
                // A comment of 200 or more characters is cut to its first 200. For example, a
                // 250-character comment is stored as 200.
                TxtComentario.Text = TxtComentario.Text.Substring(0, 200);
            }

            //Formato de la fecha de entrega
            string FechaEntregado = DateTime.Parse(TxtFechaEntregado.Text).Year.ToString()
                                         + DateTime.Parse(TxtFechaEntregado.Text).Month.ToString().PadLeft(2)
                                         + DateTime.Parse(TxtFechaEntregado.Text).Day.ToString().PadLeft(2);
            // PadLeft(2) pads with spaces, and the year has no spaces, so only the padding becomes
            // zeros. For example, month 3 and day 5 give " 3" and " 5", then "03" and "05", which
            // yields an eight-digit year-month-day string.
            FechaEntregado = FechaEntregado.Replace(" ", "0");

            //Formato de la fecha de activación
            string FechaActivacion = DateTime.Parse(TxtFechaActivacion.Text).Year.ToString()
                                        + DateTime.Parse(TxtFechaActivacion.Text).Month.ToString().PadLeft(2)
                                        + DateTime.Parse(TxtFechaActivacion.Text).Day.ToString().PadLeft(2);
            FechaActivacion = FechaActivacion.Replace(" ", "0");

            //Formato de la fecha de verificación
            string FechaVerificacion = DateTime.Parse(TxtFechaVerificacion.Text).Year.ToString()
                                        + DateTime.Parse(TxtFechaVerificacion.Text).Month.ToString().PadLeft(2)
                                        + DateTime.Parse(TxtFechaVerificacion.Text).Day.ToString().PadLeft(2);
            FechaVerificacion = FechaVerificacion.Replace(" ", "0");


            // The mode comes from Session["AccionTel"]. Any value other than Insert or Update
            // sends nothing.
            if (Session["AccionTel"].ToString() == "Insert")
            {
                // Arguments are, in order: action 1, person, IMEI, chip, DN, MC, description, GPRS
                // plan, tariff plan, term, the three dates, status id, an empty slot, comment and
                // Session["Id_Persona"]. The status goes through ValorEntero, so a non-integer
                // throws before the call is sent.
                strSQL = "EXECUTE FHLsp_PersonaTelefono 1,'" + EscapaComillas(TxtIdPersona.Text.Trim()) + "','" + EscapaComillas(TxtIMEI.Text.Trim()) +
                         "','" + EscapaComillas(TxtSerieChip.Text.Trim()) + "','" + EscapaComillas(TxtDN.Text.Trim()) + "','" + EscapaComillas(TxtMC.Text.Trim()) +
                         "','" + EscapaComillas(TxtDescripcion.Text.Trim()) + "','" + EscapaComillas(TxtPlanGPRS.Text.Trim()) + "','" + EscapaComillas(TxtPlanTarifa.Text.Trim()) +
                         "','" + EscapaComillas(TxtPlazo.Text.Trim()) + "','" + FechaEntregado + "','" + FechaActivacion + "','" + FechaVerificacion + "'," + ValorEntero(DDLEstatus.SelectedValue.ToString())
                         + ",'','" + EscapaComillas(TxtComentario.Text.Trim()) + "'," + Session["Id_Persona"].ToString().Trim();

                oPers.Sentencia = strSQL;
                // The first row of the result must carry the Error, NoPersona and Mensaje columns
                // that are read below.
                DataSet dsTemp = oPers.BuscaInfo();
                //Acción de acuerdo al resultado
                if (dsTemp.Tables[0].Rows[0]["Error"].ToString() == "0")
                {
                    // An Error of "0" clears the form and returns the mode to Insert. Any other
                    // value keeps the typed data so the user can correct it.
                    Refresh();
                }
                
                //Regresa datos y actualiza la pantalla
                TxtIdPersona.Text = dsTemp.Tables[0].Rows[0]["NoPersona"].ToString().Trim();
                // The grid is reloaded whatever the outcome, so it always shows the stored rows.
                CargaTelefono(Session["NoPersona"].ToString().Trim());
                oPers.ShowMessage((dsTemp.Tables[0].Rows[0]["Mensaje"].ToString().Trim()), this);
                
            }
            else if (Session["AccionTel"].ToString() == "Update")
            {
                //Sin cambios en el IMEI
                if (Session["PteC_IMEI"].ToString() == TxtIMEI.Text)
                {
                    // The IMEI is unchanged, so action 2 uses the same argument layout as the
                    // insert.
                    strSQL = "EXECUTE FHLsp_PersonaTelefono 2,'" + EscapaComillas(TxtIdPersona.Text.Trim()) + "','" + EscapaComillas(TxtIMEI.Text.Trim()) +
                              "','" + EscapaComillas(TxtSerieChip.Text.Trim()) + "','" + EscapaComillas(TxtDN.Text.Trim()) + "','" + EscapaComillas(TxtMC.Text.Trim()) +
                              "','" + EscapaComillas(TxtDescripcion.Text.Trim()) + "','" + EscapaComillas(TxtPlanGPRS.Text.Trim()) + "','" + EscapaComillas(TxtPlanTarifa.Text.Trim()) +
                              "','" + EscapaComillas(TxtPlazo.Text.Trim()) + "','" + FechaEntregado + "','" + FechaActivacion + "','" + FechaVerificacion + "'," + ValorEntero(DDLEstatus.SelectedValue.ToString())
                              + ",'','" + EscapaComillas(TxtComentario.Text.Trim()) + "'," + Session["Id_Persona"].ToString().Trim();
                }
                else
                {
                    //Con modificación en el IMEI
                    strSQL = "EXECUTE FHLsp_PersonaTelefono 3,'" + EscapaComillas(TxtIdPersona.Text.Trim()) + "','" + EscapaComillas(Session["PteC_IMEI"].ToString().Trim()) +
                              "','" + EscapaComillas(TxtSerieChip.Text.Trim()) + "','" + EscapaComillas(TxtDN.Text.Trim()) + "','" + EscapaComillas(TxtMC.Text.Trim()) +
                              "','" + EscapaComillas(TxtDescripcion.Text.Trim()) + "','" + EscapaComillas(TxtPlanGPRS.Text.Trim()) + "','" + EscapaComillas(TxtPlanTarifa.Text.Trim()) +
                              "','" + EscapaComillas(TxtPlazo.Text.Trim()) + "','" + FechaEntregado + "','" + FechaActivacion + "','" + FechaVerificacion + "',2,'" + EscapaComillas(TxtIMEI.Text.Trim()) +
                              "','" + EscapaComillas(TxtComentario.Text.Trim()) + "'," + Session["Id_Persona"].ToString().Trim();
                }
                // For action 3, built above, the IMEI slot carries the stored IMEI from the
                // session. The new IMEI goes in the slot that is empty for actions 1 and 2, and
                // the status is sent as 2 instead of the list value.
                oPers.Sentencia = strSQL;
                DataSet dsTemp = oPers.BuscaInfo();

                //Acción de acuerdo al resultado
                if (dsTemp.Tables[0].Rows[0]["Error"].ToString() == "0")
                {
                    // Same outcome rule as the insert branch: success clears the form and resets
                    // the mode to Insert.
                    Refresh();
                }

                //Regresa datos y actualiza la pantalla
                TxtIdPersona.Text = dsTemp.Tables[0].Rows[0]["NoPersona"].ToString().Trim();
                CargaTelefono(Session["NoPersona"].ToString().Trim());
                oPers.ShowMessage((dsTemp.Tables[0].Rows[0]["Mensaje"].ToString().Trim()), this);
            }
        }

        /// <summary>
        /// Controla los comandos del datagrid
        /// </summary>
        /// <param name="source">Datagrid de los (IMEI)</param>
        /// <param name="e">Ejecucion del datagrid</param>
        protected void DGPersonaTel_ItemCommand(object source, DataGridCommandEventArgs e)
        {          
            string ID_NoPersona = "";
            string IMEI = "";
            string Estatus = "";

            // Cell indexes follow the DGPersonaTel column layout: cell 1 holds the person, cell 2
            // the IMEI and cell 6 the status name.
            ID_NoPersona = e.Item.Cells[1].Text;
            IMEI = e.Item.Cells[2].Text;
            Estatus = e.Item.Cells[6].Text;

            //Controla el estatus del telefono para no permitir modificaciones
            if (Estatus == "Inactivo")
            {
                // This applies to every grid command, not only Select. A row whose status text is
                // exactly "Inactivo" disables save until Refresh or another row turns it back on.
                ImgGuardar.Enabled = false;
            }
            else
            {
                ImgGuardar.Enabled = true;
            }

            // Only the Select command loads the row into the form and switches the mode to Update.
            if (e.CommandName == "Select")
            {
                //Detecta nodo seleccionado
                CargaTelefonoIMEI(ID_NoPersona, IMEI);
            }
        }
    }
}
