/*
 * Three bulk Excel loaders follow one pattern. Each opens a SQL Server connection and transaction,
 * saves the upload to c:\tmp, reads rows with FlexCel and runs per-row statements by assigning
 * Sentencia before calling BuscaInfo or Ejecuta, then commits or rolls back the whole file at
 * once. GuardaInventarioCliente inserts raw rows into FH_Inventario_Cliente and stops at the first
 * insert that affects no row. GuardaManifiesto and GuardaSalidaMasiva validate every row and write
 * messages into a status column. They create one header per run of consecutive rows sharing a
 * client or reference plus one detail per row, and save a log_ copy whether they commit or roll
 * back. EscapaLiteralSql doubles single quotes inside the SQL literals they build.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SylaLio
{
    public partial class clsPersLorraVio
    {
        /// <summary>
        /// Returns true only after every row from row 3 has been inserted and committed. With no
        /// upload it rolls back, shows "Debe especificarse un archivo" and returns false.
        /// </summary>
        public Boolean GuardaInventarioCliente(string Server_MapPath, string IDPersona, FileUpload fuLEnt, Page oPagina, string Entidad)
        {
            // The upload is saved here under its client-supplied file name and reopened from the
            // same path.
            string strDirectory = "c:\\tmp\\";

            string sCodigoCliente = "";
            string sDescrip = "";
            string sClaveProducto = "";
            string sDescripProducto = "";
            string sFolio= "";
            string sFax = "";
            string sFavor= "";
            string sCartaPorte = "";
            string sClaveProducto2 = "", str = "";
            string sClaseProducto = "";
            string sLote = "";
            string sNumSerie = "";
            string sDocNumero = "";
            string sNotas = "";
            string sUsuario = "";
            string sAplicacion = "";
            string sZona = "";
            string sLocalizacion = "";
            string sCantidadIngresada = "";
            string sUbicacion = "";
            string sKilos = "";
            int iRowId = 0, irow = 0, err = 0;


            // The connection string is built from Servidor, DataBase and the
            // UsuarioBaseDatos/ContrasenaBaseDatos appSettings keys and stored in the shared
            // str_cnx field, the same way in all three loaders.
            str_cnx = "server='" + Servidor.Trim() +
                   "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + DataBase.Trim() + "'";

            System.Data.IDbConnection oDataConnection = new System.Data.SqlClient.SqlConnection(str_cnx);
            oDataConnection.Open();
            // The transaction spans the whole file, so a failure on any row undoes the rows
            // already inserted.
            System.Data.IDbTransaction oDataTransaction = oDataConnection.BeginTransaction();

            if (fuLEnt.HasFile)
            {
                string strFileName = fuLEnt.FileName;
                strDirectory += strFileName;
                fuLEnt.SaveAs(strDirectory);

                FlexCel.XlsAdapter.XlsFile xls = new FlexCel.XlsAdapter.XlsFile(true);
                try
                {
                    xls.Open("c:\\tmp\\" + strFileName);

                    err = 1;
                    {
                        // There is no blank-row stop here. Every row up to RowCount is read, and
                        // an empty cell in column 2, 4 or 10 makes ToString throw, which the catch
                        // turns into a full rollback.
                        for (int i = 3; i <= xls.RowCount; i++)
                        {
                            sClaveProducto = xls.GetCellValue(i, 2).ToString();
                            sKilos = xls.GetCellValue(i, 4).ToString();
                            sUbicacion= xls.GetCellValue(i, 10).ToString(); 
                            // err holds the current sheet row so the bitacora message in the catch
                            // can report where the load stopped.
                            err = i;

                            // Each row inserts product key (column 2), kilos (column 4) and
                            // location (column 10) as quoted text, followed by the server time and
                            // the file name, without listing target columns. The table's column
                            // order therefore has to match these five values.
                            Sentencia = "insert into Fh_Avaya..FH_Inventario_Cliente values('" + EscapaLiteralSql(sClaveProducto) + "','" + 
                            EscapaLiteralSql(sKilos) + "','" + EscapaLiteralSql(sUbicacion) + "',getdate(),'" + EscapaLiteralSql(strFileName) + "')";

                            // Ejecuta's return value is compared with 0 to detect a row that was
                            // not inserted; the first such row aborts the whole file.
                            irow = Ejecuta(oDataConnection, oDataTransaction);

                            if (irow == 0)
                            {
                                err = 16;
                                ShowMessage("No se pudo generar el archivo en la linea " + i.ToString(), oPagina);
                                oDataTransaction.Rollback();
                                oDataConnection.Close();
                                return false;
                            }

                        }
                        // The commit and close happen inside the try, so "Archivo procesado" is
                        // shown only after a successful commit.
                        oDataTransaction.Commit();
                        oDataConnection.Close();
                    }
                }
                catch (Exception md_exc)
                {
                    // On any exception the work so far is rolled back and the message is logged
                    // through bitacora with the file name instead of being shown on the page.
                    oDataTransaction.Rollback();
                    oDataConnection.Close();
                    bitacora(strFileName, "NO se realizo la carga del archivo por " + md_exc.Message + "\\nLinea" + err.ToString());
                    return false;
                }

                ShowMessage("Archivo procesado", oPagina);
                return true;
            }
            else
            { 
                oDataTransaction.Rollback();
                oDataConnection.Close();
                ShowMessage("Debe especificarse un archivo", oPagina);
                return false;
            }
        }

        /// <summary>
        /// The sheet must have "Operador" in A1. Rows from row 2 are read until column 1 is empty.
        /// Consecutive valid rows with the same client share one manifest header created by
        /// sp_webCargaManifiesto, and each row attaches its order through
        /// sp_WebManifiestoAsignaDet. Returns false when any row failed or an exception occurred,
        /// in both cases after rolling back.
        /// </summary>
        public Boolean GuardaManifiesto(string Server_MapPath, string IDPersona, FileUpload fuLEnt, Page oPagina,
            string Entidad, ref string Error, Boolean bAfectaInventario, int id_entidad)
        {
            string strDirectory = "c:\\tmp\\";

            string sCodigoCliente = "";
            string sDescrip = "";
            string sClaveProducto = "";
            string sFolio = "";
            string sFax = "";
            string sFavor = "";
            string sCartaPorte = "";
            string sClaveProducto2 = "", str = "";
            string sClaseProducto = "";
            string sLote = "";
            string sNumSerie = "";
            string sDocNumero = "";
            string sNotas = "";
            string sUsuario = "";
            string sAplicacion = "";
            string sZona = "";
            string sLocalizacion = "";
            string sCantidadIngresada = "";
            string sOperador = "", sPlaca = "", sMoviles = "", sNombresVisita = "", sLocalizador = "", sRuta = "", sObservaciones = "", sPedido = "",
                sfactura = "", sEmpresa = "", sCliente = "", destino = "";
            string sKilos = "", sBultos = "", sPriority = "", sLieNum_Ek = "", sNotas_lnum = "", sPedidoInc = "", sAux = "";
            int iRowId = 0, veces_cliente = 0, veces_pedido = 0, 
                irow = 0, ieki = 0, itarima = 0, err = 0;

            string sOperadorAnt = "";
            str_cnx = "server='" + Servidor.Trim() +
                   "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + DataBase.Trim() + "'";


            System.Data.IDbConnection oDataConnection = new System.Data.SqlClient.SqlConnection(str_cnx);
            oDataConnection.Open();
            System.Data.IDbTransaction oDataTransaction = oDataConnection.BeginTransaction();

            if (fuLEnt.HasFile)
            {
                string strFileName = fuLEnt.FileName;
                strDirectory += strFileName;
                fuLEnt.SaveAs(strDirectory);

                FlexCel.XlsAdapter.XlsFile xls = new FlexCel.XlsAdapter.XlsFile(true);
                try
                {
                    xls.Open("c:\\tmp\\" + strFileName);

                    err = 1;
                    // An empty A1 makes ToString throw and is handled by the catch, not by this
                    // format check.
                    if (xls.GetCellValue(1, 1).ToString() != "Operador")
                    {
                        oDataTransaction.Rollback();
                        oDataConnection.Close();
                        ShowMessage("Archivo con formato incorrecto", oPagina);
                        return false;
                    }

                    // error marks the whole file as failed, while esError below marks only the
                    // current row. Rows keep being processed after a failure so every problem gets
                    // written to the log copy.
                    int error = 0;
                    {
                        for (int i = 2; i <= xls.RowCount; i++)
                        {
                            int esError = 0;
                            // The first row with an empty column 1 ends the data.
                            if (xls.GetCellValue(i, 1) == null)
                                break;
                            if (xls.GetCellValue(i, 1) != null)
                                sOperador = xls.GetCellValue(i, 1).ToString();

                            if (xls.GetCellValue(i, 2) != null)
                                sPlaca = xls.GetCellValue(i, 2).ToString();
                            else
                                sPlaca = "";

                            if (xls.GetCellValue(i, 3) != null)
                                sMoviles = xls.GetCellValue(i, 3).ToString();
                            else
                                sMoviles = "";

                            if (xls.GetCellValue(i, 4) != null)
                            {
                                // A non-numeric folio in column 4 fails the row with a message in
                                // column 21. An empty folio is accepted as "".
                                if (IsNumeric(xls.GetCellValue(i, 4).ToString()))
                                {
                                    sFolio = xls.GetCellValue(i, 4).ToString();
                                }
                                else
                                {
                                    xls.SetCellValue(i, 21, "Es numerico el campo no acepta letras ni signos");
                                    error = 1;
                                    esError = 1;

                                }
                            }
                            else
                                sFolio = "";
                            if (xls.GetCellValue(i, 5) != null)
                            {
                                sCliente = xls.GetCellValue(i, 5).ToString(); 

                            }
                            else
                                sCliente = "" ;
                            if (xls.GetCellValue(i, 6) != null)
                                destino = xls.GetCellValue(i, 6).ToString();
                            else
                                destino = "";

                            // Optional columns such as 7, 8 and 10 to 15 are only assigned when
                            // non-empty, so an empty cell keeps the value read from an earlier
                            // row.
                            if (xls.GetCellValue(i, 7) != null)
                                sZona = xls.GetCellValue(i, 7).ToString();

                            if (xls.GetCellValue(i, 8) != null)
                                sLocalizador = xls.GetCellValue(i, 8).ToString();

                            // Columns 9 and 16 are required. A missing one writes its message to
                            // column 21 and skips the database calls for this row.
                            if (xls.GetCellValue(i, 9) != null)
                                sRuta = xls.GetCellValue(i, 9).ToString();
                            else
                            {
                                xls.SetCellValue(i, 21, "Es necesario la num de asesora");
                                error = 1;
                                esError = 1;

                            }

                            if (xls.GetCellValue(i, 10) != null)
                                sObservaciones = xls.GetCellValue(i, 10).ToString();


                            if (xls.GetCellValue(i, 11) != null)
                                sEmpresa = xls.GetCellValue(i, 11).ToString();

                            if (xls.GetCellValue(i, 12) != null)
                                sfactura = xls.GetCellValue(i, 12).ToString();

                            if (xls.GetCellValue(i, 13) != null)
                                sCartaPorte = xls.GetCellValue(i, 13).ToString();

                            if (xls.GetCellValue(i, 14) != null)
                                sKilos = xls.GetCellValue(i, 14).ToString();

                            if (xls.GetCellValue(i, 15) != null)
                                sBultos = xls.GetCellValue(i, 15).ToString();

                            if (xls.GetCellValue(i, 16) != null)
                                sPedido = xls.GetCellValue(i, 16).ToString();
                            else
                            {
                                xls.SetCellValue(i, 21, "Es necesario la num de pedido");
                                error = 1;
                                esError = 1;

                            }
                            if (xls.GetCellValue(i, 17) != null)
                                sPriority = xls.GetCellValue(i, 17).ToString();

                            if (xls.GetCellValue(i, 18) != null)
                                sLieNum_Ek = xls.GetCellValue(i, 18).ToString();

                            if (xls.GetCellValue(i, 19) != null)
                                sNotas_lnum = xls.GetCellValue(i, 19).ToString();

                            // Only rows that passed every check reach the database. Column 22 then
                            // receives the outcome of the header and detail calls, separate from
                            // the validation messages in column 21.
                            if (esError == 0)
                            {
                                // sAux holds the client of the last valid row. A header is created
                                // only when the client changes, so clients X, X, Y in three valid
                                // rows produce headers on the first and third rows and details on
                                // all three.
                                if(sAux.Trim() != sCliente.Trim() ){
                                Sentencia = "execute fhl..sp_webCargaManifiesto " + IDPersona + ",'" + EscapaLiteralSql(sOperador.Trim()) + "','" + EscapaLiteralSql(sPlaca.Trim()) + 
                                    "','" + EscapaLiteralSql(sMoviles.Trim()) + "','" + EscapaLiteralSql(sFolio.Trim()) + "','" + EscapaLiteralSql(sCliente.Trim()) + "','" + EscapaLiteralSql(destino) + 
                                    "','" + EscapaLiteralSql(sRuta) + "','" + EscapaLiteralSql(sPedido.Trim()) +"'";


                                DataSet oDataSetLoad = BuscaInfo(oDataTransaction, oDataConnection);
                                if (oDataSetLoad.Tables[0].Rows.Count > 0)
                                {

                                    // The "manifiesto" value returned by the header procedure is
                                    // kept in sPedidoInc and reused for the detail calls of later
                                    // rows with the same client. "0" means the header was not
                                    // created.
                                    sPedidoInc = oDataSetLoad.Tables[0].Rows[0]["manifiesto"].ToString();
                                    veces_cliente++;
                                    if (sPedidoInc != "0")
                                    {
                                        Sentencia = "execute fhl..sp_WebManifiestoAsignaDet " + sPedidoInc + ",'" + EscapaLiteralSql(sPedido) + "',2695";
                                        DataSet oDataSet2 = BuscaInfo(oDataTransaction, oDataConnection);

                                        if (oDataSet2.Tables[0].Rows.Count > 0)
                                        {

                                            if (oDataSet2.Tables[0].Rows[0]["error"].ToString() != "0")
                                            {
                                                // An "error" value of "2" means the order was not
                                                // found, and any other non-zero value is reported as
                                                // a generic detail failure. Both mark the file as
                                                // failed.
                                                if(oDataSet2.Tables[0].Rows[0]["error"].ToString() == "2"){
                                                 error = 1;
                                                xls.SetCellValue(i, 22, "No encontro el pedido");

                                                    
                                                }
                                                else{
                                                 error = 1;
                                                xls.SetCellValue(i, 22, "Hubo un error en generar el detalle");

                                                    
                                                }
                                                }
                                            else
                                            {

                                                xls.SetCellValue(i, 22, "Se genero el detalle");

                                            }
                                        }
                                    }
                                    else
                                    {
                                        error = 1;
                                        xls.SetCellValue(i, 22, "Hubo un error en generar la cab");

                                    }
                                }
                                }
                                else { 
                                // When the client matches the previous valid row, no header call
                                // is made. The detail is attached to the manifest id kept from
                                // that earlier row.
                                Sentencia = "execute fhl..sp_WebManifiestoAsignaDet " + sPedidoInc + ",'" + EscapaLiteralSql(sPedido) + "',2695";
                                DataSet oDataSet2 = BuscaInfo(oDataTransaction, oDataConnection);

                                if (oDataSet2.Tables[0].Rows.Count > 0)
                                {

                                    if (oDataSet2.Tables[0].Rows[0]["error"].ToString() != "0")
                                    {
                                        if(oDataSet2.Tables[0].Rows[0]["error"].ToString() == "2"){
                                                 error = 1;
                                                xls.SetCellValue(i, 22, "No encontro el pedido");

                                                    
                                                }
                                                else{
                                                 error = 1;
                                                xls.SetCellValue(i, 22, "Hubo un error en generar el detalle");

                                                    
                                                }
                                    }
                                    else
                                    {

                                        xls.SetCellValue(i, 22, "Se genero el detalle");

                                    }
                                }
                                }
                                // sAux is updated only for rows that reached the database, so a
                                // failed row between two rows of the same client does not start a
                                // new header.
                                sAux = sCliente;
                            }
                        }
                        // The log copy is saved before the rollback or commit, so it carries the
                        // column 21 and 22 messages in both outcomes. The failure path returns
                        // false without a page message.
                        if (error == 1)
                        {
                            xls.Save("c:\\tmp\\log_" + strFileName);
                            oDataTransaction.Rollback();
                            oDataConnection.Close();
                            return false;
                        }
                        else
                        {
                            xls.Save("c:\\tmp\\log_" + strFileName);
                            oDataTransaction.Commit();
                            oDataConnection.Close();
                            ShowMessage("Archivo procesado", oPagina);
                        }
                    }
                }
                catch (Exception md_exc)
                {
                    oDataTransaction.Rollback();
                    oDataConnection.Close();
                    bitacora(strFileName, "NO se realizo la carga del archivo por " + md_exc.Message + "\\nLinea" + err.ToString());
                    return false;
                }
            }
            else
            {
                oDataTransaction.Rollback();
                oDataConnection.Close();
                ShowMessage("Debe especificarse un archivo", oPagina);
                return false;
            }

            return true;
        }


        /// <summary>
        /// The sheet must have "Almacen" in C1. Rows from row 2 run until column 3 is empty. Each
        /// row's warehouse, client, location and product are checked against the Entidad database.
        /// Consecutive rows sharing a reference get one incidence and one outbound order header,
        /// and each row adds a detail line and reserves its quantity. Column 1 carries each row's
        /// status, and column 2 gets the incidence number on success.
        /// </summary>
        public Boolean GuardaSalidaMasiva(string Server_MapPath, string IDPersona, FileUpload fuLEnt, Page oPagina,
            string Entidad, ref string Error, Boolean bAfectaInventario, int id_entidad)
        {
            string strDirectory = "c:\\tmp\\";

            string sCodigoCliente = "";
            string sDescrip = "";
            string sClaveProducto = "";
            string sNumSerie = "";
            string sFecha = "";
            string sFax = "";
            string sFavor = "";
            string sCartaPorte = "";
            string sClaveProducto2 = "", str = "";
            string sNoOrden = "";
            string sLote = "";
            string sNumSerie2 = "";
            string sDocNumero = "";
            string sNotas = "";
            string sUsuario = "";
            string sAplicacion = "";
            string sZona = "";
            string sLocalizacion = "", sWebcargamasivasalidas = "", costoExtraordinario="";
            string sCantidad = "", sMensaje = "", sMalo = "", sBueno = "",
                lote_producto = "", sclaveproducto = "", clavedocumento = "";
            string sAlmacenEntrada = "", sReferencia = "", sCliente = "", sFechaEntrega = "", sProducto = "", sCantidadEntrega = "", sIncidencia = "";
            string sUbicacion = "";
            string sAlmacen = "", id_cliente = "", sCDocumento = "", sOrdenSalida = "", sOrdenSalidaDet = "";
            int iRowId = 0, iNoOrden = 0, err = 0, enc = 0, cliente = 0, icontador = 0,
                gen_incidencia = 0, gen_salida = 0, localizacion = 0, err_detalle = 0;

            str_cnx = "server='" + Servidor.Trim() +
                   "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + DataBase.Trim() + "'";

            System.Data.IDbConnection oDataConnection = new System.Data.SqlClient.SqlConnection(str_cnx);
            oDataConnection.Open();
            System.Data.IDbTransaction oDataTransaction = oDataConnection.BeginTransaction();

            if (fuLEnt.HasFile)
            {
                string strFileName = fuLEnt.FileName;
                strDirectory += strFileName;
                fuLEnt.SaveAs(strDirectory);

                FlexCel.XlsAdapter.XlsFile xls = new FlexCel.XlsAdapter.XlsFile(true);
                try
                {
                    xls.Open("c:\\tmp\\" + strFileName);

                    err = 1;
                    // Column C is the warehouse column in the data rows, so this heading check and
                    // the blank-row stop below both use column 3.
                    if (xls.GetCellValue(1, 3).ToString() != "Almacen")
                    {
                        oDataTransaction.Rollback();
                        oDataConnection.Close();
                        ShowMessage("Archivo con formato incorrecto", oPagina);
                        return false;
                    }
                    {
                        int error = 0;
                        // error fails the whole file, while esError skips only the current row.
                        // Processing continues after failures so the log copy lists every failing
                        // row.
                        for (int i = 2; i <= xls.RowCount; i++)
                        {
                            int esError = 0;
                            string sAuxiliar = "";
                            if (xls.GetCellValue(i, 3) == null)
                                break;
                            if (xls.GetCellValue(i, 3) != null)
                            {
                                sAlmacenEntrada = xls.GetCellValue(i, 3).ToString();
                                // The warehouse name must match an almacen description exactly
                                // after trimming, and the matching almacen id is later passed
                                // unquoted to the order procedures.
                                Sentencia = "select almacen from " + Entidad + "..almacen where descripcion='" + EscapaLiteralSql(sAlmacenEntrada.Trim()) +
                                    "'";
                                DataSet oDataSetLoad2 = BuscaInfo(oDataTransaction, oDataConnection);

                                if (oDataSetLoad2.Tables[0].Rows.Count > 0)
                                {
                                    sAlmacen = oDataSetLoad2.Tables[0].Rows[0]["almacen"].ToString();
                                }
                                else
                                {
                                    xls.SetCellValue(i, 1, "No Esta bien escrito el almacen");
                                    error = 1;
                                    esError = 1;
                                }
                            }
                            else
                            {
                                xls.SetCellValue(i, 1, "Es necesario el almacen");
                                error = 1;
                                esError = 1;
                            }
                            if (xls.GetCellValue(i, 4) != null)
                                sReferencia = xls.GetCellValue(i, 4).ToString();
                            else
                            {
                                xls.SetCellValue(i, 1, "Es necesario la referencia");
                                error = 1;
                                esError = 1;
                            }


                            if (xls.GetCellValue(i, 5) != null)
                            {
                                sCliente = xls.GetCellValue(i, 5).ToString();
                                // The client is matched on razonsocial, and its id is later
                                // inserted unquoted into the header call.
                                Sentencia = "Select cliente from " + Entidad + "..cliente where razonsocial='" + EscapaLiteralSql(sCliente.Trim())
                                  + "'";
                                DataSet oDataSetLoad = BuscaInfo(oDataTransaction, oDataConnection);

                                if (oDataSetLoad.Tables[0].Rows.Count > 0)
                                {
                                    id_cliente = oDataSetLoad.Tables[0].Rows[0]["cliente"].ToString();
                                }
                                else
                                {
                                    xls.SetCellValue(i, 1, "No esta bien escrito el cliente");
                                    error = 1;
                                    esError = 1;
                                }
                            }
                            else
                            {
                                xls.SetCellValue(i, 1, "Es necesario el cliente");
                                error = 1;
                                esError = 1;
                            }

                            if (xls.GetCellValue(i, 7) != null)
                            {
                                // Date cells arrive from FlexCel as doubles and are converted with
                                // FromOADate. Any other value is parsed as text with
                                // DateTime.Parse, which throws on unreadable text and sends the
                                // whole file to the catch.
                                DateTime fecha = xls.GetCellValue(i, 7) is double ? DateTime.FromOADate((double)xls.GetCellValue(i, 7)) : DateTime.Parse(xls.GetCellValue(i, 7).ToString());
                                // The delivery date is formatted as year, two-digit month and
                                // two-digit day, so month 3 becomes "03".
                                sFechaEntrega = fecha.Year.ToString() + fecha.Month.ToString().PadLeft(2, '0') + fecha.Day.ToString().PadLeft(2, '0');
                            }
                            else
                            {
                                xls.SetCellValue(i, 1, "Es necesario la fecha de entrega");
                                error = 1;
                                esError = 1;
                            }

                            if (xls.GetCellValue(i, 9) != null)
                                sProducto = xls.GetCellValue(i, 9).ToString();
                            else
                            {
                                xls.SetCellValue(i, 1, "Es necesario el producto");
                                error = 1;
                                esError = 1;
                            }

                            if (xls.GetCellValue(i, 10) != null)
                                sCantidadEntrega = xls.GetCellValue(i, 10).ToString();
                            else
                            {
                                xls.SetCellValue(i, 1, "Es necesario la cantidad");
                                error = 1;
                                esError = 1;
                            }
                            if (xls.GetCellValue(i, 11) != null)
                                sLote = xls.GetCellValue(i, 11).ToString();
                            else
                                sLote = "";

                            if (xls.GetCellValue(i, 12) != null)
                            {
                                sAuxiliar = xls.GetCellValue(i, 12).ToString().Trim();
                                // When column 12 holds a location, it must exist in the
                                // localizacion table. If not, the row is skipped with a message,
                                // and only error is set because the continue bypasses the esError
                                // check.
                                Sentencia = "select count(*) from " + Entidad + "..localizacion where localizacion='" + EscapaLiteralSql(sAuxiliar) + "'";

                                DataSet oDataSetLoadLocalizacion = BuscaInfo(oDataTransaction, oDataConnection);

                                if (Int32.Parse(oDataSetLoadLocalizacion.Tables[0].Rows[0][0].ToString()) == 0)
                                {
                                    xls.SetCellValue(i, 1, "La ubicacion no existe");
                                    error = 1;
                                    continue;
                                }
                                // sAuxiliar is re-read untrimmed after the existence check.
                                // Because it is declared inside the loop, it is "" on rows with no
                                // location.
                                sAuxiliar = xls.GetCellValue(i, 12).ToString();
                                }


                            if (esError == 0)
                            {
                                // sCDocumento is the reference of the last row that completed
                                // every step, so references R1, R1, R2 create a header for the
                                // first and third rows only. A row that fails leaves sCDocumento
                                // unchanged, so the next row with the same reference starts a new
                                // header.
                                if (sCDocumento.Trim() != sReferencia.Trim())
                                {
                                    // The incidence procedure's return value is captured in
                                    // @id_incidencia and selected back as column "incidencia". The
                                    // reference and warehouse id are passed with it.
                                    Sentencia = "declare @id_incidencia numeric;execute @id_incidencia=fh_gestion.dbo.Sp_IncidenciasGenera 'Genera',0,12," + id_entidad + ",'" + EscapaLiteralSql(sReferencia.Trim()) +"','Carga Salida Masiva',1,'"+sAlmacen+"';select @id_incidencia as incidencia";

                                    DataSet oDataSetLoad = BuscaInfo(oDataTransaction, oDataConnection);

                                    if (oDataSetLoad.Tables[0].Rows.Count > 0)
                                    {
                                        sIncidencia = oDataSetLoad.Tables[0].Rows[0]["incidencia"].ToString();
                                    }
                                    else
                                    {
                                        xls.SetCellValue(i, 1, "No Genero el ticket");
                                        error = 1;
                                        continue;
                                    }
                                    // The order header is created with the delivery date, client
                                    // id, the reference passed twice and the incidence and
                                    // warehouse ids. Its return value comes back as column
                                    // "ordensalida" and is used by every detail of this reference
                                    // group.
                                    Sentencia = " declare @OrdenSalida numeric;execute @OrdenSalida=" + Entidad + "..sp_webordensalidacabedit '',12,1,'" +
                                        sFechaEntrega + "',27," + id_cliente + ",0,'" + EscapaLiteralSql(sReferencia.Trim()) + "','" + EscapaLiteralSql(sReferencia.Trim()) + "','" +
                                        sDescrip.Trim() + "',0,1,0,1,0,0,'INSERT'," + sIncidencia + "," + sAlmacen +
                                        ";select @OrdenSalida as ordensalida";

                                    DataSet oDataSetLoad2 = BuscaInfo(oDataTransaction, oDataConnection);

                                    if (oDataSetLoad2.Tables[0].Rows.Count > 0)
                                    {
                                        sOrdenSalida = oDataSetLoad2.Tables[0].Rows[0]["ordensalida"].ToString();
                                    }
                                    else
                                    {
                                        xls.SetCellValue(i, 1, "No Genero la salida");
                                        error = 1;
                                        continue;
                                    }

                                }

                                // A lot is only checked when column 11 is filled. An empty "lote"
                                // value or no result row is reported as insufficient lot quantity
                                // and skips the row.
                                if (sLote.Trim() != "")
                                {
                                    Sentencia = "execute " + Entidad + "..sp_obtienelote '" + EscapaLiteralSql(sLote.Trim()) + "'";

                                    DataSet oDataSetLoad2 = BuscaInfo(oDataTransaction, oDataConnection);

                                    if (oDataSetLoad2.Tables[0].Rows.Count > 0)
                                    {
                                        if (oDataSetLoad2.Tables[0].Rows[0]["lote"].ToString() == "")
                                        {
                                            xls.SetCellValue(i, 1, "No encontro suficiente cantidad en el lote");
                                            error = 1;
                                            continue;
                                        }
                                        lote_producto = oDataSetLoad2.Tables[0].Rows[0]["lote"].ToString();
                                    }
                                    else
                                    {
                                        xls.SetCellValue(i, 1, "No encontro suficiente cantidad en el lote");
                                        error = 1;
                                        continue;
                                    }

                                }
                                // Column 9 was already required above, but a cell holding only
                                // spaces reaches this point, so the trimmed length is checked
                                // again.
                                if (sProducto.Trim().Length == 0)
                                {
                                    xls.SetCellValue(i, 1, "Debe proporcionar el producto");
                                    error = 1;
                                    continue;
                                }
                                // The product must exist by claveproducto before a detail line is
                                // created.
                                Sentencia = "select Count(*) from " + Entidad + "..producto where claveproducto='" + EscapaLiteralSql(sProducto) + "'";

                                DataSet oDataSetLoadp = BuscaInfo(oDataTransaction, oDataConnection);
                                if (Int32.Parse(oDataSetLoadp.Tables[0].Rows[0][0].ToString()) == 0)
                                {
                                    xls.SetCellValue(i, 1, "El producto no Existe");
                                    error = 1;
                                    continue;
                                    
                                } 
                                
                                // The detail is added to the current sOrdenSalida with the product
                                // and the quantity as quoted text. A returned "ordensalidadet" of
                                // "0" is treated as failure.
                                Sentencia = "declare @OrdenSalidadet numeric;execute @OrdenSalidadet=" + Entidad + "..Sp_WebOrdenSalidaDetEdit '" + sOrdenSalida +
                                    "','" + EscapaLiteralSql(sProducto.Trim()) + "','" + EscapaLiteralSql(sCantidadEntrega.Trim()) + "',1,27,'',0,0,0,'0',1;select @OrdenSalidadet as ordensalidadet";

                                DataSet oDataSetLoad3 = BuscaInfo(oDataTransaction, oDataConnection);
                                if (oDataSetLoad3.Tables[0].Rows.Count > 0)
                                {
                                    sOrdenSalidaDet = oDataSetLoad3.Tables[0].Rows[0]["ordensalidadet"].ToString();
                                    if (sOrdenSalidaDet == "0")
                                    {
                                        xls.SetCellValue(i, 1, "No Genero el Detalle de la salida");
                                        error = 1;
                                        continue;
                                    }
                                    
                                        // The reservation call takes lot, quantity, product,
                                        // warehouse and order. The location is appended as a sixth
                                        // argument only when the row supplied one in column 12.
                                        Sentencia = "execute " + Entidad + "..sp_apartaCargaSalidaMasiva '" + EscapaLiteralSql(sLote.Trim()) + "','" + EscapaLiteralSql(sCantidadEntrega) + "','" +
                                            EscapaLiteralSql(sProducto.Trim()) + "'," + sAlmacen + "," + sOrdenSalida + (sAuxiliar.Trim() != "" ? ",'" + EscapaLiteralSql(sAuxiliar) + "'" : "");
                                    
                                    DataSet oDataSetLoad4 = BuscaInfo(oDataTransaction, oDataConnection);
                                    if (oDataSetLoad4.Tables[0].Rows.Count > 0)
                                    {
                                        sMensaje = oDataSetLoad4.Tables[0].Rows[0]["error"].ToString();
                                        // Only the exact reply "Correcto" in the "error" column
                                        // counts as success. Any other reply is reported as not
                                        // enough quantity to reserve.
                                        if (sMensaje.Trim() == "Correcto")
                                        {
                                            xls.SetCellValue(i, 1, "Procesado");
                                            xls.SetCellValue(i, 2, sIncidencia);
                                        }
                                        else
                                        {
                                            xls.SetCellValue(i, 1, "No hay suficiente cantidad para apartar");
                                            error = 1;
                                            continue;
                                        }
                                    }
                                    else {
                                        xls.SetCellValue(i, 1, "hubo un error en apartar");
                                        error = 1;
                                        continue;
                                    }
                                }
                                else
                                {
                                    xls.SetCellValue(i, 1, "No Genero el Detalle de la salida");
                                    error = 1;
                                    continue;
                                }
                            }
                            else
                            {
                                continue;
                            }
                            // Reached only after the reservation succeeded, which is what lets the
                            // next row with the same reference reuse this header.
                            sCDocumento = sReferencia;

                        }
                        // A single failing row rolls back every header, detail and reservation
                        // from the file. The log copy is saved first in both branches so column 1
                        // shows each row's status.
                        if (error == 1)
                        {
                            xls.Save("c:\\tmp\\log_" + strFileName);
                            oDataTransaction.Rollback();
                            oDataConnection.Close();
                            return false;
                        }
                        else
                        {
                            xls.Save("c:\\tmp\\log_" + strFileName);
                            oDataTransaction.Commit();
                            oDataConnection.Close();

                            ShowMessage("Archivo procesado", oPagina);
                        }
                    }
                }
                catch (Exception md_exc)
                {
                    // err is still the value set before the rows were read, and it is reported
                    // with the exception message in the bitacora entry for this file.
                    oDataTransaction.Rollback();
                    oDataConnection.Close();
                    bitacora(strFileName, "NO se realizo la carga del archivo por " + md_exc.Message + "\\nLinea" + err.ToString());
                    return false;
                }
            }
            else
            {
                oDataTransaction.Rollback();
                oDataConnection.Close();
                ShowMessage("Debe especificarse un archivo", oPagina);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Doubles each single quote so a value can sit inside a quoted SQL literal, so "O'Brien"
        /// becomes "O''Brien". A null input returns null.
        /// </summary>
        private static string EscapaLiteralSql(string valor)
        {
            return valor == null ? null : valor.Replace("'", "''");
        }
    }
    
}
