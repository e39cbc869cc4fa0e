/*
 * Runs SQL text against a SQL Server database and keeps each outcome on the calling object.
 * clsFH_ClaseBase holds a statement in Sentencia, hands it to clsDataAccess, and stores the
 * returned DataSet in Resultado; when one of its methods catches a failure, generaResultado puts
 * an Error/ErrorDesc table there instead. After BeginTransaction opens the shared oConexion and
 * oTran, GeneraSet runs statements inside that transaction until Commit or Rollback; otherwise
 * each query opens and closes its own connection. Proteccion builds on this: Valida calls a
 * consultation procedure twice, the second time with a token from the first call, then passes four
 * returned tokens through a database function.
 */
using System;
using System.Reflection;
using System.Security.Principal;
using System.Security.Cryptography;
using System.ComponentModel.Design;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;

/// <summary>
/// Callers set Sentencia, then call GeneraSet or ExecConResultadoStd and read Resultado and
/// MensajeDeResultado; failures caught here are reported through those two properties, or thrown
/// when lanzarExcepciones is true.
/// </summary>
public class clsFH_ClaseBase
{
    /// <summary>
    /// One access object is reused for every query, and GeneraSet overwrites its Sentencia and
    /// DataBase on each call.
    /// </summary>
    clsDataAccess oDataAccess = new clsDataAccess();
    private string m_BaseDeDatos = "";
    /// <summary>
    /// The shared transaction and connection are public and set only by BeginTransaction; GeneraSet
    /// and EndTran use them only while transaccionIniciada is true.
    /// </summary>
    public IDbTransaction oTran;
    public IDbConnection oConexion;
    private string m_Sentencia;
    private string m_MensajeDeResultado = "";
    private DataSet m_Resultado = new DataSet();
    private bool m_lanzarExcepciones = false;
    private bool m_transaccionIniciada = false;
    private int m_ID_PersonaEntidad = 0;

    /// <summary>
    /// Stores the DataSet in Resultado and also returns it. Exceptions from the query are not
    /// caught here, so ExecConResultadoStd and other callers must handle them.
    /// </summary>
    protected DataSet GeneraSet()
    {
        DataSet Info = new DataSet();
        // All three checks matter: EndTran nulls oTran but leaves transaccionIniciada true and the
        // connection open, so after Commit or Rollback later queries fall to the else branch and
        // each open a fresh connection.
        if (transaccionIniciada && oTran != null && oConexion != null)
        {
            oDataAccess.Sentencia = Sentencia;
            oDataAccess.DataBase = "FH_ADS";
            Info = oDataAccess.GetData(oConexion, oTran);
        }
        else
        {
            oDataAccess.Sentencia = Sentencia;
            oDataAccess.DataBase = "FH_ADS";
            oDataAccess.GetData(ref Info);
        }
        Resultado = Info;
        return Info;
    }

    /// <summary>
    /// oConexion stays non-null after closing, so a later BeginTransaction on this object finds a
    /// connection and does not open a new one.
    /// </summary>
    protected bool ConnectionClose()
    {
        bool tmpConnectionClose = false;
        if (oConexion != null && oConexion.State == ConnectionState.Open)
        {
            try
            {
                oConexion.Close();
            }
            catch (Exception err)
            {
                generaResultado(1, err.Message);
                tmpConnectionClose = false;
            }
            tmpConnectionClose = true;
        }
        else
        {
            generaResultado(1, "La conexción no está abierta.");
            tmpConnectionClose = false;
        }
        return tmpConnectionClose;
    }
    protected bool Commit()
    {
        return EndTran(true);
    }
    protected bool Rollback()
    {
        return EndTran(false);
    }
    /// <summary>
    /// Shared by Commit and Rollback. Disposing and nulling oTran makes a second call report that
    /// no transaction exists; the connection stays open until ConnectionClose.
    /// </summary>
    private bool EndTran(bool isCommit)
    {
        bool tmpEndTran = false;
        if (transaccionIniciada && oTran != null && oConexion != null)
        {
            try
            {
                if (isCommit)
                {
                    oTran.Commit();
                }
                else
                {
                    oTran.Rollback();
                }
                oTran.Dispose();
                oTran = null;
                tmpEndTran = true;
            }
            catch (Exception err)
            {
                // On failure oTran is kept, the error goes to Resultado, and the result stays
                // false.
                generaResultado(1, err.Message);
            }
        }
        else
        {
            generaResultado(1, "No se encontró ninguna transacción iniciada.");
            tmpEndTran = false;
        }
        return tmpEndTran;
    }
    /// <summary>
    /// Opens a new connection to the server named by the ServidorADS app setting and starts a
    /// transaction on it, but only when no connection or transaction is held.
    /// </summary>
    protected bool BeginTransaction()
    {
        bool tmpBeginTransaction = false;
        if ((oTran == null) && (oConexion == null))
        {
            try
            {
                oConexion = new SqlConnection("Persist Security Info=True;User ID=app_user;Password=<password>;Initial Catalog=FH_ADS;Data Source=" + System.Configuration.ConfigurationManager.AppSettings["ServidorADS"] + ";Packet Size=4096;");
                oConexion.Open();
                oTran = oConexion.BeginTransaction();
                tmpBeginTransaction = true;
            }
            catch (Exception err)
            {
                generaResultado(1, err.Message);
                tmpBeginTransaction = false;
            }
        }
        // The flag mirrors this call's outcome, so a call that fails, or that finds an existing
        // connection, clears it and GeneraSet stops using the shared transaction.
        transaccionIniciada = tmpBeginTransaction;
        return tmpBeginTransaction;
    }
    public string BaseDeDatos
    {
        set { m_BaseDeDatos = value; }
        get { return m_BaseDeDatos; }
    }

    public string Sentencia
    {
        get { return m_Sentencia; }
        set { m_Sentencia = value; }
    }
    public string MensajeDeResultado
    {
        set { m_MensajeDeResultado = value; }
        get { return m_MensajeDeResultado; }
    }
    public DataSet Resultado
    {
        set { m_Resultado = value; }
        get { return m_Resultado; }
    }
    public bool lanzarExcepciones
    {
        set { m_lanzarExcepciones = value; }
        get { return m_lanzarExcepciones; }
    }
    public bool transaccionIniciada
    {
        set { m_transaccionIniciada = value; }
        get { return m_transaccionIniciada; }
    }
    public int ID_PersonaEntidad
    {
        get { return m_ID_PersonaEntidad; }
        set { m_ID_PersonaEntidad = value; }
    }
    /// <summary>
    /// Expects the last result table's first row to carry Error and ErrorDesc columns. Example: a
    /// last row with Error 0 and ErrorDesc " OK " returns true and sets MensajeDeResultado to "OK".
    /// </summary>
    public bool ExecConResultadoStd()
    {
        bool tmpExecConResultadoStd = false;
        try
        {
            GeneraSet();
            // The & operators evaluate every operand, so an empty result throws while indexing and
            // is handled by the catch instead of simply giving false.
            tmpExecConResultadoStd = (Resultado != null) & (Resultado.Tables.Count > 0) & (Resultado.Tables[Resultado.Tables.Count - 1].Rows.Count > 0) & (Resultado.Tables[Resultado.Tables.Count - 1].Rows[0]["Error"].ToString() == "0");
            MensajeDeResultado = Resultado.Tables[Resultado.Tables.Count - 1].Rows[0]["ErrorDesc"].ToString().Trim();
        }
        catch (Exception err)
        {
            MensajeDeResultado = MensajeDeResultado + err.Message;
            generaResultado(1, MensajeDeResultado + err.Message);
        }
        return tmpExecConResultadoStd;
    }

    /// <summary>
    /// Builds a one-row table of the same Error/ErrorDesc shape that ExecConResultadoStd reads and
    /// replaces Resultado with it. Example: generaResultado(1, "x") leaves one table holding row
    /// {1, "x"}, sets the message to "x", and throws when lanzarExcepciones is true.
    /// </summary>
    protected void generaResultado(int Error, string ErrorDesc)
    {
        DataRow dr;
        DataTable oTabla = new DataTable();
        oTabla.Columns.Add("Error", typeof(System.Int32));
        oTabla.Columns.Add("ErrorDesc", typeof(System.String));
        dr = oTabla.NewRow();
        dr["Error"] = Error;
        dr["ErrorDesc"] = ErrorDesc;
        MensajeDeResultado = ErrorDesc;
        oTabla.Rows.Add(dr);
        DataSet newRes = new DataSet();
        newRes.Tables.Add(oTabla);
        Resultado = newRes;
        if (Error > 0 && lanzarExcepciones)
        {
            throw new Exception(ErrorDesc);
        }
    }

    /// <summary>
    /// Asks the database server for its current time through a throwaway instance that has no
    /// transaction. Only reading the value is guarded; an exception from the query itself
    /// propagates, while a missing row or column falls back to the local clock.
    /// </summary>
    public static DateTime ServerGetDate()
    {
        clsFH_ClaseBase tmpClass = new clsFH_ClaseBase();
        tmpClass.BaseDeDatos = "FH_ADS";
        tmpClass.Sentencia = "SELECT GETDATE() AS [GETDATE]";
        tmpClass.GeneraSet();
        try
        {
            return (DateTime)tmpClass.Resultado.Tables[tmpClass.Resultado.Tables.Count - 1].Rows[0]["GETDATE"];
        }
        catch
        {
            return DateTime.Now;
        }
    }

    /// <summary>
    /// Looks up the Pem_BaseDatos column for this object's ID_PersonaEntidad. Example: id 15
    /// queries "WHERE ID_PersonaEntidad = 15"; an id of 0 or less compares with NULL, which matches
    /// no row under SQL Server's default ANSI_NULLS setting, so indexing fails and "" is returned.
    /// </summary>
    public string obtenerBaseDeDatos()
    {
        clsFH_ClaseBase tmpClass = new clsFH_ClaseBase();
        tmpClass.BaseDeDatos = "FH_ADS";
        tmpClass.Sentencia = "SELECT * FROM FHL_PersonaEntidad WHERE ID_PersonaEntidad = " + (ID_PersonaEntidad <= 0 ? "NULL" : ID_PersonaEntidad.ToString());
        tmpClass.GeneraSet();
        try
        {
            return tmpClass.Resultado.Tables[tmpClass.Resultado.Tables.Count - 1].Rows[0]["Pem_BaseDatos"].ToString().Trim();
        }
        catch
        {
            return "";
        }
    }
    /// <summary>
    /// Builds a "name = value" condition from a trimmed value, or null for a null, empty or blank
    /// value. Example: ("Codigo", " abc ", true) gives "Codigo = 'abc'"; with false it gives
    /// "Codigo = abc".
    /// </summary>
    public static string ValidaParametro(string Parametro, string value, bool conApostrofe)
    {
        if (String.IsNullOrEmpty(value)) return null;
        if (conApostrofe) return (String.IsNullOrEmpty(value.Trim()) ? null : Parametro + " = '" + value.Trim() + "'");
        else return (String.IsNullOrEmpty(value.Trim()) ? null : Parametro + " = " + value.Trim());
    }
    #region "Data Management"
    /// <summary>
    /// Este método asigna los valores de la primer fila del resultado a las propiedades del objeto.
    /// </summary>
    /// <returns></returns>
    public bool asignaValores()
    {
        // A missing table or row lands in the catch and returns false.
        try { return asignaValores(this.Resultado.Tables[Resultado.Tables.Count - 1].Rows[0]); } catch (Exception) { return false; }
    }
    /// <summary>
    /// Copies each column into the public instance property with exactly the same name; the lookup
    /// is case-sensitive. A column with no matching property throws inside the try and is skipped,
    /// and the method returns true whatever is skipped.
    /// </summary>
    public bool asignaValores(DataRow dr)
    {
        bool tmpAssign = true;
        foreach (DataColumn dc in dr.Table.Columns)
        {
            string nombre = dc.ColumnName;
            PropertyInfo info = this.GetType().GetProperty(nombre, BindingFlags.Instance | BindingFlags.Public);
            try
            {
                // Double and Int32 properties are parsed from text, so DBNull or an empty value
                // leaves them unchanged. Example: column value 42 becomes int.Parse("42"). Other
                // types get the raw value, and a type mismatch is swallowed by the catch.
                switch (info.PropertyType.FullName)
                {
                    case "System.Double":
                        if ((dr[nombre] != null && dr[nombre].ToString().Length > 0))
                        {
                            info.SetValue(this, double.Parse(dr[nombre].ToString()), null);
                        }
                        break;
                    case "System.Int32":
                        if (dr[nombre] != null && dr[nombre].ToString().Length > 0)
                        {
                            info.SetValue((this), int.Parse(dr[nombre].ToString()), null);
                        }
                        break;
                    default:
                        info.SetValue((this), dr[nombre], null);
                        break;
                }
            }
            catch (Exception) { }
        }
        return tmpAssign;
    }
    #endregion
}


/// <summary>
/// Each overload either opens its own connection to FH_ADS and switches to DataBase, or runs on a
/// connection and transaction the caller supplies.
/// </summary>
class clsDataAccess
{
    /// <summary>
    /// Built once per instance from the ServidorADS app setting when the object is constructed.
    /// </summary>
    String connectionString = "Data Source=" + System.Configuration.ConfigurationManager.AppSettings["ServidorADS"] + ";initial catalog=FH_ADS;User id=app_user;password=<password>";
    public clsDataAccess()
    {
    }
    /// <summary>
    /// Returns the first column of the first row as an int; an empty result gives null, which
    /// Convert.ToInt32 turns into 0.
    /// </summary>
    public int SQLExecute(SqlConnection osqlCon, SqlTransaction oTran)
    {
        object tmpReturnVal = null;
        using (SqlCommand cmdSQLExec = new SqlCommand(Sentencia, osqlCon, oTran))
        {
            // CommandTimeout is in seconds, so 90000 allows up to 25 hours.
            cmdSQLExec.CommandTimeout = 90000;
            cmdSQLExec.CommandType = CommandType.Text;
            tmpReturnVal = cmdSQLExec.ExecuteScalar();
        }

        return Convert.ToInt32(tmpReturnVal);
    }
    public int SQLExecute()
    {
        object tmpReturnVal = null;
        using (SqlConnection sqlCon = new SqlConnection(connectionString))
        {
            sqlCon.Open();
            // Moves from the connection string's initial catalog to the database named by DataBase
            // before running the statement.
            sqlCon.ChangeDatabase(DataBase);
            using (SqlCommand cmdSQLExec = new SqlCommand(Sentencia, sqlCon))
            {
                cmdSQLExec.CommandTimeout = 90000;
                cmdSQLExec.CommandType = CommandType.Text;
                tmpReturnVal = cmdSQLExec.ExecuteScalar();
            }
            sqlCon.Close();
        }
        return Convert.ToInt32(tmpReturnVal);
    }
    private string m_Sentencia = "";
    string m_DataBase = "FH_ADS";
    /// <summary>
    /// Fills a new DataSet and assigns it to the caller's Info, discarding whatever Info held
    /// before.
    /// </summary>
    public void GetData(ref DataSet Info)
    {
        DataSet dsResult = new DataSet();
        // Debug.Print only writes in builds where DEBUG is defined.
        Debug.Print(Sentencia);

        using (SqlConnection myConnection = new SqlConnection(connectionString))
        {

            using (SqlCommand myCommand = new SqlCommand(Sentencia, myConnection))
            {
                myConnection.Open();
                myConnection.ChangeDatabase(DataBase);
                myCommand.CommandTimeout = 90000;
                SqlDataAdapter myDA = new SqlDataAdapter();

                myCommand.CommandType = CommandType.Text;
                myCommand.CommandText = Sentencia;

                myDA.SelectCommand = myCommand;
                // Fill adds one table for each result set the statement returns, so callers read
                // the last table to get the final result.
                myDA.Fill(dsResult);
            }
            myConnection.Close();
        }

        Info = dsResult;
    }

    private bool lbo_EsDocufy = false;
    public bool EsDocufy
    {
        get { return lbo_EsDocufy; }
        set
        {
            lbo_EsDocufy = value;
        }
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

    /// <summary>
    /// Runs on the caller's connection and leaves it and the transaction open. The command must
    /// carry the transaction, because SqlClient rejects commands on a connection that has a pending
    /// local transaction.
    /// </summary>
    public DataSet GetData(IDbConnection osqlCon, IDbTransaction oTran)
    {
        IDbCommand oComm = new SqlCommand();
        oComm.CommandText = Sentencia;
        // 9000 seconds is 2.5 hours.
        oComm.CommandTimeout = 9000;
        oComm.Connection = osqlCon;
        oComm.Transaction = oTran;

        IDbDataAdapter oDA = new SqlDataAdapter();
        oDA.SelectCommand = oComm;

        DataSet oDS = new DataSet();
        oDA.Fill(oDS);

        return oDS;
    }

    public DataSet GetData(IDbConnection osqlCon)
    {
        IDbCommand oComm = new SqlCommand();
        oComm.CommandText = Sentencia;
        oComm.CommandTimeout = 9000;
        oComm.Connection = osqlCon;

        IDbDataAdapter oDA = new SqlDataAdapter();
        oDA.SelectCommand = oComm;

        DataSet oDS = new DataSet();
        oDA.Fill(oDS);

        return oDS;
    }

    public static string urlInicioSesion = "";
}


namespace FENRADEX.Seguridad
{
    /// <summary>
    /// Valida fills Token1 to Token4 from the consultation procedure's output after passing each
    /// one through fn_FHL_TokenOut; when the first call returns no rows, Token1 is set to
    /// "Operacion invalida".
    /// </summary>
    public class Proteccion : clsFH_ClaseBase
    {
        string m_Token1 = "";
        string m_Token2 = "";
        string m_Token3 = "";
        string m_Token4 = "";
        /// <summary>
        /// Valida rewrites this into a quoted SQL literal and leaves it that way, so calling Valida
        /// a second time quotes it again.
        /// </summary>
        string m_Origen = "FH_GESTION";
        int m_ID_Aplicacion = 0;
        int m_Id_PersonaEntidad = 0;
        Boolean m_InicioV2 = false;
        public void Valida()
        {
            Sentencia = "exec[sp_FHL_Aplicacion_Consulta]";
            string tmpPersonaEntidad = "0";
            BaseDeDatos = Origen;
            DataSet tmpDataSet = new DataSet();
            tmpDataSet = GeneraSet();
            if (tmpDataSet.Tables[0].Rows.Count > 0)
            {
                // Example: "FH_GESTION" becomes "'FH_GESTION'"; an empty value becomes null;
                // embedded apostrophes are doubled.
                if (Origen.Trim().Length == 0) Origen = "null"; else Origen = "'" + Origen.Replace("'", "''") + "'";
                {
                    int _ = Id_PersonaEntidad;

                    if (Id_PersonaEntidad == 0) tmpPersonaEntidad = "null"; else tmpPersonaEntidad = ID_PersonaEntidad.ToString();

                    // Example: Id_Aplicacion 3, person null, Origen "'FH_GESTION'" and InicioV2
                    // false give "exec [sp_FHL_Aplicacion_Consulta]
                    // @ID_Aplicacion=3,@ID_PersonaEntidad=null,@TokenIn='…',@Pem_BaseDatos='FH_GESTION',@InicioV2=0".
                    Sentencia = "exec [sp_FHL_Aplicacion_Consulta] @ID_Aplicacion=" + Id_Aplicacion + ",@ID_PersonaEntidad=" + tmpPersonaEntidad + ",@TokenIn='" + tmpDataSet.Tables[0].Rows[0]["TokenOut1"].ToString().Replace("'", "''") + "',@Pem_BaseDatos=" + Origen + ",@InicioV2=";
                    if (InicioV2) Sentencia += "1"; else Sentencia += "0";
                    tmpDataSet = GeneraSet();
                    // The second call must return at least one row; otherwise indexing Rows[0]
                    // throws out of Valida.
                    Token1 = tmpDataSet.Tables[0].Rows[0]["TokenOut1"].ToString();
                    Token2 = tmpDataSet.Tables[0].Rows[0]["TokenOut2"].ToString();
                    Token3 = tmpDataSet.Tables[0].Rows[0]["TokenOut3"].ToString();
                    Token4 = tmpDataSet.Tables[0].Rows[0]["TokenOut4"].ToString();
                    // Each token is replaced by the function's scalar result, trimmed; if no row
                    // comes back the token keeps the raw value from the procedure.
                    Sentencia = "select dbo.fn_FHL_TokenOut('" + Token1.Replace("'", "''") + "', 2, 1)";
                    tmpDataSet = GeneraSet();
                    if (tmpDataSet.Tables[0].Rows.Count > 0)
                    {
                        Token1 = tmpDataSet.Tables[0].Rows[0][0].ToString().Trim();
                    }
                    Sentencia = "select dbo.fn_FHL_TokenOut('" + Token2.Replace("'", "''") + "', 2, 1)";
                    tmpDataSet = GeneraSet();
                    if (tmpDataSet.Tables[0].Rows.Count > 0)
                    {
                        Token2 = tmpDataSet.Tables[0].Rows[0][0].ToString().Trim();
                    }
                    Sentencia = "select dbo.fn_FHL_TokenOut('" + Token3.Replace("'", "''") + "', 2, 1)";
                    tmpDataSet = GeneraSet();
                    if (tmpDataSet.Tables[0].Rows.Count > 0)
                    {
                        Token3 = tmpDataSet.Tables[0].Rows[0][0].ToString().Trim();
                    }
                    Sentencia = "select dbo.fn_FHL_TokenOut('" + Token4.Replace("'", "''") + "', 2, 1)";
                    tmpDataSet = GeneraSet();
                    if (tmpDataSet.Tables[0].Rows.Count > 0)
                    {
                        Token4 = tmpDataSet.Tables[0].Rows[0][0].ToString().Trim();
                    }
                }
            }
            else
            {
                Token1 = "Operacion invalida";
            }
        }
        public string Origen
        {
            get { return m_Origen; }
            set { m_Origen = value; }
        }
        public int Id_Aplicacion
        {
            get { return m_ID_Aplicacion; }
            set { m_ID_Aplicacion = value; }
        }
        /// <summary>
        /// This property differs from the base ID_PersonaEntidad only by case, and each has its own
        /// field, so asignaValores fills one or the other depending on the exact column name.
        /// </summary>
        public int Id_PersonaEntidad
        {
            get { return m_Id_PersonaEntidad; }
            set { m_Id_PersonaEntidad = value; }
        }


        public string Token1
        {
            get { return m_Token1; }
            set { m_Token1 = value; }
        }

        public string Token2
        {
            get { return m_Token2; }
            set { m_Token2 = value; }
        }

        public string Token3
        {
            get { return m_Token3; }
            set { m_Token3 = value; }
        }

        public string Token4
        {
            get { return m_Token4; }
            set { m_Token4 = value; }
        }
        public Boolean InicioV2
        {
            get { return m_InicioV2; }
            set { m_InicioV2 = value; }
        }

    }
}
