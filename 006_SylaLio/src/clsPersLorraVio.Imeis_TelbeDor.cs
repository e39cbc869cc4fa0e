/*
 * Imports two kinds of uploaded Excel sheets into SQL Server, using one transaction per upload,
 * and writes a result for each row back into a log_ copy of the sheet. GuardaImeis reads device
 * rows and finds or creates an import header for each customer number through stored procedures.
 * It adds a detail for each row, then generates distribution orders and writes the resulting
 * incident ids into column 15. TelbeDorOs checks a ten-column header and updates service-order
 * details row by row, carrying state across consecutive rows of the same ticket. Both methods
 * assign the shared Sentencia field just before each BuscaInfoParametros call, which runs that
 * text with positional @p parameters on the open transaction. A failure on any row rolls back the
 * whole upload, so nothing is committed unless every row succeeds.
 */
using System;
using System.Linq;
using FlexCel.Core;
using FlexCel.Pdf;
using FlexCel.XlsAdapter;
using FlexCel.Render;
using FlexCel.Report;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;


namespace SylaLio
{
    public partial class clsPersLorraVio
    {
       

        //Funciones ImportacionImeis

       
        public bool GuardaImeis(string Server_MapPath, string IDPersona, FileUpload fuLEnt, Page oPagina, string Entidad, ref string Error, bool bAfectaInventario, int id_entidad, int clientegrupo)
        {

            // Uploads are saved in this fixed folder under the file name sent by the client. The
            // annotated copy is written to the same folder under the same name with a log_ prefix.
            string dir = "c:\\tmp\\";
        
            string Hoja02 = "";
            string Folio = "";
            string imei = "";
            string marca = "";
            string modelo = "";
            string imsi_acc = "";
            string iccid_acc = "";
            string imp_cliente = "";
            string imp_factura = "";
            string id_importacion = "";
            string id_imp = "";
            string id_det = "";

            // fil is set to 1 once the workbook opens and never changes afterwards. The value
            // passed to bitacora therefore only shows whether the failure came before opening (0)
            // or after it (1).
            int fil = 0;
            // REG marks the current row as invalid and is reset for each row. cargafallida marks
            // the whole upload, and once it is 1 it forces a rollback after the loop, even if
            // later rows are valid.
            int REG = 0;
            int cargafallida = 0;

        

            // The server and database come from the Servidor and DataBase fields, and the
            // credentials come from appSettings. The result is stored in the shared str_cnx field
            // before the connection is opened.
            str_cnx = "server='" + Servidor.Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + DataBase.Trim() + "'";
            System.Data.IDbConnection oDbConnection = new System.Data.SqlClient.SqlConnection(str_cnx);
            oDbConnection.Open();
            // The transaction begins before the file check, so every lookup and procedure call
            // below runs inside it. Every exit path has to either roll back or commit, and then
            // close the connection.
            IDbTransaction oDbTransaction = oDbConnection.BeginTransaction();
           
            // When no file was posted, the transaction is rolled back and execution falls through
            // to the final return true.
            if (fuLEnt.HasFile)
            {
                string strPathFileNameEntOrg = fuLEnt.FileName;
                dir = dir + strPathFileNameEntOrg;
                fuLEnt.SaveAs(dir);

                // Passing true to XlsFile allows later Save calls to overwrite an existing log_
                // file. This happens on repeated uploads of the same name and in the catch block,
                // which saves twice.
                FlexCel.XlsAdapter.XlsFile xls = new FlexCel.XlsAdapter.XlsFile(true);
                try
                {


                    xls.Open("c:\\tmp\\" + strPathFileNameEntOrg);
                    fil = 1;
                  
                    
                    // Only the header cell in column 2 is checked. If that cell is empty, ToString
                    // throws, and the catch block below rolls back and writes the bitacora entry.
                    if(xls.GetCellValue(1,2).ToString()!="Folio Orden")
                    {
                      ShowMessage("Archivo con formato incorrecto",oPagina);
                      oDbTransaction.Rollback(); oDbConnection.Close();
                      return false;
                    }

                    cargafallida = 0;

                    // FlexCel cell coordinates are 1-based: row 1 is the header and data starts at
                    // row 2. The scan stops at the first row whose column 3 (customer number) is
                    // empty, even if filled rows follow it.
                    for (int iRow = 2; iRow <= xls.RowCount; iRow++)
                    {

                        REG = 0;

                        if (xls.GetCellValue(iRow, 3) == null)
                        {
                            break;
                        }

                        if (xls.GetCellValue(iRow, 2) != null)
                        {
                            // Folio (column 2) is optional and becomes an empty string when the
                            // cell is blank. It is passed last to the detail procedure.
                            Folio = (xls.GetCellValue(iRow, 2)).ToString();
                        }
                        else
                        {
                            Folio = "";
                        }


                       
                        //Variables Importacion en la Cabecera

                        if (xls.GetCellValue(iRow, 3) != null)
                        {
                            imp_factura = (xls.GetCellValue(iRow, 3)).ToString();

                        // Sentencia must be assigned before each BuscaInfoParametros call because
                        // that method reads it. Here the customer number from column 3 is bound to
                        // @p0 and matched against cliente.numerocliente.
                        Sentencia = "Select cliente from cliente where numerocliente=@p0";

                         DataSet oDSDatosConsultas = BuscaInfoParametros(oDbTransaction, oDbConnection, imp_factura);
                            
                            // If no cliente row matches, this row is marked invalid and the upload
                            // is marked failed, with the reason written in column 14. The other
                            // columns are still read, but no header or detail is saved for the
                            // row.
                            if (oDSDatosConsultas.Tables[0].Rows.Count == 0)
                            {
                                
                                //No existe Cliente
                                xls.SetCellValue(iRow, 14, "No esta dado de alta el cliente");
                                cargafallida = 1;
                                 REG = 1;
                            }
                            else
                            {
                                imp_factura = (xls.GetCellValue(iRow, 3)).ToString();
                            }
                        }
                        else
                        {
                            xls.SetCellValue(iRow, 14, "Es necesario el punto de servicio");
                            cargafallida = 1;
                            REG = 1;
                        }


                        if (xls.GetCellValue(iRow, 4) != null)
                        {
                            // Hoja02 (column 4) is passed only to the header procedure, as its
                            // fifth value.
                            Hoja02 = (xls.GetCellValue(iRow, 4)).ToString();
                        }
                        else
                        {
                            Hoja02 = "";
                        }



                       //Detalle
                         if (xls.GetCellValue(iRow, 5) != null)
                         {
                             // IMSI and ICCID (columns 5 and 6) also go only to the header
                             // procedure. When a header for the customer number already exists,
                             // the values of later rows are not sent anywhere.
                             imsi_acc = (xls.GetCellValue(iRow, 5)).ToString();

                         }
                         else
                         {
                             imsi_acc = "";
                         }


                        

                         if (xls.GetCellValue(iRow, 6) != null)
                         {
                             iccid_acc = (xls.GetCellValue(iRow, 6)).ToString();
                         }
                         else
                         {
                             iccid_acc = "";
                         }


                         if (xls.GetCellValue(iRow, 7) != null)
                         {
                             imei = (xls.GetCellValue(iRow, 7)).ToString();

                         }
                         else
                         {
                             imei = "";
                         }
         
                         if (xls.GetCellValue(iRow, 8) != null)
                         {

                             // A blank marca or modelo becomes "0", not an empty string, before it
                             // reaches sp_CargaImeisDet.
                             marca = (xls.GetCellValue(iRow, 8)).ToString();
                         }
                         else
                         {
                              marca = "0";
                         }

                         if (xls.GetCellValue(iRow, 9) != null)
                         {

                             modelo = (xls.GetCellValue(iRow, 9)).ToString();


                         }
                         else
                         {
                             modelo = "0";
                         }

                         if (xls.GetCellValue(iRow, 10) != null)
                         {
                             // Column 10 is read only when it has a value, so a blank cell leaves
                             // the previous row's imp_cliente in place.
                             imp_cliente= (xls.GetCellValue(iRow, 10)).ToString();

                         }

                         if (REG == 0)
                         {

                             // Looks for an open header (id_incidencia still null) for this
                             // customer number. Because the query runs on the same transaction, it
                             // sees a header created for an earlier row. All rows with one
                             // customer number therefore share one header: for example, rows 2 and
                             // 5 with customer 1001 create the header at row 2 and add only a
                             // detail at row 5.
                             Sentencia = "select id_importacion from importacioncab where id_incidencia is null and imp_factura =@p0";
                             DataSet oDSDatosConsultasimp = BuscaInfoParametros(oDbTransaction, oDbConnection, imp_factura.Trim());
                             if (oDSDatosConsultasimp.Tables[0].Rows.Count == 0)
                             {
                               
                                 
                                 //id_importacion

                                 Sentencia = "execute sp_CargaImeisCab @p0,@p1,@p2,@p3,@p4,'RECOLECCIONES',@p5";

                                 // The procedure text has the literal 'RECOLECCIONES' between @p4
                                 // and @p5. The six values therefore bind in this order: customer
                                 // number, IMSI, ICCID, uploaded file name, Hoja02 and
                                 // clientegrupo.
                                 DataSet oDSDatosConsultas2 = BuscaInfoParametros(oDbTransaction, oDbConnection, imp_factura.Trim(), imsi_acc.Trim(), iccid_acc.Trim(), strPathFileNameEntOrg.Trim(), Hoja02.Trim(), clientegrupo);

                                if (oDSDatosConsultas2.Tables[0].Rows.Count > 0)
                                {


                                    // The procedure reports success with an Error column equal to
                                    // "0". Any other value, or no returned row, fails the row and
                                    // writes the message to column 21 rather than column 14.
                                    if (oDSDatosConsultas2.Tables[0].Rows[0]["Error"].ToString().Trim() == "0")
                                    {
                                        id_imp = oDSDatosConsultas2.Tables[0].Rows[0]["id_imp"].ToString().Trim();



                                        Sentencia = "execute sp_CargaImeisDet @p0,@p1,@p2,@p3,@p4";
                                       
                                        // The detail is bound as the new id_imp, then the IMEI
                                        // with apostrophes removed, then modelo before marca, then
                                        // Folio. The branch for an existing header uses the same
                                        // order.
                                        DataSet oDSDatosConsultas3 = BuscaInfoParametros(oDbTransaction, oDbConnection, id_imp, imei.Trim().Replace("'", ""), modelo.Trim(), marca.Trim(), Folio.Trim());

                                        if (oDSDatosConsultas3.Tables[0].Rows.Count > 0)
                                        {
                                            if (oDSDatosConsultas3.Tables[0].Rows[0]["Error"].ToString().Trim() == "0")
                                            {
                                                id_det = oDSDatosConsultas3.Tables[0].Rows[0]["imp_det"].ToString().Trim();

                                            }
                                            else
                                            {
                                                cargafallida = 1;
                                                xls.SetCellValue(iRow, 21, "Hubo un error al guardar el detalle");

                                            }
                                        }
                                        else
                                        {
                                            cargafallida = 1;
                                            xls.SetCellValue(iRow, 21, "Hubo un error al guardar el detalle");

                                        }

                                    }
                                    else
                                    {
                                        cargafallida = 1;
                                        xls.SetCellValue(iRow, 21, "Hubo un error al guardar la cabecera");
                                    }

                                }
                                else
                                {
                                    cargafallida = 1;
                                    xls.SetCellValue(iRow, 21, "Hubo un error al guardar la cabecera");

                                }
                             }
                             else
                            {

                                //Solo Metemos Detalle con la misma factura
                                id_importacion = oDSDatosConsultasimp.Tables[0].Rows[0]["id_importacion"].ToString();

                                // An open header already exists for this customer number, so the
                                // first one returned is reused and only the detail is added to it.
                                Sentencia = "execute sp_CargaImeisDet @p0,@p1,@p2,@p3,@p4";
                                DataSet oDSDatosConsultas2 = BuscaInfoParametros(oDbTransaction, oDbConnection, id_importacion, imei.Trim().Replace("'", ""), modelo.Trim(), marca.Trim(), Folio.Trim());

                                if (oDSDatosConsultas2.Tables[0].Rows.Count > 0)
                                {
                                    // The same success rule as for the header applies here: Error
                                    // "0" means saved, and anything else, or no row, writes the
                                    // detail message to column 21.
                                    if (oDSDatosConsultas2.Tables[0].Rows[0]["Error"].ToString().Trim() == "0")
                                    {
                                        id_det = oDSDatosConsultas2.Tables[0].Rows[0]["imp_det"].ToString().Trim();

                                    }
                                    else
                                    {
                                        cargafallida = 1;
                                        xls.SetCellValue(iRow, 21, "Hubo un error al guardar el detalle");
                                    }

                                }
                                else
                                {
                                    cargafallida = 1;
                                    xls.SetCellValue(iRow, 21, "Hubo un error al guardar el detalle");
                                }

                            }

                         }
                       

                       
                    }

                    // Every row is processed before this decision, so the log copy shows the
                    // reason for every failing row at once. Then the transaction is rolled back
                    // and none of the headers or details are kept.
                    if (cargafallida == 1)
                    {
                        xls.Save("c:\\tmp\\log_" + strPathFileNameEntOrg);
                        oDbTransaction.Rollback(); oDbConnection.Close();
                        return false;
                    }

                    //Genera Ordenes de Distribucion
                    Sentencia = "execute sp_GeneraOrdendistribucionImeis @p0";
                    // Distribution orders are generated for IDPersona inside the same transaction,
                    // so they are discarded if a later check fails.
                    DataSet oDSDatosConsultas3a = BuscaInfoParametros(oDbTransaction, oDbConnection, IDPersona);
                    int id = oDSDatosConsultas3a.Tables.Count;
                    // The status is read from the last result set the procedure returns; for
                    // example, three tables give index 2. An error value of "1", or an empty last
                    // table, fails the upload.
                    id = id - 1;
                    if (oDSDatosConsultas3a.Tables[id].Rows.Count > 0)
                    {
                        if (oDSDatosConsultas3a.Tables[id].Rows[0]["error"].ToString().Trim() == "1")
                        {
                            //Ocurrio un error al generar Ordenes de Distribucion
                            xls.SetCellValue(2, 15, "Error al generar las ordenes de distribucion");
                            // This message is written to column 15 of the first data row, the same
                            // column that the next pass fills with incident ids.
                            cargafallida = 1;
                        }
                    }
                    else
                    {
                        // An empty status table counts as a failure, but no message is written to
                        // the sheet.
                        cargafallida = 1;
                    }

                    //Buscar Numero de Orden de Distribucion
                  
                    for (int iRow = 2; iRow <= xls.RowCount; iRow++)
                    {

                        // This second pass stops at the same empty column 3 as the first pass. It
                        // writes no message of its own, and rows with no matching open header keep
                        // column 15 unchanged.
                        if (xls.GetCellValue(iRow, 3) == null)
                        {
                            break;
                        }

                        Sentencia = "Select id_incidencia,Imp_Status from importacioncab where imp_Factura=@p0 and (Imp_Status='' or Imp_Status is null) order by id_incidencia desc";
                        // For each row, column 15 receives the highest id_incidencia among headers
                        // for this trimmed customer number whose Imp_Status is empty or null.
                        DataSet oDSDatosConsultas4a = BuscaInfoParametros(oDbTransaction, oDbConnection, (xls.GetCellValue(iRow, 3)).ToString().Trim());
                        if (oDSDatosConsultas4a.Tables[0].Rows.Count > 0)
                        {
                         xls.SetCellValue(iRow, 15, oDSDatosConsultas4a.Tables[0].Rows[0]["id_incidencia"].ToString().Trim());
                        }

                       

                    }



                    // This second check covers failures from order generation, which were flagged
                    // after the first check had already passed.
                    if (cargafallida == 1)
                    {
                        xls.Save("c:\\tmp\\log_" + strPathFileNameEntOrg);
                        oDbTransaction.Rollback(); oDbConnection.Close();
                        return false;
                    }


                    // The log copy is also written on success, before the commit, so the user gets
                    // the incident ids written in column 15.
                    xls.Save("c:\\tmp\\log_" + strPathFileNameEntOrg);

                    oDbTransaction.Commit();
                    oDbConnection.Close();

                    ShowMessage("Archivo procesado", oPagina);
                }
                catch (System.Exception tableExc)
                {
                    // Any exception rolls back, closes the connection and records the exception
                    // message together with fil through bitacora. The annotated sheet is saved
                    // both before and after the logging call.
                    xls.Save("c:\\tmp\\log_" + strPathFileNameEntOrg);
                    oDbTransaction.Rollback(); oDbConnection.Close();
                    bitacora(strPathFileNameEntOrg, "NO se realizo la carga del archivo por " + tableExc.Message + "\\nLinea" + fil.ToString());
                    xls.Save("c:\\tmp\\log_" + strPathFileNameEntOrg);
                    return false;
                }


            }
            else
            {
                oDbTransaction.Rollback(); oDbConnection.Close();
            }
            // Reached both after a successful commit and when no file was posted.
            return true;
        }


        /// <summary>
        /// Checks a ten-column sheet and updates each service-order detail through
        /// sp_ActualizaOsDetalle. It uses the same single transaction, all-or-nothing rule and log_
        /// copy as GuardaImeis, with messages written to column 12.
        /// </summary>
        public bool TelbeDorOs(string Server_MapPath, string IDPersona, FileUpload fuLEnt, Page oPagina, string Entidad, ref string Error, bool bAfectaInventario, int id_entidad)
        {

            string dir = "c:\\tmp\\";

            string Folio = "";
            string OS = "";
            string ts = "";
            string cac = "";
            string estatus = "";
            string inc = "";
            string operador = "";
            string Contacto = "";
            string Notas = "";
            // ticket holds the previous row's Folio, so parcial and control carry over across
            // consecutive rows of the same ticket and reset when the ticket changes.
            string ticket = "";

            // A row with no incidence, or with any incidence other than 371, sets control to 1; a
            // row with 371 sets parcial to 2. A row can be saved only when control is 1 and
            // parcial is 0.
            int parcial = 0;
            int control = 0;
            int fil = 0;
            int REG = 0;
            int cargafallida = 0;



            str_cnx = "server='" + Servidor.Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + DataBase.Trim() + "'";
            System.Data.IDbConnection oDbConnection = new System.Data.SqlClient.SqlConnection(str_cnx);
            oDbConnection.Open();
            IDbTransaction oDbTransaction = oDbConnection.BeginTransaction();

            if (fuLEnt.HasFile)
            {
                string strPathFileNameEntOrg = fuLEnt.FileName;
                dir = dir + strPathFileNameEntOrg;
                fuLEnt.SaveAs(dir);

                FlexCel.XlsAdapter.XlsFile xls = new FlexCel.XlsAdapter.XlsFile(true);
                try
                {


                    xls.Open("c:\\tmp\\" + strPathFileNameEntOrg);
                    fil = 1;

                    //Validando los Headers
                    if (xls.GetCellValue(1, 1).ToString().Trim() != "Ticket")
                    {
                        // Each header in row 1 is trimmed and compared with exact, case-sensitive
                        // text. The first mismatch names its column in the message and rolls back.
                        // An empty header cell makes ToString throw, and the catch block handles
                        // it.
                        ShowMessage("Archivo con formato incorrecto en la columna 1", oPagina);
                        oDbTransaction.Rollback(); oDbConnection.Close();
                        return false;
                    }

                    if (xls.GetCellValue(1, 2).ToString().Trim() != "OS")
                    {
                        ShowMessage("Archivo con formato incorrecto en la columna 2", oPagina);
                        oDbTransaction.Rollback(); oDbConnection.Close();
                        return false;
                    }

                    if (xls.GetCellValue(1, 3).ToString().Trim() != "TIPO DE SERVICIO")
                    {
                        ShowMessage("Archivo con formato incorrecto en la columna 3", oPagina);
                        oDbTransaction.Rollback(); oDbConnection.Close();
                        return false;
                    }

                    if (xls.GetCellValue(1, 4).ToString().Trim() != "CAC (SERÍA CON CLAVE)")
                    {
                        ShowMessage("Archivo con formato incorrecto en la columna 4", oPagina);
                        oDbTransaction.Rollback(); oDbConnection.Close();
                        return false;
                    }

                    if (xls.GetCellValue(1, 5).ToString().Trim() != "ESTATUS")
                    {
                        ShowMessage("Archivo con formato incorrecto en la columna 5", oPagina);
                        oDbTransaction.Rollback(); oDbConnection.Close();
                        return false;
                    }

                    if (xls.GetCellValue(1, 6).ToString().Trim() != "Incidencia por clave")
                    {
                        ShowMessage("Archivo con formato incorrecto en la columna 6", oPagina);
                        oDbTransaction.Rollback(); oDbConnection.Close();
                        return false;
                    }

                    if (xls.GetCellValue(1, 7).ToString().Trim() != "OPERADOR")
                    {
                        ShowMessage("Archivo con formato incorrecto en la columna 7", oPagina);
                        oDbTransaction.Rollback(); oDbConnection.Close();
                        return false;
                    }

                    if (xls.GetCellValue(1, 8).ToString().Trim() != "CONTACTO")
                    {
                        ShowMessage("Archivo con formato incorrecto en la columna 8", oPagina);
                        oDbTransaction.Rollback(); oDbConnection.Close();
                        return false;
                    }

                    if (xls.GetCellValue(1, 9).ToString().Trim() != "Fecha")
                    {
                        ShowMessage("Archivo con formato incorrecto en la columna 9", oPagina);
                        oDbTransaction.Rollback(); oDbConnection.Close();
                        return false;
                    }

                    if (xls.GetCellValue(1, 10).ToString().Trim() != "Notas")
                    {
                        ShowMessage("Archivo con formato incorrecto en la columna 10", oPagina);
                        oDbTransaction.Rollback(); oDbConnection.Close();
                        return false;
                    }




                    // Data starts at row 2 and ends at the first row whose ticket cell (column 1)
                    // is empty.
                    for (int iRow = 2; iRow <= xls.RowCount; iRow++)
                    {
                        REG = 0;

                        if (xls.GetCellValue(iRow, 1) == null)
                        {
                            break;
                        }

                        if (xls.GetCellValue(iRow, 1) != null)
                        {
                            Folio = (xls.GetCellValue(iRow, 1)).ToString();
                        }
                        else
                        {
                            xls.SetCellValue(iRow, 12, "Es necesario el ticket");
                            REG = 1;
                            cargafallida = 1;
                        }

                        // Starting a new ticket clears both flags. For example, with tickets A, A,
                        // B the flags reset at the first A (ticket starts empty) and at B, but not
                        // between the two A rows.
                        if (Folio != ticket)
                        {
                            parcial = 0;
                            control = 0;
                        }


                        if (xls.GetCellValue(iRow, 2) != null)
                        {
                            OS = (xls.GetCellValue(iRow, 2)).ToString();
                        }
                        else
                        {
                        // When a required cell is blank, its variable keeps the previous row's
                        // value. REG = 1 still prevents this row from being saved.
                        xls.SetCellValue(iRow, 12, "Es necesario el os");
                            REG = 1;
                            cargafallida = 1;
                        }

                        if (xls.GetCellValue(iRow, 3) != null)
                        {
                            // Tipo de servicio (column 3) is optional and is sent as an empty
                            // string when blank.
                            ts = (xls.GetCellValue(iRow, 3)).ToString();
                        }
                        else
                        {
                            ts = "";
                        }
                       

                        if (xls.GetCellValue(iRow, 4) != null)
                        {
                            cac = (xls.GetCellValue(iRow, 4)).ToString();
                        }
                        else
                        {
                      
                            xls.SetCellValue(iRow, 12, "Es necesario el cac");
                            REG = 1;
                            cargafallida = 1;
                        }

                        if (xls.GetCellValue(iRow, 5) != null)
                        {
                            estatus = (xls.GetCellValue(iRow, 5)).ToString();
                        }
                        else
                        {
                            xls.SetCellValue(iRow, 12, "Es necesario el cac");
                            REG = 1;
                            cargafallida = 1;
                        }


                        if (xls.GetCellValue(iRow, 6) != null)
                        {
                            // Column 6 decides the flags for the ticket. For ticket A with
                            // incidences 12 then 371, the first row is saved and the second is
                            // marked incongruent. With 371 then 12, both rows are incongruent,
                            // because parcial stays 2 until the ticket changes.
                            inc = (xls.GetCellValue(iRow, 6)).ToString();
                            if (inc == "")
                            {
                                control = 1;
                            }
                            else
                            {
                                if (inc == "371")
                                {
                                    parcial = 2;
                                }
                                else
                                {                                    //No es Parcial                                        
                                    control = 1;
                                }

                            }                        
                            
                        }
                        else
                        {
                            // A blank incidence cell is treated the same as an empty string, so it
                            // sets control.
                            inc = "";
                            control = 1;
                        }


                        if (xls.GetCellValue(iRow, 7) != null)
                        {

                            operador = (xls.GetCellValue(iRow, 7)).ToString();


                        }
                        else
                        {
                            xls.SetCellValue(iRow, 12, "Es necesario el operador");
                            REG = 1;
                            cargafallida = 1;
                        }

                        if (xls.GetCellValue(iRow, 8) != null)
                        {
                            // CONTACTO and Notas are optional and are sent as empty strings when
                            // blank.
                            Contacto = (xls.GetCellValue(iRow, 8)).ToString();

                        }
                        else
                        {
                            Contacto = "";
                        }

                        if (xls.GetCellValue(iRow, 10) != null)
                        {
                            Notas = (xls.GetCellValue(iRow, 10)).ToString();
                        }
                        else
                        {
                            Notas = "";
                        }



                         if (xls.GetCellValue(iRow, 7) != null)
                        {
                            operador = (xls.GetCellValue(iRow, 7)).ToString();


                        }
                        else
                        {
                            xls.SetCellValue(iRow, 12, "Es necesario el operador");
                            REG = 1;
                            cargafallida = 1;
                        }




                         if (REG == 0)
                         {
                             // Only reached while no row of the current ticket has had incidence
                             // 371 and this row set control. Otherwise the else branch writes
                             // Incongruencia to column 12.
                             if (control == 1 && parcial == 0)
                             {
                                
                                 // NO RECOLECTADO requires an incidence. RECOLECTADO replaces
                                 // whatever column 6 held with incidence 16 before the update.
                                 if (estatus == "NO RECOLECTADO" && inc=="")
                                 {
                                     xls.SetCellValue(iRow, 12, "Es necesaria la incidencia");
                                     cargafallida = 1;
                                 }
                                 else
                                 {
                                     if (estatus == "RECOLECTADO")
                                     {
                                         inc = "16";
                                     }
                                   
                                     Sentencia = "execute sp_ActualizaOsDetalle @p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8";
                                     // Nine values bind to @p0 through @p8 in this order. Folio is
                                     // passed untrimmed, and all the others are trimmed.
                                     DataSet oDSDatosConsultas2 = BuscaInfoParametros(oDbTransaction, oDbConnection, Folio, OS.Trim(), ts.Trim(), cac.Trim(), estatus.Trim(), inc.Trim(), operador.Trim(), Contacto.Trim(), Notas.Trim());

                                     if (oDSDatosConsultas2.Tables[0].Rows.Count > 0)
                                     {
                                         // Success is an error column equal to "0". Any other
                                         // value is appended to the column 12 message, and the
                                         // upload is marked failed.
                                         if (oDSDatosConsultas2.Tables[0].Rows[0]["error"].ToString().Trim() == "0")
                                         {
                                             xls.SetCellValue(iRow, 12, "Datos Guardados");
                                         }
                                         else
                                         {
                                             xls.SetCellValue(iRow, 12, "Datos No Guardados " + oDSDatosConsultas2.Tables[0].Rows[0]["error"].ToString().Trim());
                                             cargafallida = 1;

                                         }
                                     }
                                     else
                                     {
                                         xls.SetCellValue(iRow, 12, "Datos No Guardados");
                                         cargafallida = 1;
                                     }

                                     
                                 }
                             }
                             else
                             {
                                 //Error
                                 xls.SetCellValue(iRow, 12, "Incongruencia en los Datos");
                                 cargafallida = 1;
                             }
                                 
                         }

                         // Stores this row's ticket for the reset check on the next row, including
                         // when this row failed validation.
                         ticket = Folio;
                    }

                    // Any failed row rolls back every update from this upload, after the annotated
                    // log copy has been saved.
                    if (cargafallida == 1)
                    {
                        xls.Save("c:\\tmp\\log_" + strPathFileNameEntOrg);
                        oDbTransaction.Rollback(); oDbConnection.Close();
                        return false;
                    }



                    // As in GuardaImeis, the log copy is saved before the commit, and it shows
                    // "Datos Guardados" on each saved row.
                    xls.Save("c:\\tmp\\log_" + strPathFileNameEntOrg);

                    oDbTransaction.Commit();
                    oDbConnection.Close();

                    ShowMessage("Archivo procesado", oPagina);
                }
                catch (System.Exception tableExc)
                {
                    // Unlike GuardaImeis, this catch block does not save the sheet, so an
                    // exception leaves only the bitacora entry and no log_ copy.
                    oDbTransaction.Rollback(); oDbConnection.Close();
                    bitacora(strPathFileNameEntOrg, "NO se realizo la carga del archivo por " + tableExc.Message + "\\nLinea" + fil.ToString());
                    return false;
                }


            }
            else
            {
                oDbTransaction.Rollback(); oDbConnection.Close();
            }
            return true;
        }


        private DataSet BuscaInfoParametros(IDbTransaction oDbTransaction, IDbConnection oDbConnection, params object[] valores)
        {
            // The transaction must be passed here because SqlCommand will not execute on a
            // connection with a pending local transaction unless the command is enlisted in it.
            SqlCommand oCommand = new SqlCommand(Sentencia, (SqlConnection)oDbConnection, (SqlTransaction)oDbTransaction);
            for (int i = 0; i < valores.Length; i++)
            {
                // Null arguments become DBNull.Value, because a parameter whose value is null is
                // not sent at all. For example, (x, null) binds @p0 = x and @p1 as SQL NULL.
                // Parameter types are inferred from the .NET values, so strings are sent as text
                // and clientegrupo as an integer.
                oCommand.Parameters.AddWithValue("@p" + i, valores[i] ?? DBNull.Value);
            }
            DataSet oDataSet = new DataSet();
            SqlDataAdapter oAdapter = new SqlDataAdapter(oCommand);
            // Fill leaves an already open connection open, so the caller can keep using it for the
            // next statement. Callers read Tables[0], so every statement run through this method
            // has to return at least one result set.
            oAdapter.Fill(oDataSet);
            return oDataSet;
        }



    }
}
