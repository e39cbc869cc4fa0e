/*
 * Takes an uploaded spreadsheet, passes it to a persistence object for a bulk stock withdrawal,
 * then streams an error log named after that upload back to the browser. Page_Load points the
 * persistence object at the server and database held in session and shows the posted file name in
 * a label. The save button runs SalidaMasiva, which hands the upload, user id, entity number and
 * inventory checkbox to GuardaSalidaMasiva and then sends the log whatever the call returns. The
 * error button sends the same log on demand.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace SylaLio
{
public class FH_SalidaMasiva : System.Web.UI.Page
{
    protected HtmlForm form1;
    protected Label lbTitulo;
    protected FileUpload fuEntrada;
    protected ImageButton imgRegresa;
    protected ImageButton imgGuarda;
    protected Label lblProductos;
    protected Label lbMensaje;
    protected HyperLink hlnkArchivoProc;
    protected ImageButton imgMuestraError;
    protected CheckBox chkAfectaInventario;
    private FlexCel.Report.FlexCelReport flxlPartidas = null;
    private clsPersLorraVio oPers = new clsPersLorraVio();
    private string strSQL = "";

    protected void Page_Load(object sender, EventArgs e)
    {
		// The session keys must already exist, since calling ToString on a missing entry throws a
		// NullReferenceException.
		oPers.Servidor = Session["sServidor"].ToString();
		oPers.DataBase = Session["sBase"].ToString();

        // The flag is set to "0" only when absent, so a later value survives postbacks.
        if (Session["ErrorAlCargar"] == null)
            Session.Add("ErrorAlCargar", "0");
        if (!this.Page.IsPostBack)
        {

        }




        if (fuEntrada.HasFile && fuEntrada.FileName != null)
        {
            fuEntrada.Attributes["filename"] = fuEntrada.FileName;
            lblProductos.Text = fuEntrada.Attributes["filename"];
        }
        // With no file posted, FileName is empty, so this clears the label.
        if (fuEntrada.FileName.Trim().Length == 0)
            lblProductos.Text = fuEntrada.FileName;


    }
    protected void imgGuarda_Click(object sender, ImageClickEventArgs e)
    {
        lblProductos.Text = fuEntrada.FileName;
        if (fuEntrada.HasFile && fuEntrada.FileName != null)
        {
            fuEntrada.Attributes["filename"] = fuEntrada.FileName;
            lblProductos.Text = fuEntrada.Attributes["filename"];
        }
        

        SalidaMasiva();
    }

    protected void imgMuestraError_Click (Object sender , ImageClickEventArgs e)
    {
        MuestraLogErrores ();
    }
    private void MuestraLogErrores ()
    {
        System.IO.Stream srStream=null;
        byte[] bytesFile = new byte [10000];
        int length;

        long dataToRead;

        // The log is found only when this request carries the same file name the log was written
        // under.
        string fileName = "c:\\tmp\\log_" + fuEntrada.FileName;
        string strName = System.IO.Path.GetFileName (fileName);
        // With no log file, nothing is written and the page renders normally.
        if (!System.IO.File.Exists (fileName))
            {
            }
            else

            {
                try
                {
                    srStream=new System.IO.FileStream (fileName,System.IO.FileMode.Open,System.IO.FileAccess.Read,System.IO.FileShare.Read);
     
                    dataToRead = srStream.Length;
                  

                    this.Response.ContentType="application/vnd.ms-excel";
                    this.Response.AddHeader ("Content-Disposition","attachment; filename=" + strName);

                    // The file is sent in 10000-byte chunks, for example 25000 bytes goes out as
                    // 10000, 10000 and 5000, ending at zero. A client disconnect sets the counter
                    // to -1 to stop the loop.
                    while (dataToRead > 0)
                    {
                        if (this.Response.IsClientConnected)
                        {
                            length=srStream.Read(bytesFile,0,10000);
                            Response.OutputStream.Write(bytesFile,0,length);
                            this.Response.Flush ();
                            bytesFile = new byte [10000];
                            dataToRead = dataToRead - length;

                        }
                        else
                            dataToRead = -1;
                    }
                }
                catch (Exception exError)
                {
                    Response.Write ("Error : " + exError.Message);
                }
                finally
                {
                    if (srStream != null)
                    {
                        srStream.Close ();

                    }
                }
                // Ending the response keeps the page markup from being appended to the downloaded
                // file.
                this.Response.End ();

            }
        
        
        
    }
    private void SalidaMasiva ()
    {
        
        string strRespuesta = "";
        if (fuEntrada.HasFile)
        {

            // Entidad goes through int.Parse, so a non-numeric session value throws a
            // FormatException before the save runs.
            if (oPers.GuardaSalidaMasiva(Server.MapPath("/"),Session["Id_Persona"].ToString(),fuEntrada,this,Session["sBase"].ToString(),ref  strRespuesta,chkAfectaInventario.Checked,int.Parse(Session["Entidad"].ToString())))
			{
                MuestraLogErrores ();
                
            }
            else
            { 
                MuestraLogErrores();
            }
        }
        else
            oPers.ShowMessage ("Debe de proporcionar el archivo a procesar",this);
    }  
    

}
}
