/*
 * Builds metric reports in a Crystal Reports viewer from a date range and entity kept in session
 * state, choosing the report from query-string keys. Page_Load splits the session dates and calls
 * GenMetricaDetallado for GenDet, which filters rows with a record selection formula. For GenConc
 * and GenRes it calls thin wrappers around GenMetrica, which instead passes the entity, dates and
 * type as report parameters and sets a detail flag and title. Every ReportDocument created goes
 * into reportesAbiertos, and OnUnload closes and disposes them at the end of the request.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using SylaLio;

namespace SylaLio
{
    public partial class FH_MetricaDet : System.Web.UI.Page
    {
        //Declarar la variable para usar las cadenas de conexion. 
        clsPersLorraVio oPers = new clsPersLorraVio();
        // Reportes creados durante la peticion; se cierran al descargar la pagina.
        private readonly System.Collections.Generic.List<ReportDocument> reportesAbiertos = new System.Collections.Generic.List<ReportDocument>();
        /// <summary>
        /// Nothing happens unless Session["FechaInicio"] is set. FechaTermino and Entidad are then
        /// read with ToString and must also be present, or a NullReferenceException is thrown.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Session["FechaInicio"] != null)
            {
                // DateTime.Parse uses the current thread culture. Month and day are padded to two
                // digits for the Crystal DateTime literal, so month 3 becomes "03".
                string FechaInicioYear = DateTime.Parse(Session["FechaInicio"].ToString()).Year.ToString();
                string FechaInicioMonth = DateTime.Parse(Session["FechaInicio"].ToString()).Month.ToString().PadLeft(2, '0');
                string FechaInicioDay = DateTime.Parse(Session["FechaInicio"].ToString()).Day.ToString().PadLeft(2, '0');

                string FechaTerminoYear = DateTime.Parse(Session["FechaTermino"].ToString()).Year.ToString();
                string FechaTerminoMonth = DateTime.Parse(Session["FechaTermino"].ToString()).Month.ToString().PadLeft(2, '0');
                string FechaTerminoDay = DateTime.Parse(Session["FechaTermino"].ToString()).Day.ToString().PadLeft(2, '0');

                // The three keys are checked independently. If several are present, each report is
                // built in the order detailed, concentrated, summary, and the viewer keeps the
                // last ReportSource assigned.
                if (Request.QueryString["GenDet"] != null )
                    GenMetricaDetallado(FechaInicioYear, FechaInicioMonth, FechaInicioDay, FechaTerminoYear, FechaTerminoMonth, FechaTerminoDay, Session["Entidad"].ToString(), "-1");

                if (Request.QueryString["GenConc"] != null )
                    GenMetricaConcentrado(Session["FechaInicio"].ToString(), Session["FechaTermino"].ToString(), Session["Entidad"].ToString(), "-1");

                if (Request.QueryString["GenRes"] != null)
                    GenMetricaResumido(Session["FechaInicio"].ToString(), Session["FechaTermino"].ToString(), Session["Entidad"].ToString(), "-1");


            }

        }
        
        /// <summary>
        /// genera el reporte detallado de metricas
        /// </summary>
        /// <param name="sYearInicio"></param>
        /// <param name="sMesInicio"></param>
        /// <param name="sDiaInicio"></param>
        /// <param name="sYearTermino"></param>
        /// <param name="sMesTermino"></param>
        /// <param name="sDiaTermino"></param>
        /// <param name="Entidad"></param>
        /// <param name="Tipo"></param>
        private void GenMetricaDetallado(string sYearInicio, string sMesInicio, string sDiaInicio, string sYearTermino, string sMesTermino, string sDiaTermino, string Entidad, string Tipo)
        {
           MetricaDetallado reporte = new MetricaDetallado();             
            CrystalDecisions.Shared.TableLogOnInfo logoninfo = new CrystalDecisions.Shared.TableLogOnInfo();
            // The server and database come from the session and the credentials from appSettings.
            // The viewer gets this logon info only after the report is configured.
            logoninfo.ConnectionInfo.ServerName = Session["sServidor"].ToString();
            logoninfo.ConnectionInfo.DatabaseName = Session["sBase"].ToString();
            logoninfo.ConnectionInfo.UserID = System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"];
            logoninfo.ConnectionInfo.Password = System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];
            CrystalDecisions.CrystalReports.Engine.ReportDocument oRd = new CrystalDecisions.CrystalReports.Engine.ReportDocument();
            // Both documents are registered so OnUnload releases them even though only reporte
            // ends up as the viewer source.
            reportesAbiertos.Add(reporte);
            reportesAbiertos.Add(oRd);
            oRd.Load(Server.MapPath("MetricaDetallado.rpt"));
           CrystalDecisions.CrystalReports.Engine.Tables CrTables = reporte.Database.Tables;
            crvMetricaDet.ReportSource = oRd;
            string Tipoproceso = "";
            string TipoEnvio = "";
           
            // The range runs from 00:00:00 on the start day to 23:59:00 on the end day. With month
            // "03" and day "05", the lower bound reads DateTime (<year>, 03, 05, 00, 00, 00).
            reporte.DataDefinition.RecordSelectionFormula = "{metricadetallado.Inc_Fecha_Alta} in DateTime (" + sYearInicio + ", " + sMesInicio + ", " + sDiaInicio + ", 00, 00, 00)"
            +" to DateTime (" + sYearTermino + ", " + sMesTermino + ", " + sDiaTermino + ", 23, 59, 00)"
            + " and {metricadetallado.ID_Entidad} = " + Session["Entidad"].ToString();
            // "0" adds no procedure filter. "ES" accepts both E and S. Any other value is matched
            // literally after trimming.
            if(Session["TipoProcedimiento"].ToString() != "0")
            {
                if(Session["TipoProcedimiento"].ToString() != "ES")
                {
                    reporte.DataDefinition.RecordSelectionFormula += " and {metricadetallado.Pro_Tipo}='" + Session["TipoProcedimiento"].ToString().Trim() + "'";
                    // The label is "Entradas" only for exactly "E"; every other filtered value is
                    // labelled "Salidas".
                    if (Session["TipoProcedimiento"].ToString()!= "E")
                        Tipoproceso = "Salidas";
                    else
                        Tipoproceso = "Entradas";
                    Tipoproceso = ", Tipo Procedimiento: " + Tipoproceso;
                }
                else
                {
                    reporte.DataDefinition.RecordSelectionFormula += " and ({metricadetallado.Pro_Tipo}='E' or {metricadetallado.Pro_Tipo}='S')";
                    Tipoproceso = ", Tipo Procedimiento: Salida y Entrada";
                }
                    
            }
            // "-1" means no shipping filter. Other values are appended unquoted, so they are
            // compared as numbers. "0" is labelled Local and anything else Foraneo.
            if(Session["TipoEnvio"].ToString()!="-1")
            {
                reporte.DataDefinition.RecordSelectionFormula += " and {metricadetallado.odi_foraneolocal}=" + Session["TipoEnvio"].ToString().Trim();
                if (Session["TipoEnvio"].ToString()!="0")
                    TipoEnvio = "Foraneo";
                else
                    TipoEnvio = "Local";
                Tipoproceso = Tipoproceso + ", Tipo Envio: " + TipoEnvio;
            }
           

             // Formula field text is Crystal syntax, so the user name is wrapped in single quotes
             // to make a string literal.
             reporte.DataDefinition.FormulaFields["UsuarioReporte"].Text = "'" + Session["Per_Nombre"].ToString() + "'";
            // The filter caption shows both dates as dd-MMM-yyyy followed by the labels built
            // above, for example ", Tipo Procedimiento: Entradas, Tipo Envio: Local".
            reporte.DataDefinition.FormulaFields["FiltroReporte"].Text = "' de " + string.Format("{0:dd-MMM-yyyy}", DateTime.Parse(Session["FechaInicio"].ToString())) + " a " + string.Format("{0:dd-MMM-yyyy}", DateTime.Parse(Session["FechaTermino"].ToString())) + " " + Tipoproceso + "'";
            // The configured reporte replaces oRd as the viewer source before logon info is
            // applied and the viewer is bound.
            crvMetricaDet.ReportSource = reporte;
            
            crvMetricaDet.LogOnInfo.Add(logoninfo);
            crvMetricaDet.DataBind();
        }
        /// <summary>
        /// Genera el reporte resumido de la metrica
        /// </summary>
        /// <param name="FechaInicio"></param>
        /// <param name="FechaTermino"></param>
        /// <param name="Entidad"></param>
        /// <param name="Tipo"></param>
        private void GenMetricaResumido(string FechaInicio, string FechaTermino, string Entidad, string Tipo)
        {
            // "R" makes GenMetrica set MuestraDetalle to 0 and the summary title.
            GenMetrica(FechaInicio, FechaTermino, Entidad, Tipo, "R");

        }
        /// <summary>
        /// Genera el reporte concentrado de la metrica
        /// </summary>
        /// <param name="FechaInicio"></param>
        /// <param name="FechaTermino"></param>
        /// <param name="Entidad"></param>
        /// <param name="Tipo"></param>
        private void GenMetricaConcentrado(string FechaInicio, string FechaTermino, string Entidad, string Tipo)
        {
            // "C" makes GenMetrica set MuestraDetalle to 1 and the concentrated title.
            GenMetrica(FechaInicio, FechaTermino, Entidad, Tipo, "C");

        }
        /// <summary>
        /// genera el reporte resumido o concentrado de la metrica
        /// </summary>
        /// <param name="FechaInicio"></param>
        /// <param name="FechaTermino"></param>
        /// <param name="Entidad"></param>
        /// <param name="Tipo"></param>
        /// <param name="Reporte"></param>
        private void GenMetrica(string FechaInicio, string FechaTermino, string Entidad, string Tipo, string Reporte)
        {
            // The concentrated and summary variants share one report class. They differ only in
            // the MuestraDetalle and Titulo formula fields set near the end.
            FH_MetricaConcentradoResumido reporte = new FH_MetricaConcentradoResumido();

            TableLogOnInfo logoninfo = new TableLogOnInfo();
            logoninfo.ConnectionInfo.ServerName = Session["sServidor"].ToString();
            logoninfo.ConnectionInfo.DatabaseName = Session["sBase"].ToString();
            logoninfo.ConnectionInfo.UserID = System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"];
            logoninfo.ConnectionInfo.Password = System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];
            CrystalDecisions.CrystalReports.Engine.ReportDocument oRd = new CrystalDecisions.CrystalReports.Engine.ReportDocument();
            reportesAbiertos.Add(reporte);
            reportesAbiertos.Add(oRd);
            oRd.Load(Server.MapPath("FH_MetricaConcentradoResumido.rpt"));
             CrystalDecisions.CrystalReports.Engine.Tables CrTables = reporte.Database.Tables;
            
            crvMetricaDet.ReportSource = oRd;

            // Parameter info already on the viewer is cleared before the four new parameters are
            // built.
            crvMetricaDet.ParameterFieldInfo.Clear();
            string Tipoproceso = "";
            string TipoEnvio = "";
            ParameterDiscreteValue eNumber = new ParameterDiscreteValue();
            ParameterDiscreteValue eFecIni = new ParameterDiscreteValue();
            ParameterDiscreteValue eFecFin = new ParameterDiscreteValue();
            ParameterDiscreteValue eTipoR = new ParameterDiscreteValue();
            ParameterFields Params = new ParameterFields();
            ParameterValues crPVal = null;
            
////Param: @persona     
ParameterField Param = new ParameterField();
Param.Name = "@persona";
Param.ParameterValueType = ParameterValueKind.NumberParameter;
// int.Parse throws FormatException if Entidad is not an integer.
eNumber.Value = int.Parse(Entidad);
Param.CurrentValues.Add(eNumber);
Params.Add(Param);

////Param: @FechaInicio            
Param = new ParameterField();
Param.Name = "@FechaInicio";
Param.ParameterValueType = ParameterValueKind.DateTimeParameter;
eFecIni = new ParameterDiscreteValue();
// " 00:00" and " 23:59" are appended so the parameters span whole days. The session string must
// therefore still parse once a time is added.
eFecIni.Value = DateTime.Parse(FechaInicio + " 00:00");
Param.CurrentValues.Add(eFecIni);
Params.Add(Param);


////Param: @FechaTermino        
Param = new ParameterField();
Param.Name = "@FechaTermino";
Param.ParameterValueType = ParameterValueKind.DateTimeParameter;
eFecFin.Value = DateTime.Parse(FechaTermino + " 23:59");
Param.CurrentValues.Add(eFecFin);
Params.Add(Param);

////Param: @Tipo
Param = new ParameterField();
Param.Name = "@Tipo";
Param.ParameterValueType = ParameterValueKind.NumberParameter;
// Both callers pass "-1", so @Tipo is normally the number -1.
eTipoR.Value = int.Parse(Tipo);
Param.CurrentValues.Add(eTipoR);
Params.Add(Param);

// The viewer receives all four parameters as one collection.
crvMetricaDet.ParameterFieldInfo = Params;

// The same values are also applied to the report definition's discrete parameters. The string
// switch compares names exactly, so a case applies only to a definition whose ParameterFieldName
// matches its label character for character.
foreach (ParameterFieldDefinition crParam in reporte.DataDefinition.ParameterFields)
{
     if (crParam.DiscreteOrRangeKind.ToString() == "DiscreteValue")
     {
         switch (crParam.ParameterFieldName)
         {
     
             case "@persona":
                 crPVal = new ParameterValues();
                 crPVal.Add(eNumber);
                 crParam.ApplyCurrentValues(crPVal);
                 break;
    
             case "@fechaInicio":
                 crPVal = new ParameterValues();
                 crPVal.Add(eFecIni);
                 crParam.ApplyCurrentValues(crPVal);
                 break;
    
             case "@fechaTermino":
                 crPVal = new ParameterValues();
                 crPVal.Add(eFecFin);
                 crParam.ApplyCurrentValues(crPVal);
                 break;
    
             case "@tipo":
                 crPVal = new ParameterValues();
                 crPVal.Add(eTipoR);
                 crParam.ApplyCurrentValues(crPVal);
                 break;
         }
     }
}




             // Unlike the detailed report, this caption shows only the date range, without
             // procedure or shipping labels.
             reporte.DataDefinition.FormulaFields["FiltroReporte"].Text = "'de " + string.Format("{0:dd-MMM-yyyy}", DateTime.Parse(FechaInicio)) + " a " + string.Format("{0:dd-MMM-yyyy}", DateTime.Parse(FechaTermino))+"'";
             reporte.DataDefinition.FormulaFields["UsuarioReporte"].Text = "'" + Session["Per_Nombre"].ToString() + "'";

            string titulo = "";
            string muestraDetalle = "C";
            // "C" and "R" each set the flag and a quoted title. Any other value keeps the initial
            // "C" flag text and an empty title.
            if (Reporte == "C")
            {
                muestraDetalle = "1";
                titulo = "'Metrica Concentrado'";
                
            }
            if (Reporte == "R")
            {
                muestraDetalle = "0";
                titulo = "'Metrica Resumido'";
            }
            reporte.DataDefinition.FormulaFields["MuestraDetalle"].Text = muestraDetalle;
            reporte.DataDefinition.FormulaFields["Titulo"].Text = titulo;
            // reporte replaces oRd as the viewer source, so the parameters applied to its
            // definition are the ones used.
            crvMetricaDet.ReportSource = reporte;
            crvMetricaDet.LogOnInfo.Add(logoninfo);

            crvMetricaDet.DataBind();
        }

        /// <summary>
        /// reportesAbiertos is an instance field and each request gets a new page object, so this
        /// releases only the documents created during this request.
        /// </summary>
        protected override void OnUnload(EventArgs e)
        {
            base.OnUnload(e);
            foreach (ReportDocument rpt in reportesAbiertos)
            {
                // Each document is closed before it is disposed, and the list is then cleared so
                // nothing is released twice.
                rpt.Close();
                rpt.Dispose();
            }
            reportesAbiertos.Clear();
        }
    }
}
