/*
 * Imports an uploaded Excel workbook into table FHL_Imp_ArchivoSalidasCalranex and sends back an
 * annotated copy as a download. The save button handler rejects a file name already stored in that
 * table, saves the upload under c:\tmp and passes its path to cargaArchivoCalranexSystems. That
 * method has comprobarEstructura match the header row against the table's columns, then inserts
 * every data row and runs a processing procedure inside one transaction. Each outcome is written
 * into spare columns and saved as log_ plus the file name, which MuestraLogErrores streams to the
 * browser. All SQL goes through oPers by setting Sentencia before each BuscaInfo call.
 */
using System;
using System.IO;
using System.Data;
using System.Web.UI;
using System.Data.SqlClient;
using System.Web.UI.HtmlControls;

namespace SylaLio
{
public partial class FH_CargaArchivoSalidasCalranex : System.Web.UI.Page
{
    /// <summary>
    /// Shared by every method: each query is run by first assigning SQL text to Sentencia and then
    /// calling BuscaInfo, so Sentencia always holds the most recent statement, which the error
    /// messages below quote back.
    /// </summary>
    clsPersLorraVio oPers = new clsPersLorraVio();

    string resultado = "";

    /// <summary>
    /// Overwritten by each query, including the one in comprobarEstructura, so a method must read
    /// its own results before calling another query.
    /// </summary>
    DataSet ds;
    protected void Page_Load(object sender, EventArgs e)
    {
    }

    protected void imgMuestraError_Click(object sender, System.Web.UI.ImageClickEventArgs e)
    {

    }

    /// <summary>
    /// Runs the whole import for the posted file; nothing is done unless the session database is
    /// the expected one and a file was actually posted.
    /// </summary>
    protected void imgGuarda_Click(object sender, System.Web.UI.ImageClickEventArgs e)
    {
        // The upload and every log copy share this folder; the log path in MuestraLogErrores
        // depends on it being the same.
        string savePath = @"c:\tmp\";
        // Session["sBase"] must be set, otherwise ToString throws a NullReferenceException before
        // any work starts.
        oPers.DataBase = Session["sBase"].ToString().Trim();

        // Compared upper-cased, so any casing of the name is accepted; every other database falls
        // to the default branch and does nothing, without a message.
        switch (oPers.DataBase.ToUpper())
        {
            case "FH_CALRANEX":
            {
                // If no file was posted the handler silently ends.
                if (fuEntrada.HasFile)
                {
                    // Duplicate check by file name; doubling single quotes keeps a name such as
                    // it's.xlsx inside the SQL literal.
                    oPers.Sentencia = "SELECT * FROM " + oPers.DataBase.ToUpper() + @"..FHL_Imp_ArchivoSalidasCalranex WHERE Ars_NombreArchivo LIKE '" + fuEntrada.FileName.Replace("'", "''") + @"'";
                    ds = oPers.BuscaInfo();

                    // Zero matching rows means the file name was never imported, so the upload is
                    // saved and processed.
                    if (ds.Tables[0].Rows.Count == 0)
                    {
                        savePath += fuEntrada.FileName;
                        fuEntrada.SaveAs(savePath);

                        // An empty result comes only from a header mismatch, which has already
                        // shown its own message; every other outcome returns text and the
                        // annotated log is downloaded.
                        if (cargaArchivoCalranexSystems(savePath) != "")
                        {
                            MuestraLogErrores();
                        }
                    }
                    else
                    {
                        oPers.ShowMessage("Error: El archivo ya fue procesado anteriormente.", this);
                        return;
                    }
                }
                break;
            }
            default:
                break;
        }

    }

    /// <summary>
    /// Streams the log workbook written by cargaArchivoCalranexSystems to the browser as an
    /// attachment, then ends the response.
    /// </summary>
    private void MuestraLogErrores()
    {
        Stream iStream = null;
        Byte[] buffer = new Byte[10000];
        Int32 length;
        Int64 dataToRead;
        // Yields the same path as replacing the file name with log_ plus the file name in c:\tmp\
        // plus that name, which is where the import saves its log.
        string savePath = @"c:\tmp\log_" + fuEntrada.FileName;
        string filename = Path.GetFileName(savePath);

        // When no log exists nothing is sent and the page renders normally.
        if (File.Exists(savePath))
        {
            try
            {
                // Open the file.
                iStream = new FileStream(savePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);


                // Total bytes to read:
                dataToRead = iStream.Length;

                // The Excel content type is sent whatever the file's extension.
                Response.ContentType = "application/vnd.ms-excel";
                Response.AddHeader("Content-Disposition", "attachment; filename=" + filename);


                // Copies in 10000-byte chunks; a 25000-byte file takes reads of 10000, 10000 and
                // 5000 before dataToRead reaches zero.
                while (dataToRead > 0)
                {
                    // Verify that the client is connected.
                    if (Response.IsClientConnected)
                    {
                        // Read the data in buffer.
                        length = iStream.Read(buffer, 0, 10000);

                        // Write the data to the current output stream.
                        Response.OutputStream.Write(buffer, 0, length);

                        // Flush the data to the HTML output.
                        Response.Flush();

                        buffer = new Byte[10000];
                        dataToRead = dataToRead - length;
                    }
                    else
                    {
                        //prevent infinite loop if user disconnects
                        dataToRead = -1;
                    }
                }
            }
            catch (Exception ex)
            {
                // Trap the error, if any.
                Response.Write("Error : " + ex.Message);
            }
            finally
            {
                if (iStream != null)
                {
                    //Close the file.
                    iStream.Close();
                }
            }
            // Ends the response so no page markup follows the file bytes; it also runs after an
            // error message was written in the catch.
            Response.End();
        }
    }

    /// <summary>
    /// Validates the header, inserts every data row and runs the processing procedure in one
    /// transaction, writing per-row status into the workbook and saving it as the log copy.
    /// </summary>
    private string cargaArchivoCalranexSystems(string savePath)
    {
        string message = "";
        int fila = 1;
        int columna = 1;
        FlexCel.XlsAdapter.XlsFile xls = new FlexCel.XlsAdapter.XlsFile(true);
        // fila stays 1 and columna comes back as the number of table columns plus one, so with 10
        // checked columns a header error is written in row 1, column 11; when the table or its
        // columns are missing, columna stays 1 and the message lands in the first cell.
        message = comprobarEstructura(savePath, ref fila, ref columna);

        if (message.Trim().Length > 0)
        {
            xls.Open(savePath);
            xls.SetCellValue(fila, columna, message.Trim());
            // The annotated workbook is saved under the log name, leaving the uploaded file
            // unchanged.
            xls.Save(savePath.Replace(fuEntrada.FileName, "log_" + fuEntrada.FileName));
            oPers.ShowMessage(message, this);
            // Returns empty so the caller skips the download; the user sees only the message.
            return "";
        }

        // Sentencia temporarily holds a connection string built from the session server and
        // database plus credentials from appSettings.
        oPers.Sentencia = @"server='" + Session["sServidor"].ToString().Trim()
                   + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='"
                     + Session["sBase"].ToString().Trim() + "'";

        // A dedicated connection so the inserts and the procedure share Transaccion and commit or
        // roll back together.
        IDbConnection Conexion = new SqlConnection(oPers.Sentencia);
        try
        {
        Conexion.Open();
        IDbTransaction Transaccion = Conexion.BeginTransaction();


        // Skips the first four columns, which the INSERT below fills itself, and orders by
        // column_id so metadata row j lines up with spreadsheet column j+1; typeName drives the
        // conversion switch.
        oPers.Sentencia = @"SELECT TYP.name typeName,COL.* FROM sys.columns COL INNER JOIN sys.objects OBJ ON COL.object_id = OBJ.object_id INNER JOIN sys.types TYP ON COL.system_type_id = TYP.system_type_id WHERE OBJ.name LIKE 'FHL_Imp_ArchivoSalidasCalranex' AND COL.column_id > 4 ORDER BY COL.column_id";
        ds = oPers.BuscaInfo(Transaccion, Conexion);

        xls.Open(savePath);

        string columnas = "";
        int totalcolumnas = 0;

        string insert = "";

        if (ds.Tables.Count > 0)
        {
            if (ds.Tables[0].Rows.Count > 0)
            {
                // Row 1 holds headers, so data starts at row 2.
                for (int i = 2; i <= xls.RowCount; i++)
                {
                    insert = "";
                    columnas = "";

                    for (int j = 0; j < ds.Tables[0].Rows.Count; j++)
                    {
                        string value = "";
                        int valorNumericoEntero = 0;
                        double valorNumerico = 0;
                        DateTime valorFecha = DateTime.MinValue;

                        // The status message for each row goes in column totalcolumnas + 1,
                        // directly after the data columns, and SQL errors go one column further.
                        totalcolumnas = ds.Tables[0].Rows.Count;

                        // Each case turns the cell into a SQL literal or null.
                        switch (ds.Tables[0].Rows[j]["typeName"].ToString().Trim())
                        {
                            // A cell such as 42 becomes 42; text that is not a whole number, such
                            // as 12.5 or Not Available, is stored as null.
                            case "numeric":
                                if (xls.GetCellValue(i, j + 1) == null)
                                {
                                    value = @"null";
                                }
                                else
                                {
                                    if (Int64.TryParse(xls.GetCellValue(i, j + 1).ToString().Trim(), out long valorNumericoLargo))
                                    {
                                        value = valorNumericoLargo.ToString();
                                    }
                                    else
                                    {
                                        if (xls.GetCellValue(i, j + 1).ToString().Trim().Length == 0)
                                        {
                                            value = @"null";
                                        }
                                        else
                                        {
                                            if (xls.GetCellValue(i, j + 1).ToString().Trim() == "Not Available")
                                            {
                                                value = @"null";
                                            }
                                            else
                                            {
                                                if (xls.GetCellValue(i, j + 1).ToString().Trim().Length > 0)
                                                {
                                                    value = @"null";
                                                }
                                                else
                                                {
                                                    xls.SetCellValue(i, totalcolumnas + 1, "Se esperaba un valor de tipo numérico entero en la fila " + i + ", columna " + (j + 1).ToString() + ".");
                                                    xls.Save(savePath.Replace(fuEntrada.FileName, "log_" + fuEntrada.FileName));
                                                    Transaccion.Rollback();
                                                    return "Se esperaba un valor de tipo numérico entero en la fila " + i + ", columna " + (j + 1).ToString() + ".";

                                                }
                                            }
                                        }
                                    }
                                }
                                break;

                            // Same as numeric but limited to the int range, so 3000000000 fails
                            // TryParse and is stored as null.
                            case "int":
                                if (xls.GetCellValue(i, j + 1) == null)
                                {
                                    value = @"null";
                                }
                                else
                                {
                                    if (int.TryParse(xls.GetCellValue(i, j + 1).ToString().Trim(), out valorNumericoEntero))
                                    {
                                        value = valorNumericoEntero.ToString();
                                    }
                                    else
                                    {
                                        if (xls.GetCellValue(i, j + 1).ToString().Trim().Length == 0)
                                        {
                                            value = @"null";
                                        }
                                        else
                                        {
                                            if (xls.GetCellValue(i, j + 1).ToString().Trim() == "Not Available")
                                            {
                                                value = @"null";
                                            }
                                            else
                                            {
                                                if (xls.GetCellValue(i, j + 1).ToString().Trim().Length > 0)
                                                {
                                                    value = @"null";
                                                }
                                                else
                                                {
                                                    xls.SetCellValue(i, totalcolumnas + 1, "Se esperaba un valor de tipo numérico entero en la fila " + i + ", columna " + (j + 1).ToString() + ".");
                                                    xls.Save(savePath.Replace(fuEntrada.FileName, "log_" + fuEntrada.FileName));
                                                    Transaccion.Rollback();
                                                    return "Se esperaba un valor de tipo numérico entero en la fila " + i + ", columna " + (j + 1).ToString() + ".";

                                                }
                                            }
                                        }
                                    }
                                }
                                break;

                            // Tries, in order, the exact month-day-year 12-hour format, a
                            // culture-dependent parse, and an Excel day number; only text that
                            // none of these accept and that is not one of the listed markers stops
                            // the import.
                            case "datetime":
                                if (xls.GetCellValue(i, j + 1) == null)
                                {
                                    value = @"null";
                                }
                                else
                                {
                                    if (DateTime.TryParseExact(xls.GetCellValue(i, j + 1).ToString().Trim(), "MM-dd-yyyy hh:mm:ss tt", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out valorFecha))
                                    {
                                        // The unseparated yyyyMMdd form is read by SQL Server the
                                        // same way regardless of its language or date format
                                        // settings.
                                        value = "'" + valorFecha.ToString("yyyyMMdd HH:mm:ss.f") + "'";
                                    }
                                    else
                                    {
                                        if (System.DateTime.TryParse(xls.GetCellValue(i, j + 1).ToString().Trim(), out valorFecha))
                                        {
                                            value = "'" + valorFecha.ToString("yyyyMMdd HH:mm:ss.ff") + "'";
                                        }
                                        else
                                        {
                                            if (double.TryParse(xls.GetCellValue(i, j + 1).ToString().Trim(), out double dValue))
                                            {
                                                // Excel serial days count from this base, so a cell
                                                // holding 1.5 becomes noon of the following day.
                                                DateTime dt = new DateTime(1899, 12, 30);
                                                value = "'" + dt.AddDays(dValue).ToString("yyyyMMdd HH:mm:ss.fff") + "'";
                                            }
                                            else
                                            {
                                                if (xls.GetCellValue(i, j + 1).ToString().Trim().Length == 0)
                                                {
                                                    value = @"null";
                                                }
                                                else
                                                {
                                                    if (xls.GetCellValue(i, j + 1).ToString().Trim() == "N" | xls.GetCellValue(i, j + 1).ToString().Trim() == "Not Available" | xls.GetCellValue(i, j + 1).ToString().Trim() == "ErrRef" | xls.GetCellValue(i, j + 1).ToString().Trim() == "Y")
                                                    {
                                                        value = @"null";
                                                    }
                                                    else
                                                    {
                                                        // Writes the rejected text into the status column,
                                                        // saves the log and rolls back every row inserted so
                                                        // far before returning.
                                                        xls.SetCellValue(i, totalcolumnas + 1, "Se esperaba un valor de tipo fecha en la fila " + i + ", columna " + (j + 1).ToString() + " '" + xls.GetCellValue(i, j + 1).ToString().Trim() + "'.");
                                                        xls.Save(savePath.Replace(fuEntrada.FileName, "log_" + fuEntrada.FileName));
                                                        Transaccion.Rollback();
                                                        return "Se esperaba un valor de tipo fecha" + " en la fila " + i + ", columna " + (j + 1).ToString() + " '" + xls.GetCellValue(i, j + 1).ToString().Trim() + "'.";
                                                    }

                                                }

                                            }
                                        }
                                    }
                                }
                                break;

                            // Parsed as double with the current culture and written with four
                            // decimals, so 3.14159 becomes 3.1416 and 0 becomes .0000 because the
                            // # drops the leading zero.
                            case "decimal":
                                if (xls.GetCellValue(i, j + 1) == null)
                                {
                                    value = @"null";
                                }
                                else
                                {
                                    if (double.TryParse(xls.GetCellValue(i, j + 1).ToString().Trim(), out valorNumerico))
                                    {
                                        value = valorNumerico.ToString("#.0000");
                                    }
                                    else
                                    {
                                        if (xls.GetCellValue(i, j + 1).ToString().Trim().Length == 0)
                                        {
                                            value = @"null";
                                        }
                                        else
                                        {
                                            if (xls.GetCellValue(i, j + 1).ToString().Trim() == "Not Available" | xls.GetCellValue(i, j + 1).ToString().Trim() == "POD")
                                            {
                                                value = @"null";
                                            }
                                            else
                                            {
                                                if (xls.GetCellValue(i, j + 1).ToString().Trim().Length > 0)
                                                {
                                                    value = @"null";
                                                }
                                                else
                                                {
                                                    xls.SetCellValue(i, totalcolumnas + 1, "Se esperaba un valor de tipo numérico en la fila " + i + ", columna " + (j + 1).ToString() + ".");
                                                    xls.Save(savePath.Replace(fuEntrada.FileName, "log_" + fuEntrada.FileName));
                                                    Transaccion.Rollback();
                                                    return "Se esperaba un valor de tipo numérico en la fila " + i + ", columna " + (j + 1).ToString() + ".";
                                                }
                                            }

                                        }
                                    }
                                }
                                break;
                            // Text is trimmed, single quotes are doubled and the result is quoted,
                            // so it's becomes 'it''s'.
                            case "varchar":
                            case "char":
                                {
                                    if (xls.GetCellValue(i, j + 1) == null)
                                    {
                                        value = @"null";
                                    }
                                    else
                                    {
                                        value = "'" + xls.GetCellValue(i, j + 1).ToString().Trim().Replace("'", "''") + "'";
                                    }
                                    break;
                                }

                        }

                        if (value == null || value.Trim().Length == 0)
                        {
                            value = null;
                        }

                        // Values and column names are built in step, each prefixed with a comma so
                        // they follow the four fixed columns in the INSERT.
                        insert += "," + value;
                        columnas += ",[" + ds.Tables[0].Rows[j]["name"].ToString().Trim() + "]";
                    }

                    // The new ID is the current maximum plus one, or 1 on an empty table; because
                    // each insert runs in the same transaction, a table whose maximum is 41 gives
                    // this row 42 and the next row 43.
                    oPers.Sentencia = "INSERT INTO FHL_Imp_ArchivoSalidasCalranex  ([ID_Imp_ArchivoSalidasCalranex] ,[ID_PersonaUsuario],[Ars_FechaRegistro] ,[Ars_NombreArchivo]" + columnas + ") SELECT  ISNULL((SELECT MAX(ID_Imp_ArchivoSalidasCalranex) FROM FHL_Imp_ArchivoSalidasCalranex),0)+1 ," + Session["ID_Persona"].ToString().Trim() + "," + "GETDATE() ,'" + fuEntrada.FileName.Trim().Replace("'", "''") + "'" + insert;

                    // A failing row records the error and statement in its status columns and
                    // rolls back the whole transaction, so no earlier row of the file remains.
                    try
                    {
                        oPers.BuscaInfo(Transaccion, Conexion);
                    }
                    catch (Exception ex)
                    {
                        xls.SetCellValue(i, totalcolumnas + 2, "Error: " + ex.Message + ".");
                        xls.SetCellValue(i, totalcolumnas + 1, "Sentencia: " + oPers.Sentencia + ".");
                        xls.Save(savePath.Replace(fuEntrada.FileName, "log_" + fuEntrada.FileName));
                        Transaccion.Rollback();
                        return "Error: " + ex.Message + ". Sentencia: " + oPers.Sentencia + ".";
                    }

                    // Marked in memory only; the workbook is saved later on success or on the next
                    // failure.
                    xls.SetCellValue(i, totalcolumnas + 1, "Datos procesados correctamente.");
                }

                //Procesa datos
                oPers.Sentencia = @"EXEC sp_FHL_Imp_ArchivoSalidasCalranexProcesa @Ars_NombreArchivo = '" + fuEntrada.FileName.Trim().Replace("'", "''") + "'";
                // The procedure runs inside the same transaction, so it sees the rows just
                // inserted.
                try
                {
                    ds = oPers.BuscaInfo(Transaccion, Conexion);
                    // Success requires the last result table to have a first row whose Error
                    // column is exactly "0"; any other value, or no result at all, rolls
                    // everything back.
                    if (ds != null && ds.Tables.Count != 0 && ds.Tables[ds.Tables.Count - 1].Rows.Count != 0)
                    {
                        DataRow dr = ds.Tables[ds.Tables.Count - 1].Rows[0];
                        if (dr["Error"].ToString() != "0")
                        {
                            // Procedure-level outcomes are written in row 1, in the same status
                            // columns used per row.
                            xls.SetCellValue(1, totalcolumnas + 2, "Error: " + dr["ErrorDesc"].ToString());
                            xls.SetCellValue(1, totalcolumnas + 1, "Sentencia: " + oPers.Sentencia + ".");
                            xls.Save(savePath.Replace(fuEntrada.FileName, "log_" + fuEntrada.FileName));
                            Transaccion.Rollback();
                            return "Error: " + dr["ErrorDesc"].ToString() + ". Sentencia: " + oPers.Sentencia + ".";
                        }                        
                    }
                    else
                    {
                        xls.SetCellValue(1, totalcolumnas + 2, "Error: " + "No se proceso correctamente el Proceso.");
                        xls.SetCellValue(1, totalcolumnas + 1, "Sentencia: " + oPers.Sentencia + ".");
                        xls.Save(savePath.Replace(fuEntrada.FileName, "log_" + fuEntrada.FileName));
                        Transaccion.Rollback();
                        return "Error: " + "No se proceso correctamente el Proceso. Sentencia: " + oPers.Sentencia + ".";
                    }
                }
                catch (Exception ex)
                {
                    xls.SetCellValue(1, totalcolumnas + 2, "Error: " + ex.Message + ".");
                    xls.SetCellValue(1, totalcolumnas + 1, "Sentencia: " + oPers.Sentencia + ".");
                    xls.Save(savePath.Replace(fuEntrada.FileName, "log_" + fuEntrada.FileName));
                    Transaccion.Rollback();
                    return "Error: " + ex.Message + ". Sentencia: " + oPers.Sentencia + ".";
                }

                // Only this path commits; the log then shows a success marker in row 1 and on
                // every data row.
                xls.SetCellValue(1, totalcolumnas + 1, "Datos procesados correctamente.");
                xls.Save(savePath.Replace(fuEntrada.FileName, "log_" + fuEntrada.FileName));
                Transaccion.Commit();
                return "Datos procesados correctamente.";

            }
        }

        // Reached when the column metadata query returns no rows; the returned text is not empty,
        // so the caller still offers the log download.
        xls.Save(savePath.Replace(fuEntrada.FileName, "log_" + fuEntrada.FileName));
        return "No hay columnas definidas para la tabla " + "FHL_Imp_ArchivoSalidasCalranex o esta no existe.";
        }
        finally
        {
            // Runs on every exit, including exceptions that escape the inner catches, so the
            // dedicated connection is always closed.
            Conexion.Dispose();
        }
    }

    /// <summary>
    /// Checks the workbook's header row against the table's columns after the first four, in column
    /// order; returns empty on a match or an error message, and through columna reports where the
    /// caller should write it.
    /// </summary>
    private string comprobarEstructura(string savePath, ref int fila, ref int columna)
    {
        FlexCel.XlsAdapter.XlsFile xls = new FlexCel.XlsAdapter.XlsFile(true);
        xls.Open(savePath);

        // Runs through oPers' own connection, outside the import transaction, naming the database
        // explicitly.
        oPers.Sentencia = @"SELECT * FROM " + oPers.DataBase.ToUpper() + @".sys.columns COL INNER JOIN " + oPers.DataBase.ToUpper() + @".sys.objects OBJ ON COL.object_id = OBJ.object_id WHERE OBJ.name LIKE 'FHL_Imp_ArchivoSalidasCalranex' AND COL.column_id > 4 ORDER BY COL.column_id";
        ds = oPers.BuscaInfo();

        if (ds.Tables.Count > 0)
        {
            if (ds.Tables[0].Rows.Count > 0)
            {
                // Set before the loop so that even when a mismatch returns early, the caller
                // writes the message just past the expected columns.
                columna = ds.Tables[0].Rows.Count + 1;
                // Only as many header cells as there are table columns are checked.
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    // Header text is normalised before comparing: "Total Cost (USD)" becomes
                    // "Total_Cost__USD" and is compared with the column name, both stripped of
                    // leading and trailing underscores; Convert.ToString turns an empty cell into
                    // an empty string.
                    if (Convert.ToString(xls.GetCellValue(1, i + 1)).Replace("(USD)", "_USD").Replace(" (USD)", "_USD").Replace(" ", "_").Trim().Trim('_') != ds.Tables[0].Rows[i]["name"].ToString().Trim().Trim('_'))
                    {
                        return "Error: La columna '" + Convert.ToString(xls.GetCellValue(1, i + 1)) + @"' no corresponde con la columna esperada '" + ds.Tables[0].Rows[i]["name"].ToString().Trim() + @"'. Número de columna " + (i + 1).ToString() + ".";
                    }
                }
            }
            else
            {
                xls = new FlexCel.XlsAdapter.XlsFile(true);
                return "Error: La tabla " + oPers.DataBase.ToUpper() + @"..FHL_Imp_ArchivoSalidasCalranex no tiene definidas columnas.";
            }
        }
        else
        {
            xls = new FlexCel.XlsAdapter.XlsFile(true);
            return "Error: No existe la tabla " + oPers.DataBase.ToUpper() + @"..FHL_Imp_ArchivoSalidasCalranex";
        }

        xls = new FlexCel.XlsAdapter.XlsFile(true);
        return "";
    }
}
}
