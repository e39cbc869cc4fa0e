/*
 * Loads uploaded spreadsheets of IMEI records into import header and detail tables, in two
 * variants that differ in header checks, in which row cells are required, and in the import type
 * passed to sp_CargaImeisCab ('SWAP' or 'STOCK'). Each method saves the upload under c:\tmp, opens
 * it with FlexCel, and walks rows from row 2 inside one SQL transaction on a connection it opens
 * itself. Each query is put in the shared Sentencia field just before BuscaInfo is called with
 * that transaction and connection. Row failures are written into the workbook and raise a flag,
 * and after the loop a flagged load is rolled back. Otherwise sp_GeneraOrdendistribucionImeis
 * runs, incidence ids are copied into column 7, and the work commits.
 */
using System;
using FlexCel;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using FlexCel.Report;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using System.Web.Mail;
using FlexCel.Render;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.IO.Compression;

namespace SylaLio
{
    public partial class clsPersLorraVio
    {
        /// <summary>
        /// Returns true only after the transaction commits. It returns false when no file was
        /// posted, when cell A1 is not "Folio", when any row fails, when the distribution-order
        /// procedure reports an error, or when an exception is caught. Only the caught-exception
        /// path reaches bitacora. The A1 check and the final success are the only paths that call
        /// ShowMessage.
        /// </summary>
        public bool GuardaImeisRecolectados(string Server_MapPath, string IDPersona, System.Web.UI.WebControls.FileUpload fuLEnt, Page oPagina, string Entidad, ref string Error, bool bAfectaInventario, int id_entidad, int clientegrupo)
        {

            // Working folder for both the uploaded file and its log copy. The upload name is
            // appended, so a later upload with the same name reuses that path.
            string ruta = @"c:\tmp\";
            string IdCatalogo = "";
            string IdCatalogo2 = "";
            string IdImportacion = "";
            string imei2 = "";
            string Reserva = "";
            string cliente = "";
            string NumCliente = "";
            string SIM = "";
            string Concepto = "";
            string Folio = "";
            decimal dCliente = 0;
            int carga = 0;
            int linea = 0;
            int error = 0;

            // The connection string is rebuilt on every call from the class's Servidor and
            // DataBase values and the UsuarioBaseDatos and ContrasenaBaseDatos app settings, and
            // stored in the shared str_cnx field.
            str_cnx = "server='" + Servidor.Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + DataBase.Trim() + "'";
            System.Data.IDbConnection dbCon;
            dbCon = new System.Data.SqlClient.SqlConnection(str_cnx);
            dbCon.Open();
            System.Data.IDbTransaction dbtr;
            // The transaction is opened before the file is even checked. Because of this, every
            // early exit below must roll it back and close the connection itself.
            dbtr = dbCon.BeginTransaction();
            // With no posted file the method rolls back and returns false without showing any
            // message.
            if (fuLEnt.HasFile)
            {
                //Generamos salvamos el archivo en el servidor
                string fileName = System.IO.Path.GetFileName(fuLEnt.FileName);
                ruta += fileName;
                fuLEnt.SaveAs(ruta);
                // The true argument lets FlexCel overwrite existing files on save. The log below
                // is saved to the same path on several branches, and twice in the catch block.
                FlexCel.XlsAdapter.XlsFile xls = new XlsFile(true);

                //Verificamos el archivo
                try
                {
                    // The file is reopened from the fixed folder rather than from ruta, but both
                    // name the same path. If A1 is empty, GetCellValue returns null, so ToString
                    // throws and control goes to the catch block instead of the format message.
                    xls.Open(@"c:\tmp\" + fileName);
                    //*******Revisamos el archivo***********
                    linea = 1;
                    //Verificamos que exista el encabezado                  
                    if (xls.GetCellValue(1, 1).ToString().Trim() != "Folio") { ShowMessage("Archivo con formato incorrecto", oPagina); dbtr.Rollback(); dbCon.Close(); return false; }
                    // carga is the load-wide failure flag, and error is the per-row flag. Once
                    // carga is 1 it never returns to 0, so one bad row rolls back the whole file.
                    // Later rows are still checked so the log can mark each of them.
                    carga = 0;
                    // The loop stops at the first row whose column 1 (Folio) is empty. Any rows
                    // after that gap are ignored even if RowCount is larger.
                    for (int i = 2; i <= xls.RowCount; ++i)
                    {
                        error = 0;
                        // The optional IMEI2 and point of service start empty on each row.
                        imei2 = "";
                        NumCliente = "";
                        //Folio
                        if (xls.GetCellValue(i, 1) == null)
                        { break; }
                        if (xls.GetCellValue(i, 1) != null)
                        {
                            Folio = xls.GetCellValue(i, 1).ToString();
                        }
                        else
                        {
                            xls.SetCellValue(i, 21, "Es necesario el folio");
                            carga = 1;
                            error = 1;
                        }

                        //Marca
                        if (xls.GetCellValue(i, 2) != null)
                        {
                            // Column 2 holds the brand and is sent to the detail procedure as
                            // Concepto.
                            Concepto = xls.GetCellValue(i, 2).ToString();
                        }
                        else
                        {
                            // All row messages except the unregistered-client one go to column 21.
                            // A later message on the same row replaces an earlier one. For
                            // example, a row missing both brand and model ends up showing only "Es
                            // necesario el modelo".
                            xls.SetCellValue(i, 21, "Es necesario la marca");
                            carga = 1;
                            error = 1;
                        }

                        //Modelo
                        if (xls.GetCellValue(i, 3) != null)
                        {
                            IdCatalogo = xls.GetCellValue(i, 3).ToString();
                        }
                        else
                        {
                            xls.SetCellValue(i, 21, "Es necesario el modelo");
                            carga = 1;
                            error = 1;
                        }

                        //IMEI2
                        if (xls.GetCellValue(i, 4) != null)
                        {
                            // IMEI2 is optional. The reset above keeps a blank cell from
                            // inheriting the previous row's value, and an empty string is sent in
                            // that case.
                            imei2 = xls.GetCellValue(i, 4).ToString();
                        }

                        //Revisa que este dada de alta el numero de cliente
                        if (xls.GetCellValue(i, 5) != null)
                        {
                            cliente = xls.GetCellValue(i, 5).ToString();
                            // A client value that does not parse as a decimal is replaced by the
                            // literal NULL rather than placed in the query. For example, "1050"
                            // yields "numerocliente=1050", while "A-10" yields
                            // "numerocliente=NULL".
                            Sentencia = "Select cliente from cliente where numerocliente=" + (decimal.TryParse(cliente, out dCliente) ? cliente : "NULL");
                            DataSet acliente = BuscaInfo(dbtr, dbCon);
                            if (acliente.Tables[0].Rows.Count == 0)
                            {
                                // This message goes to column 14, not column 21 like the others,
                                // so a maintainer reading the log must look in both columns.
                                xls.SetCellValue(i, 14, "No esta dado de alta el cliente");
                                carga = 1;
                                error = 1;
                            }
                            else
                            {
                                cliente = xls.GetCellValue(i, 5).ToString();
                            }
                        }
                        else
                        {
                            // Column 5 is required. A missing value flags the row and skips all
                            // database writes for it.
                            xls.SetCellValue(i, 21, "Es necesario el punto de servicio");
                            carga = 1;
                            error = 1;
                        }

                        //Asignamos el valor de los parámetros        
                        if (xls.GetCellValue(i, 6) != null)
                        { NumCliente = xls.GetCellValue(i, 6).ToString(); }
                        // Column 6 is the only one of these three values passed on, as a parameter
                        // of sp_CargaImeisCab. SIM and Reserva are read but not sent to any
                        // procedure.
                        if (xls.GetCellValue(i, 8) != null)
                        { SIM = xls.GetCellValue(i, 8).ToString(); }
                        if (xls.GetCellValue(i, 9) != null)
                        { Reserva = xls.GetCellValue(i, 9).ToString(); }
                        //Guardamos el encabezado
                        if (error == 0)
                        {
                            // Looks for an import header for this client that has no incidence
                            // yet. The query runs inside the same transaction, so it also sees
                            // rows written earlier in this upload. Several rows for one client can
                            // therefore share a single header.
                            Sentencia = "select id_importacion from importacioncab where id_incidencia is null and imp_factura ='" + cliente.Trim().Replace("'", "''") + "'";
                            DataSet dsExiste = BuscaInfo(dbtr, dbCon);
                            if (dsExiste.Tables[0].Rows.Count == 0)
                            {
                                // The second and third arguments are empty strings. The fourth is
                                // the upload name, with apostrophes doubled to keep the SQL
                                // literal intact. 'SWAP' is the type that distinguishes this
                                // method from GuardaImeisStock.
                                Sentencia = "execute sp_CargaImeisCab '" + cliente.Trim().Replace("'", "''") + "','','','" + fileName.Trim().Replace("'", "''") + "','" + NumCliente.Trim().Replace("'", "''") + "','SWAP'," + clientegrupo;
                                DataSet dsCab = BuscaInfo(dbtr, dbCon);
                                if (dsCab.Tables[0].Rows.Count > 0)
                                {
                                    // The procedure reports failure through an Error column in its
                                    // first result row. An empty result is handled the same way as
                                    // a non-"0" code.
                                    if (dsCab.Tables[0].Rows[0]["Error"].ToString().Trim() == "0")
                                    {
                                        // id_imp from the new header becomes the key the detail
                                        // rows are attached to.
                                        IdImportacion = dsCab.Tables[0].Rows[0]["id_imp"].ToString().Trim();

                                        // IdImportacion is concatenated unquoted as a numeric
                                        // argument. Apostrophes in IMEI2 are removed, while in the
                                        // other text fields they are doubled.
                                        Sentencia = "execute sp_CargaImeisDet " + IdImportacion + ",'" + imei2.Trim().Replace("'", "") + "','" + IdCatalogo.Trim().Replace("'", "''") + "','" + Concepto.Trim().Replace("'", "''") + "','" + Folio.Trim().Replace("'", "''") + "'";
                                        DataSet dsDet = BuscaInfo(dbtr, dbCon);
                                        if (dsDet.Tables[0].Rows.Count > 0)
                                        {
                                            if (dsDet.Tables[0].Rows[0]["Error"].ToString().Trim() == "0")
                                            {
                                                // imp_det is stored in IdCatalogo2, but nothing
                                                // later in the method reads it.
                                                IdCatalogo2 = dsDet.Tables[0].Rows[0]["imp_det"].ToString().Trim();
                                            }
                                            else
                                            {
                                                // Detail failures flag the load but not error. Since
                                                // error is not checked again after this point, it
                                                // makes no difference here.
                                                carga = 1;
                                                xls.SetCellValue(i, 21, "Hubo un error al guardar el detalle");
                                            }
                                        }
                                        else
                                        {
                                            carga = 1;
                                            xls.SetCellValue(i, 21, "Hubo un error al guardar el detalle");
                                        }
                                    }
                                    else
                                    {
                                        carga = 1;
                                        xls.SetCellValue(i, 21, "Hubo un error al guardar la cabecera");
                                    }
                                }
                                else
                                {
                                    carga = 1;
                                    xls.SetCellValue(i, 21, "Hubo un error al guardar la cabecera");
                                }
                            }
                            else
                            {
                                //Existe la importacion sin incidencia
                                IdImportacion = dsExiste.Tables[0].Rows[0]["id_importacion"].ToString();
                                // The reuse branch sends the same detail call as the new-header
                                // branch, with the id taken from the existing header instead.
                                Sentencia = "execute sp_CargaImeisDet " + IdImportacion + ",'" + imei2.Trim().Replace("'", "") + "','" + IdCatalogo.Trim().Replace("'", "''") + "','" + Concepto.Trim().Replace("'", "''") + "','" + Folio.Trim().Replace("'", "''") + "'";
                                DataSet dsDet = BuscaInfo(dbtr, dbCon);
                                if (dsDet.Tables[0].Rows.Count > 0)
                                {
                                    // This branch reads the result column as "error" in lower
                                    // case, while the new-header branch uses "Error". DataTable
                                    // column lookup by name ignores case when no exact match
                                    // exists, so both resolve the same column.
                                    if (dsDet.Tables[0].Rows[0]["error"].ToString().Trim() == "0")
                                    {
                                        IdCatalogo2 = dsDet.Tables[0].Rows[0]["imp_det"].ToString().Trim();
                                    }
                                    else
                                    {
                                        carga = 1;
                                        xls.SetCellValue(i, 21, "Hubo un error al guardar el detalle");
                                    }
                                }
                                else
                                {
                                    carga = 1;
                                    xls.SetCellValue(i, 21, "Hubo un error al guardar el detalle");
                                }

                            }
                        }
                    }

                    //Guardamos el log
                    if (carga == 1)
                    {
                        // The annotated workbook is written as log_ plus the upload name before
                        // the rollback, so the row messages survive even though no data is kept.
                        xls.Save(@"c:\tmp\log_" + fileName);
                        dbtr.Rollback();
                        dbCon.Close();
                        return false;
                    }
                    else
                    {
                        // Runs only when every row loaded. IDPersona is concatenated unquoted as
                        // the procedure's argument.
                        Sentencia = "execute sp_GeneraOrdendistribucionImeis " + IDPersona;
                        DataSet ds = BuscaInfo(dbtr, dbCon);
                        int MaxTabla1 = ds.Tables.Count;
                        MaxTabla1--;
                        // Only the last result set is checked, since the procedure may return
                        // several. For example, with three tables, MaxTabla1 goes from 3 to 2. An
                        // empty last table, or an error value of "1", fails the load.
                        if (ds.Tables[MaxTabla1].Rows.Count > 0)
                        {
                            if (ds.Tables[MaxTabla1].Rows[0]["error"].ToString().Trim() == "1")
                            {
                                carga = 1;
                            }
                        }
                        else
                        {
                            carga = 1;
                        }
                        // This second pass always runs, before the outcome is decided. It stops at
                        // the first row with an empty column 5, which in this method may stop
                        // earlier or later than the first loop, whose stop depends on column 1.
                        for (int i = 2; i <= xls.RowCount; ++i)
                        {
                            if (xls.GetCellValue(i, 5) == null)
                            {
                                break;
                            }
                            // Finds headers for the row's client whose status is empty or null.
                            // With the descending order, the highest id_incidencia is taken, and
                            // null ids sort last in SQL Server.
                            Sentencia = "Select id_incidencia,Imp_Status from importacioncab where imp_Factura='" + xls.GetCellValue(i, 5).ToString().Trim().Replace("'", "''") + "' and (Imp_Status='' or Imp_Status is null) order by id_incidencia desc";
                            DataSet ds_2 = BuscaInfo(dbtr, dbCon);
                            if (ds_2.Tables[0].Rows.Count > 0)
                            {
                                // Column 7 of the log receives the incidence id, so a successful
                                // log shows which incidence each row's client ended up under.
                                xls.SetCellValue(i, 7, ds_2.Tables[0].Rows[0]["id_incidencia"].ToString().Trim());
                            }
                        }
                        // A failure from the distribution-order procedure is acted on only here,
                        // after column 7 has been filled. Its log therefore still carries any ids
                        // found before the rollback.
                        if (carga == 1)
                        {
                            xls.Save(@"c:\tmp\log_" + fileName);
                            dbtr.Rollback();
                            dbCon.Close();
                            return false;
                        }
                        else
                        {
                            // On success the log is saved as well, so the log file exists for
                            // every outcome except a missing file, a missing header, or a failed
                            // save.
                            xls.Save(@"c:\tmp\log_" + fileName);
                            dbtr.Commit();
                            dbCon.Close();
                            ShowMessage("Archivo procesado", oPagina);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // The log is saved before the rollback and again after bitacora. If the first
                    // save throws, the exception leaves the catch block and the rollback does not
                    // run.
                    xls.Save(@"c:\tmp\log_" + fileName);
                    dbtr.Rollback();
                    dbCon.Close();
                    // The logged message includes the exception text and the value of linea, which
                    // is set to 1 once the file opens.
                    bitacora(fileName, "NO se realizo la carga del archivo por " + ex.Message + "\\nLinea" + linea.ToString());
                    xls.Save(@"c:\tmp\log_" + fileName);
                    return false;
                }
            }
            else
            {
                // Same early exit as when the file is missing: nothing was written, so only the
                // transaction and connection need to be released.
                dbtr.Rollback();
                dbCon.Close();
                return false;
            }
            // Reached only after the commit in the success branch. Every other path has already
            // returned false.
            return true;
        }
        /// <summary>
        /// Same flow as GuardaImeisRecolectados, but it uses 'STOCK' as the import type and
        /// requires "PS" in E1 as well as "Folio" in A1. It ends rows at an empty column 5 instead
        /// of column 1, and it treats folio, brand and model as optional, storing empty strings
        /// when they are missing.
        /// </summary>
        public bool GuardaImeisStock(string Server_MapPath, string IDPersona, System.Web.UI.WebControls.FileUpload fuLEnt, Page oPagina, string Entidad, ref string Error, bool bAfectaInventario, int id_entidad, int clientegrupo)
        {

            // Shares the c:\tmp folder and log naming with the other method, so uploads with the
            // same name from either method use the same files.
            string ruta = @"c:\tmp\";
            string IdCatalogo = "";
            string IdCatalogo2 = "";
            string IdImportacion = "";
            string imei2 = "";
            string Reserva = "";
            string cliente = "";
            string NumCliente = "";
            string SIM = "";
            string Concepto = "";
            string Folio = "";
            decimal dCliente = 0;
            int carga = 0;
            int linea = 0;
            int error = 0;

            str_cnx = "server='" + Servidor.Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + DataBase.Trim() + "'";
            System.Data.IDbConnection dbCon;
            dbCon = new System.Data.SqlClient.SqlConnection(str_cnx);
            dbCon.Open();
            System.Data.IDbTransaction dbtr;
            dbtr = dbCon.BeginTransaction();
            if (fuLEnt.HasFile)
            {
                //Generamos salvamos el archivo en el servidor
                string fileName = System.IO.Path.GetFileName(fuLEnt.FileName);
                ruta += fileName;
                fuLEnt.SaveAs(ruta);
                FlexCel.XlsAdapter.XlsFile xls = new XlsFile(true);

                //Verificamos el archivo
                try
                {
                    xls.Open(@"c:\tmp\" + fileName);
                    //*******Revisamos el archivo***********
                    linea = 1;
                    //Verificamos que exista el encabezado                   

                    if (xls.GetCellValue(1, 1).ToString().Trim() != "Folio") { ShowMessage("Archivo con formato incorrecto", oPagina); dbtr.Rollback(); dbCon.Close(); return false; }
                    // The second header check requires E1 to read "PS", the point-of-service
                    // column. An empty E1 throws on ToString and goes to the catch block.
                    if (xls.GetCellValue(1, 5).ToString().Trim() != "PS") { ShowMessage("Archivo con formato incorrecto", oPagina); dbtr.Rollback(); dbCon.Close(); return false; }

                    carga = 0;
                    // Unlike the other method, rows end at the first empty column 5. As a result,
                    // the check below that reports a missing point of service can never be reached
                    // inside this loop.
                    for (int i = 2; i <= xls.RowCount; ++i)
                    {
                        error = 0;
                        // The optional IMEI2 and point of service start empty on each row.
                        imei2 = "";
                        NumCliente = "";
                        //Folio                        
                        if (xls.GetCellValue(i, 5) == null)
                        { break; }
                        if (xls.GetCellValue(i, 1) != null)
                        {
                            Folio = xls.GetCellValue(i, 1).ToString();
                            // A folio of "XXXX" is treated as no folio and sent as an empty
                            // string. For example, "XXXX" becomes "", while "F-12" passes through
                            // unchanged.
                            if (Folio == "XXXX")
                            { Folio = ""; }
                        }
                        else
                        {
                            // A missing folio is not an error here. An empty string is sent, and
                            // the row can still load.
                            Folio = "";
                        }

                        //Marca
                        if (xls.GetCellValue(i, 2) != null)
                        {
                            Concepto = xls.GetCellValue(i, 2).ToString();
                        }
                        else
                        {
                            // Brand and model are reset to empty when their cells are blank.
                            // Without this, a blank cell would carry over the previous row's
                            // value, since these variables live outside the loop.
                            Concepto = "";
                        }
                        //Modelo
                        if (xls.GetCellValue(i, 3) != null)
                        {
                            IdCatalogo = xls.GetCellValue(i, 3).ToString();
                        }
                        else
                        {
                            IdCatalogo = "";
                        }

                        //Serie
                        if (xls.GetCellValue(i, 4) != null)
                        {
                            // Column 4 is read as the serial number into imei2. The reset at the
                            // top of the loop keeps a blank cell empty.
                            imei2 = xls.GetCellValue(i, 4).ToString();
                        }


                        // Client validation matches the other method: a non-numeric value is
                        // replaced by NULL in the query. An unknown client is noted in column 14
                        // and flags both the row and the load.
                        if (xls.GetCellValue(i, 5) != null)
                        {
                            cliente = xls.GetCellValue(i, 5).ToString();
                            Sentencia = "Select cliente from cliente where numerocliente=" + (decimal.TryParse(cliente, out dCliente) ? cliente : "NULL");
                            DataSet acliente = BuscaInfo(dbtr, dbCon);
                            if (acliente.Tables[0].Rows.Count == 0)
                            {
                                // As in the other method, this is the only row message written to
                                // column 14 rather than column 21.
                                xls.SetCellValue(i, 14, "No esta dado de alta el cliente");
                                carga = 1;
                                error = 1;
                            }
                            else
                            {
                                cliente = xls.GetCellValue(i, 5).ToString();
                            }
                        }
                        else
                        {
                            xls.SetCellValue(i, 21, "Es necesario el punto de servicio");
                            carga = 1;
                            error = 1;
                        }
                        if (xls.GetCellValue(i, 6) != null)
                        { NumCliente = xls.GetCellValue(i, 6).ToString(); }
                        if (xls.GetCellValue(i, 8) != null)
                        { SIM = xls.GetCellValue(i, 8).ToString(); }
                        if (xls.GetCellValue(i, 9) != null)
                        { Reserva = xls.GetCellValue(i, 9).ToString(); }
                        if (error == 0)
                        {
                            Sentencia = "select id_importacion from importacioncab where id_incidencia is null and imp_factura ='" + cliente.Trim().Replace("'", "''") + "'";
                            DataSet dsExiste = BuscaInfo(dbtr, dbCon);
                            if (dsExiste.Tables[0].Rows.Count == 0)
                            {
                                // The only difference from the other method's header call is the
                                // 'STOCK' type. A client that already has a header without an
                                // incidence, of either type, skips this call and reuses that
                                // header.
                                Sentencia = "execute sp_CargaImeisCab '" + cliente.Trim().Replace("'", "''") + "','','','" + fileName.Trim().Replace("'", "''") + "','" + NumCliente.Trim().Replace("'", "''") + "','STOCK'," + clientegrupo;
                                DataSet dsCab = BuscaInfo(dbtr, dbCon);
                                if (dsCab.Tables[0].Rows.Count > 0)
                                {
                                    if (dsCab.Tables[0].Rows[0]["Error"].ToString().Trim() == "0")
                                    {
                                        IdImportacion = dsCab.Tables[0].Rows[0]["id_imp"].ToString().Trim();
                                        // The detail call can receive empty folio, brand and model
                                        // here, since those cells are optional in this variant.
                                        Sentencia = "execute sp_CargaImeisDet " + IdImportacion + ",'" + imei2.Trim().Replace("'", "") + "','" + IdCatalogo.Trim().Replace("'", "''") + "','" + Concepto.Trim().Replace("'", "''") + "','" + Folio.Trim().Replace("'", "''") + "'";
                                        DataSet dsDet = BuscaInfo(dbtr, dbCon);
                                        if (dsDet.Tables[0].Rows.Count > 0)
                                        {
                                            if (dsDet.Tables[0].Rows[0]["Error"].ToString().Trim() == "0")
                                            {
                                                IdCatalogo2 = dsDet.Tables[0].Rows[0]["imp_det"].ToString().Trim();
                                            }
                                            else
                                            {
                                                carga = 1;
                                                xls.SetCellValue(i, 21, "Hubo un error al guardar el detalle");
                                            }
                                        }
                                        else
                                        {
                                            carga = 1;
                                            xls.SetCellValue(i, 21, "Hubo un error al guardar el detalle");
                                        }
                                    }
                                    else
                                    {
                                        carga = 1;
                                        xls.SetCellValue(i, 21, "Hubo un error al guardar la cabecera");
                                    }
                                }
                                else
                                {
                                    carga = 1;
                                    xls.SetCellValue(i, 21, "Hubo un error al guardar la cabecera");
                                }
                            }
                            else
                            {
                                IdImportacion = dsExiste.Tables[0].Rows[0]["id_importacion"].ToString();
                                Sentencia = "execute sp_CargaImeisDet " + IdImportacion + ",'" + imei2.Trim().Replace("'", "") + "','" + IdCatalogo.Trim().Replace("'", "''") + "','" + Concepto.Trim().Replace("'", "''") + "','" + Folio.Trim().Replace("'", "''") + "'";
                                DataSet dsDet = BuscaInfo(dbtr, dbCon);
                                if (dsDet.Tables[0].Rows.Count > 0)
                                {
                                    if (dsDet.Tables[0].Rows[0]["error"].ToString().Trim() == "0")
                                    {
                                        IdCatalogo2 = dsDet.Tables[0].Rows[0]["imp_det"].ToString().Trim();
                                    }
                                    else
                                    {
                                        carga = 1;
                                        xls.SetCellValue(i, 21, "Hubo un error al guardar el detalle");
                                    }
                                }
                                else
                                {
                                    carga = 1;
                                    xls.SetCellValue(i, 21, "Hubo un error al guardar el detalle");
                                }

                            }
                        }
                    }
                    // Any row failure discards the whole upload. The log keeps the column 14 and
                    // column 21 messages for each failed row.
                    if (carga == 1)
                    {
                        xls.Save(@"c:\tmp\log_" + fileName);
                        dbtr.Rollback();
                        dbCon.Close();
                        return false;
                    }
                    else
                    {
                        // The distribution-order procedure and its last-result-set check run the
                        // same way as in the other method.
                        Sentencia = "execute sp_GeneraOrdendistribucionImeis " + IDPersona;
                        DataSet ds = BuscaInfo(dbtr, dbCon);
                        int MaxTabla1 = ds.Tables.Count;
                        MaxTabla1--;
                        if (ds.Tables[MaxTabla1].Rows.Count > 0)
                        {
                            if (ds.Tables[MaxTabla1].Rows[0]["error"].ToString().Trim() == "1")
                            {
                                carga = 1;
                            }
                        }
                        else
                        {
                            carga = 1;
                        }
                        // The write-back pass uses the same stop rule as the first loop here, so
                        // both passes cover the same rows.
                        for (int i = 2; i <= xls.RowCount; ++i)
                        {
                            if (xls.GetCellValue(i, 5) == null)
                            {
                                break;
                            }
                            Sentencia = "Select id_incidencia,Imp_Status from importacioncab where imp_Factura='" + xls.GetCellValue(i, 5).ToString().Trim().Replace("'", "''") + "' and (Imp_Status='' or Imp_Status is null) order by id_incidencia desc";
                            DataSet ds_2 = BuscaInfo(dbtr, dbCon);
                            if (ds_2.Tables[0].Rows.Count > 0)
                            {
                                xls.SetCellValue(i, 7, ds_2.Tables[0].Rows[0]["id_incidencia"].ToString().Trim());
                            }
                        }
                        if (carga == 1)
                        {
                            xls.Save(@"c:\tmp\log_" + fileName);
                            dbtr.Rollback();
                            dbCon.Close();
                            return false;
                        }
                        else
                        {
                            // The success log includes the incidence ids written into column 7
                            // above.
                            xls.Save(@"c:\tmp\log_" + fileName);
                            dbtr.Commit();
                            dbCon.Close();
                            ShowMessage("Archivo procesado", oPagina);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // The exception path mirrors the other method: save the log, roll back, record
                    // the exception through bitacora, and save the log again.
                    xls.Save(@"c:\tmp\log_" + fileName);
                    dbtr.Rollback();
                    dbCon.Close();
                    bitacora(fileName, "NO se realizo la carga del archivo por " + ex.Message + "\\nLinea" + linea.ToString());
                    xls.Save(@"c:\tmp\log_" + fileName);
                    return false;
                }
            }
            else
            {
                // Reached when no file was posted. The method rolls back and returns false with no
                // message to the page.
                dbtr.Rollback();
                dbCon.Close();
                return false;
            }
            // Reached only after the commit. Every failure path has already returned false.
            return true;
        }
    }
}
