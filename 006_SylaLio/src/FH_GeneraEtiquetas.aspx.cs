/*
 * Builds and prints product labels for the incident held in session, choosing the flow by the
 * session's Entidad value. For 173, CargaGrid lists received serial items. On print, each selected
 * row's part and serial go as an XML request to the web service behind ExecWebService, the reply's
 * RMA, notes, country of origin and default-country flag are read, and ImprimeEtiqueta sends a
 * label command string to a raw printer. For 268, order lines are expanded into one row per unit
 * with a generated tag, and each selected row is printed through a Crystal Reports template. Every
 * query goes through oPers: SQL is assigned to Sentencia and BuscaInfo returns a DataSet, so
 * Page_Load sets its server and database before anything runs.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using System.Collections;
using System.Xml;
using ConsumeCalranex_WS;

namespace SylaLio
{
	/// <summary>
	/// Web page whose two grids, grdPartidas and grdEtiquetasOCE, hold the candidate labels for
	/// entities 173 and 268; the print button reads the checked rows back from the rendered grid
	/// cells.
	/// </summary>
	public class FH_GeneraEtiquetas : System.Web.UI.Page
	{
		protected HtmlForm form1;
		protected Label lbOrdenEntrada;
		protected DropDownList CBO_Mensajes;
		protected DataGrid grdPartidas;
		protected DataGrid grdEtiquetasOCE;
		protected ImageButton imgRegresar;
		protected ImageButton imgImprime;
		protected ImageButton imgSeleccionaTodo;

		/// <summary>
		/// Data-access helper shared by every method here: a query is placed in Sentencia and run
		/// by BuscaInfo; it also shows messages and supplies grid header captions.
		/// </summary>
		private clsPersLorraVio oPers = new clsPersLorraVio();
		/// <summary>
		/// Table of one row per physical label for entity 268, given its columns by GeneraTabla and
		/// filled in CargaGrid.
		/// </summary>
		private DataTable dtEtiquetasOCE = new DataTable();

		protected void Page_Load(object sender, EventArgs e)
		{
			// Set on every request, including postbacks, because each page instance gets a new
			// oPers and every later query depends on these two values.
			oPers.Servidor = Session["sServidor"].ToString();
			oPers.DataBase = Session["sBase"].ToString();

			if (!Page.IsPostBack)
			{
				// The select-all toggle lives in session as the text "True" or "False" so
				// imgSeleccionaTodo_Click can flip it across postbacks; it starts as "False".
				if (Session["SeleccionaTodo"] == null)
					Session.Add("SeleccionaTodo","False");
				CargaGrid();
			}
			// The culture is also set in InitializeCulture, which runs earlier in the page
			// lifecycle; this repeats it using the session language code.
			String lang = Session["lang"].ToString();
			if (lang != null)
			{
				if (Session["lang"] == null)
					Session.Add("lang", lang);
				if (lang != "")
				{
					try
					{
						System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(lang);
						System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(lang);
					}
					catch (Exception ex)
					{
						oPers.ShowMessage("Idioma no soportado", this);
						return;
					}
				}
			}
		}

		/// <summary>
		/// Runs before Page_Load, so formatting during the load already uses the session language;
		/// an unknown culture name throws inside the try and only shows a message.
		/// </summary>
		protected override void InitializeCulture()
		{
            String lang = Session["lang"].ToString();
			if (lang != null && lang != "")
			{
                try
				{
					System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(lang);
					System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(lang);
				}
				catch (Exception ex)
				{
					oPers.ShowMessage("Idioma no soportado", this);
					return;
				}
			}

		}

		protected void imgIm_Click(object sender, ImageClickEventArgs e)
		{

		}

		private void CargaGrid()
		{
            DataSet ds=null;
			// Entity 173 shows grdPartidas with one row per received serial of the incident's
			// entry; the source warehouse falls back to MX1 when the left join to the order header
			// finds nothing.
			if (Session["Entidad"].ToString() == "173") {
				grdEtiquetasOCE.Visible = false;
				oPers.Sentencia = "select p.claveproducto,e.id_incidencia,esl.serie,ltrim(rtrim(p.descripcion)) descripcion,Oen_referencia, isnull(a.descripcion,'MX1') AlmacenOrigen "; 
				oPers.Sentencia += " from DETALLEeNTRADA de with (nolock) ";
				oPers.Sentencia += " inner join entrada e with (nolock) on de.almacen=e.almacen and de.añoept = e.añoept and de.entradapt=e.entradapt";
				oPers.Sentencia += " inner join producto p with (nolock) on p.producto=de.producto";
				oPers.Sentencia += " inner join existenciaserielote esl with (nolock) on esl.producto =de.producto and de.consecutivo =esl.consecutivo and de.almacen=esl.almacen";
				oPers.Sentencia += " inner join ordenentrada  oe with (nolock) on oe.id_incidencia=e.id_incidencia";
				oPers.Sentencia += " Left Outer join B2b_3b11cab f with (nolock) On C3B11_SOHOrderNumber = oe.Oen_referencia";
				oPers.Sentencia += " Left Outer join  almacen a with (nolock) on f.almacen=a.almacen";
				// The incident id from session is placed directly into the SQL text, so it must be
				// numeric.
				oPers.Sentencia += " where e.id_incidencia=" + Session["id_incidencia"].ToString();
				grdPartidas.DataSource = ds;
				grdPartidas.DataBind();
                grdPartidas.Visible = true;
				grdEtiquetasOCE.Visible = false;
			}else if (Session["Entidad"].ToString() == "268") {
				// Entity 268 shows grdEtiquetasOCE, built from the incident's output-order lines
				// joined to the engineer (client type 13) and product.
				grdEtiquetasOCE.Visible = true;
				grdPartidas.Visible = false;
				oPers.Sentencia = "select Inc_identificador as Job,claveproducto,ltrim(rtrim(descripcion)) Descripcion,osd_Cantidad as Cantidad,";
				// Tag starts as incident id, dash, product id and a trailing dash, e.g.
				// "1500-42-"; the per-unit suffix is appended below.
				oPers.Sentencia += " ltrim(rtrim(convert(char(18),osa.id_incidencia)))+'-'+ltrim(rtrim(convert(char(10),osade.producto)))+'-' as Tag,";
				oPers.Sentencia += "ltrim(rtrim(razonsocial))as Ingeniero,ltrim(rtrim(osa_Observaciones)) as Observaciones,collection as Tipo ";
				oPers.Sentencia += " from ordensalidadetalle osade with (nolock)";
				oPers.Sentencia += " inner join ordensalida osa with (nolock) on osa.id_ordensalida = osade.id_ordensalida ";
				oPers.Sentencia += " inner join Fh_Gestion..Fh_Incidencia i with (nolock) on i.Id_Incidencia = osa.Id_Incidencia ";
				oPers.Sentencia += " inner join cliente per with (nolock) on per.cliente=osa.ID_Ingeniero and per.tipocliente=13 ";
				oPers.Sentencia += " inner join producto p with (nolock) on p.producto=osade.producto";
				oPers.Sentencia += " where osa.id_incidencia=" + Session["id_incidencia"].ToString();
			}
			if (Session["Entidad"].ToString() == "173") {			
				ds = oPers.BuscaInfo();
				grdPartidas.DataSource = ds;
				grdPartidas.DataBind();
			}else {
				// Any entity other than 173 takes this branch and expects the columns of the 268
				// query.
				DataSet dsEtiquetasOCE = oPers.BuscaInfo();
				GeneraTabla();
				DataRow row;
				int contador = 1;
				int PrefijoTag = 1;
				foreach (DataRow tbl in dsEtiquetasOCE.Tables[0].Rows){
					// Each source line yields Cantidad label rows, each with quantity 1; a
					// Cantidad of 0 yields none, and a non-integer value makes int.Parse throw.
					for (int x=0; x<int.Parse(tbl["Cantidad"].ToString());x++){
						row = dtEtiquetasOCE.NewRow();
						row["Job"] = tbl["Job"].ToString();
						row["ClaveProducto"] = tbl["Claveproducto"].ToString();
						row["Descripcion"] = tbl["Descripcion"].ToString();
						// Suffix is the source line number followed by the unit number: two units
						// on the first line give "1500-42-11" and "1500-42-12", and one unit on
						// the second line gives "1500-77-21".
						row["Tag"] =tbl["Tag"].ToString() + PrefijoTag.ToString() + contador.ToString();
						row["Cantidad"] = 1;
						row["Ingeniero"] = tbl["Ingeniero"].ToString();
						row["Observaciones"] = tbl["Observaciones"].ToString();
						row["Tipo"] = tbl["Tipo"].ToString();
						dtEtiquetasOCE.Rows.Add(row);
						contador ++;
					}
					// The line number advances and the unit counter restarts at 1 for each source
					// line.
					PrefijoTag++;
					contador = 1;
				}
                // The filled table is wrapped in a new DataSet for binding.
                ds=new DataSet();
                ds.Tables.Add(dtEtiquetasOCE);
                grdEtiquetasOCE.DataSource = ds;
				grdEtiquetasOCE.DataBind();
			}
		}

		protected void imgSeleccionaTodo_Click(object sender, ImageClickEventArgs e)
		{
			// Works on the first column of grdPartidas, which must be a
			// DataGridControls.CheckBoxColumn or the cast throws.
			DataGridColumn ochkColum = grdPartidas.Columns[0];
			DataGridControls.CheckBoxColumn chkColum = (DataGridControls.CheckBoxColumn)ochkColum;
			if (Session["SeleccionaTodo"].ToString() == "False")
				Session["SeleccionaTodo"] = "True";
			else
				Session["SeleccionaTodo"] = "False";
				
			// Flips the session flag and applies it, so repeated clicks alternate between checking
			// and clearing every row.
			chkColum.SeleccionarTodos(bool.Parse(Session["SeleccionaTodo"].ToString()));
		}

		protected void imgImprime_Click(object sender, ImageClickEventArgs e)
		{
			// The checkbox column comes from whichever grid the entity uses; for any other entity
			// it stays null and reading SelectedIndexes throws.
			DataGridColumn ochkColum = null;
            if (Session["Entidad"].ToString() == "173") {
				ochkColum = grdPartidas.Columns[0];
			}
			if (Session["Entidad"].ToString() == "268") {
				ochkColum = grdEtiquetasOCE.Columns[0];
			}
			DataGridControls.CheckBoxColumn chkColum = (DataGridControls.CheckBoxColumn)ochkColum;

			if (chkColum.SelectedIndexes.Length == 0){
				oPers.ShowMessage("Debe seleccionar un producto ", this);
				return;
			} else {
				// For 173 the whole selection is handed over at once, since
				// ImprimeEtiquetaCalranex reads its parameters once and then loops over the rows.
				if (Session["Entidad"].ToString() == "173")	ImprimeEtiquetaCalranex(chkColum);
				if (Session["Entidad"].ToString() == "268"){
                    string strDescripcion = "";
                    string RMA = "";
                    string strObservaciones="";
                    string strIngeniero = "";
                    string strJob = "";
                    string strClaveProducto="";
                    string strTipo;
                    bool blnDefaultCOOFlag = false;
                    string strTag = "";
                    
					// One report print per checked row; cell 0 holds the checkbox, so cells 1, 2,
					// 3, 5, 6, 7 and 8 line up with Job, ClaveProducto, Descripcion, Tag,
					// Ingeniero, Observaciones and Tipo in GeneraTabla's column order.
					foreach(int selectedIndex in chkColum.SelectedIndexes) {
						strTipo = grdEtiquetasOCE.Items[selectedIndex].Cells[8].Text.Trim();


                        blnDefaultCOOFlag = grdEtiquetasOCE.Items[selectedIndex].Cells[8].Text.Trim().ToUpper() == "RETORNABLE";

						strJob = grdEtiquetasOCE.Items[selectedIndex].Cells[1].Text.Trim();
						strTag = grdEtiquetasOCE.Items[selectedIndex].Cells[5].Text.Trim();
						strClaveProducto = grdEtiquetasOCE.Items[selectedIndex].Cells[2].Text.Trim();
						strDescripcion = grdEtiquetasOCE.Items[selectedIndex].Cells[3].Text.Trim();
						strIngeniero = grdEtiquetasOCE.Items[selectedIndex].Cells[6].Text.Trim();
                        strObservaciones = grdEtiquetasOCE.Items[selectedIndex].Cells[7].Text.Trim();
                        // The grid renders an empty cell as "&nbsp;", which is turned back into an
                        // empty string.
                        strObservaciones=strObservaciones=="&nbsp;"?"":strObservaciones.Trim();
						// strTag is split at its last '-'. The text after it is passed as the
						// report's Consecutivo, and the text from index 1 up to the dash as Tag. A
						// strTag without a '-' makes Substring throw.
						ImprimeEtiquetaOCE(Session["id_Incidencia"].ToString(),strClaveProducto,strTag.Substring(strTag.LastIndexOf("-")+1),strTag.Substring(1,strTag.LastIndexOf("-")-1));
					}
				}
				// Shown once after all checked rows have been handled.
				oPers.ShowMessage("Impresion realizada", this);
			}
		}

		protected void imgRegresar_Click(object sender, ImageClickEventArgs e)
		{
			// Server.Transfer hands the request to the order-entry page on the server, so the
			// browser address does not change and session values stay available there.
			Server.Transfer("fh_ordenentradacab.aspx");
		}

		protected void grdPartidas_ItemDataBound(object sender ,DataGridItemEventArgs e)
		{
			// Header captions are replaced only outside entity 268.
			if (Session["Entidad"].ToString() != "268") {
				if (e.Item.ItemType == ListItemType.Header) {
					// Captions come from GetHeader by column index, page name and grid ID; the
					// loop stops at Count - 1, so the last header cell keeps its own text.
					for (int i = 0;i < e.Item.Cells.Count - 1;i += 1) {
						e.Item.Cells[i].Text = oPers.GetHeader(i, this.ToString(), this.grdPartidas.ID);
					}
				} 
			}
		}
		
		/// <summary>
		/// Defines the eight non-null columns of dtEtiquetasOCE; CargaGrid calls it before adding
		/// rows, and a second call on the same table would throw on duplicate column names.
		/// </summary>
		private void GeneraTabla()
		{
			DataColumn column;
			column = new DataColumn();
			column.ColumnName="Job";
			column.DataType = System.Type.GetType("System.String");
			column.AllowDBNull = false;
			dtEtiquetasOCE.Columns.Add(column);
			
			column = new DataColumn();
			column.ColumnName="ClaveProducto";
			column.DataType = System.Type.GetType("System.String");
			column.AllowDBNull = false;
			dtEtiquetasOCE.Columns.Add(column);
			
			column = new DataColumn();
			column.ColumnName="Descripcion";
			column.DataType = System.Type.GetType("System.String");
			column.AllowDBNull = false;
			dtEtiquetasOCE.Columns.Add(column);
			
			column = new DataColumn();
			column.ColumnName="Cantidad";
			column.DataType = System.Type.GetType("System.Int32");
			column.AllowDBNull = false;
			dtEtiquetasOCE.Columns.Add(column);
			
			column = new DataColumn();
			column.ColumnName="Tag";
			column.DataType = System.Type.GetType("System.String");
			column.AllowDBNull = false;
			dtEtiquetasOCE.Columns.Add(column);
			
			column = new DataColumn();
			column.ColumnName="Ingeniero";
			column.DataType = System.Type.GetType("System.String");
			column.AllowDBNull = false;
			dtEtiquetasOCE.Columns.Add(column);
			
			column = new DataColumn();
			column.ColumnName="Observaciones";
			column.DataType = System.Type.GetType("System.String");
			column.AllowDBNull = false;
			dtEtiquetasOCE.Columns.Add(column);
			
			column = new DataColumn();
			column.ColumnName="Tipo";
			column.DataType = System.Type.GetType("System.String");
			column.AllowDBNull = false;
			dtEtiquetasOCE.Columns.Add(column);
			
		}

		private void ImprimeEtiquetaCalranex(DataGridControls.CheckBoxColumn ochkColum)
        {
            // Request file name built from hour, minute and second without padding, e.g. 9:05:03
            // gives "953.xml"; it is computed once and rewritten for each selected row.
            string nombarch = @"c:\tmp\" + System.DateTime.Now.Hour.ToString() + System.DateTime.Now.Minute.ToString() + System.DateTime.Now.Second.ToString() + ".xml";
            string nombarchResp = "";
            string Respuesta = "";
            string PaisOrigen = "Made in ";
            string CODCooRetornable = "";
            bool bolDefaultCOOFlag = false;
            bool bandSN = false;
            bool bandNotes = false;
            bool bandPaisOrigen = false;
            bool bandRetornable = false;
            DataSet dsDatos = new DataSet();
            ConsumeCalranex_WS.ExecWebService oWebCalranexServ = new ConsumeCalranex_WS.ExecWebService();

            string URLCalranex = "", strUsuario = "", strPassword = "";
            string strImpresoraEtiquetas;
            int YPosLabel = 470;
            string CompPart = "", strSerie = "";
            string RMA = "";
            string NotasEtiquetaParte = "";
            string PaisOrigenParte = "";
            string partenum;

            // Web service address, user and password are read from the parameters table; a missing
            // address or user stops printing with a message in Spanish or English according to the
            // session language.
            oPers.Sentencia = "select pag_valor from fh_gestion..fh_GestionParametro where pag_parametro='ID_URL_DGI_CALRANEX_WEBSERVICE'";
            dsDatos = oPers.BuscaInfo();
            if (dsDatos.Tables[0].Rows.Count > 0) {
                URLCalranex = dsDatos.Tables[0].Rows[0][0].ToString().Trim();
            } else {
                oPers.ShowMessage((Session["Lang"].ToString() == "es-MX" ? "No se ha definido URL de consulta" : "Not defined URL"), this);
                return;
            }

            oPers.Sentencia = "select pag_valor from fh_gestion..fh_GestionParametro where pag_parametro='ID_USR_WEBSERVICE_CALRANEX'";
            dsDatos = oPers.BuscaInfo();
            if (dsDatos.Tables[0].Rows.Count > 0) {
                strUsuario = dsDatos.Tables[0].Rows[0][0].ToString().Trim();
            } else {
                oPers.ShowMessage((Session["Lang"].ToString() == "es-MX" ? "No se ha definido usuario de consulta" : "Not defined user"), this);
                return;
            }

            // A missing password row leaves it empty and printing goes on.
            oPers.Sentencia = "select pag_valor from fh_gestion..fh_GestionParametro where pag_parametro='ID_PWD_USR_WEBSERVICE_CALRANEX'";
            dsDatos = oPers.BuscaInfo();
            if (dsDatos.Tables[0].Rows.Count > 0) {
                strPassword = dsDatos.Tables[0].Rows[0][0].ToString().Trim();
            }

            oWebCalranexServ.Usuario = strUsuario;
            oWebCalranexServ.Password = strPassword;
            oWebCalranexServ.URL = URLCalranex;

            strImpresoraEtiquetas = "";
            // The thermal label printer is looked up per entity; without one nothing is printed.
            oPers.Sentencia = "select ltrim(rtrim(pag_Valor)) as Impresora from fh_gestion..fh_gestionparametro where pag_Parametro='ID_ImpresoraTermicaEtiquetas' and id_persona=" + Session["Entidad"].ToString();
            dsDatos = oPers.BuscaInfo();
            if (dsDatos.Tables[0].Rows.Count > 0) {
                strImpresoraEtiquetas = dsDatos.Tables[0].Rows[0][0].ToString().Trim();
            }else {
                oPers.ShowMessage((Session["Lang"].ToString()=="es-MX"?"No se ha definido impresora de etiquetas":"Not defined label printer"), this);
                return;
            }
            dsDatos = null;
            // Per-row label state is reset here: notes restart at y 470 and the country title
            // defaults to "Made in ".
            foreach (int selectedIndex in ochkColum.SelectedIndexes) {
                YPosLabel = 470;
                PaisOrigen = "Made in ";
                bolDefaultCOOFlag = false;
                NotasEtiquetaParte = "";
                PaisOrigenParte = "";

                // Values are read from grdPartidas by fixed cell position; the RMA read here may
                // be replaced by the one in the service reply.
                partenum = grdPartidas.Items[selectedIndex].Cells[6].Text.Trim();
                CompPart = grdPartidas.Items[selectedIndex].Cells[2].Text.Trim();
                strSerie = grdPartidas.Items[selectedIndex].Cells[4].Text.Trim();
                RMA = grdPartidas.Items[selectedIndex].Cells[5].Text.Trim();
                
                //Obtiene Serial
                StreamWriter oStream = new StreamWriter(nombarch);
                oStream.WriteLine(@"<DispositionRequest>");
                oStream.WriteLine(@"<LocationIdentifier>MX1</LocationIdentifier>");
                // The RMA element is written only when the row has one.
                if(RMA.Trim().Length>0)oStream.WriteLine(@"<RMAIdentifier>" + RMA + @"</RMAIdentifier>");
                oStream.WriteLine(@"<LineItem>");
                oStream.WriteLine(@"<ProductIdentifier>" + CompPart + @"</ProductIdentifier>");
                oStream.WriteLine(@"<SerialIdentifier>" + strSerie + @"</SerialIdentifier>");
                oStream.WriteLine(@"</LineItem>");
                oStream.WriteLine("</DispositionRequest>");
                oStream.Close();

                // The service call returns its reply as text, which is saved to a second
                // timestamped file so XmlTextReader can parse it from disk.
                Respuesta = oWebCalranexServ.Archivo(nombarch);
                nombarchResp = @"c:\tmp\resp" + System.DateTime.Now.Hour.ToString() + System.DateTime.Now.Minute.ToString() + System.DateTime.Now.Second.ToString() + @"_calranex.xml";

                StreamWriter sw = new StreamWriter(nombarchResp);
                sw.Write(Respuesta);
                sw.Close();
                sw = null;
                oStream = null;

                // Setting XmlResolver to null keeps the reader from resolving external entities or
                // DTDs.
                XmlTextReader reader = new XmlTextReader(nombarchResp);
                reader.XmlResolver = null;
                // Streaming parse: an element whose name contains one of four markers arms one
                // flag and disarms the rest, and the next text node is stored in the matching
                // field.
                while (reader.Read()) {
                    switch (reader.NodeType) {
                        case XmlNodeType.Element: // The node is an element.
                            if (reader.Name.IndexOf("RMAIdentifier") >= 0) 
                            {
                                bandSN = true;
                                bandNotes = false;
                                bandPaisOrigen = false;
                                bandRetornable = false;
                            }
                            if (reader.Name.IndexOf("Notes") >= 0) 
                            {
                                bandSN = false;
                                bandNotes = true;
                                bandPaisOrigen = false;
                                bandRetornable = false;
                            }
                            if (reader.Name.IndexOf("CountryOfOrigin") >= 0) 
                            {
                                bandSN = false;
                                bandNotes = false;
                                bandPaisOrigen = true;
                                bandRetornable = false;
                            }
                            if (reader.Name.IndexOf("DefaultCOOFlag") >= 0) 
                            {
                                bandSN = false;
                                bandNotes = false;
                                bandPaisOrigen = false;
                                bandRetornable = true;
                            }
                            break;
                        // Text under RMAIdentifier, CountryOfOrigin and DefaultCOOFlag is taken
                        // once and the flag cleared; the Notes flag stays armed, so every later
                        // text node is appended as a note until another marker element or the
                        // envelope end.
                        case XmlNodeType.Text:
                            if (bandSN) 
                            {
                                RMA = reader.Value;
                                bandSN = false;
                            }
                            if (bandNotes) 
                            {
                                if (reader.Value.Trim().Length > 0) 
                                {
                                    // Each non-empty note becomes a printer text field 45 dots
                                    // below the previous one: three notes land at y 470, 515 and
                                    // 560.
                                    NotasEtiquetaParte += "^FO30," + YPosLabel + "^ADN,30,10^FD" + reader.Value;
                                    // The phrase "Serial Number is Invalid" is removed from the
                                    // whole accumulated text before the field terminator and a
                                    // newline are added.
                                    NotasEtiquetaParte = NotasEtiquetaParte.Replace("Serial Number is Invalid", "")
                                                       + "^FS" + System.Environment.NewLine;
                                    YPosLabel += 45;
                                }
                            }
                            if (bandPaisOrigen) 
                            {
                                PaisOrigenParte = reader.Value;
                                bandPaisOrigen = false;
                            }
                            if (bandRetornable) 
                            {
                                PaisOrigenParte = "";
                                CODCooRetornable = reader.Value;
                                // A DefaultCOOFlag of "Y" in any letter case marks the default
                                // country, and the country captured so far is cleared.
                                bolDefaultCOOFlag = ( CODCooRetornable.Trim().ToUpper() == "Y");
                                bandRetornable = false;
                            }

                            break;
                        case XmlNodeType.EndElement:
                            if (reader.Name == "soapenv:Envelope") bandNotes = false;
                            break;
                        case XmlNodeType.Attribute:
                            break;
                        default:
                            break;
                    }
                }
                // Drops the last character of the accumulated notes.
                if (NotasEtiquetaParte.Trim().Length > 0) 
                {
                    NotasEtiquetaParte = NotasEtiquetaParte.Substring(0, NotasEtiquetaParte.Length - 1);
                }
                reader.Close();
                // With the default flag set the country stays empty, and ImprimeEtiqueta leaves
                // out the country line.
                if (bolDefaultCOOFlag) PaisOrigenParte = "";
                // A "US" code switches the caption to "Country of Origin: "; every other code
                // keeps "Made in ".
                if (PaisOrigenParte == "US") {
                    PaisOrigen = "Country of Origin: ";
                }
                // The two-letter code is replaced by the English country name when fh_pais has it;
                // otherwise the code itself is printed. Quotes are doubled because the code goes
                // into the SQL text.
                if (PaisOrigenParte.Trim().Length > 0) {
                    oPers.Sentencia = "select pa_descripcion_Ingles from fh_gestion..fh_pais where pa_clave2='" + PaisOrigenParte.Replace("'", "''") + "'";
                    DataSet dsPaisOri = oPers.BuscaInfo();
                    if (dsPaisOri.Tables[0].Rows.Count > 0) 
                    {
                        PaisOrigenParte = dsPaisOri.Tables[0].Rows[0][0].ToString().Trim();
                    }
                    dsPaisOri = null;
                }
                // Both request and reply files are deleted once parsed.
                FileInfo file = new FileInfo(nombarch);
                if (file.Exists)file.Delete();
                System.IO.File.Delete(nombarchResp);
                
                // Prints with the incident id as receiving ID and the session user name as
                // initials, then pauses three seconds before the next selected row.
                ImprimeEtiqueta(CompPart, strSerie, PaisOrigenParte, Session["id_incidencia"].ToString(), RMA, NotasEtiquetaParte,Session["Per_Nombre"].ToString().Trim(),strImpresoraEtiquetas,PaisOrigen,bolDefaultCOOFlag);
                System.Threading.Thread.Sleep(3000);
            }
            oWebCalranexServ = null;
        }

	
		private bool ImprimeEtiqueta(string ClaveProducto,string Serie,string Pais,string Ticket,string RMA,string Notas,
							string Usuario,string NombreImpresora,string sTituloPais,bool DefaultCOOFlag)
		{
			// Builds one label as a printer command string between "^XA" and "^XZ": a framed area,
			// a barcode and caption for the part, an optional country line, a barcode and caption
			// for the serial, receiving ID and RMA, the service notes, empty bin fields, and date,
			// user and quantity 1.
			string strArchivo = "^XA";
			strArchivo +="^FO17,17^GB799,799,2,1^FS";
			
			strArchivo +="^FO100,35^BY3";
			strArchivo +="^BCN,80,N,N,N";
			
			strArchivo +="^FD" + ClaveProducto + "^FS";
			
			strArchivo +="^FO30,115^ADN,30,15^FD1P: " + ClaveProducto +"^FS";
			
			strArchivo +="^FO17,145^GB800,0,4,^FS";
			
			// The country line is written only when DefaultCOOFlag is false; the rules above and
			// below it are always drawn.
			if(! DefaultCOOFlag) strArchivo +="^FO20,160^ADN,30,20^FD" + sTituloPais + Pais +"^FS";
			
			strArchivo +="^FO17,195^GB800,0,4,^FS";
			
			strArchivo +="^FO100,220^BY3";
			strArchivo +="^BCN,80,N,N,N";
			
			strArchivo +="^FD" + Serie + "^FS";
			
			strArchivo +="^FO30,310^ADN,30,15^FDSERIAL: " + Serie + "^FS";
			
			strArchivo +="^FO17,342^GB800,0,4,^FS";
			
			strArchivo +="^FO30,350^ADN,30,10^FDReceiving ID:                    RMA:^FS";

			strArchivo +="^FO30,390^ADN,30,10^FD" + Ticket + "                          " + RMA + "^FS";
			
			strArchivo +="^FO17,422^GB800,0,4,^FS";
			
			strArchivo +="^FO391,342^GB0,80,4,^FS";
			
			strArchivo +="^FO30,430^ADN,30,10^FDLEVEL OF SERVICE:^FS";
			
			// Notes arrive as ready-made field commands from ImprimeEtiquetaCalranex and sit
			// between "LEVEL OF SERVICE:" at y 430 and the rule at y 600.
			strArchivo += Notas;
			
			strArchivo +="^FO17,600^GB800,0,4,^FS";
			
			strArchivo +="^FO30,610^ADN,30,10^FDBin:^FS";
			
			strArchivo +="^FO30,655^ADN,30,10^FDAlt Bin:^FS";
			
			strArchivo +="^FO17,687^GB800,0,4,^FS";
			
			strArchivo +="^FO30,700^ADN,30,10^FDDATE: " + Fecha() + "    INITIAL:" + Usuario + "       QTY:1^FS";
			
			strArchivo += "^XZ";
			// The command text is written to a file in the application root named from RMA plus
			// serial, opened in append mode, sent raw to the named printer, and deleted
			// afterwards.
			string archivoEtiqueta = MapPath("~/") + NombreArchivo(RMA + Serie) + ".txt";
			StreamWriter Imprimir = new StreamWriter(archivoEtiqueta,true);
			Imprimir.Write(strArchivo);
			Imprimir.Close();
			
			RawPrinterHelper.SendFileToPrinter(NombreImpresora,archivoEtiqueta);
			
			if (File.Exists(archivoEtiqueta))
			{
				File.Delete(archivoEtiqueta);			
			}
			// Returns true on every path that gets this far.
			return true ;
		}

		/// <summary>
		/// Replaces each character not allowed in file names with an underscore, e.g. "R/1" plus
		/// "S:2" gives "R_1S_2".
		/// </summary>
		private static string NombreArchivo(string nombre)
		{
			foreach (char c in Path.GetInvalidFileNameChars())
				nombre = nombre.Replace(c, '_');
			return nombre;
		}
		
		/// <summary>
		/// Builds a day, English month abbreviation and four-digit year string, e.g. day 5 of month
		/// 3 gives "05Mar" followed by the year; the month comes from Now and the day and year from
		/// Today.
		/// </summary>
		private string Fecha()
		{
			string Mes = "";
			System.DateTime dt = System.DateTime.Now;
			switch (dt.Month)
			{
				case 1: Mes = "Jan";
					break;
				case 2: Mes = "Feb";
					break;
				case 3: Mes = "Mar";
					break;
				case 4: Mes = "Apr";
					break;
				case 5: Mes = "May";
					break;
				case 6: Mes = "Jun";
					break;
				case 7: Mes = "Jul";
					break;
				case 8: Mes = "Aug";
					break;
				case 9: Mes = "Sep";
					break;
				case 10: Mes = "Oct";
					break;
				case 11: Mes = "Nov";
					break;
				case 12: Mes = "Dec";
					break;
			}
			dt = System.DateTime.Today;
			return dt.Day.ToString().PadLeft(2,'0') + Mes + dt.Year.ToString();
		}
		
		private void EnviaImagenAImpresora()
		{
			string ArchivoOrigen="";
			string ArchivoDestino="";

			ArchivoOrigen = Server.MapPath("/") + "\\images\\oce.pcx";
			if (File.Exists(ArchivoOrigen) == false) return;
			Stream objStreamArchivoOrigen = File.Open(ArchivoOrigen,FileMode.Open);
			
			BufferedStream bfsOrigen = new BufferedStream(objStreamArchivoOrigen);
			Byte[] ByteArchivoOrigen = new Byte [objStreamArchivoOrigen.Length ];
			long j;
			int k;
			int x;
			j = objStreamArchivoOrigen.Length  - 128;
			k = 0;
			x=0;
			while (x < objStreamArchivoOrigen.Length) {
				x=x+1;
				
			}
		}
		
		/// <summary>
		/// Prints one label through the EtiquetaOCE Crystal Reports template for an incident and
		/// product, with Consecutivo shown through a formula field.
		/// </summary>
		private void ImprimeEtiquetaOCE(string id_incidencia,string ClaveProducto,string Consecutivo,string Tag)
		{
			ParameterField crParam = new ParameterField();
			ArrayList rangos = new ArrayList();
			ArrayList rangos2 = new ArrayList();
			ConnectionInfo conectinfo = new ConnectionInfo();
			String ImpTermica="";
		
			// The OCE printer comes from a global parameter; if it is missing a message is shown
			// and nothing prints.
			oPers.Sentencia = "select pag_valor from  fH_gestion..FH_GestionParametro with (nolock) where pag_parametro='ID_ImpresoraEtiquetas_OCE'";
		
			DataSet dsImp = oPers.BuscaInfo();
			if (dsImp.Tables[0].Rows.Count == 0){
				oPers.ShowMessage("No se ha definido impresora, verifique por favor" , this);
				return;
			}
			else{
				ImpTermica = dsImp.Tables[0].Rows[0][0].ToString().Trim();
				dsImp = null;
			}
			// Connection details come from the session server and the application settings and are
			// applied to every table of the report before printing.
			conectinfo.DatabaseName="fH_oce";
			conectinfo.ServerName = Session["sServidor"].ToString();
			conectinfo.UserID = System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"];
			conectinfo.Password = System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];
		
			CrystalDecisions.Shared.ReportInfo objReportInfo = new CrystalDecisions.Shared.ReportInfo();
			CrystalDecisions.CrystalReports.Engine.ReportDocument cry = new CrystalDecisions.CrystalReports.Engine.ReportDocument();
			cry.Load("c:\\Webfhplantillas\\EtiquetaOCE.rpt");
			//agregar parametros
			crParam.Name = "@id_incidencia";
		
			foreach (CrystalDecisions.CrystalReports.Engine.Table objTablesRep in cry.Database.Tables)
			{
			
				CrystalDecisions.Shared.TableLogOnInfo objLogOnInfo = objTablesRep.LogOnInfo;
				objLogOnInfo = objTablesRep.LogOnInfo;
				objLogOnInfo.ConnectionInfo = conectinfo;
				conectinfo.DatabaseName="FH_OCE";
				objTablesRep.LogOnInfo.ConnectionInfo = conectinfo;
				objTablesRep.ApplyLogOnInfo(objLogOnInfo);
			
			}

			cry.SetDatabaseLogon(System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"], System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"],Session["sServidor"].ToString(),"FH_OCE");
			// The value becomes the formula's text, so a digits-only consecutive such as "11" is
			// read as a number literal.
			cry.DataDefinition.FormulaFields["Consecutivo"].Text = Consecutivo;
			// Limits the report's records to this incident and product; both values are placed
			// straight into the formula text.
			cry.RecordSelectionFormula = "{cmdEtiquetas.id_incidencia}=" + id_incidencia + " and {cmdEtiquetas.claveproducto}='" + ClaveProducto + "'";
		
			cry.PrintOptions.PrinterName =ImpTermica;
			// Sends one copy, all pages, to the configured printer; the document is closed
			// afterwards to release the loaded template.
			cry.PrintToPrinter(1, false, 0, 0);
			cry.Close();
			cry = null;
		}

		protected void imgDummy_Click(object sender, ImageClickEventArgs e)
		{

		}
	}
}
