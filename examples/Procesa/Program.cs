using System;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using PelvaVia;

namespace Procesa
{
    /// <summary>
    /// Procesa un archivo B2B de entrada con el procesador de PelvaVia de su tipo:
    ///   Procesa tipo archivo [servidor] [base] [entidad]
    /// tipo: SHON, 3A4, 3B12Con, 3B12Req, 4B3, 3C3, 3B18, TCAD o 3C9. El archivo se copia a la carpeta de
    /// entrada (ID_b2b_in de fh_gestionparametro); las rutas c:\... de los parámetros son relativas a la
    /// carpeta de trabajo. Por omisión: el servidor ServidorCalranex, la base FH_CALRANEX y la entidad 173.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("Uso: Procesa SHON|3A4|3B12Con|3B12Req|4B3|3C3|3B18|TCAD|3C9 archivo [servidor] [base] [entidad]");
                return 2;
            }
            string tipo = args[0].ToUpper(), ruta = args[1], nombre = Path.GetFileName(ruta);
            string servidor = args.Length > 2 ? args[2] : ConfigurationManager.AppSettings["ServidorCalranex"];
            bool ok;
            string error;
            if (tipo == "3C9")
            {
                clsFHL_B2B_3C9 b3c9 = new clsFHL_B2B_3C9();
                b3c9.ArchivoRuta = ruta;
                ok = b3c9.procesa_B2B_3C9();
                error = b3c9.MensajeDeResultado;
            }
            else
            {
                string entrada = CarpetaEntrada(servidor);
                string copia = Path.Combine(entrada.Replace('\\', Path.DirectorySeparatorChar), nombre);
                if (Path.GetFullPath(copia) != Path.GetFullPath(ruta))
                    File.Copy(ruta, copia, true);

                Persistencia datos = new Persistencia();
                datos.Servidor = servidor;
                datos.BaseDatos = args.Length > 3 ? args[3] : "FH_CALRANEX";
                datos.Entidad = args.Length > 4 ? args[4] : "173";
                datos.Archivo = nombre;
                switch (tipo)
                {
                    case "SHON": datos.Archivo = entrada + "\\" + nombre; ok = datos.ProcesoSHON(); break;
                    case "3A4": ok = datos.Proc3A4(); break;
                    case "3B12CON": ok = datos.proc3B12_con(); break;
                    case "3B12REQ": ok = datos.proc3B12_req(); break;
                    case "4B3": ok = datos.Proc4B3(); break;
                    case "3C3": ok = datos.Proc3C3(); break;
                    case "3B18": ok = datos.Proc3b18(); break;
                    case "TCAD": ok = datos.ProcTCAD(); break;
                    default:
                        Console.Error.WriteLine("Tipo desconocido: " + args[0]);
                        return 2;
                }
                // 3C3 y TCAD (3B18) dejan su motivo en ErrorDesc; los demás procesadores, en MensajeError.
                error = datos.MensajeError != "" ? datos.MensajeError : (string)typeof(Persistencia).GetField("ErrorDesc", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(datos);
            }
            Console.WriteLine(ok ? "Procesado" : "No procesado: " + error);
            return ok ? 0 : 1;
        }

        /// <summary>
        /// Carpeta de entrada de los archivos B2B (ID_b2b_in).
        /// </summary>
        static string CarpetaEntrada(string servidor)
        {
            using (SqlConnection cn = new SqlConnection("server='" + servidor + "'; user id='" + ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='FH_GESTION'"))
            using (SqlCommand cmd = new SqlCommand("select pag_valor from fh_gestionparametro where pag_parametro = @p", cn))
            {
                cmd.Parameters.AddWithValue("@p", "ID_b2b_in");
                cn.Open();
                return cmd.ExecuteScalar().ToString().Trim();
            }
        }
    }
}
