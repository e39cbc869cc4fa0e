/*
 * Loads two kinds of uploaded Excel sheets into SQL Server inside one transaction per upload. The
 * upload is saved under c:\tmp and opened with FlexCel. The method checks the fixed header labels,
 * then reads each row through stored procedures, writing a status text into a spare column of each
 * row. It commits only when every counted failure flag stays clear, and otherwise rolls back. A
 * copy named log_ plus the upload name is saved with those statuses. Both methods rely on the
 * shared Sentencia field, BuscaInfo and the connection fields of the partial class.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Security.Cryptography;



namespace SylaLio
{
    public partial class clsPersLorraVio
    {
        /// <summary>
        /// Reads a sheet of outbound orders and creates import headers and detail rows per client,
        /// then asks Sp_GenOrdensalidaImportacion to turn them into an exit order for IDPersona. It
        /// returns false on a bad layout, on any row or procedure failure, or on an exception; the
        /// whole load is rolled back in each case. It returns true after a commit, and also when no
        /// file was uploaded, in which case nothing is written.
        /// </summary>
        public bool GenSalidaQuabeza(string Server_MapPath, string IDPersona, System.Web.UI.WebControls.FileUpload fuLEnt, System.Web.UI.Page oPagina, string Entidad, ref string Error, bool bAfectaInventario, Int32 id_entidad)
        {
            // The folder holds both the saved upload and the log copy, so the upload's file name
            // decides both paths.
            string rutaTemporal = @"c:\tmp\";
            //Datos Importacion Cab
            string _dFechadeentrega = "";
            string _cordendeventa = "";
            string _cCliente = "";
            string _cProducto = "";
            string _cClaveProducto = "";
            string _cKg = "";
            string _nCantasis = "";
            string _cLote = "";
            string _cCustomer = "";
            string _cNoCajas = "";
            string _cKgPorCaja = "";
            string _cID_GEN = "";
            double _cPesokg = 0;
            string _cID_Nuevo = "";
            //Datos Temporales
            int NumEntradas = 0;
            int _nNOError = 0;
            int _nerrorCarga = 0;
            int _linea = 0;
            int _nerrorRow = 0;
            int _nerror = 0;
            int _nError = 0;

            // The connection string is rebuilt on every call from the Servidor and DataBase fields
            // and two AppSettings keys, and is stored in str_cnx before the connection opens.
            this.str_cnx = @"server='" + Servidor.Trim() + @"'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + DataBase.Trim() + @"'";
            System.Data.IDbConnection oConn = new System.Data.SqlClient.SqlConnection(str_cnx);
            oConn.Open();
            // Every query below passes this transaction to BuscaInfo, so lookups see rows inserted
            // earlier in the same load, and a single Rollback discards all of them.
            System.Data.IDbTransaction oTrans = oConn.BeginTransaction();

            //Abriendo el archivo
            if (fuLEnt.HasFile)
            {
                string nombreArchivo = fuLEnt.FileName;
                rutaTemporal = rutaTemporal + nombreArchivo;
                // The file is written to disk first because the workbook is opened from that path,
                // not from the upload stream.
                fuLEnt.SaveAs(rutaTemporal);
                FlexCel.XlsAdapter.XlsFile xlsData = new FlexCel.XlsAdapter.XlsFile(true);
                /// Abrir Archivo Excell
                try
                {
                    // From here on, any exception, including a null header cell whose ToString
                    // throws, is handled by the catch block: the load is rolled back and the
                    // failure goes to bitacora rather than to the page.
                    xlsData.Open(@"c:\tmp\" + nombreArchivo);
                    _linea = 1;
                    // The header labels must sit in row 6, columns 1 to 10, in exactly this order
                    // after trimming. These early returns leave the transaction open, and the
                    // finally block rolls it back and closes the connection.
                    if (xlsData.GetCellValue(6, 1).ToString().Trim() != "FECHA DE ENTREGA")
                    {
                        ShowMessage("Archivo con formato incorrecto", oPagina);
                        return false;
                    }
                    if (xlsData.GetCellValue(6, 2).ToString().Trim() != "# ORDEN DE VENTA")
                    {
                        ShowMessage("Archivo con formato incorrecto", oPagina);
                        return false;
                    }
                    if (xlsData.GetCellValue(6, 3).ToString().Trim() != "CLIENTE")
                    {
                        ShowMessage("Archivo con formato incorrecto", oPagina);
                        return false;
                    }
                    if (xlsData.GetCellValue(6, 4).ToString().Trim() != "PRODUCTO")
                    {
                        ShowMessage("Archivo con formato incorrecto", oPagina);
                        return false;
                    }
                    if (xlsData.GetCellValue(6, 5).ToString().Trim() != "ITEM")
                    {
                        ShowMessage("Archivo con formato incorrecto", oPagina);
                        return false;
                    }
                    if (xlsData.GetCellValue(6, 6).ToString().Trim() != "KG")
                    {
                        ShowMessage("Archivo con formato incorrecto", oPagina);
                        return false;
                    }
                    if (xlsData.GetCellValue(6, 7).ToString().Trim() != "LOTE")
                    {
                        ShowMessage("Archivo con formato incorrecto", oPagina);
                        return false;
                    }
                    if (xlsData.GetCellValue(6, 8).ToString().Trim() != "CUSTOMER")
                    {
                        ShowMessage("Archivo con formato incorrecto", oPagina);
                        return false;
                    }
                    if (xlsData.GetCellValue(6, 9).ToString().Trim() != "# ENVASES")
                    {
                        ShowMessage("Archivo con formato incorrecto", oPagina);
                        return false;
                    }
                    if (xlsData.GetCellValue(6, 10).ToString().Trim() != "KG X ENV.")
                    {
                        ShowMessage("Archivo con formato incorrecto", oPagina);
                        return false;
                    }
                    // Data starts on row 7, right under the header. Problems are recorded per row
                    // in column 13 while the loop keeps going, so one pass lists every faulty row
                    // in the log copy before anything is decided.
                    for (int row = 7; row <= xlsData.RowCount; row++)
                    {
                        _nerrorRow = 0;
                        // The optional columns that are saved start empty on each row.
                        _cProducto = ""; _cNoCajas = ""; _cKgPorCaja = "";
                        // The first row whose order-number cell is empty ends the data, and any
                        // rows below it are ignored.
                        if (xlsData.GetCellValue(row, 2) == null) { break; }
                        //Trae datos de excel
                        if (xlsData.GetCellValue(row, 1) != null) { _dFechadeentrega = xlsData.GetCellValue(row, 1).ToString(); } else { xlsData.SetCellValue(row, 13, "Es necesario la Fecha de Entrega"); _nerrorRow = 1; _nerror = 1; }
                        if (xlsData.GetCellValue(row, 2) != null) { _cordendeventa = xlsData.GetCellValue(row, 2).ToString(); } else { xlsData.SetCellValue(row, 13, "Es necesario el número de orden"); _nerrorRow = 1; _nerror = 1; }
                        // Each required-field check that fails writes its message to column 13 and
                        // sets both flags. Later checks overwrite that cell, so when a row fails
                        // several checks only the last message is kept. The client must exist by
                        // razonsocial in the cliente table.
                        if (xlsData.GetCellValue(row, 3) != null) { _cCliente = xlsData.GetCellValue(row, 3).ToString(); Sentencia = "select cliente from cliente where razonsocial ='" + SqlTexto(_cCliente.Trim()) + "'"; DataSet dsBuscaIDCLie = BuscaInfo(oTrans, oConn); if (dsBuscaIDCLie.Tables[0].Rows.Count == 0) { xlsData.SetCellValue(row, 13, "No existe el cliente"); _nerrorRow = 1; _nerror = 1; } } else { xlsData.SetCellValue(row, 13, "Es necesario el cliente"); _nerrorRow = 1; _nerror = 1; }
                        if (xlsData.GetCellValue(row, 4) != null) { _cProducto = xlsData.GetCellValue(row, 4).ToString(); }
                        // The product key must exist in producto. A product whose pesokilogramos
                        // renders as the text "0.00" is rejected, because the comparison is on the
                        // string form, not on a number.
                        if (xlsData.GetCellValue(row, 5) != null) { _cClaveProducto = xlsData.GetCellValue(row, 5).ToString(); Sentencia = "select claveproducto,pesokilogramos from producto with(nolock) where claveproducto='" + SqlTexto(_cClaveProducto) + "'"; DataSet dsBuscaData1 = BuscaInfo(oTrans, oConn); if (dsBuscaData1.Tables[0].Rows.Count == 0) { xlsData.SetCellValue(row, 13, "No existe el producto"); _nerrorRow = 1; _nerror = 1; } else { if (dsBuscaData1.Tables[0].Rows[0]["pesokilogramos"].ToString() == "0.00") { xlsData.SetCellValue(row, 13, "El producto tiene el peso en 0 en catalogo"); _nerrorRow = 1; _nerror = 1; } } } else { xlsData.SetCellValue(row, 13, "Es necesario la clave de producto"); _nerrorRow = 1; _nerror = 1; }
                        if (xlsData.GetCellValue(row, 6) != null) { _cKg = xlsData.GetCellValue(row, 6).ToString(); } else { xlsData.SetCellValue(row, 13, "Es necesario los kg"); _nerrorRow = 1; _nerror = 1; }
                        if (xlsData.GetCellValue(row, 7) != null) { _cLote = xlsData.GetCellValue(row, 7).ToString(); } else { xlsData.SetCellValue(row, 13, "Es necesario el lote"); _nerrorRow = 1; _nerror = 1; }
                        if (xlsData.GetCellValue(row, 8) != null) { _cCustomer = xlsData.GetCellValue(row, 8).ToString(); } else { xlsData.SetCellValue(row, 13, "Es necesario el customer"); _nerrorRow = 1; _nerror = 1; }
                        if (xlsData.GetCellValue(row, 9) != null) { _cNoCajas = xlsData.GetCellValue(row, 9).ToString(); }
                        if (xlsData.GetCellValue(row, 10) != null) { _cKgPorCaja = xlsData.GetCellValue(row, 10).ToString(); }
                        // Only rows that passed every check are written. A failed row adds
                        // nothing, but _nerror already guarantees that the whole load will be
                        // rolled back.
                        if (_nerrorRow == 0)
                        {
                            // An open header for this client is one with status SALIDA and no
                            // id_incidencia yet. If such a header exists, the detail is attached
                            // to it instead of creating another.
                            Sentencia = "select id_importacion from importacioncab where imp_Delivery='" + SqlTexto(_cCliente.Trim()) + "' and id_incidencia is null and imp_status='SALIDA'";
                            DataSet dsBuscaIDGen = BuscaInfo(oTrans, oConn);
                            // Example: if row 7 for client X finds no open header, one is created
                            // below and returns maxId 15. If that header matches this query when
                            // row 8 for client X is read, row 8 goes under 15 through this branch.
                            if (dsBuscaIDGen.Tables[0].Rows.Count > 0)
                            {
                                //Inserta detalle
                                _cID_GEN = dsBuscaIDGen.Tables[0].Rows[0]["id_importacion"].ToString();
                                // Kilograms go through SqlNumero and are placed in the SQL
                                // unquoted. Boxes and kg per box are sent as quoted text, and they
                                // are empty strings when their cells are blank, because of the
                                // reset at the top of the loop.
                                Sentencia = "execute sp_importacionDetSalidas " + _cID_GEN + ",'" + SqlTexto(_cClaveProducto.Trim()) + "','" + SqlTexto(_cProducto.Trim()) + "'," + SqlNumero(_cKg) + ",'" + SqlTexto(_cLote) + "','" + SqlTexto(_cNoCajas) + "','" + SqlTexto(_cKgPorCaja) + "'";
                                DataSet dsDetSal = BuscaInfo(oTrans, oConn);
                                // The procedure reports its outcome in a result row. A missing row
                                // and a non-zero error column are both treated as a failed detail.
                                if (dsDetSal.Tables[0].Rows.Count > 0)
                                {
                                    if (dsDetSal.Tables[0].Rows[0]["error"].ToString().Trim() == "0")
                                    {
                                        xlsData.SetCellValue(row, 13, "Correcto");
                                    }
                                    else
                                    {
                                        xlsData.SetCellValue(row, 13, "No se Guardo el dato de detalle");
                                        _nerrorRow = 1;
                                        _nerror = 1;
                                    }
                                }
                                else
                                {
                                    xlsData.SetCellValue(row, 13, "No se Guardo el dato de detalle");
                                    _nerrorRow = 1;
                                    _nerror = 1;
                                }
                            }
                            else
                            {
                                // Crea cabecera
                                Sentencia = "execute sp_importacionCabSalidas '" + SqlTexto(_dFechadeentrega) + "','" + SqlTexto(_cordendeventa.Trim()) + "','" + SqlTexto(_cCliente) + "','" + SqlTexto(_cCustomer) + "','" + SqlTexto(nombreArchivo.Trim()) + "'";
                                // The header procedure receives the delivery date, order number,
                                // client, customer and upload file name. On success its maxId
                                // column is taken as the new header id for the detail insert.
                                DataSet dsCreaCab = BuscaInfo(oTrans, oConn);
                                if (dsCreaCab.Tables[0].Rows.Count > 0)
                                {
                                    if (dsCreaCab.Tables[0].Rows[0]["error"].ToString().Trim() == "0")
                                    {
                                        // The detail call that follows matches the one in the
                                        // reuse branch, except that the id is the one just
                                        // returned.
                                        _cID_Nuevo = dsCreaCab.Tables[0].Rows[0]["maxId"].ToString().Trim();
                                        //Inserta detalle
                                        Sentencia = "execute sp_importacionDetSalidas " + _cID_Nuevo + ",'" + SqlTexto(_cClaveProducto.Trim()) + "','" + SqlTexto(_cProducto.Trim()) + "'," + SqlNumero(_cKg) + ",'" + SqlTexto(_cLote) + "','" + SqlTexto(_cNoCajas) + "','" + SqlTexto(_cKgPorCaja) + "'";
                                        DataSet dsDetSal = BuscaInfo(oTrans, oConn);
                                        if (dsDetSal.Tables[0].Rows.Count > 0)
                                        {
                                            if (dsDetSal.Tables[0].Rows[0]["error"].ToString().Trim() == "0")
                                            {
                                                xlsData.SetCellValue(row, 13, "Correcto");
                                            }
                                            else
                                            {
                                                xlsData.SetCellValue(row, 13, "No se Guardo el dato de detalle");
                                                _nerrorRow = 1;
                                                _nerror = 1;
                                            }
                                        }
                                        else
                                        {
                                            xlsData.SetCellValue(row, 13, "No se Guardo el dato de detalle");
                                            _nerrorRow = 1;
                                            _nerror = 1;
                                        }
                                    }
                                    else
                                    {
                                        xlsData.SetCellValue(row, 13, "No se Guardo el dato de cabecera");
                                        _nerrorRow = 1;
                                        _nerror = 1;
                                    }
                                }
                                else
                                {
                                    xlsData.SetCellValue(row, 13, "No se Guardo el dato de cabecera");
                                    _nerrorRow = 1;
                                    _nerror = 1;
                                }
                            }
                        }
                    }
                    // Any row failure stops the load here, before the exit order is generated. The
                    // log copy keeps the column 13 messages and the rollback discards headers and
                    // details already inserted.
                    if (_nerror == 1) { xlsData.Save(@"c:\tmp\log_" + nombreArchivo); oTrans.Rollback(); oConn.Close(); return false; }
                    // Inserta Orden de Salida
                    Sentencia = "execute Sp_GenOrdensalidaImportacion " + SqlNumero(IDPersona);
                    // The exit order is generated from what this transaction inserted, keyed only
                    // by the person id. Its result row carries the error code and the
                    // ID_Incidencia that is reported as the ticket.
                    DataSet dsCreaSalida = BuscaInfo(oTrans, oConn);
                    if (dsCreaSalida.Tables[0].Rows.Count > 0)
                    {
                        if (dsCreaSalida.Tables[0].Rows[0]["error"].ToString() == "0")
                        {
                            // The outcome text goes into column 15 of the log copy, on rows 3 and
                            // 6, to the right of the data columns.
                            xlsData.SetCellValue(3, 15, "Se Generaron Orden de Salida");
                            xlsData.SetCellValue(6, 15, "Ticket: " + dsCreaSalida.Tables[0].Rows[0]["ID_Incidencia"].ToString());
                        }
                        else
                        {
                            xlsData.SetCellValue(3, 15, "No Generaron Orden de Salida");
                            _nerror = 1;
                        }
                    }
                    else
                    {
                        xlsData.SetCellValue(3, 15, "No Generaron Orden de Salida");
                        _nerror = 1;
                    }
                    // A failed order generation also rolls back all the headers and details from
                    // the loop.
                    if (_nerror == 1) { xlsData.Save(@"c:\tmp\log_" + nombreArchivo); oTrans.Rollback(); oConn.Close(); return false; }
                    xlsData.Save(@"c:\tmp\log_" + nombreArchivo);
                    // The log copy is saved before the commit. If saving it throws, the catch
                    // block rolls back instead.
                    oTrans.Commit();
                    oConn.Close();
                    ShowMessage("Archivo procesado", oPagina);
                }
                catch (Exception ex)
                {
                    // After this rollback the transaction no longer has a connection, so the check
                    // in finally skips a second rollback.
                    oTrans.Rollback();
                    oConn.Close();
                    bitacora(nombreArchivo, "NO se realizo la carga del archivo por " + ex.Message + "\\nLinea" + _linea.ToString());
                    return false;
                }
                finally
                {
                    // A committed or rolled-back SqlTransaction reports a null Connection. This
                    // rollback therefore runs only on paths that left it pending, such as the
                    // header-format returns.
                    if (oTrans.Connection != null) { oTrans.Rollback(); }
                    oConn.Close();
                }
            }
            else
            {
                // With no file uploaded, the transaction is discarded unused, and the method falls
                // through to return true.
                oTrans.Rollback();
                oConn.Close();
            }
            return true;
        }
        /// <summary>
        /// Loads minimum and maximum stock levels per part from a sheet, writes each row through
        /// sp_ImpMaximoMinimo, then applies them with sp_ImpActualizaMaximoMinimo. It follows the
        /// same pattern of transaction, log copy and return value as GenSalidaQuabeza.
        /// </summary>
        public bool MaximoMinimo(string Server_MapPath, string IDPersona, System.Web.UI.WebControls.FileUpload fuLEnt, System.Web.UI.Page oPagina, string Entidad, ref string Error, bool bAfectaInventario, Int32 id_entidad)
        {
            string rutaTemporal = @"c:\tmp\";
            //Datos Importacion Cab
            string _cClaveProducto = "";
            string _cGrupo = "";
            string _cDescripcion = "";
            string _cMinimo = "";
            string _cMaximo = "";
            //Datos Temporales
            int NumEntradas = 0;
            int _nNOError = 0;
            int _nerrorCarga = 0;
            int _linea = 0;
            int _nerrorRow = 0;
            int _nerror = 0;
            int _nError = 0;

            // The connection string is built the same way as in GenSalidaQuabeza, and one
            // transaction covers both procedure steps.
            this.str_cnx = @"server='" + Servidor.Trim() + @"'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + DataBase.Trim() + @"'";
            System.Data.IDbConnection oConn = new System.Data.SqlClient.SqlConnection(str_cnx);
            oConn.Open();
            System.Data.IDbTransaction oTrans = oConn.BeginTransaction();

            //Abriendo el archivo
            if (fuLEnt.HasFile)
            {
                string nombreArchivo = fuLEnt.FileName;
                rutaTemporal = rutaTemporal + nombreArchivo;
                fuLEnt.SaveAs(rutaTemporal);
                FlexCel.XlsAdapter.XlsFile xlsData = new FlexCel.XlsAdapter.XlsFile(true);
                /// Abrir Archivo Excell
                try
                {
                    xlsData.Open(@"c:\tmp\" + nombreArchivo);
                    // Here the header labels sit in row 1, columns 1 to 5, and must match exactly,
                    // accents included. Each failure names its column, and the pending transaction
                    // is again left for the finally block.
                    if (xlsData.GetCellValue(1, 1).ToString().Trim() != "N° DE PARTE")
                    {
                        ShowMessage("Archivo con formato incorrecto en la columna 1", oPagina);
                        return false;
                    }
                    if (xlsData.GetCellValue(1, 2).ToString().Trim() != "GRUPO")
                    {
                        ShowMessage("Archivo con formato incorrecto en la columna 2", oPagina);
                        return false;
                    }
                    if (xlsData.GetCellValue(1, 3).ToString().Trim() != "DESCRIPCIÓN")
                    {
                        ShowMessage("Archivo con formato incorrecto en la columna 3", oPagina);
                        return false;
                    }
                    if (xlsData.GetCellValue(1, 4).ToString().Trim() != "MÍNIMO")
                    {
                        ShowMessage("Archivo con formato incorrecto en la columna 4", oPagina);
                        return false;
                    }
                    if (xlsData.GetCellValue(1, 5).ToString().Trim() != "MÁXIMO")
                    {
                        ShowMessage("Archivo con formato incorrecto en la columna 5", oPagina);
                        return false;
                    }
                    // Data starts on row 2. Statuses go into column 7, each prefixed with a space.
                    for (int rowI = 2; rowI <= xlsData.RowCount; rowI++)
                    {
                        _nError = 0;
                        // An empty part-number cell ends the data, so the else branch for column 1
                        // below is reached only through this check.
                        if (xlsData.GetCellValue(rowI, 1) == null) { break; }
                        //Trae datos de excel
                        if (xlsData.GetCellValue(rowI, 1) != null) { _cClaveProducto = xlsData.GetCellValue(rowI, 1).ToString(); } else { xlsData.SetCellValue(rowI, 7, " Es necesario la claveproducto"); _nError = 1; }
                        if (xlsData.GetCellValue(rowI, 2) != null) { _cGrupo = xlsData.GetCellValue(rowI, 2).ToString(); } else { xlsData.SetCellValue(rowI, 7, " Es necesario el grupo"); _nError = 1; }
                        if (xlsData.GetCellValue(rowI, 3) != null) { _cDescripcion = xlsData.GetCellValue(rowI, 3).ToString(); }
                        if (xlsData.GetCellValue(rowI, 4) != null) { _cMinimo = xlsData.GetCellValue(rowI, 4).ToString(); } else { xlsData.SetCellValue(rowI, 7, " Es necesario el minimo"); _nError = 1; }
                        if (xlsData.GetCellValue(rowI, 5) != null) { _cMaximo = xlsData.GetCellValue(rowI, 5).ToString(); } else { xlsData.SetCellValue(rowI, 7, " Es necesario el maximo"); _nError = 1; }

                        // A row that is missing a required field gets its message but sets only
                        // _nError. It is skipped without blocking the commit, unlike a failure of
                        // the stored procedure.
                        if (_nError == 0)
                        {
                            // The upload file name is sent with every row and is later the only
                            // argument of the update step, so it ties that step to the rows
                            // written here. Minimum and maximum go through SqlNumero and are
                            // placed unquoted.
                            Sentencia = "execute sp_ImpMaximoMinimo '" + SqlTexto(_cClaveProducto.Trim()) + "','" + SqlTexto(_cGrupo) + "','" + SqlTexto(_cDescripcion.Trim()) + "'," + SqlNumero(_cMinimo) + "," + SqlNumero(_cMaximo) + ",'" + SqlTexto(nombreArchivo.Trim()) + "'";
                            DataSet dsExeSp = BuscaInfo(oTrans, oConn);
                            if (dsExeSp.Tables[0].Rows.Count > 0)
                            {
                                if (dsExeSp.Tables[0].Rows[0]["error"].ToString().Trim() == "0")
                                {
                                    xlsData.SetCellValue(rowI, 7, " Datos Guardados");
                                }
                                else
                                {
                                    xlsData.SetCellValue(rowI, 7, " Datos No Guardados");
                                    // _nerrorCarga is cleared only at declaration, so one failed
                                    // row is enough to roll back the whole sheet after the loop
                                    // ends.
                                    _nerrorCarga = 1;
                                }
                            }
                            else
                            {
                                xlsData.SetCellValue(rowI, 7, " Datos No Guardados");
                                _nerrorCarga = 1;
                            }
                        }
                    }
                    // A failed write stops the load before the update step, and the log copy shows
                    // which rows were saved and which were not.
                    if (_nerrorCarga == 1)
                    {
                        xlsData.Save(@"c:\tmp\log_" + nombreArchivo);
                        oTrans.Rollback();
                        oConn.Close();
                        return false;
                    }

                    // The update step runs once per file, after every row has been written, and
                    // its single result row decides between commit and rollback.
                    Sentencia = "execute sp_ImpActualizaMaximoMinimo '" + SqlTexto(nombreArchivo.Trim()) + "'";
                    DataSet dsExeSp1 = BuscaInfo(oTrans, oConn);
                    if (dsExeSp1.Tables[0].Rows.Count > 0)
                    {
                        // Success or failure text is written into row 6, column 1 of the log copy
                        // before it is saved, on each of the three outcomes.
                        if (dsExeSp1.Tables[0].Rows[0]["error"].ToString().Trim() == "0")
                        {
                            xlsData.SetCellValue(6, 1, "Se Actualizaron los Productos");
                            xlsData.Save(@"c:\tmp\log_" + nombreArchivo);
                            // After the commit the method leaves the try block and returns true.
                            // The finally block sees a null Connection and only closes.
                            oTrans.Commit();
                            oConn.Close();
                        }
                        else
                        {
                            xlsData.SetCellValue(6, 1, "No Se Actualizaron los Productos");
                            xlsData.Save(@"c:\tmp\log_" + nombreArchivo);
                            oTrans.Rollback();
                            oConn.Close();
                            return false;
                        }
                    }
                    else
                    {
                        xlsData.SetCellValue(6, 1, "No Se Actualizaron los Productos");
                        xlsData.Save(@"c:\tmp\log_" + nombreArchivo);
                        oTrans.Rollback();
                        oConn.Close();
                        return false;
                    }

                }
                catch (Exception ex)
                {
                    // The exception message is logged with the file name, and no message is shown
                    // on the page.
                    oTrans.Rollback();
                    oConn.Close();
                    bitacora(nombreArchivo, "NO se realizo la carga del archivo por " + ex.Message + "\\nLinea" + _nNOError.ToString());
                    return false;
                }
                finally
                {
                    // This mirrors GenSalidaQuabeza: the rollback runs only when the transaction
                    // is still pending, as after the header-format returns.
                    if (oTrans.Connection != null) { oTrans.Rollback(); }
                    oConn.Close();
                }
            }
            else
            {
                oTrans.Rollback();
                oConn.Close();
            }
            // This is reached after a commit, or when no file was uploaded and nothing was
            // written.
            return true;
        }

    }
}
