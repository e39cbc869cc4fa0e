/*
 * Web page for editing the distribution billing setup of one ticket, which is taken from the
 * session. On first load it binds the cedis, tariff type, origin, destination, vehicle family,
 * zone and shipment type lists, then reads the ticket's procedure and stored tariff and preselects
 * them. Every read and write calls the stored procedure FHL..sp_FHL_FacturacionDistribucion, and
 * its first argument selects the operation. The user either picks a grid row (automatic mode) or
 * sets the detail lists by hand (manual mode), then saves. Procedure id, cedis and tabulador id
 * are kept in text boxes across postbacks and passed into later queries, so the order of the loads
 * matters.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Threading;
using System.Data.Odbc;

namespace SylaLio
{
    /// <summary>
    /// Code-behind page: the protected fields are the controls from its markup, and the private
    /// fields below hold state for a single request, since a new page object is built on each
    /// request.
    /// </summary>
    public class FH_Fac_DistribucionCabEdit : System.Web.UI.Page
    {
        protected HtmlInputImage imgPartidas;
        protected HtmlForm Form1;
        protected Label lbTitulo;
        protected Label lblTicketPadre;
        protected TextBox txtTicketPadre;
        protected TextBox txtCedis;
        protected Label lblCedisSelec;
        protected DropDownList ddlCedis;
        protected Label lblCedis;
        protected Label lblCedisDesc;
        protected Label lblCapturaManual;
        protected CheckBox chkCapturaManual;
        protected Label Label1;
        protected DropDownList ddlTipoTarifa;
        protected Label lblTServ;
        protected Label lblTipoServicio;
        protected Label lblTipoEnvio;
        protected DropDownList ddlTipoEnvio;
        protected Label lblEOrigen;
        protected DropDownList ddlEOrigen;
        protected Label lblEDestino;
        protected DropDownList ddlEDestino;
        protected Label lblFamiliaVehiculo;
        protected DropDownList ddlFamilia;
        protected Label lblZona;
        protected DropDownList ddlZona;
        protected DataGrid GrLocalidad;
        protected ImageButton imgRegresa;
        protected ImageButton imgGuarda;
        protected ImageButton imgActualizaCedis;
        protected ImageButton imgBuscaOrden;
        protected ImageButton imgMuestraTodo;
        protected ImageButton imgEdit;
        protected ImageButton imgNuevo;
        protected TextBox txtID_Procedimiento;
        protected TextBox txtId_Tabulador;

        /// <summary>
        /// strSQL and dsTemp are overwritten by each Carga method that opens its own ODBC
        /// connection, so they hold only the last query and result.
        /// </summary>
        string strSQL = "";
        /// <summary>
        /// Holds the Error column of the last row returned by a save or cedis update. It starts
        /// empty on each request, so when the procedure returns no rows the later comparison with
        /// "0" fails.
        /// </summary>
        string ErrorPaso = "";
        DataSet dsTemp = null;
        /// <summary>
        /// oPers runs statements through its Servidor, Sentencia and BuscaInfo members and shows
        /// messages through ShowMessage.
        /// </summary>
        clsPersLorraVio oPers = new clsPersLorraVio();
        clsMensajes oMensajes = new clsMensajes();

        protected void Page_Load(object sender, EventArgs e)
        {
          
            // Everything below runs only on the first request; postbacks rely on the state the
            // controls keep.
            if (!Page.IsPostBack)
            {
                
                // These session keys must exist, because ToString on a missing value throws
                // NullReferenceException.
                oMensajes.Idioma = Session["lang"].ToString();
                oMensajes.Pagina = "FH_CatLocalidad";
               
                oPers.Servidor = Session["sservidor"].ToString();
                oPers.DataBase = Session["sBase"].ToString();
                

                // The session ticket is the key for every later query on this page.
                txtTicketPadre.Text = Session["Ticket"].ToString();
                chkCapturaManual.Checked = false;

                // Start in automatic mode to match the unchecked box: the tariff type list and the
                // grid are enabled and the detail lists are disabled.
                HabilitaAutomatico();

                // The cedis list must be bound before CargaProcedimiento selects the ticket's
                // cedis in it. CargaProcedimiento must in turn run before the other loads, because
                // it fills txtID_Procedimiento and txtCedis, which their queries pass to the
                // procedure.
                CargaCedis(Session["sServidor"].ToString(), Session["sBase"].ToString(), true);
                CargaProcedimiento(txtTicketPadre.Text.Trim());
                CargaTipoTarifa(Session["sServidor"].ToString(), Session["sBase"].ToString(), true);
                CargaOrigen(Session["sServidor"].ToString(), Session["sBase"].ToString(), true);
                CargaDestino(Session["sServidor"].ToString(), Session["sBase"].ToString(), true);
                CargaFamilia(Session["sServidor"].ToString(), Session["sBase"].ToString(), true);
                Cargazona(Session["sServidor"].ToString(), Session["sBase"].ToString(), true);
                CargaTipoEnvio(Session["sServidor"].ToString(), Session["sBase"].ToString(), true);

                try
                {
                    // CargaDatosTarifa selects stored values in the lists, so it runs after they
                    // are bound. Anything it throws outside its own handler is ignored here so the
                    // page still renders.
                    CargaDatosTarifa(txtTicketPadre.Text.Trim());
                }
                catch
                {

                }
                


                // The culture is also set in InitializeCulture on every request; this repeats it
                // on the first load, and a culture name that cannot be used is reported with a
                // message.
                string language = (string)Session["lang"];
                if (language != null)
                {
                    if (Session["lang"] == null)
                        Session.Add("lang", language);
                    if (language != "")
                    {
                        try
                        {
                            Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(language);
                            Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(language);

                        }
                        catch
                        {
                            oPers.ShowMessage("Idioma no soportado", this);
                            return;
                        }
                    }
                }
                
            }
        }

        /// <summary>
        /// Runs early in every request, before the controls load, so formatting follows the session
        /// language. A missing or empty value leaves the thread culture unchanged, and a name that
        /// CultureInfo rejects is caught and reported.
        /// </summary>
        protected override void InitializeCulture()
        {
            string language = (string)Session["lang"];
            if (language != null)
            {
                if (language != "")
                {
                    try
                    {
                        Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(language);
                        Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(language);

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
        /// Doubles each single quote so the value can sit inside a quoted literal of the
        /// concatenated procedure call; for example a'b becomes a''b. Null becomes an empty string.
        /// </summary>
        private string EscapaSql(string valor)
        {
            return valor == null ? "" : valor.Replace("'", "''");
        }

        /// <summary>
        /// Normalises a value that goes into the call without quotes. It must be a whole number,
        /// with an optional leading sign and surrounding blanks: " -12 " gives "-12". Empty text,
        /// decimals, separators or letters throw FormatException, and values outside the range of
        /// long throw OverflowException.
        /// </summary>
        private string NumeroSql(string valor)
        {
            return long.Parse((valor ?? "").Trim(), System.Globalization.NumberStyles.AllowLeadingSign, System.Globalization.CultureInfo.InvariantCulture).ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        private void CargaGrid(string fsServidor, string fsBase, bool Filtrar)
        {
            OdbcConnection dbConn;
            OdbcDataAdapter dbDatos;
            string strConn = "";


            // Operation 0 receives the ticket, procedure id, seven zero placeholders, an empty
            // string, the cedis and the selected tariff type, so the rows depend on the current
            // text boxes and the tariff selection.
            strSQL = "FHL..sp_FHL_FacturacionDistribucion 0,'" + EscapaSql(Session["sBase"].ToString()) + @"','" + EscapaSql(txtTicketPadre.Text.Trim()) + @"','"+EscapaSql(txtID_Procedimiento.Text.Trim())+@"',0,0,0,0,0,0,0,'','" + EscapaSql(txtCedis.Text.Trim()) + @"','" + EscapaSql(ddlTipoTarifa.SelectedValue.Trim()) + @"' "; //query con SP


            // The connection uses the server and database passed in, with the user and password
            // read from the appSettings keys UsuarioBaseDatos and ContrasenaBaseDatos.
            strConn = @"Driver={SQL Server}; Server=" + fsServidor + @"; Database=" + fsBase + @"; Uid=" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "; Pwd=" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];

            dbConn = new OdbcConnection(strConn);
            dbDatos = new OdbcDataAdapter(strSQL, dbConn);
            dbConn.Open();


            dsTemp = new DataSet();
            // The table is named tLocalidad, but the code below reads it as Tables[0].
            dbDatos.Fill(dsTemp, "tLocalidad");
            dbConn.Close();
            try
            {
                       
                if (dsTemp.Tables[0].Rows.Count > 0)
                {

                    GrLocalidad.DataSource = dsTemp;
                    // This DataBind is the page's own, so it binds the grid together with the
                    // page's other data-bound controls.
                    DataBind();



                }
                else
                {
                    // Binding null empties the grid when no rows return; the catch does the same
                    // when the result has no table.
                    GrLocalidad.DataSource = null;
                    DataBind();
                }
            }
            catch (Exception)
            {
                GrLocalidad.DataSource = null;
                DataBind();
            }
        }

        private void CargaOrigen(string fsServidor, string fsBase, bool Filtrar)
        {
            OdbcConnection dbConn;
            OdbcDataAdapter dbDatos;
            string strConn = "";


            // Operation 1 returns the origin list. Like the other list loaders it expects the
            // columns id and Descripcion, and binding replaces the list's items.
            strSQL = "FHL..sp_FHL_FacturacionDistribucion 1,'" + EscapaSql(Session["sBase"].ToString()) + @"','" + EscapaSql(txtTicketPadre.Text.Trim()) + @"','" + EscapaSql(txtID_Procedimiento.Text.Trim()) + @"' "; //query con SP


            strConn = @"Driver={SQL Server}; Server=" + fsServidor + @"; Database=" + fsBase + @"; Uid=" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "; Pwd=" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];

            dbConn = new OdbcConnection(strConn);
            dbDatos = new OdbcDataAdapter(strSQL, dbConn);
            dbConn.Open();

            dsTemp = new DataSet();
            dbDatos.Fill(dsTemp, "tLocalidad");

            dbConn.Close();
            ddlEOrigen.DataTextField = "Descripcion";
            ddlEOrigen.DataValueField = "id";
            ddlEOrigen.DataSource = dsTemp;
            ddlEOrigen.DataBind();
        }

        private void CargaTipoTarifa(string fsServidor, string fsBase, bool Filtrar)
        {

            // A blank cedis is sent as "0" and written back to the box, so later calls that read
            // txtCedis also send "0".
            if (txtCedis.Text.Trim() == "")
            {
              txtCedis.Text = "0";   
            }

            OdbcConnection dbConn;
            OdbcDataAdapter dbDatos;
            string strConn = "";


            // Operation 10 also receives the procedure id and the cedis, so the tariff types
            // offered depend on both.
            strSQL = "FHL..sp_FHL_FacturacionDistribucion 10,'" + EscapaSql(Session["sBase"].ToString()) + @"','" + EscapaSql(txtTicketPadre.Text.Trim()) + @"','" + EscapaSql(txtID_Procedimiento.Text.Trim()) + @"',0,0,0,0,0,0,0,'','" + EscapaSql(txtCedis.Text.Trim()) + @"' "; //query con SP


            strConn = @"Driver={SQL Server}; Server=" + fsServidor + @"; Database=" + fsBase + @"; Uid=" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "; Pwd=" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];

            dbConn = new OdbcConnection(strConn);
            dbDatos = new OdbcDataAdapter(strSQL, dbConn);
            dbConn.Open();

            dsTemp = new DataSet();
            dbDatos.Fill(dsTemp, "tLocalidad");

            dbConn.Close();
            ddlTipoTarifa.DataTextField = "Descripcion";
            ddlTipoTarifa.DataValueField = "id";
            ddlTipoTarifa.DataSource = dsTemp;
            ddlTipoTarifa.DataBind();
        }

        private void CargaDestino(string fsServidor, string fsBase, bool Filtrar)
        {
            OdbcConnection dbConn;
            OdbcDataAdapter dbDatos;
            string strConn = "";


            // Operation 2 fills the destination list.
            strSQL = "FHL..sp_FHL_FacturacionDistribucion 2,'" + EscapaSql(Session["sBase"].ToString()) + @"','" + EscapaSql(txtTicketPadre.Text.Trim()) + @"','" + EscapaSql(txtID_Procedimiento.Text.Trim()) + @"' "; //query con SP


            strConn = @"Driver={SQL Server}; Server=" + fsServidor + @"; Database=" + fsBase + @"; Uid=" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "; Pwd=" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];

            dbConn = new OdbcConnection(strConn);
            dbDatos = new OdbcDataAdapter(strSQL, dbConn);
            dbConn.Open();

            dsTemp = new DataSet();
            dbDatos.Fill(dsTemp, "tLocalidad");

            dbConn.Close();
            ddlEDestino.DataTextField = "Descripcion";
            ddlEDestino.DataValueField = "id";
            ddlEDestino.DataSource = dsTemp;
            ddlEDestino.DataBind();
        }

        private void CargaFamilia(string fsServidor, string fsBase, bool Filtrar)
        {
            OdbcConnection dbConn;
            OdbcDataAdapter dbDatos;
            string strConn = "";


            // Operation 3 fills the vehicle family list.
            strSQL = "FHL..sp_FHL_FacturacionDistribucion 3,'" + EscapaSql(Session["sBase"].ToString()) + @"','" + EscapaSql(txtTicketPadre.Text.Trim()) + @"','" + EscapaSql(txtID_Procedimiento.Text.Trim()) + @"' "; //query con SP


            strConn = @"Driver={SQL Server}; Server=" + fsServidor + @"; Database=" + fsBase + @"; Uid=" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "; Pwd=" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];

            dbConn = new OdbcConnection(strConn);
            dbDatos = new OdbcDataAdapter(strSQL, dbConn);
            dbConn.Open();

            dsTemp = new DataSet();
            dbDatos.Fill(dsTemp, "tLocalidad");

            
            dbConn.Close();
            ddlFamilia.DataTextField = "Descripcion";
            ddlFamilia.DataValueField = "id";
            ddlFamilia.DataSource = dsTemp;
            ddlFamilia.DataBind();
        }


        private void Cargazona(string fsServidor, string fsBase, bool Filtrar)
        {
            OdbcConnection dbConn;
            OdbcDataAdapter dbDatos;
            string strConn = "";


            // Operation 4 fills the zone list.
            strSQL = "FHL..sp_FHL_FacturacionDistribucion 4,'" + EscapaSql(Session["sBase"].ToString()) + @"','" + EscapaSql(txtTicketPadre.Text.Trim()) + @"','" + EscapaSql(txtID_Procedimiento.Text.Trim()) + @"' "; //query con SP


            strConn = @"Driver={SQL Server}; Server=" + fsServidor + @"; Database=" + fsBase + @"; Uid=" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "; Pwd=" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];

            dbConn = new OdbcConnection(strConn);
            dbDatos = new OdbcDataAdapter(strSQL, dbConn);
            dbConn.Open();

            dsTemp = new DataSet();
            dbDatos.Fill(dsTemp, "tLocalidad");

            dbConn.Close();
            ddlZona.DataTextField = "Descripcion";
            ddlZona.DataValueField = "id";
            ddlZona.DataSource = dsTemp;
            ddlZona.DataBind();
        }


        private void CargaTipoEnvio(string fsServidor, string fsBase, bool Filtrar)
        {
            OdbcConnection dbConn;
            OdbcDataAdapter dbDatos;
            string strConn = "";


            // Operation 5 fills the shipment type list.
            strSQL = "FHL..sp_FHL_FacturacionDistribucion 5,'" + EscapaSql(Session["sBase"].ToString()) + @"','" + EscapaSql(txtTicketPadre.Text.Trim()) + @"','" + EscapaSql(txtID_Procedimiento.Text.Trim()) + @"' "; //query con SP


            strConn = @"Driver={SQL Server}; Server=" + fsServidor + @"; Database=" + fsBase + @"; Uid=" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "; Pwd=" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];

            dbConn = new OdbcConnection(strConn);
            dbDatos = new OdbcDataAdapter(strSQL, dbConn);
            dbConn.Open();

            dsTemp = new DataSet();
            dbDatos.Fill(dsTemp, "tLocalidad");

            dbConn.Close();
            ddlTipoEnvio.DataTextField = "Descripcion";
            ddlTipoEnvio.DataValueField = "id";
            ddlTipoEnvio.DataSource = dsTemp;
            ddlTipoEnvio.DataBind();
        }

        private void CargaCedis(string fsServidor, string fsBase, bool Filtrar)
        {
            OdbcConnection dbConn;
            OdbcDataAdapter dbDatos;
            string strConn = "";


            // Operation 11 lists the cedis. Unlike the other lists, it binds the columns ID_Cedis
            // and Cedis_Descripcion.
            strSQL = "FHL..sp_FHL_FacturacionDistribucion 11,'" + EscapaSql(Session["sBase"].ToString()) + @"','" + EscapaSql(txtTicketPadre.Text.Trim()) + @"','" + EscapaSql(txtID_Procedimiento.Text.Trim()) + @"' "; //query con SP


            strConn = @"Driver={SQL Server}; Server=" + fsServidor + @"; Database=" + fsBase + @"; Uid=" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "; Pwd=" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];

            dbConn = new OdbcConnection(strConn);
            dbDatos = new OdbcDataAdapter(strSQL, dbConn);
            dbConn.Open();

            dsTemp = new DataSet();
            dbDatos.Fill(dsTemp, "tLocalidad");

            dbConn.Close();
            ddlCedis.DataTextField = "Cedis_Descripcion";
            ddlCedis.DataValueField = "ID_Cedis";
            ddlCedis.DataSource = dsTemp;
            ddlCedis.DataBind();
        }
        

        /// <summary>
        /// Runs the same operation 6 read as CargaProcedimiento but copies only the cedis id and
        /// name, leaving txtID_Procedimiento and txtId_Tabulador as the user set them. The save
        /// handler calls it so that the cedis it sends is the one stored for the ticket.
        /// </summary>
        private void CargaProcedimiento2(string TicketBusqueda)
        {
            string strLeerSQL="", ua="";
            DataSet dsDatos = null;

            strLeerSQL = "FHL..sp_FHL_FacturacionDistribucion 6,'" + EscapaSql(Session["sBase"].ToString()) + @"','" + EscapaSql(TicketBusqueda.Trim()) + @"','" + EscapaSql(txtID_Procedimiento.Text.Trim()) + @"' "; //query con SP


            oPers.Servidor = Session["sServidor"].ToString().Trim();
            oPers.Sentencia = strLeerSQL;
            dsDatos = oPers.BuscaInfo();
            try
            {
                if (dsDatos.Tables[0].Rows.Count > 0)
                {
                    // If several rows return, the last row's values remain.
                    foreach (DataRow dr in dsDatos.Tables[0].Rows)
                    {
                        
                        txtCedis.Text = dr["id_cedis"].ToString();
                        lblCedisDesc.Text = dr["cedis"].ToString();
                        try
                        {
                            // SelectedValue throws when no item has that value, so -1 is tried
                            // next. If that item is also missing, the error reaches the outer
                            // catch and is shown.
                            ddlCedis.SelectedValue = txtCedis.Text.Trim(); 
                        }
                        catch
                        {
                            ddlCedis.SelectedValue = "-1";
                        }
                        
                        
                    }
                }
            }
            catch (Exception ex)
            {
                oPers.ShowMessage(ex.Message, this);
            }
        }

        /// <summary>
        /// Same operation 6 read as CargaProcedimiento2, but it also sets the procedure id, the
        /// service type label and the tabulador id. Page_Load and the cedis update call it before
        /// the list loaders, because those loaders send the procedure id it sets.
        /// </summary>
        private void CargaProcedimiento(string TicketBusqueda)
        {
            string strLeerSQL="", ua="";
            DataSet dsDatos = null;

            strLeerSQL = "FHL..sp_FHL_FacturacionDistribucion 6,'" + EscapaSql(Session["sBase"].ToString()) + @"','" + EscapaSql(TicketBusqueda.Trim()) + @"','" + EscapaSql(txtID_Procedimiento.Text.Trim()) + @"' "; //query con SP


            oPers.Servidor = Session["sServidor"].ToString().Trim();
            oPers.Sentencia = strLeerSQL;
            dsDatos = oPers.BuscaInfo();
            try
            {
                if (dsDatos.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dr in dsDatos.Tables[0].Rows)
                    {
                        txtID_Procedimiento.Text = dr["id"].ToString();
                        lblTipoServicio.Text = dr["descripcion"].ToString();
                        txtId_Tabulador.Text = dr["id_tabulador"].ToString();
                        txtCedis.Text = dr["id_cedis"].ToString();
                        lblCedisDesc.Text = dr["cedis"].ToString();
                        try
                        {
                            ddlCedis.SelectedValue = txtCedis.Text.Trim(); 
                        }
                        catch
                        {
                            ddlCedis.SelectedValue = "-1";
                        }
                        
                        
                    }
                }
            }
            catch (Exception ex)
            {
                oPers.ShowMessage(ex.Message, this);
            }
        }

        private void CargaDatosTarifa(string TicketBusqueda)
        {
            string strLeerSQL="", ua="";
            DataSet dsDatos = null;

            // Operation 8 reads the ticket's stored tariff and selects it in the five detail
            // lists. The first value with no matching item throws, the remaining assignments are
            // skipped, and the message is shown.
            strLeerSQL = "FHL..sp_FHL_FacturacionDistribucion 8,'" + EscapaSql(Session["sBase"].ToString()) + @"','" + EscapaSql(TicketBusqueda.Trim()) + @"','" + EscapaSql(txtID_Procedimiento.Text.Trim()) + @"' "; //query con SP


            oPers.Servidor = Session["sServidor"].ToString().Trim();
            oPers.Sentencia = strLeerSQL;
            dsDatos = oPers.BuscaInfo();
            try
            {
                if (dsDatos.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dr in dsDatos.Tables[0].Rows)
                    {

                        ddlEOrigen.SelectedValue=dr["ID_EstadoOrigen"].ToString();
                        ddlEDestino.SelectedValue=dr["ID_EstadoDestino"].ToString() ;
                        ddlFamilia.SelectedValue = dr["ID_vehiculofamilia"].ToString();
                        ddlZona.SelectedValue = dr["ID_zonafacturacion"].ToString();
                        ddlTipoEnvio.SelectedValue = dr["ID_TipoServicioFacturacion"].ToString();
                        
                        
                    }
                }
            }
            catch (Exception ex)
            {
                oPers.ShowMessage(ex.Message, this);
            }
        }

        protected void imgBuscaOrden_Click(object sender, ImageClickEventArgs e)
        {
            // Reloads the grid with the current ticket, procedure, cedis and tariff type.
            CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), txtTicketPadre.Text.Trim().Length > 0);
        }

        private void imgMuestraTodo_ServerClick(object sender, ImageClickEventArgs e)
        {
            CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), false);
        }

        private void imgEdit_Click(object sender, ImageClickEventArgs e)
        {
            // The first grid column must be a DataGridControls.CheckBoxColumn, otherwise this cast
            // throws.
            DataGridColumn column = GrLocalidad.Columns[0];
            DataGridControls.CheckBoxColumn checkBoxCol = (DataGridControls.CheckBoxColumn)column;
            if (checkBoxCol.SelectedIndexes.Length == 0)
            {
                oPers.ShowMessage("Debe seleccionar la Localidad a editar", this);
            }
            else
            {
                // Copies the second cell of each checked row into the session and the ticket box,
                // so with several checked rows the last one wins. A non-empty result then
                // redirects with it as the id.
                foreach (int ctr in checkBoxCol.SelectedIndexes)
                {
                    if (GrLocalidad.Items[ctr].Cells[1].Text != null)
                    {
                        Session["NoCondVenta"] = (GrLocalidad.Items[ctr].Cells[1].Text);
                        txtTicketPadre.Text = Session["NoCondVenta"].ToString();
                    }
                }
                if (txtTicketPadre.Text.Trim() != "")
                {
                    Response.Redirect("Fh_CatLocalidadEdit.aspx?id="+ txtTicketPadre.Text);
                }
            }
        }

        protected void imgNuevo_Click(object sender, ImageClickEventArgs e)
        {
            limpiar();
        }

        /// <summary>
        /// Resets the tabulador id and six selection lists to the item "0". Each list must contain
        /// that item, or SelectedValue throws. The cedis is left unchanged.
        /// </summary>
        private void limpiar()
        {
            txtId_Tabulador.Text = "";
            ddlEOrigen.SelectedValue = "0";
            ddlEDestino.SelectedValue = "0";
            ddlFamilia.SelectedValue = "0"; 
            ddlTipoEnvio.SelectedValue = "0"; 
            ddlZona.SelectedValue = "0";
            ddlTipoTarifa.SelectedValue = "0";
            
            
            
        }

        /// <summary>
        /// Manual mode makes the five detail lists editable and locks the tariff type list and the
        /// grid. HabilitaAutomatico does the exact reverse, so only one way of choosing values is
        /// open at a time.
        /// </summary>
        private void HabilitaManual()
        {
            ddlTipoEnvio.Enabled = true;
            ddlEOrigen.Enabled = true;
            ddlEDestino.Enabled = true;
            ddlFamilia.Enabled = true;
            ddlZona.Enabled = true; 
            ddlTipoTarifa.Enabled = false;

            GrLocalidad.Enabled = false;
        }
        
        private void HabilitaAutomatico()
        {
            ddlTipoEnvio.Enabled = false;
            ddlEOrigen.Enabled = false;
            ddlEDestino.Enabled = false;
            ddlFamilia.Enabled = false;
            ddlZona.Enabled = false;
            ddlTipoTarifa.Enabled = true;

            GrLocalidad.Enabled = true;
        }

        protected void GrLocalidad_ItemDataBound(object sender, DataGridItemEventArgs e)
        {

        }

        protected void imgMuestraTodo_Click(object sender, ImageClickEventArgs e)
        {
            CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), false);
        }

        /// <summary>
        /// Requires exactly one checked row, then copies its cells into the form: cell 1 is the
        /// tabulador id, and cells 2 to 6 are origin, destination, family, shipment type and zone.
        /// The grid's column order must match this mapping, which GrLocalidad_ItemCommand also
        /// uses.
        /// </summary>
        protected void imgEdit_Click1(object sender, ImageClickEventArgs e)
        {
            DataGridColumn column = GrLocalidad.Columns[0];
            DataGridControls.CheckBoxColumn checkBoxCol = (DataGridControls.CheckBoxColumn)column;
            if (checkBoxCol.SelectedIndexes.Length == 0)
            {
                oPers.ShowMessage("Debe seleccionar el registro a editar", this);
            }
            else
            {
                if (checkBoxCol.SelectedIndexes.Length > 1)
                {
                    oPers.ShowMessage("Debe seleccionar solo un registro", this);
                }
                else
                {
                    try
                    {
                    foreach (int ctr in checkBoxCol.SelectedIndexes)
                    {
                        // Each cell is HtmlEncoded before use. A value with no matching list item
                        // throws, and the catch shows the error.
                        txtId_Tabulador.Text = System.Web.HttpUtility.HtmlEncode(GrLocalidad.Items[ctr].Cells[1].Text);
                        ddlEOrigen.SelectedValue = System.Web.HttpUtility.HtmlEncode(GrLocalidad.Items[ctr].Cells[2].Text);
                        ddlEDestino.SelectedValue = System.Web.HttpUtility.HtmlEncode(GrLocalidad.Items[ctr].Cells[3].Text);
                        ddlFamilia.SelectedValue = System.Web.HttpUtility.HtmlEncode(GrLocalidad.Items[ctr].Cells[4].Text);
                        ddlTipoEnvio.SelectedValue = System.Web.HttpUtility.HtmlEncode(GrLocalidad.Items[ctr].Cells[5].Text);
                        ddlZona.SelectedValue = System.Web.HttpUtility.HtmlEncode(GrLocalidad.Items[ctr].Cells[6].Text);

                    }
                    }
                    catch (Exception ex)
                    {
                        oPers.ShowMessage(ex.Message, this);
                    }
                }
            }
        }

        protected void imgRegresa_Click(object sender, ImageClickEventArgs e)
        {
            Response.Redirect("FH_OrdenDistribucionCab.aspx");
        }

        /// <summary>
        /// Saves the form with operation 7. It refreshes the cedis, builds the call from ticket,
        /// procedure, tabulador, the five detail values, the session person id, cedis and tariff
        /// type, then reads Error and ErrorDesc from the result and reloads the grid on success.
        /// </summary>
        protected void imgGuarda_Click(object sender, ImageClickEventArgs e)
        {
            // A blank or zero ticket stops here, before any database work.
            if (txtTicketPadre.Text.Trim() == "" || txtTicketPadre.Text.Trim() == "0")
            {
                oPers.ShowMessage("El ticket es necesario", this);
                return;
            }
            // Refreshes txtCedis from the stored ticket before it is written into the call.
            CargaProcedimiento2(txtTicketPadre.Text.Trim());
            string strLeerSQL = "", ua="";
            DataSet dsDatos = null;

            strLeerSQL = "FHL..sp_FHL_FacturacionDistribucion 7,'" + EscapaSql(Session["sBase"].ToString()) + @"','" + EscapaSql(txtTicketPadre.Text.Trim()) + @"','" + EscapaSql(txtID_Procedimiento.Text.Trim()) +@"','" + EscapaSql(txtId_Tabulador.Text.Trim()) + @"' "; //query con SP
            
          // Each dropdown value goes through NumeroSql, so an empty selection or any text that is
          // not a signed whole number throws FormatException here; its message is shown and
          // nothing is sent to the database. The dropdowns must therefore always hold a numeric item, which is why
          // limpiar and the grid handlers select "0" rather than clearing them.
          try
          {
          strLeerSQL=  strLeerSQL +  " ," + NumeroSql(ddlEOrigen.SelectedValue) +"," +NumeroSql(ddlEDestino.SelectedValue) +"," + NumeroSql(ddlFamilia.SelectedValue) +"," + 
                                    NumeroSql(ddlTipoEnvio.SelectedValue) + "," + NumeroSql(ddlZona.SelectedValue) +"," + Session["id_Persona"].ToString()  +",'','"+ EscapaSql(txtCedis.Text) + "'," + NumeroSql(ddlTipoTarifa.SelectedValue) + " " ;
          }
          catch (FormatException ex)
          {
              oPers.ShowMessage(ex.Message, this);
              return;
          }

            oPers.Servidor = Session["sServidor"].ToString().Trim();
            oPers.Sentencia = strLeerSQL;
            dsDatos = oPers.BuscaInfo();
            try
            {
                if (dsDatos.Tables[0].Rows.Count > 0)
                {
                    // Each returned row shows its ErrorDesc, and ErrorPaso keeps the Error value
                    // of the last row.
                    foreach (DataRow dr in dsDatos.Tables[0].Rows)
                    {
                        ErrorPaso = dr["Error"].ToString();  
                        oPers.ShowMessage(dr["ErrorDesc"].ToString(), this);
                    }
                }
            }
            catch (Exception ex)
            {
                oPers.ShowMessage(ex.Message, this);
            }
            // Only a last Error of "0" counts as success. A result with no rows leaves ErrorPaso
            // empty, and the grid is not reloaded.
            if (ErrorPaso.Trim() == "0")
            {
                CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), txtTicketPadre.Text.Trim().Length > 0);
            }
        }

        protected void imgGuardaPrincipal_Click(object sender, ImageClickEventArgs e)
        {
        }

        protected void GrLocalidad_ItemCommand(object source, DataGridCommandEventArgs e)
        {
            // Handles the grid's Select command with the same cell layout as imgEdit_Click1,
            // filling the tabulador id and the detail lists from the clicked row.
            if (e.CommandName == "Select")
            {
              try
              {
                txtId_Tabulador.Text =  System.Web.HttpUtility.HtmlEncode(e.Item.Cells[1].Text);
                ddlEOrigen.SelectedValue =  System.Web.HttpUtility.HtmlEncode(e.Item.Cells[2].Text);
                ddlEDestino.SelectedValue = System.Web.HttpUtility.HtmlEncode(e.Item.Cells[3].Text);
                // An empty family cell is rendered as "&nbsp;", which matches no list item, so it
                // is mapped to "0". The other cells are taken as they are; an empty one makes
                // SelectedValue throw, and the error is shown as a message.
                ddlFamilia.SelectedValue = System.Web.HttpUtility.HtmlEncode(e.Item.Cells[4].Text.Replace("&nbsp;",""))==""?"0": System.Web.HttpUtility.HtmlEncode(e.Item.Cells[4].Text.Replace("&nbsp;",""));
                ddlTipoEnvio.SelectedValue = System.Web.HttpUtility.HtmlEncode(e.Item.Cells[5].Text);
                ddlZona.SelectedValue = System.Web.HttpUtility.HtmlEncode(e.Item.Cells[6].Text);
              }
              catch (Exception ex)
              {
                  oPers.ShowMessage(ex.Message, this);
              }

            }
        }

        protected void ddlTipoTarifa_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The selected tariff type is the last argument CargaGrid sends, so changing it
            // refilters the grid.
            CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), txtTicketPadre.Text.Trim().Length > 0);
        }

        protected void chkCapturaManual_CheckedChanged(object sender, EventArgs e)
        {
            // Each change of the box switches between manual and automatic mode.
            if (chkCapturaManual.Checked)
            {
                HabilitaManual();
            }
            else
            {
                HabilitaAutomatico();
            }
        }

        /// <summary>
        /// Assigns the chosen cedis to the ticket with operation 12. On success it reloads the
        /// ticket data and every list except the cedis list.
        /// </summary>
        protected void imgActualizaCedis_Click(object sender, ImageClickEventArgs e)
        {
            string strLeerSQL = "", ua="";
            DataSet dsDatos = null;
            // Rejects a blank value and -1, the value CargaProcedimiento falls back to when the
            // ticket's cedis is not listed.
            if (ddlCedis.SelectedValue.Trim() == "" || ddlCedis.SelectedValue.Trim() == "-1")
            {
                oPers.ShowMessage("Debes Seleccionar un cedis",this);
                return;
            }
            
            strLeerSQL = "FHL..sp_FHL_FacturacionDistribucion 12,'" + EscapaSql(Session["sBase"].ToString()) + @"','" + EscapaSql(txtTicketPadre.Text.Trim()) + @"',0,0 "; //query con SP
            
          // Only the cedis matters here, so the detail slots are zeros. The cedis passes through
          // NumeroSql, so non-numeric text throws.
          strLeerSQL=  strLeerSQL +  " ,0,0,0,0,0," + Session["id_Persona"].ToString()  +",'',"+ NumeroSql(ddlCedis.SelectedValue) +",0 " ;

            oPers.Servidor = Session["sServidor"].ToString().Trim();
            oPers.Sentencia = strLeerSQL;
            dsDatos = oPers.BuscaInfo();
            try
            {
                if (dsDatos.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dr in dsDatos.Tables[0].Rows)
                    {
                        ErrorPaso = dr["Error"].ToString();  
                        oPers.ShowMessage(dr["ErrorDesc"].ToString(), this);
                    }
                }
            }
            catch (Exception ex)
            {
                oPers.ShowMessage(ex.Message, this);
            }
            if (ErrorPaso.Trim() == "0")
            {
                    // Returns the controls to automatic mode, then follows Page_Load's load order.
                    // CargaProcedimiento reads the new cedis first, so the tariff type query uses
                    // it.
                    HabilitaAutomatico();

                    CargaProcedimiento(txtTicketPadre.Text.Trim());
                    CargaTipoTarifa(Session["sServidor"].ToString(), Session["sBase"].ToString(), true);
                    CargaOrigen(Session["sServidor"].ToString(), Session["sBase"].ToString(), true);
                    CargaDestino(Session["sServidor"].ToString(), Session["sBase"].ToString(), true);
                    CargaFamilia(Session["sServidor"].ToString(), Session["sBase"].ToString(), true);
                    Cargazona(Session["sServidor"].ToString(), Session["sBase"].ToString(), true);
                    CargaTipoEnvio(Session["sServidor"].ToString(), Session["sBase"].ToString(), true);

                    try
                    {
                        CargaDatosTarifa(txtTicketPadre.Text.Trim());
                    }
                    catch
                    {

                    }
                
            }
        }

        
    }
}
