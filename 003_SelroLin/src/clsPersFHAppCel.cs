/*
 * Runs the SQL text held in Sentencia against SQL Server. It does so either as a query that fills
 * a DataSet or as a non-query that returns the affected row count. It uses the caller's connection
 * and transaction, or a connection of its own built from Servidor, DataBase and two appSettings
 * entries.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace SelroLin
{
	/// <summary>
	/// Acceso a datos de TerminaServicio. Con coneccion usa la del llamador; sin ella abre una
	/// propia a Servidor/DataBase. Ejecuta no lanza excepciones: devuelve 0 y deja el mensaje en ErrorTerminoServicio.
	/// </summary>
	public class clsPersFHAppCel
	{
		private string m_Servidor = "";
		private string m_DataBase = "";
		private string m_Sentencia = "";
		private string m_ErrorTerminoServicio = "";

		public DataSet BuscaInfo(IDbConnection oCon, IDbTransaction oTran)
		{
			IDbCommand oCommand = new SqlCommand();
			oCommand.CommandText = Sentencia;
			oCommand.Connection = oCon;
			oCommand.Transaction = oTran;
			// CommandTimeout is in seconds, so 5400 lets a query run for up to ninety minutes.
			oCommand.CommandTimeout = 5400;
			IDbDataAdapter myDAta = new SqlDataAdapter();
			myDAta.SelectCommand = oCommand;
			DataSet myDS = new DataSet();
			myDAta.Fill(myDS);
			return myDS;
		}

		public DataSet BuscaInfo()
		{
			using (IDbConnection oCon = new SqlConnection(Cadena()))
			{
				// The connection is passed in closed. SqlDataAdapter.Fill opens it for the fill
				// and closes it again, and the using block then disposes it.
				return BuscaInfo(oCon, null);
			}
		}

		public int Ejecuta(IDbConnection oCon, IDbTransaction oTran)
		{
			IDbCommand oCommand = new SqlCommand();
			oCommand.CommandText = Sentencia;
			oCommand.Connection = oCon;
			oCommand.Transaction = oTran;
			oCommand.CommandTimeout = 15000;
			// The message is cleared before each run, so any text left here belongs to the latest
			// call.
			ErrorTerminoServicio = "";
			try
			{
				return oCommand.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				ErrorTerminoServicio = ex.Message;
				return 0;
			}
		}

		public int Ejecuta()
		{
			using (IDbConnection oCon = new SqlConnection(Cadena()))
			{
				// Unlike BuscaInfo, this overload opens the connection itself, because
				// ExecuteNonQuery needs an open connection.
				oCon.Open();
				return Ejecuta(oCon, null);
			}
		}

		private string Cadena()
		{
			return "server='" + Servidor + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + DataBase + "'";
		}

		public string Servidor
		{
			get{return m_Servidor;}
			set{m_Servidor=value;}
		}
		public string DataBase
		{
			get{return m_DataBase;}
			set{m_DataBase=value;}
		}
		public string Sentencia
		{
			get{return m_Sentencia;}
			set{m_Sentencia=value;}
		}
		public string ErrorTerminoServicio
		{
			get{return m_ErrorTerminoServicio;}
			set{m_ErrorTerminoServicio=value;}
		}
	}
}
