/*
 * Imports an incoming 3C9 XML document and stores it through a stored procedure inside one SQL
 * transaction. The constructor fixes the type, user and status values on the inherited fields.
 * procesa_B2B_3C9 picks the database and server, optionally pulls the file from a network folder,
 * then runs guardaXML and almacena_XML_3C9 between BeginTransaction and Commit, rolling back when
 * either step fails.
 */
using System;
using System.Data.SqlClient;

using FENRADEX.Seguridad;


namespace PelvaVia
{//inicio namespace

    public class clsFHL_B2B_3C9 :clsFHL_LecturaXML
    {//inicio clase
        public clsFHL_B2B_3C9()
        {
            //Parámetros especiales para que el XML 3c9 sea leido:
            ID_XML_Tipo = 1;//Corresponde con el tipo de lectura
            ID_PersonaUsuario = 27;//Email SMTP - Registra Incidencia 3c9
            ID_Estatus = 1;//Estatus : Calranex MX - Pendiente Procesar

        }

        public bool procesa_B2B_3C9()
        {
            bool resultado = false;


            //Base de datos de uso propio del sistema de Faltantes
            BaseDeDatos="FH_CALRANEX";
            // Pruebas selects the test server setting, otherwise the production one; user,
            // password and database are the same in both cases.
            if (Pruebas)
                connectionString="server='" + System.Configuration.ConfigurationManager.AppSettings["ServidorFHLPruebas"] + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='"+BaseDeDatos+"'";
            else
                connectionString = "server='" + System.Configuration.ConfigurationManager.AppSettings["Servidor_10_10_4_5"] + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + BaseDeDatos + "'";
            Bitacora("inicia proceso 3C9");

            // A null, empty or whitespace-only file name skips the transfer. A failed transfer
            // returns false before any transaction is opened, so there is nothing to roll back.
            if (Xen_XML_ArchivoNombre != null && Xen_XML_ArchivoNombre.Trim().Length > 0)
            {
                //El archivo será importado desde una carpeta de red:
                if (!transferirArchivo(false))
                    return false;
            }

            lanzarExcepciones = true;
            try
            {
                if (!BeginTransaction())
                {
                    generaResultado((int)TiposDeResultado.Mensaje, "No fue posible iniciar una transacción en el servidor SQL.");
                    return resultado;

                }

                if (!guardaXML())
                {
                    Rollback();
                    return resultado;
                }


                // Runs only after guardaXML succeeded; on failure the transaction begun above is
                // rolled back.
                if (!almacena_XML_3C9())
                {
                    Rollback();
                    return resultado;
                }



                if (!Commit())
                {
                    generaResultado((int)TiposDeResultado.Mensaje, "No fue posible realizar la operación COMMIT en el servidor SQL.");
                    return resultado;

                }

                resultado = true;
            }
            catch (Exception ex)
            {
                Bitacora("PocesaB2B_3c9" + ex.Message);
                // The rollback has its own try so that an exception from it is logged instead of
                // escaping, and resultado stays false.
                try { Rollback(); } catch (Exception exRollback) { Bitacora("PocesaB2B_3c9" + exRollback.Message); }
            }

            return resultado;
        }
        bool almacena_XML_3C9()
        {

            // Zero or negative ids are sent as SQL NULL, so ID_XML_Entrante 0 gives
            // "@ID_XML_Entrante = NULL" and 42 gives "@ID_XML_Entrante = 42". ARITHABORT is
            // switched on in the same batch, ahead of the EXEC.
            Sentencia = @"SET ARITHABORT ON;EXEC sp_FHL_B2B_3C9_Almacena @ID_XML_Entrante = " + (ID_XML_Entrante <= 0 ? "NULL" : ID_XML_Entrante.ToString()) +
                                              ",@ID_PersonaUsuario = " + (ID_PersonaUsuario <= 0 ? "NULL" : ID_PersonaUsuario.ToString());

            return ExecConResultadoStd();
        }

    }//fin clase

}//fim namespace
