using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Reflection;

/// <summary>
/// Contiene todos los métodos necesarios para realizar un trabajo de este tipo
/// </summary>
public class clsFHL_ClaseBase
{
    /// <summary>
    /// Código de resultado para generaResultado. Mensaje es un resultado con error (Error = 1) cuyo
    /// texto se muestra al usuario.
    /// </summary>
    public enum TiposDeResultado
    {
        /// <summary>
        /// generaResultado throws only for codes above zero, and only when lanzarExcepciones is
        /// set, so Mensaje = 1 acts as an error code.
        /// </summary>
        Mensaje = 1
    }

    /// <summary>
    /// Variable privada usada para almacenar la cadena de conexión a la base de datos.
    /// </summary>
    private string m_CadenaConexion = "";
    /// <summary>
    /// Variable privada usada para almacenar la base de datos sobre la cuál ejecutar los comandos solicitados.
    /// </summary>
    private string m_BaseDeDatos = "";
    /// <summary>
    /// Variable privada usada para almacenar uno o varios consultas (selects, inserts, updates, deletes. etc.)
    /// </summary>
    private string m_Sentencia = "";
    /// <summary>
    /// Variable privada usada para establecer un mensaje sobre el resultado del trabajo encomendado a ésta capa.
    /// </summary>
    private string m_MensajeDeResultado = "";
    /// <summary>
    /// Objeto de conexion
    /// </summary>
    public IDbTransaction oTran;
    /// <summary>
    /// BeginTransaction sets oConexion and oTran. GeneraSet runs on them only while
    /// transaccionIniciada is also true.
    /// </summary>
    public IDbConnection oConexion;
    /// <summary>
    /// Objeto de acceso a datos
    /// </summary>
    private DataAccess oDataAccess = new DataAccess();

    /// <summary>
    /// Método que ejecuta las sentencias en la base de datos con la finalidad de obtener un conjunto de datos.
    /// </summary>
    /// <returns>DataSet</returns>
    public DataSet GeneraSet()
    {
        DataSet DS = new DataSet();

        // With an open transaction, the statement runs on the shared connection and transaction.
        // Otherwise the by-reference GetData overload fills DS without them. Either way, Resultado
        // is replaced.
        if (transaccionIniciada && oTran != null && oConexion != null)
        {
            oDataAccess.Sentencia = Sentencia;
            oDataAccess.DataBase = BaseDeDatos;
            oDataAccess.connectionString = connectionString;
            DS = oDataAccess.GetData(oConexion, oTran);
        }
        else
        {
            oDataAccess.Sentencia = Sentencia;
            oDataAccess.DataBase = BaseDeDatos;
            oDataAccess.connectionString = connectionString;
            oDataAccess.GetData(ref DS);
        }
        Resultado = DS;
        return DS;
    }

    /// <summary>
    /// Método que cierra un enlace a la base de datos.
    /// </summary>
    /// <returns>Bool</returns>
    protected bool ConnectionClose()
    {
        bool RetVal = false;
        // Returns false and records a message when there is no open connection.
        if (oConexion != null && oConexion.State == ConnectionState.Open)
        {
            try
            {
                oConexion.Close();
            }
            catch (Exception e)
            {
                generaResultado((int)TiposDeResultado.Mensaje, e.Message);
                RetVal = false;
            }
            RetVal = true;
        }
        else
        {
            generaResultado((int)TiposDeResultado.Mensaje, "La conexción no está abierta.");
            RetVal = false;
        }

        return RetVal;
    }

    /// <summary>
    /// Método que finaliza una transacción satisfactoriamente.
    /// </summary>
    /// <returns>Bool</returns>
    protected bool Commit()
    {
        return this.EndTran(true);
    }

    /// <summary>
    /// Método que rechaza los resultados de una transacción.
    /// </summary>
    /// <returns>Bool</returns>
    protected bool Rollback()
    {
        return this.EndTran(false);
    }

    /// <summary>
    /// Método que finaliza una transacción satisfactoriamente (true) o la cancela (false).
    /// </summary>
    /// <param name="isCommit">El valor a evaluar para sabes si se envía a comit o a rollback</param>
    /// <returns>Bool</returns>
    private bool EndTran(bool isCommit)
    {
        bool RetVal = false;

        // After a commit or rollback, oTran is null, but transaccionIniciada stays true and the
        // connection stays open. Later GeneraSet calls take the non-transactional path, and a new
        // BeginTransaction is allowed.
        if ((transaccionIniciada) && (oTran != null) && (oConexion != null))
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
                RetVal = true;
            }
            catch (Exception e)
            {
                generaResultado((int)TiposDeResultado.Mensaje, e.Message);
            }
        }
        else
        {
            generaResultado((int)TiposDeResultado.Mensaje, "No se encontró ninguna transacción iniciada.");
            RetVal = false;
        }
        return RetVal;
    }

    /// <summary>
    /// Método utilizado para el inicio de una transacción
    /// </summary>
    /// <returns></returns>
    protected bool BeginTransaction()
    {
        bool regresa = false;
        // If a transaction is already open, this returns false and sets transaccionIniciada to
        // false. GeneraSet then stops using the open transaction, and EndTran refuses to end it.
        if (oTran == null)
        {
            try
            {
                // Any earlier connection is disposed first. The new one is built from
                // connectionString alone, and BaseDeDatos is not applied to it.
                if (oConexion != null)
                    oConexion.Dispose();
                oConexion = new SqlConnection(connectionString);
                oConexion.Open();
                oTran = oConexion.BeginTransaction();
                regresa = true;
            }
            catch (Exception Ex)
            {
                generaResultado((int)TiposDeResultado.Mensaje, Ex.Message);
                regresa = false;
            }
        }
        transaccionIniciada = regresa;
        return regresa;
    }

    /// <summary>
    /// Método que ejecuta un procedimiento almacenado que siempre se espera que devuelva dos valores llamados Error y ErrorDesc.
    /// </summary>
    /// <returns>Bool</returns>
    public bool ExecConResultadoStd()
    {
        bool RetVal = false;
        try
        {
            GeneraSet();

            // Stored procedures must return, as their last result set, a row with Error and
            // ErrorDesc, where Error "0" means success. With no tables or no rows, the next line
            // throws and the catch appends the exception message.
            RetVal = Resultado != null &&
                Resultado.Tables.Count > 0 &&
                Resultado.Tables[Resultado.Tables.Count - 1].Rows.Count > 0 &&
                Resultado.Tables[Resultado.Tables.Count - 1].Rows[0]["Error"].ToString() == "0";
            MensajeDeResultado = Resultado.Tables[Resultado.Tables.Count - 1].Rows[0]["ErrorDesc"].ToString().Trim();
        }
        catch (Exception e)
        {
            // With lanzarExcepciones set, generaResultado throws from inside this catch, so the
            // exception reaches the caller.
            MensajeDeResultado += e.Message;
            generaResultado((int)TiposDeResultado.Mensaje, MensajeDeResultado + e.Message);
        }
        return RetVal;
    }

    /// <summary>
    /// Método que crea una tabla con los valores de un error.
    /// </summary>
    /// <param name="Error">El valor de error</param>
    /// <param name="ErrorDesc">La descripción del error</param>
    protected void generaResultado(int Error, string ErrorDesc)
    {
        // Builds a one-row set shaped like a stored procedure's Error/ErrorDesc result and
        // replaces Resultado with it, so readers of the last table see this error. The state is
        // stored before any throw.
        DataTable DT = new DataTable();
        DT.Columns.Add("Error", typeof(System.Int32));
        DT.Columns.Add("ErrorDesc", typeof(System.String));
        DataRow DR = DT.NewRow();
        DR["Error"] = Error;
        DR["ErrorDesc"] = ErrorDesc;
        MensajeDeResultado = ErrorDesc;
        DT.Rows.Add(DR);
        DataSet DS = new DataSet();
        DS.Tables.Add(DT);
        Resultado = DS;
        if (Error > 0 && this.lanzarExcepciones)
        {
            throw new Exception(ErrorDesc);
        }
    }

    /// <summary>
    /// Método que obtiene la fecha y hora en base a la fecha del serivdor. Si el serivor no responde, retorna la fecha teneida por el cliente.
    /// </summary>
    /// <returns>DateTime</returns>
    public static DateTime ServerGetDate()
    {
        // Only reading the result is guarded. An exception from GeneraSet itself propagates, while
        // a missing row or a non-date value falls back to the local clock.
        clsFHL_ClaseBase Obj = new clsFHL_ClaseBase();
        Obj.BaseDeDatos = "FH_ADS";
        //Configurando la sentencia a ajecutar...
        Obj.Sentencia = "SELECT GETDATE() AS [GETDATE]";
        //Ejecutando el encabezado... 
        Obj.GeneraSet();
        try
        {
            return (DateTime)Obj.Resultado.Tables[Obj.Resultado.Tables.Count - 1].Rows[0]["GETDATE"];
        }
        catch
        {
            return DateTime.Now;
        }
    }

    public string obtenerBaseDeDatos()
    {
        // An ID of zero or less becomes "= NULL", which matches no row in SQL, so the catch
        // returns an empty string.
        clsFHL_ClaseBase Pem = new clsFHL_ClaseBase();
        Pem.BaseDeDatos = "FH_ADS";
        //Configurando la sentencia a ajecutar...
        Pem.Sentencia = "SELECT * FROM FHL_PersonaEntidad WHERE ID_PersonaEntidad = " + (this.ID_PersonaEntidad <= 0 ? "NULL" : this.ID_PersonaEntidad.ToString());
        //Ejecutando el encabezado... 
        Pem.GeneraSet();
        try
        {
            return Pem.Resultado.Tables[Pem.Resultado.Tables.Count - 1].Rows[0]["Pem_BaseDatos"].ToString().Trim();
        }
        catch
        {
            return "";
        }
    }

    /// <summary>
    /// Metodo que firma el comañdo sql con sus respectivos parametro y apostrofes cuando sea necesario.
    /// </summary>
    /// <param name="Parametro">Parametro que se le asignara a la cadena query</param>
    /// <param name="value">Valor de la cadena query</param>
    /// <param name="conApostrofe">si va entre apostrofes la cadena</param>
    /// <returns></returns>
    public static string ValidaParametro(string Parametro, string value, bool conApostrofe)
    {
        // Returns null for null, empty or whitespace values, so callers can skip the parameter.
        // With conApostrofe, ("@N", " O'Brien ") gives "@N = 'O''Brien'". Without it, the trimmed
        // value is inserted as is.
        if (!string.IsNullOrEmpty(value))
        {
            if (conApostrofe)
            {
                return string.IsNullOrEmpty(value.Trim()) ? null : Parametro + " = '" + value.Trim().Replace("'", "''") + "'";
            }
            return string.IsNullOrEmpty(value.Trim()) ? null : Parametro + " = " + value.Trim();
        }

        return null;
    }

    /// <summary>
    /// Same as ValidaParametro but with a trailing comma, for joining several assignments;
    /// RemoverUltimaComa strips the last comma.
    /// </summary>
    public static string validarParametro(string Parametro, string value, bool conApostrofe)
    {
        if (!string.IsNullOrEmpty(value))
        {
            if (conApostrofe)
            {
                return String.IsNullOrEmpty(value.Trim()) ? null : Parametro + " = '" + value.Trim().Replace("'", "''") + "',";
            }
            return string.IsNullOrEmpty(value.Trim()) ? null : Parametro + " = " + value.Trim() + ",";
        }

        return null;
    }

    public static string RemoverUltimaComa(string query)
    {
        // TrimEnd removes every trailing comma, so "@A = 1,@B = 2,," becomes "@A = 1,@B = 2". Null
        // or empty input gives an empty string, not null.
        if(!string.IsNullOrEmpty(query))
            return query.TrimEnd(new char[] { ',' });

        return string.Empty;
    }

    /// <summary>
    /// Método que asigana los valores de un conjunto de registros de una tabla en los atributos de ésta clase.
    /// </summary>
    /// <returns></returns>
    public bool asignaValores()
    {
        try
        {
            // Maps the first row of the last table, and returns false when there is none.
            return this.asignaValores(Resultado.Tables[Resultado.Tables.Count - 1].Rows[0]);
        }
        catch (Exception)
        {
            return false;
        }
    }

    public bool asignaValores(DataRow dr)
    {
        // Columns are matched to public instance properties by exact name. A missing property, a
        // parse failure or a type mismatch throws inside the try, and that column is skipped. The
        // method always returns true.
        foreach (DataColumn dc in dr.Table.Columns)
        {
            string PROP_NAME = dc.ColumnName;
            PropertyInfo PROP_INFO = this.GetType().GetProperty(PROP_NAME, BindingFlags.Instance | BindingFlags.Public);
            try
            {
                switch (PROP_INFO.PropertyType.FullName)
                {
                    case "System.Double":
                        // DBNull converts to an empty string, so database nulls leave numeric
                        // properties unchanged. Parsing uses the current culture.
                        if (dr[PROP_NAME] == null || dr[PROP_NAME].ToString().Length == 0)
                            break;
                        PROP_INFO.SetValue(this, Double.Parse(dr[PROP_NAME].ToString()), null);
                        break;
                    case "System.Int32":
                        if (dr[PROP_NAME] == null || dr[PROP_NAME].ToString().Length == 0)
                            break;
                        PROP_INFO.SetValue(this, Int32.Parse(dr[PROP_NAME].ToString()), null);
                        break;
                    default:
                        PROP_INFO.SetValue(this, dr[PROP_NAME], null);
                        break;
                }
            }
            catch (Exception)
            {

            }
        }

        return true;
    }

    public static byte[] ConvertiraBytes(string ruta_documento)
    {
        byte[] buffer = null;

        using (MemoryStream ms = new MemoryStream())
        {
            using (FileStream fs = File.Open(ruta_documento, FileMode.Open))
            {
                // SetLength sizes the internal buffer to the file so that GetBuffer can be filled
                // directly. ToArray then copies exactly Length bytes.
                ms.SetLength(fs.Length);
                fs.Read(ms.GetBuffer(), 0, (int)fs.Length);
                buffer = ms.ToArray();
                fs.Close();
            }
        }

        return buffer;

    }

    public static string Obten_ValueArray(string cadena, int index, char separador)
    {
        string[] array = null;

        if (!string.IsNullOrEmpty(cadena))
        {
            // An index past the last field throws IndexOutOfRangeException. For example, ("a, b
            // ,c", 1, ',') returns "b".
            array = cadena.Trim().Split(separador);

            return array[index].Trim();
        }

        return null;
    }

    public string Valida_Fecha(string Fecha, string Tipo)
    {
        // "__/__/____" is the empty mask text and counts as no date. Inicio uses 00:00 and Termino
        // uses 23:59; any other Tipo returns an empty string.
        if (Fecha.Trim() == "__/__/____")
            Fecha = "";

        if (Fecha.Trim() != "")
        {
            if (Tipo == "Inicio")
                return EvaluaFecha(Fecha, "00:00").ToString("yyyyMMdd HH:mm");
            if (Tipo == "Termino")
                return EvaluaFecha(Fecha, "23:59").ToString("yyyyMMdd HH:mm");
        }
        return "";
    }

    private DateTime EvaluaFecha(string _Fecha, string _Hora)
    {
        try
        {
            // In the format, "/" stands for the current culture's date separator, so input with
            // slashes parses only where that separator is a slash. An unparsable date returns
            // DateTime.MinValue, which Valida_Fecha formats as "00010101 00:00".
            return DateTime.ParseExact(_Fecha.Trim() + " " + _Hora.Trim(), "dd/MM/yyyy HH:mm", CultureInfo.CurrentCulture);
        }
        catch
        {
            return DateTime.MinValue;
        }
    }


    /// <summary>
    /// Cadena de conexión a la base de datos
    /// </summary>
    public string connectionString {
        get { return m_CadenaConexion; }
        set { m_CadenaConexion = value; }
    }

    /// <summary>
    /// Nombre de la base de datos a consultar
    /// </summary>
    public string BaseDeDatos {
        get { return m_BasedeDatos; }
        set { m_BasedeDatos = value; }
    }

    /// <summary>
    /// Sentencia isql (selects, inserts, updates, deletses, funciones de sistema, procedimientos almacenados, etc.) que se desean ejecutar sobre la base de datos.
    /// </summary>
    public string Sentencia {
        get { return m_Sentencia; }
        set { m_Sentencia = value; }
    }

    /// <summary>
    /// Mensajes que emite la clase o capa, dependiendo del resultado de CUD u otros eventos cargados en este mismo objeto.
    /// </summary>
    public string MensajeDeResultado {
        get { return m_MensajeDeResultado; }
        set { this.m_MensajeDeResultado = value; }
    }

    /// <summary>
    /// El conjunto de registros devuelto por el método GeneraSet.
    /// </summary>
    private DataSet m_Resultado;
    public DataSet Resultado {
        get { return m_Resultado; }
        set { m_Resultado = value; }
    }

    private string m_BasedeDatos = "";

    private string m_MensajaDeResultado = "";

    private bool m_LanzarExcepciones;
    /// <summary>
    /// Valor que indica si se lanzaran excepciones ante errores de ejecución.
    /// </summary>
    public bool lanzarExcepciones {
        get { return m_LanzarExcepciones; }
        set { m_LanzarExcepciones = value; }
    }

    private bool m_transaccionIniciada;
    public bool transaccionIniciada {
        get { return m_transaccionIniciada; }
        set { m_transaccionIniciada = value; }
    }

    private int m_ID_PersonaEntidad;
    public int ID_PersonaEntidad {
        get { return m_ID_PersonaEntidad; }
        set { m_ID_PersonaEntidad = value; }
    }

    private int m_ID_PersonaUsuario;
    public int ID_PersonaUsuario {
        get { return m_ID_PersonaUsuario; }
        set { m_ID_PersonaUsuario = value; }
    }

    private int m_Tipo;
    public int Tipo {
        get { return m_Tipo; }
        set { m_Tipo = value; }
    }

    private int m_ID_Estatus;
    public int ID_Estatus {
        get { return m_ID_Estatus; }
        set { m_ID_Estatus = value; }
    }
}
