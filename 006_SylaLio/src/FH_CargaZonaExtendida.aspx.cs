/*
 * Loads an uploaded Excel workbook of postal codes into the database. The file is saved to a
 * temporary path, and its header row is checked against a comma-separated column list read from a
 * parameter table. Then, inside one transaction, fhl..cobertura_cp is emptied and each data row
 * either updates its matching fhl..codigopostal row or inserts a new one. Server and database
 * names come from session, and the culture in Session["lang"] is applied in both InitializeCulture
 * and Page_Load. Progress and failures go to a text log at the site root, and a failed run sets
 * the HayLog flag so the next load shows the button that downloads that log.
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

using FlexCel.Core;
using FlexCel.Render;
using FlexCel.XlsAdapter;
using FlexCel.Report;
using FlexCel.Pdf;

namespace SylaLio
{
    public partial class FH_CargaZonaExtendida : System.Web.UI.Page
    {
        /// <summary>
        /// A new instance is made per request; Page_Load sets its server and database, and
        /// ProcesaArchivo reuses it for the parameter lookup, every per-row statement and the
        /// logged Sentencia.
        /// </summary>
        clsPersLorraVio oPers = new clsPersLorraVio();

        protected void Page_Load(object sender, EventArgs e)
        {
            // Both session values must already exist; a missing sServidor or sBase makes ToString
            // throw before anything else in Page_Load runs.
            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString();
            if (fuEntrada.HasFile)
                if (fuEntrada.FileName != null)
                {
                    // Copies the posted name into an attribute and the label so it stays visible
                    // after the postback.
                    fuEntrada.Attributes["filename"] = fuEntrada.FileName;
                    lblArchivo.Text = fuEntrada.Attributes["filename"].ToString();
                }
            // With no file posted, FileName is empty, so this clears any name the label kept from
            // an earlier request.
            if (fuEntrada.FileName.Trim().Length == 0) lblArchivo.Text = fuEntrada.FileName;

            // HayLog is set in the catch of ProcesaArchivo; it is removed here, so the log button
            // is shown on one load only.
            if (Session["HayLog"] != null)
            {
                imgLog.Visible = true;
                Session.Remove("HayLog");
            }
            string language = Session["lang"] != null ? Session["lang"].ToString() : null;
            if (language != null)
            {
                if (Session["lang"] == null) Session.Add("lang", language);
                if (language != "")
                {
                    try
                    {
                        // CreateSpecificCulture turns a neutral name such as "es" into a specific
                        // culture such as "es-ES", which number and date formatting need.
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(language);
                        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(language);
                    }
                    catch
                    {
                        // An unknown culture name throws; the message is shown and Page_Load ends.
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Runs early in the page lifecycle, before controls initialize, so the session culture
        /// applies to the whole request and not just to code after Page_Load.
        /// </summary>
        protected override void InitializeCulture()
        {
            string language = Session["lang"] != null ? Session["lang"].ToString() : null;
            if (language != null)
            {
                if (language != "")
                {
                    try
                    {
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(language);
                        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(language);
                    }
                    catch
                    {
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }
        }

        protected void imgGuarda_Click(object sender, ImageClickEventArgs e)
        {
            // Set first so a click with no file still shows the current (empty) name before the
            // prompt.
            lblArchivo.Text = fuEntrada.FileName;
            if (fuEntrada.HasFile && fuEntrada.FileName != null)
            {
                fuEntrada.Attributes["filename"] = fuEntrada.FileName;
                lblArchivo.Text = fuEntrada.Attributes["filename"].ToString();
            }
            else { oPers.ShowMessage("Seleccione un archivo por favor", this); return; }
            // ProcesaArchivo replaces this argument with fuEntrada.FileName before using it, and
            // its return value is not read here.
            ProcesaArchivo(lblArchivo.Text);
        }

        private bool ProcesaArchivo(string Archivo)
        {
            bool IsOk = false;
            string strSQL = "", phisicalFilename = MapPath("/");
            // True deletes the previous log, so each run starts a fresh file.
            LogCargaZonaExtendida("Inicio", true);
            if (fuEntrada.HasFile)
            {
                Archivo = fuEntrada.FileName;
                // A new GUID name in the temp folder keeps two uploads from sharing a path; only
                // the original extension is kept, so "zonas.xlsx" becomes 32 hex digits plus
                // ".xlsx".
                phisicalFilename = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + Path.GetExtension(Archivo));
                if (File.Exists(phisicalFilename)) // Si existe lo eliminamos
                    File.Delete(phisicalFilename);
                fuEntrada.SaveAs(phisicalFilename);
            }
            else return false;
            // Built here but opened only after the header check, so a bad template returns before
            // any database work; the user and password come from appSettings.
            System.Data.IDbConnection connection = new System.Data.SqlClient.SqlConnection("server='" + Session["sServidor"].ToString().Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + Session["sBase"].ToString().Trim() + "'");
            System.Data.IDbTransaction trans = null;
            try
            {
                XlsFile xls = new XlsFile(true);
                xls.Open(phisicalFilename);
                // Only the first sheet is read.
                xls.ActiveSheet = 1;
                // If the parameter row is missing, the header check is skipped and loading goes
                // ahead.
                strSQL = "select pag_valor from fh_Gestion..fh_gestionparametro where pag_parametro='ID_Campos_CargaZonaExtendida'";
                oPers.Sentencia = strSQL;
                DataSet ds = oPers.BuscaInfo();
                if (ds.Tables[0].Rows.Count > 0)
                {
                    string Campos = ds.Tables[0].Rows[0][0].ToString().Trim();
                    string[] tokens = Campos.Split(',');
                    // count2 is the column after the last match, so each expected name is compared
                    // with the next non-empty cell in row 2, and blank cells are skipped. Example:
                    // with list "CP,IATA" and row 2 holding CP, blank, IATA, CP matches column 1
                    // (count2 becomes 2), column 2 is skipped and IATA matches column 3. The scan
                    // stops before ColCount - 1, and names left after the scanned columns run out
                    // are not checked.
                    int count2 = 1;
                    foreach (string delimitedField in tokens)
                    {
                        for (var count = count2; count < xls.ColCount - 1; count++)
                        {
                            if (xls.GetCellValue(2, count) == null) continue;
                            if (delimitedField.Trim() != xls.GetCellValue(2, count).ToString().Trim())
                            {
                                oPers.ShowMessage("Formato de plantilla incorrecto", this);
                                return false;
                            }
                            count2 = count + 1;
                            break;
                        }
                    }
                }
                // The delete and every row statement share this transaction, so the clearing of
                // cobertura_cp and all row changes commit or roll back together.
                connection.Open();
                trans = connection.BeginTransaction();
                oPers.Sentencia = "delete fhl..cobertura_cp";
                oPers.Ejecuta(connection, trans);
                // Row 2 also holds the headers compared above; it is loaded only if its first cell
                // passes oPers.IsNumeric.
                for (int c = 2; c <= xls.RowCount; ++c)
                {
                    // Blank first cells skip the row instead of ending the loop, so empty lines
                    // inside the sheet are allowed.
                    if (xls.GetCellValue(c, 1) == null) continue;
                    if (xls.GetCellValue(c, 1).ToString().Trim().Length == 0) continue;
                    if (oPers.IsNumeric(xls.GetCellValue(c, 1).ToString()))
                    {
                        // Column 1 is the postal code; an existing cod_cp row means update, and
                        // none means insert.
                        oPers.Sentencia = "select * from fhl..codigopostal where cod_cp=" + xls.GetCellValue(c, 1).ToString();
                        DataSet dsCP = oPers.BuscaInfo(trans, connection);
                        if (dsCP.Tables[0].Rows.Count > 0)
                        {
                            // Columns 3 to 7 feed cod_830, cod_11, cod_14, cod_24 and cod_2d.
                            // Convert.ToString turns a null cell into "", which becomes NULL.
                            // Other text must pass Numero, which throws on non-numeric input and
                            // so rolls the whole load back.
                            strSQL = @"update fhl..codigopostal set cod_830=" + (Convert.ToString(xls.GetCellValue(c, 3)).Length == 0 ? "NULL" : Numero(Convert.ToString(xls.GetCellValue(c, 3))));
                            strSQL += ",cod_11=" + (Convert.ToString(xls.GetCellValue(c, 4)).Length == 0 ? "NULL" : Numero(Convert.ToString(xls.GetCellValue(c, 4))));
                            strSQL += ",cod_14=" + (Convert.ToString(xls.GetCellValue(c, 5)).Length == 0 ? "NULL" : Numero(Convert.ToString(xls.GetCellValue(c, 5))));
                            strSQL += ",cod_24=" + (Convert.ToString(xls.GetCellValue(c, 6)).Length == 0 ? "NULL" : Numero(Convert.ToString(xls.GetCellValue(c, 6))));
                            strSQL += ",cod_2d=" + (Convert.ToString(xls.GetCellValue(c, 7)).Length == 0 ? "NULL" : Numero(Convert.ToString(xls.GetCellValue(c, 7))));
                            strSQL += " where cod_cp=" + xls.GetCellValue(c, 1).ToString();
                            oPers.Sentencia = strSQL;
                            oPers.Ejecuta(connection, trans);
                        }
                        else
                        {
                            // cod_compex is 1 only when the trimmed column 2 equals one of the
                            // listed codes; empty or any other value gives 0. For example, " CUN "
                            // gives 1 and "ABC" gives 0.
                            string compel = "0";
                            if (Convert.ToString(xls.GetCellValue(c, 2)).Length > 0)
                            {
                                if (xls.GetCellValue(c, 2).ToString().Trim() == "TIJ" || xls.GetCellValue(c, 2).ToString().Trim() == "MXL" ||
                                    xls.GetCellValue(c, 2).ToString().Trim() == "LAP" || xls.GetCellValue(c, 2).ToString().Trim() == "NOG" ||
                                    xls.GetCellValue(c, 2).ToString().Trim() == "CJS" || xls.GetCellValue(c, 2).ToString().Trim() == "PNG" ||
                                    xls.GetCellValue(c, 2).ToString().Trim() == "REX" || xls.GetCellValue(c, 2).ToString().Trim() == "CUN" ||
                                    xls.GetCellValue(c, 2).ToString().Trim() == "CTM" || xls.GetCellValue(c, 2).ToString().Trim() == "CSL") compel = "1"; else compel = "0";
                            }
                            // id_cp is computed in the same batch as max(id_cp)+1, or 1 on an
                            // empty table; id_pais 142 and id_carrier 1 are fixed for every
                            // insert.
                            strSQL = "declare @Maxid_cp numeric;select @Maxid_cp=isnull (max(id_cp),0)+1 from fhl..codigopostal;";
                            strSQL += @" insert into fhl..codigopostal (id_cp, id_pais,id_carrier, cod_cp,cod_iata,cod_830, cod_11,cod_14, cod_24, cod_2D,cod_compex) VALUES (@Maxid_cp ,";
                            strSQL += " 142,1," + (xls.GetCellValue(c, 1).ToString().Length == 0 ? "NULL" : xls.GetCellValue(c, 1).ToString()) + ",";
                            // Column 2 is written as a quoted string with single quotes doubled,
                            // so O'X becomes 'O''X'.
                            strSQL += (Convert.ToString(xls.GetCellValue(c, 2)).Length == 0 ? "NULL" : "'" + Convert.ToString(xls.GetCellValue(c, 2)).Replace("'", "''") + "'") + ",";
                            strSQL += (Convert.ToString(xls.GetCellValue(c, 3)).Length == 0 ? "NULL" : Numero(Convert.ToString(xls.GetCellValue(c, 3)))) + ",";
                            strSQL += (Convert.ToString(xls.GetCellValue(c, 4)).Length == 0 ? "NULL" : Numero(Convert.ToString(xls.GetCellValue(c, 4)))) + ",";
                            strSQL += (Convert.ToString(xls.GetCellValue(c, 5)).Length == 0 ? "NULL" : Numero(Convert.ToString(xls.GetCellValue(c, 5)))) + ",";
                            strSQL += (Convert.ToString(xls.GetCellValue(c, 6)).Length == 0 ? "NULL" : Numero(Convert.ToString(xls.GetCellValue(c, 6)))) + ",";
                            strSQL += (Convert.ToString(xls.GetCellValue(c, 7)).Length == 0 ? "NULL" : Numero(Convert.ToString(xls.GetCellValue(c, 7)))) + "," + compel + ")";
                            oPers.Sentencia = strSQL;
                            oPers.Ejecuta(connection, trans);
                        }
                    }
                }
                // Reached only when every row succeeded; any exception skips to the catch instead.
                trans.Commit();
                connection.Close();
                IsOk = true;
                oPers.ShowMessage("Se proceso el archivo " + Archivo, this);
            }
            catch (Exception ex)
            {
                // The flag makes the next Page_Load show the log button; imgLog is also shown in
                // this response.
                Session.Add("HayLog", "True");
                LogCargaZonaExtendida(ex.Message, false);
                // Both the last built SQL and the last statement handed to oPers are logged, since
                // either one may be the statement that failed.
                LogCargaZonaExtendida("strSQL " + strSQL, false);
                LogCargaZonaExtendida("Opers.Sentencia " + oPers.Sentencia, false);
                imgLog.Visible = true;
                // Rollback is attempted only when the connection is open, because no transaction
                // starts before Open.
                if (connection.State == ConnectionState.Open)
                {
                    trans.Rollback();
                    connection.Close();
                }
                oPers.ShowMessage("No se proceso el archivo " + Archivo + " " + ex.Message, this);
                IsOk = false;
            }
            return (IsOk);
        }

        /// <summary>
        /// Only checks the value and returns the text unchanged for the SQL. It must parse as an
        /// invariant-culture decimal with Float style, so "12.5" and "1E3" pass, while "12,5"
        /// throws FormatException.
        /// </summary>
        private string Numero(string valor)
        {
            decimal numero;
            if (!decimal.TryParse(valor, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out numero))
                throw new FormatException("Valor numérico no válido: " + valor);
            return valor;
        }

        /// <summary>
        /// Appends one line to LogCargaZonaExtendida.txt at the site root; Nuevo set to true
        /// deletes the existing file first.
        /// </summary>
        private void LogCargaZonaExtendida(string Mensaje, bool Nuevo)
        {
            System.IO.FileInfo fi = new System.IO.FileInfo(MapPath("/") + "LogCargaZonaExtendida.txt");
            if (Nuevo && fi.Exists) fi.Delete();
            System.IO.StreamWriter sw = new System.IO.StreamWriter(MapPath("/") + "LogCargaZonaExtendida.txt", true);
            sw.WriteLine(Mensaje);
            sw.Close();
        }
        protected void imgLog_Click(object sender, ImageClickEventArgs e)
        {
            System.IO.Stream iStream = null;
            byte[] buffer = new byte[10000];
            int length;
            long dataToRead;
            string filepath = MapPath("/") + "LogCargaZonaExtendida.txt";
            string filename = System.IO.Path.GetFileName(filepath);

            if (System.IO.File.Exists(filepath))
            {
                try
                {
                    iStream = new System.IO.FileStream(filepath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
                    dataToRead = iStream.Length;

                    Response.ContentType = "application/vnd.ms-word";
                    Response.AddHeader("Content-Disposition", "attachment; filename=" + filename);
                    // Sends the log in chunks of up to 10000 bytes, flushing each one. If the
                    // client disconnects, dataToRead is set to -1 to end the loop.
                    while (dataToRead > 0)
                    {
                        if (Response.IsClientConnected)
                        {
                            length = iStream.Read(buffer, 0, 10000);
                            Response.OutputStream.Write(buffer, 0, length);
                            Response.Flush();
                            buffer = new Byte[10000];
                            dataToRead = dataToRead - length;
                        }
                        else
                        {
                            dataToRead = -1;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Response.Write("Error : " + ex.Message);
                }
                finally
                {
                    if (iStream != null)
                    {
                        iStream.Close();
                    }
                }
                // Ends the response so no page markup follows the file; this runs only when the
                // log exists, and otherwise the click just redisplays the page.
                Response.End();
            }
        }
    }
}
