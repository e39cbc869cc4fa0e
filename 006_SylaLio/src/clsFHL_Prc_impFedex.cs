/*
 * Writes one order reference and its postal code into fhl_ImpFedexReferencia of the database named
 * by BaseDatos, replacing any earlier row for that reference, and reports success as a boolean.
 */
using System;
using System.Data.SqlClient;

namespace FHL_ImpFedex
{
    /// <summary>
    /// Deja la referencia y el codigo postal de una orden en fhl_ImpFedexReferencia de la cuenta,
    /// donde la impresion de guias FedEx los toma.
    /// </summary>
    public class clsFHL_Prc_impFedex
    {
        public string Referencia { get; set; }
        public string CP { get; set; }
        public string BaseDatos { get; set; }

        public bool GuardaInfoReferencia()
        {
            // Server, user and password come from application settings and only the database name
            // comes from the caller; a null BaseDatos makes Trim throw before the try.
            string str_cnx = "server='" + System.Configuration.ConfigurationManager.AppSettings["Servidor_10_10_4_5"] + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + BaseDatos.Trim() + "'";
            try
            {
                using (SqlConnection cnx = new SqlConnection(str_cnx))
                {
                    // Delete and insert run as one batch, so each reference keeps a single row
                    // stamped with the server's current time; a null Referencia or CP is stored as
                    // an empty string.
                    SqlCommand cmd = new SqlCommand("delete from fhl_ImpFedexReferencia where ImpFed_Referencia=@Referencia; "
                        + "insert into fhl_ImpFedexReferencia (ImpFed_Referencia, ImpFed_CP, ImpFed_Fecha) values (@Referencia, @CP, getdate())", cnx);
                    cmd.Parameters.AddWithValue("@Referencia", Referencia ?? "");
                    cmd.Parameters.AddWithValue("@CP", CP ?? "");
                    cnx.Open();
                    cmd.ExecuteNonQuery();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
