/*
 * Builds a page of pie charts, on the first request only, from a list that earlier code placed in
 * the request's Items under "Datos". Page_Load takes the first list entry as a row collection. It
 * draws one chart with a slice for each kept row, using column 1, and a summary chart from columns
 * 3 and 5 of the first row. It then calls GenGRafica for each kept row to draw that row's own
 * columns 3 and 5. Both row loops use the same label filter, so the slice chart and the per-row
 * charts cover the same rows.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using blong.WebControls;

namespace SylaLio
{
	public class fh_GraficaMetrica : System.Web.UI.Page
	{
		private WebChart chart;
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		private WebChart wcMetrica =  null;
	
		protected void Page_Load(object sender, System.EventArgs e)
		{
			if (!this.Page.IsPostBack)
			{
				Response.Write("<HTML><Body align=center>");
				System.Web.HttpContext oContext;
				oContext = System.Web.HttpContext.Current;
				ArrayList oLstDatos = new ArrayList();
				// Only the first list entry is read, and it must hold a DataRowCollection or the
				// cast throws.
				oLstDatos = (System.Collections.ArrayList)(oContext.Items["Datos"]);
				if (oLstDatos.Count > 0)
				{
					wcMetrica = new WebChart();
					DataRowCollection oRows;
					oRows =  (System.Data.DataRowCollection) oLstDatos[0];
					// The title uses column 1 of the first row, the same column that gives each
					// slice its value below.
					wcMetrica.Title = "Resumen por tipo de servicio(" + oRows[0][1].ToString() + ")";
					wcMetrica.Type = WebChart.ChartType.Pie;
					wcMetrica.Diameter = WebChart.PieDiameter.Medium;
					foreach (System.Data.DataRow oRow in (System.Data.DataRowCollection)oLstDatos[0])
					{
						// Rows whose trimmed column 0 label contains a period or "Total", such as
						// "2.1" or "Total general", are skipped. Values are read as text and
						// converted, so non-integer text throws a FormatException.
						if(oRow[0].ToString().Trim().IndexOf(".")==-1)
						{
							if(oRow[0].ToString().Trim().IndexOf("Total")==-1)
							{
								wcMetrica.WebChartItems.Add(
									new WebChartItem(oRow[0].ToString(),System.Convert.ToInt32(oRow[1].ToString()),false));
							}
						}
					}
					// At least one row must pass the filter, otherwise index 0 is out of range.
					wcMetrica.WebChartItems[0].Explode = true;
					wcMetrica.ShowLegend = true;
					wcMetrica.ShowValues = true;
					wcMetrica.ExplodeOffset = 25;
					wcMetrica.Rotate = 70;
					wcMetrica.Thickness = WebChart.PieThickness.Medium;
					wcMetrica.Format = WebChart.ChartFormat.Design3;
					this.Controls.Add(wcMetrica); 

					oRows =  (System.Data.DataRowCollection) oLstDatos[0];
					wcMetrica = new WebChart();
					wcMetrica.Type = WebChart.ChartType.Pie;
					wcMetrica.Title = "Resumen Eficiencia";
					wcMetrica.Diameter = WebChart.PieDiameter.Medium;
					// These values come from the first row alone and are not summed over the rows.
					wcMetrica.WebChartItems.Add(
						new WebChartItem("Dentro de Métrica",System.Convert.ToInt32(oRows[0][3].ToString()),true));
					wcMetrica.WebChartItems.Add(
						new WebChartItem("Fuera de Métrica",System.Convert.ToInt32(oRows[0][5].ToString()),false));
					wcMetrica.ShowLegend = true;
					wcMetrica.ShowValues = true;
					wcMetrica.Diameter = WebChart.PieDiameter.Medium;
					wcMetrica.ExplodeOffset = 25;
					wcMetrica.Rotate = 70;
					wcMetrica.Thickness = WebChart.PieThickness.Medium;
					wcMetrica.Format = WebChart.ChartFormat.Design3;
					this.Controls.Add(wcMetrica); 

					foreach (System.Data.DataRow oRow in (System.Data.DataRowCollection)oLstDatos[0])
					{
						if(oRow[0].ToString().Trim().IndexOf(".")==-1)
						{
							if(oRow[0].ToString().Trim().IndexOf("Total")==-1)
							{
								GenGRafica(oRow);
							}
						}
					}
					
					Response.Write("</Body></HTML>");				
				}
			}
		}

		/// <summary>
		/// Draws a small two-slice chart for one row from its columns 3 and 5, taking the ID and
		/// title from the trimmed label. The chart field is replaced on each call, so it holds only
		/// the last chart.
		/// </summary>
		private void GenGRafica(System.Data.DataRow oRow)
		{
			chart = new WebChart();
			chart.ID = "MetricasChart" + oRow[0].ToString().Trim();
			chart.Type = WebChart.ChartType.Pie;
			chart.WebChartItems.Add(
				new WebChartItem("Dentro de Metrica",System.Convert.ToInt32(oRow[3].ToString()),true));
			chart.WebChartItems.Add(
				new WebChartItem("Fuera de Metrica",System.Convert.ToInt32(oRow[5].ToString()),true));
			chart.ShowValues = true;
			chart.ColorPrimary = Color.DarkBlue;
			chart.ColorAlternate = Color.CornflowerBlue;
			chart.ShowLegend = true;
			chart.Diameter = WebChart.PieDiameter.Small;
			chart.ExplodeOffset = 25;
			chart.Rotate = 70;
			chart.Thickness = WebChart.PieThickness.Medium;
			chart.Title = "Métrica " + oRow[0].ToString().Trim();
			chart.Format = WebChart.ChartFormat.Design3;
			this.Controls.Add(chart); 
		}
		#region Web Form Designer generated code
		override protected void OnInit(System.EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent runs before base.OnInit raises the Init event.
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
		}
		#endregion
	}
}
