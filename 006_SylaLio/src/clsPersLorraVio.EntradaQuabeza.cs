/*
 * Imports an uploaded Excel workbook of incoming goods into the database as entry records, all
 * inside one SQL transaction. The uploaded file is saved to disk and its header row 6 is checked
 * against fixed titles. Each data row from row 7 is then validated with database lookups, and rows
 * that pass get a detail line under a header record per invoice, through sp_CabEntradas and
 * sp_DetEntradas. A status text is written into column 16 of each row. If any row fails, the
 * annotated copy is saved as log_ plus the file name and everything rolls back. Otherwise
 * sp_GenEntradaImp runs for the person, and a commit happens only if its last result set reports
 * error 0. The shared Sentencia field carries each statement to BuscaInfo, which receives the same
 * connection and transaction every time.
 */
#region "Imports"
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Web;
using System.Web.Configuration;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
#endregion

namespace SylaLio
{
    public partial class clsPersLorraVio
    {
        #region "Generar Entradas Quabeza"
        /// <summary>
        /// Returns true only when a file was uploaded, every header matches, every data row passes
        /// validation and saving, and the final generation step reports error 0; every other path
        /// returns false.
        /// </summary>
        public bool GenEntradaQuabeza(string Server_MapPath, string IDPersona, System.Web.UI.WebControls.FileUpload fuLEnt, System.Web.UI.Page oPagina, string Entidad, ref string Error, bool bAfectaInventario, int id_entidad)
        {
            // The uploaded file is written to this folder under its client file name, and the
            // annotated log copy is written beside it with a log_ prefix.
            string sRutaArchivos = @"c:\tmp\";
            string Id_ImportacionNew = "";
            string Id_Importacion = "";
            int iCount;
            // iEstatus flags the current row and is reset for each row, while iError flags the
            // whole file and is never cleared, so one bad row makes the whole import roll back.
            int iError = 0;
            int j = 0;
            int iEstatus = 0;

            // The row fields live outside the loop, so a value carries over from the previous row
            // unless that row overwrites it. Descripcion and FCaducidad are cleared per row; an
            // empty PresEnvase, CantEnvases or FManufact cell keeps the earlier row's text.
            // Required fields that are missing set iEstatus instead, so stale values in them are
            // never saved.
            string Proveedor = "";
            string FacturaE = "";
            string OCompra = "";
            string Producto = "";
            string Lote = "";
            string FCaducidad = "";
            string Localidad = "";
            string Descripcion = "";
            // CantProd ends up as invariant-culture text because it is concatenated unquoted into
            // the sp_DetEntradas call.
            string CantProd = "0";
            string PresEnvase = "";
            string NumPedimento = "";
            string FPedimento = "";
            string CantEnvases = "";
            string FManufact = "";
            string Procedimiento = "";

            // The connection string is built from the class fields Servidor and DataBase plus two
            // appSettings keys for the database login.
            str_cnx = "server='" + Servidor.Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + DataBase.Trim() + "'";
            System.Data.IDbConnection dbConnection = new System.Data.SqlClient.SqlConnection(str_cnx);
            dbConnection.Open();
            // One transaction covers every lookup and every insert, so headers and details from
            // all rows are committed or rolled back together.
            System.Data.IDbTransaction dbTransaction = dbConnection.BeginTransaction();

            // When no file was posted, the unused transaction is rolled back and false is returned
            // without showing any message.
            if (fuLEnt.HasFile)
            {
                string fileName = fuLEnt.FileName;
                sRutaArchivos = sRutaArchivos + fileName;
                fuLEnt.SaveAs(sRutaArchivos);
                // The saved copy is opened and read with 1-based row and column indexes; row 6
                // holds the titles and data starts at row 7.
                FlexCel.XlsAdapter.XlsFile xls = new FlexCel.XlsAdapter.XlsFile(true);
                try
                {
                    xls.Open("c:\\tmp\\" + fileName);
                    j = 1;
                    {
                      // The 15 titles must match exactly after trimming the ends, and the first
                      // mismatch shows its column number and returns false. Inner spaces count, so
                      // columns 10, 12 and 13 need the double space shown. An empty header cell
                      // yields null, its ToString throws, and the catch block handles the failure.
                      if(xls.GetCellValue(6,1).ToString().Trim() != "PROVEEDOR ORIGEN")
                       {
                            ShowMessage("Archivo con formato incorrecto en la columna 1", oPagina);
                            return false;
                       }
                      else if (xls.GetCellValue(6, 2).ToString().Trim() != "FACTURA")
                        {
                            ShowMessage("Archivo con formato incorrecto en la columna 2", oPagina);
                            return false;
                        }
                      else if (xls.GetCellValue(6, 3).ToString().Trim() != "# OC")
                      {
                          ShowMessage("Archivo con formato incorrecto en la columna 3", oPagina);
                          return false;
                      }
                      else if (xls.GetCellValue(6, 4).ToString().Trim() != "CODIGO PRODUCTO")
                      {
                          ShowMessage("Archivo con formato incorrecto en la columna 4", oPagina);
                          return false;
                      }
                      else if (xls.GetCellValue(6, 5).ToString().Trim() != "DESCRIPCION")
                      {
                          ShowMessage("Archivo con formato incorrecto en la columna 5", oPagina);
                          return false;
                      }
                      else if (xls.GetCellValue(6, 6).ToString().Trim() != "CANTIDAD")
                      {
                          ShowMessage("Archivo con formato incorrecto en la columna 6", oPagina);
                          return false;
                      }
                      else if (xls.GetCellValue(6, 7).ToString().Trim() != "PRESENTACION ENVASE")
                      {
                          ShowMessage("Archivo con formato incorrecto en la columna 7", oPagina);
                          return false;
                      }
                      else if (xls.GetCellValue(6, 8).ToString().Trim() != "NUMERO DE PEDIMENTO")
                      {
                          ShowMessage("Archivo con formato incorrecto en la columna 8", oPagina);
                          return false;
                      }
                      else if (xls.GetCellValue(6, 9).ToString().Trim() != "FECHADO PEDIMENTO")
                      {
                          ShowMessage("Archivo con formato incorrecto en la columna 9", oPagina);
                          return false;
                      }
                      else if (xls.GetCellValue(6, 10).ToString().Trim() != "CANT.  ENVASES")
                      {
                          ShowMessage("Archivo con formato incorrecto en la columna 10", oPagina);
                          return false;
                      }
                      else if (xls.GetCellValue(6, 11).ToString().Trim() != "LOTE")
                      {
                          ShowMessage("Archivo con formato incorrecto en la columna 11", oPagina);
                          return false;
                      }
                      else if (xls.GetCellValue(6, 12).ToString().Trim() != "FECHA  MANUFACT")
                      {
                          ShowMessage("Archivo con formato incorrecto en la columna 12", oPagina);
                          return false;
                      }
                      else if (xls.GetCellValue(6, 13).ToString().Trim() != "FECHA  CADUCIDAD")
                      {
                          ShowMessage("Archivo con formato incorrecto en la columna 13", oPagina);
                          return false;
                      }
                      else if (xls.GetCellValue(6, 14).ToString().Trim() != "LOCALIDAD")
                      {
                          ShowMessage("Archivo con formato incorrecto en la columna 14", oPagina);
                          return false;
                      }
                      else if (xls.GetCellValue(6, 15).ToString().Trim() != "TIPO SERVICIO")
                      {
                          ShowMessage("Archivo con formato incorrecto en la columna 15", oPagina);
                          return false;
                      }
                        // Rows are read from 7 up to the workbook's row count. The first row with
                        // an empty invoice cell in column 2 ends the data, even if filled rows
                        // follow it.
                        for (int i = 7; i <= xls.RowCount; i++)
                        {
                            iEstatus = 0;
                            // The optional columns that are saved start empty on each row.
                            Descripcion = "";
                            FCaducidad = "";
                            if (xls.GetCellValue(i, 2) == null)
                            {
                                break;
                            }
                            // The provider text must equal cliente.razonsocial after trimming; no
                            // match or an empty cell marks the row as failed.
                            if (xls.GetCellValue(i, 1) != null)
                            {
                                Proveedor = xls.GetCellValue(i, 1).ToString();
                                    Sentencia = "select cliente from cliente where razonsocial ='" + EscaparSql(Proveedor.Trim()) + "'";
                                    System.Data.DataSet dsVerProv =  BuscaInfo(dbTransaction, dbConnection);
                                    if (dsVerProv.Tables[0].Rows.Count == 0)
                                    {
                                        // Column 16 receives the status text for the row. Each
                                        // later failing check overwrites it, so the cell shows
                                        // only the last problem. For example, a row missing both
                                        // provider and lote ends with "Es necesario el lote".
                                        xls.SetCellValue(i, 16, "No existe el proveedor");
                                        iEstatus = 1;
                                        iError = 1;
                                    }
                            }
                            else
                            {
                                xls.SetCellValue(i, 16, "Es necesario el proveedor");
                                iEstatus = 1;
                                iError = 1;
                            }
                            if (xls.GetCellValue(i, 2) != null)
                            {
                                FacturaE = xls.GetCellValue(i, 2).ToString();
                            }
                            else
                            {
                                xls.SetCellValue(i, 16, "Es necesario la factura");
                                iEstatus = 1;
                                iError = 1;
                            }
                            if (xls.GetCellValue(i, 3) != null)
                            {
                                OCompra = xls.GetCellValue(i, 3).ToString();
                            }
                            else
                            {
                                xls.SetCellValue(i, 16, "Es necesario la orden de compra");
                                iEstatus = 1;
                                iError = 1;
                            }
                            if (xls.GetCellValue(i, 4) != null)
                            {
                                Producto = xls.GetCellValue(i, 4).ToString();
                                // The product code is matched without trimming, unlike the
                                // provider and service-type lookups.
                                Sentencia = "select claveproducto,pesokilogramos from producto with(nolock) where claveproducto='" + EscaparSql(Producto) + "'";
                                System.Data.DataSet dsVerProd =  BuscaInfo(dbTransaction, dbConnection);
                                if (dsVerProd.Tables[0].Rows.Count == 0)
                                {
                                    xls.SetCellValue(i, 16, "No existe el producto");
                                    iEstatus = 1;
                                    iError = 1;
                                }
                                else
                                {
                                    // The catalog weight is compared as text, so only a value
                                    // whose string form is exactly 0.00 is rejected here.
                                    if (dsVerProd.Tables[0].Rows[0]["pesokilogramos"].ToString() == "0.00") 
                                    {
                                        xls.SetCellValue(i, 16, "El producto tiene el peso en 0 en catalogo");
                                        iEstatus = 1;
                                        iError = 1;
                                    }
                                }
                            }
                            else
                            {
                                xls.SetCellValue(i, 16, "Es necesario la clave del producto");
                                iEstatus = 1;
                                iError = 1;
                            }
                            if (xls.GetCellValue(i, 5) != null)
                            {
                                Descripcion = xls.GetCellValue(i, 5).ToString();
                            }
                            if (xls.GetCellValue(i, 6) != null)
                            {
                                // The cell text is parsed with the current culture and written
                                // back with the invariant culture. For example, a cell holding
                                // twelve and a half becomes "12.5" even where the current culture
                                // uses a comma decimal separator. Thousands separators are not
                                // accepted by NumberStyles.Float, so text with them fails parsing.
                                CantProd = xls.GetCellValue(i, 6).ToString();
                                decimal dCantProd;
                                if (decimal.TryParse(CantProd.Trim(), NumberStyles.Float, CultureInfo.CurrentCulture, out dCantProd))
                                {
                                    CantProd = dCantProd.ToString(CultureInfo.InvariantCulture);
                                }
                                else
                                {
                                    // A failed parse resets the quantity to "0" and marks the row
                                    // as failed, so the zero is never saved.
                                    CantProd = "0";
                                    xls.SetCellValue(i, 16, "La cantidad no es valida");
                                    iEstatus = 1;
                                    iError = 1;
                                }
                            }
                            else
                            {
                                xls.SetCellValue(i, 16, "Es necesario la cantidad");
                                iEstatus = 1;
                                iError = 1;
                            }
                            if (xls.GetCellValue(i, 7) != null)
                            {
                                PresEnvase = xls.GetCellValue(i, 7).ToString();
                            }
                            if (xls.GetCellValue(i, 8) != null)
                            {
                                NumPedimento = xls.GetCellValue(i, 8).ToString();
                            }
                            else
                            {
                                xls.SetCellValue(i, 16, "Es necesario el pedimento");
                                iEstatus = 1;
                                iError = 1;
                            }
                            if (xls.GetCellValue(i, 9) != null)
                            {
                                FPedimento = xls.GetCellValue(i, 9).ToString();
                            }
                            else
                            {
                                xls.SetCellValue(i, 16, "Es necesario la fecha de Pedimento");
                                iEstatus = 1;
                                iError = 1;
                            }
                            if (xls.GetCellValue(i, 10) != null)
                            {
                                CantEnvases = xls.GetCellValue(i, 10).ToString();
                            }
                            if (xls.GetCellValue(i, 11) != null)
                            {
                                Lote = xls.GetCellValue(i, 11).ToString();
                            }
                            else
                            {
                                xls.SetCellValue(i, 16, "Es necesario el lote");
                                iEstatus = 1;
                                iError = 1;
                            }
                            if (xls.GetCellValue(i, 12) != null)
                            {
                                FManufact = xls.GetCellValue(i, 12).ToString();
                            }
                            if (xls.GetCellValue(i, 13) != null)
                            {
                                FCaducidad = xls.GetCellValue(i, 13).ToString();
                            }
                            if (xls.GetCellValue(i, 14) != null)
                            {
                                Localidad = xls.GetCellValue(i, 14).ToString();
                            }
                            else
                            {
                                xls.SetCellValue(i, 16, "Es necesario la localidad");
                                iEstatus = 1;
                                iError = 1;
                            }
                            if (xls.GetCellValue(i, 15) != null)
                            {
                                Procedimiento = xls.GetCellValue(i, 15).ToString();
                                // The service type must exist in FH_Procedimiento with Pro_Tipo
                                // 'E'. It is looked up trimmed, but the untrimmed cell text is
                                // what later goes to sp_CabEntradas.
                                Sentencia = "select ID_Procedimiento from fh_gestion..FH_Procedimiento with(nolock) where Pro_Nombre='" + EscaparSql(Procedimiento.Trim()) + "' and Pro_Tipo='E'";
                                System.Data.DataSet dsVerProc =  BuscaInfo(dbTransaction, dbConnection);
                                if (dsVerProc.Tables[0].Rows.Count == 0)
                                {
                                    xls.SetCellValue(i, 16, "No existe el Tipo de servicio");
                                    iEstatus = 1;
                                    iError = 1;
                                }
                                else 
                                {
                                    Procedimiento = xls.GetCellValue(i, 15).ToString();
                                }
                            }
                            else
                            {
                                xls.SetCellValue(i, 16, "Es necesario el tipo de servicio");
                                iEstatus = 1;
                                iError = 1;
                            }
                            // Only rows without errors touch the tables. Failed rows still let the
                            // loop continue, so every row gets a status in column 16 before the
                            // final decision.
                            if (iEstatus == 0)
                            {
                              
                                //------------CHECA QUE NO EXISTA LA ENTRADA YA CREADA---------------//
                                Sentencia = "select id_importacion from importacioncab where imp_factura='" + EscaparSql(FacturaE.Trim()) + "' and id_incidencia is null and imp_status='ENTRADA'";
                                // An open header is looked for by invoice: status ENTRADA and no
                                // incidencia yet. The query runs in the same transaction, so a
                                // header created by an earlier row of this file is found, and
                                // later rows with the same invoice add details to it instead of
                                // creating another.
                                System.Data.DataSet dsVerInc =  BuscaInfo(dbTransaction, dbConnection);
                                if (dsVerInc.Tables[0].Rows.Count > 0)
                                {
                                    // When several headers match, only the first returned row is
                                    // used.
                                    Id_Importacion = dsVerInc.Tables[0].Rows[0]["id_importacion"].ToString();
                                    // The importation id and quantity go in unquoted and the text
                                    // values go quoted after doubling their apostrophes. The
                                    // arguments are positional, so their order must match the
                                    // procedure's parameter list. For example, id 15 and lote L'1
                                    // produce 15,'L''1',... in the call.
                                    Sentencia = "execute sp_DetEntradas " + Id_Importacion + ",'" + EscaparSql(Lote) + "','" + EscaparSql(Producto) + "','" + EscaparSql(Descripcion) + "'," + CantProd + ",'" + EscaparSql(Localidad) + "','" + EscaparSql(NumPedimento) + "','" + EscaparSql(FPedimento) + "','" + EscaparSql(FCaducidad) + "','" + EscaparSql(OCompra.Trim()) + "'";
                                    System.Data.DataSet dsDet = BuscaInfo(dbTransaction, dbConnection);
                                    if (dsDet.Tables[0].Rows.Count > 0)
                                    {
                                        // The procedure reports its outcome in an error column,
                                        // and "0" means saved. An empty result counts as a failure
                                        // too.
                                        if (dsDet.Tables[0].Rows[0]["error"].ToString().Trim() == "0")
                                        {
                                            xls.SetCellValue(i, 16, "Se Guardaron los datos");
                                        }
                                        else
                                        {
                                            xls.SetCellValue(i, 16, "No se Guardaron los datos");
                                            iError = 1;
                                        }
                                    }
                                    else
                                    {
                                        xls.SetCellValue(i, 16, "No se Guardaron los datos");
                                        iError = 1;
                                    }
                                }
                                else
                                {
                                    // A new header is created from provider, invoice, uploaded
                                    // file name and service type. The result row carries error and
                                    // the new id in maxId.
                                    Sentencia = "execute sp_CabEntradas '" + EscaparSql(Proveedor.Trim()) + "','" + EscaparSql(FacturaE.Trim()) + "','" + EscaparSql(fileName.Trim()) + "','" + EscaparSql(Procedimiento) + "'";
                                    System.Data.DataSet dsEntRet = BuscaInfo(dbTransaction, dbConnection);
                                    if (dsEntRet.Tables[0].Rows.Count > 0)
                                    {
                                        if (dsEntRet.Tables[0].Rows[0]["error"].ToString().Trim() == "0")
                                        {
                                            // The id returned in maxId becomes the first argument
                                            // of the detail call for this row.
                                            Id_ImportacionNew = dsEntRet.Tables[0].Rows[0]["maxId"].ToString().Trim();
                                            Sentencia = "execute sp_DetEntradas " + Id_ImportacionNew + ",'" + EscaparSql(Lote) + "','" + EscaparSql(Producto) + "','" + EscaparSql(Descripcion) + "'," + CantProd + ",'" + EscaparSql(Localidad) + "','" + EscaparSql(NumPedimento) + "','" + EscaparSql(FPedimento) + "','" + EscaparSql(FCaducidad) + "','" + EscaparSql(OCompra.Trim()) + "'";
                                            System.Data.DataSet dsDet = BuscaInfo(dbTransaction, dbConnection);
                                            if (dsDet.Tables[0].Rows.Count > 0)
                                            {
                                                if (dsDet.Tables[0].Rows[0]["error"].ToString().Trim() == "0")
                                                {
                                                    xls.SetCellValue(i, 16, "Se Guardaron los datos");
                                                }
                                                else
                                                {
                                                    xls.SetCellValue(i, 16, "No se Guardaron los datos");
                                                    iError = 1;
                                                }
                                            }
                                            else
                                            {
                                                xls.SetCellValue(i, 16, "No se Guardaron los datos");
                                                iError = 1;
                                            }
                                        }
                                        else
                                        {
                                            xls.SetCellValue(i, 16, "No se Guardaron los datos");
                                            iError = 1;
                                        }
                                    }
                                    else
                                    {
                                        xls.SetCellValue(i, 16, "No se Guardaron los datos");
                                        iError = 1;
                                    }
                                }
                            }
 

                        }
                        // If any row failed, the annotated workbook is saved for inspection, all
                        // inserts are undone, and false is returned without a message on the page.
                        if (iError == 1)
                        {
                            xls.Save("c:\\tmp\\log_" + fileName);
                            dbTransaction.Rollback();
                            dbConnection.Close();
                            return false;
                        }
                        else
                        {

                            // IDPersona is appended unquoted as the single argument of the final
                            // generation procedure.
                            Sentencia = "execute sp_GenEntradaImp " + IDPersona;
                            System.Data.DataSet dsEntTotal = BuscaInfo(dbTransaction, dbConnection);
                            // The procedure may return several result sets, and only the last one
                            // is checked. For example, with 3 tables iCount becomes 2. If no table
                            // comes back, the index is -1 and the resulting exception reaches the
                            // catch block.
                            iCount = dsEntTotal.Tables.Count;
                            iCount = iCount - 1;
                            if (dsEntTotal.Tables[iCount].Rows.Count > 0)
                            {
                                if (dsEntTotal.Tables[iCount].Rows[0]["error"].ToString() == "0")
                                {
                                    // The overall result goes into column 16 of rows 3 and 6,
                                    // beside the title row; on success row 6 also shows the ticket
                                    // taken from ID_Incidencia.
                                    xls.SetCellValue(3, 16, "Se Generaron Orden de Entrada");
                                    xls.SetCellValue(6, 16, "Ticket: " + dsEntTotal.Tables[iCount].Rows[0]["ID_Incidencia"].ToString());
                                }
                                else
                                {
                                    xls.SetCellValue(3, 16, "No Generaron Orden de Entrada");
                                    iError = 1;
                                }
                            }
                            else
                            {
                                xls.SetCellValue(3, 16, "No Generaron Orden de Entrada");
                                iError = 1;
                            }
                        }
                        // A failed generation step takes the same path as a failed row: log saved,
                        // rollback, false.
                        if (iError == 1)
                        {
                            xls.Save("c:\\tmp\\log_" + fileName);
                            dbTransaction.Rollback();
                            dbConnection.Close();
                            return false;
                        }
                            // The log copy is saved on success as well, holding each row's status
                            // and the ticket, before the commit.
                            xls.Save("c:\\tmp\\log_" + fileName);
                            dbTransaction.Commit();
                        
                        dbConnection.Close();
                        ShowMessage("Archivo procesado", oPagina);
                    }
                }
                catch (Exception ex)
                {
                   // Any exception raised inside the try, from reading the workbook or from any
                   // query, rolls back the transaction. It also records the file name, the
                   // exception message and the value of j through bitacora before returning false.
                   dbTransaction.Rollback();
                   dbConnection.Close();
                   bitacora(fileName, "NO se realizo la carga del archivo por " + ex.Message + "\\nLinea" + j.ToString());
                   return false;
                }
                finally
                {
                    // This runs after every exit from the try, including the early returns, so the
                    // connection is closed on those paths too. SqlConnection.Close can be called
                    // again on an already closed connection without error.
                    dbConnection.Close();
                }

            }
            else
            {
                // The transaction was opened before the upload check, so it is rolled back here
                // even though nothing was written.
                dbTransaction.Rollback();
                dbConnection.Close();
                return false;
            }

            // Only the committed path falls through to here.
            return true;
        }

        /// <summary>
        /// Doubles each apostrophe so a value fits inside a '...' SQL literal, for example O'Brien
        /// becomes O''Brien. A null input returns null, which string concatenation then treats as
        /// empty text.
        /// </summary>
        private static string EscaparSql(string valor)
        {
            return valor == null ? null : valor.Replace("'", "''");
        }
        #endregion
    }
}
