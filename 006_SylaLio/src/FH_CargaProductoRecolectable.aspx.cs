/*
 * Handles an upload page. A save click passes the uploaded file to
 * oPers.ActualizaProductoRecolectable, along with the session's person, database and entity and
 * the inventory checkbox. Whatever that call returns, the page then tries to send back, as an
 * Excel attachment, a log in c:\tmp named after the upload. The error button can request that same
 * log again. Server and database come from session on every request.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Web;

using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data.Odbc;
using DataGridControls;


using FlexCel.Core;
using FlexCel.Report;
using FlexCel.Render;

namespace SylaLio
{
public partial class FH_CargaProductoRecolectable : System.Web.UI.Page
{
    FlexCel.Report.FlexCelReport flxlPartidas = null;
    clsPersLorraVio oPers = new clsPersLorraVio();
	 string strSQL = "";

    protected void Page_Load(object sender, EventArgs e)
    {

        
        // Copied from session on every request before any handler runs, so oPers points at the
        // session's server and database when the save handler calls it.
        oPers.Servidor = Session["sServidor"].ToString();
        oPers.DataBase = Session["sBase"].ToString();

        // Seeds the flag with "0" only when it is absent, so a value set earlier in the session is
        // kept.
        if (Session["ErrorAlCargar"] == null)
            Session.Add("ErrorAlCargar","0");

        if (!Page.IsPostBack)
        {


        }
		 
		 

       
		// The uploaded file's name is stored as a filename attribute on the upload control, and
		// the label reads it back from there.
		if (fuEntrada.HasFile && fuEntrada.FileName != null)
		{
			fuEntrada.Attributes ["filename"] = fuEntrada.FileName;
			lblProductos.Text            = fuEntrada.Attributes ["filename"].ToString();
		 }
		 
		 if (fuEntrada.FileName.Trim().Length == 0 )
			lblProductos.Text = fuEntrada.FileName;

    }

    protected void imgGuarda_Click(object sender, ImageClickEventArgs e)

    {
       lblProductos.Text = fuEntrada.FileName;

			
		if (fuEntrada.HasFile && fuEntrada.FileName != null)
		{
			fuEntrada.Attributes ["filename"] = fuEntrada.FileName;
			lblProductos.Text            = fuEntrada.Attributes ["filename"].ToString();
		 }


		 ActualizaProductoRecolectable();
    }

    protected void imgMuestraError_Click(object sender, System.Web.UI.ImageClickEventArgs e)
    {
        MuestraLogErrores();
    }

    private void MuestraLogErrores()
	{
		Stream strm = null;
		// Streaming state: chunks of 10000 bytes and a count of bytes still to send.
		byte[] buffer = new byte[10000];
		int byteSeq;
		long byteRem;

		string strBase  = "c:\\tmp";
		// The log is looked for at c:\tmp\log_ plus the upload's name. Path.GetFileName drops any
		// directory part, so an upload named C:\data\prod.xls maps to c:\tmp\log_prod.xls.
		string strRutaArchivo   = strBase + "\\log_"+Path.GetFileName(fuEntrada.FileName);
		string fileName = Path.GetFileName(strRutaArchivo);

		// Returns unless the resolved path sits directly in c:\tmp. These early returns skip
		// Response.End, so the page then renders normally.
		if (!string.Equals(Path.GetDirectoryName(Path.GetFullPath(strRutaArchivo)), Path.GetFullPath(strBase + "\\."), StringComparison.OrdinalIgnoreCase))
			return;

		if (!File.Exists(strRutaArchivo))
			return;

		try 
		{
			strm		= new FileStream(strRutaArchivo, FileMode.Open, FileAccess.Read, FileShare.Read);
			byteRem     = strm.Length;

			Response.ContentType = "application/vnd.ms-excel";
			Response.AddHeader("Content-Disposition", "attachment; filename=" + fileName); 

			// Sends the file in chunks and subtracts each read's count, so a 25000-byte log goes
			// out as 10000, 10000 and 5000. A disconnected client sets byteRem to -1, which ends
			// the loop.
			while (byteRem > 0)
				if (Response.IsClientConnected)
				{
					byteSeq = strm.Read(buffer, 0, 10000);
					Response.OutputStream.Write(buffer, 0, byteSeq);
					Response.Flush();
					buffer  = new byte[10000];
					byteRem = byteRem - byteSeq;
				}
				else
					byteRem = -1;
		}
		catch (Exception ex)
                {
			Response.Write("Error : " + ex.Message);
		}
		finally
		{
			if (strm != null)
			{
				strm.Close();
			}
		} 
		// Ends the response after the download or error text, so no page markup is appended to the
		// file.
		Response.End();
	}

	private void ActualizaProductoRecolectable()
	{
		string  strLogErrores = "";

        // Both results of the update call lead to the log download, so the boolean only picks
        // between identical branches. Without a file only a message is shown.
        if (fuEntrada.HasFile)
		      if (oPers.ActualizaProductoRecolectable(Server.MapPath("/"), Session["Id_Persona"].ToString(), fuEntrada, this, Session["sBase"].ToString(),ref strLogErrores,chkAfectaInventario.Checked,int.Parse(Session["Entidad"].ToString())))
              MuestraLogErrores();
           else
              MuestraLogErrores();
        else
           oPers.ShowMessage("Debe de proporcionar el archivo a procesar", this);


	}

     
   

}
}
