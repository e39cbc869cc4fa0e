using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;

namespace PelvaVia
{
    public partial class Persistencia : clsFHL_LecturaXML
    {
        #region Metodo para la 3B12
        public bool proc3B12_con()
        {
            IDbTransaction DbTrans;
            int Transmision = 0;
            string Cuenta = "server='" + Servidor + "'; user id='sa'; password='<password>'; database='" + BaseDatos + "'";
            IDbConnection DbConn = new SqlConnection(Cuenta);
            DbConn.Open();
            DbTrans = DbConn.BeginTransaction();
            string incidencia = "";
            linea_truncada = "Obtendra el archivo: " + Archivo + " para procesar";
            if (!ObtieneArchivoaProcesar(Archivo))
            {
                linea_truncada = linea_truncada + "No copio el archivo: " + Archivo + " para procesar, por ";
                mensajes = linea_truncada;
                EnviaMensaje(Archivo, mensajes, DbConn, DbTrans);
                DbTrans.Rollback();
                DbConn.Close();
                DbTrans = null;
                DbConn = null;
                return false;
            }
            linea_truncada = "Copio el archivo: " + Archivo + " para procesar";
            
            oPers.BaseDatos = BaseDatos;
            oPers.Servidor = Servidor;
            bool Procesado = false;
            DataSet oDsPRe = null;
            oPers.Sentencia = "Select pag_valor from fh_gestion..FH_gestionparametro where pag_parametro= 'ID_b2b_rcv' ";
            DataSet parametro3 = oPers.Muestra(DbTrans, DbConn);
            ruta_archivos_xml = parametro3.Tables[0].Rows[0][0].ToString().Trim();
            oPers.Sentencia = "Select pag_valor from fh_gestion..FH_gestionparametro where pag_parametro= 'ID_b2b_in' ";
            DataSet parametro4 = oPers.Muestra(DbTrans, DbConn);
            ruta_destino_txt = parametro4.Tables[0].Rows[0][0].ToString().Trim();
            ATEB.Traductor.CallTraduction callTraduc = new ATEB.Traductor.CallTraduction();
            callTraduc.MapsPath = @"C:\proyectos\Calranex\Maps\CALRANEX";
            callTraduc.FileNameResponse = ruta_destino_txt.Trim() + "\\" + Archivo.Replace("xml", "txt");
            if (!callTraduc.RunTraduction("CALRANEX", "FHLogistica", "3B12Con", ruta_archivos_xml.Trim() + "\\" + Archivo))
            {
                linea_truncada = "Error al traducir el archivo xml";
                EnviaMensaje(Archivo, linea_truncada, DbConn, DbTrans);
                DbTrans.Rollback();
                DbConn.Close();
                return false;
            }

            int Maximo = 0;
            bool Inserto = false;
            bool Actualizar = false;
            bool FalloDetalle = false;
            String[] Cadena_Detalle;
            string DOC = "";
            System.String linea = "";
            string f_r = "";
            string A001 = "";
            string A002 = "";
            string A003 = "";
            string A004 = "";
            string A005 = "";
            string A007 = "";
            string A008 = "";
            string A009 = "";
            string A010 = "";
            string T_R = "";
            string A011 = "";
            string A012 = "";
            string A013 = "";
            string A014 = "";
            string A015 = "";
            string A016 = "";
            string A017 = "";
            string A018 = "";
            string S_F = "";
            string A019 = "";
            string A020 = "";
            string A021 = "";
            string A022 = "";
            string A023 = "";
            string S_T = "";
            string A024 = "";
            string A025 = "";
            string A026 = "";
            string A027 = "";
            string A028 = "";
            string SOR = "";
            string A029 = "";
            string A030 = "";
            string A031 = "";
            string A032 = "";
            string A033 = "";
            string A034 = "";
            string A036a = "";
            string A035 = "";
            string A036 = "";
            string A037 = "";
            string SLI = "";
            string A038 = "";
            string A039 = "";
            string A040 = "";
            string A041 = "";
            string A042 = "";
            string A043 = "";
            string A044 = "";
            string A045 = "";
            string A046 = "";
            string A048 = "";
            string A049 = "";
            string A050 = "";
            string A051 = "";
            string A052 = "";
            string A053 = "";
            try
            {
                linea_truncada = "Entro a base de Datos para obtener la carpeta origen";
               
                oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='ID_b2b_in'";
                oDsPRe = oPers.Muestra(DbTrans, DbConn);
                linea_truncada = "Se realizo primer Query de parametro";
                if (oDsPRe.Tables[0].Rows.Count > 0)
                {
                    CarpetaOrigen = oDsPRe.Tables[0].Rows[0][0].ToString().Trim();
                }
                System.String Archivos = callTraduc.FileNameResponse;
                linea_truncada = "Obtuvo el parametro de carpeta y nombre de archivo";
                StreamReader archivo3B12 = System.IO.File.OpenText(Archivos);
                linea_truncada = "Abrio el Archivo";
                while ((linea = archivo3B12.ReadLine()) != null)
                {
                    Cadena_Detalle = linea.Split('|');

                    switch (Cadena_Detalle[0])
                    {
                        case "DOC":
                            DOC = Cadena_Detalle[0];
                            f_r = Cadena_Detalle[1];
                            A001 = Cadena_Detalle[2];
                            A002 = Cadena_Detalle[3];
                            A003 = Cadena_Detalle[4];
                            A004 = Cadena_Detalle[5];
                            if (Cadena_Detalle[5].Trim() == "")
                            {
                                A004 = null;
                            }
                            A005 = Cadena_Detalle[6];
                            if (Cadena_Detalle[6].Trim() == "")
                            {
                                A005 = "19000101T173842.001Z";
                            }
                            linea_truncada = "Paso el Bloque de DOC";
                            break;
                        case "F_R":
                            A007 = Cadena_Detalle[0];
                            A008 = Cadena_Detalle[1];
                            A009 = Cadena_Detalle[2];
                            A010 = Cadena_Detalle[3];
                            A011 = Cadena_Detalle[4];
                            A012 = Cadena_Detalle[5];
                            A013 = Cadena_Detalle[6];
                            A014 = Cadena_Detalle[7];
                            linea_truncada = "Paso el Bloque de F_R";
                            break;
                        case "T_R":
                            A015 = Cadena_Detalle[0];
                            A016 = Cadena_Detalle[1];
                            A017 = Cadena_Detalle[2];
                            A018 = Cadena_Detalle[3];
                            A019 = Cadena_Detalle[4];
                            A020 = Cadena_Detalle[5];
                            A021 = Cadena_Detalle[6];
                            A022 = Cadena_Detalle[7];
                            linea_truncada = "Paso el Bloque de T_R";
                            break;
                        case "S_F":
                            A023 = Cadena_Detalle[0];
                            A024 = Cadena_Detalle[1];
                            A025 = Cadena_Detalle[2];
                            A026 = Cadena_Detalle[3];
                            A027 = Cadena_Detalle[4];
                            linea_truncada = "Paso el Bloque de S_F";
                            break;
                        case "S_T":
                            A028 = Cadena_Detalle[0];
                            A029 = Cadena_Detalle[1];
                            A030 = Cadena_Detalle[2];
                            A031 = Cadena_Detalle[3];
                            A032 = Cadena_Detalle[4];
                            linea_truncada = "Paso el Bloque de S_T";
                            break;
                        case "SOR":
                            A033 = Cadena_Detalle[0];
                            A034 = Cadena_Detalle[1];
                            A035 = Cadena_Detalle[2];
                            A036a = Cadena_Detalle[3];
                            A036 = Cadena_Detalle[4];
                            A037 = Cadena_Detalle[5];
                            A038 = Cadena_Detalle[6];
                            A040 = Cadena_Detalle[7];
                            A041 = Cadena_Detalle[8];
                            A053 = Cadena_Detalle[9];
                            linea_truncada = "Paso el Bloque de SOR";
                            break;
                        case "SLI":
                            A042 = Cadena_Detalle[0];
                            A043 = Cadena_Detalle[1];
                            A048 = Cadena_Detalle[2];
                            A049 = Cadena_Detalle[3];
                            A051 = Cadena_Detalle[4];
                            A052 = Cadena_Detalle[5];
                            A050 = Cadena_Detalle[6];
                            A044 = Cadena_Detalle[7];
                            A045 = Cadena_Detalle[8];
                            A046 = Cadena_Detalle[9];
                            linea_truncada = "Paso el Bloque de SLI";

                            if (Maximo == 0)
                            {
                                linea_truncada = "Esta Armando el Query con datos de archivo";
                                Sinserta = "declare @almacen int; select @almacen=isnull(almacen,0) from almacen " +
                                    "where descripcion = '" + EscapaTexto(A027.Substring(0, 3)) + "';";

                                Sinserta += "declare @max numeric; select @max=isnull(MAX(Id_B2B_3B12_Cab),0)+1 from B2B_3B12CAB;" +
                                                "insert into B2B_3B12CAB (";
                                Sinserta += "Id_B2B_3B12_Cab,almacen,C3B12_DocRegId,C3B12_DocPipId,C3B12_DocFunCode,C3B12_DocDocId,C3B12_DocDateTime,";
                                Sinserta += "C3B12_DocReqId,C3B12_DocReqDate,C3B12_F_RRegId,C3B12_F_RClassCode,C3B12_F_RPartnerId,";
                                Sinserta += "C3B12_F_RChainCode,C3B12_F_RPartClassCode,C3B12_F_RContactName,C3B12_F_REmail,C3B12_F_RTelephone,";
                                Sinserta += "C3B12_T_RRegId,C3B12_T_RClassCode,C3B12_T_RPartnerId,C3B12_T_RChainCode,C3B12_T_RPartClassCode,";
                                Sinserta += "C3B12_T_RContactName,C3B12_T_REmail,C3B12_T_RTelephone,C3B12_S_FRegId,C3B12_S_FPartnerCode,";
                                Sinserta += "C3B12_S_FBusinessName,C3B12_S_FTpAccount,C3B12_S_FTpLocation,C3B12_S_TRegId,C3B12_S_TClassCode,";
                                Sinserta += "C3B12_S_TPartName,C3B12_S_TLocationCode,C3B12_S_TLocation,C3B12_SORRegId,C3B12_SOROrderNumber,";
                                Sinserta += "C3B12_SOROrderDate,C3B12_SOROrderStatus,C3B12_SORDocumentReference,C3B12_SORRequestingOrder,C3B12_SORMerged,";
                                Sinserta += "C3B12_SORDutyPaid,C3B12_SORRoutingInformation,C3B12_SOROrderReason,C3B12_In )";
                                Sinserta += " values( ";
                                Sinserta += "@max,@almacen,'" + EscapaTexto(DOC) + "','" + EscapaTexto(f_r) + "','" + EscapaTexto(A001) + "','" +
                                                EscapaTexto(A002) + "','" + EscapaTexto(A003.Replace("T", " ").Substring(0, 15).Insert(11, ":").Insert(14, ":")) + "','";
                                Sinserta += EscapaTexto(A004) + "','" + EscapaTexto(A005.Replace("T", " ").Substring(0, 15).Insert(11, ":").Insert(14, ":")) + "','";
                                Sinserta += EscapaTexto(A007) + "','" + EscapaTexto(A008) + "','" + EscapaTexto(A009) + "','";
                                Sinserta += EscapaTexto(A010) + "','" + EscapaTexto(A011) + "','" + EscapaTexto(A012) + "','";
                                Sinserta += EscapaTexto(A013) + "','" + EscapaTexto(A014) + "','";
                                Sinserta += EscapaTexto(A015) + "','" + EscapaTexto(A016) + "','" + EscapaTexto(A017) + "','";
                                Sinserta += EscapaTexto(A018) + "','" + EscapaTexto(A019) + "','" + EscapaTexto(A020) + "','";
                                Sinserta += EscapaTexto(A021) + "','" + EscapaTexto(A022) + "','" + EscapaTexto(A023) + "','" + EscapaTexto(A024) + "','";
                                Sinserta += EscapaTexto(A025) + "','" + EscapaTexto(A026) + "','" + EscapaTexto(A027) + "','" + EscapaTexto(A028) + "','";
                                Sinserta += EscapaTexto(A029) + "','" + EscapaTexto(A030) + "','" + EscapaTexto(A031) + "','" + EscapaTexto(A032) + "','";
                                Sinserta += EscapaTexto(A033) + "','" + EscapaTexto(A034) + "','" + EscapaTexto(A035.Replace("T", " ").Substring(0, 15).Insert(11, ":").Insert(14, ":")) + "','";
                                Sinserta += EscapaTexto(A036a) + "','" + EscapaTexto(A036) + "','" + EscapaTexto(A037) + "','";
                                Sinserta += EscapaTexto(A038) + "','" + EscapaTexto(A040) + "','";
                                Sinserta += EscapaTexto(A041) + "','" + EscapaTexto(A053) + "',1";
                                Sinserta += ")";

                                linea_truncada = "Armo el Query con los Datos del Archivo";
                                Bitacora(Sinserta);
                                oPers.Sentencia = ReemplazaCaractersNoPermitidos(Sinserta);
                                if (oPers.GuardaCab(DbConn, DbTrans))
                                {
                                    Inserto = true;
                                }
                                linea_truncada = "Paso Correctamente el Query de Insertado de Cabecera";
                                Maximo++;
                            }
                            if (Inserto)
                            {
                                linea_truncada = "Entro a Armar el Query con datos del Detalle";
                                Sinserta = "declare @maxcab numeric;" +
                                    "select @maxcab=isnull(MAX(Id_B2B_3B12_CAB),0) from B2B_3B12CAB;";
                                Sinserta += "declare @maxdet numeric;" +
                                    "select @maxdet=isnull(MAX(Id_B2B_3B12_det),0)+1 from B2B_3B12det;insert into B2B_3B12DET (" +
                                    "id_b2b_3B12_det,id_b2b_3B12_cab,";
                                Sinserta += "D3B12_SLIRegId,D3B12_SLILineNumber,D3B12_SLIClassificationCode,";
                                Sinserta += "D3B12_SLIProductIdentification,D3B12_SLIUnit,";
                                Sinserta += "D3B12_SLIHazardous,D3B12_SLIQuantityRequested,D3B12_SLIQuantityConfirmed,D3B12_SLIOrderStatus,D3B12_SLIOrderReason ) ";
                                Sinserta += "values(@maxdet,@maxcab,'" + EscapaTexto(A042) + "','" + EscapaTexto(A043) + "','" + EscapaTexto(A048) + "',";
                                Sinserta += "'" + EscapaTexto(A049) + "','" + EscapaTexto(A051) + "',";
                                Sinserta += "'" + EscapaTexto(A052) + "','" + EscapaTexto(A050) + "','" + EscapaTexto(A044) + "',";
                                Sinserta += "'" + EscapaTexto(A045) + "','" + EscapaTexto(A046) + "' ";
                                Sinserta += ")";

                                linea_truncada = "Paso el armado de datos del Detalle";
                                Bitacora(Sinserta);
                                oPers.Sentencia = ReemplazaCaractersNoPermitidos(Sinserta);
                                if (!oPers.GuardaDet(DbConn, DbTrans))
                                {
                                    Actualizar = false;
                                    FalloDetalle = true;
                                }
                                else
                                {
                                    Actualizar = true;
                                    Transmision = 0;
                                    linea_truncada = "Paso correctamente el insertado del Detalle";
                                }
                            }
                            else
                            {
                                Actualizar = false;
                            }
                            break;

                    }
                }
                archivo3B12.Close();

                if (!Actualizar || FalloDetalle)
                {
                    DbTrans.Rollback();
                    return false;
                }

                string result = "";
                oPers.Sentencia = "select id_incidencia from fh_gestion..fh_incidencia " +
                    " where  Inc_Identificador='" + A034.Trim().Replace("'", "''") + "' and id_entidad=173";
                DataSet ds = oPers.Muestra(DbTrans, DbConn);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    incidencia = ds.Tables[0].Rows[0]["id_incidencia"].ToString();
                }
                linea_truncada = "Se recibio";
                
                if (A036a.Trim() == "Accepted")
                {
                    this.numero_orden = A034;

                    this.EnviaMensaje(this.Archivo, "3b12Acept", DbConn, DbTrans);
                    linea_truncada = "Se Ejecuto correctamente el envio de mail de Aceptacion";
                }
                else
                {
                    this.numero_orden = A034;
                    this.EnviaMensaje(this.Archivo, "3b12Cancel", DbConn, DbTrans);

                    linea_truncada = "Se Ejecuto correctamente el envio de mail de Cancelacion";

                    oPers.Sentencia = "sp_b2b3b14 '" + A034.Trim().Replace("'", "''") + "',-1,1";
                    oDsPRe = oPers.Muestra(DbTrans, DbConn);
                }
               
                Procesado = true;
                
                DbTrans.Commit();
            }
            catch (Exception e)
            {
                DbTrans.Rollback();
                mensajes = e.Message + "\n" + linea_truncada;
                Procesado = false;
                this.MensajeError = mensajes;
                string tipoMensaje = "3B12 Lectura de Archivo";
                EnviaMensaje(Archivo, mensajes, DbConn, DbTrans);
            }
            finally
            {
                DbConn.Close();
            }
            return Procesado;
        }

        private static string EscapaTexto(string valor)
        {
            return valor == null ? "" : valor.Replace("'", "''");
        }
        #endregion
    }
}
