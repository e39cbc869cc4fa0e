/*
 * Renders Crystal Reports for a web page, choosing which report to build from the query string and
 * filling its filters, parameters and database logons from session values and from the database
 * user and password in the application settings. Page_Load sends requests down one of two paths.
 * When a start date is in session, it runs the metric and movement reports. Otherwise, or when
 * Reporte names Remision or Manifiesto, it builds one of those two documents, which need no dates.
 * Most methods bind their report to the Crv_Cab viewer and call DataBind, but GenMetrica writes an
 * Excel export directly into the HTTP response instead.
 */
using System;
using System.Collections;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using CrystalDecisions.Shared;
using CrystalDecisions.CrystalReports.Engine;

namespace SylaLio
{
    /// <summary>
    /// ASP.NET creates a new page instance for each request, so the fields below hold state for one
    /// request only; anything that must outlive a request is kept in Session.
    /// </summary>
    public class FH_Reporte : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        /// <summary>
        /// Several methods assign ReportSource more than once before DataBind, and the viewer shows
        /// whichever source was assigned last.
        /// </summary>
        protected CrystalDecisions.Web.CrystalReportViewer Crv_Cab;

        /// <summary>
        /// Only ShowMessage is called on this object; it receives the error text and this page when
        /// building or exporting a report fails.
        /// </summary>
        clsPersLorraVio oPers = new clsPersLorraVio();
        /// <summary>
        /// Filled in Page_Load and then passed to SetDBLogonForReport. Remision and Manifiesto
        /// declare locals with the same name, so they never read or change this field.
        /// </summary>
        ConnectionInfo myConnectionInfo = new ConnectionInfo();
        ParameterField paramField = new ParameterField();
        ParameterFields paramFields = new ParameterFields();
        /// <summary>
        /// The ArrayList overload of SetCurrentValuesForParameterField always targets this
        /// parameter name, whichever report document it receives.
        /// </summary>
        private const string PARAMETER_FIELD_NAME = "@manifiesto";

        ParameterDiscreteValue Incidencia = new ParameterDiscreteValue();
        ParameterValues oParmaVal = new ParameterValues();

        protected void Page_Load(object sender, EventArgs e)
        {
     
            // A missing Reporte is null and compares unequal to both names, so when FechaInicio is
            // set and Reporte is absent, only the GenDet, GenConc and GenRes flags can produce
            // output.
            if (Session["FechaInicio"]!=null && Request.QueryString["Reporte"] != "Remision" && Request.QueryString["Reporte"] != "Manifiesto") { // Reportes de Medicion
                    // Each date is split into year, month and day strings for the Crystal
                    // DateTime(...) formula text in GenMetricaDetallado. Month and day are padded
                    // to two digits, so month 3 becomes "03". DateTime.Parse uses the current
                    // culture, so the session strings must be in a format that culture reads.
                    // FechaTermino must also be in session, or its ToString throws.
                    String FechaInicioYear =  DateTime.Parse(Session["FechaInicio"].ToString()).Year.ToString();
                    String FechaInicioMonth = DateTime.Parse(Session["FechaInicio"].ToString()).Month.ToString().PadLeft(2, '0');
                    String FechaInicioDay = DateTime.Parse(Session["FechaInicio"].ToString()).Day.ToString().PadLeft(2, '0');
                    String FechaTerminoYear = DateTime.Parse(Session["FechaTermino"].ToString()).Year.ToString();
                    String FechaTerminoMonth = DateTime.Parse(Session["FechaTermino"].ToString()).Month.ToString().PadLeft(2, '0');
                    String FechaTerminoDay = DateTime.Parse(Session["FechaTermino"].ToString()).Day.ToString().PadLeft(2, '0');

                    // The three flags are checked independently, so a request carrying several of
                    // them runs each one, and only their presence matters, not their value.
                    // GenMetricaDetallado filters by Session TipoEnvio rather than by the "-1"
                    // passed here.
                    if (Request.QueryString["GenDet"] != null) GenMetricaDetallado(FechaInicioYear, FechaInicioMonth, FechaInicioDay, FechaTerminoYear, FechaTerminoMonth, FechaTerminoDay, Session["Entidad"].ToString(), "-1");
                    // Concentrado and Resumido get the whole session date strings because
                    // GenMetrica appends " 00:00" and " 23:59" to them itself.
                    if (Request.QueryString["GenConc"] != null) GenMetricaConcentrado(Session["FechaInicio"].ToString(), Session["FechaTermino"].ToString(), Session["Entidad"].ToString(), "-1");
                    if (Request.QueryString["GenRes"] != null) GenMetricaResumido(Session["FechaInicio"].ToString(), Session["FechaTermino"].ToString(), Session["Entidad"].ToString(), "-1");

                    if (Request.QueryString["Reporte"] != null)
                    {
                     // Only this comparison is conditional; every line after it in the block runs
                     // for any Reporte value other than Remision or Manifiesto when FechaInicio is
                     // set, and only ServerName depends
                     // on the name matching.
                     if (Request.QueryString["Reporte"].ToString() == "Movimientos Por Ingeniero")
                         myConnectionInfo.ServerName = Session["sServidor"].ToString();

                    // The database, user and password are set for any Reporte value. For names
                    // other than "Movimientos Por Ingeniero", ServerName keeps whatever value the
                    // field started with.
                    myConnectionInfo.DatabaseName = Session["sBase"].ToString(); 
                    myConnectionInfo.UserID = System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"];
                    myConnectionInfo.Password = System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];
                    String Ruta = "";

                    String Parametro1 = "";
                    String Parametro2 = "";
                    String Parametro3 = "";

                    // Every Reporte value that reaches this block uses the same report file,
                    // resolved relative to this page. The viewer receives the file path rather
                    // than a loaded ReportDocument.
                    Ruta = Server.MapPath("FH_MovimientosPorIngeniero.rpt");

                    Crv_Cab.ReportSource = Ruta;
                    // The rewrite is stored back into Session, so later requests in the same
                    // session also see "0", and the report parameter receives "0" instead of
                    // "88888".
                    if (Session["Ingeniero"].ToString() == "88888")
                    {
                        Session["Ingeniero"] = "0";
                    }
                    Parametro1 = Session["Ingeniero"].ToString();
                    Parametro2 = Session["FechaInicio"].ToString();
                    Parametro3 = Session["FechaTermino"].ToString();


                    // Parameters are taken by position, so the report's first three parameters
                    // must be, in order, the engineer, the start date and the end date. The
                    // viewer's ParameterFieldInfo must hold at least three entries.
                    ParameterField myParameter_1 = this.Crv_Cab.ParameterFieldInfo[0];
                    ParameterField myParameter_2 = this.Crv_Cab.ParameterFieldInfo[1];
                    ParameterField myParameter_3 = this.Crv_Cab.ParameterFieldInfo[2];



                    ParameterDiscreteValue val_1 = new ParameterDiscreteValue();
                    ParameterDiscreteValue val_2 = new ParameterDiscreteValue();
                    ParameterDiscreteValue val_3 = new ParameterDiscreteValue();

                   
                    // All three values are passed as strings; the dates keep their session text
                    // unconverted.
                    val_1.Value = Parametro1 ;
                    val_2.Value = Parametro2 ;
                    val_3.Value = Parametro3;
                    


                    // Each discrete value is appended to that parameter's CurrentValues
                    // collection.
                    myParameter_1.CurrentValues.Add(val_1);
                    myParameter_2.CurrentValues.Add(val_2);
                    myParameter_3.CurrentValues.Add(val_3);


                    // Applied last. It only rewrites the ConnectionInfo of entries already in the
                    // viewer's LogOnInfo, since nothing here adds entries.
                    SetDBLogonForReport(myConnectionInfo);
                }
            }
                    else {
                        // Reached when FechaInicio is missing or Reporte is Remision or Manifiesto;
                        // Reporte must then be present
                        // or the ToString call throws.
                        if (Request.QueryString["Reporte"].ToString() == "Remision")
                        {
                            // The two checks are independent. Remision selects its record with
                            // Session Id_Incidencia.
                            Remision();
                        }
                        if (Request.QueryString["Reporte"].ToString() == "Manifiesto")
                        { 
                            // Session id_manifiesto must be set, or ToString throws before the
                            // report is built.
                            Manifiesto(Session["id_manifiesto"].ToString());
                        }
                
                    }
        }


        /// <summary>
        /// Builds the detailed metric report on the MetricaDetallado object. A record selection
        /// formula limits rows to the date range and Session Entidad, and an optional TipoEnvio
        /// filter is added when set. Two formula fields receive the user name and a filter caption.
        /// The viewer is bound inside a try so that binding errors become a message; errors while
        /// building the formulas propagate to Page_Load instead.
        /// </summary>
        private void GenMetricaDetallado(string sYearInicio, string sMesInicio, string sDiaInicio, string sYearTermino, string sMesTermino, string sDiaTermino, string Entidad, string Tipo)
        {
            MetricaDetallado Metrica = new MetricaDetallado();

            TableLogOnInfo tableLogon = new TableLogOnInfo();

            tableLogon.ConnectionInfo.ServerName = Session["sServidor"].ToString();
            tableLogon.ConnectionInfo.DatabaseName = Session["sBase"].ToString(); 
            tableLogon.ConnectionInfo.UserID = System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"];
            tableLogon.ConnectionInfo.Password = System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];

            // RD is loaded from a fixed disk path and bound first, but the assignment inside the
            // try below replaces it with Metrica, which is what the viewer finally shows.
            ReportDocument RD = new ReportDocument();
            RD.Load(@"c:\sylalioPlantillas\MetricaDetallado.rpt");
            CrystalDecisions.CrystalReports.Engine.Tables CRTables = Metrica.Database.Tables;

            

            Crv_Cab.ReportSource = RD;

            string FiltroTipo = "";
            string msgtipo = "";

            
            // Rows run from 00:00:00 on the start day to 23:59:00 on the end day, giving formula
            // text of the form DateTime (Y, MM, DD, 00, 00, 00) to DateTime (Y, MM, DD, 23, 59,
            // 00). Session Entidad is concatenated into the formula text as is, so it must read as
            // a value the formula accepts.
            Metrica.DataDefinition.RecordSelectionFormula = "{metricadetallado.Inc_Fecha_Alta} in DateTime (" + sYearInicio + ", " + sMesInicio + ", " + sDiaInicio + @", 00, 00, 00) to DateTime (" + sYearTermino + ", " + sMesTermino + ", " + sDiaTermino + @", 23, 59, 00) and {metricadetallado.ID_Entidad} = " + Session["Entidad"].ToString();
            // "-1" means no shipment filter. Any other value adds an odi_foraneolocal equality,
            // and the caption reads "Local" only for "0" and "Foraneo" for anything else, so "1"
            // gives "Foraneo".
            if(Session["TipoEnvio"].ToString()!="-1")
            {
                Metrica.DataDefinition.RecordSelectionFormula = Metrica.DataDefinition.RecordSelectionFormula + " and {metricadetallado.odi_foraneolocal}=" + Session["TipoEnvio"].ToString().Trim() ;
                msgtipo = Session["TipoEnvio"].ToString()!="0" ?"Foraneo":"Local" ;
                FiltroTipo = FiltroTipo + ", Tipo Envio: " + msgtipo;
            }

            // Gives the report the configured user and password plus the server and database from
            // session.
            Metrica.SetDatabaseLogon(System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"], System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"], Session["sSErvidor"].ToString(), Session["sBase"].ToString());

            // Formula field text is Crystal formula syntax, so the user name is wrapped in single
            // quotes to form a string literal and must not contain one itself.
            Metrica.DataDefinition.FormulaFields["UsuarioReporte"].Text = "'" + Session["Per_Nombre"].ToString() + "'";
            CrystalDecisions.CrystalReports.Engine.FormulaFieldDefinition oForm = Metrica.DataDefinition.FormulaFields["FiltroReporte"];
            // Produces a caption like "' de dd-MMM-yyyy a dd-MMM-yyyy , Tipo Envio: Local'", or
            // one ending in a space when no type filter applies. The month abbreviation follows
            // the current culture.
            oForm.Text = "' de " + string.Format("{0:dd-MMM-yyyy}", DateTime.Parse(Session["FechaInicio"].ToString()))
                                        + " a " + string.Format("{0:dd-MMM-yyyy}", DateTime.Parse(Session["FechaTermino"].ToString()))
                                        + " " + FiltroTipo + "'";
            
            
            
            

            try
            {
            // Binding to Metrica with tableLogon happens here. Any exception from these three
            // steps is caught and shown through oPers.
            Crv_Cab.ReportSource = Metrica;

            Crv_Cab.LogOnInfo.Add(tableLogon);
            Crv_Cab.DataBind();
            }
            catch (Exception ex)
            {
                oPers.ShowMessage("Error al generar el reporte " + ex.Message ,this);
                
            }

        }


        /// <summary>
        /// Same report as Concentrado; only the "R" flag differs, and GenMetrica turns it into
        /// MuestraDetalle "0" and the title 'Metrica Resumido'.
        /// </summary>
        private void GenMetricaResumido(string FechaInicio, string FechaTermino, string Entidad, string Tipo)
        {
            GenMetrica(FechaInicio,FechaTermino,Entidad ,Tipo , "R" );
        }

        /// <summary>
        /// Passes "C", which GenMetrica turns into MuestraDetalle "1" and the title 'Metrica
        /// Concentrado'.
        /// </summary>
        private void GenMetricaConcentrado(string FechaInicio, string FechaTermino, string Entidad, string Tipo)
        {
            GenMetrica(FechaInicio, FechaTermino, Entidad, Tipo, "C");
        }


        /// <summary>
        /// Loads the concentrated/summary template from a fixed path and points every table,
        /// including the tables of each subreport, at FH_GESTION on the session server. It then
        /// fills six named parameters, sets four formula fields and exports the result to Excel
        /// through the response. The entity value comes from Session Entidad, not from the Entidad
        /// argument.
        /// </summary>
        private void GenMetrica(string FechaInicio,string FechaTermino,string Entidad ,string Tipo, string Reporte)
        {
         

            ArrayList ParamMetrica = new ArrayList();
            ArrayList ParamReporte = new ArrayList();
           

            ReportInfo RInfo = new ReportInfo();
            bool Merge = false;

            // Names and values are paired by position after splitting on commas, so the date and
            // Tipo strings must not contain a comma or every later parameter shifts. The values
            // are: entity, "<start> 00:00", "<end> 23:59", Tipo, then "0" for both @Procedimiento
            // and @status.
            string[] Param = "@persona,@FechaInicio,@FechaTermino,@Tipo,@Procedimiento,@status".Split(',');
            String[] Valores = (Session["Entidad"].ToString().Trim() + "," + FechaInicio + " 00:00," + FechaTermino + " 23:59," + Tipo + ",0,0").Split(',');


            TableLogOnInfo logInfo = new TableLogOnInfo();
            logInfo.ReportName = "FH_MetricaConcentradoResumido.rpt";
            logInfo.TableName = "sp_rptConcentradoServicios";
            

            logInfo.ConnectionInfo.ServerName = Session["sServidor"].ToString() ;
            logInfo.ConnectionInfo.DatabaseName = "FH_GESTION";
            logInfo.ConnectionInfo.UserID = System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] ;
            logInfo.ConnectionInfo.Password = System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];
            


            CrystalDecisions.Shared.ConnectionInfo ConexionRep = new CrystalDecisions.Shared.ConnectionInfo();
            ConexionRep.DatabaseName = "FH_GESTION";
            ConexionRep.ServerName = Session["sServidor"].ToString();
            ConexionRep.UserID=System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"];
            ConexionRep.Password = System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];

            CrystalDecisions.CrystalReports.Engine.ReportDocument Reporte1 = new CrystalDecisions.CrystalReports.Engine.ReportDocument();


            paramField.Name = "@id_incidencia";
            ParamReporte.Add("@id_incidencia");
            Reporte1.Load(@"C:\SylaLioPlantillas\FH_MetricaConcentradoResumido.rpt");
            // Every table in the main report gets the same ConnectionInfo for FH_GESTION, pushed
            // into the report by ApplyLogOnInfo.
            CrystalDecisions.CrystalReports.Engine.Tables CRTables = Reporte1.Database.Tables;


            foreach (CrystalDecisions.CrystalReports.Engine.Table CT in CRTables)
            {
                
                ConexionRep.DatabaseName = "FH_GESTION";
                CT.LogOnInfo.ConnectionInfo = ConexionRep;

                TableLogOnInfo tableLogon = CT.LogOnInfo;
                tableLogon.ConnectionInfo = ConexionRep;
                CT.ApplyLogOnInfo(tableLogon);


                tableLogon = null;

            }
            // Each section's objects are scanned, and only subreport objects are opened. Every
            // table in each subreport receives the session server, FH_GESTION and the configured
            // credentials through the reused connInfo2.
            CrystalDecisions.CrystalReports.Engine.ReportDocument subRep = new CrystalDecisions.CrystalReports.Engine.ReportDocument();
            CrystalDecisions.Shared.ConnectionInfo connInfo2 = new CrystalDecisions.Shared.ConnectionInfo();

            CrystalDecisions.CrystalReports.Engine.Sections sections = Reporte1.ReportDefinition.Sections;
            foreach (CrystalDecisions.CrystalReports.Engine.Section section in sections)
            {
                CrystalDecisions.CrystalReports.Engine.ReportObjects reportObjects = section.ReportObjects;
                foreach (CrystalDecisions.CrystalReports.Engine.ReportObject reportObject in reportObjects)
                {
                    if (reportObject.Kind == CrystalDecisions.Shared.ReportObjectKind.SubreportObject)
                    {
                        CrystalDecisions.CrystalReports.Engine.SubreportObject SRObj = (CrystalDecisions.CrystalReports.Engine.SubreportObject)
                        reportObject;

                        subRep = SRObj.OpenSubreport(SRObj.SubreportName);

                        CrystalDecisions.CrystalReports.Engine.Database srDB = subRep.Database;

                        CrystalDecisions.CrystalReports.Engine.Tables srTables = srDB.Tables;

                        foreach (CrystalDecisions.CrystalReports.Engine.Table tbl in srTables)
                        {
                            
                            connInfo2.ServerName = Session["sServidor"].ToString();
                            connInfo2.DatabaseName = "FH_GESTION"; 
                            connInfo2.UserID = System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"]; 
                            connInfo2.Password = System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"]; 
                            TableLogOnInfo logOnInfo = tbl.LogOnInfo;

                            logOnInfo.ConnectionInfo = connInfo2;
                            tbl.ApplyLogOnInfo(logOnInfo);

                        }
                    }
                }
            }


            // Sets the logon for the whole report with the same server, database and credentials
            // after the per-table settings.
            Reporte1.SetDatabaseLogon(System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"], System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"], Session["sServidor"].ToString(), "FH_GESTION");
            // j advances only for non-blank names, so Valores stays aligned with the non-blank
            // entries of Param. With the fixed list, no name is blank, so j equals the position:
            // "@Tipo" takes Valores[3].
            int j = 0;
            foreach ( string Para in Param )
            {
                if (Para.Trim().Length > 0)
                {
                    //realiza la asiganacion del parametro al reporte    
                    SetCurrentValuesForParameterField(Reporte1, Valores[j], Para);
                    j++;
                }
            }

            // Caption "'de dd-MMM-yyyy a dd-MMM-yyyy'", a Crystal string literal with no
            // shipment-type part.
            Reporte1.DataDefinition.FormulaFields["FiltroReporte"].Text = "'de " + string.Format("{0:dd-MMM-yyyy}", DateTime.Parse(FechaInicio))
                                        + " a " + string.Format("{0:dd-MMM-yyyy}", DateTime.Parse(FechaTermino)) + "'";
            Reporte1.DataDefinition.FormulaFields["UsuarioReporte"].Text = "'" + Session["Per_Nombre"].ToString() + "'";

            string Titulo = "";
            // Only "C" and "R" change these values. Any other flag leaves MuestraDetalle as the
            // formula text C and the title as empty formula text.
            string Mostrar = "C";
            if (Reporte == "C")
            {
                Mostrar = "1" ;
               Titulo = "'Metrica Concentrado'";
             }
            if (Reporte == "R")
            { 
                Mostrar = "0";
                Titulo = "'Metrica Resumido'";
            }
            // Mostrar becomes the formula text itself, so "1" and "0" are numeric formulas, while
            // Titulo already carries its own quotes.
            Reporte1.DataDefinition.FormulaFields["MuestraDetalle"].Text = Mostrar;
            Reporte1.DataDefinition.FormulaFields["Titulo"].Text = Titulo;

            try
            {
                // Writes the report as an Excel attachment straight into Response, with an empty
                // file name argument. An exception is passed to oPers.ShowMessage, and the method
                // then returns to Page_Load normally.
                Reporte1.ExportToHttpResponse(CrystalDecisions.Shared.ExportFormatType.Excel, Response, true, "");
            }
            catch (Exception ex)
            {
                oPers.ShowMessage("Error al generar el reporte " + ex.Message,this) ;


            }
               

        }


        /// <summary>
        /// Applies one value as the current value of the parameter named FIELD_NAME_PARAMETER in
        /// reportDocument. A value that trims to the two-character text '' becomes DBNull.Value, so
        /// " '' " is sent as null, while "0" or a date string is sent as the string itself. A null
        /// submittedValue throws on Trim.
        /// </summary>
        private void SetCurrentValuesForParameterField(CrystalDecisions.CrystalReports.Engine.ReportDocument reportDocument, string submittedValue , string FIELD_NAME_PARAMETER)
        {
            ParameterValues val = new ParameterValues();
            ParameterDiscreteValue newValue = new ParameterDiscreteValue();

            newValue.Value =  ( submittedValue.Trim() == "''" ) ? DBNull.Value : (object) submittedValue ;
                val.Add(newValue);

                CrystalDecisions.CrystalReports.Engine.ParameterFieldDefinitions defs = reportDocument.DataDefinition.ParameterFields;
                CrystalDecisions.CrystalReports.Engine.ParameterFieldDefinition defToUse = defs[FIELD_NAME_PARAMETER];

                defToUse.ApplyCurrentValues(val);
            }



        private void GenMetrica1(string FechaInicio, string FechaTermino, string Entidad, string Tipo, string Reporte)
        {
            FH_MetricaConcentradoResumido Metrica = new FH_MetricaConcentradoResumido();

            TableLogOnInfo tableLogon = new TableLogOnInfo();

            tableLogon.ConnectionInfo.ServerName = Session["sServidor"].ToString();
            tableLogon.ConnectionInfo.DatabaseName = Session["sBase"].ToString();
            tableLogon.ConnectionInfo.UserID = System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"];
            tableLogon.ConnectionInfo.Password = System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];

             ReportDocument RD = new ReportDocument();
             RD.Load(@"C:\SylaLioPlantillas\FH_MetricaConcentradoResumido.rpt");
                CrystalDecisions.CrystalReports.Engine.Tables CRTables = Metrica.Database.Tables;

                

             Crv_Cab.ReportSource = RD;


             Crv_Cab.ParameterFieldInfo.Clear();

                String Fil_Status = "";
                String Fil_Motivo = "";

                ParameterDiscreteValue val = new ParameterDiscreteValue();
                ParameterDiscreteValue val1 = new ParameterDiscreteValue();
                ParameterDiscreteValue val2 = new ParameterDiscreteValue();
                ParameterDiscreteValue val3 = new ParameterDiscreteValue();
                
                ParameterFields myParameters = new ParameterFields();
                ParameterValues parValues = null;

                ParameterField myParameter = new ParameterField();
                myParameter.Name = "@persona";
                myParameter.ParameterValueType = ParameterValueKind.NumberParameter;
                
                    // Entidad must be an integer string, or int.Parse throws FormatException
                    // before anything is bound; the same applies to Tipo below.
                    val.Value = int.Parse(Entidad);
                    myParameter.CurrentValues.Add(val);
                
                myParameters.Add(myParameter);

                ParameterField myParameter1 = new ParameterField();
                myParameter1.Name = "@FechaInicio";
                myParameter1.ParameterValueType = ParameterValueKind.DateTimeParameter;
                
                
                val1 = new ParameterDiscreteValue();
                // The time is appended before parsing, so the start covers 00:00 and the end 23:59
                // of their days.
                val1.Value = DateTime.Parse(FechaInicio + " 00:00");


                myParameter1.CurrentValues.Add(val1);


                myParameters.Add(myParameter1);

                ParameterField myParameter2 = new ParameterField();
                myParameter2.Name = "@FechaTermino";
                myParameter2.ParameterValueType = ParameterValueKind.DateTimeParameter;
                
                
                    val2.Value = DateTime.Parse(FechaTermino + " 23:59");


                    myParameter2.CurrentValues.Add(val2);
                
                myParameters.Add(myParameter2);


                ParameterField myParameter3 = new ParameterField();
                myParameter3.Name = "@Tipo";
                myParameter3.ParameterValueType = ParameterValueKind.NumberParameter;
                val3.Value = int.Parse(Tipo);
                
                    myParameter3.CurrentValues.Add(val3);

                
                myParameters.Add(myParameter3);

                // The variable is reused for two new fields, @procedimiento and @status, each
                // given val3 after its value is set to 0.
                myParameter3 = new ParameterField();
                myParameter3.Name = "@procedimiento";
                myParameter3.ParameterValueType = ParameterValueKind.NumberParameter;
                val3.Value = 0;

                myParameter3.CurrentValues.Add(val3);


                myParameters.Add(myParameter3);

                myParameter3 = new ParameterField();
                myParameter3.Name = "@status";
                myParameter3.ParameterValueType = ParameterValueKind.NumberParameter;
                val3.Value = 0;

                myParameter3.CurrentValues.Add(val3);


                myParameters.Add(myParameter3);




                // Replaces the viewer's whole parameter collection with the six fields built
                // above.
                Crv_Cab.ParameterFieldInfo = myParameters;

            // Only definitions whose kind is DiscreteValue are considered, and each is matched by
            // its exact name in the switch. Each match gets a fresh ParameterValues holding the
            // matching val; range-kind definitions and any other names are left untouched.
            foreach (CrystalDecisions.CrystalReports.Engine.ParameterFieldDefinition oParam in Metrica.DataDefinition.ParameterFields)
            {
                if (oParam.DiscreteOrRangeKind.ToString() == "DiscreteValue")
                {
                    switch (oParam.ParameterFieldName)
                    {
                        case "@persona":
                            parValues = new ParameterValues();
                            parValues.Add(val);
                            oParam.ApplyCurrentValues(parValues);
                            break;
                        case "@fechaInicio":
                            parValues = new ParameterValues();
                            parValues.Add(val1);
                            oParam.ApplyCurrentValues(parValues);
                            break;
                        case "@fechaTermino":
                            parValues = new ParameterValues();
                            parValues.Add(val2);
                            oParam.ApplyCurrentValues(parValues);
                            break;
                        case "@tipo":
                            parValues = new ParameterValues();
                            parValues.Add(val3);
                            oParam.ApplyCurrentValues(parValues);
                            break;
                        case "@procedimiento":
                            parValues = new ParameterValues();
                            parValues.Add(val3);
                            oParam.ApplyCurrentValues(parValues);
                            break;
                        case "@status":
                            parValues = new ParameterValues();
                            parValues.Add(val3);
                            oParam.ApplyCurrentValues(parValues);
                            break;
                    }
                }
            }








                // The same caption, user, detail flag and title logic as GenMetrica, applied to RD
                // rather than to Metrica.
                CrystalDecisions.CrystalReports.Engine.FormulaFieldDefinition oForm = RD.DataDefinition.FormulaFields["FiltroReporte"];
                oForm.Text = "'de " + string.Format("{0:dd-MMM-yyyy}", DateTime.Parse(FechaInicio))
                                          + " a " + string.Format("{0:dd-MMM-yyyy}", DateTime.Parse(FechaTermino)) + "'";
                RD.DataDefinition.FormulaFields["UsuarioReporte"].Text = "'" + Session["Per_Nombre"].ToString() + "'";

                string Titulo = "";
                string Mostrar = "C";
                if (Reporte == "C")
                {
                    Mostrar = "1";
                    Titulo = "'Metrica Concentrado'";
                }
                if (Reporte == "R")
                {
                    Mostrar = "0";
                    Titulo = "'Metrica Resumido'";
                }
                RD.DataDefinition.FormulaFields["MuestraDetalle"].Text = Mostrar;
                RD.DataDefinition.FormulaFields["Titulo"].Text = Titulo;


                Crv_Cab.ReportSource = RD ;

                Crv_Cab.LogOnInfo.Add(tableLogon);
                // Binding happens outside any try, so a logon or data failure propagates to the
                // caller.
                Crv_Cab.DataBind();
            


        }




        /// <summary>
        /// Filters the FH_MovimientosPorIngeniero object by the FSalida date range and
        /// Id_Incidencia above 83669. It adds an engineer filter unless fsIngeniero is "88888",
        /// sets the caption formulas, and binds that object to the viewer in place of the RD loaded
        /// from the page's folder.
        /// </summary>
        private void Reporte_MovimientosPorIngeniero(string sYearInicio, string sMesInicio, string sDiaInicio, string sYearTermino, string sMesTermino, string sDiaTermino, string Entidad, string fsIngeniero)
        {
            FH_MovimientosPorIngeniero MovimientosPorIngeniero = new FH_MovimientosPorIngeniero();

            TableLogOnInfo tableLogon = new TableLogOnInfo();

            tableLogon.ConnectionInfo.ServerName = Session["sServidor"].ToString();
            tableLogon.ConnectionInfo.DatabaseName = Session["sBase"].ToString();
            tableLogon.ConnectionInfo.UserID = System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"];
            tableLogon.ConnectionInfo.Password = System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];

            ReportDocument RD = new ReportDocument();
            RD.Load(Server.MapPath("FH_MovimientosPorIngeniero.rpt"));
            CrystalDecisions.CrystalReports.Engine.Tables CRTables = MovimientosPorIngeniero.Database.Tables;

            

            Crv_Cab.ReportSource = RD;

            
            string FiltroTipo = "";
            string msgtipo = "";

            // Same range shape as the detailed metric report, 00:00:00 of the start day to
            // 23:59:00 of the end day. The Id_Incidencia bound is applied on every call.
            MovimientosPorIngeniero.DataDefinition.RecordSelectionFormula = "{SalidaDetalle.FSalida} in DateTime (" + sYearInicio + ", " + sMesInicio + ", " + sDiaInicio + @", 00, 00, 00) to DateTime (" + sYearTermino + ", " + sMesTermino + ", " + sDiaTermino + @", 23, 59, 00) And {SalidaDetalle.Id_Incidencia} > 83669 ";
            // "88888" leaves every engineer in. Any other value is appended as the right side of
            // an equality in the formula text, so it must read as a value the formula accepts.
            if (fsIngeniero != "88888") MovimientosPorIngeniero.DataDefinition.RecordSelectionFormula = MovimientosPorIngeniero.DataDefinition.RecordSelectionFormula + " And {SalidaDetalle.Ingeniero} =  " + fsIngeniero;


            MovimientosPorIngeniero.DataDefinition.FormulaFields["UsuarioReporte"].Text = "'" + Session["Per_Nombre"].ToString() + "'";
            CrystalDecisions.CrystalReports.Engine.FormulaFieldDefinition oForm = MovimientosPorIngeniero.DataDefinition.FormulaFields["FiltroReporte"];
            // FiltroTipo stays empty here, so the caption ends with a space before its closing
            // quote.
            oForm.Text = "' de " + string.Format("{0:dd-MMM-yyyy}", DateTime.Parse(Session["FechaInicio"].ToString()))
                                        + " a " + string.Format("{0:dd-MMM-yyyy}", DateTime.Parse(Session["FechaTermino"].ToString()))
                                        + " " + FiltroTipo + "'";


            Crv_Cab.ReportSource = MovimientosPorIngeniero;

            Crv_Cab.LogOnInfo.Add(tableLogon);
            Crv_Cab.DataBind();
        }

        /// <summary>
        /// Loads the remission template from a fixed path, chooses a database for each table from
        /// its name, and limits the report to the incidence in Session Id_Incidencia before binding
        /// it to the viewer.
        /// </summary>
        private void Remision()
        {
            CrystalDecisions.Shared.ConnectionInfo myConnectionInfo = new ConnectionInfo();
            myConnectionInfo.DatabaseName = "FHL";
            myConnectionInfo.ServerName = Session["sServidor"].ToString();
            myConnectionInfo.UserID = System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"];
            myConnectionInfo.Password = System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];

            TableLogOnInfo tableLogon = new TableLogOnInfo();

            tableLogon.ConnectionInfo.ServerName = Session["sServidor"].ToString();
            tableLogon.ConnectionInfo.DatabaseName = Session["sBase"].ToString();
            tableLogon.ConnectionInfo.UserID = System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"];
            tableLogon.ConnectionInfo.Password = System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];

            ReportDocument RD = new ReportDocument();
            RD.Load(@"c:\webfhplantillas\RemisionRenleVik.rpt");
            CrystalDecisions.CrystalReports.Engine.Tables CRTables = RD.Database.Tables;
            Crv_Cab.ReportSource = RD;

            // The rules run in order, and later matches override earlier ones. A table whose name
            // contains neither "cliente" nor "Entrega" gets Session sBase; "FH_" then switches it
            // to FH_GESTION; "Orden", "Tipo" or "Unidad" switches it to FHL. So "FH_Incidencia"
            // ends on FH_GESTION, and "FH_Tipo" on FHL. IndexOf is case-sensitive.
            foreach (CrystalDecisions.CrystalReports.Engine.Table CrTable in CRTables)
            {
                if (CrTable.Name.IndexOf("cliente") < 0 && CrTable.Name.IndexOf("Entrega") < 0)
                {
                    // The same ConnectionInfo object is reused for each table, so a table matching
                    // no rule keeps the database set for the previous table, or FHL for the first.
                    myConnectionInfo.DatabaseName = Session["sBase"].ToString();
                }

                if (CrTable.Name.IndexOf("FH_") >= 0)
                {
                    myConnectionInfo.DatabaseName = "FH_GESTION";
                }

                if (CrTable.Name.IndexOf("Orden") >= 0 || CrTable.Name.IndexOf("Tipo") >= 0 ||  CrTable.Name.IndexOf("Unidad") >= 0)
                {
                    myConnectionInfo.DatabaseName = "FHL";
                }



                TableLogOnInfo tableLogonInfo = CrTable.LogOnInfo;
                tableLogonInfo.ConnectionInfo = myConnectionInfo;
                CrTable.ApplyLogOnInfo(tableLogonInfo);
            }

            string ParameterName = "";
            string Valor = "";


            // Session Id_Incidencia is concatenated into the formula and must be set, or ToString
            // throws. It must also read as a value the formula accepts.
            RD.DataDefinition.RecordSelectionFormula = "{FH_Incidencia.ID_Incidencia} = " + Session["Id_Incidencia"].ToString();
            Crv_Cab.ReportSource = RD;
            // The viewer receives tableLogon built for Session sBase, separately from the
            // per-table logons applied above.
            Crv_Cab.LogOnInfo.Add(tableLogon);

            Crv_Cab.DataBind();



        
         }



        private void Manifiesto(String id_manifiesto)
        {
            ArrayList param1 = new ArrayList();


            CrystalDecisions.Shared.ConnectionInfo myConnectionInfo = new ConnectionInfo();
            myConnectionInfo.DatabaseName = Session["sBase"].ToString();
            myConnectionInfo.ServerName = Session["sServidor"].ToString();
            myConnectionInfo.UserID=System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"];
            myConnectionInfo.Password = System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];

            CrystalDecisions.CrystalReports.Engine.ReportDocument Reporte  = new CrystalDecisions.CrystalReports.Engine.ReportDocument();


            paramField.Name = "@Manifiesto";
            param1.Add(id_manifiesto);
            Incidencia.Value = id_manifiesto;
            Reporte.Load(Server.MapPath("fH_Manifiesto.rpt"));
            Crv_Cab.ReportSource = Reporte;

            
            // Goes through the ArrayList overload, which always targets PARAMETER_FIELD_NAME, so
            // the report must define a parameter by that name.
            SetCurrentValuesForParameterField(Reporte, param1);



            CrystalDecisions.CrystalReports.Engine.Tables CRTables = Reporte.Database.Tables;

            //Hacer login a todas las tablas
            foreach (CrystalDecisions.CrystalReports.Engine.Table CrTable in CRTables)
           {
               myConnectionInfo.DatabaseName = Session["sBase"].ToString();
                
                CrTable.LogOnInfo.ConnectionInfo = myConnectionInfo;

                TableLogOnInfo tableLogonInfo = CrTable.LogOnInfo;
                tableLogonInfo.ConnectionInfo = myConnectionInfo;
                CrTable.ApplyLogOnInfo(tableLogonInfo);
                // Points each main-report table at the stored procedure in the session database.
                // An sBase of " X " becomes "X.dbo.sp_manifiesto;1" after Trim.
                CrTable.Location = Session["sBase"].ToString().Trim() + ".dbo.sp_manifiesto;1";

                tableLogonInfo = null;
            }

            //Hacer login a los subReportes
            CrystalDecisions.CrystalReports.Engine.ReportDocument subRep = new CrystalDecisions.CrystalReports.Engine.ReportDocument();
            // Subreport tables get the same server, database and credentials as the main report,
            // but their Location is left as the template defines it.
            CrystalDecisions.Shared.ConnectionInfo connInfo2 = new CrystalDecisions.Shared.ConnectionInfo();

            CrystalDecisions.CrystalReports.Engine.Sections sections = Reporte.ReportDefinition.Sections;
            foreach (CrystalDecisions.CrystalReports.Engine.Section section in sections)
            {
                CrystalDecisions.CrystalReports.Engine.ReportObjects reportObjects = section.ReportObjects;
                foreach (CrystalDecisions.CrystalReports.Engine.ReportObject reportObject in reportObjects)
                {
                    if (reportObject.Kind == CrystalDecisions.Shared.ReportObjectKind.SubreportObject)
                    {
                        CrystalDecisions.CrystalReports.Engine.SubreportObject SRObj = (CrystalDecisions.CrystalReports.Engine.SubreportObject) reportObject;

                        subRep = SRObj.OpenSubreport(SRObj.SubreportName);

                        CrystalDecisions.CrystalReports.Engine.Database srDB = subRep.Database;

                        CrystalDecisions.CrystalReports.Engine.Tables srTables = srDB.Tables;

                        foreach (CrystalDecisions.CrystalReports.Engine.Table tbl in srTables)
                        {
                            connInfo2.ServerName = Session["sServidor"].ToString();
                            connInfo2.DatabaseName = Session["sBase"].ToString();
                            connInfo2.UserID = System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"];
                            connInfo2.Password = System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];
                            TableLogOnInfo logOnInfo = tbl.LogOnInfo;

                            logOnInfo.ConnectionInfo = connInfo2;
                            tbl.ApplyLogOnInfo(logOnInfo);
                        }
                    }
                }
            }

            // Binds only after the parameter and all logons are in place.
            Crv_Cab.DataBind();
        }

        /// <summary>
        /// Appends each list item, as its ToString text, to a single ParameterValues and applies
        /// the accumulated set to PARAMETER_FIELD_NAME after every append. After n items, the
        /// parameter holds all n values; an empty list applies nothing, and a null item throws on
        /// ToString.
        /// </summary>
        private void SetCurrentValuesForParameterField(CrystalDecisions.CrystalReports.Engine.ReportDocument reportDocument, System.Collections.ArrayList arrayList)
        {
            // Create a new ParameterValues object.
            ParameterValues currentParameterValues = new ParameterValues();


            // Create a new ParameterDiscreteValue object.
            ParameterDiscreteValue parameterDiscreteValue;

            // Iterate through the System.Collections.ArrayList object passed in from 
            // the calling method.  
            foreach (object submittedValue in arrayList)
            {
                // Add each submitted value to the new ParameterDiscreteValue object.
                parameterDiscreteValue = new ParameterDiscreteValue();

                parameterDiscreteValue.Value = submittedValue.ToString();
              
                currentParameterValues.Add(parameterDiscreteValue);


                //  Reference the ParameterFieldDefinitions collection from the 
                //  DataDefintion property of the report object.
                CrystalDecisions.CrystalReports.Engine.ParameterFieldDefinitions parameterFieldDefinitions;
                parameterFieldDefinitions = reportDocument.DataDefinition.ParameterFields;

                //  Reference the specified ParameterFieldDefinition object in the
                //  ParameterFieldDefinitions collection.
                CrystalDecisions.CrystalReports.Engine.ParameterFieldDefinition parameterFieldDefinition;
                parameterFieldDefinition = parameterFieldDefinitions[PARAMETER_FIELD_NAME];

                //  Call the ApplyCurrentValues method to assign the parameter value to the 
                //  specified parameter field definition.
                parameterFieldDefinition.ApplyCurrentValues(currentParameterValues);
            }
        }

        /// <summary>
        /// Overwrites the ConnectionInfo of every entry already in the viewer's LogOnInfo with the
        /// given settings. An empty collection leaves the viewer unchanged.
        /// </summary>
        private void SetDBLogonForReport(CrystalDecisions.Shared.ConnectionInfo myConnectionInfo)
        {
            CrystalDecisions.Shared.TableLogOnInfos tableLogOnInfos = Crv_Cab.LogOnInfo;
            foreach (CrystalDecisions.Shared.TableLogOnInfo tableLogOnInfo in tableLogOnInfos)
            {
                tableLogOnInfo.ConnectionInfo = myConnectionInfo;

            }
        }


    }
}
