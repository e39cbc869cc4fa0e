/*
 * Sends a file from the server's temp folder as a download and then removes it: Page_Load takes
 * the name from the FILENAME query value, reads the whole file into memory, deletes it from disk,
 * and writes the bytes to the response as an Excel attachment.
 */
using System;
using System.Data.Odbc;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.IO;

namespace SylaLio
{
    public class FH_DescargaArchivo : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Backslashes become forward slashes before GetFileName, so only the last name segment
            // joins the temp path; for example, "a\b.xls" gives "b.xls".
            string pathFile = Path.Combine(Path.GetTempPath(), Path.GetFileName(Request.QueryString["FILENAME"].Replace('\\', '/')));
            byte[] fileData = null;
            using (MemoryStream ms = new MemoryStream())
            {
                using (FileStream fs = System.IO.File.Open(pathFile, FileMode.Open))
                {
                    ms.SetLength(fs.Length);
                    fs.Read(ms.GetBuffer(), 0, (int)fs.Length);
                    // The bytes are copied out before the file is deleted, so the response no
                    // longer depends on the file on disk.
                    fileData = ms.ToArray();
                    fs.Close();

                    // After this delete, a second request for the same name fails in File.Open
                    // because the file is gone.
                    if (System.IO.File.Exists(pathFile))
                        System.IO.File.Delete(pathFile);
                }
            }
            Response.Clear();
            Response.AddHeader("Content-Disposition", "attachment; filename=" + Path.GetFileName(Request.QueryString["FILENAME"]));
            Response.AddHeader("Content-Length", fileData.Length.ToString());
            Response.ContentType = "application/excel";
            Response.BinaryWrite(fileData);
            Response.Flush();
            Response.Close();
        }
    }
}
