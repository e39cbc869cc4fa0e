/*
 * Runs SQL against a local MariaDB server as root in the named database, opening a new connection
 * for each call and disposing it when the call returns, with named parameters attached through
 * AddWithValue.
 */
using System.Data;
using MySqlConnector;

namespace Tests;

/// <summary>Reads and sets up rows in the program's databases, straight through MariaDB.</summary>
public static class Db
{
    static MySqlConnection Open(string database)
    {
        // AllowUserVariables lets statements use @variables that are not among the supplied
        // parameters.
        var cnx = new MySqlConnection($"Server=127.0.0.1;Port=3306;User ID=root;Database={database};AllowUserVariables=true");
        cnx.Open();
        return cnx;
    }

    public static object Scalar(string database, string sql, params (string Name, object Value)[] args)
    {
        using var cnx = Open(database);
        return Command(cnx, sql, args).ExecuteScalar();
    }

    public static int Execute(string database, string sql, params (string Name, object Value)[] args)
    {
        using var cnx = Open(database);
        return Command(cnx, sql, args).ExecuteNonQuery();
    }

    public static DataTable Table(string database, string sql, params (string Name, object Value)[] args)
    {
        using var cnx = Open(database);
        var table = new DataTable();
        // Load reads every row before the using declaration closes the connection.
        table.Load(Command(cnx, sql, args).ExecuteReader());
        return table;
    }

    static MySqlCommand Command(MySqlConnection cnx, string sql, (string Name, object Value)[] args)
    {
        var cmd = new MySqlCommand(sql, cnx);
        foreach (var (name, value) in args) cmd.Parameters.AddWithValue(name, value);
        return cmd;
    }
}
