/*
 * Edits one service tariff record. On first load the page points its data object at the session's
 * server and database, fills the city list, and then either clears the form for a new record or
 * loads an existing one through mode 0 of the tariff procedure. Saving parses the inputs and sends
 * them through mode 1 of the same procedure. On success it reloads the record by the ID the
 * procedure returns, so a newly created record then shows its real ID. The city list must be
 * filled before a record is loaded, because loading selects the city by matching list values.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace SylaLio
{
	public class FH_Fac_CatTarifaServiciosCabEdit : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Label lbTitulo;
		protected System.Web.UI.WebControls.Label lbTasas;
		protected System.Web.UI.WebControls.Label LbID;
		protected System.Web.UI.WebControls.TextBox TxtID;
		protected System.Web.UI.WebControls.Label lbCiudad;
		protected System.Web.UI.WebControls.DropDownList Cbo_Ciudad;
		protected System.Web.UI.WebControls.Label lbPesoMinimo;
		protected System.Web.UI.WebControls.TextBox TXT_PesoMinimo;
		protected System.Web.UI.WebControls.Label lbTarifaMinima;
		protected System.Web.UI.WebControls.TextBox TXT_TarifaMinima;
		protected System.Web.UI.WebControls.Label lbPreioKilo;
		protected System.Web.UI.WebControls.TextBox TXT_PreioKilo;
		protected System.Web.UI.WebControls.Label LbEstatus;
		protected System.Web.UI.WebControls.DropDownList DdlEstatus;
		protected System.Web.UI.WebControls.ImageButton imgRegresar;
		protected System.Web.UI.WebControls.ImageButton imgGuarda;
		protected System.Web.UI.WebControls.DropDownList CBO_Mensajes;

		/// <summary>
		/// Holds the result of whichever query ran last; each query overwrites it.
		/// </summary>
		private System.Data.DataSet ds = null;
		/// <summary>
		/// A new page object is built on every request, so the server and database set on first
		/// load are gone on postback; GuardarTasa sets them again for that reason.
		/// </summary>
		private clsPersLorraVio oPers = new clsPersLorraVio();
		clsMensajes oMensajes =new clsMensajes();
		protected void Page_Load(object sender, System.EventArgs e)
		{
			if (!Page.IsPostBack ) 
			{
				lbTitulo.Text="Tarifa Servicios";
				oPers.Servidor = Session["sservidor"].ToString();
				oPers.DataBase = Session["sBase"].ToString();
				CargaCiudad();
                // An empty "id" means a new record; any other text goes to CargaTasa, which falls
                // back to an empty form if the text is not an integer.
                if (Request.QueryString["id"].ToString() == "")
                {
                    BorrarControles();
                }
                else
                {
                    CargaTasa(Request.QueryString["id"].ToString());
                }
			}

		}
		
		private void BorrarControles()
		{
			// "0" is the ID that GuardarTasa sends when the record is new.
			TxtID.Text="0";
			Cbo_Ciudad.SelectedIndex=0;
			TXT_PesoMinimo.Text="";
			TXT_PreioKilo.Text="";
			TXT_TarifaMinima.Text="";
			Cbo_Ciudad.Enabled=true;
		}

		private void CargaTasa(string idTasa)
		{
			ListItem registro=null;
			int idTasaNum;
			// Only a parsed integer is placed in the SQL text.
			if (!int.TryParse(idTasa, out idTasaNum))
			{
				BorrarControles();
				return;
			}
			// Mode 0 takes the record ID and the session's Id_Persona; the remaining arguments are
			// zero or empty.
			oPers.Sentencia="sp_FHL_SalidasEstatusFacturacionTasas 0,"+idTasaNum+","+Convert.ToInt32(Session["Id_Persona"].ToString().Trim())+",0,0,0,0,''";
			ds = oPers.BuscaInfo();
			DataBind();
			if (ds.Tables[0].Rows.Count>0)
			{
				TxtID.Text=ds.Tables[0].Rows[0]["id_FacturacionTasas"].ToString().Trim();
				string ciudad=ds.Tables[0].Rows[0]["Ciudad"].ToString().Trim();
				TXT_PesoMinimo.Text=ds.Tables[0].Rows[0]["FacT_PesoMinimo"].ToString().Trim();
				TXT_PreioKilo.Text=ds.Tables[0].Rows[0]["FacT_PrecioKilo"].ToString().Trim();
				TXT_TarifaMinima.Text=ds.Tables[0].Rows[0]["FacT_Tarifa"].ToString().Trim();
				Cbo_Ciudad.ClearSelection();
				// FindByValue returns null when the stored city is not in the list, and the
				// selection then stays cleared.
				registro=Cbo_Ciudad.Items.FindByValue(ciudad);
				if (registro != null) 
				registro.Selected=true;
				
				DdlEstatus.ClearSelection();
				registro=DdlEstatus.Items.FindByValue(ds.Tables[0].Rows[0]["Id_Estatus"].ToString().Trim());
				if (registro != null) 
				registro.Selected=true;
				
				// The city list is locked for this city. BorrarControles is what enables it again.
				if (ciudad.ToUpper()=="MIAMI-DADE")
				{
					Cbo_Ciudad.Enabled=false;
				}
			}
			else
			{
				BorrarControles();
			}
		}

		private void CargaCiudad()
		{
			oPers.Sentencia="sp_FHL_SalidasEstatusFacturacionTasas 5";
			ds= oPers.BuscaInfo();
			// The Ciudad column is both value and text, so CargaTasa matches on the city name
			// itself.
			Cbo_Ciudad.DataValueField="Ciudad";
			Cbo_Ciudad.DataTextField="Ciudad";
			Cbo_Ciudad.DataSource=ds.Tables[0];
			Cbo_Ciudad.DataBind();
		}
		
		private void GuardarTasa()
		{
			try
			{
				oPers.Servidor = Session["sservidor"].ToString();
				oPers.DataBase = Session["sBase"].ToString();
				
				// Empty or non-numeric input throws here, and the catch shows the numbers-only
				// message before anything is sent. The parsing follows the current culture.
				int idTasa=int.Parse(TxtID.Text.Trim());
				double PesoMinimo=double.Parse(TXT_PesoMinimo.Text.Trim());
				double tarifa=double.Parse(TXT_TarifaMinima.Text);
				double precio=double.Parse(TXT_PreioKilo.Text.Trim());
				string ciudad=Cbo_Ciudad.Text.Trim();
				int estatus=int.Parse(DdlEstatus.SelectedValue.ToString().Trim());
				
				// The city's quotes are doubled because the value is embedded in SQL text. The
				// status is sent as quoted text.
				oPers.Sentencia="execute sp_FHL_SalidasEstatusFacturacionTasas 1," + idTasa + ","+Convert.ToInt32(Session["Id_Persona"].ToString().Trim())+",0,"+PesoMinimo.ToString()+","+tarifa.ToString()
					+","+precio.ToString()+",'"+ciudad.Replace("'", "''")+"','"+estatus.ToString().Trim()+"'";
				
				ds=oPers.BuscaInfo();
				// An "Error" value of "0" in the first row means success. For example, a new
				// record saved with ID "0" that comes back with ID 12 is reloaded by
				// CargaTasa("12").
				if (ds.Tables[0].Rows[0]["Error"].ToString()=="0")
				{
					oPers.ShowMessage("Registro guardado",this);
					CargaTasa(ds.Tables[0].Rows[0]["ID"].ToString());
				}
				else
				{
					oPers.ShowMessage(ds.Tables[0].Rows[0]["ErrorDesc"].ToString(),this);
				}
			}
			catch
			{
				oPers.ShowMessage("No se guardo, asegure de haber colocado solo numeros",this);
			}

			
		}

		protected void imgRegresar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			Server.Transfer("FH_Fac_CatTarifaServiciosCab.aspx");
		}

		protected void imgGuarda_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			GuardarTasa();
		}
	}
}
