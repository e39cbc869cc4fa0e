/*
 * Loads a spreadsheet uploaded through a FileUpload into the database inside one transaction, in
 * two variants that differ in column layout, header checks and the type literal passed to the
 * header procedure. Each method saves the upload under c:\tmp, checks row 1, then walks data rows
 * from row 2 until the key column is empty. For each row it checks the key against the cliente
 * table, reuses or creates an importacioncab header through sp_CargaImeisCab, and adds a detail
 * through sp_CargaImeisDet. Any row failure rolls back the whole file; otherwise
 * sp_GeneraOrdendistribucionImeis runs, each row gets its id_incidencia written back into the
 * sheet, and the transaction commits. The class fields Sentencia, str_cnx, Servidor and DataBase
 * are shared with BuscaInfo, which is always called with the open transaction and connection.
 */
#region

using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;

using FlexCel.Core;
using FlexCel.Pdf;
using FlexCel.XlsAdapter;

#endregion

namespace SylaLio
{
    public partial class clsPersLorraVio
    {
        /// <summary>
        /// Returns false when the header cells are wrong, when any row fails, when the distribution
        /// step reports failure, or when an exception is caught. Returns true after a commit and
        /// also when no file was uploaded. Column layout read here: 1 folio, 2 Eslabon, 3
        /// TipoMateria, 4 Descripcion, 5 client key, 6 Proveedor, 8 Fecha, 9 Observaciones. Row
        /// messages go to columns 14 and 21, and the resulting id_incidencia goes to column 7.
        /// </summary>
        public bool GuardaImeisAccesorios(string Server_MapPath, string IDPersona, FileUpload fuLEnt, Page oPagina, string Entidad, ref string Error, bool bAfectaInventario, int id_entidad ,int clientegrupo)
        {
           
            // Upload folder; the file is saved here under its client-side name and reopened from
            // the same folder.
            string ruta = "c:\\tmp\\";
            string Proveedor = "";
            string NumeroFactura = "";
            string ClavePunto = "";
            string Observaciones = "";
            string Fecha = "";
            string TipoMateria = "";
            string Descripcion = "";
            string Eslabon = "";
            string idImportacion = "";
            // cargafallida becomes 1 on any row or distribution failure and decides between
            // rollback and commit. It is never reset inside the loop, so one bad row fails the
            // whole file.
            int cargafallida = 0;
            int linea = 0;
            // existe is reset for every row. When it is 1, the database writes for that row are
            // skipped, while the loop keeps validating and annotating the remaining rows.
            int existe = 0;
            int consecutivo=0;
            // Server and database names come from class fields, and the credentials come from the
            // UsuarioBaseDatos and ContrasenaBaseDatos appSettings keys; the result is kept in the
            // shared str_cnx field.
            str_cnx = "server='" + Servidor.Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + DataBase.Trim() + "'";

            // Open and BeginTransaction sit outside the try block, so an exception from either
            // reaches the caller.
            System.Data.IDbConnection con = new SqlConnection(str_cnx);
            con.Open();
            // The transaction starts before the file is inspected, so every return path below must
            // either roll back or commit and then close the connection. Every header, detail and
            // distribution call shares this transaction and is undone together on rollback.
            System.Data.IDbTransaction con_trans = con.BeginTransaction();


            if (fuLEnt.HasFile)
            {
                string filename;
                filename = fuLEnt.FileName;
                // The saved path and the path opened below are both c:\tmp plus the client file
                // name.
                ruta = ruta + filename;
                fuLEnt.SaveAs(ruta);
                // The true argument lets Save overwrite an existing file, which matters because
                // every upload with the same name reuses the same log_ file name.
                XlsFile xls = new XlsFile(true);
                try
                {
                    xls.Open("c:\\tmp\\" + filename);
                    linea = 1;
                    // Row 1 must be the header: A1 must read Folio and E1 must read PS. An empty
                    // header cell yields a null value, so ToString throws and the catch block
                    // handles that case instead of this message.
                    if (xls.GetCellValue(1, 1).ToString().Trim() != "Folio")
                    {
                        con_trans.Rollback();
                        con.Close();
                        ShowMessage("Archivo con formato incorrecto", oPagina);
                        return false;
                    }
                    if (xls.GetCellValue(1, 5).ToString().Trim() != "PS")
                    {
                        con_trans.Rollback();
                        con.Close();
                        ShowMessage("Archivo con formato incorrecto", oPagina);
                        return false;
                    }

                    cargafallida = 0; 
                    // Data starts at row 2. RowCount bounds the scan, but the break below stops at
                    // the first row whose column 5 is empty, so rows after a gap are never read.
                    // Example: with rows 2–4 filled, row 5 blank and row 6 filled, only rows 2–4
                    // are loaded.
                    for (int x = 2; x <= xls.RowCount; x++)
                    {
                        existe = 0;

                        if (xls.GetCellValue(x, 5) == null)
                        {
                            break;
                        }

                        #region obtenemos info de archivo

                        //folio
                        if (xls.GetCellValue(x, 1) != null)
                        {
                            NumeroFactura = xls.GetCellValue(x, 1).ToString();
                            // XXXXX in the folio column is handled the same as an empty cell.
                            if (NumeroFactura == "XXXXX") { NumeroFactura = ""; }
                        }
                        else
                        {
                            NumeroFactura = "";
                        }

                        //PO
                        if (xls.GetCellValue(x, 2) != null)
                        {
                            Eslabon = xls.GetCellValue(x, 2).ToString();
                        }
                        else
                        {
                            Eslabon = "";
                        }

                        //Nombre
                        if (xls.GetCellValue(x, 3) != null)
                        {
                            TipoMateria = xls.GetCellValue(x, 3).ToString();

                        }
                        else
                        {
                            TipoMateria = "";
                        }

                        //Parte nuemro
                        if (xls.GetCellValue(x, 4) != null)
                        {
                            Descripcion = xls.GetCellValue(x, 4).ToString();
                        }
                        else
                        {
                            Descripcion = "";
                        }

                        //PS
                        if (xls.GetCellValue(x, 5) != null)
                        {
                            ClavePunto = xls.GetCellValue(x, 5).ToString();
                           // The key must exist as numerocliente in the cliente table. Quotes are
                           // doubled so that a quote in the cell does not end the SQL literal.
                           Sentencia = "Select cliente from cliente where numerocliente='" + ClavePunto.Replace("'", "''") + "'";
                           DataSet dc = BuscaInfo(con_trans, con);
                           if (dc.Tables[0].Rows.Count == 0)
                           {
                               // An unknown client marks the row in column 14 and sets both flags,
                               // so this row skips the writes and the whole file will be rolled
                               // back.
                               xls.SetCellValue(x, 14, "No esta dado de alta el cliente");
                               cargafallida = 1;
                               existe = 1;
                           }
                           else
                           {
                               ClavePunto = xls.GetCellValue(x, 5).ToString();
                           }
                        }
                        else
                        {
                            xls.SetCellValue(x, 21, "Es necesario el punto de servicio");
                            cargafallida = 1;
                            existe = 1;
                        }

                        if (xls.GetCellValue(x, 6) != null)
                        {
                            Proveedor = xls.GetCellValue(x, 6).ToString();
                        }
                        else
                        {
                            Proveedor = "";
                        }

                        //fecha
                        if (xls.GetCellValue(x, 8) != null)
                        {
                            Fecha = xls.GetCellValue(x, 8).ToString();
                        }

                        //observaciones
                        if (xls.GetCellValue(x, 9) != null)
                        {
                            Observaciones = xls.GetCellValue(x, 9).ToString();
                        }

                        #endregion

                        #region carga materiales
                        // Only rows that passed the client check touch the header and detail
                        // tables.
                        if (existe == 0)
                        {
                            // Rows are grouped by client key: an importacioncab row with this key
                            // in imp_factura and no id_incidencia yet is reused as the header.
                            // Because the query runs inside the open transaction, rows written by
                            // earlier calls for this file are visible to it.
                            Sentencia = "select id_importacion from importacioncab where id_incidencia is null and imp_factura ='" + ClavePunto.Trim().Replace("'", "''") + "'";
                            DataSet exiteorden = BuscaInfo(con_trans, con);

                            if (exiteorden.Tables[0].Rows.Count == 0)
                            {
                                // Header arguments in order: client key, two empty strings, upload
                                // file name, Proveedor, the literal ACCESORIOS, and clientegrupo
                                // unquoted as a number. Success means the first result row has
                                // Error equal to 0, and that row carries the header id in id_imp.
                                Sentencia = "execute sp_CargaImeisCab '" + ClavePunto.Trim().Replace("'", "''") + "','','','" + filename.Trim().Replace("'", "''") + "','" + Proveedor.Trim().Replace("'", "''") + "','ACCESORIOS'," + clientegrupo;
                                DataSet RsultadoOpImp = BuscaInfo(con_trans, con);
                                if (RsultadoOpImp.Tables[0].Rows.Count>0 )
                                {
                                    if (RsultadoOpImp.Tables[0].Rows[0]["Error"].ToString().Trim()=="0")
                                    {
                                        idImportacion = RsultadoOpImp.Tables[0].Rows[0]["id_imp"].ToString().Trim();
                                        // Detail arguments: header id unquoted, Descripcion with
                                        // quotes removed, then TipoMateria, Eslabon and the folio.
                                        // Success is again Error equal to 0 on the first row.
                                        Sentencia = "execute sp_CargaImeisDet " + idImportacion + ",'" + Descripcion.Trim().Replace("'","") + "','" + TipoMateria.Trim().Replace("'", "''") + "','" + Eslabon.Trim().Replace("'", "''") + "','" + NumeroFactura.Trim().Replace("'", "''") + "'";
                                        DataSet detalleop = BuscaInfo(con_trans, con);
                                        if (detalleop.Tables[0].Rows.Count>0 )
                                        {
                                            if (detalleop.Tables[0].Rows[0]["Error"].ToString().Trim() == "0")
                                            {
                                                // idImportacion now holds the detail id from
                                                // imp_det. The next row recomputes it from the
                                                // header lookup, so the value does not carry over.
                                                idImportacion = detalleop.Tables[0].Rows[0]["imp_det"].ToString().Trim();
                                            }
                                            else
                                            {
                                                cargafallida = 1;
                                                xls.SetCellValue(x, 21, "Hubo un error al guardar el detalle");
                                            }

                                        }
                                        else
                                        {
                                            // An empty result is a failure, the same as a non-zero
                                            // Error.
                                            cargafallida = 1;
                                            xls.SetCellValue(x, 21, "Hubo un error al guardar el detalle");
                                        }
                                    }
                                    else
                                    {
                                        cargafallida = 1;
                                        xls.SetCellValue(x, 21, "Hubo un error al guardar la cabecera");
                                    }
                                } 
                                else
                                {
                                    cargafallida = 1;
                                    xls.SetCellValue(x, 21, "Hubo un error al guardar la cabecera");
                                }
                            }
                            else
                            {
                                // Existing header: only the detail procedure runs, with the same
                                // arguments as in the branch above.
                                idImportacion = exiteorden.Tables[0].Rows[0]["id_importacion"].ToString();
                                Sentencia = "execute sp_CargaImeisDet " + idImportacion + ",'" + Descripcion.Trim().Replace("'", "") + "','" + TipoMateria.Trim().Replace("'", "''") + "','" + Eslabon.Trim().Replace("'", "''") + "','" + NumeroFactura.Trim().Replace("'", "''") + "'";
                                DataSet detalleop = BuscaInfo(con_trans, con);
                                if (detalleop.Tables[0].Rows.Count>0)
                                {
                                    if (detalleop.Tables[0].Rows[0]["error"].ToString().Trim() == "0")
                                    {
                                        idImportacion = detalleop.Tables[0].Rows[0]["imp_det"].ToString().Trim();
                                    }
                                    else
                                    {
                                        cargafallida = 1;
                                        xls.SetCellValue(x, 21, "Hubo un error al guardar el detalle");
                                    }
                                }
                                else
                                {
                                    cargafallida = 1;
                                    xls.SetCellValue(x, 21, "Hubo un error al guardar el detalle");
                                }
                            }

                        }
                        #endregion
                    }

                    // Any row failure ends here. The annotated sheet is saved as the log copy,
                    // everything written in the loop is rolled back, and the distribution step
                    // never runs.
                    if (cargafallida == 1)
                    {
                        xls.Save("c:\\tmp\\log_" + filename);
                        con_trans.Rollback();
                        con.Close();
                        return false;
                    }


                    // Runs only when every row loaded. IDPersona is passed quoted, with null
                    // treated as empty.
                    Sentencia = "execute sp_GeneraOrdendistribucionImeis '" + (IDPersona ?? "").Replace("'", "''") + "'";
                    DataSet resuldistri = BuscaInfo(con_trans, con);
                    // The status comes from the last result set the procedure returns. Example:
                    // three result sets give Tables.Count 3, so consecutivo is 2. A first row with
                    // error 1, or an empty last result set, fails the file.
                    consecutivo = resuldistri.Tables.Count;
                    consecutivo--;
                    if (resuldistri.Tables[consecutivo].Rows.Count > 0)
                    {
                        if (resuldistri.Tables[consecutivo].Rows[0]["error"].ToString().Trim() == "1")
                        {
                            cargafallida = 1;
                        }
                    }
                    else
                    {
                        cargafallida = 1;
                    }

                    // This second pass writes back results even when distribution failed, so the
                    // log copy shows them either way. The same stop at the first empty key
                    // applies.
                    for (int x = 2; x <= xls.RowCount; x++)
                    {
                        if (xls.GetCellValue(x, 5) == null)
                        {
                            break;
                        }
                        // Finds headers for the row's key whose Imp_Status is empty or null,
                        // highest id_incidencia first, and copies that id_incidencia into column
                        // 7. Rows sharing a key therefore get the same value.
                        Sentencia = "Select id_incidencia,Imp_Status from importacioncab where imp_Factura='" + xls.GetCellValue(x, 5).ToString().Trim().Replace("'", "''") + "' and (Imp_Status='' or Imp_Status is null) order by id_incidencia desc";
                        DataSet rsoe = BuscaInfo(con_trans, con);
                        if (rsoe.Tables [0].Rows.Count>0)
                        {
                            xls.SetCellValue(x, 7, rsoe.Tables[0].Rows[0]["id_incidencia"].ToString().Trim());
                        }
                    }

                    // A distribution failure still rolls back every loaded row, after the
                    // annotated log copy is saved.
                    if (cargafallida == 1)
                    {
                        xls.Save("c:\\tmp\\log_" + filename);
                        con_trans.Rollback();
                        con.Close();
                        return false;
                    }
                    // The log copy is saved before Commit, so it already exists if the commit
                    // throws and the catch block runs.
                    xls.Save("c:\\tmp\\log_" + filename);
                    con_trans.Commit();
                    con.Close();
                    ShowMessage("Archivo procesado", oPagina);

                }
                catch (Exception e)
                {
                    // Reached by any exception, including a null header cell or a failing call.
                    // The sheet is saved as far as it was annotated, the transaction is rolled
                    // back, and the message is passed to bitacora with the file name.
                    xls.Save("c:\\tmp\\log_" + filename);
                    con_trans.Rollback();
                    con.Close();
                    bitacora(filename, "NO se realizo la carga del archivo por " + e.Message + "\\nLinea" + linea.ToString());
                    xls.Save("c:\\tmp\\log_" + filename);
                    return false;
                }
            }
            else
            {
                // No uploaded file: the unused transaction is rolled back, and the method falls
                // through to return true without showing a message.
                con_trans.Rollback();
                con.Close();
            }

            return true;
        }

        /// <summary>
        /// Same flow and return rules as GuardaImeisAccesorios for a narrower layout: 1 folio, 2
        /// Eslabon, 3 Descripcion, 4 client key, 5 Proveedor, 6 Fecha. Only A1 is checked, the
        /// header type literal is DOA, and id_incidencia is written back to column 6.
        /// </summary>
        public bool GuardaImeisNuevos(string Server_MapPath, string IDPersona, FileUpload fuLEnt, Page oPagina, string Entidad, ref string Error, bool bAfectaInventario, int id_entidad  ,int clientegrupo)
        {
           
            string ruta = "c:\\tmp\\";
            string Proveedor = "";
            string NumeroFactura = "";
            string ClavePunto = "";
            string Observaciones = "";
            string Fecha = "";
            string Descripcion = "";
            string Eslabon="";
            string idImportacion = "";
            int cargafallida = 0;
            int linea = 0;
            int existe = 0;
            int consecutivo=0;
            str_cnx = "server='" + Servidor.Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + DataBase.Trim() + "'";

            System.Data.IDbConnection con = new SqlConnection(str_cnx);
            con.Open();
            System.Data.IDbTransaction con_trans = con.BeginTransaction();


            if (fuLEnt.HasFile)
            {
                string filename;
                filename = fuLEnt.FileName;
                ruta = ruta + filename;
                fuLEnt.SaveAs(ruta);
                XlsFile xls = new XlsFile(true);
                try
                {
                    xls.Open("c:\\tmp\\" + filename);
                    linea = 1;
                    // Unlike the accessories layout, only the Folio header in A1 is required.
                    if (xls.GetCellValue(1, 1).ToString().Trim() != "Folio")
                    {
                        con_trans.Rollback();
                        con.Close();
                        ShowMessage("Archivo con formato incorrecto", oPagina);
                        return false;
                    }

                    cargafallida = 0;
                    for (int x = 2; x <= xls.RowCount; x++)
                    {
                        existe = 0;

                        // Column 4 holds the client key in this layout, so an empty column 4 ends
                        // the scan.
                        if (xls.GetCellValue(x, 4) == null)
                        {
                            break;
                        }



                        #region obtenemos info de archivo

                        //folio
                        if (xls.GetCellValue(x, 1) != null)
                        {
                            // The folio is passed on as read; XXXXX gets no special handling here.
                            NumeroFactura = xls.GetCellValue(x, 1).ToString();
                        }
                        else
                        {
                            NumeroFactura = "";
                        }

                        //id del eslab
                        if (xls.GetCellValue(x, 2) != null)
                        {
                            Eslabon = xls.GetCellValue(x, 2).ToString();
                        }
                        else
                        {   
                            // An empty Eslabon becomes 0 here, where the accessories layout uses
                            // an empty string.
                            Eslabon = "0";
                        }

                        //Materia
                        if (xls.GetCellValue(x, 3) != null)
                        {
                            Descripcion = xls.GetCellValue(x, 3).ToString();
                        }
                        else
                        {
                            Descripcion = "";
                        }

                        //PS
                        if (xls.GetCellValue(x, 4) != null)
                        {
                            ClavePunto = xls.GetCellValue(x, 4).ToString();
                            // The same client check as the accessories load, applied to column 4.
                            Sentencia = "Select cliente from cliente where numerocliente='" + ClavePunto.Replace("'", "''") + "'";
                            DataSet dc = BuscaInfo(con_trans, con);
                            if (dc.Tables[0].Rows.Count == 0)
                            {
                                xls.SetCellValue(x, 14, "No esta dado de alta el cliente");
                                cargafallida = 1;
                                existe = 1;
                            }
                            else
                            {
                                ClavePunto = xls.GetCellValue(x, 4).ToString();
                            }
                        }
                        else
                        {
                            xls.SetCellValue(x, 21, "Es necesario el punto de servicio");
                            cargafallida = 1;
                            existe = 1;
                        }


                        //proveedor
                        if (xls.GetCellValue(x, 5) != null)
                        {
                            Proveedor = xls.GetCellValue(x, 5).ToString();
                        }
                        else
                        {
                            Proveedor = "";
                        }

                        //fecha
                        if (xls.GetCellValue(x, 6) != null)
                        {
                            Fecha = xls.GetCellValue(x, 6).ToString();
                        }

                        //observaciones
                        if (xls.GetCellValue(x, 2) != null)
                        {
                            Observaciones = xls.GetCellValue(x, 2).ToString();
                        }
                        #endregion

                        #region carga materiales
                        if (existe == 0)
                        {
                            Sentencia = "select id_importacion from importacioncab where id_incidencia is null and imp_factura ='" + ClavePunto.Trim().Replace("'", "''") + "'";
                            DataSet exiteorden = BuscaInfo(con_trans, con);

                            if (exiteorden.Tables[0].Rows.Count == 0)
                            {
                                // Same header call as the accessories load, except that the type
                                // literal is DOA.
                                Sentencia = "execute sp_CargaImeisCab '" + ClavePunto.Trim().Replace("'", "''") + "','','','" + filename.Trim().Replace("'", "''") + "','" + Proveedor.Trim().Replace("'", "''") + "','DOA'," + clientegrupo;
                                DataSet RsultadoOpImp = BuscaInfo(con_trans, con);
                                if (RsultadoOpImp.Tables[0].Rows.Count>0 )
                                {
                                    if (RsultadoOpImp.Tables[0].Rows[0]["Error"].ToString().Trim() == "0")
                                    {
                                        idImportacion = RsultadoOpImp.Tables[0].Rows[0]["id_imp"].ToString().Trim();
                                        // Detail arguments differ from the accessories load:
                                        // Descripcion, then Eslabon, then an empty string, then
                                        // the folio.
                                        Sentencia = "execute sp_CargaImeisDet " + idImportacion + ",'" + Descripcion.Trim().Replace("'","") + "','" + Eslabon.Trim().Replace("'", "''") + "','','" + NumeroFactura.Trim().Replace("'", "''") + "'";
                                        DataSet detalleop = BuscaInfo(con_trans, con);
                                        if (detalleop.Tables[0].Rows.Count>0 )
                                        {
                                            if (detalleop.Tables[0].Rows[0]["Error"].ToString().Trim() == "0")
                                            {
                                                idImportacion = (detalleop.Tables[0].Rows[0]["imp_det"].ToString().Trim());
                                            }
                                            else
                                            {
                                                cargafallida = 1;
                                                xls.SetCellValue(x, 21, "Hubo un error al guardar el detalle");
                                            }

                                        }
                                        else
                                        {
                                            cargafallida = 1;
                                            xls.SetCellValue(x, 21, "Hubo un error al guardar el detalle");
                                        }
                                    }
                                    else
                                    {

                                        cargafallida = 1;
                                        xls.SetCellValue(x, 21, "Hubo un error al guardar la cabecera");
                                    }
                                }
                                else
                                {
                                    cargafallida = 1;
                                    xls.SetCellValue(x, 21, "Hubo un error al guardar la cabecera");
                                }
                            }
                            else
                            {
                                idImportacion = exiteorden.Tables[0].Rows[0]["id_importacion"].ToString();
                                Sentencia = "execute sp_CargaImeisDet " + idImportacion + ",'" + Descripcion.Trim().Replace("'", "") + "','" + Eslabon.Trim().Replace("'", "''") + "','','" + NumeroFactura.Trim().Replace("'", "''") + "'";
                                DataSet detalleop = BuscaInfo(con_trans, con);
                                if (detalleop.Tables[0].Rows.Count>0 )
                                {
                                    if (detalleop.Tables[0].Rows[0]["error"].ToString().Trim() == "0")
                                    {
                                        idImportacion = detalleop.Tables[0].Rows[0]["imp_det"].ToString().Trim();
                                    }
                                    else
                                    {
                                        cargafallida = 1;
                                        xls.SetCellValue(x, 21, "Hubo un error al guardar el detalle");
                                    }
                                }
                                else
                                {
                                    cargafallida = 1;
                                    xls.SetCellValue(x, 21, "Hubo un error al guardar el detalle");
                                }
                            }

                        }
                        #endregion
                    }

                    if (cargafallida == 1)
                    {
                        xls.Save("c:\\tmp\\log_" + filename);
                        con_trans.Rollback();
                        con.Close();
                        return false;
                    }


                    // Distribution runs only after all rows loaded, and its status is read from
                    // the last result set in the same way as in the accessories load.
                    Sentencia = "execute sp_GeneraOrdendistribucionImeis '" + (IDPersona ?? "").Replace("'", "''") + "'";
                    DataSet resuldistri = BuscaInfo(con_trans, con);
                    consecutivo = resuldistri.Tables.Count;
                    consecutivo--;
                    if (resuldistri.Tables[consecutivo].Rows.Count > 0)
                    {
                        if (resuldistri.Tables[consecutivo].Rows[0]["error"].ToString().Trim() == "1")
                        {
                            // On distribution failure the message goes to cell O2 (row 2, column
                            // 15) instead of a per-row column.
                            xls.SetCellValue(2, 15, "Error al generar las ordenes de distribucion");
                            cargafallida = 1;
                        }
                    }
                    else
                    {
                        cargafallida = 1;
                    }

                    for (int x = 2; x <= xls.RowCount; x++)
                    {
                        if (xls.GetCellValue(x, 4) == null)
                        {
                            break;
                        }
                        // Uses the same lookup as the accessories load, keyed on column 4.
                        Sentencia = "Select id_incidencia,Imp_Status from importacioncab where imp_Factura='" + xls.GetCellValue(x, 4).ToString().Trim().Replace("'", "''") + "' and (Imp_Status='' or Imp_Status is null) order by id_incidencia desc ";
                        DataSet rsoe = BuscaInfo(con_trans, con);
                        if (rsoe.Tables [0].Rows.Count>0)
                        {
                            // Column 6 is the column read as Fecha, so in the log copy the date
                            // cell is replaced by the id_incidencia found.
                            xls.SetCellValue(x, 6, rsoe.Tables[0].Rows[0]["id_incidencia"].ToString().Trim());
                        }
                    }

                    if (cargafallida == 1)
                    {
                        xls.Save("c:\\tmp\\log_" + filename);
                        con_trans.Rollback();
                        con.Close();
                        return false;
                    }
                    // Success path: the log copy is saved, the transaction commits, and the
                    // Archivo procesado message is shown.
                    xls.Save("c:\\tmp\\log_" + filename);
                    con_trans.Commit();
                    con.Close();

                    ShowMessage("Archivo procesado", oPagina);

                }
                catch (Exception e)
                {
                    // Same handling as the accessories load: partial sheet saved, rollback, and
                    // the message recorded through bitacora.
                    xls.Save("c:\\tmp\\log_" + filename);
                    con_trans.Rollback();
                    con.Close();
                    bitacora(filename, "NO se realizo la carga del archivo por " + e.Message + "\\nLinea" + linea.ToString());
                    xls.Save("c:\\tmp\\log_" + filename);
                    return false;
                }
            }
            else
            {
                con_trans.Rollback();
                con.Close();
            }

            // Reached after a commit or when no file was uploaded.
            return true;
        }
    }
}
