/*
 * Loads uploaded Excel workbooks into the database in four ways: rows sent to SP_ImportacionCab,
 * rows sent to SP_ImportacionDet followed by SP_Importacion, rows from every sheet sent to
 * SP_ImportacionInfoEtiquetas, and a product list written to the catalogo table. Each method saves
 * the upload under c:\tmp, opens it with FlexCel, opens one SQL connection and one transaction,
 * then walks the rows and writes a status text into spare columns of each row. A failed row sets a
 * flag that rolls back the whole transaction, so a file is either loaded in full or not at all.
 * When processing reaches the end, the annotated workbook is saved as c:\tmp\log_ plus the
 * uploaded name.
 */
using System;
using System.Linq;
using System.Data; 
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Web.Caching;
using System.Security.Cryptography;
using SylaLio;

using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace SylaLio
{
  public partial class clsPersLorraVio
    {
        #region ImportacionCabDalrotro

        /// <summary>
        /// Imports rows through SP_ImportacionCab. Row 1 must have a value in column 5. After that,
        /// each row up to the first empty column 5 is read from columns 1 to 14, checked, and sent
        /// to the procedure unless its invoice is already in ImportacionCab. Row status goes to
        /// column 16, or to column 17 when the procedure call fails. Returns true after a commit or
        /// when nothing was uploaded. Returns false on a format error, a row error or an exception.
        /// Of the parameters, only fuLEnt and oPagina are read.
        /// </summary>
        public bool ImportacionCabDalrotro(string Server_MapPath, string IDPersona, FileUpload fuLEnt, Page oPagina, string Entidad, ref string Error, bool bAfectaInventario, int id_entidad, string archivo, string almacen, string cliente, string referencia)
        {

            // Uploads are saved to and opened from this fixed folder. WorkingDir becomes the full
            // path of the saved file, and the log copy is later written beside it with a log_
            // prefix.
            string WorkingDir = @"c:\tmp\";
            string Values = "";
            string imp_CARGA = "";
            string imp_FECHAPROGRAMADACARGA = "";
            string imp_CIA = "";
            string imp_Factura = "";
            string imp_Delivery = "";
            string imp_OrdenCompra = "";
            string imp_CajaInformacion = "";
            string imp_RazonSocial = "";
            string imp_RFC = "";
            string imp_Direccion = "";
            string imp_Destino = "";
            string imp_CANTIDAD = "";
            string imp_CantidadTotalCajas = "";
            string imp_Comentarios = "";


            /*Variables para validar las columnas obligatorias*/
            int LineaExcel = 0; 
            // flag blocks the insert for the current row only and is reset at the top of each row.
            // flag_error stays set once any row fails, and after the loop it decides between
            // rollback and commit.
            int flag = 0;
            int flag_error = 0;
            int ins = 0;
            clsPersLorraVio LorraVio = this;
            IDbConnection conn;
            IDbTransaction trans;
            string oFilename;
            XlsFile XLS = new FlexCel.XlsAdapter.XlsFile(true);
            DataSet dts;
            // The user and password come from the UsuarioBaseDatos and ContrasenaBaseDatos app
            // settings. The server and database come from the Servidor and DataBase members. The
            // string is stored in str_cnx, which the connection below is built from.
            LorraVio.str_cnx = "server='" + Servidor.Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + DataBase.Trim() + "'";

            // When no file was uploaded, nothing is read or written, and the method still reaches
            // the final return true.
            if (fuLEnt.HasFile)
            {
                 

                oFilename = fuLEnt.FileName;
                WorkingDir += oFilename;
                // SaveAs, Open and BeginTransaction run before the try block. An exception from
                // any of them goes straight to the caller, with no rollback and no bitacora entry.
                fuLEnt.SaveAs(WorkingDir);
                conn = new SqlConnection(str_cnx);
                conn.Open();
                // Every statement in this import shares this one transaction, so the single commit
                // or rollback after the loop covers all rows together.
                trans = conn.BeginTransaction();



                try
                {

                    XLS.Open(@"c:\tmp\" + oFilename);
                    LineaExcel = 1; 
                    
                    // Row 1 column 5 acts as a format check. If it is empty, the file is rejected
                    // before any row is processed. The loop below still starts at row 1, so that
                    // row is also read and validated like the others.
                    if (XLS.GetCellValue(1, 5) == null || XLS.GetCellValue(1, 5).ToString() == "") 
                    {
                        ShowMessage("Archivo con formato incorrecto", oPagina);
                        trans.Rollback();
                        conn.Close();
                        return false;                         
                    }  
                    
                    ins = Ejecuta(conn, trans);                     

                    // Rows are read up to RowCount, but the loop stops at the first row whose
                    // column 5 cell is null. Filled rows after such a gap are ignored.
                    for (int Row = 1; Row <= XLS.RowCount; Row++)
                    {

                        flag = 0; 

                        if (XLS.GetCellValue(Row, 5) == null)
                            break;
                     
                        // Clearing every value at the start of each row keeps a null cell from
                        // carrying the previous row's text into this one.
                        imp_CARGA = imp_CIA = imp_FECHAPROGRAMADACARGA = imp_Comentarios = imp_Factura = imp_Delivery = imp_CajaInformacion = imp_OrdenCompra = imp_RazonSocial = imp_RFC = imp_Direccion = imp_Destino = imp_CANTIDAD = imp_CantidadTotalCajas = "";

                        // Column n feeds the imp_ variable handled in this order, from column 1 to
                        // column 14. Each value is the ToString of the raw cell object returned by
                        // GetCellValue, not the text the cell displays.
                        if (XLS.GetCellValue(Row, 1) != null)
                        {
                            imp_CARGA = XLS.GetCellValue(Row, 1).ToString();                              
                        }

                        if (XLS.GetCellValue(Row, 2) != null)
                        {
                             
                            imp_CIA = XLS.GetCellValue(Row, 2).ToString();
                        }

                        if (XLS.GetCellValue(Row, 3) != null)
                        {
                            imp_FECHAPROGRAMADACARGA = XLS.GetCellValue(Row, 3).ToString();
                             
                        }  
                        
                        if (XLS.GetCellValue(Row, 4) != null)
                        {
                            imp_Comentarios = XLS.GetCellValue(Row, 4).ToString();                             
                        }                               
                        
                        if (XLS.GetCellValue(Row, 5) != null)
                        {
                            imp_Factura = XLS.GetCellValue(Row, 5).ToString();
                        }  
                        else
                        {    
                            flag = 1; 
                            flag_error = 1;                             
                            XLS.SetCellValue(Row, 16, "Es necesario la factura");  
                        }                             
                        
                        if (XLS.GetCellValue(Row, 6) != null)
                        {
                            imp_Delivery = XLS.GetCellValue(Row, 6).ToString();
                        }                        
                        
                        // Column 7 is required. A null cell here fails both the row and the file,
                        // and writes the reason into column 16.
                        if (XLS.GetCellValue(Row, 7) != null)
                        {
                            imp_CajaInformacion = XLS.GetCellValue(Row, 7).ToString();
                        }  
                        else
                        {    
                            flag = 1;
                            flag_error = 1; 
                            XLS.SetCellValue(Row, 16, "Es necesario la caja");  
                        } 
                        
                        if (XLS.GetCellValue(Row, 8) != null)
                        {
                            imp_OrdenCompra = XLS.GetCellValue(Row, 8).ToString();
                        } 
                        
                        if (XLS.GetCellValue(Row, 9) != null)
                        {
                            imp_RazonSocial = XLS.GetCellValue(Row, 9).ToString();
                        } 
                        
                        if (XLS.GetCellValue(Row, 10) != null)
                        {
                            imp_RFC = XLS.GetCellValue(Row, 10).ToString();
                        }
                        
                        if (XLS.GetCellValue(Row, 11) != null)
                        {
                            imp_Direccion = XLS.GetCellValue(Row, 11).ToString();
                        }
                        
                        if (XLS.GetCellValue(Row, 12) != null)
                        {
                            imp_Destino  = XLS.GetCellValue(Row, 12).ToString();
                        }
                        
                        if (XLS.GetCellValue(Row, 13) != null)
                        {
                            imp_CANTIDAD = XLS.GetCellValue(Row, 13).ToString();
                        }
                        
                        if (XLS.GetCellValue(Row, 14) != null)
                        {
                            imp_CantidadTotalCajas = XLS.GetCellValue(Row, 14).ToString();
                        }
                        
                        
                        
                        
                        // When column 13 equals this literal and column 14 holds 50 or more, the
                        // box count is capped: 80 becomes "50", while 30 stays "30". The && means
                        // column 14 is parsed only for that code. In that case, an empty or
                        // non-numeric column 14 makes int.Parse throw, which lands in the catch
                        // and rolls back the whole file.
                        if (imp_CANTIDAD == "ME3326" && int.Parse(imp_CantidadTotalCajas) >= 50)
                        {
                            imp_CantidadTotalCajas = "50";
                        }
                        // Looks up Cliente by NumeroCliente, built in SQL from column 13, a space,
                        // and column 14 cast to CHAR(10). Columns "AB" and "12" give 'AB 12'
                        // followed by padding spaces. SQL Server ignores trailing spaces in =
                        // comparisons, so this matches a stored 'AB 12'. Quotes are doubled so
                        // that a quote in the cell stays inside the literal.
                        Sentencia = "Select Cliente from Cliente where NumeroCliente ='" + imp_CANTIDAD.Trim().Replace("'", "''") + "'+' '+ CAST('" + imp_CantidadTotalCajas.Trim().Replace("'", "''") + "'AS CHAR(10))";
                        dts = BuscaInfo(trans, conn);
                        // With no matching client, the row is failed and skipped, and flag_error
                        // is set. Later rows are still checked, so every bad row gets its own
                        // message in column 16.
                        if (dts.Tables[0].Rows.Count == 0)
                        {
                            flag = 1; 
                            flag_error = 1;                             
                            XLS.SetCellValue(Row, 16, "No se Encontro el Cliente");
                             ins = 0;  
                        }
                        

                        // Only rows that passed the client and column 7 checks reach the duplicate
                        // test and the insert.
                        if (flag == 0)
                        {
                            // A row is skipped with no insert and no status text when
                            // ImportacionCab already has the same imp_Factura and an imp_delivery
                            // whose right-trimmed value equals this row's column 7 value.
                            // with(nolock) reads the table without taking shared locks.
                            Sentencia = "Select imp_Factura from ImportacionCab with(nolock)" +
                                        "where imp_Factura = '" + imp_Factura.Trim().Replace("'", "''") + "' and rtrim(imp_delivery)='" + imp_CajaInformacion.Trim().Replace("'", "''") + "'";
                            DataSet dts1 = BuscaInfo(trans, conn);
                            if (dts1.Tables[0].Rows.Count == 0)
                            {
                                // Builds the procedure call with 14 cell values in column order,
                                // followed by the file name. Cell values have their single quotes
                                // removed, so O'Brien is sent as OBrien. The file name has its
                                // quotes doubled instead, so it keeps them.
                                Values = "SP_ImportacionCab " +
                                            " '" + imp_CARGA.Replace("'", "").Trim() + "'" + ",'" +
                                                    imp_CIA.Replace("'", "").Trim() + "'" + ",'" +
                                                    imp_FECHAPROGRAMADACARGA.Replace("'", "").Trim() + "'" + ",'" +
                                                    imp_Comentarios.Replace("'", "").Trim() + "'" + ",'" +
                                                    imp_Factura.Replace("'", "").Trim() + "'" + ",'" +
                                                    imp_Delivery.Replace("'", "").Trim() + "'" + ",'" +
                                                    imp_CajaInformacion.Replace("'", "").Trim() + "'" + ",'" +
                                                    imp_OrdenCompra.Replace("'", "").Trim() + "'" + ",'" +
                                                    imp_RazonSocial.Replace("'", "").Trim() + "'" + ",'" +
                                                    imp_RFC.Replace("'", "").Trim() + "'" + ",'" +
                                                    imp_Direccion.Replace("'", "").Trim() + "'" + ",'" +
                                                    imp_Destino.Replace("'", "").Trim() + "'" + ",'" +
                                                    imp_CANTIDAD.Replace("'", "").Trim() + "'" + ",'" +
                                                    imp_CantidadTotalCajas.Replace("'", "").Trim() + "'" + ",'" +
                                                    oFilename.Trim().Replace("'", "''") + "'";
                                             Sentencia = Values;
                                                          // A zero from Ejecuta is treated as a failed call.
                                                          // It sets flag_error and writes to column 17. Any
                                                          // other value marks the row Correcto in column 16.
                                                          ins = Ejecuta(conn, trans);
                                if (ins == 0)
                                {
                                    flag_error = 1;  
                                    XLS.SetCellValue(Row, 17, "Hubo un error al generar el SP");                                     
                                }
                                
                                else
                                { 
                                    XLS.SetCellValue(Row, 16, "Correcto"); 
                                }
                            }

                        }
 

                    }

                    // If any row failed, the annotated workbook is still saved as the log. Then
                    // every insert made for this file is rolled back.
                    if (flag_error == 1)
                    {
                        XLS.Save(@"c:\tmp\log_" + oFilename);                         
                        trans.Rollback();
                        conn.Close();
                        return false;
                    }
                    // Success path: save the log, commit all inserts in one step, and show a
                    // confirmation on the page through ShowMessage.
                    XLS.Save(@"c:\tmp\log_" + oFilename);
                    trans.Commit();
                    conn.Close();
                    ShowMessage("Archivo procesado", oPagina);

                }
                catch (Exception ex)
                {
                    // Any exception inside the try undoes the whole file. The message and
                    // LineaExcel go to bitacora together with the file name, and no log workbook
                    // is saved on this path.
                    trans.Rollback();
                    conn.Close();
                    bitacora(oFilename, "NO se realizo la carga del archivo por " + ex.Message + "\\n" + "Linea" + LineaExcel);
                    return false;
                }

            }
            // Reached after a commit and also when no file was uploaded. Callers cannot tell these
            // two cases apart from the result.
            return true;


        }
        #endregion

        #region ImportacionDetDalrotro

        /// <summary>
        /// Sends detail rows to SP_ImportacionDet, then runs SP_Importacion once for the whole file
        /// with IDPersona and almacen. It reads columns 5, 7, 13, 15, 16, 18, 19 and 20. Row status
        /// goes to columns 24 and 25, and the file result goes to row 1 column 26. Returns true
        /// after a commit or when nothing was uploaded, and false otherwise. Of the parameters,
        /// only IDPersona, fuLEnt, oPagina and almacen are read.
        /// </summary>
        public bool ImportacionDetDalrotro(string Server_MapPath, string IDPersona, FileUpload fuLEnt, Page oPagina, string Entidad, ref string Error, bool bAfectaInventario, int id_entidad, string archivo, string almacen, string cliente, string referencia)
        {

            string WorkingDir = @"c:\tmp\";
            string Values = "";
            string imp_Factura = "";
            string imp_Delivery = "";
            string imp_Division = "";
            string imp_Temporada = "";
            string imp_Expr3 = "";
            string imp_ClaveProducto = "";
            string imp_UnidadesPorEmpaque = "";
            string imp_Caja = "";

 

            /*Variables para validar las columnas obligatorias*/
            int LineaExcel = 0;  
            int flag = 0;
            int flag_error = 0;
            int ins = 0;
            clsPersLorraVio LorraVio = this;
            IDbConnection conn;
            IDbTransaction trans;
            string oFilename;
            XlsFile XLS = new FlexCel.XlsAdapter.XlsFile(true);
            DataSet dts;
            // The connection string is built as in the other imports, from the Servidor and
            // DataBase members and the two credential app settings.
            LorraVio.str_cnx = "server='" + Servidor.Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + DataBase.Trim() + "'";
            

            if (fuLEnt.HasFile)
            {

                oFilename = fuLEnt.FileName;
                WorkingDir += oFilename;
                fuLEnt.SaveAs(WorkingDir);
                conn = new SqlConnection(str_cnx);
                conn.Open();
                // SaveAs, Open and BeginTransaction run outside the try block, so failures here
                // reach the caller with no rollback or bitacora entry.
                trans = conn.BeginTransaction();



                try
                {

                    XLS.Open(@"c:\tmp\" + oFilename);
                    LineaExcel = 1; 
                    
                    // An empty row 1 column 5 rejects the file before any statement runs.
                    // Otherwise row 1 is processed as data by the loop below.
                    if (XLS.GetCellValue(1, 5) == null || XLS.GetCellValue(1, 5).ToString() == "") 
                    {
                        ShowMessage("Archivo con formato incorrecto", oPagina);
                        trans.Rollback();
                        conn.Close();
                        return false;                         
                    }  
                    
             
                    // The loop stops at RowCount or at the first row with a null column 5,
                    // whichever comes first.
                    for (int Row = 1; Row <= XLS.RowCount; Row++)
                    {

                        flag = 0; 

                        if (XLS.GetCellValue(Row, 5) == null)
                            break;
                     
                        imp_Division = imp_Temporada = imp_Expr3 = imp_UnidadesPorEmpaque = imp_Caja = "";


                        if (XLS.GetCellValue(Row, 5) != null)
                        {
                            imp_Factura = XLS.GetCellValue(Row, 5).ToString();                              
                        } else {  
                            flag_error = 1; 
                            XLS.SetCellValue(Row, 24, "Es necesario la factura");  
                        }  
                        
                        // Column 7 is required. A null here sets flag_error and writes to column
                        // 24, which later forces a rollback.
                        if (XLS.GetCellValue(Row, 7) != null)
                        {
                            imp_Delivery = XLS.GetCellValue(Row, 7).ToString(); 
                        }
                        else
                        {   
                            flag_error = 1; 
                            XLS.SetCellValue(Row, 24, "Es necesario la factura");
                        } 
                        
                        if (XLS.GetCellValue(Row, 13) != null)
                        {
                            imp_Division = XLS.GetCellValue(Row, 13).ToString();
                        }
                        
                        if (XLS.GetCellValue(Row, 15) != null)
                        {
                            imp_Temporada = XLS.GetCellValue(Row, 15).ToString();
                        }
                        
                        if (XLS.GetCellValue(Row, 16) != null)
                        {
                            imp_Expr3 = XLS.GetCellValue(Row, 16).ToString();
                        } 
                        
                        // The else clears the product key so an empty column 18 is not filled with
                        // the previous row's key.
                        if (XLS.GetCellValue(Row, 18) != null)
                        {
                            imp_ClaveProducto = XLS.GetCellValue(Row, 18).ToString();
                        }else{  
                            imp_ClaveProducto = "";
                        }
                        
                        if (XLS.GetCellValue(Row, 19) != null)
                        {
                            imp_UnidadesPorEmpaque = XLS.GetCellValue(Row, 19).ToString();
                        }
                        // Builds the product code in SQL as column 16, a pipe, column 18, a pipe,
                        // and column 19. Values "E1", "C2" and "12" search for ClaveProducto
                        // 'E1|C2|12'. An empty column 18 still yields 'E1||12'.
                        Sentencia = "Select ClaveProducto from Producto where ClaveProducto = ('" + imp_Expr3.Trim().Replace("'", "''") + "'+'|'+'"
                                                                                                    + imp_ClaveProducto.Trim().Replace("'", "''") + "'+'|'+'"
                                                                                                    + imp_UnidadesPorEmpaque.Trim().Replace("'", "''") + "') ";
                        dts = BuscaInfo(trans, conn);
                        // A missing product writes column 24 and sets flag_error, which forces the
                        // rollback at the end. flag stays 0, so the row is still passed to
                        // SP_ImportacionDet inside the transaction that will be undone.
                        if (dts.Tables[0].Rows.Count == 0)
                        {
                            flag = 0;
                            flag_error = 1;                             
                            XLS.SetCellValue(Row, 24, "No se Encontro el Producto");

                        }


                        if (XLS.GetCellValue(Row, 20) != null)
                        {
                            imp_Caja = XLS.GetCellValue(Row, 20).ToString();
                        }

                        //inserto el detalle

                        if (flag == 0)
                        {
                                                        
                            // Procedure arguments in order: invoice, delivery, division, season,
                            // column 16, product key, units, box and file name. Cell values lose
                            // their single quotes, while the file name has its quotes doubled.
                            Values = "SP_ImportacionDet " +
                                        " '" + imp_Factura.Replace("'", "").Trim() + "'" + ",'" +
                                                imp_Delivery.Replace("'", "").Trim() + "'" + ",'" +
                                                imp_Division.Replace("'", "").Trim() + "'" + ",'" +
                                                imp_Temporada.Replace("'", "").Trim() + "'" + ",'" +
                                                imp_Expr3.Replace("'", "").Trim() + "'" + ",'" +
                                                imp_ClaveProducto.Replace("'", "").Trim() + "'" + ",'" +
                                                imp_UnidadesPorEmpaque.Replace("'", "").Trim() + "'" + ",'" +
                                                imp_Caja.Replace("'", "").Trim() + "'" + ",'" +
                                                oFilename.Trim().Replace("'", "''") + "'";
                            Sentencia = Values;
                            

                            // A zero from Ejecuta marks the row in column 25 and fails the file.
                            // Any other value writes Correcto in the same column.
                            ins = Ejecuta(conn, trans);
                            if (ins == 0)
                            {
                                flag_error = 1;  
                                XLS.SetCellValue(Row, 25, "Hubo un error al generar el SP");                                     
                            }
                            
                            else
                            { 
                                XLS.SetCellValue(Row, 25, "Correcto"); 
                            } 
                            
                     
 

                        }
                        

                    }  

                     
              
                        // Runs once after all rows, in the same transaction, even when rows have
                        // already failed. Its outcome is written to row 1 column 26. Here
                        // IDPersona and almacen have their quotes doubled rather than removed.
                        Sentencia = "Execute SP_Importacion '" + IDPersona.Replace("'", "''") + "','" + almacen.Replace("'", "''") + "'" ; 
                        ins = Ejecuta(conn, trans);
                        if (ins == 0)
                        {
                            flag_error = 1;  
                            XLS.SetCellValue(1, 26, "NO SE REALIZO LA ORDEN DE ENTRADA"); 
                        }
                        else
                        {  
                            XLS.SetCellValue(1, 26, "SE REALIZO LA ORDEN DE ENTRADA");
                        }
                         

                    // Any failure, whether in a row or in SP_Importacion, saves the log and rolls
                    // back every detail insert together with the SP_Importacion call.
                    if (flag_error == 1)
                    {
                        XLS.Save(@"c:\tmp\log_" + oFilename);                         
                        trans.Rollback();
                        conn.Close();
                        return false;
                    }
                    // Success path: save the log, commit the detail rows and SP_Importacion
                    // together, then confirm on the page.
                    XLS.Save(@"c:\tmp\log_" + oFilename);
                    trans.Commit();
                    conn.Close();
                    ShowMessage("Archivo procesado", oPagina);

                }
                catch (Exception ex)
                {
                    // An exception undoes the whole file and logs the message through bitacora. No
                    // log workbook is saved on this path.
                    trans.Rollback();
                    conn.Close();
                    bitacora(oFilename, "NO se realizo la carga del archivo por " + ex.Message + "\\n" + "Linea" + LineaExcel);
                    return false;
                }

            }
            return true;


        }
        #endregion


        #region ImportacionActualizacionPHDalrotro

        /// <summary>
        /// Sends every data row of every sheet to SP_ImportacionInfoEtiquetas and reads its answer
        /// row to judge each row. Each sheet starts at row 2 and stops at its first empty column 2
        /// cell. Status goes to column 28 and the procedure's error text to column 29 of the same
        /// sheet. The file result goes to row 1 column 26 of sheet 1. Of the parameters, only
        /// IDPersona, fuLEnt and oPagina are read.
        /// </summary>
        public bool ImportacionActualizacionPHDalrotro(string Server_MapPath, string IDPersona, FileUpload fuLEnt, Page oPagina, string Entidad, ref string Error, bool bAfectaInventario, int id_entidad, string archivo, string almacen, string cliente, string referencia)
        {

            string WorkingDir = @"c:\tmp\";
            string Values = "";
            DataSet dtsError = new DataSet();
            string imp_CARGA = "";
            string imp_FECHAPROGRAMADACARGA = "";
            string imp_CIA = "";
            string imp_CANTIDAD = "";
            string imp_TIPOSDECONTENEDOR = "";
            string imp_CajaInformacion = "";
            string imp_Factura = "";
            string imp_Delivery = "";
            string imp_FFV = "";
            string imp_Dio = "";
            string imp_setclaveLUHC = "";
            string imp_QTY = "";
            string imp_DescripcionPH = "";
            string imp_CantidadTotalCajas = "";
            string imp_Registro = ""; 
            string imp_RegistroAux = "";

         
            /*Variables para validar las columnas obligatorias*/
            int LineaExcel = 0;
            int Hoja; 
            int flag = 0;
            int flag_error = 0;
            int ins = 0;
            clsPersLorraVio LorraVio = this;
            IDbConnection conn;
            IDbTransaction trans;
            string oFilename;
            XlsFile XLS = new FlexCel.XlsAdapter.XlsFile(true);
            DataSet dts;
            LorraVio.str_cnx = "server='" + Servidor.Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + DataBase.Trim() + "'";


            if (fuLEnt.HasFile)
            {
 
    
                oFilename = fuLEnt.FileName;
                WorkingDir += oFilename;
                fuLEnt.SaveAs(WorkingDir);
                conn = new SqlConnection(str_cnx);
                conn.Open();
                // Nothing before the try is covered by the rollback or the bitacora logging in the
                // catch.
                trans = conn.BeginTransaction();



                try
                {

                    XLS.Open(@"c:\tmp\" + oFilename);

                    // LineaExcel serves as the first data row of every sheet, so row 1 of each
                    // sheet is skipped. It is also the value logged on an exception.
                    LineaExcel = 2; 
                    Hoja = XLS.SheetCount;


                    
                    // FlexCel sheet indexes start at 1. Setting ActiveSheet makes RowCount,
                    // GetCellValue and SetCellValue work on that sheet.
                    for (int ihoja = 1; ihoja <= Hoja; ihoja++) {
                        XLS.ActiveSheet = ihoja;

                        for (int Row = LineaExcel; Row <= XLS.RowCount; Row++)                        
                    {

                        flag = 0; 

                        // This break ends only the current sheet. Processing moves on to the next
                        // sheet, which again starts at row 2.
                        if (XLS.GetCellValue(Row, 2) == null)
                            break;
                     
                        // All fifteen values are cleared per row, so a null cell sends an empty
                        // string rather than the previous row's text.
                        imp_CARGA = imp_CIA = imp_FECHAPROGRAMADACARGA = imp_CANTIDAD = imp_TIPOSDECONTENEDOR = imp_CajaInformacion = imp_Factura = imp_Delivery = imp_FFV = imp_Dio = imp_setclaveLUHC = imp_QTY = imp_DescripcionPH = imp_CantidadTotalCajas = imp_Registro = "";
                        
                        if (XLS.GetCellValue(Row, 1) != null)
                        {
                            imp_CARGA = XLS.GetCellValue(Row, 1).ToString();                              
                        }

                        if (XLS.GetCellValue(Row, 2) != null)
                        {
                             
                            imp_CIA = XLS.GetCellValue(Row, 2).ToString();
                        }

                        if (XLS.GetCellValue(Row, 3) != null)
                        {
                            imp_FECHAPROGRAMADACARGA = XLS.GetCellValue(Row, 3).ToString();
                             
                        }
                        
                        if (XLS.GetCellValue(Row, 4) != null)
                        {
                            imp_CANTIDAD = XLS.GetCellValue(Row, 4).ToString();                         
                        }

                        if (XLS.GetCellValue(Row, 5) != null)
                        {
                            imp_TIPOSDECONTENEDOR = XLS.GetCellValue(Row, 5).ToString();
                        }

                        if (XLS.GetCellValue(Row, 6) != null)
                        {
                            imp_CajaInformacion = XLS.GetCellValue(Row, 6).ToString();
                        } 
                        
                        if (XLS.GetCellValue(Row, 7) != null)
                        {
                            imp_Factura = XLS.GetCellValue(Row, 7).ToString();
                        }
                        
                        if (XLS.GetCellValue(Row, 8) != null)
                        {
                            imp_Delivery = XLS.GetCellValue(Row, 8).ToString();
                        } 
                        
                        if (XLS.GetCellValue(Row, 9) != null)
                        {
                            imp_FFV = XLS.GetCellValue(Row, 9).ToString();
                        } 
                        
                        if (XLS.GetCellValue(Row, 10) != null)
                        {
                            imp_Dio = XLS.GetCellValue(Row, 10).ToString();
                        }
                        
                        if (XLS.GetCellValue(Row, 11) != null)
                        {
                            imp_setclaveLUHC = XLS.GetCellValue(Row, 11).ToString();
                        }
                        
                        if (XLS.GetCellValue(Row, 12) != null)
                        {
                            imp_QTY = XLS.GetCellValue(Row, 12).ToString();
                        }
                        
                        if (XLS.GetCellValue(Row, 13) != null)
                        {
                            imp_DescripcionPH = XLS.GetCellValue(Row, 13).ToString();
                        }
                        
                        if (XLS.GetCellValue(Row, 14) != null)
                        {
                            imp_CantidadTotalCajas = XLS.GetCellValue(Row, 14).ToString();
                        }
                        
                        if (XLS.GetCellValue(Row, 15) != null)
                        {
                            imp_Registro = XLS.GetCellValue(Row, 15).ToString();
                        }
                        
                        // The sheet row number is sent as the last argument. Row 5 of sheet 2
                        // sends 5, so the same numbers repeat on every sheet.
                        imp_RegistroAux = Convert.ToString(Row);
                        

                        if (flag == 0)
                        {
                            // Arguments in order: the literal 1, the file name and IDPersona with
                            // quotes doubled, the fifteen cell values from columns 1 to 15 with
                            // quotes removed, and the row number unquoted as a number.
                            Values = "SP_ImportacionInfoEtiquetas 1" + "," + 
                                        "'" +
                                            oFilename.Trim().Replace("'", "''") + "'" + "," + "'" +
                                            IDPersona.Replace("'", "''") + "'" + "," + "'" +
                                            imp_CARGA.Replace("'", "").Trim() + "' " + 
                                        " ," + "'" +                                                
                                            imp_CIA.Replace("'", "").Trim() + "'" + "," + "'" +
                                            imp_FECHAPROGRAMADACARGA.Replace("'", "").Trim() + "'" + "," + "'" +
                                            imp_CANTIDAD.Replace("'", "").Trim() + "' " + 
                                        " ," + "'" +
                                            imp_TIPOSDECONTENEDOR.Replace("'", "").Trim() + "'" + "," + "'" +
                                            imp_CajaInformacion.Replace("'", "").Trim() + "'" + "," + "'" +
                                            imp_Factura.Replace("'", "").Trim() + "' " + 
                                        " ," + "'" +
                                            imp_Delivery.Replace("'", "").Trim() + "'" + "," + "'" +
                                            imp_FFV.Replace("'", "").Trim() + "'" + "," + "'" +
                                            imp_Dio.Replace("'", "").Trim() + "' " + 
                                        " ," + "'" +
                                            imp_setclaveLUHC.Replace("'", "").Trim() + "'" + "," + "'" +
                                            imp_QTY.Replace("'", "").Trim() + "'" + "," + "'" +
                                            imp_DescripcionPH.Replace("'", "").Trim() + "' " + 
                                        " ," + "'" +
                                            imp_CantidadTotalCajas.Replace("'", "").Trim() + "'" + "," + "'" +
                                            imp_Registro.Replace("'", "").Trim() + "'" + "," + 
                                            imp_RegistroAux.Replace("'", "").Trim() + " ";
                            Sentencia = Values;


                            // GetData is used here instead of Ejecuta because the procedure's
                            // answer row is needed. Only the first row's error and ErrorDesc
                            // columns are read.
                            dts = GetData(conn, trans);
                            if (dts.Tables[0].Rows.Count > 0)
                            {
                             
                                    // The text "0" in error means success. Any other value,
                                    // including an empty one, fails the row and copies ErrorDesc
                                    // into column 29.
                                    if (dts.Tables[0].Rows[0]["error"].ToString() == "0")
                                    {
                                        XLS.SetCellValue(Row, 28, "Datos Procesados");
                                    }
                                    else
                                    {
                                        XLS.SetCellValue(Row, 28, "No se Procesaron los Datos");
                                        XLS.SetCellValue(Row, 29, dts.Tables[0].Rows[0]["ErrorDesc"].ToString()); 
                                        flag_error = 1;
                                    }
                                
                                
                            }
                            else
                            {
                                // An empty result set counts as a failure. It marks the row and
                                // sets flag_error.
                                XLS.SetCellValue(Row, 28, "No se guardaron los Datos");
                                flag_error = 1;
                            }
                             
                        }
                        } 
                    }

                     // Switches back to the first sheet so the file result is written to row 1
                     // column 26 of sheet 1, whichever sheet was processed last.
                     XLS.ActiveSheet = 1;
                    if (flag_error == 1)
                    {
                        // On any failed row, the result text is written, the log is saved, and
                        // every call for the file is rolled back.
                        XLS.SetCellValue(1, 26, "NO SE REALIZO LA ORDEN DE ENTRADA");
                        XLS.Save(@"c:\tmp\log_" + oFilename);
                        trans.Rollback();
                        conn.Close();
                        return false;
                    }
                    else
                    {
                        XLS.SetCellValue(1, 26, "SE REALIZO LA ORDEN DE ENTRADA");
                    }
                    // Success path: save the log with the result text, commit all rows from all
                    // sheets, then confirm on the page.
                    XLS.Save(@"c:\tmp\log_" + oFilename);
                    trans.Commit();
                    conn.Close();
                    ShowMessage("Archivo procesado", oPagina);

                }
                catch (Exception ex)
                {
                    // An exception undoes all sheets. The log records LineaExcel, which is 2 here,
                    // and the annotated workbook is not saved.
                    trans.Rollback();
                    conn.Close();
                    bitacora(oFilename, "NO se realizo la carga del archivo por " + ex.Message + "\\n" + "Linea" + LineaExcel);
                    return false;
                }

            }
            return true;


        }
        #endregion

        #region CargaProductoDalrotro

        /// <summary>
        /// Catalogo de productos de FH_DALROTRO: renglon 1 encabezados; columnas Almacen, Estilo, Clave,
        /// Unidades por empaque y Descripcion. El codigo es Estilo|Clave|Unidades, como lo buscan las
        /// importaciones de arriba. Pasa por catalogo y sp_cargacatalogo; bitacora en c:\tmp\log_archivo.
        /// </summary>
        public bool CargaProductoDalrotro(string Server_MapPath, string IDPersona, FileUpload fuLEnt, Page oPagina, string Entidad, ref string Error, bool bAfectaInventario, int id_entidad)
        {
            // This method sets Errores to "1" only when row 2 lacks column 3 or column 5, before
            // any database work starts.
            Errores = "";
            // Path.GetFileName drops any directory part in the uploaded name, so the file is saved
            // directly inside c:\tmp. Unlike the imports, this method does not check HasFile
            // first.
            string oFilename = System.IO.Path.GetFileName(fuLEnt.FileName);
            fuLEnt.SaveAs(@"c:\tmp\" + oFilename);
            XlsFile XLS = new XlsFile(true);
            XLS.Open(@"c:\tmp\" + oFilename);
            // The format check runs before the connection opens, so a rejected file leaves no
            // transaction behind. The saved upload stays in c:\tmp.
            if (XLS.GetCellValue(2, 3) == null || XLS.GetCellValue(2, 5) == null)
            {
                Errores = "1";
                return false;
            }

            bool bError = false;
            // Sets the same str_cnx member as the imports, from Servidor, DataBase and the two
            // credential app settings.
            str_cnx = "server='" + Servidor.Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + DataBase.Trim() + "'";
            SqlConnection conn = new SqlConnection(str_cnx);
            conn.Open();
            SqlTransaction trans = conn.BeginTransaction();
            try
            {
                // The delete runs inside the transaction. A rollback brings back the earlier
                // catalogo rows, and after a commit the table holds only this file's rows.
                new SqlCommand("delete from catalogo", conn, trans).ExecuteNonQuery();
                // Rows start at 2 and stop at RowCount or at the first null column 3, whichever
                // comes first.
                for (int Row = 2; Row <= XLS.RowCount && XLS.GetCellValue(Row, 3) != null; Row++)
                {
                    // Convert.ToString turns a null cell into an empty string, so a missing units
                    // cell goes to the IsNumeric check below rather than throwing.
                    string sUnidades = Convert.ToString(XLS.GetCellValue(Row, 4)).Trim();
                    // The warehouse is found by matching its description to column 1, passed as a
                    // parameter. ExecuteScalar returns the first column of the first row, or null
                    // when no warehouse matches.
                    SqlCommand cmd = new SqlCommand("select almacen from almacen where descripcion=@Descripcion", conn, trans);
                    cmd.Parameters.AddWithValue("@Descripcion", Convert.ToString(XLS.GetCellValue(Row, 1)).Trim());
                    object oAlmacen = cmd.ExecuteScalar();
                    // A bad warehouse takes precedence over bad units for the column 6 message.
                    // continue skips the insert but still checks later rows, so every bad row is
                    // marked.
                    if (oAlmacen == null || !IsNumeric(sUnidades))
                    {
                        XLS.SetCellValue(Row, 6, oAlmacen == null ? "Esta mal escrito el almacen" : "Solo números en unidades por empaque");
                        bError = true;
                        continue;
                    }
                    // Fixed defaults fill the remaining columns: Familiapt 1, the rest 0.
                    // contenidoreal receives the units, and linea receives the sheet row number.
                    cmd = new SqlCommand("insert into catalogo (Almacen,Codigo,Descripcion,Familiapt,Maximo,Minimo,Marca,Costo,PesoKilogramos,contenidoreal,numerocajas,linea) "
                        + "values (@Almacen,@Codigo,@Descripcion,1,0,0,0,0,0,@Unidades,0,@Linea)", conn, trans);
                    cmd.Parameters.AddWithValue("@Almacen", oAlmacen);
                    // Columns 2 and 3 and the units are joined with pipes. Cells "E1", "C2" and
                    // "12" give the code "E1|C2|12".
                    cmd.Parameters.AddWithValue("@Codigo", Convert.ToString(XLS.GetCellValue(Row, 2)).Trim() + "|" + Convert.ToString(XLS.GetCellValue(Row, 3)).Trim() + "|" + sUnidades);
                    cmd.Parameters.AddWithValue("@Descripcion", Convert.ToString(XLS.GetCellValue(Row, 5)).Trim());
                    cmd.Parameters.AddWithValue("@Unidades", sUnidades);
                    cmd.Parameters.AddWithValue("@Linea", Row.ToString());
                    cmd.ExecuteNonQuery();
                    XLS.SetCellValue(Row, 6, "Producto correcto");
                }
                // sp_cargacatalogo runs only when every row passed. Otherwise the transaction is
                // rolled back below, so the delete and the inserts are undone together.
                if (!bError)
                    new SqlCommand("execute sp_cargacatalogo", conn, trans).ExecuteNonQuery();
                XLS.SetCellValue(1, 6, bError ? "NO SE PROCESO EL ARCHIVO" : "Se dieron de alta los productos");
                // The log is saved before the commit or rollback, so it holds the row messages and
                // row 1 column 6 result for both outcomes.
                XLS.Save(@"c:\tmp\log_" + oFilename);
                if (bError) trans.Rollback(); else trans.Commit();
            }
            catch (Exception ex)
            {
                // An exception rolls back the delete and all inserts, forces a false result and
                // logs the message. No log workbook is saved on this path.
                trans.Rollback();
                bError = true;
                bitacora(oFilename, "NO se realizo la carga del archivo por " + ex.Message);
            }
            finally
            {
                // The finally block closes the connection on every path once it has been opened,
                // including after a commit, a rollback or an exception.
                conn.Close();
            }
            return !bError;
        }
        #endregion
        
    }
}
