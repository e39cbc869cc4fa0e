/*
 * Runs the SQL text held in Sentencia against SQL Server, either on a connection and transaction
 * the caller owns or on a connection the class opens and closes itself. GetData(ref DataSet) first
 * rebuilds connectionString through CadenaConeccion, which gets the server, user, password and
 * catalog from FENRADEX.Seguridad.Proteccion. The parameterless SQLExecute reuses whatever
 * connectionString already holds, so it depends on that earlier call or on a value set from
 * outside. Both self-managed methods switch to DataBase before running, and Sentencia must be
 * assigned before any call.
 */
using System;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Xml.Serialization;
using FENRADEX.Seguridad;

public class DataAccess
{
    public string connectionString = "";
    private string m_Sentencia = "";
    private string m_DataBase = "FH_Renvevel";
    private bool lbo_EsDordavio = false;

    public static string urlInicioSesion = "";
    public string Token1 = "";
    public string Token2 = "";
    public string Token3 = "";
    public string Token4 = "";

    //Ejecuta una sentencia sin abrir una tabla, pero recibe el objeto de conexion del exterior con la base de datos
    public int SQLExecute(SqlConnection osqlCon, SqlTransaction oTran)
    {
        object lsc_val = null;

        // The command joins the caller's transaction, so the caller must have opened osqlCon and
        // is responsible for commit, rollback and closing.
        using (SqlCommand lsc_Command = new SqlCommand(Sentencia, osqlCon, oTran))
        {
            lsc_Command.CommandTimeout = 90000;

            lsc_Command.CommandType = System.Data.CommandType.Text;
            lsc_val = lsc_Command.ExecuteScalar();
        }

        // ExecuteScalar yields the first column of the first row, or null when the statement
        // returns no rows; Convert.ToInt32 turns that null into 0, so a result of 0 can mean
        // either no rows or a real zero.
        return Convert.ToInt32(lsc_val);
    }

    //Ejecuta una sentencia sin abrir una tabla
    public int SQLExecute()
    {
        object lsc_val = null;

        // Uses connectionString as it stands; it stays empty until GetData(ref) or a caller fills
        // it, and SqlConnection.Open fails on an empty string.
        using (SqlConnection lsc_con = new SqlConnection(connectionString))
        {
            lsc_con.Open();
            // Switches to DataBase (default "FH_Renvevel") whatever catalog the connection string
            // names.
            lsc_con.ChangeDatabase(this.DataBase);

            using (SqlCommand lsc_Command = new SqlCommand(Sentencia, lsc_con))
            {

                lsc_Command.CommandTimeout = 90000;

                lsc_Command.CommandType = System.Data.CommandType.Text;
                lsc_val = lsc_Command.ExecuteScalar();
            }
            lsc_con.Close();
        }
        return Convert.ToInt32(lsc_val);
    }

    //Abre una conexion con la base de dato, abre una tabla y escribe la informacion en un datatable
    public void GetData(ref System.Data.DataSet Info)
    {
        // Overwrites the public connectionString field, so later calls to the parameterless
        // SQLExecute reuse these credentials.
        connectionString = CadenaConeccion();
        System.Data.DataSet GlobalDSTemp = new System.Data.DataSet();

        using (SqlConnection lsc_con = new SqlConnection(connectionString))
        {
            using (SqlCommand lsc_Command = new SqlCommand(Sentencia, lsc_con))
            {
                lsc_con.Open();
                lsc_con.ChangeDatabase(this.DataBase);
                lsc_Command.CommandTimeout = 90000;
                SqlDataAdapter lsc_adp = new System.Data.SqlClient.SqlDataAdapter();

                lsc_Command.CommandType = System.Data.CommandType.Text;
                lsc_Command.CommandText = Sentencia;
                lsc_adp.SelectCommand = lsc_Command;
                lsc_adp.Fill(GlobalDSTemp);
            }
            lsc_con.Close();
        }
        
        // Info is replaced only after Fill succeeds; if the query throws, the caller's DataSet is
        // left as it was.
        Info = GlobalDSTemp;
    }

    //Cadena con los parametros para poderse conectar a los servidores
    public string CadenaConeccion()
    {
        FENRADEX.Seguridad.Proteccion oGuardian = new FENRADEX.Seguridad.Proteccion();
        oGuardian.Origen = this.DataBase;
        oGuardian.Id_Aplicacion = 6;
        String ConnectionString = "";
        oGuardian.InicioV2 = false;

        oGuardian.Valida();

        // Token1 supplies the server, Token2 the catalog, Token3 the user and Token4 the password,
        // each trimmed; in GetData(ref) the catalog named here is then switched to DataBase by
        // ChangeDatabase.
        ConnectionString = "server='" + oGuardian.Token1.Trim() + "'; user id='" + oGuardian.Token3.Trim() + "'; password='" + oGuardian.Token4.Trim() + "'; database='" + oGuardian.Token2.Trim() + "'";

        oGuardian = null; 

        return ConnectionString;
    }
    
    /// <summary>
    /// Does not open osqlCon itself: SqlDataAdapter.Fill opens a closed connection and closes it
    /// again, but when oTran is given the connection must already be open and own that transaction.
    /// No ChangeDatabase is done, so the catalog is whatever the connection already uses.
    /// </summary>
    public System.Data.DataSet GetData(System.Data.IDbConnection osqlCon, System.Data.IDbTransaction oTran)
    {
        System.Data.IDbCommand lsc_Command = new System.Data.SqlClient.SqlCommand();

        lsc_Command.CommandText = Sentencia;
        lsc_Command.CommandTimeout = 9000;
        lsc_Command.Connection = osqlCon;
        lsc_Command.Transaction = oTran;
        System.Data.IDbDataAdapter lsc_adp = new System.Data.SqlClient.SqlDataAdapter();
        lsc_adp.SelectCommand = lsc_Command;
        System.Data.DataSet GlobalDSTemp = new System.Data.DataSet();
        lsc_adp.Fill(GlobalDSTemp);
        return GlobalDSTemp;

    }

    /// <summary>
    /// Same as the overload above with no transaction attached; Fill opens and closes the
    /// connection if it is closed and leaves an open one open.
    /// </summary>
    public System.Data.DataSet GetData(System.Data.IDbConnection osqlCon)
    {
        System.Data.IDbCommand lsc_Command = new System.Data.SqlClient.SqlCommand();

        lsc_Command.CommandText = Sentencia;
        lsc_Command.CommandTimeout = 9000;
        lsc_Command.Connection = osqlCon;

        System.Data.IDbDataAdapter lsc_adp = new System.Data.SqlClient.SqlDataAdapter();
        lsc_adp.SelectCommand = lsc_Command;
        System.Data.DataSet GlobalDSTemp = new System.Data.DataSet();
        lsc_adp.Fill(GlobalDSTemp);
        return GlobalDSTemp;

    }

    public bool EsDordavio
    {
        get { return lbo_EsDordavio; }
        set { lbo_EsDordavio = value; }        
    }

    public string Sentencia
    {
        get { return m_Sentencia; }
        set { m_Sentencia = value; }
    }

    public string DataBase
    {
        get { return m_DataBase; }
        set { m_DataBase = value; }
    }
}
