/*
 * Loads uploaded Excel workbooks row by row and applies each row through stored procedures, all
 * inside one SQL transaction per upload. Each of the four loaders saves the upload under c:\tmp,
 * checks a header cell, and validates the cells of each row. It writes a status text into a
 * message column, saves the annotated copy as log_ plus the upload name, and commits only when no
 * row failed; otherwise it rolls everything back. Statements reach the database by assigning the
 * shared Sentencia field before each BuscaInfo call, and each loader rebuilds the shared str_cnx
 * from Servidor and DataBase. GuardaEntrada instead runs a statement on a caller's connection and
 * transaction and then generates follow-up B2B records for an incidence.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Microsoft.VisualBasic;
using System.Data.SqlClient;
using FlexCel.XlsAdapter;

namespace SylaLio
{
	public partial class clsPersLorraVio
	{
        /// <summary>
        /// Updates each box listed in column 1 through sp_ActualizaCajaOrdendistribucion, one call
        /// per row, all in one transaction. Returns false on a wrong header, any failed row or any
        /// exception, and true when every row succeeds or when no file was uploaded.
        /// </summary>
        public bool ActualizaCajas(String Server_MapPath, string IDPersona, FileUpload fuLEnt, System.Web.UI.Page oPagina, String Entidad, ref string Error, Boolean bAfectaInventario, int id_entidad)
        {
            String sUnidadOperativa = "c:\\tmp\\";
            String incidencia = "";
            String caja = "";
            String csql = "";
            String Mensaje = "";
            int startinglinecell = 0;
            int gridrecorre = 0;
            int iRow = 0;
            int procesolinea = 0;
            int halterror = 0;
            int incidenciacorrecta = 0;
            // The connection and its transaction are opened before the upload is checked, so they
            // exist even when there is no file.
            str_cnx = "server='" + Servidor.Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + DataBase.Trim() + "'";
            IDbConnection Conexion = new SqlConnection(str_cnx);
            Conexion.Open();
            IDbTransaction Transaccion = Conexion.BeginTransaction();
            // Without an uploaded file nothing is read, the transaction is neither committed nor
            // rolled back, and control falls through to close the connection and return true.
            if (fuLEnt.HasFile)
            {
                String sFilename = fuLEnt.FileName;
                sUnidadOperativa += sFilename;
                // The upload is written to c:\tmp under its client-side name and then reopened
                // from that path by FlexCel.
                fuLEnt.SaveAs(sUnidadOperativa);
                XlsFile xls = new XlsFile(true);
                try
                {
                    xls.Open("c:\\tmp\\" + sFilename + "");
                    procesolinea = 1;
                    // Cell A1 must read exactly Caja. An empty A1 makes ToString throw, which
                    // lands in the catch and is logged instead of being shown as a format error.
                    if (xls.GetCellValue(1, 1).ToString() != "Caja")
                    {
                        // A wrong header rolls back and shows a message on the page; no log copy
                        // of the workbook is saved in this case.
                        Transaccion.Rollback();
                        Conexion.Close();
                        ShowMessage("Archivo con formato incorrecto", oPagina);
                        return false;
                    }
                    DataSet oDataset;
                    // Rows start at 2 and stop at the first row whose column 1 is empty, so rows
                    // after a gap are never read.
                    for (gridrecorre = 2; gridrecorre <= xls.RowCount; gridrecorre++)
                    {
                        iRow = 0;
                        if (xls.GetCellValue(gridrecorre, 1) == null)
                            break;
                        if (xls.GetCellValue(gridrecorre, 1) != null)
                            caja = xls.GetCellValue(gridrecorre, 1).ToString();
                        else
                        {
                            xls.SetCellValue(gridrecorre, 3, " Es necesario la caja");
                            iRow = 1;
                            halterror = 1;
                        }
                        if (iRow == 0)
                        {

                            // The box value is trimmed and its single quotes are doubled before it
                            // goes into the literal, so C'7 is sent as 'C''7'.
                            csql = "exec melvifen..sp_ActualizaCajaOrdendistribucion '" + caja.Trim().Replace("'", "''") + "'";
                            Sentencia = csql;
                            // BuscaInfo is handed the open transaction and connection, so every
                            // row's change stays pending until the final commit or rollback.
                            oDataset = BuscaInfo(Transaccion, Conexion);
                            if (oDataset.Tables.Count > 0)
                            {
                                // The procedure's answer is the first cell of its first result
                                // set; a first table with no rows makes Rows[0] throw and sends
                                // control to the catch.
                                Mensaje = oDataset.Tables[0].Rows[0][0].ToString();
                            }
                            else
                            {
                                halterror = 1;
                            }
                            // Only the exact text Registro Actualizado counts as success; any
                            // other answer is written to column 3 and marks the whole upload as
                            // failed.
                            if (Mensaje.Trim() == "Registro Actualizado")
                            {
                                xls.SetCellValue(gridrecorre, 3, Mensaje.Trim());
                            }
                            else
                            {
                                halterror = 1;
                                xls.SetCellValue(gridrecorre, 3, Mensaje.Trim());
                            }
                        }
                    }
                    // One failed row rolls back every row, including the ones that succeeded; the
                    // annotated workbook is still saved as log_ plus the upload name so the user
                    // can see which rows failed.
                    if (halterror == 1)
                    {
                        xls.Save("c:\\tmp\\" + "log_" + sFilename + "");
                        Transaccion.Rollback();
                        Conexion.Close();
                        return false;
                    }
                    xls.Save("c:\\tmp\\" + "log_" + sFilename + "");
                    // The commit comes only after the log copy is saved; if Save throws, the catch
                    // rolls back instead.
                    Transaccion.Commit();
                    ShowMessage("Archivo procesado", oPagina);
                }
                catch (Exception errMessage)
                {
                    // Any exception rolls back, and bitacora records the upload name, the
                    // exception message and procesolinea, which is 0 if opening the workbook
                    // failed and 1 afterwards.
                    Transaccion.Rollback();
                    Conexion.Close();
                    bitacora(sFilename, "NO se realizo la carga del archivo por " + errMessage.Message + "\\nLinea" + procesolinea);
                    return false;
                }
            }
            Conexion.Close();
            return true;
        }

        /// <summary>
        /// Same flow as ActualizaCajas for pallets: A1 must read Pallet, each value in column 1
        /// goes to sp_ActualizaPalletOrdendistribucion, and the answer lands in column 3.
        /// </summary>
        public bool ActualizaPallet(String Server_MapPath, string IDPersona, FileUpload fuLEnt, System.Web.UI.Page oPagina, String Entidad, ref string Error, Boolean bAfectaInventario, int id_entidad)
        {
            String sUnidadOperativa = "c:\\tmp\\";
            String incidencia = "";
            String pallet = "";
            String csql = "";
            String Mensaje = "";
            int startinglinecell = 0;
            int gridrecorre = 0;
            int iRow = 0;
            int procesolinea = 0;
            int halterror = 0;
            int incidenciacorrecta = 0;
            str_cnx = "server='" + Servidor.Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + DataBase.Trim() + "'";
            IDbConnection Conexion = new SqlConnection(str_cnx);
            Conexion.Open();
            IDbTransaction Transaccion = Conexion.BeginTransaction();
            if (fuLEnt.HasFile)
            {
                String sFilename = fuLEnt.FileName;
                sUnidadOperativa += sFilename;
                fuLEnt.SaveAs(sUnidadOperativa);
                XlsFile xls = new XlsFile(true);
                try
                {
                    xls.Open("c:\\tmp\\" + sFilename + "");
                    procesolinea = 1;
                    if (xls.GetCellValue(1, 1).ToString() != "Pallet")
                    {
                        Transaccion.Rollback();
                        Conexion.Close();
                        ShowMessage("Archivo con formato incorrecto", oPagina);
                        return false;
                    }
                    DataSet oDataset;
                    for (gridrecorre = 2; gridrecorre <= xls.RowCount; gridrecorre++)
                    {
                        iRow = 0;
                        if (xls.GetCellValue(gridrecorre, 1) == null)
                            break;
                        if (xls.GetCellValue(gridrecorre, 1) != null)
                            pallet = xls.GetCellValue(gridrecorre, 1).ToString();
                        else
                        {
                            xls.SetCellValue(gridrecorre, 3, " Es necesario el Pallet");
                            iRow = 1;
                            halterror = 1;
                        }
                        if (iRow == 0)
                        {
                            // Here quotes are removed rather than doubled, and trimming happens
                            // after the removal, so P'12 is sent as 'P12'.
                            csql = "exec melvifen..sp_ActualizaPalletOrdendistribucion '" + pallet.Replace("'","").Trim() + "'";
                            Sentencia = csql;
                            oDataset = BuscaInfo(Transaccion, Conexion);
                            if (oDataset.Tables.Count > 0)
                            {
                                Mensaje = oDataset.Tables[0].Rows[0][0].ToString();
                            }
                            else
                            {
                                halterror = 1;
                            }
                            if (Mensaje.Trim() == "Registro Actualizado")
                            {
                                xls.SetCellValue(gridrecorre, 3, Mensaje.Trim());
                            }
                            else
                            {
                                halterror = 1;
                                xls.SetCellValue(gridrecorre, 3, Mensaje.Trim());
                            }
                        }
                    }
                    // halterror is never reset inside the loop, so a failure in any single row
                    // decides the outcome for the whole file.
                    if (halterror == 1)
                    {
                        xls.Save("c:\\tmp\\" + "log_" + sFilename + "");
                        Transaccion.Rollback();
                        Conexion.Close();
                        return false;
                    }
                    xls.Save("c:\\tmp\\" + "log_" + sFilename + "");
                    Transaccion.Commit();
                    ShowMessage("Archivo procesado", oPagina);
                }
                catch (Exception errMessage)
                {
                    Transaccion.Rollback();
                    Conexion.Close();
                    bitacora(sFilename, "NO se realizo la carga del archivo por " + errMessage.Message + "\\nLinea" + procesolinea);
                    return false;
                }
            }
            Conexion.Close();
            return true;
        }

        /// <summary>
        /// Assigns carrier guide numbers to tickets through sp_ActualizarGuias. The layout differs
        /// from the other loaders: the header Referencia sits in row 16, column 3, data starts at
        /// row 17, the guide is in column 2, the weight in column 5, and statuses go to column 19.
        /// </summary>
        public bool ActualizaGuias(String Server_MapPath, string IDPersona, FileUpload fuLEnt, System.Web.UI.Page oPagina, String Entidad, ref string Error, Boolean bAfectaInventario, int id_entidad)
        {
            String sUnidadOperativa = "c:\\tmp\\";
            String Ticket = "";
            String TicketAnt = "";
            String Guia = "";
            double peso = 0;
            String pesoAnt = "";
            String sqlguia = "";
            String MsgError = "";
            int startinglinecell = 0;
            int gridrecorre = 0;
            int iRow = 0;
            int procesolinea = 0;
            int halterror = 0;
            int incidenciacorrecta = 0;
            str_cnx = "server='" + Servidor.Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + DataBase.Trim() + "'";
            IDbConnection Conexion = new SqlConnection(str_cnx);
            Conexion.Open();
            IDbTransaction Transaccion = Conexion.BeginTransaction();
            if (fuLEnt.HasFile)
            {
                String sFilename = fuLEnt.FileName;
                sUnidadOperativa += sFilename;
                fuLEnt.SaveAs(sUnidadOperativa);
                XlsFile xls = new XlsFile(true);
                try
                {
                    xls.Open("c:\\tmp\\" + sFilename + "");
                    procesolinea = 1;
                    if (xls.GetCellValue(16, 3).ToString() != "Referencia")
                    {
                        Transaccion.Rollback();
                        Conexion.Close();
                        ShowMessage("Archivo con formato incorrecto", oPagina);
                        return false;
                    }
                    DataSet oDataset;
                    for (gridrecorre = 17; gridrecorre <= xls.RowCount; gridrecorre++)
                    {
                        iRow = 0;
                        // Reading stops at the first row with an empty ticket cell in column 3.
                        if (xls.GetCellValue(gridrecorre, 3) == null)
                            break;
                        if (xls.GetCellValue(gridrecorre, 3) != null)
                        {
                            Ticket = xls.GetCellValue(gridrecorre, 3).ToString();
                            // A non-numeric ticket is flagged in column 19; later checks in the
                            // same row write to the same cell, so the last failing check's text is
                            // the one left in the log.
                            if (IsNumeric(Ticket))
                                Ticket = xls.GetCellValue(gridrecorre, 3).ToString();
                            else
                            {
                                xls.SetCellValue(gridrecorre, 19, " Solo números en el campo de ticket");
                                iRow = 1;
                                halterror = 1;
                            }
                        }
                        else
                        {
                            xls.SetCellValue(gridrecorre, 19, " Es necesario el Ticket");
                            iRow = 1;
                            halterror = 1;
                        }
                        if (xls.GetCellValue(gridrecorre, 2) != null)
                            Guia = xls.GetCellValue(gridrecorre, 2).ToString();
                        else
                        {
                            xls.SetCellValue(gridrecorre, 19, " Es necesario la Guia");
                            iRow = 1;
                            halterror = 1;
                        }

                        // Weights of consecutive rows with the same ticket are summed and the
                        // running total is sent with each row. Example: ticket 500 with weights 2
                        // then 3 sends 2 for the first row and 5 for the second; a different
                        // ticket in between restarts the total. A weight that double.Parse cannot
                        // read throws into the catch.
                        if (xls.GetCellValue(gridrecorre, 5) != null)
                        {
                            if (Ticket == TicketAnt)
                            {
                                peso = double.Parse(pesoAnt) + double.Parse(xls.GetCellValue(gridrecorre, 5).ToString());
                                pesoAnt = peso.ToString();
                            }
                            else
                            {
                                peso = 0;
                                pesoAnt = (xls.GetCellValue(gridrecorre, 5).ToString());
                            }

                        }
                        else
                        {
                            xls.SetCellValue(gridrecorre, 19, " Es necesario el peso");
                            iRow = 1;
                            halterror = 1;
                        }
                        // TicketAnt is updated even when the row failed validation, so a flagged
                        // row's weight still counts toward the total of the next row with the same
                        // ticket.
                        TicketAnt = Ticket;
                        if (iRow == 0)
                        {
                            // The ticket is quoted by ComillasSql, the guide and the weight total
                            // have their quotes doubled, and the third argument is always an empty
                            // literal.
                            sqlguia = "exec sp_ActualizarGuias " + ComillasSql(Ticket) + ",'" + Guia.Replace("'", "''") + "','','" + pesoAnt.Replace("'", "''") + "'";
                            Sentencia = sqlguia;
                            oDataset = BuscaInfo(Transaccion, Conexion);
                            if (oDataset.Tables.Count > 0)
                            {
                                MsgError = oDataset.Tables[0].Rows[0][0].ToString();
                            }
                            else
                            {
                                halterror = 1;
                            }
                            // Four answers mark the upload as failed and are written to column 19;
                            // Correcto is written without an error, and any other answer is
                            // neither written nor counted as a failure.
                            if (MsgError.Trim() == "No logro actualizar la guia")
                            {
                                halterror = 1;
                                xls.SetCellValue(gridrecorre, 19, MsgError.Trim());                                
                            }
                            else
                            {
                                if (MsgError.Trim() == "La guia no debe ser menor a 7 caracteres")
                                {
                                    halterror = 1;
                                    xls.SetCellValue(gridrecorre, 19, MsgError.Trim()); 
                                }
                                if (MsgError.Trim() == "No se encontro el ticket")
                                {
                                    halterror = 1;
                                    xls.SetCellValue(gridrecorre, 19, MsgError.Trim()); 
                                }
                                if (MsgError.Trim() == "Ya Existe la Guia")
                                {
                                    halterror = 1;
                                    xls.SetCellValue(gridrecorre, 19, MsgError.Trim()); 
                                }
                                if (MsgError.Trim() == "Correcto")
                                {
                                    xls.SetCellValue(gridrecorre, 19, MsgError.Trim()); 
                                }
                                
                                
                            }
                        }
                    }
                    if (halterror == 1)
                    {
                        xls.Save("c:\\tmp\\" + "log_" + sFilename + "");
                        Transaccion.Rollback();
                        Conexion.Close();
                        return false;
                    }
                    xls.Save("c:\\tmp\\" + "log_" + sFilename + "");
                    Transaccion.Commit();
                    ShowMessage("Archivo procesado", oPagina);
                }
                catch (Exception errMessage)
                {
                    Transaccion.Rollback();
                    Conexion.Close();
                    bitacora(sFilename, "NO se realizo la carga del archivo por " + errMessage.Message + "\\nLinea" + procesolinea);
                    return false;
                }
            }
            Conexion.Close();
            return true;
        }

        /// <summary>
        /// Creates a relocation order from a workbook. Row 2 supplies the order's warehouse in
        /// column 2 and the header reference in column 9; a header is created with
        /// Sp_WebOrdenReubicacionCabEdit, then each row adds a line through sp_CargaReubicaciones.
        /// Status text goes to column 1. Unlike the other loaders, a missing file returns false,
        /// and the connection is closed inside the try before returning true.
        /// </summary>
        public bool GuardaReubicaciones(String Server_MapPath, string IDPersona, FileUpload fuLEnt, System.Web.UI.Page oPagina, String Entidad, ref string Error, Boolean bAfectaInventario, int id_entidad)
        {
            String sUnidadOperativa = "c:\\tmp\\";
            String incidencia = "";
            String inciproc = "";
            String almacenexc = "";
            String prod = "";
            String original = "";
            String local = "";
            String Referencia = ""; 
            String IncidenciaCabecera = "";
            String cSql = "";
            String lote = "";
            String cantidad = "";
            String referencia = "";
            String msgError = "";
            String almacenorden = "";
            int startinglinecell = 0;
            int gridrecorre = 0;
            int iRow = 0;
            int procesolinea = 0;
            int halterror = 0;
            int incidenciacorrecta = 0;
            str_cnx = "server='" + Servidor.Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + DataBase.Trim() + "'";
            IDbConnection Conexion = new SqlConnection(str_cnx);
            Conexion.Open();
            IDbTransaction Transaccion = Conexion.BeginTransaction();
            if (fuLEnt.HasFile)
            {
                String sFilename = fuLEnt.FileName;
                sUnidadOperativa += sFilename;
                fuLEnt.SaveAs(sUnidadOperativa);
                XlsFile xls = new XlsFile(true);
                try
                {
                    xls.Open("c:\\tmp\\" + sFilename + "");
                    procesolinea = 1;
                    // A1 holds the column title Mensaje, which is also the column where row
                    // statuses and header errors are written.
                    if (xls.GetCellValue(1, 1).ToString() != "Mensaje" )
                    {
                        Transaccion.Rollback();
                        Conexion.Close();
                        ShowMessage("Archivo con formato incorrecto", oPagina);
                        return false;
                    }
                    DataSet oSet = null;
                    // The warehouse description is turned into its id by a BuscaInfo call that is
                    // not given the transaction; a description with no match stops the upload with
                    // the error in A1 and a saved log.
                    if (xls.GetCellValue(2, 2) != null)
                    {
                        almacenorden = xls.GetCellValue(2, 2).ToString();
                        cSql = "select almacen from " + DataBase.Trim() + "..almacen where descripcion='" + almacenorden.Trim().Replace("'", "''") + "'";
                        Sentencia = cSql;
                        oSet = BuscaInfo();
                        if (oSet.Tables[0].Rows.Count > 0)
                        {
                            almacenorden = oSet.Tables[0].Rows[0][0].ToString();
                        }
                        else
                        {
                            xls.SetCellValue(1, 1, " Esta mal escrito el almacen");
                            xls.Save("c:\\tmp\\" + "log_" + sFilename + "");
                            Transaccion.Rollback();
                            Conexion.Close();
                            return false;
                        }
                    }
                    else
                    {
                        xls.SetCellValue(1, 1, " Es un dato necesario el almacen");
                        xls.Save("c:\\tmp\\" + "log_" + sFilename + "");
                        Transaccion.Rollback();
                        Conexion.Close();
                        return false;
                    }
                    //Actualizar Cabecera
                    if (xls.GetCellValue(2, 9) != null)
                    {
                        IncidenciaCabecera = xls.GetCellValue(2, 9).ToString();
                    }
                    else
                    {
                        xls.SetCellValue(1, 1, " Es necesaria la Referencia");
                        xls.Save("c:\\tmp\\" + "log_" + sFilename + "");
                        Transaccion.Rollback();
                        Conexion.Close();
                        return false;
                    }
                    // The header procedure gets 0, the unquoted warehouse id, the trimmed header
                    // reference, an empty literal, the quoted user id and id_entidad. Its first
                    // returned cell must parse as an integer above zero and becomes the order id
                    // for every line; text that does not parse throws into the catch.
                    cSql = "declare @id_incidencia numeric;exec @id_incidencia=Sp_WebOrdenReubicacionCabEdit 0," + almacenorden.Trim() + ",'" + IncidenciaCabecera.Trim().Replace("'", "''") + "','',"+ ComillasSql(IDPersona.Trim())+"," + id_entidad;
                    Sentencia = cSql;
                    DataSet oDataSetOrdenReubica = BuscaInfo(Transaccion, Conexion);
                    if (int.Parse(oDataSetOrdenReubica.Tables[0].Rows[0][0].ToString()) > 0)
                    {
                        Referencia = oDataSetOrdenReubica.Tables[0].Rows[0][0].ToString();
                        
                    }
                    else
                    {
                        xls.SetCellValue(1, 1, " Hubo un error al generar la cabecera de la orden de Reubicación");
                        xls.Save("c:\\tmp\\" + "log_" + sFilename + "");
                        Transaccion.Rollback();
                        Conexion.Close();
                        return false;
                    }
                    // The loop starts again at row 2, so the row that supplied the header values
                    // is also loaded as the first line.
                    for (gridrecorre = 2; gridrecorre <= xls.RowCount; gridrecorre++)
                    {
                        if (xls.GetCellValue(gridrecorre, 2) == null)
                            break;
                        iRow = 0;
                        //VALIDAR ALMACEN
                        if (xls.GetCellValue(gridrecorre, 2) != null)
                        {
                            almacenexc = xls.GetCellValue(gridrecorre, 2).ToString();
                            cSql = "select almacen from " + DataBase.Trim() + "..almacen where descripcion='" + almacenexc.Trim().Replace("'", "''") + "'";
                            Sentencia = cSql;
                            oSet = BuscaInfo();
                            if (oSet.Tables[0].Rows.Count > 0)
                            {
                                almacenexc = oSet.Tables[0].Rows[0][0].ToString();
                                // Each line's resolved warehouse id must equal the header's; a
                                // mismatch is flagged, but the remaining checks still run and may
                                // overwrite the message in column 1.
                                if (almacenorden.Trim() != almacenexc.Trim())
                                {
                                    xls.SetCellValue(gridrecorre, 1, " El almacen es distinto al que se genero la orden");
                                    iRow = 1;
                                    halterror = 1;
                                }
                            }
                            else
                            {
                                xls.SetCellValue(gridrecorre, 1, " Esta mal escrito el almacen");
                                iRow = 1;
                                halterror = 1;
                            }
                        }
                        else
                        {
                            xls.SetCellValue(gridrecorre, 1, " Es un dato necesario el almacen");
                            iRow = 1;
                            halterror = 1;
                        }
                        //VALIDAR PRODUCTOS
                        if (xls.GetCellValue(gridrecorre, 3) != null)
                        {
                            prod = xls.GetCellValue(gridrecorre, 3).ToString();
                            // Products are matched by claveproducto and replaced by their producto
                            // id for the procedure call.
                            cSql = "select producto from " + DataBase.Trim() + "..producto where claveproducto='" + prod.Trim().Replace("'", "''") + "'";
                            Sentencia = cSql;
                            DataSet oSetProducto = BuscaInfo();
                            if (oSetProducto.Tables[0].Rows.Count > 0)
                            {
                                prod = oSetProducto.Tables[0].Rows[0][0].ToString();
                            }
                            else
                            {
                                xls.SetCellValue(gridrecorre, 1, " Esta mal escrito el producto");
                                iRow = 1;
                                halterror = 1;
                            }
                        }
                        else
                        {
                            xls.SetCellValue(gridrecorre, 1, " Es un dato necesario el producto");
                            iRow = 1;
                            halterror = 1;
                        }
                        //VALIDAR LOCALIZACION ORIGEN
                        if (xls.GetCellValue(gridrecorre, 4) != null)
                        {
                            original = xls.GetCellValue(gridrecorre, 4).ToString();
                            // Origin and destination locations must both exist in this row's
                            // warehouse.
                            cSql = "select localizacion from " + DataBase.Trim() + "..localizacion where localizacion='" + original.Trim().Replace("'", "''") + "' and almacen='" + almacenexc.Trim().Replace("'", "''") + "'";
                            Sentencia = cSql;
                            DataSet oSetLocalizacion = BuscaInfo();
                            if (oSetLocalizacion.Tables[0].Rows.Count > 0)
                            {
                                original = oSetLocalizacion.Tables[0].Rows[0][0].ToString();
                            }
                            else
                            {
                                xls.SetCellValue(gridrecorre, 1, " La localidad origen no existe en ese almacen");
                                iRow = 1;
                                halterror = 1;
                            }
                        }
                        else
                        {
                            xls.SetCellValue(gridrecorre, 1, " Es un dato necesario la localidad Origen");
                            iRow = 1;
                            halterror = 1;
                        }
                        //VALIDAR LOCALIZACION DESTINO
                        if (xls.GetCellValue(gridrecorre, 5) != null)
                        {
                            local = xls.GetCellValue(gridrecorre, 5).ToString();
                            cSql = "select localizacion from " + DataBase.Trim() + "..localizacion where localizacion='" + local.Trim().Replace("'", "''") + "' and almacen='" + almacenexc.Trim().Replace("'", "''") + "'";
                            Sentencia = cSql;
                            DataSet oSetLocalizacionDestino = BuscaInfo();
                            if (oSetLocalizacionDestino.Tables[0].Rows.Count > 0)
                            {
                                local = oSetLocalizacionDestino.Tables[0].Rows[0][0].ToString();
                            }
                            else
                            {
                                xls.SetCellValue(gridrecorre, 1, " La localidad destino no existe en ese almacen");
                                iRow = 1;
                                halterror = 1;
                            }
                        }
                        else
                        {
                            xls.SetCellValue(gridrecorre, 1, " Es un dato necesario la localidad Destino");
                            iRow = 1;
                            halterror = 1;
                        }
                        //Validar Cantidad
                        if (xls.GetCellValue(gridrecorre, 6) != null)
                        {
                            cantidad = xls.GetCellValue(gridrecorre, 6).ToString();
                            // Quantity must pass IsNumeric; it is then passed through ComillasSql,
                            // so it reaches the procedure as a quoted literal.
                            if(IsNumeric(cantidad))
                                cantidad = xls.GetCellValue(gridrecorre, 6).ToString();
                            else
                            {
                                xls.SetCellValue(gridrecorre, 1, " Solo números en el campo de cantidad destino");                                
                                iRow = 1;
                                halterror = 1;
                            }
                        }
                        else
                        {
                            xls.SetCellValue(gridrecorre, 1, " Es un dato necesario la Cantidad");
                            iRow = 1;
                            halterror = 1;
                        }
                        //Validar Lote
                        if (xls.GetCellValue(gridrecorre, 7) != null)
                        {
                            // Lot in column 7 and line reference in column 8 are optional; an
                            // empty cell is sent as an empty string.
                            lote = xls.GetCellValue(gridrecorre, 7).ToString();
                        }
                        else
                        {
                            lote = "";
                        }
                        //Validar Referencia
                        if (xls.GetCellValue(gridrecorre, 8) != null)
                        {
                            referencia = xls.GetCellValue(gridrecorre, 8).ToString();
                        }
                        else
                        {
                            referencia = "";
                        }
                        procesolinea = gridrecorre;
                        if (iRow == 0)
                        {
                            // Order id, warehouse id and product id are inserted unquoted as
                            // numbers; locations, reference and lot are quoted with their single
                            // quotes doubled.
                            cSql = "exec sp_CargaReubicaciones " + Referencia.Trim()+ ","+almacenorden.Trim() + "," + prod.Trim() + ",'" + original.Replace("'", "''") + "','" + local.Replace("'", "''") + "'," + ComillasSql(cantidad.Trim()) + ",'" + referencia.Replace("'", "''") + "','" + lote.Replace("'", "''") + "'";
                            Sentencia = cSql;
                            DataSet oDataSetReubica = BuscaInfo(Transaccion, Conexion);
                            //Validar que el renglon se agrego correctamente
                            if (oDataSetReubica.Tables.Count > 0)
                            {
                                // The line procedure's verdict is in the Error column of its
                                // second result set; a result with only one table makes Tables[1]
                                // throw into the catch. Only the text Reglon correcto counts as
                                // success.
                                msgError = oDataSetReubica.Tables[1].Rows[0]["Error"].ToString();
                            }
                            else
                            {
                                halterror = 1;
                            }
                            if (msgError.Trim() != "Reglon correcto")
                            {
                                halterror = 1;
                                xls.SetCellValue(gridrecorre, 1, msgError.Trim());
                            }
                            else
                            {
                                xls.SetCellValue(gridrecorre, 1, msgError.Trim());                                
                            }
                        }

                    }
                    if (halterror == 1)
                    {
                        xls.Save("c:\\tmp\\" + "log_" + sFilename + "");
                        Transaccion.Rollback();
                        Conexion.Close();
                        return false;
                    }
                    xls.Save("c:\\tmp\\" + "log_" + sFilename + "");
                    Transaccion.Commit();
                    Conexion.Close();
                    ShowMessage("Archivo procesado", oPagina);
                }
                catch (Exception errMessage)
                {
                    Transaccion.Rollback();
                    Conexion.Close();
                    bitacora(sFilename, "NO se realizo la carga del archivo por " + errMessage.Message + "\\nLinea" + procesolinea);
                    return false;
                }
                return true;
            }
            else
            {
                // A missing file rolls back the transaction, which holds no changes yet, and asks
                // the user for a file.
                Transaccion.Rollback();
                Conexion.Close();
                ShowMessage("Debe especificarse un archivo", oPagina);
                return false;
            }

        }

        /// <summary>
        /// Runs the statement already in Sentencia on the caller's connection and transaction and,
        /// when it returns a row, creates the follow-up B2B records for the incidence. Returns true
        /// with Mensaje set to Inventario afectado on success. Any exception gives false without
        /// touching the transaction, so rollback stays with the caller; when Genera4b2 fails,
        /// Mensaje keeps its error text.
        /// </summary>
        public bool GuardaEntrada(String Incidencia, ref string Mensaje, System.Web.UI.Page oPagina, Boolean bAfectarSalida, IDbConnection oConexion, IDbTransaction oTransaccion)
        {
            IDataReader oDataReader = null;
            bool blnResultado;
            IDbCommand oCommand = oConexion.CreateCommand();
            oCommand.Connection = oConexion;
            // CommandTimeout is in seconds, so 17200 allows about four hours and 47 minutes.
            oCommand.CommandTimeout = 17200;
            oCommand.Transaction = oTransaccion;
            oCommand.CommandText = Sentencia;
            try
            {
                oDataReader = oCommand.ExecuteReader();
                // An empty result counts as failure: the reader is closed and the thrown exception
                // leads to the false return.
                if (oDataReader.Read())
                {
                    // The reader is closed first because the same connection carries every query
                    // that follows.
                    oDataReader.Close();
                    Sentencia = "select id_incidencia from b2b_3b2cab where id_incidencia=" + ComillasSql(Incidencia);
                    DataSet oDataSet = BuscaInfo(oTransaccion, oConexion);
                    if (oDataSet != null)
                    {
                        string sMensajeError = "";
                        // An existing 3b2 record leaves only a missing 4b2 record to create with
                        // Genera4b2; a failure there is turned into an exception so the method
                        // returns false.
                        if (oDataSet.Tables[0].Rows.Count > 0)
                        {
                            Sentencia = "select id_incidencia from b2b_4b2cab where id_incidencia=" + ComillasSql(Incidencia);
                            oDataSet = BuscaInfo(oTransaccion, oConexion);
                            if (oDataSet != null)
                            {
                                if (oDataSet.Tables[0].Rows.Count == 0)
                                {
                                    if (oPersCalranex.Genera4b2(Incidencia, ref sMensajeError, oConexion, oTransaccion))
                                        Mensaje = "Inventario afectado";
                                    else
                                    {
                                        Mensaje = oPersCalranex.MensajeError;
                                        throw new System.ArgumentNullException();
                                    }
                                }
                                else Mensaje = "Inventario afectado";
                            }
                            else Mensaje = "Inventario afectado";
                        }
                        else
                        {
                            // Without a 3b2 record, the incidence's procedure and entity are
                            // checked with procedimientopropiedad; the 3b3/4b3 step runs only when
                            // it answers 1 and exactly one b2b_4b3cab row points to this entry
                            // incidence.
                            Sentencia = "select id_procedimiento,id_entidad from fh_gestion..fh_incidencia where id_incidencia=" + ComillasSql(Incidencia);
                            DataSet oDataSetAux = BuscaInfo(oTransaccion, oConexion);
                            if (procedimientopropiedad(oDataSetAux.Tables[0].Rows[0]["id_entidad"].ToString(), oDataSetAux.Tables[0].Rows[0]["Id_Procedimiento"].ToString(), "4", "1") == "1")
                            {
                                Sentencia = "select count(*) as Conteo,(select oen_referencia from ordenentrada where id_incidencia=" + ComillasSql(Incidencia) + ") oen_Referencia from " + DataBase + "..b2b_4b3cab where Id_IncidenciaEntrada=" + ComillasSql(Incidencia);
                                DataSet oDataSetAux2 = BuscaInfo(oTransaccion, oConexion);
                                if (int.Parse(oDataSetAux2.Tables[0].Rows[0]["Conteo"].ToString()) == 1)
                                {
                                    String BL_bajaDev = "";
                                    Boolean bBajaDevEnviada = false;
                                    // Genera3b3_4b3 receives the entry order's trimmed reference
                                    // and the fixed code SIR; a false result becomes an exception
                                    // and the method returns false.
                                    if (!oPersCalranex.Genera3b3_4b3(oDataSetAux2.Tables[0].Rows[0]["oen_referencia"].ToString().Trim(), "SIR", ref bBajaDevEnviada, oConexion, oTransaccion))
                                    {
                                        throw new System.InvalidOperationException("No se genero transaccion Genera3b3_4b3 por la razon: " + BL_bajaDev);
                                    }
                                }
                            }
                            // The 4b2 path runs only when the incidence's entry and its entry
                            // order share a warehouse flagged es_dgi=1; Sp_B2B4B2_ordenEntrada
                            // runs first with its result ignored, then a missing 4b2 record is
                            // generated as in the branch above.
                            Sentencia = "select almacen from almacen where (almacen in ( select almacen from entrada where id_incidencia=" + ComillasSql(Incidencia) + ") and " +
                               "  almacen in (select almacen from " + DataBase + "..ordenentrada where id_incidencia =" + ComillasSql(Incidencia) + ")) and es_dgi=1";
                            DataSet oDataSetAlmacen = BuscaInfo(oTransaccion, oConexion);
                            if (oDataSetAlmacen.Tables[0].Rows.Count > 0)
                            {
                                Sentencia = "exec Sp_B2B4B2_ordenEntrada " + ComillasSql(Incidencia);
                                BuscaInfo(oTransaccion, oConexion);
                                Sentencia = "select id_incidencia from b2b_4b2cab where id_incidencia=" + ComillasSql(Incidencia);
                                oDataSet = BuscaInfo(oTransaccion, oConexion);
                                if (oDataSet != null)
                                {
                                    if (oDataSet.Tables[0].Rows.Count == 0)
                                    {
                                        if (oPersCalranex.Genera4b2(Incidencia, ref sMensajeError, oConexion, oTransaccion))
                                        {
                                            Mensaje = "Inventario afectado";
                                        }
                                        else
                                        {
                                            Mensaje = oPersCalranex.MensajeError;
                                            throw new System.ArgumentNullException();
                                        }

                                    }
                                    else Mensaje = "Inventario afectado";
                                }
                                else Mensaje = "Inventario afectado";
                            }
                            // Every path that reaches here without an exception ends with
                            // Inventario afectado, whether or not any warehouse qualified.
                            Mensaje = "Inventario afectado";
                        }

                    }
                    else Mensaje = "Inventario afectado";
                }
                else
                {
                    oDataReader.Close();
                    throw new System.InvalidOperationException();
                }
                blnResultado = true;
            }
            catch (Exception exError)
            {
                blnResultado = false;
            }
            finally
            {
                oCommand = null;
            }
            return blnResultado;
        }

        /// <summary>
        /// Wraps a value as a SQL string literal, doubling embedded single quotes and turning null
        /// into an empty literal; a'b becomes 'a''b'.
        /// </summary>
        private static string ComillasSql(string valor)
        {
            return "'" + (valor ?? "").Replace("'", "''") + "'";
        }
	}
}
