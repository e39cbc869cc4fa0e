/*
 * Creates or edits a shipping manifest header from session data and a set of selection lists. Each
 * request copies the server, database, person and entity from session into the shared data helper
 * `oPers`. The first request fills the operator, auxiliary, vehicle-type and zone lists, and in
 * Edit mode loads the stored manifest and selects the matching entries. Choosing a vehicle type
 * reloads the economic-number list for that type. Saving checks the required choices, runs a
 * stored-procedure call built from the controls and session, and on success appends that call to a
 * per-day text log.
 */
using System;
using System.Data;
using System.Data.Sql; 
using System.Data.SqlClient; 
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Net;     // Clases de .NET para utilizar la red
using System.IO;      // Clases de .NET para acceder a la entrada/salida
using System.Globalization;

using Westwind.Web.Controls; 

namespace SylaLio
{
    public class FH_ManifiestoCab_Edit : System.Web.UI.Page
    {
        protected HtmlForm form1;
        protected Label lbTitulo;
        protected Label lbManifiesto;
        protected Label lbMan;
        protected TextBox txtManifiesto;
        protected Label lbOperador;
        protected DropDownList cmbOperador;
        protected Label lbAuxiliar;
        protected DropDownList cmbAuxiliar;
        protected Label lbReferencia;
        protected TextBox txtReferencia;
        protected Label lbZonaCliente;
        protected TextBox txtZonaCli;
        protected Label lbVehiculo;
        protected DropDownList cmbvehiculo;
        protected Label lblNumEco;
        protected DropDownList cmbNumEco;
        protected Label lblTipoEnvio;
        protected DropDownList cmbTipoEnvio;
        protected Label lblZona;
        protected DropDownList cmbZona;
        protected Label lblFechaEmbarque;
        protected jQueryDatePicker da_Ini;
        protected ImageButton imgRegresar;
        protected ImageButton imgGuarda;
        protected DropDownList CBO_Mensajes;

        string strSQL = "";
        string connectionString = "";
        string fecha = "";
        /// <summary>
        /// Shared query helper: each loader sets `Sentencia` and then calls `BuscaInfo` or
        /// `Ejecuta`, so a statement must be run before the next one is assigned; `Servidor` and
        /// `DataBase` are set in `Page_Load` before any query.
        /// </summary>
        private clsPersLorraVio oPers = new clsPersLorraVio();
        private string lsServidor = "";
        private string lsBase = "";
        /// <summary>
        /// Copied from session on every request; `lsEntidad` becomes the last argument of the save
        /// procedure.
        /// </summary>
        private string lsIdPersona = "";
        private string lsEntidad = "";

        /// <summary>
        /// Calling `ToString` on a missing session key throws a `NullReferenceException`, so this
        /// page needs all four keys set before it is opened.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {

            lsServidor = Session["sServidor"].ToString();
            lsBase = Session["sBase"].ToString();
            lsIdPersona = Session["Id_persona"].ToString();
            lsEntidad = Session["Entidad"].ToString();
            oPers.Servidor = lsServidor;
            oPers.DataBase = lsBase;
            // The loaders add items without clearing them, so running them again on a postback
            // would duplicate every entry; after the first request the lists are kept between
            // postbacks.
            if (!IsPostBack)
            {
                CargaOperador();
                CargaAuxiliar();
                CargaVehiculo();
                CargaZona();
                // This must run after the loaders, because it selects entries by searching the
                // lists they filled.
                if (Session["Accion"].ToString() == "Edit")
                {
                    llenaObjetos(sender, e);
                }

              
            }
        }

        private void CargaZona()
        {
            ListItem ListItems = null;

            // The union adds a `-1`/`Sel.` placeholder, and ordering by the id column puts it
            // before any id greater than -1; column 1 becomes the item text and column 0 its
            // value.
            oPers.Sentencia = "select zona,descripcion from fhl..zona with(nolock) union select -1,'Sel.' order by 1 ";
            DataSet ds = oPers.BuscaInfo();
            foreach (DataRow r in ds.Tables[0].Rows)
            {
                ListItems = new ListItem(r[1].ToString().Trim(), r[0].ToString().Trim());
                cmbZona.Items.Add(ListItems);
            }
        }
        private void llenaObjetos(object sender, EventArgs e)
        {
            ListItem Item = null;

            // Reads one manifest, joining names, zone, vehicle type and unit through left joins,
            // so a missing related row leaves that column null instead of dropping the manifest.
            oPers.Sentencia = "select id_manifiesto manifiesto,ma_referencia referencia,op.id_persona op_id_persona,isnull(rtrim(op.Per_nombre),'')+' '+isnull(rtrim(op.per_Paterno),'')+' '+isnull(rtrim(op.per_Materno),'') operador, ";
            oPers.Sentencia += "aux.id_persona aux_id_persona,isnull(rtrim(aux.Per_nombre),'')+' '+isnull(rtrim(aux.per_Paterno),'')+' '+isnull(rtrim(aux.per_Materno),'') auxiliar, ";
            oPers.Sentencia += "mon.id_persona mon_id_persona,isnull(rtrim(mon.Per_nombre),'')+' '+isnull(rtrim(mon.per_Paterno),'')+' '+isnull(rtrim(mon.per_Materno),'') montacarguista,ma_zonacliente, ";
            oPers.Sentencia += "zo.descripcion zona,convert(char(20),ma_fechaEmbarque,103) entrega, ";
            oPers.Sentencia += "case when id_tipoenvio =1 then 'Local' ";
            oPers.Sentencia += "else 'Foraneo' ";
            oPers.Sentencia += "end tipo,tv_descripcion,unt_noEconomico  ";
            oPers.Sentencia += "from fhl..fh_manifiesto man with(nolock) ";
            oPers.Sentencia += "left join fh_gestion..fh_persona op with(nolock)on op.id_persona=man.id_personaOperador ";
            oPers.Sentencia += "left join fh_gestion..fh_persona mon with(nolock)on mon.id_persona=man.id_montacarguista ";
            oPers.Sentencia += "left join fh_gestion..fh_persona aux with(nolock)on aux.id_persona=man.id_auxiliar  ";
            oPers.Sentencia += "left join fhl..zona zo with(nolock)on zo.zona=man.id_zona ";
            oPers.Sentencia += "left join fhl..fh_tipovehiculo ve with(nolock)on ve.id_tipovehiculo=man.id_unidadTransporte ";
            oPers.Sentencia += "left join  fhl..fh_transporteunidad tu with(nolock)on tu.id_tipovehiculo=ve.id_tipovehiculo and tu.id_unidadtransporte=man.id_transunid ";
            oPers.Sentencia += "where 	id_manifiesto=" + Session["id_manifiesto"].ToString();
            DataSet ds = oPers.BuscaInfo();

            if (ds.Tables[0].Rows.Count > 0)
            {
                txtManifiesto.Text = ds.Tables[0].Rows[0]["manifiesto"].ToString();
                
                cmbOperador.ClearSelection();
                // Operator and auxiliary are matched by id value; vehicle, economic number,
                // shipment type and zone below are matched by display text instead.
                Item = cmbOperador.Items.FindByValue(ds.Tables[0].Rows[0]["op_id_persona"].ToString().Trim());
                if (Item != null)
                    Item.Selected = true;
                
                cmbAuxiliar.ClearSelection();
                Item = cmbAuxiliar.Items.FindByValue(ds.Tables[0].Rows[0]["aux_id_persona"].ToString().Trim());
                if (Item != null)
                    Item.Selected = true;
                
                txtReferencia.Text = ds.Tables[0].Rows[0]["referencia"].ToString();
                txtZonaCli.Text = ds.Tables[0].Rows[0]["ma_zonacliente"].ToString();

                cmbvehiculo.ClearSelection();
                Item = cmbvehiculo.Items.FindByText(ds.Tables[0].Rows[0]["tv_descripcion"].ToString().Trim());
                if (Item != null)
                    Item.Selected = true;
                // Rebuilds `cmbNumEco` for the vehicle type just selected; without it the
                // economic-number list would not hold the stored unit. If no vehicle matched, the
                // first item's value is used as the filter.
                cmbvehiculo_SelectedIndexChanged(sender, e);

                cmbNumEco.ClearSelection();
                Item = cmbNumEco.Items.FindByText(ds.Tables[0].Rows[0]["unt_noEconomico"].ToString().Trim());
                if (Item != null)
                    Item.Selected = true;

                cmbTipoEnvio.ClearSelection();
                // The query turns `id_tipoenvio` 1 into `Local` and any other value into
                // `Foraneo`, so only items with those exact texts can match.
                Item = cmbTipoEnvio.Items.FindByText(ds.Tables[0].Rows[0]["tipo"].ToString().Trim());
                if (Item != null)
                    Item.Selected = true;

                // Style 103 gives dd/mm/yyyy inside a `char(20)`, so the text carries trailing
                // spaces; `DateTime.Parse` in the save handler accepts them.
                da_Ini.Text = ds.Tables[0].Rows[0]["entrega"].ToString();
                cmbZona.ClearSelection();
                Item = cmbZona.Items.FindByText(ds.Tables[0].Rows[0]["zona"].ToString().Trim());
                if (Item != null)
                    Item.Selected = true;
                
              

            }
        }
        protected void imgGuarda_Click(object sender, ImageClickEventArgs e)
        {
            string strQuery = "";
            string strQuery2 = "";
            int res = 0;
            int sNoec = 0;
            string manifiesto = "";
            string sSentencia = "";
            // The checks run in this order, and only the first failing one shows its message, so
            // nothing is saved until all three pass.
            if (cmbOperador.SelectedValue == "-1")
            {
                cmbOperador.ClearSelection();
                oPers.ShowMessage("Debe Seleccionar un Operador", this);

            }
            else if (cmbvehiculo.SelectedValue == "-1")
            {
                cmbvehiculo.ClearSelection();
                oPers.ShowMessage("Debe Seleccionar unidad de transporte", this);
            }
            else if (cmbNumEco.SelectedValue == "-1" || cmbNumEco.SelectedValue == "")
            {
                cmbNumEco.ClearSelection();
                oPers.ShowMessage("Debe el numero economico", this);
            }

            else
            {
                try
                {
                    string auxiliar = "";
                    // An auxiliary with an empty value is sent as `-1`, the same value the
                    // placeholder uses.
                    if (cmbAuxiliar.SelectedValue.Trim().Length == 0)
                    {
                        auxiliar = "-1";
                    }
                    else
                        {
                            auxiliar = cmbAuxiliar.SelectedValue;
                        }
                    
                    // `sNoec` comes from the item's value; the test on blank text only decides
                    // whether to parse it.
                    if (cmbNumEco.SelectedItem.ToString().Trim() == "")
                    {
                        sNoec = 0;
                    }
                    else
                    {
                        sNoec = int.Parse(cmbNumEco.SelectedValue.ToString());
                    }


                    // `PadLeft(2)` pads with spaces, which the next line turns into zeros: 5 March
                    // 2024 gives `2024 3 5`, then `20240305`. Parsing uses the current culture.
                    fecha = DateTime.Parse(da_Ini.Text).Year.ToString() + DateTime.Parse(da_Ini.Text).Month.ToString().PadLeft(2) + DateTime.Parse(da_Ini.Text).Day.ToString().PadLeft(2);
                    fecha = fecha.Replace(" ", "0");

                    // Argument order: session person, vehicle type, auxiliary, manifest id (`0`
                    // when creating), session person again, operator, reference and client zone as
                    // quoted text with single quotes doubled, zone, a literal 0, shipment type,
                    // date, economic number and entity.
                    oPers.Sentencia = "exec fhl..sp_WebManifiestoAdd " + Session["id_persona"].ToString() + "," + Entero(cmbvehiculo.SelectedValue.ToString()) + "," + Entero(auxiliar) + "," + Session["id_manifiesto"].ToString()+"," + Session["id_persona"].ToString () + ", " +
                         Entero(cmbOperador.SelectedValue.ToString()) + ",'" + txtReferencia.Text.Trim().Replace("'", "''") + "','" +
                         txtZonaCli.Text.Trim().Replace("'", "''") + "'," + Entero(cmbZona.SelectedValue.ToString()) + ",0," + Entero(cmbTipoEnvio.SelectedValue.ToString()) + ",'" + fecha + "'," + sNoec + ","+lsEntidad ;

                    // The statement is copied here because the lookup for the new id overwrites
                    // `oPers.Sentencia` before the log is written.
                    sSentencia = oPers.Sentencia;
                    
                    res = oPers.Ejecuta();
                    // Only a positive result counts as saved; any other result shows no message at
                    // all.
                    if (res > 0)
                    {
                        
                        try
                        {
                        // An id of `0` means a new manifest, so the new id is taken as the first
                        // row of all manifest ids sorted in descending order.
                        if (Session["id_manifiesto"].ToString() == "0")
                            {
                                oPers.Sentencia = "select id_manifiesto from fhl..fh_manifiesto order by 1 desc";
                                DataSet ds = oPers.BuscaInfo();
                                manifiesto = ds.Tables[0].Rows[0]["id_manifiesto"].ToString();
                                bitacora(sSentencia, manifiesto);
                            }
                            else
                            {
                                bitacora(sSentencia, Session["id_manifiesto"].ToString());
                            }
                        }
                        catch (Exception)
                        {
                            // The manifest is already saved at this point; a failed log write does not change that.
                        }
                        


                        oPers.ShowMessage("Se registro el Manifiesto", this);
                        
                       

                    }
                }
                catch (Exception ex)
                {
                    // Errors from parsing the date, from `Entero` or from the procedure call all
                    // end up here and are shown with the exception text.
                    oPers.ShowMessage("No Se guardo el Manifiesto " + ex.Message, this);
                }
                finally
                {

                }
            }
        }
        /// <summary>
        /// Parses an optionally signed whole number with surrounding blanks and writes it back with
        /// the invariant culture, so `" -1 "` becomes `-1` and `007` becomes `7`; any other text
        /// throws `FormatException`.
        /// </summary>
        private static string Entero(string valor)
        {
            return long.Parse(valor.Trim(), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }
        protected void imgRegresar_Click(object sender, ImageClickEventArgs e)
        {
            Response.Redirect("FH_Manifiesto_Cab.aspx");
        }
        private void bitacora(string sMensaje, string manifiesto)
        {

            // `Today` carries a midnight time, so each manifest gets one log file per day. The
            // name comes from a culture-dependent `ToString` with `/` and `:` replaced by `_`.
            DateTime servidor = DateTime.Today;
            string hoy = "";

            hoy = servidor.ToString();
            System.IO.FileInfo log = new System.IO.FileInfo(@"c:\dyclass\" + hoy.Replace("/", "_").Replace(":", "_").Trim() + "_MAN_" + manifiesto.Trim()+ ".txt");

            // `AppendText` creates the file if needed and otherwise adds to the end, so repeated
            // saves on the same day build up in one file.
            System.IO.StreamWriter sw = log.AppendText();
            try
            {

                sw.WriteLine(servidor.ToString() + "_" + sMensaje);
                sw.Close();
            }

            finally
            {
                if (sw != null)
                    ((IDisposable)sw).Dispose();
            }

        }

        private void CargaOperador()
        {
            ListItem ListItems = null;

            // Operators are people with role 6 and a non-null `per_imei`; `UNION` also removes
            // duplicate rows, so a person matching through more than one role row appears only
            // once.
            oPers.Sentencia = "Select  p.id_persona,isnull(rtrim(Per_nombre),'')+' '+isnull(rtrim(per_Paterno),'')+' '+isnull(rtrim(per_Materno),'') from fh_gestion..fh_persona p with(nolock) ";
            oPers.Sentencia += "inner join fh_gestion..fh_personaroll pr with(nolock)  on pr.id_persona=p.id_persona ";
            oPers.Sentencia += "where id_roll=6 and per_imei is not null union select -1,'Sel.' order by 1 ";


            DataSet ds = oPers.BuscaInfo();
            foreach (DataRow r in ds.Tables[0].Rows)
            {
                ListItems = new ListItem(r[1].ToString().Trim(), r[0].ToString().Trim());
                cmbOperador.Items.Add(ListItems);
            }
        }
        private void CargaAuxiliar()
        {
            ListItem ListItems = null;

            oPers.Sentencia = "Select  p.id_persona,isnull(rtrim(Per_nombre),'')+' '+isnull(rtrim(per_Paterno),'')+' '+isnull(rtrim(per_Materno),'') from fh_gestion..fh_persona p with(nolock) ";
            oPers.Sentencia += "inner join fh_gestion..fh_personaroll pr with(nolock)  on pr.id_persona=p.id_persona ";
            // Auxiliaries are people with role 24, with the same placeholder and ordering as the
            // other lists.
            oPers.Sentencia += "where id_roll=24 union select -1,'Sel.' order by 1 ";
            DataSet ds = oPers.BuscaInfo();
            foreach (DataRow r in ds.Tables[0].Rows)
            {
                ListItems = new ListItem(r[1].ToString().Trim(), r[0].ToString().Trim());
                cmbAuxiliar.Items.Add(ListItems);
            }
        }
        private void CargaVehiculo()
        {
            ListItem ListItems = null;

            // Unlike the other lists this query reads without `nolock`; item values are
            // vehicle-type ids, which the save handler passes through `Entero`.
            oPers.Sentencia = "select id_tipoVehiculo,tv_descripcion from fhl..fh_tipovehiculo union select -1,'Sel.' order by 1 ";

            DataSet ds = oPers.BuscaInfo();
            foreach (DataRow r in ds.Tables[0].Rows)
            {
                ListItems = new ListItem(r[1].ToString().Trim(), r[0].ToString().Trim());
                cmbvehiculo.Items.Add(ListItems);
            }
        }
        protected void cmbvehiculo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The list is cleared first so that changing the vehicle repeatedly does not pile up
            // units from earlier types.
            cmbNumEco.Items.Clear();
            ListItem ListItems = null;
            oPers.Sentencia = "select id_unidadTransporte,rtrim(cast(unt_noEconomico as char(10))) from fhl..fh_transporteunidad tu with(nolock) ";
            oPers.Sentencia += "inner join fhl..fh_tipovehiculo tv with(nolock) on tv.id_tipovehiculo=tu.id_tipovehiculo ";
            // With the placeholder vehicle selected, the filter is `-1`, and the list then holds
            // the placeholder plus any units stored under type -1.
            oPers.Sentencia += "where tu.id_tipovehiculo=" + Entero(cmbvehiculo.SelectedValue.ToString()) + " union select -1,'Sel.' order by 1 ";
            DataSet ds = oPers.BuscaInfo();
            foreach (DataRow r in ds.Tables[0].Rows)
            {
                ListItems = new ListItem(r[1].ToString().Trim(), r[0].ToString().Trim()); 
                cmbNumEco.Items.Add(ListItems);
            }
        }
    }
}
