/*
 * Imports an order spreadsheet into the database inside one transaction and writes a per-row
 * result log beside it. CargaPedidos opens the connection and the transaction, hands both to
 * CargaArchivoPedidos, and commits only when that returns true; every false path in the loader
 * rolls back and closes the connection itself. The loader rejects a file name that is already
 * recorded, checks the header row, validates each data row, sends valid rows to a stored
 * procedure, and then rereads each document to confirm it was stored. Each query is placed in the
 * shared Sentencia field immediately before BuscaInfo is called with the transaction.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.IO;
using System.Net.Mail;






namespace SylaLio
{
    public partial class clsPersLorraVio
    {
        #region "Carga "

        /// <summary>
        /// Commits and closes here only when the loader returns true. On a false result the loader
        /// has already rolled back and closed the connection, so nothing is left to release on that
        /// path.
        /// </summary>
        public bool CargaPedidos(FileUpload fuCarga, string Cuenta, string TipoMovimiento)
        {
            // Built from the Servidor and DataBase fields plus credentials from the app settings,
            // and stored in the shared str_cnx field.
            str_cnx = "server='" + Servidor.Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + DataBase.Trim() + "'";


            SqlConnection cnx = new SqlConnection(str_cnx);
            cnx.Open();
            // Every query and stored procedure call in the loader runs inside this transaction, so
            // the whole file is either committed together or rolled back together.
            SqlTransaction tran = cnx.BeginTransaction();

            bool blnConstruido = CargaArchivoPedidos(fuCarga, Cuenta, TipoMovimiento, cnx, tran);
            if (blnConstruido)
            {
                tran.Commit();
                cnx.Close();
            }
            return blnConstruido;
        }

        /// <summary>
        /// Carga el archivo de pedidos dentro de la transaccion del llamador; si no hay error la deja abierta.
        /// </summary>
        public bool CargaArchivoPedidos(FileUpload fuCarga, string Cuenta, string TipoMovimiento, IDbConnection cnx, IDbTransaction tran)
        {
            // Counts rows whose stored procedure call returned 0. At the end it is compared with
            // the number of collected rows to detect rows the procedure refused.
            int i_Procesados = 0;

            // Only the upload's file name is used. The workbook is read from c:\tmp under that
            // name, so the file must already be saved there before this call.
            string archivo1 = fuCarga.FileName;

            // Expected header texts, compared in order with row 15 starting at column 1.
            string[] P = { "ZON_TER_COL_CP",
                                "Sector",
                                "Código",
                                "Asesora",
                                  "Nueva",
                                  "Ultima campaña clasificación",
                                  "Clasificación",
                                  "Doble chequeo",
                                  "Reubicada",
                                  "Fecha reubicación",
                                  "Cambio Dir",
                                  "Fecha cambio Dir",
                                  "Dirección", 
                                  "Referencia Dirección",
                                  "Teléfonos",
                                  "Pedido",
                                  "Documentos",
                                  "Cantidad Docs.",
                                  "Total cajas + FC",
                                  "Total cajas",
                                  "Caja Tipo A",
                                  "Caja Tipo B",
                                  "Caja tipo mini B",
                                  "Interplast",
                                  "Caja tipo mini A",
                                  "Caja tipo C",
                                  "Cubicaje pedidos normales",
                                  "Total Unidades FC",
                                  "Referencia FC",
                                  "Descripción Referencia FC",
                                  "Cantidad FC",
                                  "Cubicaje Pedidos FC"};


            // blnConstruido drives both the return value and the close in finally. bandera is
            // raised when the post-insert check or the processed count fails.
            bool blnConstruido = false;
            bool bandera = false;

            // The pattern has wildcards on both sides, so any stored imp_Archivo that contains
            // this name matches. For example, uploading "ped.xlsx" is rejected if "old_ped.xlsx"
            // is recorded.
            Sentencia = "select  * from " + NombreBaseDatos(Cuenta) + "..importacioncab where imp_Archivo like '%" + System.IO.Path.GetFileName(archivo1).Replace("'", "''") + "%'";


            DataSet dt = BuscaInfo(tran, cnx);

            if (dt.Tables[0].Rows.Count > 0)
            {
                tran.Rollback();
                cnx.Close();

                // The caller receives "1" for a duplicate file and the message text for the other
                // failures.
                Errores = "1";    //Documentos duplicados
                return false;
            }

            FlexCel.XlsAdapter.XlsFile xlsxFile = new FlexCel.XlsAdapter.XlsFile(true);
            xlsxFile.Open("c:\\tmp\\" + archivo1);
            // i runs from 1 to P.Length-1, so columns 1 through 31 are compared with P[0] through
            // P[30] after trimming both sides.
            for (int i = 1; i < P.Length; i++)
            {
                // An empty header cell counts as a mismatch. Header failures return without saving
                // the workbook, so the note written to column 40 stays in memory only.
                if (xlsxFile.GetCellValue(15, i) != null)
                {
                    if (xlsxFile.GetCellValue(15, i).ToString().Trim() != P[i - 1].Trim())
                    {
                        xlsxFile.SetCellValue(15, 40, "El formato del archivo que intenta ingresar, no es correcto");
                        Errores = "El formato del archivo que intenta ingresar, no es correcto";    //incompatibilidad de formatos de archivos
                        tran.Rollback();
                        cnx.Close();
                        return false;
                    }
                }
                else
                {
                    xlsxFile.SetCellValue(15, 40, "El formato del archivo que intenta ingresar, no es correcto");
                    Errores = "El formato del archivo que intenta ingresar, no es correcto";    //incompatibilidad de formatos de archivos
                    tran.Rollback();
                    cnx.Close();
                    return false;
                }
            }



            string strCheckout;
            int j = 1;

            colPedido pedidos = new colPedido();

            try
            {
                // Declared outside the row loop and never reset. Once any row fails validation, no
                // later row reaches the stored procedure and the file ends rolled back, although
                // later rows still receive their validation messages.
                int Procesado = 0;

                // Data starts at row 16, directly under the row-15 header.
                for (int i = 16; i <= xlsxFile.RowCount; i++)
                {
                    // The first row whose column 1 is empty ends the data, so rows after a gap are
                    // never read.
                    if (xlsxFile.GetCellValue(i, 1) == null)
                    {
                        j++;
                        break;
                    }

                    PedidosNormales INFOCarga = new PedidosNormales();

                    if (xlsxFile.GetCellValue(i, 1) != null)
                    {
                        // Each failed check writes to column 40 of the row, overwriting any
                        // earlier message there. Only the last failure for a row is visible in the
                        // log.
                        INFOCarga.ZON_TER_COL_CP = xlsxFile.GetCellValue(i, 1).ToString().Trim();
                        if (INFOCarga.ZON_TER_COL_CP.Length > 120)
                        {
                            xlsxFile.SetCellValue(i, 40, "NO PROCESADO, Porque el campo ZON_TER_COL_CP solo acepta hasta 120 caracteres.");
                            Procesado = 1;
                        }
                    }
                    else
                    {
                        xlsxFile.SetCellValue(i, 40, "NO PROCESADO, El Campo ZON_TER_COL_CP es requerido.");
                        Procesado = 1;
                    }

                    if (xlsxFile.GetCellValue(i, 2) != null)
                    {
                        INFOCarga.Sector = xlsxFile.GetCellValue(i, 2).ToString().Trim();
                        if (INFOCarga.Sector.Length > 10)
                        {
                            xlsxFile.SetCellValue(i, 40, "NO PROCESADO, Porque el campo SECTOR solo acepta hasta 10 caracteres.");
                            Procesado = 1;
                        }
                    }
                    else
                    {
                        xlsxFile.SetCellValue(i, 40, "NO PROCESADO, El Campo SECTOR es requerido.");

                        Procesado = 1;
                    }

                    if (xlsxFile.GetCellValue(i, 3) != null)
                    {
                        INFOCarga.Código = xlsxFile.GetCellValue(i, 3).ToString().Trim();
                        if (INFOCarga.Código.Length > 10)
                        {
                            xlsxFile.SetCellValue(i, 40, "NO PROCESADO, Porque el campo CÓDIGO solo acepta hasta 10 caracteres.");
                            Procesado = 1;
                        }
                    }
                    else
                    {
                        xlsxFile.SetCellValue(i, 40, "NO PROCESADO, El Campo CÓDIGO es requerido.");
                        Procesado = 1;
                    }

                    if (xlsxFile.GetCellValue(i, 4) != null)
                    {
                        INFOCarga.Asesora = xlsxFile.GetCellValue(i, 4).ToString().Trim();
                        if (INFOCarga.Asesora.Length > 140)
                        {
                            xlsxFile.SetCellValue(i, 40, "NO PROCESADO, Porque el campo ASESORA solo acepta hasta 140 caracteres.");
                            Procesado = 1;
                        }
                    }
                    else
                    {
                        xlsxFile.SetCellValue(i, 40, "NO PROCESADO, El Campo ASESORA es requerido.");
                        Procesado = 1;
                    }

                    // Optional columns become an empty string when blank and have no length limit.
                    INFOCarga.Nueva = xlsxFile.GetCellValue(i, 5) == null ? "" : xlsxFile.GetCellValue(i, 5).ToString().Trim();
                    INFOCarga.Ultima_campaña_clasificacion = xlsxFile.GetCellValue(i, 6) == null ? "" : xlsxFile.GetCellValue(i, 6).ToString().Trim();
                    INFOCarga.Clasificación = xlsxFile.GetCellValue(i, 7) == null ? "" : xlsxFile.GetCellValue(i, 7).ToString().Trim();
                    INFOCarga.Doble_chequeo = xlsxFile.GetCellValue(i, 8) == null ? "" : xlsxFile.GetCellValue(i, 8).ToString().Trim();
                    INFOCarga.Reubicada = xlsxFile.GetCellValue(i, 9) == null ? "" : xlsxFile.GetCellValue(i, 9).ToString().Trim();
                    INFOCarga.Fecha_reubicacion = xlsxFile.GetCellValue(i, 10) == null ? "" : xlsxFile.GetCellValue(i, 10).ToString().Trim();
                    INFOCarga.Cambio_Dir = xlsxFile.GetCellValue(i, 11) == null ? "" : xlsxFile.GetCellValue(i, 11).ToString().Trim();
                    INFOCarga.Fecha_cambio_Dir = xlsxFile.GetCellValue(i, 12) == null ? "" : xlsxFile.GetCellValue(i, 12).ToString().Trim();

                    if (xlsxFile.GetCellValue(i, 13) != null)
                    {
                        INFOCarga.Direccion = xlsxFile.GetCellValue(i, 13).ToString().Trim();
                        if (INFOCarga.Direccion.Length > 350)
                        {
                            xlsxFile.SetCellValue(i, 40, "NO PROCESADO, Porque el campo DIRECCIÓN solo acepta hasta 350 caracteres.");
                            Procesado = 1;
                        }
                    }
                    else
                    {
                        xlsxFile.SetCellValue(i, 40, "NO PROCESADO, El Campo DIRECCIÓN es requerido.");
                        Procesado = 1;
                    }

                    if (xlsxFile.GetCellValue(i, 14) != null)
                    {
                        INFOCarga.Referencia_Direccion = xlsxFile.GetCellValue(i, 14).ToString().Trim();
                        if (INFOCarga.Referencia_Direccion.Length > 250)
                        {
                            xlsxFile.SetCellValue(i, 40, "NO PROCESADO, Porque el campo REFERENCIA_DIRECCION solo acepta hasta 250 caracteres.");
                            Procesado = 1;
                        }
                    }
                    else
                    {
                        // Referencia Dirección is optional, but when present it must not exceed
                        // 250 characters.
                        INFOCarga.Referencia_Direccion = "";
                    }


                    if (xlsxFile.GetCellValue(i, 15) != null)
                    {
                        INFOCarga.Telefonos = xlsxFile.GetCellValue(i, 15).ToString().Trim();
                        if (INFOCarga.Telefonos.Length > 100)
                        {
                            xlsxFile.SetCellValue(i, 40, "NO PROCESADO, Porque el campo TELEFONOS solo acepta hasta 100 caracteres.");
                            Procesado = 1;
                        }
                    }
                    else
                    {
                        xlsxFile.SetCellValue(i, 40, "NO PROCESADO, El Campo TELEFONOS es requerido.");
                        Procesado = 1;
                    }

                    if (xlsxFile.GetCellValue(i, 16) != null)
                    {
                        INFOCarga.Pedido = xlsxFile.GetCellValue(i, 16).ToString().Trim();

                        try
                        {
                            // The parse only validates the text and the number is discarded. Text
                            // such as "12.5" or "3000000000" makes Convert.ToInt32 throw, and the
                            // row is marked as not processed.
                            int numero = Convert.ToInt32(INFOCarga.Pedido.Trim());
                        }
                        catch
                        {
                            xlsxFile.SetCellValue(i, 40, "NO PROCESADO, Porque el campo PEDIDO solo acepta valores Númericos(Enteros).");
                            Procesado = 1;
                        }

                        if (INFOCarga.Pedido.Length > 10)
                        {
                            xlsxFile.SetCellValue(i, 40, "NO PROCESADO, Porque el campo PEDIDO solo acepta hasta 10 caracteres.", 16);
                            Procesado = 1;
                        }
                    }
                    else
                    {
                        xlsxFile.SetCellValue(i, 40, "NO PROCESADO, El Campo PEDIDO es requerido.");
                        Procesado = 1;
                    }

                    DataSet ds = new DataSet();

                    if (xlsxFile.GetCellValue(i, 17) != null)
                    {
                        INFOCarga.Documentos = xlsxFile.GetCellValue(i, 17).ToString().Trim();
                        if (INFOCarga.Documentos.Length > 50)
                        {
                            xlsxFile.SetCellValue(i, 40, "NO PROCESADO, Porque el campo DOCUMENTOS solo acepta hasta 50 caracteres.");
                            Procesado = 1;
                        }
                        else
                        {
                            // A row counts as already registered when the folio equals the trimmed
                            // text and the invoice equals the text with "A", spaces and hyphens
                            // removed; "A-123 45" gives "12345". This query names no database, so
                            // it runs against the connection's own database.
                            Sentencia = "SELECT * FROM ImportacionCab WITH(NOLOCK) WHERE imp_FoliodeTransporte = '" + INFOCarga.Documentos.Trim().Replace("'", "''") + "' and imp_Factura = '" + INFOCarga.Documentos.Replace("A", "").Replace(" ", "").Replace("-", "").Replace("'", "''") + "'";
                            ds = BuscaInfo(tran, cnx);

                            if (ds.Tables[0].Rows.Count > 0)
                            {
                                xlsxFile.SetCellValue(i, 40, "NO PROCESADO, Porque el campo DOCUMENTO " + INFOCarga.Documentos.Trim() + " ya esta registrado.");
                                Procesado = 1;
                            }
                        }
                    }
                    else
                    {
                        xlsxFile.SetCellValue(i, 40, "NO PROCESADO, El Campo DOCUMENTOS es requerido.");
                        Procesado = 1;
                    }

                    INFOCarga.Cantidad_Docs = xlsxFile.GetCellValue(i, 18) == null ? "" : xlsxFile.GetCellValue(i, 18).ToString().Trim();

                    if (xlsxFile.GetCellValue(i, 19) != null)
                    {
                        INFOCarga.Total_cajas_FC = xlsxFile.GetCellValue(i, 19).ToString().Trim();
                        try
                        {
                            // Total cajas + FC must parse as an int; the parsed value itself is
                            // not kept.
                            int TOTAL_CAJAS_FC = Convert.ToInt32(INFOCarga.Total_cajas_FC);
                        }
                        catch
                        {
                            xlsxFile.SetCellValue(i, 40, "NO PROCESADO, Porque el campo TOTAL_CAJAS_FC solo acepta valores Númericos(Enteros).");
                            Procesado = 1;
                        }
                    }
                    else
                    {
                        xlsxFile.SetCellValue(i, 40, "NO PROCESADO, El Campo TOTAL_CAJAS_FC es requerido.");
                        Procesado = 1;
                    }

                    INFOCarga.Total_cajas = xlsxFile.GetCellValue(i, 20) == null ? "" : xlsxFile.GetCellValue(i, 20).ToString().Trim();
                    INFOCarga.Caja_Tipo_A = xlsxFile.GetCellValue(i, 21) == null ? "" : xlsxFile.GetCellValue(i, 21).ToString().Trim();
                    INFOCarga.Caja_Tipo_B = xlsxFile.GetCellValue(i, 22) == null ? "" : xlsxFile.GetCellValue(i, 22).ToString().Trim();
                    INFOCarga.Caja_tipo_mini_B = xlsxFile.GetCellValue(i, 23) == null ? "" : xlsxFile.GetCellValue(i, 23).ToString().Trim();
                    INFOCarga.Interplast = xlsxFile.GetCellValue(i, 24) == null ? "" : xlsxFile.GetCellValue(i, 24).ToString().Trim();
                    INFOCarga.Caja_tipo_mini_A = xlsxFile.GetCellValue(i, 25) == null ? "" : xlsxFile.GetCellValue(i, 25).ToString().Trim();
                    INFOCarga.Caja_tipo_C = xlsxFile.GetCellValue(i, 26) == null ? "" : xlsxFile.GetCellValue(i, 26).ToString().Trim();

                    if (xlsxFile.GetCellValue(i, 27) != null)
                    {
                        INFOCarga.Cubicaje_pedidos_normales = xlsxFile.GetCellValue(i, 27).ToString().Trim();
                        try
                        {
                            // float.Parse uses the server's current culture, so whether "1,5" or
                            // "1.5" is accepted depends on that culture. The text is also limited
                            // to 18 characters.
                            float numero = float.Parse(INFOCarga.Cubicaje_pedidos_normales);
                        }
                        catch
                        {
                            xlsxFile.SetCellValue(i, 40, "NO PROCESADO, Porque el campo CUBICAJE_PEDIDOS_NORMALES solo acepta valores Númericos.");
                            Procesado = 1;
                        }

                        if (INFOCarga.Cubicaje_pedidos_normales.Length > 18)
                        {
                            xlsxFile.SetCellValue(i, 40, "NO PROCESADO, Porque el campo CUBICAJE_PEDIDOS_NORMALES solo acepta hasta 18 caracteres.");
                            Procesado = 1;
                        }
                    }
                    else
                    {
                        xlsxFile.SetCellValue(i, 40, "NO PROCESADO, El Campo CUBICAJE_PEDIDOS_NORMALES es requerido.");
                        Procesado = 1;
                    }

                    INFOCarga.Total_Unidades_FC = xlsxFile.GetCellValue(i, 28) == null ? "" : xlsxFile.GetCellValue(i, 28).ToString().Trim();
                    INFOCarga.Referencia_FC = xlsxFile.GetCellValue(i, 29) == null ? "" : xlsxFile.GetCellValue(i, 29).ToString().Trim();
                    INFOCarga.Descripcion_Referencia_FC = xlsxFile.GetCellValue(i, 30) == null ? "" : xlsxFile.GetCellValue(i, 30).ToString().Trim();
                    INFOCarga.Cantidad_FC = xlsxFile.GetCellValue(i, 31) == null ? "" : xlsxFile.GetCellValue(i, 31).ToString().Trim();
                    INFOCarga.Cubicaje_Pedidos_FC = xlsxFile.GetCellValue(i, 32) == null ? "" : xlsxFile.GetCellValue(i, 32).ToString().Trim();




                    // Reset on every row, so the comparison below is true unless Documentos is
                    // empty. A row with an empty Documentos skips the procedure but is still
                    // collected, which leaves i_Procesados short.
                    strCheckout = "";
                    if (Procesado == 0)
                    {
                        if (strCheckout.Trim() != INFOCarga.Documentos.Trim())
                        {
                            DataSet ds1 = new DataSet();

                            // Arguments in order: document, normalized invoice, order, sector,
                            // zone, code, adviser, address, boxes, cubic measure, file name,
                            // spreadsheet row number (passed unquoted), movement type, address
                            // reference and phones.
                            Sentencia = " EXECUTE " + NombreBaseDatos(Cuenta) + "..SP_WebImportacionCab '" + INFOCarga.Documentos.Replace("'", "''") +
                                                               "','" + INFOCarga.Documentos.Replace("A", "").Replace(" ", "").Replace("-", "").Replace("'", "''") +
                                                               "','" + INFOCarga.Pedido.Replace("'", "''") +
                                                               "','" + INFOCarga.Sector.Replace("'", "''") + "','";
                            Sentencia += INFOCarga.ZON_TER_COL_CP.Replace("'", "''") + "','" + INFOCarga.Código.Replace("'", "''") + "','" + INFOCarga.Asesora.Replace("'", "''") + "','" + INFOCarga.Direccion.Replace("'", "''") + "'";
                            Sentencia += ",'" + INFOCarga.Total_cajas_FC.Replace("'", "''") + "','" + INFOCarga.Cubicaje_pedidos_normales.Replace("'", "''") + "'";
                            Sentencia += ",'" + System.IO.Path.GetFileName(archivo1).Replace("'", "''") + "'," + i + ",'" + TipoMovimiento.Replace("'", "''") + "','" + INFOCarga.Referencia_Direccion.Replace("'", "''") + "','" + INFOCarga.Telefonos.Trim().Replace("'", "''") + "'";




                            ds1 = BuscaInfo(tran, cnx);

                            // A first result cell of "0" means the row was accepted. Any other
                            // value marks the row "Error"; the row is still collected, so the
                            // count check fails later.
                            if (ds1.Tables[0].Rows[0][0].ToString().Trim() == "0")
                            {
                                strCheckout = INFOCarga.Documentos.Trim();
                                xlsxFile.SetCellValue(i, 40, "Procesado");
                                i_Procesados++;
                            }
                            else
                            {
                                xlsxFile.SetCellValue(i, 40, "Error");
                            }
                        }
                        // Only rows with Procesado 0 are collected. Because Procesado never
                        // resets, these are consecutive rows from 16, and the confirmation loop
                        // relies on that order.
                        pedidos.Add(INFOCarga);
                    }

                }

                // At this point Procesado is 1 if any row failed validation.
                if (Procesado == 0)
                {
                    DataSet dt2 = new DataSet();

                    // Advances one row per collected order, so each confirmation note lands on the
                    // same row its order came from.
                    int intFila = 16;

                    foreach (PedidosNormales n in pedidos)
                    {
                        // Confirms each document by its normalized invoice in the account
                        // database, inside the same uncommitted transaction.
                        Sentencia = "select * from " + NombreBaseDatos(Cuenta) + "..importacioncab where imp_factura='" + n.Documentos.Replace("A", "").Replace(" ", "").Replace("-", "").Trim().Replace("'", "''") + "'";
                        dt2 = BuscaInfo(tran, cnx);
                        if (dt2.Tables[0].Rows.Count == 0)
                        {
                            bandera = true;
                            xlsxFile.SetCellValue(intFila, 34, "No se encontro el documento " + n.Documentos.Replace("A", "").Replace(" ", "").Replace("-", "") + " en la base de datos");

                        }
                        intFila += 1;
                    }

                    // A shortfall means at least one row was refused by the procedure or skipped
                    // it.
                    if (i_Procesados < pedidos.Count) { bandera = true; }

                    if (bandera == true)
                    {
                        // A failed file is rolled back, but the log is still saved as logPedidos
                        // followed by the file name, so the user can see the per-row messages.
                        xlsxFile.SetCellValue(15, 40, "NO SE PROCESO EL ARCHIVO, VERIFIQUE NUEVAMENTE EL ARCHIVO");
                        tran.Rollback();
                        xlsxFile.Save("c:\\tmp\\logPedidos" + System.IO.Path.GetFileName(archivo1));
                        blnConstruido = false;
                    }
                    else
                    {
                        // On success the transaction stays uncommitted and the connection open;
                        // committing them is left to the caller.
                        xlsxFile.Save("c:\\tmp\\logPedidos" + System.IO.Path.GetFileName(archivo1));
                        blnConstruido = true;
                    }
                }
                else
                {
                    xlsxFile.SetCellValue(15, 40, "NO SE PROCESO EL ARCHIVO, VERIFIQUE NUEVAMENTE EL ARCHIVO");
                    tran.Rollback();
                    xlsxFile.Save("c:\\tmp\\logPedidos" + System.IO.Path.GetFileName(archivo1));
                    blnConstruido = false;
                }
            }
            catch (Exception ex)
            {
                // Any exception in the row loop or in the checks, including one from BuscaInfo,
                // lands here. It rolls back, keeps the message in Errores and saves the log. An
                // exception thrown by Save itself leaves this block.
                xlsxFile.SetCellValue(15, 40, "NO SE PROCESO EL ARCHIVO, VERIFIQUE NUEVAMENTE EL ARCHIVO");
                tran.Rollback();
                Errores = ex.Message;
                xlsxFile.Save("c:\\tmp\\logPedidos" + System.IO.Path.GetFileName(archivo1));
                blnConstruido = false;
            }
            finally
            {
                // Closes only on failure, because on success the caller still needs the open
                // connection to commit.
                if (!blnConstruido && cnx.State == ConnectionState.Open)
                    cnx.Close();
            }
            return blnConstruido;

        }

        /// <summary>
        /// Wraps the account name as a bracketed SQL Server identifier and doubles any closing
        /// bracket; " ab]c " becomes "[ab]]c]".
        /// </summary>
        private static string NombreBaseDatos(string nombre)
        {
            return "[" + nombre.Trim().Replace("]", "]]") + "]";
        }
        #endregion


    }
}
