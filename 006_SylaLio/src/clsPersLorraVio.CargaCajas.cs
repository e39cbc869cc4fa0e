/*
 * Loads box rows from an uploaded spreadsheet into the account's importaciondet table inside a
 * single database transaction, and writes a per-row status log back into a copy of the
 * spreadsheet. CargaCajas first checks the header row and that the file name was not already
 * imported, then matches each data row to its invoice header in importacioncab and inserts one
 * detail row per new barcode. A second pass re-checks each collected box against the database. Any
 * row that fails rolls back the whole load and saves the log. Otherwise stored procedures build
 * the distribution order, and the load commits only when its quantities add up.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;


/// <summary>
/// Clase para el acceso a datos
/// </summary>
namespace SylaLio
{
    public partial class clsPersLorraVio
    {


        /// <summary>
        /// Wraps the account name as a bracketed SQL identifier, doubling any closing bracket, so "
        /// a]b " becomes "[a]]b]". Blank or null input gives an empty string, which makes later
        /// queries read "..table".
        /// </summary>
        private static string NombreBase(string cuenta)
        {
            if (string.IsNullOrWhiteSpace(cuenta)) return string.Empty;
            return "[" + cuenta.Trim().Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Returns true only when every row was inserted and the distribution totals matched. In
        /// every other case it returns false and sets Errores, except where a row-level failure is
        /// reported only in the saved log file. Uses the shared Sentencia and Errores members and
        /// runs each statement through BuscaInfo on the same transaction.
        /// </summary>
        public bool CargaCajas(System.Web.UI.WebControls.FileUpload fuCarga, string Cuenta)
        {
            // Counts detail rows actually inserted. It is later compared with the number of rows
            // read to decide between commit and rollback.
            int CajasInsertadas = 0;
            string TotaldePedido="0";
            string TotaldeCajas = "0";
            int TotaldeCajasR = 0;


            // The connection string comes from the Servidor and DataBase members plus the
            // UsuarioBaseDatos and ContrasenaBaseDatos app settings.
            str_cnx = " server='" + Servidor.Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + DataBase.Trim() + "'";
            IDbConnection cnn = new SqlConnection(str_cnx);
            cnn.Open();
            
            IDbTransaction trnsac;

            
         
            // Every statement below, reads included, runs on this one transaction, so nothing
            // persists unless the final Commit is reached.
            trnsac = cnn.BeginTransaction();

            string rutaArchivo = fuCarga.FileName;
            bool Resultado = false;

            // Set whenever any row cannot be loaded or validated. Once true, the whole load is
            // rolled back and the marked-up spreadsheet is saved instead of committing.
            bool ArchivoLog = false;

            FlexCel.XlsAdapter.XlsFile Archivo = new FlexCel.XlsAdapter.XlsFile(true);
            // Only the bare uploaded file name is used, so the caller must already have saved the
            // file under c:\tmp\ with that name.
            Archivo.Open(@"c:\tmp\" + rutaArchivo);

            string[] ArrayEncabezados = new string[] {"FECHAFACTURACION","TIPODOCUMENTO","TIPODEORDEN","CODIGOASESORA","NOMBREASESORA",
                "DOCUMENTO","ZONA","SECCION","NUMEROCAJA","TIPODECAJA","TOTUNIDADES","CODIGOBARRAS"};

            // Row 1 is the header row. Cell (1, i) must match ArrayEncabezados[i - 1] after
            // trimming, so column 1 must read FECHAFACTURACION. An empty header cell is also
            // rejected.
            for (int i = 1; i < ArrayEncabezados.Length; i++)
            {

                if ((Archivo.GetCellValue(1, i)) != null)
                {
                    if (i > ArrayEncabezados.Length)
                    {
                    }
                    else
                    {
                        if ((Archivo.GetCellValue(1, i)).ToString().Trim() != ArrayEncabezados[i - 1].Trim())
                        {

                            Errores = "El formato del archivo que intenta ingresar, no es correcto";
                            cnn.Close();
                            return false;
                        }

                    }
                }
                else
                {
                    Errores = "El formato del archivo que intenta ingresar, no es correcto";
                    cnn.Close();
                    return false;
                }

            }


            // Rejects a file already imported: any importacioncab row whose imp_Archivo contains
            // the file name matches. For example, "cajas.xlsx" also matches a stored
            // "old_cajas.xlsx".
            Sentencia = "select  * from " + NombreBase(Cuenta) + "..importacioncab where imp_Archivo like '%" + EscapaSql(System.IO.Path.GetFileName(rutaArchivo)) + "%'";
            DataSet Ds = BuscaInfo(trnsac, cnn);



            if (Ds.Tables[0].Rows.Count > 0)
            {

                Errores = "el archivo que intenta ingresar ya se proceso";
                cnn.Close();
                return false;

            }

            clsPersLorraVio.colCajas ListadeCajas = new colCajas();

            try
            {
                DataSet DsDetImportacion = null;

                // Data starts at row 2 and stops at the first row whose column 1 is empty. Rows
                // after such a gap are never read.
                for (int i = 2; i <= Archivo.RowCount; i++)
                {
                    if ((Archivo.GetCellValue(i, 1)) == null)
                    {
                        break;
                    }

                    // Each missing column writes its reason into column 19 of that row. Only the
                    // last missing column's message stays, because each one overwrites the cell.
                    clsPersLorraVio.Cajas DatosCaja = new clsPersLorraVio.Cajas();

                    if ((Archivo.GetCellValue(i, 1)) != null)
                    {
                        DatosCaja.FechaFacturacion = (Archivo.GetCellValue(i, 1)).ToString().Trim();
                    }



                    else
                    {
                        Archivo.SetCellValue(i, 19, "No se proceso por que no tiene la fecha de facturacion");
                    }

                    if ((Archivo.GetCellValue(i, 2)) != null)
                    {
                        DatosCaja.TipoDocumento = (Archivo.GetCellValue(i, 2)).ToString().Trim();
                    }
                    else
                    {
                        Archivo.SetCellValue(i, 19, "No se proceso por que no tiene el tipo de documento");
                    }
                    if ((Archivo.GetCellValue(i, 3)) != null)
                    {
                        DatosCaja.TipoOrden = (Archivo.GetCellValue(i, 3)).ToString().Trim();
                    }
                    else
                    {
                        Archivo.SetCellValue(i, 19, "No se proceso por que no tiene el tipo de orden");
                    }


                    if ((Archivo.GetCellValue(i, 4)) != null)
                    {
                        DatosCaja.CodigoAsesora = (Archivo.GetCellValue(i, 4)).ToString().Trim();
                    }
                    else
                    {

                        Archivo.SetCellValue(i, 19, "No se proceso por que no tiene el codigo de asesora");
                    }



                    if ((Archivo.GetCellValue(i, 5)) != null)
                    {
                        DatosCaja.NombreAsesora = (Archivo.GetCellValue(i, 5)).ToString().Trim();
                    }
                    else
                    {
                        Archivo.SetCellValue(i, 19, "No se proceso por que no tiene el nombre de asesora");
                    }
                    
                    
                    if ((Archivo.GetCellValue(i, 6)) != null)
                    {
                        DatosCaja.Documento = (Archivo.GetCellValue(i, 6)).ToString().Trim();
                    }
                    else
                    {
                        Archivo.SetCellValue(i, 19, "No se proceso por que no tiene el numero de documento");
                    }


                    if ((Archivo.GetCellValue(i, 7)) != null)
                    {
                        DatosCaja.Zona = (Archivo.GetCellValue(i, 7)).ToString().Trim();
                    }
                    else
                    {
                        Archivo.SetCellValue(i, 19, "No se proceso por que no tiene la zona");
                    }

                    if ((Archivo.GetCellValue(i, 8)) != null)
                    {
                        DatosCaja.Seccion = (Archivo.GetCellValue(i, 8)).ToString().Trim();
                    }
                    else
                    {
                        Archivo.SetCellValue(i, 19, "No se proceso por que no tiene seccion");
                    }
                    if ((Archivo.GetCellValue(i, 9)) != 

                       null)
                    {
                        DatosCaja.NumerodeCaja = (Archivo.GetCellValue(i, 9)).ToString().Trim();
                    }
                    else
                    {
                        Archivo.SetCellValue(i, 19, "No se proceso por que no tiene el numero de caja");
                    }
                    if ((Archivo.GetCellValue(i, 10)) !=
                    null)
                    {
                        DatosCaja.TipodeCaja = (Archivo.GetCellValue(i, 10)).ToString().Trim();
                    }
                    else
                    {
                        Archivo.SetCellValue(i, 19, "No se proceso por que no tiene el tipo de caja");
                    }
                    if ((Archivo.GetCellValue(i, 11)) != null)
                    {
                        DatosCaja.TotaldeUnidades = (Archivo.GetCellValue(i, 11)).ToString().Trim();
                    }
                    else
                    {
                        Archivo.SetCellValue(i, 19, "No se proceso por que no tiene el total de unidades");
                    }

                    if ((Archivo.GetCellValue(i, 12)) != null)
                    {
                        DatosCaja.CodigodeBarras = (Archivo.GetCellValue(i, 12)).ToString();
                    }
                    else
                    {
                        Archivo.SetCellValue(i, 19, "No se proceso por que no tiene codigo de barras");
                    }
                    
                    // The document is normalised by removing every "A", space and hyphen, so
                    // "A-123 4" becomes "1234". It must also match the advisor code as
                    // imp_destinatariodemercancia.
                    Sentencia = "select id_importacion,imp_factura,imp_delivery from " + NombreBase(Cuenta) + "..importacioncab where rtrim(imp_Factura)='" + EscapaSql(DatosCaja.Documento.Replace("A","").Replace(" ","").Replace("-","")) + "' and imp_destinatariodemercancia='" + EscapaSql(DatosCaja.CodigoAsesora) + "'";
                    DataSet DsCajas = BuscaInfo(trnsac, cnn);
                    // Keeps the spreadsheet row number so the box can be traced back to its row.
                    DatosCaja.RenglonExcel = i;
                    if (DsCajas.Tables[0].Rows.Count > 0)
                    {


                        // A box is identified by its barcode as impdet_HandlingUnit. Quotes and
                        // acute accents are stripped from the barcode here and in the insert, so
                        // both compare the same text.
                        Sentencia = "select * from " + NombreBase(Cuenta) + "..importaciondet where ltrim(rtrim(impdet_HandlingUnit))='" + DatosCaja.CodigodeBarras.Trim().Replace("'","").Replace("´","") + "'";
                        DsDetImportacion = BuscaInfo(trnsac, cnn);

                        if (DsDetImportacion.Tables[0].Rows.Count == 0)
                        {
                                // The new id is MAX(id_importacionDet)+1, or 1 on an empty table.
                                // It is computed in the same batch as the insert, inside this
                                // transaction.
                                Sentencia = "declare @MAxId numeric; select @Maxid=isnull(Max(id_importacionDet),0)+1  from " + NombreBase(Cuenta) + "..importaciondet ;";
                                Sentencia = Sentencia + "insert into " + NombreBase(Cuenta) + "..importaciondet (id_ImportacionDet,id_Importacion,impdet_Factura,impdet_Delivery,impdet_HandlingUnit,";
                                Sentencia = Sentencia + " impdet_Tipodecaja, impdet_Claveproducto, impdet_Descripciondelproducto,";
                                Sentencia = Sentencia + " impdet_Centro,impdet_Almacen,impdet_EAN13,impdet_CantidadASN,impdet_NumerodepalletASN,impdet_RenglonExcel,impdet_TipoOrden)";
                                // Header data comes from the first matching importacioncab row:
                                // id, invoice and delivery. The barcode fills HandlingUnit,
                                // Claveproducto and EAN13. Seccion goes to impdet_Almacen,
                                // TotaldeUnidades to impdet_CantidadASN, and the spreadsheet row
                                // number to impdet_RenglonExcel.
                                Sentencia = Sentencia + " values(@MaxId," + DsCajas.Tables[0].Rows[0][0].ToString() + ",'" + EscapaSql(DsCajas.Tables[0].Rows[0][1].ToString()) + "','" + EscapaSql(DsCajas.Tables[0].Rows[0][2].ToString()) + "','";
                                Sentencia = Sentencia + DatosCaja.CodigodeBarras.Replace("'", "").Trim().Replace("´", "") + "','" + EscapaSql(DatosCaja.TipodeCaja) + "','" + DatosCaja.CodigodeBarras.Trim().Replace("'", "").Replace("´", "") + "',null,null,'";
                                Sentencia = Sentencia + EscapaSql(DatosCaja.Seccion) + "','" + DatosCaja.CodigodeBarras.Replace("'", "").Replace("´", "").Trim() + "','" + EscapaSql(DatosCaja.TotaldeUnidades) + "',null," + i.ToString() + ",'" + EscapaSql(DatosCaja.TipoOrden.Trim()) + "')";
                                BuscaInfo(trnsac, cnn);
                                DatosCaja.ExisteCabecera = true;
                                // Column 14 holds each row's status. Boxes that already exist are
                                // left out of the count, so they still force a rollback at the
                                // end.
                                Archivo.SetCellValue(i, 14, "Procesado");
                                CajasInsertadas++;

                        }
                        else
                        {

                            Archivo.SetCellValue(i, 14, "No Procesado, por que ya existe la caja"); 

                        }


                    }
                    else
                    {
                        // A row whose document and advisor pair has no header is still added to
                        // the list, so the second pass reports it again.
                        Archivo.SetCellValue(i, 14, "No se proceso por que no existe el documento en la cabecera");
                        DatosCaja.ExisteCabecera = false;
                        ArchivoLog = true;
                    }


                    ListadeCajas.Add(DatosCaja);

                }// aqui termina el for que recorre el archivo


                DataSet DsCajaBase = new DataSet();


                // Rows were added to the list in spreadsheet order starting at row 2, so this
                // counter lines each list item up with its spreadsheet row.
                int ContadorFilasExcel = 2;

                foreach (clsPersLorraVio.Cajas objFila in ListadeCajas)
                {
                    // Second pass: if the invoice still has no detail rows, it looks up the header
                    // by invoice alone. It then reports either an advisor mismatch or a missing
                    // document in column 14.
                    Sentencia = "select * from " + NombreBase(Cuenta) + "..importaciondet where impdet_factura='" + EscapaSql(objFila.Documento.Replace("A", "").Replace(" ", "").Replace("-", "").Trim()) + "'";
                    DsCajaBase = BuscaInfo(trnsac, cnn);



                    if (DsCajaBase.Tables[0].Rows.Count == 0)
                    {
                        Sentencia = "select * from importacioncab where rtrim(imp_Factura)='" + EscapaSql(objFila.Documento.Replace("A", "").Replace(" ", "").Replace("-", "").Trim()) + "'";
                        DataSet DsValidaFactura = BuscaInfo(trnsac, cnn);

                        if (DsValidaFactura.Tables[0].Rows.Count > 0)
                        {

                            if (objFila.CodigoAsesora.Trim() != DsValidaFactura.Tables[0].Rows[0]["imp_Destinatariodemercancia"].ToString().Trim())
                            {

                                Archivo.SetCellValue(ContadorFilasExcel, 14, "El numero de la asesora es incorrecto, No pertenece al documento");
                            }
                        }
                        else
                        {
                            Archivo.SetCellValue(ContadorFilasExcel, 14, "No se encontro el documento " + objFila.Documento.Replace("A -", "").Replace(" ", "").Trim() + " en la base de datos");
                        }

                        ArchivoLog = true;
                    }
                    else
                    {

                        // When the invoice already has detail rows, the account's
                        // SP_WebValidaCargaPedidos is run with the normalised document.
                        Sentencia = "EXEC " + NombreBase(Cuenta) + "..SP_WebValidaCargaPedidos '"+ EscapaSql(objFila.Documento.Replace("A", "").Replace(" ", "").Replace("-", "").Trim())+"'";


                        DataSet DsValidaUnidad = BuscaInfo(trnsac, cnn);

                        if (DsValidaUnidad.Tables[0].Rows.Count == -1)
                        {
                            ArchivoLog = true;
                            Archivo.SetCellValue(ContadorFilasExcel, 16, "El total de registros del Archivo es diferente que en la Orden de Distribución");
                        }


                    }

                    ContadorFilasExcel++;

                }

                // Any row that was not inserted means the file is not fully loaded, so nothing is
                // committed.
                if (CajasInsertadas != ListadeCajas.Count)
                {
                    ArchivoLog = true;

                }

                if (ArchivoLog)
                {
                    // The rollback comes before saving, and the log file is named after the
                    // upload. For example, "cajas.xlsx" becomes c:\tmp\LogDetallePedidocajas.xlsx.
                    trnsac.Rollback();
                    string rutaTemporal = @"c:\tmp\" + "LogDetallePedido" + System.IO.Path.GetFileName(rutaArchivo);
                    Archivo.Save(rutaTemporal);
                    Resultado = false;


                }
                else
                {

                    // The box totals are read before the distribution-order procedure runs. The
                    // result's Total and caja columns drive the check below.
                    Sentencia = "SP_WebObtieneTotalCajas";
                    DataSet DsSumaCajas = BuscaInfo(trnsac, cnn);
                    Sentencia = NombreBase(Cuenta) + "..sp_WebGeneraOrdenDistribucion_Importacion";
                    BuscaInfo(trnsac, cnn);

                    foreach(DataRow item in DsSumaCajas.Tables[0].Rows)
                    {
                        TotaldePedido = item["Total"].ToString();

                        // For each caja, reads odi_CantidadASN from the FHL distribution order
                        // whose odi_LoteASN equals that caja. Only the first returned row is
                        // added.
                        Sentencia = " select odi_CantidadASN from FHL..OrdenDistribucion od with(nolock)  inner join FHL..OrdenDistribucionDetalle odd with(nolock) on od.Id_OrdenDistribucion=odd.Id_OrdenDistribucion "+
                          " where Id_Entidad=2695 and odi_LoteASN='" + EscapaSql(item["caja"].ToString().Trim()) + "' and id_Estatus=1";

                        DataSet DsSumaEncontrada = BuscaInfo(trnsac, cnn);

                        if (DsSumaEncontrada.Tables[0].Rows.Count>0)
                        {
                            TotaldeCajas = DsSumaEncontrada.Tables[0].Rows[0]["odi_CantidadASN"].ToString().Trim();

                            // Accumulates the quantities found. For example, 3 and 5 give
                            // TotaldeCajasR = 8, which must equal TotaldePedido to commit. A
                            // non-numeric value throws and is handled by the catch below.
                            TotaldeCajasR = TotaldeCajasR + int.Parse(TotaldeCajas);

                        }
                        
                    }

                    if (int.Parse(TotaldePedido) != TotaldeCajasR)
                    {
                        Errores = "No se cargo la informacion por diferencia de detalle con orden de distribucion, intente nuevamente";
                        trnsac.Rollback();
                        Resultado = false;

                    }
                    else
                    {

                        // The log file is saved after the commit as well, so the caller always
                        // finds the per-row statuses under the same name.
                        trnsac.Commit();
                        string rutaTemporal = @"c:\tmp\" + "LogDetallePedido" + System.IO.Path.GetFileName(rutaArchivo);
                        Archivo.Save(rutaTemporal);
                        Resultado = true;
                    }
                

                }




            }

            catch (Exception ex)
            {
                
                // Any exception after the duplicate check, including a failed parse or SQL error,
                // rolls back the load and puts the exception message in Errores.
                Resultado = false;
                Errores = ex.Message;
                trnsac.Rollback();

            }
            finally
            {
                // The connection is closed on every path that reaches the try block, including
                // after commit or rollback.
                if (cnn.State == ConnectionState.Open) cnn.Close();
            }

            return Resultado;

        }
    }
}
