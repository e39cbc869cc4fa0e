/*
 * Wraps an incidence ID and a process ID and answers questions about that incidence through stored
 * procedures. Two query methods run against fixed databases, and terminaProceso runs against the
 * Session["sBase"] database. Each accessor re-runs its query on every call and reads the first row
 * of the last returned table. When there are no rows, accessors return "" or -1.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;


public class clsFHL_Incidencia
{
	ClsUtilities	oUtil = new ClsUtilities();
	/// <summary>
	/// oData is shared by every method, and each one sets DataBase and Sentencia before GetData.
	/// </summary>
	DataAccess		oData = new DataAccess();

	string			m_Id_Incidencia = "";
	int				m_ID_Proceso = 0;

	public clsFHL_Incidencia()
	{
	}

	public clsFHL_Incidencia(string _ID_Incidencia)
	{
		ID_Incidencia = _ID_Incidencia;
	}

	//Regresa una tabla con la info necesaria de una incidencia
	public DataSet infoIncidencia()
	{
		// A null ID is sent as an empty string, with any quotes doubled.
		string lsIncidencia = this.ID_Incidencia == null ? "" : this.ID_Incidencia;

		DataSet ds = new DataSet();
		oData.DataBase = "FH_DISTRIBUCION";
		oData.Sentencia = "EXEC sp_FHL_IncidenciaExistencia @ID_Incidencia = '" + lsIncidencia.Trim().Replace("'", "''") + "',@DevolverSet = 1";
		oData.GetData(ref ds);

		return ds;
	}

	public DataSet infoIncidenciaClienteContable()
	{
		string fsIncidencia = this.ID_Incidencia == null ? "" : this.ID_Incidencia;

		DataSet ds = new DataSet();
		oData.DataBase = "FH_ADS";
		oData.Sentencia = "EXEC sp_FHL_IncidenciaObtieneClienteContable @ID_Incidencia = '" + fsIncidencia.Trim().Replace("'", "''") + "',@DevuelveSet = 1";
		oData.GetData(ref ds);

		return ds;
	}

	public DataSet terminaProceso()
	{
		string fsIncidencia = this.ID_Incidencia == null ? "" : this.ID_Incidencia;

		DataSet ds = new DataSet();
		oData.DataBase = HttpContext.Current.Session["sBase"].ToString().Trim();
		// Needs Session sBase and ID_Persona. ID_Proceso should be set first, since it defaults to
		// 0. The detail and date are sent as -1 and the condition as 'T'.
		oData.Sentencia = "Execute Sp_FHL_ADS_ActualizaEstatusA @Id_Incidencia = '" + fsIncidencia.Trim().Replace("'", "''") + "',@Id_Proceso = " + this.ID_Proceso.ToString() + ",@Id_IncidenciaDetalle = -1,@Id_Persona = " + HttpContext.Current.Session["ID_Persona"].ToString().Trim() + ",@Fecha = -1,@Condicion = 'T'";
		oData.GetData(ref ds);

		return ds;
	}

	//Regresa el cliente contable de la incidencia de estar disponible
	public string ClaveClienteContable()
	{
		DataSet dsCliente = infoIncidenciaClienteContable();//Este metodo por si solo obtiene la incidencia

		// Only the last table of the set is read, not the first.
		if (dsCliente.Tables[dsCliente.Tables.Count - 1].Rows.Count > 0)
		{
			return dsCliente.Tables[dsCliente.Tables.Count - 1].Rows[0]["ClienteContable"].ToString().Trim();
		}
		else
		{
			return "";
		}
	}

	public int ID_PersonaEntidad()
	{
		DataSet ds = infoIncidencia();

		if (ds.Tables[ds.Tables.Count - 1].Rows.Count > 0)
		{
			// int.Parse throws on a non-integer value, while ID_ProcesoIniciado catches the same
			// case and keeps -1.
			return int.Parse(ds.Tables[ds.Tables.Count - 1].Rows[0]["ID_PersonaEntidad"].ToString().Trim());
		}
		else
		{
			return -1;
		}
	}

	/// <summary>
	///		_Regresa el proceso con el que se inicio la incidencia
	///	</summary> 
	public int ID_ProcesoIniciado()
	{
		int vProceso = -1;
		DataSet ds = infoIncidencia();

		// The try runs only when a row exists; a parse failure leaves the result at -1.
		if(ds.Tables[ds.Tables.Count - 1].Rows.Count > 0)
			try { vProceso = int.Parse(ds.Tables[ds.Tables.Count - 1].Rows[0]["ID_Proceso"].ToString().Trim()); }
			catch { }

		return vProceso;
	}

	/// <summary>
	///		_Regresa la base de datos asociada a la incidencia
	///	</summary>
	public string Pem_BaseDatos()
	{
		DataSet ds = infoIncidencia();

		if (ds.Tables[ds.Tables.Count - 1].Rows.Count > 0)
		{
			return ds.Tables[ds.Tables.Count - 1].Rows[0]["Pem_BaseDatos"].ToString().Trim();
		}
		else
		{
			return "";
		}
	}

	public string ID_Incidencia
	{
		get { return m_Id_Incidencia; }
		set { m_Id_Incidencia = value; }
	}

	public int ID_Proceso
	{
		get { return m_ID_Proceso; }
		set { m_ID_Proceso = value; }
	}
}
