/*
 * Runs two stored procedures against the FHL catalog on a server named per call. Each method
 * builds its own SQL Server connection from that name plus a user and password read from
 * AppSettings, then binds its arguments as typed parameters. WishList returns the procedure's
 * result sets, and ReorderWishList runs its procedure without reading results.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;


public class ReorderClass
{

    public ReorderClass()
    {
    }
    #region  WishList
     public DataSet WishList(int id_manifiesto,string Servidor ) 
    {
        string  vquery = "execute fhl..sp_webManifiestoObtieneAsignados @id_manifiesto";

            DataSet dsSel;
        dsSel = new DataSet();

        // A null Servidor throws at Trim before any database work.
        SqlConnection conn = new SqlConnection("Data Source=" + Servidor.Trim() + ";Initial Catalog=FHL;Persist Security Info=True;User ID=" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + ";Password=" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"]);
        SqlCommand cmd = new SqlCommand(vquery, conn);
        SqlDataAdapter da = new SqlDataAdapter(cmd);


        cmd.Parameters.Add("@id_manifiesto", SqlDbType.Int).Value = id_manifiesto;
    

        
        // Fill opens and closes a closed connection itself, so no Open is needed; each result set
        // becomes one table in dsSel.
        da.Fill(dsSel);

        return dsSel;
    }
    #endregion
    
    #region Reorder
    public void ReorderWishList(string razonsocial, string odi_referencia,string odi_zonacliente, string calle, int consecutivo, string servidor , string id_manifiesto)
    {
        string  query = "execute fhl..sp_webManifiestoQuitaDet @id_manifiesto,@odi_referencia,@consecutivo";

        SqlConnection conn = new SqlConnection("Data Source=" + servidor.Trim() + ";Initial Catalog=FHL;Persist Security Info=True;User ID=" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + ";Password=" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"]);
        SqlCommand cmd = new SqlCommand(query, conn);
        SqlDataAdapter da = new SqlDataAdapter(cmd);

        cmd.Parameters.Add("@id_manifiesto", SqlDbType.VarChar).Value = id_manifiesto;
        // The string is converted to int only at execution, so non-numeric text throws at
        // ExecuteNonQuery.
        cmd.Parameters.Add("@odi_referencia", SqlDbType.Int).Value = odi_referencia;
        cmd.Parameters.Add("@consecutivo", SqlDbType.Int).Value = consecutivo;

        // The using block closes the connection even when ExecuteNonQuery throws.
        using (conn)
        {
            conn.Open();
            cmd.ExecuteNonQuery();
        }
    }
    #endregion

    private int m_IdManifiesto;

    /// <summary>
    /// Neither method reads this property; callers keep the manifest id here on their own.
    /// </summary>
    public int IdManifiesto
    {
        get { return m_IdManifiesto; }
        set { m_IdManifiesto = value; }
    }

}
