using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using FlexCel.Report;

namespace SylaLio
{
    /// <summary>
    /// The page of GeneraArchivo.aspx, which the links also name GeneraARchivo.aspx (one page here:
    /// page names do not tell case apart). With a query string (GenDet, GenConc, GenRes) it is the
    /// metrics report of FH_MetricaDet; without, the pick list or the packing list of a ticket as an
    /// Excel file, opened in a new window by principal, Consulta and FH_OrdenSalidaCab:
    /// Session["IdReporte"] names the list, Session["id_incidencia"] the ticket, and
    /// Session["EsMiami"] "1" a Miami warehouse, whose pick list goes out in English.
    /// </summary>
    public class GeneraARchivo : FH_MetricaDet
    {
        protected override void OnLoad(EventArgs e)
        {
            if (Request.QueryString.Count > 0)
            {
                base.OnLoad(e);
                return;
            }
            string sProcedimiento = "sp_FHL_Rpt_ListaSurtido";
            string sPlantilla = @"c:\SylaLioPlantillas\FH_WebRpt_ListaSurtido.es-MX.xls";
            if (Session["IdReporte"].ToString() == "Packing List")
            {
                sProcedimiento = "sp_ListaEmpaque";
                sPlantilla = @"c:\SylaLioPlantillas\FH_WebRpt_ListaEmpaque.xls";
            }
            else if (Session["EsMiami"] != null && Session["EsMiami"].ToString() == "1")
                sPlantilla = @"c:\SylaLioPlantillas\FH_WebRpt_ListaSurtido.xls";

            SqlDataAdapter da = new SqlDataAdapter("exec " + sProcedimiento + " @p0", "server='" + Session["sServidor"].ToString().Trim()
                + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + Session["sBase"].ToString().Trim() + "'");
            da.SelectCommand.Parameters.AddWithValue("@p0", Session["id_incidencia"].ToString().Trim());
            DataSet ds = new DataSet();
            da.Fill(ds);

            FlexCelReport fr = new FlexCelReport();
            fr.AddTable("Lista", ds.Tables[0]);
            byte[] result = null;
            using (FileStream templateStream = new FileStream(sPlantilla, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (MemoryStream resultStream = new MemoryStream())
            {
                fr.Run(templateStream, resultStream);
                result = resultStream.ToArray();
            }
            Response.Clear();
            Response.AddHeader("Content-Disposition", "attachment; filename=" + Session["IdReporte"].ToString().Replace(" ", "") + ".xls");
            Response.AddHeader("Content-Length", result.Length.ToString());
            Response.ContentType = "application/excel";
            Response.BinaryWrite(result);
            Response.End();
        }
    }
}
