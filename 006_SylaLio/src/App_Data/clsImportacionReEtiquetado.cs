/*
 * Imports an uploaded Excel re-labeling sheet into a per-entity SQL Server database, calling one
 * stored procedure per sheet row inside a single transaction. CargaReEtiquetado first looks up the
 * entity's server and database through setConnectionData, then dispatches by entity id to the
 * sheet-specific loader. The loader saves the upload locally, rejects a file name that is already
 * recorded, checks the header row against a column-definition array, and builds an EXEC statement
 * for each row with generaParametros. It commits only if every processed row reports Error "0".
 * Messages go both into an extra column of a "log_" copy of the workbook and into a one-row
 * DataSet that the caller reads through dsResultado after the call.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using Excel = FlexCel.XlsAdapter;

namespace SylaLio.App_Data
{
    /// <summary>
    /// An instance carries the state of one import at a time: the loader sets fileName and
    /// columnaEcribirError, and generaParametros and validaColumnas read them to write the log
    /// workbook.
    /// </summary>
    public class clsImportacionReEtiquetado
    {
        /// <summary>
        /// Selects how generaParametros turns a cell into a SQL literal. tFloat and fDouble are
        /// parsed identically, while tString and any unlisted value become quoted text.
        /// </summary>
        private enum tipoDeDatos
        {
            tInt = 0,
            tFloat,
            fDouble,
            tDateTime,
            tDate,
            tTime,
            tString
        }
        /// <summary>
        /// Describes one expected sheet column: the header text to find in row 1, the
        /// stored-procedure parameter it feeds, its conversion type, and an optional exact date
        /// format.
        /// </summary>
        private struct colExcel
        {
            public string strColExcel;
            public string strParametroSql;
            public tipoDeDatos colType;
            /// <summary>
            /// When non-empty, this format takes precedence over colType and the cell goes through
            /// DateTime.ParseExact instead of the type switch.
            /// </summary>
            public string strFormatoFechaOpcional;

            /// <summary>
            /// Chains to the full constructor with an empty format, so colType alone decides the
            /// conversion.
            /// </summary>
            public colExcel(string _strColExcel, string _strParametroSql, tipoDeDatos _colType)
                : this(_strColExcel, _strParametroSql, _colType, "")
            {
            }

            public colExcel(string _strColExcel, string _strParametroSql, tipoDeDatos _colType, string _strFormatoFechaOpcional)
            {
                this.strColExcel = _strColExcel;
                this.strParametroSql = _strParametroSql;
                this.colType = _colType;
                this.strFormatoFechaOpcional = _strFormatoFechaOpcional;
            }
        }
        /// <summary>
        /// Shared data-access helper: each query is placed in Sentencia before GetData runs it, so
        /// a statement is overwritten by the next one.
        /// </summary>
        private DataAccess oData = new DataAccess();
        /// <summary>
        /// Folder where the upload is saved; the "log_" copy of the workbook is written to the same
        /// c:\tmp folder.
        /// </summary>
        private string carpetaGuardaArchivo = @"c:\tmp\";
        private string rutaGuardaArchivo;
        private string fileName;
        /// <summary>
        /// 1-based Excel column that receives per-row and header messages. Set to
        /// definicionColumnas.Length + 1: with 15 entries (placeholder plus 14 data columns)
        /// messages land in column 16, leaving column 15 empty.
        /// </summary>
        private int columnaEcribirError;
        /// <summary>
        /// Row 1 holds the headers checked by validaColumnas, so data starts at row 2.
        /// </summary>
        private int lineaInicial = 2;

        /// <summary>
        /// Replaced by each generaDataSetError call, so it holds only the last message produced.
        /// </summary>
        private DataSet _dsResultado;
        /// <summary>
        /// Must be set before CargaReEtiquetado: it drives both the connection lookup and the
        /// importer dispatch.
        /// </summary>
        public int ID_PersonaEntidad;
        public int ID_PersonaUsuario;

        /// <summary>
        /// Filled by setConnectionData from the entity row, or cleared to "" when the entity is not
        /// found.
        /// </summary>
        public string Pem_BaseDatos;
        public string Pem_Servidor;
        /// <summary>
        /// Built in the loader from Pem_Servidor, Pem_BaseDatos and credentials in the application
        /// settings.
        /// </summary>
        private string StringConnection;

        public clsImportacionReEtiquetado()
        {
        }

        /// <summary>
        /// Returns false with dsResultado explaining why when the entity has no connection data or
        /// no importer. Otherwise it returns the loader's own result.
        /// </summary>
        public bool CargaReEtiquetado(FileUpload fuReEtiquetado)
        {
            bool bCargaReEtiquetado = false;

            // Must precede the loader, which builds its connection string from the Pem_Servidor
            // and Pem_BaseDatos values set here.
            if (!setConnectionData())
            {
                entidadNoEncontrada();
                return bCargaReEtiquetado;
            }

            switch (this.ID_PersonaEntidad)
            {
                // Entity 2711 is the only id with an importer; every other id gets the "not
                // implemented" message and false.
                case 2711:
                    bCargaReEtiquetado = CargaReEtiquetadoGalrolor(fuReEtiquetado);
                    break;
                default:
                    entidadNoImplementada();
                    break;
            }

            return bCargaReEtiquetado;
        }

        /// <summary>
        /// Can be called directly, but Pem_Servidor and Pem_BaseDatos must already be set. The
        /// transaction is opened before HasFile is checked, so every exit path either rolls back or
        /// commits and then closes the connection.
        /// </summary>
        public bool CargaReEtiquetadoGalrolor(FileUpload fuReEtiquetado)
        {
            // The array index equals the Excel column number because entry 0 is a placeholder. The
            // order must match the sheet's header order, and adding an entry moves the message
            // column one to the right.
            colExcel[] definicionColumnas = 
            {
                new colExcel("",                      "",                        tipoDeDatos.tString), // Compensamos el indice de Excel de 0 based a 1 based.
                new colExcel("Referencia",            "@Imr_Referencia",         tipoDeDatos.tString),
                new colExcel("Cliente",               "@Imr_Cliente",            tipoDeDatos.tString),
                new colExcel("UPC_ReEtiquetado",      "@Imr_UPC_ReEtiquetado",   tipoDeDatos.tString),
                new colExcel("UPC",                   "@Imr_UPC",                tipoDeDatos.tString),
                new colExcel("Descripcion",           "@Imr_Descripcion",        tipoDeDatos.tString),
                new colExcel("NoArticulo",            "@Imr_NoArticulo",         tipoDeDatos.tString),
                new colExcel("SKU_Validar",           "@Imr_SKU_Validar",        tipoDeDatos.tString),
                new colExcel("Cantidad",              "@Imr_Cantidad",           tipoDeDatos.tFloat),
                new colExcel("Almacen",               "@Imr_Almacen",            tipoDeDatos.tString),
                new colExcel("Moneda",                "@Imr_Moneda",             tipoDeDatos.tString),
                new colExcel("PUnitario",             "@Imr_PUnitario",          tipoDeDatos.tFloat),
                new colExcel("Total",                 "@Imr_Total",              tipoDeDatos.tFloat),
                new colExcel("OrdenDeCompra",         "@Imr_OrdenDeCompra",      tipoDeDatos.tString),
                new colExcel("CantidadPedido",        "@Imr_CantidadPedido",     tipoDeDatos.tFloat),
            };

            // Example: 15 definitions give message column 16.
            columnaEcribirError = definicionColumnas.Length + 1;
            fileName = fuReEtiquetado.FileName;
            // The trimmed client file name is appended directly to the folder, so a file with the
            // same name overwrites the earlier saved copy.
            rutaGuardaArchivo = carpetaGuardaArchivo + fileName.Trim();

            XlsFile archivoXls = new XlsFile(true);
            // User and password come from the UsuarioBaseDatos and ContrasenaBaseDatos app
            // settings. Server and database come from the entity lookup.
            StringConnection = "server='" + Pem_Servidor + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + Pem_BaseDatos + "'";

            IDbConnection Cnn;
            Cnn = new System.Data.SqlClient.SqlConnection(StringConnection);

            DataSet ds = new DataSet();
            Cnn.Open();
            IDbTransaction SqlTran;
            // The duplicate check and every EXEC share this transaction, so the rows of one file
            // are committed together or not at all.
            SqlTran = Cnn.BeginTransaction();

            //Validar si existe algún archivo
            if (fuReEtiquetado.HasFile)
            {
                // Verificamos si no se ha cargado anteriormente el archivo
                oData.Sentencia = "SELECT Imr_NombreArchivo " +
                                   "FROM FHL_ImportacionReEtiquetado " +
                                   "WHERE Imr_NombreArchivo LIKE '" + fileName.Trim().Replace("'", "''") + "'";
                DataSet dsImportacionReEtiquetado = oData.GetData(Cnn, SqlTran);

                // Here and below, DataAccess results are judged by the last table in the DataSet.
                if (dsImportacionReEtiquetado.Tables.Count > 0 && dsImportacionReEtiquetado.Tables[dsImportacionReEtiquetado.Tables.Count - 1].Rows.Count > 0)
                {
                    // For a duplicate, the upload itself is saved under the log_ name and only row
                    // 1 of the message column is written; no data row is touched.
                    fuReEtiquetado.SaveAs(carpetaGuardaArchivo + "log_" + fileName.Trim());

                    archivoXls.Open(carpetaGuardaArchivo + "log_" + fileName.Trim());
                    archivoXls.SetCellValue(1, columnaEcribirError, "Anteriormente ya fue procesado este archivo");
                    archivoXls.Save(carpetaGuardaArchivo + "log_" + fileName.Trim());

                    //Guardar al log y regresar falso
                    SqlTran.Rollback();
                    Cnn.Close();
                    generaDataSetError(1, "Anteriormente ya fue procesado este archivo");
                    return false;
                }
                else
                {
                    // The upload is saved without a prefix, and every later Save targets the log_
                    // path, so this copy stays as uploaded.
                    fuReEtiquetado.SaveAs(rutaGuardaArchivo);

                    archivoXls = new XlsFile(true);
                    archivoXls.Open(rutaGuardaArchivo);

                    // Verificamos Columnas
                    string strErrorDesc;
                    // Headers are checked before any EXEC, so a wrong layout stops the import with
                    // nothing sent to the procedure.
                    if (!validaColumnas(archivoXls, definicionColumnas, out strErrorDesc))
                    {
                        SqlTran.Rollback();
                        Cnn.Close();
                        generaDataSetError(1, strErrorDesc);
                        return false;
                    }
                    
                    // Generación de parametros para guardar la factura y los detalles
                    string sbCellValueEvaluate = "";
                    int currentRow;
                    int currentCol;

                    // Rows run from 2 to RowCount and stop at the first row whose column A is
                    // blank. Example: data in rows 2–10, blank row 11 and data in rows 12–13
                    // imports only rows 2–10.
                    for (currentRow = lineaInicial; currentRow <= archivoXls.RowCount; currentRow++)
                    {
                        // Verificamos si la línea es vacía y prodedemos a terminar la carga de las facturas
                        sbCellValueEvaluate = "";
                        // This loop covers column 1 only, so column A alone decides whether a row
                        // ends the import.
                        for (currentCol = 1; currentCol < 2; currentCol++)
                        {
                            if (archivoXls.GetCellValue(currentRow, currentCol) != null && archivoXls.GetCellValue(currentRow, currentCol).ToString().Trim().Length > 0)
                            {
                                sbCellValueEvaluate += archivoXls.GetCellValue(currentRow, currentCol).ToString();
                            }
                            else
                            {
                                sbCellValueEvaluate += "";
                            }
                        }

                        if (sbCellValueEvaluate.Trim().Length == 0)
                        {
                            break;
                        }

                        // Generamos el Stored Procedure
                        oData.Sentencia = "EXEC sp_FHL_ImportacionReEtiquetado " + generaParametros(archivoXls, definicionColumnas, currentRow);

                        if (oData.Sentencia == "EXEC sp_FHL_ImportacionReEtiquetado ")
                        {
                            SqlTran.Rollback();
                            Cnn.Close();
                            generaDataSetError(1, "No hay datos que procesar.");
                            return false;
                        }

                        // These are appended after generaParametros output, which has its trailing
                        // comma removed, so each needs its own leading comma.
                        oData.Sentencia += ", @ID_PersonaUsuario = " + ID_PersonaUsuario;
                        oData.Sentencia += ", @Imr_NombreArchivo = '" + fileName.Trim().Replace("'", "''") + "'";
                        // The Excel row number is sent so the procedure receives the sheet line of
                        // each record.
                        oData.Sentencia += ", @Imr_LineaExcel = " + currentRow;

                        // Ejecutamos el stored procedure
                        ds = oData.GetData(Cnn, SqlTran);

                        // Verificamos los datos capturados y rollback si hay un error
                        if (ds.Tables.Count == 0 || ds.Tables[ds.Tables.Count - 1].Rows.Count == 0)
                        {
                            archivoXls.SetCellValue(currentRow, columnaEcribirError, "Error al procesar (" + oData.Sentencia + ")");
                            archivoXls.Save(@"c:\tmp\log_" + fileName.Trim());
                            SqlTran.Rollback();
                            Cnn.Close();
                            generaDataSetError(1, "Error al procesar los datos.");
                            return false;
                        }

                        if (ds.Tables.Count > 0 && ds.Tables[ds.Tables.Count - 1].Rows.Count > 0)
                        {
                            // Expects the procedure to return Error and ErrorDesc in the first row
                            // of its last table. "0" continues to the next row, and ErrorDesc is
                            // still copied to the log as that row's status.
                            if (ds.Tables[ds.Tables.Count - 1].Rows[0]["Error"].ToString().Trim() == "0")
                            {
                                archivoXls.SetCellValue(currentRow, columnaEcribirError, ds.Tables[ds.Tables.Count - 1].Rows[0]["ErrorDesc"].ToString().Trim());
                            }
                            else
                            {
                                // Any other Error value records the message, saves the log, and
                                // rolls back every row processed so far.
                                archivoXls.SetCellValue(currentRow, columnaEcribirError, ds.Tables[ds.Tables.Count - 1].Rows[0]["ErrorDesc"].ToString().Trim());
                                archivoXls.Save(@"c:\tmp\log_" + fileName.Trim());
                                generaDataSetError(1, "Error al procesar la linea " + currentRow + " del archivo '" + fileName.Trim() + "': " + ds.Tables[ds.Tables.Count - 1].Rows[0]["ErrorDesc"].ToString().Trim());
                                SqlTran.Rollback();
                                Cnn.Close();
                                generaDataSetError(1, "Error al procesar la linea " + currentRow + " del archivo '" + fileName.Trim() + "': " + ds.Tables[ds.Tables.Count - 1].Rows[0]["ErrorDesc"].ToString().Trim());
                                return false;
                            }
                        }
                    }

                    // Reached only when the loop hits a blank column A or passes RowCount with
                    // every row reporting "0".
                    SqlTran.Commit();
                    Cnn.Close();
                    // Row 1 of the message column carries the file-level status, next to the
                    // header row.
                    archivoXls.SetCellValue(1, columnaEcribirError, "Archivo procesado exitosamente.");
                    archivoXls.Save(@"c:\tmp\log_" + fileName.Trim());
                    generaDataSetError(1, "Archivo procesato con éxito");
                    return true;
                }
            }
            else
            {
                SqlTran.Rollback();
                Cnn.Close();
                generaDataSetError(1, "No hay ningún archivo para procesar.");
                return false;
            }
        }

        /// <summary>
        /// Genera los parametros de storedprocedures de acuerdo al archivo excel
        /// </summary>
        private string generaParametros(XlsFile archivoXls, colExcel[] definicionColumnas, int noDeLinea)
        {
            // Collects "@Param = value, " fragments for row noDeLinea. An empty or whitespace cell
            // yields "@Param = NULL". Example: Referencia "A'1" and Cantidad "5" give
            // "@Imr_Referencia = 'A''1', … @Imr_Cantidad = 5".
            string sbResult = "";
            string sbError = "";
            // Starts at 1 to skip the placeholder, so currentCol is both the array index and the
            // Excel column.
            for(int currentCol = 1; currentCol < definicionColumnas.Length; currentCol++)
            {
                // Entries with an empty header or parameter name produce no parameter.
                if (definicionColumnas[currentCol].strColExcel != "" && definicionColumnas[currentCol].strParametroSql != "")
                {
                    if (archivoXls.GetCellValue(noDeLinea, currentCol) == null || archivoXls.GetCellValue(noDeLinea, currentCol).ToString().Trim().Length == 0)
                    {
                        sbResult += definicionColumnas[currentCol].strParametroSql + " = NULL, ";
                    }
                    else
                    {
                        string sbvalorCelda = "";
                        if (definicionColumnas[currentCol].strFormatoFechaOpcional.Length > 0)
                        {
                            try
                            {
                                // The cell's trimmed text must match the format exactly under the
                                // current culture. It is rewritten as 'yyyyMMdd HH:mm:ss'.
                                DateTime fechaConFormato = System.DateTime.ParseExact(archivoXls.GetCellValue(noDeLinea, currentCol).ToString().Trim(), definicionColumnas[currentCol].strFormatoFechaOpcional, System.Globalization.CultureInfo.CurrentCulture);
                                sbvalorCelda = "'" + fechaConFormato.ToString("yyyyMMdd HH:mm:ss") + "'";
                            }
                            catch (Exception ex)
                            {
                                sbError = "Se esperaba un valor de tipo fecha con el formato '" + definicionColumnas[currentCol].strFormatoFechaOpcional + "'";
                            }
                        }
                        else
                        {
                            switch (definicionColumnas[currentCol].colType)
                            {
                                case tipoDeDatos.tInt:
                                    try
                                    {
                                        sbvalorCelda = long.Parse(archivoXls.GetCellValue(noDeLinea, currentCol).ToString().Trim()).ToString();
                                    }
                                    catch (Exception ex)
                                    {
                                        sbError = "Se esperaba un valor de tipo entero";
                                    }
                                    break;
                                case tipoDeDatos.tFloat:
                                    try
                                    {
                                        // The text is parsed and printed back with the current
                                        // culture's number format.
                                        sbvalorCelda = double.Parse(archivoXls.GetCellValue(noDeLinea, currentCol).ToString().Trim()).ToString();
                                    }
                                    catch (Exception ex)
                                    {
                                        sbError = "Se esperaba un valor de tipo numérico";
                                    }
                                    break;
                                case tipoDeDatos.fDouble:
                                    try
                                    {
                                        sbvalorCelda = double.Parse(archivoXls.GetCellValue(noDeLinea, currentCol).ToString().Trim()).ToString();
                                    }
                                    catch (Exception ex)
                                    {
                                        sbError = "Se esperaba un valor de tipo numérico";
                                    }
                                    break;
                                case tipoDeDatos.tDateTime:
                                    try
                                    {
                                        DateTime newDateTime = System.DateTime.Parse("30/12/1899"); // Empezamos del 30 de dic de 1899 ya que Excel imprime la fecha del "1 de Enero de 1900" como el día 1
                                        // Treats the cell as an Excel serial day count added to
                                        // the base date. The fractional part becomes time of day,
                                        // for example .5 adds 12:00:00.
                                        newDateTime = newDateTime.AddDays(double.Parse(archivoXls.GetCellValue(noDeLinea, currentCol).ToString().Trim()));
                                        sbvalorCelda = "'" + newDateTime.ToString("yyyyMMdd HH:mm:ss") + "'";
                                    }
                                    catch (Exception ex)
                                    {
                                        sbError = "Se esperaba un valor de tipo fecha";
                                    }
                                    break;
                                case tipoDeDatos.tDate:
                                    try
                                    {
                                        // Any time part is dropped and only 'yyyyMMdd' is sent.
                                        sbvalorCelda = "'" + System.DateTime.Parse(archivoXls.GetCellValue(noDeLinea, currentCol).ToString().Trim()).ToString("yyyyMMdd") + "'";
                                    }
                                    catch (Exception ex)
                                    {
                                        sbError = "Se esperaba un valor de tipo fecha";
                                    }
                                    break;
                                case tipoDeDatos.tTime:
                                    try
                                    {
                                        // Only the time of day is kept, as 'HH:mm:ss'.
                                        sbvalorCelda = "'" + System.DateTime.Parse(archivoXls.GetCellValue(noDeLinea, currentCol).ToString().Trim()).ToString("HH:mm:ss") + "'";
                                    }
                                    catch (Exception ex)
                                    {
                                        sbError = "Se esperaba un valor de tipo fecha";
                                    }
                                    break;
                                case tipoDeDatos.tString:
                                    // Single quotes are doubled inside the literal, so O'Neil is
                                    // sent as 'O''Neil'.
                                    sbvalorCelda = "'" + archivoXls.GetCellValue(noDeLinea, currentCol).ToString().Trim().Replace("'", "''") + "'";
                                    break;
                                default:
                                    sbvalorCelda = "'" + archivoXls.GetCellValue(noDeLinea, currentCol).ToString().Trim().Replace("'", "''") + "'";
                                    break;
                            }
                        }

                        // Every successful branch produces non-empty text, so an empty value here
                        // means the conversion failed and sbError holds the reason.
                        if (sbvalorCelda.Length > 0)
                        {
                            sbResult += definicionColumnas[currentCol].strParametroSql + " = " + sbvalorCelda + ", ";
                        }
                        else
                        {
                            // The message names the header and column number. Returning ""
                            // abandons the whole row, and the caller treats that as failure.
                            archivoXls.SetCellValue(noDeLinea, columnaEcribirError, sbError + " en la columna " + definicionColumnas[currentCol].strColExcel + "(" + currentCol + ").");
                            archivoXls.Save(@"c:\tmp\log_" + fileName.Trim());
                            return "";
                        }
                    }
                }
            }

            // Removes the final ", ". Each defined column adds a fragment or returns early, so
            // sbResult is not empty at this point.
            return sbResult.Substring(0, sbResult.Length - 2);
        }

        /// <summary>
        /// Checks row 1 column by column and stops at the first mismatch. It writes the message to
        /// row 1 of the message column, saves the log, and returns it through strErrorDesc.
        /// </summary>
        private bool validaColumnas(XlsFile archivoXls, colExcel[] definicionColumnas, out string strErrorDesc)
        {
            strErrorDesc = "";
            for (int currentCol = 1; currentCol < definicionColumnas.Length; currentCol++)
            {
                if (definicionColumnas[currentCol].strColExcel != "")
                {
                    // Validamos los nombres de las columnas
                    if (archivoXls.GetCellValue(1, currentCol) == null || archivoXls.GetCellValue(1, currentCol).ToString().Trim().Length == 0 || !archivoXls.GetCellValue(1, currentCol).ToString().Trim().Contains(definicionColumnas[currentCol].strColExcel))
                    {
                        strErrorDesc = "Se esperaba " + definicionColumnas[currentCol].strColExcel.Trim() + " como nombre de la columna " + currentCol + ".";
                        archivoXls.SetCellValue(1, columnaEcribirError, strErrorDesc);
                        archivoXls.Save(@"c:\tmp\log_" + fileName.Trim());
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Callers read this after CargaReEtiquetado to get the message behind the bool result.
        /// Only generaDataSetError assigns it.
        /// </summary>
        public DataSet dsResultado
        {
            get
            {
                return _dsResultado;
            }
            private set
            {
                _dsResultado = value;
            }
        }

        /// <summary>
        /// Reads server and database for ID_PersonaEntidad from the FH_ADS database, outside any
        /// transaction, using the first row of the last table. Returns false and clears both fields
        /// when no row matches.
        /// </summary>
        private bool setConnectionData()
        {
            DataSet ds = new DataSet();
            oData.DataBase = "FH_ADS";
            oData.Sentencia = "SELECT Pem_BaseDatos,Pem_Servidor FROM FHL_PersonaEntidad WHERE ID_PersonaEntidad = " + ID_PersonaEntidad;
            oData.GetData(ref ds);
            if (ds.Tables.Count > 0 && ds.Tables[ds.Tables.Count - 1].Rows.Count > 0)
            {
                Pem_BaseDatos = ds.Tables[ds.Tables.Count - 1].Rows[0]["Pem_BaseDatos"].ToString().Trim();
                Pem_Servidor = ds.Tables[ds.Tables.Count - 1].Rows[0]["Pem_Servidor"].ToString().Trim();
                return true;
            }

            else
            {
                Pem_BaseDatos = "";
                Pem_Servidor = "";
                return false;
            }
        }

        private void entidadNoEncontrada()
        {
            generaDataSetError(1, "No se ha encontrado la información de conexión para la entidad " + ID_PersonaEntidad + ".");
        }

        private void entidadNoImplementada()
        {
            generaDataSetError(1, "No se ha implementado una importación de reetiquetado para la entidad " + ID_PersonaEntidad + ".");
        }

        /// <summary>
        /// Genera un dataset que contiene los resultados de un procesamiento.
        /// </summary>
        private void generaDataSetError(int Error, string ErrorDesc)
        {
            DataSet ds = new DataSet();
            DataTable dt = new DataTable();
            dt.Columns.Add("Error", typeof(int));
            dt.Columns.Add("ErrorDesc", typeof(string));
            DataRow row = dt.NewRow();
            row["Error"] = Error;
            row["ErrorDesc"] = ErrorDesc;
            dt.Rows.Add(row);
            ds.Tables.Add(dt);
            this.dsResultado = ds;
        }
    }
}
