/*
 * Routes one incoming B2B XML file, named by the shared Archivo field. Proc3b18 reads folder paths
 * from the fh_gestionparametro table and checks whether the file is a TCAD document. A TCAD file
 * goes to ProcTCAD; any other file is moved aside. ProcTCAD opens its own connection and
 * transaction, passes the raw XML to sp_FHL_b2b_3B18, and acts on the Error code in the last
 * result table: it relocates the file, or generates a 3B18 file for RB Systems for a domestic
 * shipment, or sends an export's weight and package count to SIR and records them. Both methods
 * share the folder fields and the oPers object, and ProcTCAD rewrites oPers.Servidor and
 * oPers.BaseDatos as it goes.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Xml;
using System.Collections.Specialized;
using FENRADEX.Seguridad;
using System.Data.Sql;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Globalization;

namespace PelvaVia
{
    public partial class Persistencia : clsFHL_LecturaXML
    {
        /// <summary>
        /// Returns false only when the file cannot be obtained. Otherwise it returns ProcTCAD's
        /// result for a TCAD file, or true after moving a non-TCAD file, even if that move threw.
        /// Its transaction carries only reads and is rolled back on every path.
        /// </summary>
        public bool Proc3b18()
        {
            Productos oPro = null;
            ProductoCollection oCoPro = new ProductoCollection();
            SerialProduct oSer = null;
            SeriesCollection oCoSer = new SeriesCollection();
            StringCollection miSC = new StringCollection();
            clsPersFH p_oPersFH = new clsPersFH();
            // The connection string joins the Servidor and BaseDatos fields with the user and
            // password from app settings; ProcTCAD builds its connection the same way.
            SqlConnection oSQLConeccion = new SqlConnection("server='" + Servidor + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + BaseDatos + "'");
            IDbTransaction oTra, cmTranLocal = null;
            String psOrd = "", psLin = "", psNumParte = "", psNomParte = "", psDespacho = "", psZona, psNomZona = "", psSucursal = "", psNomSucursal = "",
                psClasificacion = "", psNomClasificacion = "", psPuNo = "", psSO = "", psCodProd = "", psDireccion = "", Caracteres = "", psSKU = "", psClaveCalranexWorld = "",
                psClaveWorkStream = "", psClaveActivity = "", psClaveLocation = "", psWorkStream = "", psActivity = "", psLocation = "", psRazon_Soc = "", psNomCont = "",
                psForma_Entrega = "", psTelefono = "", psCiudad = "", psRegion = "", psPais = "", psZipCode = "", psNumDir = "", psShip_to = "", psCDD = "",
                psFactura = "", psFacId = "", psDireccion_CP = "", psFechaFacturacion = "", psSubtotal = "", psDireccion_mas = "", SO = "", psPais_Org = "", psPaisID_Org = "";
            DataSet dsDatos, dsUner;
            String sCaseId = "";

            // oPers is pointed back at the configured server and database on each call, because
            // ProcTCAD leaves it aimed at other databases and servers.
            oPers.Servidor = Servidor;
            oPers.BaseDatos = BaseDatos;

            oSQLConeccion.Open();

            oTra = oSQLConeccion.BeginTransaction();
            linea_truncada = "Obtendra el archivo: " + Archivo + " para procesar";

            // When the file cannot be obtained, EnviaMensaje receives the open connection and
            // transaction before they are rolled back and closed.
            if (!ObtieneArchivoaProcesar(Archivo))
            {
                linea_truncada = linea_truncada + "No copio el archivo: " + Archivo + " para procesar, por ";
                mensajes = linea_truncada;
                EnviaMensaje(Archivo, mensajes, oSQLConeccion, oTra);
                oTra.Rollback();
                oSQLConeccion.Close();
                oTra = null;
                oSQLConeccion = null;
                return false;
            }
            else
            {
                linea_truncada = "Copio el archivo: " + Archivo + " para procesar";

                // Each lookup reads a single pag_valor. When a parameter row is missing,
                // CarpetaOrigen and Carpeta3b18 keep whatever value they already held, while
                // CarpetaRcv is cleared to an empty string.
                oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='ID_b2b_in'";
                dsDatos = oPers.Muestra(oTra, oSQLConeccion);
                if (dsDatos.Tables[0].Rows.Count > 0)
                {
                    CarpetaOrigen = dsDatos.Tables[0].Rows[0][0].ToString();
                }

                linea_truncada = "Obtuvo la carpeta origen del archivo";

                oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='ID_b2b_out_destinotxt'";
                dsDatos = oPers.Muestra(oTra, oSQLConeccion);
                if (dsDatos.Tables[0].Rows.Count > 0)
                {
                    Carpeta3b18 = dsDatos.Tables[0].Rows[0][0].ToString();
                }

                oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='ID_b2b_rcv'";
                dsDatos = oPers.Muestra(oTra, oSQLConeccion);
                if (dsDatos.Tables[0].Rows.Count > 0)
                {
                    CarpetaRcv = dsDatos.Tables[0].Rows[0][0].ToString();
                }
                else

                    CarpetaRcv = "";

                // EsTCAD examines the copy under CarpetaOrigen. This method's transaction and
                // connection are released before ProcTCAD runs, because ProcTCAD opens its own
                // connection and repeats the file fetch and folder lookups.
                if (EsTCAD(CarpetaOrigen + "\\" + Archivo))
                {
                    oTra.Rollback();
                    oSQLConeccion.Close();
                    oTra = null;
                    oSQLConeccion = null;
                    if (ProcTCAD())
                    {
                        return true;
                    }
                    return false;

                }
                else
                {
                    // A non-TCAD file is moved aside with MueveArchivo3b18. A failure is only
                    // logged, and the method still returns true.
                    try
                    {
                        Bitacora("el archivo: " + Archivo + " se movera ya que no es TCAD");
                        MueveArchivo3b18(Archivo);
                    }
                    catch (Exception e)
                    {
                        Bitacora("Error al mover el archivo 3b18 que no se debe procesar!!!");
                    }
                    oTra.Rollback();
                    oSQLConeccion.Close();
                    oTra = null;
                    oSQLConeccion = null;
                    return true;
                    
                }


            }
        }

        #region ObtieneRMA
        /// <summary>
        /// Loads the XML at the given path and returns the inner XML of the Identifier node under
        /// the CommercialInvoice header element.
        /// </summary>
        private string ObtieneRMA(string Archivo)
        {
            string regreso = "";

            System.Xml.XmlDocument objDomL = new System.Xml.XmlDocument();
            objDomL.Load(Archivo);

            string prefix = "ns";
            string prefixArrow = string.Empty;
            System.Xml.XmlNamespaceManager oNMngrL = null;

            // Only the first child node is checked for a default namespace, which is then
            // registered under the prefix "ns". When that first child is an XML declaration, its
            // Attributes is null, so no namespace manager is created.
            if (objDomL.FirstChild.Attributes != null)
            {
                System.Xml.XmlAttribute chxmlns = objDomL.FirstChild.Attributes["xmlns"];

                if (chxmlns != null)
                {
                    oNMngrL = new System.Xml.XmlNamespaceManager(objDomL.NameTable);
                    oNMngrL.AddNamespace(prefix, chxmlns.Value);
                    prefixArrow = prefix + ":";
                }
            }

           System.Xml.XmlNode objNodeL = objDomL.SelectSingleNode("/ShippingDocumentationNotification/ShippingBusinessDocument/HeaderInformation/CommercialInvoice/udc:Identifier", oNMngrL);
           // InnerXml returns any markup inside the node as well as its text.
           regreso = objNodeL.InnerXml;
            objNodeL = null;



            return regreso;
        }

        #endregion
        #region ProcTCAD

        /// <summary>
        /// Returns true only when sp_FHL_b2b_3B18 reports Error 0 and the follow-up also succeeds.
        /// For a domestic shipment that means the RB Systems file was generated; for an export,
        /// both SIR procedure calls must report Error 0. The same flag decides commit or rollback
        /// at the end.
        /// </summary>
        public bool ProcTCAD()
        {
            bool blnRes = false;
            String sCaseId = "";
            string cRutaPendientes = "";
            string cPais = "";
            
            Bitacora("Inicia Proceso TCAD");


            clsPersFH p_oPersFH = new clsPersFH();
            // Only the server and database are written to the log; the credentials from app
            // settings are not.
            SqlConnection oSQLCon = new SqlConnection("server='" + Servidor + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + BaseDatos + "'");
            Bitacora("Conexion: server='" + Servidor + "'; database='" + BaseDatos + "'");


            IDbTransaction oSQLTran, cmTranLocal = null;
            DataSet dsDat, Daux;
            StreamReader sr;
            Boolean blnEsExpo;
            string cNumBultos, cPeso, cSO;
            DataSet dsPaTemp;


            oPers.Servidor = Servidor;
            oPers.BaseDatos = BaseDatos;


            oSQLCon.Open();

            oSQLTran = oSQLCon.BeginTransaction();
            linea_truncada = "Obtendra el archivo: " + Archivo + " para procesar";
            Bitacora(linea_truncada);
            // This repeats the file fetch that Proc3b18 already did, now on this method's own
            // connection and transaction.
            if (!ObtieneArchivoaProcesar(Archivo))
            {
                linea_truncada = linea_truncada + "No copio el archivo: " + Archivo + " para procesar, por ";
                Bitacora(linea_truncada);
                mensajes = linea_truncada;
                EnviaMensaje(Archivo, mensajes, oSQLCon, oSQLTran);
                oSQLTran.Rollback();
                oSQLCon.Close();
                oSQLTran = null;
                oSQLCon = null;
                return false;
            }
            else
            {
                linea_truncada = "Copio el archivo: " + Archivo + " para procesar";
                Bitacora(linea_truncada);

                oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='ID_b2b_in'";
                dsDat = oPers.Muestra(oSQLTran, oSQLCon);
                if (dsDat.Tables[0].Rows.Count > 0)
                {
                    // Unlike in Proc3b18, the folder values are trimmed here, so trailing spaces
                    // stored in pag_valor do not end up in the paths.
                    CarpetaOrigen = dsDat.Tables[0].Rows[0][0].ToString().Trim();
                }

                linea_truncada = "Obtuvo la carpeta origen del archivo: " + CarpetaOrigen;
                Bitacora(linea_truncada);

                oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='ID_b2b_out_destinotxt'";
                dsDat = oPers.Muestra(oSQLTran, oSQLCon);
                if (dsDat.Tables[0].Rows.Count > 0)
                {
                    Carpeta3b18 = dsDat.Tables[0].Rows[0][0].ToString().Trim();
                }

                linea_truncada = "Obtuvo la carpeta Carpeta3b18 : " + Carpeta3b18;
                Bitacora(linea_truncada);
                oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='ID_b2b_rcv'";
                dsDat = oPers.Muestra(oSQLTran, oSQLCon);
                if (dsDat.Tables[0].Rows.Count > 0)
                {
                    CarpetaRcv = dsDat.Tables[0].Rows[0][0].ToString().Trim();
                }
                else
                {
                    CarpetaRcv = "";
                }

                linea_truncada = "Obtuvo la carpeta CarpetaRcv : " + CarpetaRcv;
                Bitacora(linea_truncada);


                oPers.Sentencia = "Select pag_valor from fh_gestion..FH_gestionparametro where pag_parametro= 'ID_b2b_in' ";
                Daux = oPers.Muestra(oSQLTran, oSQLCon);

                cRutaPendientes = Daux.Tables[0].Rows[0][0].ToString().Trim();

                // A blank file name ends processing here with false, before any XML is read.
                if (Archivo.Trim().Length == 0)
                {
                    Bitacora("Arhivo no proporcionado");
                    return false;
                }
                else
                {
                    try
                    {
                        string xml = "";

                        // The XML is read from the copy in CarpetaRcv, not from the CarpetaOrigen
                        // path that EsTCAD examined.
                        sr = new StreamReader(CarpetaRcv + "\\" + Archivo);
                        xml = sr.ReadToEnd();
                        sr.Close();
                        sr = null;

                        Bitacora("Se guardara y procesara el archivo: " + Archivo);

                        // The whole file is embedded as an N'' literal and converted to xml inside
                        // the batch. An N'' literal is UTF-16, so every "UTF-8" in the text
                        // becomes "UTF-16" to match the encoding declaration. Single quotes are
                        // doubled so the literal is not cut short.
                        p_oPersFH.Sentencia = "SET ARITHABORT ON;declare @MyxML xml= convert(xml, N'" + xml.Replace("UTF-8", "UTF-16").Replace("'", "''") + "');";
                        p_oPersFH.Sentencia = p_oPersFH.Sentencia + "exec sp_FHL_b2b_3B18 @Xen_XML =@MyXML, @Archivo='" + Archivo.Replace("'", "''") + "'";
                        dsDat = p_oPersFH.Muestra(oSQLTran, oSQLCon);


                        // The status comes from the Error and Descripcion columns of the first row
                        // of the last table returned. Error 0 continues processing, 1 and 11 move
                        // the file, and any other nonzero code is only logged. Every nonzero code
                        // leaves blnRes false, which leads to rollback.
                        if (int.Parse(dsDat.Tables[dsDat.Tables.Count - 1].Rows[0]["Error"].ToString()) != 0)
                        {

                            blnRes = false;
                            ErrorDesc = dsDat.Tables[dsDat.Tables.Count - 1].Rows[0]["Descripcion"].ToString();

                            if (int.Parse(dsDat.Tables[dsDat.Tables.Count - 1].Rows[0]["Error"].ToString()) == 1)
                            {
                                // For Error 1, the file goes into
                                // CarpetaRcv\b2b_TCAD\SOsReenviados\yyyy\MM\dd, and that folder is
                                // created if it is missing. A file of the same name there is
                                // deleted first, because File.Move throws when the destination
                                // already exists. MueveArchivoTcadConPrevio runs after the move.
                                if (!Directory.Exists(CarpetaRcv + "\\b2b_TCAD\\SOsReenviados\\" + string.Format("{0:yyyy}", DateTime.Now) + "\\" + string.Format("{0:MM}", DateTime.Now) + "\\" + string.Format("{0:dd}", DateTime.Now)))
                                {
                                    Directory.CreateDirectory(CarpetaRcv + "\\b2b_TCAD\\SOsReenviados\\" + string.Format("{0:yyyy}", DateTime.Now) + "\\" + string.Format("{0:MM}", DateTime.Now) + "\\" + string.Format("{0:dd}", DateTime.Now));
                                }
                                if (File.Exists(CarpetaRcv + "\\b2b_TCAD\\SOsReenviados\\" + string.Format("{0:yyyy}", DateTime.Now) + "\\" + string.Format("{0:MM}", DateTime.Now) + "\\" + string.Format("{0:dd}", DateTime.Now) + "\\" + Archivo))
                                {
                                    File.Delete(CarpetaRcv + "\\b2b_TCAD\\SOsReenviados\\" + string.Format("{0:yyyy}", DateTime.Now) + "\\" + string.Format("{0:MM}", DateTime.Now) + "\\" + string.Format("{0:dd}", DateTime.Now) + "\\" + Archivo);
                                }
                                string sorig = CarpetaRcv + "\\" + Archivo;
                                File.Move(sorig, CarpetaRcv + "\\b2b_TCAD\\SOsReenviados\\" + string.Format("{0:yyyy}", DateTime.Now) + "\\" + string.Format("{0:MM}", DateTime.Now) + "\\" + string.Format("{0:dd}", DateTime.Now) + "\\" + Archivo);
                                MueveArchivoTcadConPrevio(Archivo);
                            }

                            if (int.Parse(dsDat.Tables[dsDat.Tables.Count - 1].Rows[0]["Error"].ToString()) == 11)
                            {
                                // For Error 11, the file is moved with MueveArchivo3b18, as
                                // Proc3b18 does with non-TCAD files.
                                MueveArchivo3b18(Archivo);
                            }

                            Bitacora("No se guardo 3b18 por: " + ErrorDesc);
                        }
                        else
                        {
                            blnEsExpo = false;
                            cNumBultos = "0";
                            cPeso = "0";
                            cSO = "";
                            // All five values come from the same last-table row. bool.Parse
                            // accepts only "True" or "False", in any case, after trimming. Any
                            // other text, such as "1", throws into the outer catch and the
                            // transaction is rolled back.
                            cNumBultos = dsDat.Tables[dsDat.Tables.Count - 1].Rows[0]["Bultos"].ToString();
                            cPeso = dsDat.Tables[dsDat.Tables.Count - 1].Rows[0]["Peso"].ToString();
                            cSO = dsDat.Tables[dsDat.Tables.Count - 1].Rows[0]["SO"].ToString();
                            blnEsExpo = bool.Parse(dsDat.Tables[dsDat.Tables.Count - 1].Rows[0]["EsExportacion"].ToString().Trim());
                            cPais = dsDat.Tables[dsDat.Tables.Count - 1].Rows[0]["Pais"].ToString().Trim();Bitacora("Se guardo el archivo XML ");
                            // Marks the archive record with status 'S', matched by its
                            // right-trimmed name. The update runs in oSQLTran, so it stays only if
                            // the method ends with a commit.
                            p_oPersFH.Sentencia = "Update B2B_Archivo Set Id_estatus = 'S'  Where  Rtrim(Arc_Nombre) = '" + Archivo.Replace("'", "''") + "'";
                            dsDat = p_oPersFH.Muestra(oSQLTran, oSQLCon);



                            Bitacora("Generara archivo 3B18 para RB Systems");

                            if (!Directory.Exists("C:\\tmp\\Pruebas\\201902\\19\\"))
                            {
                                Directory.CreateDirectory("C:\\tmp\\Pruebas\\201902\\19\\");
                            }
                            
                            // oPers now points at FH_CALRANEX for every later call on this object.
                            // The query still runs on oSQLCon and its transaction.
                            oPers.BaseDatos = "FH_CALRANEX";
                            // RutaPendientes is read from FH_CALRANEX and becomes CarpetaPeso3b18.
                            // If that row is missing, neither branch runs, blnRes stays false and
                            // the work is rolled back.
                            oPers.Sentencia = "Select Pag_Parametro, Pag_Valor From FHL_GestionParametro Where Pag_Parametro ='RutaPendientes'";
                            dsDat = oPers.Muestra(oSQLTran, oSQLCon);
                            if (dsDat.Tables[0].Rows.Count > 0)
                            {
                                CarpetaPeso3b18 = dsDat.Tables[0].Rows[0]["Pag_Valor"].ToString().Trim();
                                Bitacora("guardar en la carpeta: " + CarpetaPeso3b18 + " el archivo TCAD como 3b18");
                                if (!Directory.Exists(CarpetaPeso3b18))
                                    Directory.CreateDirectory(CarpetaPeso3b18);

                                if (!blnEsExpo)
                                {
                                    // The output name replaces every case-sensitive "TCAD" with
                                    // "3B18", so "ABC_TCAD_7.xml" becomes "ABC_3B18_7.xml" under
                                    // CarpetaPeso3b18. The source file is the copy in CarpetaRcv,
                                    // and cPais comes from the procedure result.
                                    if (Genera_3b18_RB(CarpetaRcv + "\\" + Archivo, CarpetaPeso3b18 + "\\" + Archivo.Replace("TCAD", "3B18"), cPais))
                                    {
                                        Bitacora("Archivo 3B18 generado para RB Systems");
                                        blnRes = true;
                                    }
                                    else
                                    {
                                        Bitacora("No se genero el Archivo 3B18 para RB Systems");
                                        blnRes = false;
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        // Peso and Bultos are parsed with the current culture and
                                        // written back in invariant form, so they go into the SQL
                                        // text as numeric literals with a "." decimal point. For
                                        // example, the decimal 12.50 becomes "12.50". A
                                        // non-numeric value throws into the catch below.
                                        cPeso = decimal.Parse(cPeso.Trim()).ToString(CultureInfo.InvariantCulture);
                                        cNumBultos = decimal.Parse(cNumBultos.Trim()).ToString(CultureInfo.InvariantCulture);
                                        // oPers is switched to FH_CALRANEX_SYSTEM on the server
                                        // named by the ServidorCalranexSystem setting. Muestra is
                                        // called here without oSQLTran or oSQLCon, so this call is
                                        // not handed the transaction that is committed or rolled
                                        // back at the end.
                                        oPers.BaseDatos = "FH_CALRANEX_SYSTEM";
                                        oPers.Servidor = System.Configuration.ConfigurationManager.AppSettings["ServidorCalranexSystem"];
                                        oPers.Sentencia = "EXEC sp_fhl_intercabioTCAD_SIR @SO ='" + cSO.Replace("'", "''") + "', @nPeso =" + cPeso + ",@nBultos =" + cNumBultos;
                                        Bitacora("Sentencia: " + oPers.Sentencia);
                                        Daux = oPers.Muestra();
                                        // A nonzero Error in the first result table skips the
                                        // registration step and leaves blnRes false.
                                        if (int.Parse(Daux.Tables[0].Rows[0]["Error"].ToString()) != 0)
                                        {
                                            Bitacora("No Envio Datos al SIR");
                                            blnRes = false;
                                        }
                                        else
                                        {
                                            Bitacora("Se envio la informacion de exportacion a SIR");
                                            // The export is recorded only after the SIR call
                                            // reports 0. oPers is pointed at FH_CALRANEX on a
                                            // server taken from another app setting, and the call
                                            // runs through oSQLTran, so the registration commits
                                            // or rolls back together with the status update.
                                            oPers.Servidor = System.Configuration.ConfigurationManager.AppSettings["Servidor_10_10_4_5"];
                                            oPers.BaseDatos = "FH_CALRANEX";
                                            oPers.Sentencia = @"EXEC sp_FHL_RegistraExporta @SO ='" + cSO.Replace("'", "''") + "', @Peso =" + cPeso + " ,@Bultos =" + cNumBultos;
                                            Daux = oPers.Muestra(oSQLTran, oSQLCon);
                                            Bitacora("Sentencia: " + oPers.Sentencia);
                                            if (int.Parse(Daux.Tables[0].Rows[0]["Error"].ToString()) != 0)
                                            {
                                                // A failed registration logs the procedure's own
                                                // Descripcion text and leaves blnRes false, which
                                                // triggers the rollback below.
                                                Bitacora("No Guardo Datos del envio de informacion al SIR por: " + Daux.Tables[0].Rows[0]["Descripcion"].ToString().Trim());
                                                blnRes = false;
                                            }
                                            else
                                            {
                                                Bitacora("Se guardaron los datos del envio de informacion al SIR");
                                                blnRes = true;
                                            }
                                        }


                                    }
                                    catch (Exception exP)
                                    {
                                        // blnRes is assigned only as the last step of each branch
                                        // above, so any exception here leaves it false.
                                        Bitacora("No se envio la informacion de exportacion a SIR por: " + exP.Message);
                                    }
                                }
                            }
                            else
                            {
                                Bitacora("No se genero el archivo 3b18 para RB System, ya que no esta configurada la carpeta destino");
                            }
                        }
                    }
                    catch (Exception Exc)
                    {
                        // This covers the file read, the main procedure call and the parsing of
                        // its results. Any exception forces a rollback, but a file move that
                        // already happened stays in place.
                        Bitacora("ProcTCAD.Error: " + Exc.Message);
                        blnRes = false;
                    }
                    // Every path past the blank-name check ends the transaction here: commit when
                    // blnRes is true, otherwise rollback. File moves and the written RB Systems
                    // file are file-system actions that the rollback does not undo.
                    if (blnRes)
                    {
                        Bitacora("Se hace commit (3b18)");
                        oSQLTran.Commit();
                    }
                    else
                    {
                        Bitacora("Se hace RollBack (3b18)");
                        oSQLTran.Rollback();
                    }
                    Bitacora("Se cierra coneccion a BD");
                    oSQLCon.Close();
                    oSQLCon = null;
                    // This closing message is logged after a commit and after a rollback alike.
                    Bitacora("Proceso 3b18 terminado satisfactoriamente");
                    Bitacora("----------------------------------------------------------------");
                    return blnRes;
                }
            }
        }
        #endregion ProcTCAD
    }
}
