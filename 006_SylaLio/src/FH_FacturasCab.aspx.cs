/*
 * Lists invoice headers in a grid filtered by an order search text and a date range, and lets the
 * user print one selected invoice as a PDF, store a waybill on it, or open the create and edit
 * pages. Page_Load points the shared persistence object at the server and database held in
 * session, then on the first request seeds the dates and binds the grid through CargaGrid, which
 * the search button also calls. Print, save and edit read the selection from the checkbox column
 * at grid column 0, then take the order number from cell 1 and the numeric invoice id from cell 7
 * of the selected row. Printing picks one of two report templates by the session database name,
 * exports it to PDF and writes it straight to the response.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.IO;
using DataGridControls;

namespace SylaLio
{
	/// <summary>
	/// Página 'Code-behind' para la consulta de Facturas
	/// </summary>
	public class FH_FacturasCab : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Label lbTitulo;
		protected System.Web.UI.WebControls.DataGrid Gr_Cabecera;
		protected System.Web.UI.WebControls.Label lblCuenta;
		protected System.Web.UI.WebControls.Label lblOrdenDistribucion;
		protected System.Web.UI.WebControls.Label lblIdOrdenDistribucion;
		protected System.Web.UI.WebControls.Label lblTicket;
		protected System.Web.UI.WebControls.Label lblStatus;
		protected CrystalDecisions.Web.CrystalReportViewer crvPrueba;
		protected CrystalDecisions.Web.CrystalReportSource crFacCalranex;
		protected System.Web.UI.WebControls.DropDownList DropDownList1;
		protected System.Web.UI.WebControls.ImageButton imgVerTodos;
		protected System.Web.UI.WebControls.Label lblIDCarrier;
		/// <summary>
		/// Shared by every handler: Page_Load sets its Servidor and DataBase on each request, and
		/// each query overwrites Sentencia before BuscaInfo or Ejecuta runs.
		/// </summary>
		private clsPersLorraVio oPers=new clsPersLorraVio();
		/// <summary>
		/// Base download name; FormatoDocumento appends the extension to it, so one call per
		/// response yields "Factura.pdf" and a second would give "Factura.pdf.pdf".
		/// </summary>
		private string nombreReporte="Factura";
		protected Westwind.Web.Controls.jQueryDatePicker da_FechaInicio;
		protected Westwind.Web.Controls.jQueryDatePicker da_FechaTermino;
		protected System.Web.UI.WebControls.ImageButton imgNuevo;
		protected System.Web.UI.WebControls.ImageButton imgEdit;
		protected System.Web.UI.WebControls.ImageButton imgPartidas;
		protected System.Web.UI.WebControls.ImageButton imgImprime;
		protected System.Web.UI.WebControls.ImageButton imgBuscaOrden;
		protected System.Web.UI.WebControls.TextBox Ed_BuscarOrden;
		/// <summary>
		/// Set by CargaGrid to an eight-digit yyyyMMdd string, or to empty when the matching date
		/// box is blank.
		/// </summary>
		string FechaInicio= "";
		string FechaTermino="";
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.TextBox txtGuia;
		protected System.Web.UI.WebControls.ImageButton imgGuardar;
		protected System.Web.UI.WebControls.Label lblEstatus;
		protected System.Web.UI.WebControls.DropDownList cboEstatus;
	    protected System.Web.UI.WebControls.DropDownList CBO_Mensajes;
 
		/// <summary>
		/// Evento del 'Load' de la página
		/// </summary>
		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Runs on every request, postbacks included, so the handlers can rely on the
			// connection target being set.
			oPers.Servidor = Session["sServidor"].ToString();
			oPers.DataBase = Session["sBase"].ToString();

			//--Actualiza fecha 
			oPers.Sentencia="select pag_valor from fh_gestion..fh_gestionparametro "
				+" with (nolock) where pag_parametro='ID_Dias_FiltroFacturas'";
			// The parameter is the number of days the default range reaches back.
			DataSet Ds=oPers.BuscaInfo();
			if(Ds!=null && !Page.IsPostBack)
			{
				da_FechaTermino.Text=System.DateTime.Now.ToShortDateString();
				// The end date is today and the start is today minus the parameter, so a value of
				// 30 starts the range 30 days ago; the first cell must parse as an int.
				da_FechaInicio.Text=System.DateTime.Now.AddDays(-int.Parse( Ds.Tables[0].Rows[0][0].ToString())).ToShortDateString();
			 }

			// The grid is bound only on the first request; after that it comes from view state
			// until the search button rebinds it.
			if(!Page.IsPostBack)
			{ 
				CargaGrid();
			}
		}
		
		private void CargaGrid()
		{
			// Year, month and day are zero-padded to 4, 2 and 2 digits and joined, giving
			// yyyyMMdd; DateTime.Parse uses the current culture, so the box text has to match it.
			FechaInicio=da_FechaInicio.Text.Trim().Length==0 ? "00000000" : DateTime.Parse(da_FechaInicio.Text).Year.ToString().PadLeft(4,'0') + DateTime.Parse(da_FechaInicio.Text).Month.ToString().PadLeft(2,'0') + DateTime .Parse(da_FechaInicio.Text).Day.ToString().PadLeft(2,'0');;
			FechaTermino=da_FechaTermino.Text.Trim().Length==0 ? "00000000" : DateTime.Parse(da_FechaTermino.Text).Year.ToString().PadLeft(4,'0') + DateTime.Parse(da_FechaTermino.Text).Month.ToString().PadLeft(2,'0') + DateTime .Parse(da_FechaTermino.Text).Day.ToString().PadLeft(2,'0');;

			// A blank box first gives "00000000", which is turned into an empty string so the
			// procedure receives ''.
			if(FechaInicio== "00000000")FechaInicio="";
			if(FechaTermino== "00000000")FechaTermino="";

			// Arguments are search text, start and end; single quotes in the search text are
			// doubled so it stays inside its literal.
			string Sentencia="sp_WebConsultaFacturas3b18 '" + Ed_BuscarOrden.Text.Trim().Replace("'","''") + "','" + FechaInicio +"','" + FechaTermino +"'";
			oPers.Sentencia=Sentencia;
			DataSet Ds=oPers.BuscaInfo();
			
			Gr_Cabecera.DataSource=Ds;
			Gr_Cabecera.DataBind();
			
		}
		
		
		protected void imgImprime_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
				// Sessions on this database print through a separate template and query instead of
				// the default path below.
				if(Session["sBase"].ToString()=="FH_TALTEDEX")
				{
					Imprime_FacturaTaltedex();
					return;
		 		}

			
				//Impresion facturacion
				App_Data.crPrueba crpt=new App_Data.crPrueba();

				CrystalDecisions.Shared.ConnectionInfo myConnectionInfo = new CrystalDecisions.Shared.ConnectionInfo();
				myConnectionInfo.DatabaseName = oPers.DataBase;
				myConnectionInfo.ServerName = oPers.Servidor;
				myConnectionInfo.UserID = System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"];
				myConnectionInfo.Password = System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];

	
				int iCelda=-1;
				CheckBoxColumn ChkBox;
				ChkBox = (CheckBoxColumn)Gr_Cabecera.Columns[0];

				// With nothing checked the handler returns without output; otherwise the first
				// checked index picks the grid row.
				if(ChkBox.SelectedIndexes.Length==0)
						return;
				else
						iCelda=int.Parse(ChkBox.SelectedIndexes[0].ToString());
				//--Si seleccionaron mas de una orden, indicar que solo una a la ves
				if(ChkBox.SelectedIndexes.Length==0 )
				{
					oPers.ShowMessage("Debe seleccionar una orden",this);
					return;
				}
				// More than one checked row is rejected, since only one invoice is printed per
				// response.
				if(ChkBox.SelectedIndexes.Length>1)
				{
					oPers.ShowMessage("solo debe seleccionar una orden",this);
					return;
				}
				else
				{	
					//--imprime plantilla
	

					crpt.Load("FH_factura_calranex.rpt");
					CrystalDecisions.CrystalReports.Engine.Tables Tbls;
					Tbls = crpt.Database.Tables;
					// Every table in the report gets the session server and database with the
					// credentials from app settings.
					foreach (CrystalDecisions.CrystalReports.Engine.Table rTabla in Tbls)
					{
						CrystalDecisions.Shared.TableLogOnInfo myTableLogOnInfo = rTabla.LogOnInfo;
						myTableLogOnInfo.ConnectionInfo = myConnectionInfo;
						rTabla.ApplyLogOnInfo(myTableLogOnInfo);
					}


				oPers.Sentencia="select * from B2B_3B18CAB b18Cab";
				oPers.Sentencia+=" inner join B2B_3B18det b18Det on b18Det.ID_B2B_3B18_Cab=b18cab.ID_B2B_3B18_Cab";
				// Matches headers by the order number in cell 1; the inner join gives one row per
				// detail line, so a header with no details yields no rows.
				oPers.Sentencia+=" where  C3B18_SalesOrderNumber='" + Gr_Cabecera.Items[iCelda].Cells[1].Text.Trim().Replace("'","''") +"'";
				DataSet Ds=oPers.BuscaInfo();

				// No matching rows means a message and no PDF.
				if(Ds.Tables[0].Rows.Count==0)
				{
					oPers.ShowMessage("No hay informacion relacionada a este Numero de orden "
						+ Gr_Cabecera.Items[iCelda].Cells[1].Text.Trim(),this);
					return;
				}

				crpt.SetDataSource(Ds);

				// The stored procedure computes the total from the invoice id; its first row's
				// Total column is put into the report formula field as text.
				oPers.Sentencia="sp_WebTotalFactura_3b18 " 
					+ IdFactura(Gr_Cabecera.Items[iCelda]);
				Ds=oPers.BuscaInfo();

				crpt.DataDefinition.FormulaFields["Total"].Text=           
						Ds.Tables[0].Rows[0]["Total"].ToString()
						;

				// Limits the printed records to the selected header id, even though the data set
				// was fetched by order number.
				crpt.DataDefinition.RecordSelectionFormula =
					"{B2B_3b18CAB.ID_B2B_3B18_Cab} = " + IdFactura(Gr_Cabecera.Items[iCelda]);

				MemoryStream stm=new MemoryStream();
				// The stream is cast to MemoryStream so ToArray can copy out the PDF bytes.
				stm=(MemoryStream)crpt.ExportToStream(CrystalDecisions.Shared.ExportFormatType.PortableDocFormat);
				
				// Buffered output is cleared so only the PDF goes out, and Response.End stops the
				// page from adding its own markup.
				Response.Clear(); 
				Response.Buffer = true; 
				// Has to run before the Content-Disposition header, because it is what appends
				// ".pdf" to nombreReporte.
				Response.ContentType = FormatoDocumento(CrystalDecisions.Shared.ExportFormatType.PortableDocFormat);
				Response.AddHeader("Content-Disposition", "attachment;filename="+    nombreReporte);  
				Response.BinaryWrite(stm.ToArray()); 
				Response.End();
				 
				}	

		}

		/// <summary>
		/// Maps the export type to a MIME type and appends the file extension; RichText and Word
		/// return an empty MIME type, and any other type is treated as PDF.
		/// </summary>
		private string FormatoDocumento(CrystalDecisions.Shared.ExportFormatType  iTipo)
		{
			string Formato="";
			switch(iTipo)	
			{
				case CrystalDecisions.Shared.ExportFormatType.Excel:
					Formato="application/vnd.ms-excel";
					nombreReporte+=".xls";
					break;
				case CrystalDecisions.Shared.ExportFormatType.RichText:
					nombreReporte+=".rtf";
					break;
				case CrystalDecisions.Shared.ExportFormatType.WordForWindows:
					nombreReporte+=".doc";
					break;
				default:
					Formato="application/pdf";
					nombreReporte+=".pdf";
					break;
			}

			return Formato;
		}

		/// <summary>
		/// Parses cell 7 as an invariant-culture integer and formats it back, so "0042" becomes
		/// "42" and text that is not an integer throws FormatException before reaching SQL or a
		/// report formula.
		/// </summary>
		private static string IdFactura(DataGridItem item)
		{
			long id=long.Parse(item.Cells[7].Text.Trim(),System.Globalization.NumberStyles.Integer,System.Globalization.CultureInfo.InvariantCulture);
			return id.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		protected void imgGuardar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			int iCelda=-1;
			CheckBoxColumn ChkBox;
			ChkBox = (CheckBoxColumn)Gr_Cabecera.Columns[0];

			// Same selection rule as printing: nothing checked returns silently, several checked
			// shows a message.
			if(ChkBox.SelectedIndexes.Length==0)
				return;
			else
				iCelda=int.Parse(ChkBox.SelectedIndexes[0].ToString());
			//--Si seleccionaron mas de una orden, indicar que solo una a la ves
			if(ChkBox.SelectedIndexes.Length==0 )
			{
				oPers.ShowMessage("Debe seleccionar una orden",this);
				return;
			}
			if(ChkBox.SelectedIndexes.Length>1)
			{
				oPers.ShowMessage("solo debe seleccionar una orden",this);
				return;
			}
			// Sets the waybill on every header row with the selected order number; quotes in both
			// values are doubled.
			oPers.Sentencia="update B2B_3B18CAB set C3B18_WayBill='" + txtGuia.Text.Replace("'","''") + "'";
			oPers.Sentencia+=" where  C3B18_SalesOrderNumber='" + Gr_Cabecera.Items[iCelda].Cells[1].Text.Trim().Replace("'","''") +"'";
			try
			{
				int iRegs=oPers.Ejecuta();
				// A positive result from Ejecuta counts as success.
				if(iRegs>0)
				{
					oPers.ShowMessage("Guia actualizada",this);
					// Reloads the parent window's second frame with this page so the grid shows
					// the new waybill; this needs the page to be inside a frameset.
					Page.RegisterStartupScript("FrameRefresh5","<script languaje=javascript>window.parent.frames[1].location='FH_facturascab.aspx';</script>");

				}
				else
			 oPers.ShowMessage("No se actualizo la guia ",this);
			}
			catch(Exception Error)
			{
				// Any exception from the update is reported to the user instead of failing the
				// request.
				oPers.ShowMessage("No se Guardo la guia por " + Error.Message,this);
			}

		}

		protected void imgBuscaOrden_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			CargaGrid();
		}

		protected void imgNuevo_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			Response.Redirect("FH_Facturacion.aspx");
		}

		/// <summary>
		/// Follows the same flow as the default print path, but with its own template, a query by
		/// invoice id rather than order number, and no Total formula field.
		/// </summary>
		private void Imprime_FacturaTaltedex()
		{
			//Impresion facturacion
			FH_FacturaTaltedex crpt=new FH_FacturaTaltedex();
 

			CrystalDecisions.Shared.ConnectionInfo myConnectionInfo = new CrystalDecisions.Shared.ConnectionInfo();
			myConnectionInfo.DatabaseName = oPers.DataBase;
			myConnectionInfo.ServerName = oPers.Servidor;
			myConnectionInfo.UserID = System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"];
			myConnectionInfo.Password = System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];

			int iCelda=-1;
			CheckBoxColumn ChkBox;
			ChkBox = (CheckBoxColumn)Gr_Cabecera.Columns[0];

			if(ChkBox.SelectedIndexes.Length==0)
				return;
			else
				iCelda=int.Parse(ChkBox.SelectedIndexes[0].ToString());
			//--Si seleccionaron mas de una orden, indicar que solo una a la ves
			if(ChkBox.SelectedIndexes.Length==0 )
			{
				oPers.ShowMessage("Debe seleccionar una orden",this);
				return;
			}
			if(ChkBox.SelectedIndexes.Length>1)
			{
				oPers.ShowMessage("solo debe seleccionar una orden",this);
				return;
			}
			else
			{	
				
				//--imprime plantilla

				crpt.Load("FH_facturaTaltedex.rpt");
				CrystalDecisions.CrystalReports.Engine.Tables Tbls;
				Tbls = crpt.Database.Tables;
				foreach (CrystalDecisions.CrystalReports.Engine.Table rTabla in Tbls)
				{
					CrystalDecisions.Shared.TableLogOnInfo myTableLogOnInfo = rTabla.LogOnInfo;
					myTableLogOnInfo.ConnectionInfo = myConnectionInfo;
					rTabla.ApplyLogOnInfo(myTableLogOnInfo);
				}


				oPers.Sentencia="select * from B2B_3B18CAB b18Cab ";
				oPers.Sentencia+=" inner join B2B_3B18det b18Det on b18Det.ID_B2B_3B18_Cab=b18cab.ID_B2B_3B18_Cab";
                // Filtering by header id returns that single invoice with its detail lines.
                oPers.Sentencia += " where  b18cab.id_b2b_3b18_cab=" + IdFactura(Gr_Cabecera.Items[iCelda]);
                DataSet Ds=oPers.BuscaInfo();

				if(Ds.Tables[0].Rows.Count==0)
				{
					oPers.ShowMessage("No hay informacion relacionada a este Numero de orden "
						+ Gr_Cabecera.Items[iCelda].Cells[7].Text.Trim(),this);
					return;
				}
				 
				crpt.SetDataSource(Ds);

				crpt.DataDefinition.RecordSelectionFormula =
					"{B2B_3b18CAB.ID_B2B_3B18_Cab} = " + IdFactura(Gr_Cabecera.Items[iCelda]);

				MemoryStream stm=new MemoryStream();
				stm=(MemoryStream)crpt.ExportToStream(CrystalDecisions.Shared.ExportFormatType.PortableDocFormat);
				
				 
				Response.Clear(); 
				Response.Buffer = true; 
				Response.ContentType = FormatoDocumento(CrystalDecisions.Shared.ExportFormatType.PortableDocFormat);
				Response.AddHeader("Content-Disposition", "attachment;filename="+    nombreReporte);  
				Response.BinaryWrite(stm.ToArray()); 
				Response.End();
				 
			}

		}
		 

	/// <summary>
	/// Has no body, so the button only causes a postback.
	/// </summary>
	protected void imgPartidas_Click(object sender, System.Web.UI.ImageClickEventArgs e)
	{
	 
	}

	protected void imgEdit_Click(object sender, System.Web.UI.ImageClickEventArgs e)
	{
		DataGridColumn column0 = Gr_Cabecera.Columns[0];
		CheckBoxColumn chkCol = (CheckBoxColumn)column0;
		// Only an empty selection is checked here; with several rows checked, the first one is
		// edited.
		if(chkCol.SelectedIndexes.Length==0 )
		{
			oPers.ShowMessage("Debe seleccionar la Factura a editar",this);

		}	    else 
	  			Response.Redirect( "FH_FacturacionEdit.aspx?id=" + Gr_Cabecera.Items[ chkCol.SelectedIndexes[0]].Cells[7].Text.Trim());

	}
 
}
}
