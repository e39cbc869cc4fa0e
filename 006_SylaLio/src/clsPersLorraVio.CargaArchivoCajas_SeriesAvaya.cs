/*
 * Loads uploaded spreadsheets into SQL Server inside one transaction per load, and writes a
 * per-row status back into a log copy of each workbook. CargaArchivoCajas works on a connection
 * and transaction that the caller already opened. It checks the header row and whether the file
 * name was imported before, validates each box row, sends valid rows to a detail procedure, then
 * compares box totals with distribution order quantities before it commits or rolls back.
 * CargaSeriesAvaya opens its own connection and transaction, saves the upload, checks a header on
 * row 7, and sends every row to sp_ImportacionSAW. Both methods put query text in the shared
 * Sentencia field and then call BuscaInfo, so Sentencia has to be set just before each BuscaInfo
 * call.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls.WebParts;
using CK=FlexCel.Core;
using FlexCel.XlsAdapter;
using System.IO;
using FlexCel.Core;

namespace SylaLio
{
    public partial class clsPersLorraVio
    {
        /// <summary>
        /// Returns null as it is; otherwise doubles every apostrophe so the value can sit inside a
        /// single-quoted SQL literal, e.g. O'Neil becomes O''Neil.
        /// </summary>
        private static string LimpiaSql(string valor)
        {
            return valor == null ? valor : valor.Replace("'", "''");
        }

        /// <summary>
        /// The workbook is not saved here: it is opened by fuCarga.FileName from the temp folder.
        /// Header and duplicate failures roll back and close the connection; later failures roll
        /// back but leave the connection open. Errores "1" means the file name was already
        /// imported, and Errores "0" means some header rows had no detail, which are then returned
        /// in dsRef. The method returns true only after the commit branch.
        /// </summary>
        public bool CargaArchivoCajas(FileUpload fuCarga, string Cuenta, string ArchivoPedidos, IDbConnection odbConnection, IDbTransaction oTran, ref DataSet dsRef)
        {
            // Counts rows whose detail procedure returned "0".
            int processed = 0;
            // Holds the Total column of the last row read from dsTotal and is parsed as an int for
            // the final comparison; it stays "0" when no rows come back.
            string Total = "0";
            string CantidadCajaOD = "0";
            // Set to "1" when the detail procedure rejects any row, which later turns the whole
            // file into a rejection.
            string caja_existe = "0";
            // Running sum of odi_CantidadASN over every box listed in dsTotal.
            int sum_canasns = 0;
            int iEstatus = 0;
            DataSet dsDatosProc = new DataSet();

            // The upload's file name is used to open the workbook, detect earlier imports, tag
            // each detail row, rename the header record and name the log file.
            string lote = fuCarga.FileName;
            // Serves as both the row-failure flag and the return value. It is not cleared between
            // rows, so after the first failing row the later rows are still checked and annotated
            // but skip the stored procedure call.
            bool bRegreso = false;
            bool blnError = false;
            bool blnErrorCat = false;
            XlsFile xls = new XlsFile(true);
           
            //Abrimos nuestro archivo de Excel
            xls.Open(@"c:\tmp\" + lote);

            //validamos que el archivo contenga los encabezados 
            string[] headers = new string[]{"FECHAFACTURACION","TIPODOCUMENTO", "TIPODEORDEN", "CODIGOASESORA", "NOMBREASESORA",
            "DOCUMENTO", "ZONA", "SECCION", "NUMEROCAJA", "TIPODECAJA", "TOTUNIDADES", "CODIGOBARRAS"};

            // Compares row 1 with the expected names column by column; an empty or different cell
            // rolls back, closes the connection and returns false.
            for (int iZeta = 1; iZeta < headers.Length; iZeta++)
            {
                if (xls.GetCellValue(1, iZeta) != null)
                {
                    if (iZeta <= headers.Length)
                    {
                        if (xls.GetCellValue(1, iZeta).ToString().Trim() != headers[iZeta - 1].Trim())
                        {
                            xls.SetCellValue(1, 15, "El formato del archivo de cajas que intenta ingresar, no es correcto");
                            // Errores carries the message back to the caller.
                            Errores = "El formato del archivo de cajas que intenta ingresar, no es correcto";
                            blnErrorCat = true;
                            oTran.Rollback();
                            odbConnection.Close();
                            return false;
                        }
                    }
                }
                else
                {
                    xls.SetCellValue(1, 15, "El formato del archivo de cajas que intenta ingresar, no es correcto");
                    Errores = "El formato del archivo de cajas que intenta ingresar, no es correcto";
                    blnErrorCat = true;
                    oTran.Rollback();
                    odbConnection.Close();
                    return false;
                }
            }

            //---------------- Consultamos que no ingrese un archivo que ya existe en la Base de datos -------
            Sentencia = "SELECT * FROM " + Cuenta + "..ImportacionCab WITH(NOLOCK) WHERE imp_Archivo LIKE '%" + LimpiaSql(Path.GetFileName(lote)) + "%'";
            // The query above uses LIKE with wildcards on both sides, so any stored imp_Archivo
            // that contains this file name counts as an earlier import, e.g. "cajas.xlsx" matches
            // "ped.xlsx cajas.xlsx" written by the UPDATE near the end.
            DataSet dsExisteArchivo = this.BuscaInfo(oTran, odbConnection);
            if (dsExisteArchivo.Tables[0].Rows.Count > 0)
            {
                // A bare "1" rather than a message tells the caller that the file was already
                // loaded.
                Errores = "1";
                blnErrorCat = true;
                oTran.Rollback();
                odbConnection.Close();
                return false;
            }

            if (!blnErrorCat)
            {
                //Creamos una lista ("Colcecion") de objetos de la Clase Cajas.
                colCajas Cajas_ = new colCajas();

                // Any exception from reading, parsing or querying below lands in the catch at the
                // end, which rolls back and saves the log workbook.
                try
                {
                    //leemos las filas una por una empezando con la fila dos de nuestro excel,
                    //iniciamos en la fila dos porque la fila 1 solo contiene los encabezados.
                    for (int Renglon = 2; Renglon <= xls.RowCount; ++Renglon)
                    {
                        // A blank first column ends the read, so rows after it are ignored even
                        // when RowCount is larger.
                        if (xls.GetCellValue(Renglon, 1) == null) break;

                        
                            // One Cajas object is built per row and added to Cajas_ whether or not
                            // the row is valid, so Cajas_.Count equals the number of rows read.
                            Cajas Caj = new Cajas();
                            if (xls.GetCellValue(Renglon, 1) != null) { Caj.FechaFacturacion = xls.GetCellValue(Renglon, 1).ToString().Trim(); }
                            else Caj.FechaFacturacion = "";

                            if (xls.GetCellValue(Renglon, 2) != null) { Caj.TipoDocumento = xls.GetCellValue(Renglon, 2).ToString().Trim(); }
                            else Caj.TipoDocumento = "";

                            // Column 15 holds one note per row. Each failing check overwrites the
                            // one before, so only the last failure found for a row remains.
                            if (xls.GetCellValue(Renglon, 3) != null)
                            {
                                Caj.TipoOrden = xls.GetCellValue(Renglon, 3).ToString().Trim();
                                // Length limits are checked on trimmed text: TIPODEORDEN 20,
                                // CODIGOASESORA 10, DOCUMENTO 50, SECCION 4, TIPODECAJA 3, units
                                // 4, barcode 20.
                                if (Caj.TipoOrden.Length > 20)
                                {
                                    xls.SetCellValue(Renglon, 15, "NO PROCESADO, Porque el campo TIPODEORDEN solo acepta hasta 20 caracteres.");
                                    bRegreso = true;
                                }
                            }
                            else
                            {
                                xls.SetCellValue(Renglon, 15, "NO PROCESADO, Porque el campo TIPODEORDEN es requerido.");
                                bRegreso = true;
                            }

                            if (xls.GetCellValue(Renglon, 4) != null)
                            {
                                Caj.CodigoAsesora = xls.GetCellValue(Renglon, 4).ToString().Trim();
                                if (Caj.CodigoAsesora.Length > 10)
                                {
                                    xls.SetCellValue(Renglon, 15, "NO PROCESADO, Porque el campo CODIGOASESORA solo acepta hasta 10 caracteres.");
                                    bRegreso = true;
                                }
                            }
                            else
                            {
                                xls.SetCellValue(Renglon, 15, "NO PROCESADO, Porque el campo CODIGOASESORA es requerido.");
                                bRegreso = true;
                            }

                            if (xls.GetCellValue(Renglon, 5) != null) { Caj.NombreAsesora = xls.GetCellValue(Renglon, 5).ToString().Trim(); }
                            else
                            {
                                xls.SetCellValue(Renglon, 15, "NO PROCESADO, Porque el campo NOMBREASESORA es requerido.");
                                bRegreso = true;
                            }

                            if (xls.GetCellValue(Renglon, 6) != null)
                            {
                                Caj.Documento = xls.GetCellValue(Renglon, 6).ToString().Trim();
                                if (Caj.Documento.Length > 50)
                                {
                                    xls.SetCellValue(Renglon, 15, "NO PROCESADO, Porque el campo DOCUMENTO solo acepta hasta 50 caracteres.");
                                    bRegreso = true;
                                }
                            }
                            else
                            {
                                xls.SetCellValue(Renglon, 15, "NO PROCESADO, Porque el campo DOCUMENTO es requerido.");
                                bRegreso = true;
                            }
                            if (xls.GetCellValue(Renglon, 7) != null) { Caj.Zona = xls.GetCellValue(Renglon, 7).ToString().Trim(); }
                            else Caj.Zona = "";
                            if (xls.GetCellValue(Renglon, 8) != null)
                            {
                                Caj.Seccion = xls.GetCellValue(Renglon, 8).ToString().Trim();
                                if (Caj.Seccion.Length > 4)
                                {
                                    xls.SetCellValue(Renglon, 15, "NO PROCESADO, Porque el campo SECCION solo acepta hasta 4 caracteres.");
                                    bRegreso = true;
                                }
                            }
                            else
                            {
                                xls.SetCellValue(Renglon, 15, "NO PROCESADO, Porque el campo SECCION es requerido.");
                                bRegreso = true;
                            }
                            if (xls.GetCellValue(Renglon, 9) != null) { Caj.NumerodeCaja = xls.GetCellValue(Renglon, 9).ToString().Trim(); }
                            else
                            {
                                xls.SetCellValue(Renglon, 15, "NO PROCESADO, Porque el campo NUMERO_DE_CAJA es requerido.");
                                bRegreso = true;
                            }
                            if (xls.GetCellValue(Renglon, 10) != null)
                            {
                                Caj.TipodeCaja = xls.GetCellValue(Renglon, 10).ToString().Trim();
                                if (Caj.TipodeCaja.Length > 3)
                                {
                                    xls.SetCellValue(Renglon, 15, "NO PROCESADO, Porque el campo TIPODECAJA solo acepta hasta 3 caracteres.");
                                    bRegreso = true;
                                }
                            }
                            else
                            {
                                xls.SetCellValue(Renglon, 15, "NO PROCESADO, Porque el campo TIPODECAJA es requerido.");
                                bRegreso = true;
                            }


                            if (xls.GetCellValue(Renglon, 11) != null)
                            {
                                Caj.TotaldeUnidades = xls.GetCellValue(Renglon, 11).ToString().Trim();
                                if (Caj.TotaldeUnidades.Length > 4)
                                {
                                    xls.SetCellValue(Renglon, 15, "NO PROCESADO, Porque el campo TOTAL_DE_UNIDADES solo acepta hasta 4 caracteres.");
                                    bRegreso = true;
                                }
                                // Runs after the length check, so both checks can fire. "12a"
                                // passes length but fails the parse; "12345" parses but keeps the
                                // length note; "-5" passes both.
                                try { int.Parse(Caj.TotaldeUnidades); }
                                catch
                                {
                                    xls.SetCellValue(Renglon, 15, "NO PROCESADO, Porque el campo TOTAL_DE_UNIDADES solo acepta valores Númericos(Enteros).");
                                    bRegreso = true;
                                }
                            }
                            else
                            {
                                xls.SetCellValue(Renglon, 15, "NO PROCESADO, Porque el campo TOTAL_DE_UNIDADES es requerido.");
                                bRegreso = true;
                            }

                            if (xls.GetCellValue(Renglon, 12) != null)
                            {
                                // The barcode is not trimmed here, so surrounding spaces count
                                // toward the 20-character limit; it is trimmed only when the
                                // procedure call is built.
                                Caj.CodigodeBarras = xls.GetCellValue(Renglon, 12).ToString();
                                if (Caj.CodigodeBarras.Length > 20)
                                {
                                    xls.SetCellValue(Renglon, 15, "NO PROCESADO, Porque el campo CODIGO_DE_BARRAS solo acepta hasta 20 caracteres.");
                                    bRegreso = true;
                                }
                            }
                            else
                            {
                                xls.SetCellValue(Renglon, 15, "NO PROCESADO, Porque el campo CODIGO_DE_BARRAS es requerido.");
                                bRegreso = true;
                            }


                            // A row is sent only while no row so far has failed validation.
                            if (!bRegreso)
                            {
                                // Documento loses every uppercase "A", space and hyphen, e.g.
                                // "A-123 45" becomes "12345". Arguments follow in this order:
                                // document, advisor code, ArchivoPedidos, document type, barcode,
                                // box type, barcode, section, barcode, units, the Excel row
                                // number, order type and the file name.
                                Sentencia = "EXECUTE " + Cuenta + "..SP_DWebImportacionDet '" + 
                                    LimpiaSql(Caj.Documento.Replace("A","").Replace(" ", "").Replace("-", "").Trim()) + "','" +
                                    LimpiaSql(Caj.CodigoAsesora.Trim()) + "','";
                                // Apostrophes and acute accents are stripped from the barcode
                                // instead of doubled. Units and the row number go in unquoted as
                                // numbers.
                                Sentencia += LimpiaSql(ArchivoPedidos.Trim()) + "','" + 
                                    LimpiaSql(Caj.TipoDocumento.Trim()) + "','" + Caj.CodigodeBarras.Replace("'", "").Trim().Replace("´", "").Trim() + "','";
                                Sentencia += LimpiaSql(Caj.TipodeCaja.Trim()) + "','" + Caj.CodigodeBarras.Trim().Replace("'", "").Replace("´", "").Trim() +
                                    "','" + LimpiaSql(Caj.Seccion.Trim()) + "','";
                                Sentencia += Caj.CodigodeBarras.Replace("'", "").Replace("´", "").Trim() + "'," +
                                    Caj.TotaldeUnidades + "," + Renglon + ",'" + LimpiaSql(Caj.TipoOrden.Trim()) +"','"+ LimpiaSql(lote.Trim())+ "'";

                                dsDatosProc = this.BuscaInfo(oTran, odbConnection);
                                // A "0" in the first column of the first result row means the
                                // procedure accepted the row; any other value means the
                                // DESCRIPCION column explains why, and that text is written to
                                // column 14.
                                if (dsDatosProc.Tables[0].Rows[0][0].ToString().Trim() == "0")
                                {
                                    xls.SetCellValue(Renglon, 14, "Procesado");
                                    ++processed;
                                }
                                else
                                {
                                    caja_existe = "1";
                                    xls.SetCellValue(Renglon, 14, dsDatosProc.Tables[0].Rows[0]["DESCRIPCION"].ToString().Trim());
                                    blnError = true;
                                }
                            }
                            Cajas_.Add(Caj);

                    }//Fin For

                    // A single rejected row makes the whole file fail through the else branch
                    // below, which rolls back every row already sent.
                    if(caja_existe=="1"){bRegreso =true;}

                    if (!bRegreso)
                    {
                        //---------------- Termina carga de datos del archivo en tablas temporales de pedidos  ------ 

                        //---------------- Comienza aplicacion de la distribucion de pedidos a la Orden de Distribucion ------
                        if (processed != Cajas_.Count) { blnError = true; }
                        // From here the loaded data is compared with the distribution order before
                        // anything is committed.
                        if (!blnError)
                        {
                            // Unlike the other queries, these tables have no Cuenta prefix, so
                            // they resolve in the connection's current database. The LEFT JOIN
                            // with IS NULL keeps only header rows for ArchivoPedidos that have no
                            // detail row.
                            Sentencia = "SELECT c.Id_Importacion, c.id_incidencia, c.imp_Factura,c.imp_Destinatariodemercancia,imp_Archivo,imp_RenglonExcel,RTRIM(imp_FoliodeTransporte)imp_FoliodeTransporte,c.imp_Descripciondestinatario ";
                            Sentencia += "FROM ImportacionCab c WITH(NOLOCK) ";
                            Sentencia += "LEFT JOIN ImportacionDet d WITH(NOLOCK) ON c.Id_Importacion = d.id_Importacion ";
                            Sentencia = Sentencia + "WHERE imp_Archivo LIKE '%" + LimpiaSql(ArchivoPedidos.Trim()) + "%' AND d.id_ImportacionDet IS NULL ";
                            dsRef = this.BuscaInfo(oTran, odbConnection);
                            // Any header without detail stops the load: the rows go back to the
                            // caller through dsRef, Errores is "0", and the transaction is rolled
                            // back without closing the connection.
                            if (dsRef.Tables[0].Rows.Count > 0)
                            {
                                //Este if es para verificar que no quede sin pasar ninguno en el proceso.                   
                                Errores = "0";
                                oTran.Rollback();

                                return bRegreso = false;
                            }

                            //Obtenemos la cantidad total de las cajas en el archivo de Excel.
                            Sentencia = "SP_DWebObtieneTotalCajas '" + LimpiaSql(ArchivoPedidos.Trim()) + "'";
                            // Each row of dsTotal describes one box and is read through its Total,
                            // caja and Factura columns.
                            DataSet dsTotal = this.BuscaInfo(oTran, odbConnection);
                            // This procedure runs with no arguments inside the same transaction,
                            // and its result is ignored; a rollback further down also undoes it.
                            Sentencia = Cuenta + "..sp_WebGeneraOrdenDistribucion_Importacion";
                            BuscaInfo(oTran, odbConnection);
                            foreach (DataRow dr in dsTotal.Tables[0].Rows)
                            {

                                // Overwritten on every pass, so the later comparison uses the last
                                // row's Total against the sum over all rows.
                                Total = (dr["Total"].ToString());
                                //cantidad de cajas en orden de distribucion de acuerdo al numero de auditoria asn de esa caja
                                Sentencia = " select odi_CantidadASN from FHL..OrdenDistribucion od with(nolock)  inner join FHL..OrdenDistribucionDetalle odd with(nolock) on od.Id_OrdenDistribucion=odd.Id_OrdenDistribucion "+
                                            " where Id_Entidad=2695 and odi_LoteASN='" + LimpiaSql(dr["caja"].ToString().Trim()) + "' and id_Estatus=1";
                                // Only open detail rows (id_Estatus=1) whose odi_LoteASN equals
                                // the box are read. Only the first match is added, and a box with
                                // no match adds nothing.
                                DataSet dscanasns = this.BuscaInfo(oTran, odbConnection);
                                if (dscanasns.Tables[0].Rows.Count > 0)
                                {
                                    CantidadCajaOD = dscanasns.Tables[0].Rows[0]["odi_CantidadASN"].ToString().Trim();
                                    // A non-numeric quantity throws here and goes to the catch
                                    // block.
                                    sum_canasns += int.Parse(CantidadCajaOD);
                                }

                                //ValidaCotejo
                                Sentencia = "EXEC " + Cuenta + "..SP_DWebValidaCargaPedidos '" + LimpiaSql(dr["Factura"].ToString().Trim()) + "'";
                                DataSet dsCotejo = this.BuscaInfo(oTran, odbConnection);
                                if(dsCotejo.Tables[0].Rows.Count==-1)
                                {
                                    xls.SetCellValue(1, 15, "El total de registros del Archivo es diferente que en la Orden de Distribución");
                                    iEstatus = 5;
                                }
                            }
                            if (iEstatus == 5)
                            {
                                xls.SetCellValue(1, 15, "NO SE PROCESO EL ARCHIVO, VERIFIQUE NUEVAMENTE EL ARCHIVO");
                                xls.Save(@"c:\tmp\LogDetallePedido" + Path.GetFileName(lote));
                                oTran.Rollback();
                                return bRegreso = false;
                            }
                            // Example: a Total of 40 with box quantities 25 and 15 commits;
                            // quantities that sum to 38 roll back with the mismatch message in
                            // Errores. With no dsTotal rows, both sides are 0, so the load
                            // commits.
                            if (int.Parse(Total) != sum_canasns)
                            {
                                Errores = "No se cargo la informacion por diferencia de detalle con orden de distribucion, intente nuevamente";
                                oTran.Rollback();
                                bRegreso = false;
                            }
                            else
                            {

                                // Appends a space and the box file name to the header whose
                                // trimmed imp_Archivo equals ArchivoPedidos, e.g. "ped.xlsx"
                                // becomes "ped.xlsx cajas.xlsx"; the duplicate check at the start
                                // later finds this name through LIKE.
                                Sentencia = "UPDATE " + Cuenta + "..ImportacionCab SET imp_Archivo=LTRIM(RTRIM(imp_Archivo))+' " + LimpiaSql(lote.Trim()) + "' WHERE RTRIM(imp_Archivo)='" + LimpiaSql(ArchivoPedidos.Trim()) + "'";
                                this.BuscaInfo(oTran, odbConnection);
                                // The commit comes before the log workbook is saved, so the data
                                // stays loaded even if writing the log fails.
                                oTran.Commit();
                                string path_archivo = @"c:\tmp\LogDetallePedido" + System.IO.Path.GetFileName(lote);
                                xls.Save(path_archivo);
                                bRegreso = true;
                            }
                        }
                        if (blnError)
                        {
                            xls.SetCellValue(1, 15, "NO SE PROCESO EL ARCHIVO, VERIFIQUE NUEVAMENTE EL ARCHIVO");
                            xls.Save(@"c:\tmp\LogDetallePedido" + Path.GetFileName(lote));
                            oTran.Rollback();
                            bRegreso = false;
                        }//Este if es porque se quiera meter mas pedidos que en la OD.
                    }//Termina validacion de registros via lote y caja.
                    else
                    {
                        // Reached when any row failed validation or was rejected. The saved log
                        // carries each row's note in column 14 or 15, plus a summary in row 1.
                        xls.SetCellValue(1, 15, "NO SE PROCESO EL ARCHIVO, VERIFIQUE NUEVAMENTE EL ARCHIVO");
                        xls.Save(@"c:\tmp\LogDetallePedido" + Path.GetFileName(lote));
                        oTran.Rollback();
                        bRegreso = false;
                    }//Termina carga de datos del archivo

                }
                catch (Exception ex)
                {
                    // The full exception text goes into row 1, column 15 of the log; the
                    // connection is left open for the caller.
                    xls.SetCellValue(1, 15, "NO SE PROCESO EL ARCHIVO, VERIFIQUE NUEVAMENTE EL ARCHIVO" + " (" + ex.ToString().Trim() + ")");
                    oTran.Rollback();
                    string path_archivo = @"c:\tmp\LogDetallePedido" + System.IO.Path.GetFileName(lote);
                    xls.Save(path_archivo);
                    bRegreso = false;
                }
                finally
                {

                }
            }
            // True only when the final UPDATE and the commit ran; every other branch sets false.
            return bRegreso;
        }

        #region CajasAvaya
        /// <summary>
        /// Opens its own connection from Servidor, DataBase and the UsuarioBaseDatos and
        /// ContrasenaBaseDatos app settings, and closes it on every branch. Returns false on a
        /// header mismatch, a rejected row or an exception, and returns true on success and also
        /// when no file was posted.
        /// </summary>
        public bool CargaSeriesAvaya(string Server_MapPath, string IDPersona, FileUpload fuLEnt, Page oPagina, string Entidad, ref string Error, bool bAfectaInventario, int id_entidad)
        {
            string path = @"c:\tmp\";
            // Column 2 holds Delivery Order. The data spans columns 2 to 16, and column 17
            // receives each row's status.
            const int XLBEGIN = 2;


            //Series
            int i = 0;
            int iTransaccion = 0;
            string Delivery_Order = "";
            int Error_Historico = 0;
            string Delivery_Date = "";            
            string Delivery_Item = "";
            string Product = "";
            string Product_NAme = "";
            string Serial_Number = "";
            string FUP = "";
            string Sales_Order = "";
            string Sales_Type = "";
            string Wholesaler = "";
            string Bussines_Partner	 = "";
            string End_User = "";
            string Executive = "";
            string Customer_PO = "";
            string SO_Amount = "";
            int NumerodeFilas = 0;

            // str_cnx is a shared field, overwritten on each call.
            str_cnx = "server='" + Servidor.Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + DataBase.Trim() + "'"; 
            IDbConnection odbConnection = new SqlConnection(str_cnx);
            odbConnection.Open();

            // The transaction is opened before the upload is checked, so the no-file branch only
            // rolls back an empty transaction.
            IDbTransaction oTran = odbConnection.BeginTransaction();


            if (fuLEnt.HasFile)
            {
                string archivo = fuLEnt.FileName;
                path += archivo;
                // The upload is written to the temp folder under its own name and reopened from
                // there.
                fuLEnt.SaveAs(path);
                XlsFile xls = new XlsFile(true);


                try
                {

                    xls.Open(@"c:\tmp\" + archivo);
                    // This is the only value reported as the line in the bitacora message.
                    NumerodeFilas = 1;

                    
                    string[] headers = new string[] { "Delivery Order", "Delivery Date", "Delivery Item", "Product", "Product Name", "Serial Number","FUP", 
                                                      "Sales Order","Sales Type","Wholesaler","Bussiness Partner","End User","Executive","Customer PO","SO Amount"};

                    // The header sits on row 7 and is shifted one column right: iZeta 1 checks
                    // column 2 against "Delivery Order", and the error message names column iZeta
                    // + 1. An empty header cell throws on ToString and ends in the catch block.
                    for (int iZeta = 1; iZeta <= headers.Length; iZeta++)
                    {
                        if (xls.GetCellValue(7, iZeta + 1).ToString().Trim() != headers[(iZeta)-1].Trim())
                        {
                            ShowMessage("Archivo con formato incorrecto en la columna " + (iZeta + 1), oPagina);
                            oTran.Rollback();
                            odbConnection.Close();
                            return false;
                        }
                    }

                    // Data starts on row 8, right under the header.
                    i = 8;
                    while (i <= xls.RowCount)
                    {
                        Error_Historico = 0;
                        // The columns after the delivery order are optional: each row starts them empty.
                        Delivery_Date = Delivery_Item = Product = Product_NAme = Serial_Number = FUP = Sales_Order = Sales_Type = Wholesaler = Bussines_Partner = End_User = Executive = Customer_PO = SO_Amount = "";
                        // An empty Delivery Order cell ends the import, even if rows follow.
                        if (xls.GetCellValue(i, XLBEGIN) == null)
                            break;
                        if (xls.GetCellValue(i, XLBEGIN ) != null)
                            Delivery_Order = xls.GetCellValue(i, XLBEGIN).ToString();
                        if (xls.GetCellValue(i, 3) != null)
                            Delivery_Date = xls.GetCellValue(i, 3).ToString();
                        if (xls.GetCellValue(i, 4) != null)
                            Delivery_Item = xls.GetCellValue(i, 4).ToString();
                        if (xls.GetCellValue(i, 5) != null)
                            Product = xls.GetCellValue(i, 5).ToString();
                        if (xls.GetCellValue(i, 6) != null)
                            Product_NAme = xls.GetCellValue(i, 6).ToString();
                        if (xls.GetCellValue(i, 7) != null)
                            Serial_Number = xls.GetCellValue(i, 7).ToString();
                        if (xls.GetCellValue(i, 8) != null)
                            FUP = xls.GetCellValue(i, 8).ToString();
                        if (xls.GetCellValue(i, 9) != null)
                            Sales_Order = xls.GetCellValue(i, 9).ToString();
                        if (xls.GetCellValue(i, 10) != null)
                            Sales_Type = xls.GetCellValue(i, 10).ToString();
                        if (xls.GetCellValue(i, 11) != null)
                            Wholesaler = xls.GetCellValue(i, 11).ToString();
                        if (xls.GetCellValue(i, 12) != null)
                            Bussines_Partner = xls.GetCellValue(i, 12).ToString();
                        if (xls.GetCellValue(i, 13) != null)
                            End_User = xls.GetCellValue(i, 13).ToString();
                        if (xls.GetCellValue(i, 14) != null)
                            Executive = xls.GetCellValue(i, 14).ToString();
                        if (xls.GetCellValue(i, 15) != null)
                            Customer_PO = xls.GetCellValue(i, 15).ToString();
                        if (xls.GetCellValue(i, 16) != null)
                            SO_Amount = xls.GetCellValue(i, 16).ToString();

                        // Sends sixteen quoted strings: the fifteen columns in sheet order, then
                        // the file name.
                        Sentencia = "execute sp_ImportacionSAW '" + LimpiaSql(Delivery_Order) + "','" + LimpiaSql(Delivery_Date) + "','" + LimpiaSql(Delivery_Item) + "','" + LimpiaSql(Product) + "','" + 
                            LimpiaSql(Product_NAme) + "','" + LimpiaSql(Serial_Number) + "','" + LimpiaSql(FUP) + "','" + LimpiaSql(Sales_Order) + "','" + LimpiaSql(Sales_Type) + "','" + LimpiaSql(Wholesaler) + "','" + 
                            LimpiaSql(Bussines_Partner) + "','" + LimpiaSql(End_User) + "','" + LimpiaSql(Executive) + "','" + LimpiaSql(Customer_PO) + "','" + LimpiaSql(SO_Amount) + "','" + LimpiaSql(archivo.Trim()) + "'";
                        
                        DataSet dsDatosResulta = this.BuscaInfo(oTran, odbConnection);
                        // An "error" value of "0" marks the row as Correcto; any other value marks
                        // it and sets iTransaccion. An empty result marks the row but leaves
                        // iTransaccion unset, so on its own it does not block the commit.
                        if (dsDatosResulta.Tables[0].Rows.Count > 0)
                        {
                            if (dsDatosResulta.Tables[0].Rows[0]["error"].ToString().Trim() == "0")
                            {
                                xls.SetCellValue(i, 17, "Correcto");
                               
                            }
                            else
                            {
                                xls.SetCellValue(i, 17, "No se guardaron los Datos");
                                iTransaccion = 1;
                            } 
                        }
                        else
                        { 
                            
                            xls.SetCellValue(i, 17, "No se guardaron los Datos2");
                        }
                        i += 1;
                    }//Fin While
                    // One rejected row rolls back every row sent. The log_ copy is saved in both
                    // branches so that each row's status can be inspected.
                    if (iTransaccion == 1)
                    {
                        xls.Save(@"c:\tmp\log_" + archivo);
                        oTran.Rollback();
                        odbConnection.Close();
                        return false;
                    }
                    else
                    {
                        xls.Save(@"c:\tmp\log_" + archivo);
                        oTran.Commit();
                        odbConnection.Close();
                        this.ShowMessage("Archivo procesado", oPagina);
                        return true;
                    }

                }
                catch (Exception ex)
                {
                    // Records the file name, the exception message and NumerodeFilas through
                    // bitacora; no log workbook is saved on this path.
                    oTran.Rollback();
                    odbConnection.Close();
                    bitacora(archivo, "NO se realizo la carga del archivo por " + ex.Message + "\\nLinea" + NumerodeFilas.ToString());
                    return false;
                }
            }
            else
            {
                // With no file posted, nothing was sent, and the method falls through to return
                // true.
                oTran.Rollback();
                odbConnection.Close();
            }
            return true;
        }
        #endregion 
    }
}
