/*
 * Backs a page that shows, creates and edits one person record, either a natural person or a legal
 * entity. On first load it fills the status and work-area lists, uses a stored parameter to decide
 * whether the type radio buttons are shown, and then either loads the person whose id is in
 * session or prepares an empty natural-person form. Session carries state between requests: server
 * name, record type, insert or update mode, person id, access id and stored IMEI. Saving validates
 * the form and runs the save procedure; for a natural person with a new IMEI it also runs the
 * phone procedure, then shows the returned message.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Threading;

namespace SylaLio
{
    public partial class FHL_Cat_PersonaDet : System.Web.UI.Page
    {
        #region Declaraciones
        /// <summary>
        /// Page objects are created anew for each request, so these fields hold nothing across
        /// postbacks; anything that must survive between requests is kept in Session instead.
        /// </summary>
        private string strSQL = "";
        private string sIdPersona = "";
        private string sMensaje = "";
        DataSet dsDatos = new DataSet();
        /// <summary>
        /// Query helper used by every data call: Servidor, DataBase and Sentencia are set on it,
        /// then BuscaInfo runs the statement and returns the result as a DataSet.
        /// </summary>
        clsPersLorraVio oPers = new clsPersLorraVio();
        clsMensajes oMensajes = new clsMensajes();
        /// <summary>
        /// Reused holder for the item found by FindByText or FindByValue, so a missing match can be
        /// skipped instead of selected.
        /// </summary>
        ListItem liSeleccionado = null;
        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                // Must be set before the list-filling calls below, which run their queries through
                // oPers without setting the server themselves.
                oPers.Servidor = Session["sServidor"].ToString();

                oPers.DataBase = "FH_Gestion";
                // The id is wrapped in commas so it matches only a whole entry in a
                // comma-separated list: with a stored value of ",12,34,", id 34 gives ",34," and
                // matches, while id 3 gives ",3," and does not.
                sIdPersona = "," + Session["Id_persona"].ToString() + ",";
                oPers.Sentencia = "SELECT RTRIM(Pag_Valor) FROM FH_Gestion..FH_GestionParametro WHERE Pag_Parametro='Permiso_Usuario'";
                // Expects the parameter query to return at least one row; Rows[0] throws if it
                // returns none.
                dsDatos = oPers.BuscaInfo();

                if (dsDatos.Tables[0].Rows[0][0].ToString().Trim().IndexOf(sIdPersona) >= 0)
                {
                    RBmoral.Visible = true;
                    RBfisica.Visible = true;
                }
                else if (dsDatos.Tables[0].Rows[0][0].ToString().Trim().IndexOf(sIdPersona) == -1)
                {
                    RBmoral.Visible = false;
                    RBfisica.Visible = false;
                }
               
                LlenaComboEstatusCliente();
                LlenaComboAreaLaboral();

                // A missing, DBNull or "0" person id means a new record; any other value is loaded
                // into the form.
                if (Session["NoPersona"] != null && Session["NoPersona"] != DBNull.Value && Session["NoPersona"].ToString() != "0")
                {
                    BuscaPersona(Session["NoPersona"].ToString().Trim());
                }
                else
                {
                    ImgAdd.Visible = true;
                    // Clearing the stored IMEI means a save with an IMEI typed in will also run
                    // the phone procedure.
                    Session["PteC_IMEI"] = null;
                    CargaControlesF();
                }
            }

            // Runs on every request, postbacks included, and Page_Load runs before control event
            // handlers, so the chosen culture also applies to the handlers and to rendering. A
            // culture name that .NET does not recognise throws, and the catch shows a message
            // instead.
            String cultura = Session["lang"] == null ? null : Session["lang"].ToString();
            if (cultura != null)
            {
                if(Session["lang"] == null) Session.Add("lang",cultura);
                if ((cultura != ""))
                {
                    try
                    {
                        Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(cultura);
                        Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(cultura);
                    }

                    catch
                    {
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }
        }
        protected void RBfisica_CheckedChanged(object sender, EventArgs e)
        {
            CargaControlesF();
        }

        protected void RBmoral_CheckedChanged(object sender, EventArgs e)
        {
            CargaControlesM();
        }
        /// <summary>
        /// Sets the form up for a natural person. The Tipo value stored in Session here is what
        /// BuscaPersona and imgGuarda_Click branch on later.
        /// </summary>
        private void CargaControlesF()
        {
            Session["Tipo"] = "Persona Fisica";
            RBfisica.Checked = true;
            RBmoral.Checked = false;
            txtNombre.Enabled = true;
            txtPaterno.Enabled = true;
            txtMaterno.Enabled = true;
            txtRazonSocial.Enabled = false;
            txtAlias.Enabled = true;
            txtCon.Enabled = true;
            DdlArea.Enabled = true;
            TxtIMEI.Enabled = true;
        }

        /// <summary>
        /// Sets the form up for a legal entity. Only the company-name field stays editable among
        /// the name fields, and Tipo in Session changes to match.
        /// </summary>
        private void CargaControlesM()
        {
            Session["Tipo"] = "Persona Moral";
            RBfisica.Checked = false;
            RBmoral.Checked = true;
            txtNombre.Enabled = false;
            txtPaterno.Enabled = false;
            txtMaterno.Enabled = false;
            txtRazonSocial.Enabled = true;
            txtAlias.Enabled = false;
            txtCon.Enabled = false;
            DdlArea.Enabled = false;
            TxtIMEI.Enabled = false;
        }
        /// <summary>
        /// Adds the statuses with id 1 and 2 to whatever items the list already holds. It runs only
        /// on the first request.
        /// </summary>
        private void LlenaComboEstatusCliente()
        {
            // Names are upper-cased so they can be compared by exact text with the upper-case
            // status that BuscaPersona's CASE expression returns.
            strSQL = "select Id_estatus,rTrim(Upper(Est_Nombre)) Est_Nombre  from FH_Gestion..Fh_estatus Where Id_estatus in (1,2)";
            oPers.Sentencia = strSQL;
            DataSet dsDatos = oPers.BuscaInfo();
            if (dsDatos.Tables[0].Rows.Count > 0)
            {
                cmbEstatusPersona.SelectedIndex = 0;
                ListItem Lstitem;
                foreach (DataRow row in dsDatos.Tables[0].Rows)
                {
                    Lstitem = new ListItem(row["Est_Nombre"].ToString().Trim(), row["Id_estatus"].ToString().Trim());
                    cmbEstatusPersona.Items.Add(Lstitem);
                }
            }
        }
        private void LlenaComboAreaLaboral()
        {
            // The table has no database prefix, so it relies on the DataBase already set on oPers
            // in Page_Load.
            strSQL = "SELECT ID_AreaLaboral,RTRIM(AlbC_Descripcion)AlbC_Descripcion FROM FHL_AreaLaboral WITH(NOLOCK) ORDER BY AlbC_Descripcion";
            oPers.Sentencia = strSQL;
            DataSet dsDatos = oPers.BuscaInfo();
            if (dsDatos.Tables[0].Rows.Count > 0)
            {
                DdlArea.SelectedIndex = 0;
                ListItem Lstitem;
                foreach (DataRow row in dsDatos.Tables[0].Rows)
                {
                    Lstitem = new ListItem(row["AlbC_Descripcion"].ToString().Trim(), row["ID_AreaLaboral"].ToString().Trim());
                    DdlArea.Items.Add(Lstitem);
                }
            }
        }
        /// <summary>
        /// Loads one person into the form and hides the type radio buttons so the type cannot be
        /// changed. The branch taken depends on Tipo already being in Session, not on anything read
        /// from the query.
        /// </summary>
        private void BuscaPersona(string NoPersona)
        {
            RBmoral.Visible = false;
            RBfisica.Visible = false;
            // The LEFT JOIN keeps a person who has no phone row. TOP 1 with the ORDER BY below
            // picks the phone row with the lowest PteI_ID_Estatus when there are several.
            strSQL = "SELECT TOP 1 p.Id_Persona, p.Id_Padre, p.Id_Acceso, p.Per_Nombre, p.Per_Paterno, p.Per_Materno, p.Per_RazonSocial, p.Per_Alias, p.Per_Contrasena, ";
            strSQL += "p.Per_Correo ,p.per_rfc, CASE WHEN p.per_Estatus = '2' THEN 'INACTIVO' ELSE 'ACTIVO' END AS Estatus, ID_AreaLaboral ,RTRIM(t.PteC_IMEI)IMEI ";
            strSQL += "FROM FH_Persona p WITH(NOLOCK) ";
            strSQL += "LEFT JOIN FHL_PersonaTelefono t WITH(NOLOCK) ON t.PteI_ID_Persona=p.Id_Persona ";
            // EnteroSql lets only a whole number into the statement, so a non-numeric id throws
            // here before any query runs.
            strSQL = strSQL + "WHERE p.Id_Persona=" + EnteroSql(NoPersona.ToString());
            strSQL += " ORDER BY t.PteI_ID_Estatus ";
            oPers.Sentencia = strSQL;
            oPers.Servidor = Session["sServidor"].ToString();

            oPers.DataBase = "FH_Gestion";

            // Stored before the query runs, so the id stays in Session even when no row is found.
            Session["NoPersona"] = NoPersona.ToString().Trim();
            DataSet dsDatos = oPers.BuscaInfo();
            if (dsDatos.Tables[0].Rows.Count > 0)
            {
                txtPersona.Text = System.Convert.ToString(dsDatos.Tables[0].Rows[0]["Id_Persona"]).Trim();
                cmbEstatusPersona.ClearSelection();
                // Status is matched by text, for example "INACTIVO" when per_Estatus is '2', and
                // by nothing else.
                liSeleccionado = cmbEstatusPersona.Items.FindByText(System.Convert.ToString(dsDatos.Tables[0].Rows[0]["Estatus"]).Trim());
                if (liSeleccionado != null) liSeleccionado.Selected = true;
                txtCorreo.Text = System.Convert.ToString(dsDatos.Tables[0].Rows[0]["Per_Correo"]).Trim();
                txtRFC.Text = System.Convert.ToString(dsDatos.Tables[0].Rows[0]["per_rfc"]).Trim();
                if (Session["Tipo"].ToString().Trim() == "Persona Fisica")
                {
                    CargaControlesF();
                    // CargaControlesF enables the password box, so it is disabled again here for
                    // an existing person, while its text is still loaded below.
                    txtCon.Enabled = false;
                    txtNombre.Text = System.Convert.ToString(dsDatos.Tables[0].Rows[0]["Per_Nombre"]).Trim();
                    txtPaterno.Text = System.Convert.ToString(dsDatos.Tables[0].Rows[0]["Per_Paterno"]).Trim();
                    txtMaterno.Text = System.Convert.ToString(dsDatos.Tables[0].Rows[0]["Per_Materno"]).Trim();
                    txtAlias.Text = System.Convert.ToString(dsDatos.Tables[0].Rows[0]["Per_Alias"]).Trim();
                    txtCon.Text = System.Convert.ToString(dsDatos.Tables[0].Rows[0]["Per_Contrasena"]).Trim();
                    DdlArea.ClearSelection();
                    liSeleccionado = DdlArea.Items.FindByValue(System.Convert.ToString(dsDatos.Tables[0].Rows[0]["ID_AreaLaboral"]).Trim());
                    if (liSeleccionado != null) liSeleccionado.Selected = true;
                    // With no phone row the IMEI column is DBNull, which Convert.ToString turns
                    // into an empty string, so Session then holds "".
                    Session["PteC_IMEI"] = System.Convert.ToString(dsDatos.Tables[0].Rows[0]["IMEI"]).Trim();
                    TxtIMEI.Text = Session["PteC_IMEI"].ToString().Trim();
                    // An IMEI that is already stored is locked. imgGuarda_Click then skips the
                    // phone procedure because Session["PteC_IMEI"] is not empty.
                    if (Session["PteC_IMEI"] != null && Session["PteC_IMEI"].ToString().Trim() != "")
                    {
                        TxtIMEI.Enabled = false;
                    }

                }
                if (Session["Tipo"].ToString().Trim() == "Persona Moral")
                {
                    CargaControlesM();
                    txtRazonSocial.Text = System.Convert.ToString(dsDatos.Tables[0].Rows[0]["Per_RazonSocial"]).Trim();
                    // Kept for the update call (mode 3) in imgGuarda_Click, which sends this
                    // access id back.
                    Session["ID_Acceso"] = dsDatos.Tables[0].Rows[0]["Id_Acceso"].ToString().Trim();
                }
            }
            else
            {
                // When no person matches the id, the search result list is hidden.
                DdlPersonaF.Visible = false;
            }
        }
        protected void imgRegresar_Click(object sender, ImageClickEventArgs e)
        {
            Response.Redirect("MELVIFEN_Cat_PersonaCab.aspx");
        }
        /// <summary>
        /// Does nothing unless Session["AccionD"] is other than "0". Session["Accion"] chooses
        /// insert ("0") or update ("1"), and after a successful insert it becomes "1", so the next
        /// save updates the same id.
        /// </summary>
        protected void imgGuarda_Click(object sender, ImageClickEventArgs e)
        {

            if (Session["AccionD"].ToString() != "0")
            {

                string sServidor = Session["sServidor"].ToString();
                string sBaseDatos = "FH_Gestion";

                string sConectionString;
                sConectionString = "server='" + sServidor.Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + sBaseDatos.Trim() + "'";
                // If the server named in Session cannot be reached, Open throws, and no validation
                // or save below runs. The connection is disposed at the end of the block.
                using (System.Data.IDbConnection oConexion = new System.Data.SqlClient.SqlConnection(sConectionString))
                {
                    oConexion.Open();
                }
                
                    oPers.Servidor = Session["sServidor"].ToString();

                    oPers.DataBase = "FH_Gestion";



                    // Validation stops at the first missing field, shows one message and returns
                    // without saving.
                    if (RBfisica.Checked)
                    {
                        if (txtNombre.Text.Trim().Length == 0)
                        {
                            oPers.ShowMessage("El Nombre es requerido.", this);
                            return;
                        }
                        if (txtPaterno.Text.Trim().Length == 0)
                        {
                            oPers.ShowMessage("El Apellido Paterno es requerido.", this);
                            return;
                        }
                        if (txtMaterno.Text.Trim().Length == 0)
                        {
                            oPers.ShowMessage("El Apellido Materno es requerido.", this);
                            return;
                        }

                        // Same comma-wrapped membership test as in Page_Load. A listed user must
                        // give a user name, and a password only when inserting. Anyone else must
                        // give an IMEI instead.
                        sIdPersona = "," + Session["Id_persona"].ToString() + ",";
                        oPers.Sentencia = "SELECT RTRIM(Pag_Valor) FROM FH_Gestion..FH_GestionParametro WHERE Pag_Parametro='Permiso_Usuario'";
                        dsDatos = oPers.BuscaInfo();
                        if (dsDatos.Tables[0].Rows[0][0].ToString().Trim().IndexOf(sIdPersona) >= 0)
                        {
                            if (txtAlias.Text.Trim().Length == 0)
                            {
                                oPers.ShowMessage("El Usuario es requerido.", this);
                                return;
                            }
                            if (txtCon.Text.Trim().Length == 0 && Session["Accion"].ToString() == "0")
                            {
                                oPers.ShowMessage("La Contraseña es requerida.", this);
                                return;
                            }
                        }
                        else
                        {
                            if (TxtIMEI.Text.Trim().Length == 0)
                            {
                                oPers.ShowMessage("El IMEI es requerdio.", this);
                                return;
                            }
                        }
                    }
                    if (RBmoral.Checked)
                    {
                        if (txtRazonSocial.Text.Trim().Length == 0)
                        {
                            oPers.ShowMessage("La Razón Social es requerida.", this);
                            return;
                        }
                    }
                    // Branches on the type stored in Session, which CargaControlesF and
                    // CargaControlesM keep in step with the radio buttons.
                    if (Session["Tipo"].ToString().Trim() == "Persona Fisica")
                    {
                        if (Session["Accion"].ToString() == "0")
                        {
                            // Insert in mode 0 with person id 0. Text values pass through
                            // EscapaSql, and the work-area value must parse as a whole number, so
                            // an empty list selection ("") throws a FormatException.
                            oPers.Sentencia = "EXECUTE FHLsp_PersonaDetInsert 0, 0, '" + EscapaSql(cmbEstatusPersona.SelectedValue.ToString().Trim()) + "', '" + EscapaSql(txtNombre.Text.Trim())
                            + "', '" + EscapaSql(txtPaterno.Text.Trim()) + "', '" + EscapaSql(txtMaterno.Text.Trim()) + "', '" + EscapaSql(txtAlias.Text.Trim()) + "','" + EscapaSql(txtCon.Text.Trim())
                            + "', '" + EscapaSql(txtCorreo.Text.Trim()) + "','','" + EscapaSql(txtRFC.Text.Trim()) + "',0," + EnteroSql(DdlArea.SelectedValue.ToString()) + "," + Session["ID_Persona"].ToString().Trim() + ",'" + EscapaSql(TxtIMEI.Text.Trim()) + "'";
                        }
                        if (Session["Accion"].ToString() == "1")
                        {
                            // Update in mode 1 for the person id held in Session, with the same
                            // argument order as the insert.
                            oPers.Sentencia = "EXECUTE FHLsp_PersonaDetInsert 1, " + Session["NoPersona"].ToString().Trim() + ", '" + EscapaSql(cmbEstatusPersona.SelectedValue.ToString().Trim()) + "', '" + EscapaSql(txtNombre.Text.Trim())
                            + "', '" + EscapaSql(txtPaterno.Text.Trim()) + "', '" + EscapaSql(txtMaterno.Text.Trim()) + "', '" + EscapaSql(txtAlias.Text.Trim()) + "','" + EscapaSql(txtCon.Text.Trim())
                            + "', '" + EscapaSql(txtCorreo.Text.Trim()) + "','','" + EscapaSql(txtRFC.Text.Trim()) + "',0," + EnteroSql(DdlArea.SelectedValue.ToString()) + "," + Session["ID_Persona"].ToString().Trim() + ",'" + EscapaSql(TxtIMEI.Text.Trim()) + "'";
                        }
                        DataSet dsDatos = oPers.BuscaInfo();
                        if (dsDatos.Tables[0].Rows.Count > 0)
                        {
                            // The procedure reports success with Error "0" and returns the person
                            // id, which replaces the one in Session.
                            if (dsDatos.Tables[0].Rows[0]["Error"].ToString() == "0")
                            {
                                Session["NoPersona"] = dsDatos.Tables[0].Rows[0]["ID_Persona"].ToString().Trim();
                                if (TxtIMEI.Text.Trim().Length == 0)
                                {
                                    txtPersona.Text = dsDatos.Tables[0].Rows[0]["ID_Persona"].ToString().Trim();
                                    sMensaje = dsDatos.Tables[0].Rows[0]["Mensaje"].ToString().Trim();
                                    Session["Accion"] = "1";
                                }
                                else
                                {
                                    // The phone procedure runs only when no IMEI was stored for
                                    // this person, so an IMEI loaded and locked by BuscaPersona is
                                    // not sent again.
                                    if (Session["PteC_IMEI"] == null || Session["PteC_IMEI"].ToString().Trim() == "")
                                    {
                                        strSQL = "EXECUTE FHLsp_PersonaTelefono 1,'" + Session["NoPersona"].ToString().Trim() + "','" + EscapaSql(TxtIMEI.Text.Trim()) + "','";
                                        strSQL = strSQL + "','','','','','','',NULL,NULL,NULL,1,'',''," + Session["Id_Persona"].ToString().Trim();
                                        oPers.Sentencia = strSQL;
                                        DataSet dsDatosTelCorreo = oPers.BuscaInfo();
                                        if (dsDatosTelCorreo.Tables[0].Rows[0]["Error"].ToString() == "0")
                                        {
                                            txtPersona.Text = dsDatos.Tables[0].Rows[0]["ID_Persona"].ToString().Trim();
                                            Session["Accion"] = "1";
                                            Session["PteC_IMEI"] = TxtIMEI.Text.Trim();
                                        }
                                        else
                                        {
                                            // If the phone call fails after the person was saved,
                                            // the session person id is cleared and the phone
                                            // procedure's message is the one shown.
                                            Session["NoPersona"] = "";
                                        }
                                        sMensaje = dsDatosTelCorreo.Tables[0].Rows[0]["Mensaje"].ToString().Trim();
                                    }
                                    else
                                    {
                                        txtPersona.Text = dsDatos.Tables[0].Rows[0]["ID_Persona"].ToString().Trim();
                                        sMensaje = dsDatos.Tables[0].Rows[0]["Mensaje"].ToString().Trim();
                                        Session["Accion"] = "1";
                                    }
                                }

                            }
                            else
                            {
                                sMensaje = dsDatos.Tables[0].Rows[0]["Mensaje"].ToString().Trim();
                            }
                            // The message is shown only when the procedure returned a row. With no
                            // rows, the save ends without any feedback.
                            oPers.ShowMessage(sMensaje.Trim(), this);

                        }
                    }
                    if (Session["Tipo"].ToString().Trim() == "Persona Moral")
                    {
                        if (Session["Accion"].ToString() == "0")
                        {
                            // Insert for a legal entity in mode 2, passing 0 for the access id. It
                            // has no work-area or IMEI arguments.
                            oPers.Sentencia = "EXECUTE FHLsp_PersonaDetInsert 2, 0, '" + EscapaSql(cmbEstatusPersona.SelectedValue.ToString().Trim()) + "', '" + EscapaSql(txtNombre.Text.Trim())
                            + "', '" + EscapaSql(txtPaterno.Text.Trim()) + "', '" + EscapaSql(txtMaterno.Text.Trim()) + "', '" + EscapaSql(txtAlias.Text.Trim()) + "','" + EscapaSql(txtCon.Text.Trim())
                            + "', '" + EscapaSql(txtCorreo.Text.Trim()) + "','" + EscapaSql(txtRazonSocial.Text.Trim()) + "','" + EscapaSql(txtRFC.Text.Trim()) + "',0 ," + Session["ID_Persona"].ToString().Trim();
                        }
                        if (Session["Accion"].ToString() == "1")
                        {
                            // Update in mode 3. It needs Session["ID_Acceso"], which BuscaPersona
                            // or an earlier successful save has set.
                            oPers.Sentencia = "EXECUTE FHLsp_PersonaDetInsert 3, " + Session["NoPersona"].ToString().Trim() + ", '" + EscapaSql(cmbEstatusPersona.SelectedValue.ToString().Trim()) + "', '" + EscapaSql(txtNombre.Text.Trim())
                            + "', '" + EscapaSql(txtPaterno.Text.Trim()) + "', '" + EscapaSql(txtMaterno.Text.Trim()) + "', '" + EscapaSql(txtAlias.Text.Trim()) + "','" + EscapaSql(txtCon.Text.Trim())
                            + "', '" + EscapaSql(txtCorreo.Text.Trim()) + "','" + EscapaSql(txtRazonSocial.Text.Trim()) + "','" + EscapaSql(txtRFC.Text.Trim()) + "'," + Session["ID_Acceso"].ToString().Trim() + "," + Session["ID_Persona"].ToString().Trim();
                        }

                        DataSet dsDatos = oPers.BuscaInfo();
                        if (dsDatos.Tables[0].Rows.Count > 0)
                        {
                            if (dsDatos.Tables[0].Rows[0]["Error"].ToString() == "0")
                            {
                                txtPersona.Text = dsDatos.Tables[0].Rows[0]["ID_Persona"].ToString().Trim();
                                Session["NoPersona"] = dsDatos.Tables[0].Rows[0]["ID_Persona"].ToString().Trim();
                                // Stored so that the next save, now in update mode, can pass the
                                // access id back.
                                Session["ID_Acceso"] = dsDatos.Tables[0].Rows[0]["ID_Acceso"].ToString().Trim();
                                Session["Accion"] = "1";
                            }
                            else
                            {
                            }
                            oPers.ShowMessage(dsDatos.Tables[0].Rows[0]["Mensaje"].ToString().Trim(), this);

                        }
                        else
                        {
                        }
                    }
                    else
                    {
                        
                    }

            }
        }


        /// <summary>
        /// Shows the search box and its button. Nothing is queried until ImgBuscaPersona_Click
        /// runs.
        /// </summary>
        protected void ImgAdd_Click(object sender, ImageClickEventArgs e)
        {
            TxtFiltro.Visible = true;
            ImgBuscaPersona.Visible = true;
        }

        protected void ImgBuscaPersona_Click(object sender, ImageClickEventArgs e)
        {
            // The filter text is escaped, so a quote in "O'Brien" becomes "O''Brien" inside the
            // string literal.
            oPers.Sentencia = "EXECUTE FHLsp_PersonaDetAdd '" + EscapaSql(TxtFiltro.Text.Trim()) + "'";
            oPers.Servidor = Session["sServidor"].ToString();

            oPers.DataBase = "FH_Gestion";

            ListItem Lstitem;
            DataSet dsDatos = oPers.BuscaInfo();
            DdlPersonaF.DataTextField = "RazonSocial";
            DdlPersonaF.DataValueField = "Id_Persona";
            DdlPersonaF.DataSource = dsDatos.Tables[0].DefaultView;
            // Binding replaces the list items with the result rows. The placeholder is then
            // appended at the end and selected. With no rows the list is left empty and its
            // visibility does not change.
            DdlPersonaF.DataBind();
            if (dsDatos.Tables[0].Rows.Count > 0)
            {
                DdlPersonaF.ClearSelection();
                Lstitem = new ListItem("-- Seleccione --", "0");
                Lstitem.Selected = true;
                DdlPersonaF.Items.Add(Lstitem);
                DdlPersonaF.Visible = true;
            }
        }

        /// <summary>
        /// BuscaPersona runs with whatever Tipo was already in Session, and only afterwards is the
        /// type forced to natural person. Accion "1" makes the next save an update of the chosen
        /// id. Clearing the IMEI that BuscaPersona just loaded means that save also runs the phone
        /// procedure with the IMEI shown.
        /// </summary>
        protected void DdlPersonaF_SelectedIndexChanged(object sender, EventArgs e)
        {
            BuscaPersona(DdlPersonaF.SelectedValue.ToString().Trim());
            Session["Tipo"] = "Persona Fisica";
            Session["Accion"] = "1";
            Session["PteC_IMEI"] = null;
        }

        /// <summary>
        /// Doubles single quotes so the value stays inside a T-SQL string literal, and turns null
        /// into "". For example, "D'Ana" becomes "D''Ana".
        /// </summary>
        private static string EscapaSql(string sValor)
        {
            return sValor == null ? "" : sValor.Replace("'", "''");
        }

        /// <summary>
        /// Lets only a whole number into a statement. Surrounding spaces are trimmed and a leading
        /// sign is allowed, so " -12 " gives "-12". "1,000", "12a" or "" throw FormatException, and
        /// values outside the long range throw OverflowException.
        /// </summary>
        private static string EnteroSql(string sValor)
        {
            return long.Parse(sValor.Trim(), System.Globalization.NumberStyles.AllowLeadingSign, System.Globalization.CultureInfo.InvariantCulture).ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
