/*
 * Spreadsheet and pipe-delimited uploads are read from c:\tmp row by row, and each row becomes one
 * stored-procedure call that is built as text into the shared Sentencia property just before
 * BuscaInfo or Ejecuta runs it. The Excel loaders write a status for each row back into the
 * workbook and save it beside the upload with a "log_" prefix. The loaders that open their own
 * SqlConnection run every row in one transaction and then commit or roll back once at the end.
 * Separate helpers emit JavaScript confirm dialogs that resubmit a named form, and a nested
 * collection totals item quantities across entry orders.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Collections.Generic;
using System.Data.SqlClient;


namespace SylaLio
{
    public partial class clsPersLorraVio
    {

        #region Carga Archivos

        /// <summary>
        /// Doubles every single quote so a value can sit inside the single-quoted literals of the
        /// concatenated statements below; for example O'Neil becomes O''Neil. A null passes
        /// through, and string concatenation then renders it as nothing between the quotes.
        /// </summary>
        private static string EscapaSql(string valor)
        {
            return valor == null ? null : valor.Replace("'", "''");
        }

        /// <summary>
        /// Reads columns 1 to 4 of each data row and sends them to sp_FHL_EdocumentoCabEdit through
        /// the parameterless BuscaInfo, so no transaction is opened here. It returns true only when
        /// the loop finishes without an exception, and it returns false when nothing was uploaded.
        /// </summary>
        public bool CargaArchivoAvaya_eDocumento(System.Web.UI.WebControls.FileUpload fuCarga, int Id_Persona)
        {
            bool bProcesados = false;
            bool Bandera = false;
            string Control = "";
            string edo_DocumentoNombre = "";
            string eDocumento = "";
            string edo_Documento = "";
            // The upload is written under its client-side file name, and the annotated copy goes
            // to the same folder as "log_" plus that name.
            string sRutaArchivos = "c:\\tmp\\";
            DataSet dsPedido = new DataSet();
            int Renglon = 1;

            if (fuCarga.HasFile == true)
            {
                string strFileName = fuCarga.FileName;
                sRutaArchivos = sRutaArchivos + strFileName;
                fuCarga.SaveAs(sRutaArchivos);
                FlexCel.XlsAdapter.XlsFile xls = new FlexCel.XlsAdapter.XlsFile(true);

                try
                {
                    xls.Open("c:\\tmp\\" + strFileName);
                    // Renglon tracks the last row that was registered successfully; both the
                    // closing marker and the error text are placed relative to it.
                    Renglon = 1;

                    // Row 1 is the header, so data starts at row 2.
                    for (int intRow = 2; intRow <= xls.RowCount; intRow++)
                    {
                        // A blank cell in any of the first four columns ends the whole loop, so
                        // rows after such a gap are never read.
                        if (xls.GetCellValue(intRow, 1) == null) break;
                        Control = xls.GetCellValue(intRow, 1).ToString().Trim();

                        if (xls.GetCellValue(intRow, 2) == null) break;
                        edo_DocumentoNombre = xls.GetCellValue(intRow, 2).ToString().Trim();

                        if (xls.GetCellValue(intRow, 3) == null) break;
                        eDocumento = xls.GetCellValue(intRow, 3).ToString().Trim();

                        if (xls.GetCellValue(intRow, 4) == null) break;
                        edo_Documento = xls.GetCellValue(intRow, 4).ToString().Trim();

                        if (true)
                        {
                            // The spreadsheet row number and the uploaded file name travel with
                            // each call, which lets the procedure tie the record back to its
                            // source row.
                            this.Sentencia = "exec sp_FHL_EdocumentoCabEdit " +
                            " @Control ='" + EscapaSql(Control) + "'" +
                            " , @eDocument='" + EscapaSql(eDocumento) + "'" +
                            ", @edo_DocumentoNombre ='" + EscapaSql(edo_DocumentoNombre) + "'" +
                            " ,@edo_Documento='" + EscapaSql(edo_Documento) + "'" +
                            ",@Archivo ='" + EscapaSql(fuCarga.FileName) + "'" +
                            ",@id_renglonExcel=" + intRow.ToString() + ", @id_PersonaUsuario=" + Id_Persona.ToString() + "";
                            dsPedido = BuscaInfo();

                            // The first row of the first result table carries Error and
                            // Descripcion. Any Error other than "0" throws, and the catch below
                            // turns that into the logged message, so no later rows are sent.
                            if (dsPedido.Tables[0].Rows[0]["Error"].ToString().Trim() != "0")
                                throw new InvalidProgramException(dsPedido.Tables[0].Rows[0]["Descripcion"].ToString());


                            // Column 6 marks each row the procedure accepted.
                            xls.SetCellValue(intRow, 6, "Registrado");
                            Renglon = intRow;

                        }



                    }

                    // The end marker lands two rows below the last registered row; if rows 2 to 10
                    // succeed, Renglon is 10 and the text goes to row 12, column 1.
                    xls.SetCellValue(Renglon + 2, 1, "Archivo procesado");
                    xls.Save("c:\\tmp\\log_" + strFileName);
                    bProcesados = true;

                }
                catch (Exception Ex)
                {
                    // Errores exposes the message to the caller. The status goes to column 5 of
                    // the last good row and the message to the row below it; if row 7 fails after
                    // rows 2 to 6, they land at (6,5) and (7,5). If Open itself fails, Renglon is
                    // still 1.
                    Errores = Ex.Message;
                    xls.SetCellValue(Renglon, 5, "Archivo No procesado");
                    xls.SetCellValue(Renglon + 1, 5, Ex.Message);
                    xls.Save("c:\\tmp\\log_" + strFileName);
                    bProcesados = false;
                }

            }

            return bProcesados;
        }

        /// <summary>
        /// Cargar Archivo de Galdevia Do
        /// </summary>
        /// <param name="fuCarga"></param>
        /// <param name="Cuenta">Cuenta</param>
        /// <returns></returns>
        public bool CargaArchivoAvayaDo(System.Web.UI.WebControls.FileUpload fuCarga, string Cuenta)
        {
            // Expects the text file to be at c:\tmp under the upload's name already, because this
            // method opens it without saving it. Every data line is sent to FHLsp_ImportacionDoCab
            // inside one transaction on a connection to the database named by Cuenta.
            bool bProcesados = false;
            bool Bandera = false;
            string sLine = null;
            string AuxCampo = "";
            string sRuta = "c:\\tmp\\" + fuCarga.FileName;
            string[] arrData;
            string[] arrFecha;
            string str_conn;
            // Servidor supplies the server and Cuenta the database; Cuenta also qualifies the
            // procedure name further down, so both refer to the same database.
            str_conn = "server='" + Servidor.Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + Cuenta.Trim() + "'";
            IDbConnection cnx_SQLServer = new SqlConnection(str_conn);
            cnx_SQLServer.Open();
            // All lines share this transaction, so a single failed line discards every line of the
            // file.
            IDbTransaction trans = cnx_SQLServer.BeginTransaction();
            System.IO.StreamReader arrReader = System.IO.File.OpenText(sRuta);
            int iRenglon = 1;

            while ((sLine = arrReader.ReadLine()) != null)
            {
                if (iRenglon < 7)
                {
                    iRenglon++;
                    continue;
                }

                // Fields 1 to 19 are used and field 0, the text before the first pipe, is ignored.
                // A line with fewer than 20 fields throws inside the try and counts as a failure.
                arrData = sLine.Split('|');


                try
                {
                    // A line whose trimmed text is longer than 30 characters and has 30 dashes
                    // starting at its second character ends the read.
                    if (sLine.Trim().Length > 30 && sLine.Trim().Substring(1, 30) == "------------------------------")
                        break;

                    // An empty field 11 is sent as an unquoted SQL null; otherwise its
                    // slash-separated parts are swapped so that A/B/C is sent as 'B/A/C'.
                    if (arrData[11].Trim().Length == 0)
                        AuxCampo = "null";
                    else
                    {
                        arrFecha = arrData[11].Split('/');
                        AuxCampo = "'" + EscapaSql(arrFecha[1]) + "/" + EscapaSql(arrFecha[0]) + "/" + EscapaSql(arrFecha[2]) + "'";
                    }

                    // Fields 3 and 8 go through decimal.Parse and are written back without quotes
                    // using the current culture. Non-numeric text throws and is treated like any
                    // other failed line. The "Cuenta.." prefix resolves the procedure in that
                    // database's default schema.
                    Sentencia = Cuenta.Trim() + "..FHLsp_ImportacionDoCab '" + EscapaSql(arrData[1]) + "','" + EscapaSql(arrData[2]) + "'," + decimal.Parse(arrData[3]) + ",'" + EscapaSql(arrData[4]) + "','" + EscapaSql(arrData[5]) + "','" + EscapaSql(arrData[6]) + "','" + EscapaSql(arrData[7]) + "'," + decimal.Parse(arrData[8]) + ",'" + EscapaSql(arrData[9]) + "','" + EscapaSql(arrData[10]) + "'," + AuxCampo + ",'" + EscapaSql(arrData[12]) + "','" + EscapaSql(arrData[13]) + "','" + EscapaSql(arrData[14]) + "','" + EscapaSql(arrData[15]) + "','" + EscapaSql(arrData[16]) + "','" + EscapaSql(arrData[17]) + "','" + EscapaSql(arrData[18]) + "','" + EscapaSql(arrData[19]) +

                    "','" + EscapaSql(fuCarga.FileName) + "'";

                    BuscaInfo(trans, cnx_SQLServer);
                }
                catch (Exception Ex)
                {
                    // A failure only sets the flag; the loop continues and the remaining lines
                    // still run in the transaction before the rollback discards them all.
                    Bandera = true;
                    bProcesados = false;
                }
                iRenglon++;
            }

            arrReader.Close();

            if (Bandera)
                trans.Rollback();
            else
            {
                trans.Commit();

            }

            cnx_SQLServer.Close();

            trans = null;
            cnx_SQLServer = null;

            // The result is simply the opposite of the failure flag, so true means the commit path
            // was taken.
            bProcesados = (Bandera == true ? false : true);

            return bProcesados;
        }


        /// <summary>
        /// Metodo para cargar las partidas, recibe la ruta dentro del FrontEnd donde está alojado el archivo
        /// </summary>
        public bool ImportacionPartida(string Server_MapPath, string IDPersona, System.Web.UI.WebControls.FileUpload fuLEnt, System.Web.UI.Page oPagina, string Entidad, ref string Error, Boolean bAfectaInventario, int id_entidad)
        {
            string ClientePO = "";
            string Entrega = "";
            string Cliente = "";
            string Venta = "";
            string Item = "";
            string Material = "";
            string MaterialDescripcion = "";
            string Cantidad = "";
            string Proforma = "";
            string FacturaValor = "";
            string Rastreo = "";
            // Column 14 holds the status of each row, and row 1 of that column holds the overall
            // outcome of the file.
            int iColumna = 14;
            DataSet dsImp = new DataSet();
            string sRutaArchivos = "";
            sRutaArchivos = "c:\\tmp\\";
            int verErroresLinea = 0;
            int renglonError = 0;
            int linerror = 0;
            DataSet dsEST;
            #region Inicializa_Conexion

            // The server comes from the Servidor_10_10_4_5 app setting and the database from
            // Entidad; the string is stored in the str_cnx field rather than a local.
            str_cnx = "server='" + System.Configuration.ConfigurationManager.AppSettings["Servidor_10_10_4_5"] + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + Entidad.Trim() + "'";

            IDbConnection cnx_SQLServer = new SqlConnection(str_cnx);
            cnx_SQLServer.Open();
            IDbTransaction trans = cnx_SQLServer.BeginTransaction();
            #endregion Inicializa_Conexion

            if (fuLEnt.HasFile == true)
            {
                string strFileName = fuLEnt.FileName;
                sRutaArchivos = sRutaArchivos + strFileName;
                fuLEnt.SaveAs(sRutaArchivos);
                FlexCel.XlsAdapter.XlsFile xls = new FlexCel.XlsAdapter.XlsFile(true);

                // Este bloque es para que funcione la opcion de que no me permita cargar el mismo archivos dos veces                        
                this.Sentencia = "select top 1 * from FHL_ImpPartidas where ImpPar_Archivo='" + EscapaSql(strFileName.Trim()) + "'";

                DataSet dsArcExiste = BuscaInfo(trans, cnx_SQLServer);
                if (dsArcExiste.Tables[0].Rows.Count > 0)
                {
                    //Archivo ya cargado
                    xls.Open("c:\\tmp\\" + strFileName);
                    xls.SetCellValue(1, iColumna, "Anteriormente ya fue procesado este archivo");
                    xls.Save("c:\\tmp\\log_" + strFileName);
                    trans.Rollback();
                    cnx_SQLServer.Close();
                    return false;
                }
                // fin Este bloque es para que funcione la opcion de que no me permita cargar el mismo archivos dos veces

                try
                {
                    xls.Open("c:\\tmp\\" + strFileName);
                    // Each row goes through three steps: staging it with sp_FHL_ImpPartidas,
                    // generating the items for the whole file, and then copying the consumption
                    // status back into the sheet.
                    for (int intRow = 2; intRow <= xls.RowCount; intRow++)
                    {
                        verErroresLinea = 0;
                        // Blank first cells are counted. Up to ten consecutive blank rows are
                        // skipped, the eleventh ends the loop, and any row with data resets the
                        // counter to 0.
                        if (xls.GetCellValue(intRow, 1) == null)
                        {
                            if (linerror == 10)
                            {
                                break;//contador contar 10 veces se encontro un renglon vacio y tambien es por motivos de performance./
                            }
                            else
                                linerror++;
                        }
                        else
                        {
                            #region Captura_Variables
                            // Missing cells become empty strings, so the procedure receives ''
                            // rather than NULL for them.
                            if (xls.GetCellValue(intRow, 1) != null)
                            {
                                ClientePO = xls.GetCellValue(intRow, 1).ToString();
                                linerror = 0;
                            }
                            else
                            {
                                ClientePO = "";
                            }
                            if (xls.GetCellValue(intRow, 2) != null)
                            {
                                Entrega = xls.GetCellValue(intRow, 2).ToString();
                                linerror = 0;
                            }
                            else
                            {
                                Entrega = "";
                            }
                            if (xls.GetCellValue(intRow, 3) != null)
                            {
                                Cliente = xls.GetCellValue(intRow, 3).ToString();
                                linerror = 0;
                            }
                            else
                            {
                                Cliente = "";
                            }
                            if (xls.GetCellValue(intRow, 4) != null)
                            {
                                Venta = xls.GetCellValue(intRow, 4).ToString();
                                linerror = 0;
                            }
                            else
                            {
                                Venta = "";
                            }
                            if (xls.GetCellValue(intRow, 5) != null)
                            {
                                Item = xls.GetCellValue(intRow, 5).ToString();
                                linerror = 0;
                            }
                            else
                            {
                                Item = "";
                            }
                            if (xls.GetCellValue(intRow, 6) != null)
                            {
                                Material = xls.GetCellValue(intRow, 6).ToString();
                                linerror = 0;
                            }
                            else
                            {
                                Material = "";
                            }
                            if (xls.GetCellValue(intRow, 7) != null)
                            {
                                MaterialDescripcion = xls.GetCellValue(intRow, 7).ToString();
                                linerror = 0;
                            }
                            else
                            {
                                MaterialDescripcion = "";

                            }
                            if (xls.GetCellValue(intRow, 8) != null)
                            {
                                Cantidad = xls.GetCellValue(intRow, 8).ToString();
                                linerror = 0;
                            }
                            else
                            {
                                Cantidad = "";
                            }
                            if (xls.GetCellValue(intRow, 9) != null)
                            {
                                Proforma = xls.GetCellValue(intRow, 9).ToString();
                                linerror = 0;
                            }
                            else
                            {
                                Proforma = "";
                            }
                            if (xls.GetCellValue(intRow, 10) != null)
                            {
                                FacturaValor = xls.GetCellValue(intRow, 10).ToString();
                                linerror = 0;
                            }
                            else
                            {
                                FacturaValor = "";
                            }
                            if (xls.GetCellValue(intRow, 11) != null)
                            {
                                Rastreo = xls.GetCellValue(intRow, 11).ToString();
                                linerror = 0;
                            }
                            else
                            {
                                Rastreo = "";
                            }
                            if (verErroresLinea == 0)
                            {
                                #endregion Captura_Variables
                                // Each row is staged with its spreadsheet line number and file
                                // name; those two values are what the status query after
                                // generation uses to find the row again.
                                this.Sentencia = " execute sp_FHL_ImpPartidas @ID_Incidencia = null" +
                               ",@ID_PersonaUsuario = " + IDPersona.ToString().Trim() +
                               ",@ImpPar_ClientePO = '" + EscapaSql(ClientePO.ToString().Trim()) +
                               "',@ImpPar_Entrega = '" + EscapaSql(Entrega.ToString().Trim()) +
                               "',@ImpPar_Cliente = '" + EscapaSql(Cliente.ToString().Trim()) +
                               "',@ImpPar_Venta\t = '" + EscapaSql(Venta.ToString().Trim()) +
                               "',@ImpPar_Item\t= '" + EscapaSql(Item.ToString().Trim()) +
                               "',@ImpPar_Material = '" + EscapaSql(Material.ToString().Trim()) +
                               "',@ImpPar_MaterialDescripcion = '" + EscapaSql(MaterialDescripcion.ToString().Trim()) +
                               "',@ImpPar_Cantidad = '" + EscapaSql(Cantidad.ToString().Trim()) +
                               "',@ImpPar_Proforma = '" + EscapaSql(Proforma.ToString().Trim()) +
                               "',@ImpPar_FacturaValor = '" + EscapaSql(FacturaValor.ToString().Trim()) +
                               "',@ImpPar_Rastreo = '" + EscapaSql(Rastreo.ToString().Trim()) +
                               "',@ImpPar_LineaExcel = " + intRow.ToString().Trim() +
                               ",@ImpPar_Archivo = '" + EscapaSql(strFileName.ToString().Trim()) + "'";
                                dsImp = BuscaInfo(trans, cnx_SQLServer);


                                // A non-zero Error only writes ErrorDesc next to the row. Only an
                                // empty result sets renglonError, and that is the flag that blocks
                                // the generation step.
                                if (dsImp.Tables[0].Rows.Count > 0)
                                {
                                    if (dsImp.Tables[0].Rows[0]["Error"].ToString() == "0")
                                    {

                                    }
                                    else
                                    {
                                        xls.SetCellValue(intRow, iColumna, dsImp.Tables[0].Rows[0]["ErrorDesc"].ToString());
                                    }
                                }
                                else
                                {
                                    xls.SetCellValue(intRow, iColumna, "Error al procesar los datos");
                                    renglonError = 1;
                                    verErroresLinea = 1;

                                }


                            }
                        }
                    } //Fin For

                    #region Proceso_De_Partidas

                    // Generation runs once for the whole file and only when every staging call
                    // returned a result.
                    if (renglonError == 0)
                    {
                        // sp_FHL_Genera_ImpPartidas is given the file name and the user, so it
                        // works on every line staged above under that name.
                        this.Sentencia = "execute sp_FHL_Genera_ImpPartidas  @Archivo  = '" + EscapaSql(strFileName.ToString().Trim()) + "',@ID_PersonaUsuario  = " + IDPersona.ToString().Trim() + "";
                        dsImp = BuscaInfo(trans, cnx_SQLServer);


                        if (dsImp.Tables[0].Rows.Count > 0)
                        {
                            // The status of each line is read back inside the same transaction and
                            // written into column 14 of the row given by ImpPar_LineaExcel,
                            // replacing any message that was already there.
                            this.Sentencia = "select ImpPar_LineaExcel,ImpPar_EstatusConsumo from FHL_ImpPartidas with(nolock)  where ImpPar_EstatusConsumo is not null and ImpPar_Archivo='" + EscapaSql(strFileName.ToString().Trim()) + "'";
                            dsEST = BuscaInfo(trans, cnx_SQLServer);
                            if (dsEST.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow row in dsEST.Tables[0].Rows)
                                {
                                    xls.SetCellValue(int.Parse(row["ImpPar_LineaExcel"].ToString().Trim()), iColumna, "" + row["ImpPar_EstatusConsumo"].ToString().Trim() + "");
                                }
                            }
                            // The transaction commits only when the first row returned by the
                            // generation step reports Error "0"; every other path rolls back.
                            if (dsImp.Tables[0].Rows[0]["Error"].ToString().Trim() == "0")
                            {

                                xls.SetCellValue(1, iColumna, "Se generaron las partidas");
                                xls.Save("c:\\tmp\\log_" + strFileName);
                                trans.Commit();
                                cnx_SQLServer.Close();
                            }

                            else
                            {
                                xls.SetCellValue(1, iColumna, "No se generaron las partidas");
                                xls.Save("c:\\tmp\\log_" + strFileName);
                                trans.Rollback();
                                cnx_SQLServer.Close();
                            }
                        }

                        else
                        {
                            xls.SetCellValue(1, iColumna, "No se generaron las partidas");
                            xls.Save("c:\\tmp\\log_" + strFileName);
                            trans.Rollback();
                            cnx_SQLServer.Close();
                        }

                    }
                    else
                    {
                        trans.Rollback();
                        xls.SetCellValue(1, iColumna, "No se realizaron la partidas");
                        xls.Save("c:\\tmp\\log_" + strFileName);
                        cnx_SQLServer.Close();
                    }
                    #endregion Proceso_De_Partidas

                }
                catch (Exception Ex)
                {
                    // The full exception text goes to column 14 of row 1, the failure note to
                    // column 13, and the last Sentencia to column 15, so the statement that failed
                    // can be read from the log workbook.
                    xls.SetCellValue(1, iColumna, Ex.ToString());
                    xls.SetCellValue(1, iColumna - 1, "No se generaron las partidas");
                    xls.SetCellValue(1, iColumna + 1, Sentencia.ToString());
                    trans.Rollback();
                    cnx_SQLServer.Close();
                    xls.Save("c:\\tmp\\log_" + strFileName);
                    return false;
                }

            }


            // True is also returned when no file was posted and when generation was rolled back.
            // Only a duplicate file or an exception gives false, so the outcome is read from row 1
            // of the log workbook.
            return true;
        }



        #endregion

        #region "Mensajes Principales"
        /// <summary>
        /// Metodo para crear un script de confirmacion 
        /// </summary>
        /// <param name="PaginaDestino">Pagina a la que redireccionara si la persona acepta (render page)</param>
        /// <param name="oPaginaOrigen">Pagina origen whit render</param>
        /// <param name="NombreForm">Nombre de formulario  de la pagina que ya cargo especificada en oPaginaOrigen</param>
        public void ConfirmaConsulta(string PaginaDestino, System.Web.UI.Page oPaginaOrigen, string NombreForm, string Ticket)
        {
            // On page load the browser asks the question; on acceptance the form is pointed at
            // PaginaDestino and submitted, and on refusal nothing happens. NombreForm must be
            // reachable as document.<name>.
            string strScrptConfirma = "<script language='JavaScript'> var x=window.confirm('Esta consulta podra traer gran cantidad de informacion, desea continuar?')\n";
            strScrptConfirma = strScrptConfirma + "if (x)\n";
            strScrptConfirma = strScrptConfirma + "{\n document." + NombreForm + ".action='" + PaginaDestino + "';\n";
            strScrptConfirma = strScrptConfirma + "document." + NombreForm + ".submit();\n}";
            strScrptConfirma = strScrptConfirma + "</script>\n";
            // Every helper here uses the key "Cofirmando". Because the page keeps only one startup
            // script per key, only the first of these calls made during a request is emitted.
            oPaginaOrigen.RegisterStartupScript("Cofirmando", strScrptConfirma);
        }

        /// <summary>
        /// Metodo para crear un script de confirmacion para la afectacion
        /// </summary>
        /// /// <param name="Ticket">Numero de ticket </param>
        /// <param name="PaginaDestino">Pagina a la que redireccionara si la persona acepta (render page)</param>
        /// <param name="oPaginaOrigen">Pagina origen whit render</param>
        /// <param name="NombreForm">Nombre de formulario  de la pagina que ya cargo especificada en oPaginaOrigen</param>
        public void ConfirmaAfectacion(string Ticket, string PaginaDestino, System.Web.UI.Page oPaginaOrigen, string NombreFrame)
        {
            string strConfirma = "<script language='JavaScript'>";
            // The scroll-restoring code runs before the dialog, so the page is back at its
            // previous position while the question is shown.
            strConfirma = strConfirma + MuevePosPagina();
            // Ticket is placed inside a single-quoted JavaScript literal, so it must contain no
            // single quote or line break for the script to parse.
            strConfirma = strConfirma + " var x=window.confirm('Va afectar el inventario con el Ticket: " + Ticket + "?')\n";

            strConfirma = strConfirma + "if (x)\n";
            // The ticket is passed to the target page as the do query value.
            strConfirma = strConfirma + "{\n document." + NombreFrame + ".action='" + PaginaDestino + "?do=" + Ticket + "';\n";
            strConfirma = strConfirma + "document." + NombreFrame + ".submit();\n}";
            strConfirma = strConfirma + "</script>\n";
            oPaginaOrigen.RegisterStartupScript("Cofirmando", strConfirma);
        }

        /// <summary>
        /// Metodo para crear un script de confirmacion para la facturacion
        /// </summary>
        /// <param name="Ticket">Numero de ticket </param>
        /// <param name="PaginaDestino">Pagina a la que redireccionara si la persona acepta (render page)</param>
        /// <param name="oPaginaOrigen">Pagina origen whit render</param>
        /// <param name="NombreForm">Nombre de formulario  de la pagina que ya cargo especificada en oPaginaOrigen</param>
        public void ConfirmaFacturacion(string Mes, string Anio, string PaginaDestino, System.Web.UI.Page oPaginaOrigen, string NombreFrame)
        {
            string strConfirma = "<script language='JavaScript'>";
            strConfirma = strConfirma + MuevePosPagina();
            strConfirma = strConfirma + " var x=window.confirm('Se facturara el mes:" + Mes.Trim() + " de el año:" + Anio.Trim() + " deseas continuar?')\n";

            strConfirma = strConfirma + "if (x)\n";
            // Only Mes travels in the do value; Anio appears in the prompt alone.
            strConfirma = strConfirma + "{\n document." + NombreFrame + ".action='" + PaginaDestino + "?do=" + Mes + "';\n";
            strConfirma = strConfirma + "document." + NombreFrame + ".submit();\n}";
            strConfirma = strConfirma + "</script>\n";
            oPaginaOrigen.RegisterStartupScript("Cofirmando", strConfirma);
        }

        /// <summary>
        /// Metodo para crear un script de confirmacion generico
        /// </summary>
        /// <param name="PaginaDestino">Pagina a la que redireccionara si la persona acepta (render page)</param>
        /// <param name="oPaginaOrigen">Pagina origen whit render</param>
        /// <param name="NombreForm">Nombre de formulario  de la pagina que ya cargo especificada en oPaginaOrigen</param>
        public void ConfirmaAccion(string PaginaDestino, System.Web.UI.Page oPaginaOrigen, string NombreFrame, string Pregunta)
        {
            string strConfirma = "<script language='JavaScript'>";
            strConfirma = strConfirma + MuevePosPagina();
            strConfirma = strConfirma + " var x=window.confirm('" + Pregunta + "?')\n";
            strConfirma = strConfirma + "if (x)\n";
            // The generic form always sends do=1, so the target page learns only that the user
            // confirmed.
            strConfirma = strConfirma + "{\n document." + NombreFrame + ".action='" + PaginaDestino + "?do=1';\n";
            strConfirma = strConfirma + "document." + NombreFrame + ".submit();\n}";
            strConfirma = strConfirma + "</script>\n";
            oPaginaOrigen.RegisterStartupScript("Cofirmando", strConfirma);
        }

        public void ConfirmaAccionxPagina(string PaginaDestino, System.Web.UI.Page oPaginaOrigen, string NombreFrame, string Pregunta, string Parametro)
        {
            string strConfirma = "<script language='JavaScript'>";
            strConfirma = strConfirma + MuevePosPagina();
            strConfirma = strConfirma + " var x=window.confirm('" + Pregunta + "?')\n";
            strConfirma = strConfirma + "if (x)\n";
            // This variant submits whatever the answer is: acceptance appends "?" plus Parametro,
            // and refusal posts to the bare page.
            strConfirma = strConfirma + "{\n document." + NombreFrame + ".action='" + PaginaDestino + "?" + Parametro + "';}\n";
            strConfirma = strConfirma + "else {\n document." + NombreFrame + ".action='" + PaginaDestino + "';}\n";
            strConfirma = strConfirma + "document." + NombreFrame + ".submit();\n";
            strConfirma = strConfirma + "</script>\n";
            oPaginaOrigen.RegisterStartupScript("Cofirmando", strConfirma);
        }


        /// <summary>
        /// Metodo para crear un script de confirmacion cuando esta parcializada la entrada...
        /// </summary>
        /// <param name="Ticket">numero de tickets </param>
        /// <param name="PaginaDestino">Pagina a la que redireccionara si la persona acepta (render page)</param>
        /// <param name="oPaginaOrigen">Pagina origen whit render</param>
        /// <param name="NombreFrame">Nombre de formulario  de la pagina que ya cargo especificada en oPaginaOrigen</param>
        /// <param name="rma">Numero de serie</param>
        public void ConfirmaAfectacionEntrada(string[] Ticket, string PaginaDestino,
            System.Web.UI.Page oPaginaOrigen, string NombreFrame, string rma)
        {

            // iconta mirrors the foreach position. Each ticket is followed by ", ", so for tickets
            // A and B the prompt reads "A, B, seguro…".
            int iconta = 0;
            string sConf;

            sConf = "<script language='JavaScript'>";
            sConf = sConf + MuevePosPagina();
            sConf = sConf + " var x=window.confirm('El numero de orden " + rma +
                            " esta en los siguientes tickets ";
            foreach (string oTicket in Ticket)
            {
                sConf = sConf + Ticket[iconta].ToString() + ", ";
                iconta++;
            }
            sConf = sConf + "seguro que quieres afectarlo ?')\n";
            sConf = sConf + "if (x)\n";
            // The do value is the session's Id_Incidencia, not one of the tickets, so that session
            // entry must be set before this call.
            sConf = sConf + "{\n document." + NombreFrame + ".action='" + PaginaDestino + "?do=" + oPaginaOrigen.Session["Id_Incidencia"] + "';\n";
            sConf = sConf + "document." + NombreFrame + ".submit();\n}";
            sConf = sConf + "</script>\n";
            oPaginaOrigen.RegisterStartupScript("Cofirmando", sConf);

        }

        /// <summary>
        /// Returns a script fragment with no script tags that reads scroll offsets saved in
        /// document.cookie between marker pairs. !~…~! and |~…~| set the body offset, !*…*! sets
        /// element div1 and |*…*| sets divDisp. The |~ block runs after the !~ block, so when both
        /// pairs are present its value wins.
        /// </summary>
        private string MuevePosPagina()
        {
            string sReturn = "var strCook = document.cookie;";
            sReturn = sReturn + "if(strCook.indexOf('!~')!=0)";
            sReturn = sReturn + "{ ";
            sReturn = sReturn + "var intS = strCook.indexOf('!~'); ";
            sReturn = sReturn + "var intE = strCook.indexOf('~!'); ";
            sReturn = sReturn + "var strPos = strCook.substring(intS+2,intE); ";
            sReturn = sReturn + "document.body.scrollTop = strPos;";
            sReturn = sReturn + "} ";
            sReturn = sReturn + "if(strCook.indexOf('!*')!=0)";
            sReturn = sReturn + "{ ";
            sReturn = sReturn + "var intdS = strCook.indexOf('!*'); ";
            sReturn = sReturn + "var intdE = strCook.indexOf('*!'); ";
            sReturn = sReturn + "var strdPos = strCook.substring(intdS+2,intdE); ";
            sReturn = sReturn + "document.getElementById('div1').scrollTop = strdPos;";
            sReturn = sReturn + "}";

            sReturn = sReturn + "if(strCook.indexOf('|~')!=0)";
            sReturn = sReturn + "{ ";
            sReturn = sReturn + "var intS = strCook.indexOf('|~'); ";
            sReturn = sReturn + "var intE = strCook.indexOf('~|'); ";
            sReturn = sReturn + "var strPos = strCook.substring(intS+2,intE); ";
            sReturn = sReturn + "document.body.scrollTop = strPos; ";
            sReturn = sReturn + "} ";
            sReturn = sReturn + "if(strCook.indexOf('|*')>=0)";
            sReturn = sReturn + "{ ";
            sReturn = sReturn + "var intdS = strCook.indexOf('|*'); ";
            sReturn = sReturn + "var intdE = strCook.indexOf('*|'); ";
            sReturn = sReturn + "var strdPos = strCook.substring(intdS+2,intdE); ";
            sReturn = sReturn + "document.getElementById('divDisp').scrollTop = strdPos; ";
            sReturn = sReturn + "}";
            return sReturn;
        }

        #endregion

        #region SKUS Recolectables


        public bool ActualizaProductoRecolectable(string Server_MapPath, string IDPersona, System.Web.UI.WebControls.FileUpload fuLEnt, System.Web.UI.Page oPagina, string Entidad, ref string Error, Boolean bAfectaInventario, int id_entidad)
        {
            // This local hides the Sentencia property, so each statement is copied into
            // this.Sentencia before Ejecuta or BuscaInfo runs.
            string Sentencia = "";
            string sRutaArchivos = "c:\\tmp\\";
            string Part = "";
            string Mensaje = "";
            int Renglon = 0;
            int iColumna = 0;
            int iMALO = 0;
            int iSQL = 0;

            #region Inicializa_Conexion
            // The connection uses the Servidor and DataBase properties, so both must be set before
            // the call.
            str_cnx = "server='" + Servidor.Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + DataBase.Trim() + "'";

            IDbConnection cnx_SQLServer = new SqlConnection(str_cnx);
            cnx_SQLServer.Open();
            IDbTransaction trans = cnx_SQLServer.BeginTransaction();
            #endregion Inicializa_Conexion

            if (fuLEnt.HasFile == true)
            {
                string strFileName = fuLEnt.FileName;
                sRutaArchivos = sRutaArchivos + strFileName;
                fuLEnt.SaveAs(sRutaArchivos);
                FlexCel.XlsAdapter.XlsFile xls = new FlexCel.XlsAdapter.XlsFile(true);
                try
                {
                    xls.Open("c:\\tmp\\" + strFileName);
                    Renglon = 1;

                    // A1 must read exactly "Part". An empty A1 makes ToString throw, and the catch
                    // below rolls back and returns false.
                    if (xls.GetCellValue(1, 1).ToString() != "Part")
                    {
                        this.ShowMessage("Archivo con formato incorrecto", oPagina);
                        trans.Rollback();
                        cnx_SQLServer.Close();
                        return false;
                    }

                    // Every producto row is marked RECOLECTABLE first, with no filter, and then
                    // each listed part is passed to sp_ActualizaProductoRecolectable. Both steps
                    // share the transaction, so they commit or roll back together.
                    Sentencia = "Update producto set SubCollection = 'RECOLECTABLE'";


                    this.Sentencia = Sentencia;
                    iSQL = Ejecuta(cnx_SQLServer, trans);

                    for (int intRow = 2; intRow <= xls.RowCount; intRow++)
                    {
                        iColumna = 0;
                        // The first blank cell in column 1 ends the list.
                        if (xls.GetCellValue(intRow, 1) == null) break;
                        if (xls.GetCellValue(intRow, 1) != null)
                            Part = xls.GetCellValue(intRow, 1).ToString();

                        #region Inserta_Importacion_Recoletables
                        {
                            Sentencia = "execute sp_ActualizaProductoRecolectable '" + EscapaSql(Part.Trim()) + "'";
                            this.Sentencia = Sentencia;
                            DataSet dsImp = BuscaInfo(trans, cnx_SQLServer);
                            // The first cell the procedure returns is written to column 3 as that
                            // part's message. A call that returns no table sets iMALO, and after
                            // the loop that rolls back the whole file.
                            if (dsImp.Tables.Count > 0)
                            {
                                Mensaje = dsImp.Tables[0].Rows[0][0].ToString();
                                xls.SetCellValue(intRow, 3, Mensaje.Trim());
                            }
                            else
                            {
                                iMALO = 1;
                            }

                        }
                        #endregion Inserta_Importacion_Recoletables

                    }//Fin For

                    #region Carga_Importacion_Recoletables
                    if (iMALO == 1)
                    {
                        xls.Save("c:\\tmp\\log_" + strFileName);
                        trans.Rollback();
                        cnx_SQLServer.Close();
                        return false;
                    }

                    else
                    {
                        xls.Save("c:\\tmp\\log_" + strFileName);
                        trans.Commit();
                        cnx_SQLServer.Close();

                        this.ShowMessage("Archivo procesado", oPagina);

                    }
                    #endregion Carga_Importacion_Recoletables
                }
                catch (Exception Ex)
                {
                    trans.Rollback();
                    cnx_SQLServer.Close();
                    // Failures are appended to a text log rather than the workbook. The "\\n" is a
                    // literal backslash and n, not a line break.
                    this.bitacora(strFileName, "NO se realizo la carga del archivo por " + Ex.Message + "\\nLinea" + Renglon.ToString());
                    return false;
                }

            }
            else
            {
                // With no file, the opened transaction is rolled back and the method still returns
                // true.
                trans.Rollback();
                cnx_SQLServer.Close();
            }
            return true;
        }
        #endregion SKUS Recolectables

        // escribe mensajes a la bitacora del archivo excel
        private void bitacora(string fileName, string sMensaje)
        {
            // The name after the last backslash has every "xls" replaced by "txt", so Pedido.xls
            // becomes Pedido.txt and Pedido.xlsx becomes Pedido.txtx. AppendText creates the file
            // when it is missing, but c:\calranex must already exist.
            fileName = fileName.Substring(fileName.LastIndexOf("\\") + 1).Replace("xls", "txt");
            System.IO.FileInfo flInfo = new System.IO.FileInfo("c:\\calranex\\" + fileName);
            using (System.IO.StreamWriter sw = flInfo.AppendText())
            {
                sw.WriteLine(sMensaje);
                sw.Close();
            }

        }

        public string procedimientopropiedad(string Entidad, string Procedimiento, string Id_Propiedad, string id_Estatus)
        {
            DataSet dsPropiedad;

            // The four arguments are inserted without quotes, so each must already be a valid SQL
            // expression such as a number. The call runs the scalar function in fh_Gestion without
            // a transaction.
            this.Sentencia = "select fh_Gestion.dbo.procedimientopropiedad  (" + Entidad + ", " + Procedimiento + ", " + Id_Propiedad + ", " + id_Estatus + ")";


            dsPropiedad = BuscaInfo();
            // Returns the trimmed first cell, or an empty string when the query returns no rows.
            if (dsPropiedad.Tables[0].Rows.Count > 0)
                return dsPropiedad.Tables[0].Rows[0][0].ToString().Trim();
            else
                return "";


        }

        #region Propiedades

        public bool EsHtml
        {
            get
            {
                return m_EsHtml;
            }
            set
            {
                m_EsHtml = value;
            }
        }
        /// <summary>
        /// doc: Comando SQL.
        /// </summary>
        public string Sentencia
        {
            get
            {
                // Holds the statement last assigned. ImportacionPartida's catch writes this value
                // into its log, so it still holds the statement that failed when that catch runs.
                return m_strSentencia;
            }
            set
            {
                m_strSentencia = value;
            }
        }

        /// <summary>
        /// do: Server al que se va a conectar la aplicación.
        /// </summary>
        public string Servidor
        {
            get
            {
                // CargaArchivoAvayaDo and ActualizaProductoRecolectable build their connection
                // strings from this value.
                return m_strServer;
            }
            set
            {
                m_strServer = value;
            }
        }

        public string DataBase
        {
            get
            {
                return m_strDataBase;
            }
            set
            {
                m_strDataBase = value;
            }
        }

        /// <summary>
        /// do: Propiedad que retorna el mensaje de error del objeto.
        /// </summary>
        public string Errores
        {
            get
            {
                // CargaArchivoAvaya_eDocumento stores its exception message here before returning
                // false.
                return m_Error;
            }
            set
            {
                m_Error = value;
            }
        }

        /// <summary>
        /// Ver: Determina si se permitira ver la pagina formulario y cargar los datos.
        /// </summary>
        public bool Ver
        {
            get
            {
                return m_PermisoVer;
            }
            set
            {
                m_PermisoVer = value;
            }
        }

        /// <summary>
        /// Permite guardar 
        /// </summary>
        public bool Guardar
        {
            get
            {
                return m_PermisoGuardar;
            }
            set
            {
                m_PermisoGuardar = value;
            }
        }


        /// <summary>
        /// Permite visualizar
        /// </summary>
        public bool Leer
        {
            get
            {
                return m_PermisoLeer;
            }
            set
            {
                m_PermisoLeer = value;
            }
        }

        public SqlConnection Coneccion
        {
            get
            {
                return m_Coneccion;
            }
            set
            {
                m_Coneccion = value;
            }
        }

        public SqlTransaction Transaccion
        {
            get
            {
                return m_Transaccion;
            }
            set
            {
                m_Transaccion = value;
            }
        }

        #endregion


        #region Clases internas

        /// <summary>
        /// Typed wrapper over CollectionBase for OrdenEntrada objects. Each OrdenEntrada is
        /// enumerated as a sequence of ExcelItems, which is what the totals below walk through.
        /// </summary>
        internal class colOrdenEntrada : System.Collections.CollectionBase
        {
            public void Add(clsPersLorraVio.OrdenEntrada objOrdenEntrada)
            {
                List.Add(objOrdenEntrada);
            }

            public void Remove(int index)
            {
                // Indices outside 0 to Count-1 are ignored instead of raising an exception; the
                // indexer below does not check and passes a bad index through to the inner list.
                if (index <= base.Count - 1 && index >= 0)
                {
                    List.RemoveAt(index);
                }
            }
            public clsPersLorraVio.OrdenEntrada this[int index]
            {
                get
                {
                    return ((clsPersLorraVio.OrdenEntrada)(List[index]));
                }
                set
                {
                    List[index] = value;
                }
            }

            /// <summary>
            /// Adds up Cantidad for every item in every order whose NoOrdenEntrada matches. With
            /// orders holding {5 for order 3} and {2 for order 3, 4 for order 8}, Sum(3) is 7; the
            /// result is 0 when nothing matches or the collection is empty.
            /// </summary>
            public int Sum(int OrdenEntrada)
            {
                int iTotal = 0;

                foreach (clsPersLorraVio.OrdenEntrada oOrdenEntrada in this)
                {
                    foreach (clsPersLorraVio.ExcelItems oExcelItems in oOrdenEntrada)
                    {
                        if (oExcelItems.NoOrdenEntrada == OrdenEntrada)
                        {
                            iTotal = iTotal + oExcelItems.Cantidad;
                        }
                    }
                }

                return iTotal;


            }

            /// <summary>
            /// Same walk as Sum with no filter, so for the example above it returns 11.
            /// </summary>
            public int TotalItemsOrdenesEntrada()
            {
                int iTotal = 0;

                foreach (clsPersLorraVio.OrdenEntrada oOrdenEntrada in this)
                {
                    foreach (clsPersLorraVio.ExcelItems oExcelItems in oOrdenEntrada)
                    {
                        iTotal = iTotal + oExcelItems.Cantidad;
                    }
                }

                return iTotal;
            }
        }

        #endregion
    }

}
