/*
 * Prints or exports distribution orders for the tickets listed in Session["Tickets"], a
 * comma-separated string whose last character is dropped before splitting. The first load fills
 * cboImpresora with a placeholder, a PDF option and, for some client addresses, printers read from
 * a table. Choosing an option changes which text boxes can be edited. imgImprime_Click first
 * generates a QR acknowledgement for each ticket through generaAcuse, then hands the tickets,
 * report, target and format to clsImpresion. Printing to a device shows a message, while a file
 * target lists one download link per ticket in grdArchivos.
 */
using System;
using System.IO;
using System.Threading;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;

using SC = System.Configuration.ConfigurationSettings;
using CrystalDecisions.Shared;
using CrystalDecisions.CrystalReports.Engine;


namespace SylaLio
{
    public class FH_Impresion : System.Web.UI.Page
    {
        protected HtmlForm frmImprime;
        protected ScriptManager ScriptManager1;
        protected UpdatePanel UpdatePanel1;
        protected Panel panelUpdateProgress;
        protected UpdateProgress UpdateProg1;
        protected AjaxControlToolkit.ModalPopupExtender ModalProgress;
        protected Label lblTitImpresion;
        protected Label lblImpresora;
        protected DropDownList cboImpresora;
        protected Label lblCopias;
        protected TextBox txtCopias;
        protected Label lblArchivo;
        protected TextBox txtArchivo;
        protected CheckBox chkMostrarDetalle;
        protected ImageButton imgImprime;
        protected Label lblSubTit;
        protected DataGrid grdArchivos;

        clsPersLorraVio oPers = new clsPersLorraVio();
        clsImpresion oImpresion = new clsImpresion();
        /// <summary>
        /// The format and extension are page fields that reset on each request, so every handler
        /// that needs them sets them again from the selected option.
        /// </summary>
        private CrystalDecisions.Shared.ExportFormatType TipodeArchivo = CrystalDecisions.Shared.ExportFormatType.NoFormat;
        string ExtensionArchivo = ".pdf";
        string NombreReporte = "";
        DataTable dtArchivos = new DataTable("Archivos");

        string PARAMETER_FIELD_NAME = "";
        protected void Page_Load(object sender, EventArgs e)
        {


            string ip = "";
            ip = Request.UserHostAddress;
            oPers.Servidor = Session["sservidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString();

            // The detail checkbox is shown only when the session database has one specific name.
            chkMostrarDetalle.Visible = Session["sBase"].ToString() == "FH_PRIVANEX";

            if (!(this.Page.IsPostBack))
            {
                // The placeholder row uses the value "-1" and the PDF row uses "_ArchivoPDF". The
                // printer table is added only when the client address contains the prefix checked
                // below or is the loopback address.
                oPers.Sentencia = "select 'Selecciona opcion' as imp_descripcion,'-1'  as imp_direccion";
                oPers.Sentencia += " union";
                oPers.Sentencia += " select 'Archivo PDF' as imp_descripcion,'_ArchivoPDF' as imp_direccion";
                if (ip.IndexOf("10.10.4.")>=0 || ip == "127.0.0.1")
                {
                    oPers.Sentencia += " union";
                    oPers.Sentencia += " select ltrim(rtrim(imp_descripcion)) , ltrim(rtrim(imp_direccion)) from fh_Gestion..fh_impresora";
                }
                
                DataSet dsIP = oPers.BuscaInfo();
                cboImpresora.DataTextField = "imp_descripcion";
                cboImpresora.DataValueField = "imp_direccion";
                cboImpresora.DataSource = dsIP;
                cboImpresora.DataBind();
                // Selecting by value rather than by position keeps the placeholder chosen whatever
                // order the union returns its rows in.
                cboImpresora.ClearSelection();
                cboImpresora.Items.FindByValue("-1").Selected = true;
            }

            // Session["impresionOk"] acts as a one-time flag. When it mentions "Archivo", link
            // rows are built for lists with more than one ticket, and the flag is then removed so
            // this runs only once.
            if (Session["impresionOk"] != null)
            {
                if (Session["impresionOk"].ToString().Trim().IndexOf("Archivo")>=0)
                {
                    // Drops the final character and splits on commas, e.g. "101,102," becomes
                    // "101,102" and yields two tickets.
                    string test = Session["Tickets"].ToString().Substring(0, Session["Tickets"].ToString().Trim().Length - 1);
                    string[] Tickets = test.Split(',');
                    if (Tickets.Length > 1) {
                        CreaDataTable();

                        foreach (string iTicket in Tickets)
                        {
                            DataRow newRow = dtArchivos.NewRow();

                            newRow["Ticket"] = iTicket;
                            newRow["Archivo"] = "<a href='OrdenDistribucion" + iTicket + ".pdf' target='_blank'><img src='images/clonar.GIF' tooltip='Descargar' border='0'></a>";
                            dtArchivos.Rows.Add(newRow);

                        } //fin: foreach
                    }
                    Session.Remove("impresionOk");

                }
            }
        }//fin Pageload

        protected void cboImpresora_SelectedIndexChanged(object sender, EventArgs e)
        {
            string test = Session["Tickets"].ToString().Substring(0, Session["Tickets"].ToString().Trim().Length - 1);
            string[] Tickets = test.Split(',');

            // Only the two file options set a format. A printer value or "-1" leaves the defaults,
            // NoFormat and ".pdf".
            switch (cboImpresora.SelectedValue)
            {
                case "_ArchivoPDF":
                    ExtensionArchivo = ".pdf";
                    TipodeArchivo = CrystalDecisions.Shared.ExportFormatType.PortableDocFormat;
                    break;
                case "__Archivo_Excel":
                    ExtensionArchivo = ".xls";
                    TipodeArchivo = CrystalDecisions.Shared.ExportFormatType.Excel;
                    break;

            } //fin: switch

            // Text returns the selected value, where "Archivo" sits at index 1 in "_ArchivoPDF"
            // and at index 2 in "__Archivo_Excel", so > 0 matches both file options. With a single
            // ticket the file name can be typed; with several it stays locked. Copies are locked
            // for every file target.
            if (cboImpresora.Text.IndexOf("Archivo") > 0)
            {
                if (Tickets.Length == 1)
                {
                    txtCopias.ReadOnly = true;
                    txtArchivo.ReadOnly = false;
                }
                else
                {
                    txtCopias.ReadOnly = true;
                    txtArchivo.ReadOnly = true;
                }
            }
            else
            {
                txtCopias.ReadOnly = false;
                txtArchivo.ReadOnly = true;
                txtArchivo.Text = "";
            }

        }//fin: cboImpresora_SelectedIndexChanged

        protected void imgImprime_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            System.Threading.Thread.Sleep(500);
            string test = Session["Tickets"].ToString().Substring(0, Session["Tickets"].ToString().Trim().Length - 1);

            string[] Tickets = test.Split(',');

            // Copies are checked even for file targets, where the box is read-only.
            if (oPers.IsNumeric(txtCopias.Text) == false)
            {
                oPers.ShowMessage("El numero de copias no es correcto", this);
            }
            else
            {
                switch (cboImpresora.SelectedValue)
                {
                    case "_ArchivoPDF":
                        ExtensionArchivo = ".pdf";
                        TipodeArchivo = CrystalDecisions.Shared.ExportFormatType.PortableDocFormat;
                        break;
                    case "__Archivo_Excel":
                        ExtensionArchivo = ".xls";
                        TipodeArchivo = CrystalDecisions.Shared.ExportFormatType.Excel;
                        break;

                } //fin: switch
                oImpresion.BasedeDatos = Session["sBase"].ToString();
                oImpresion.Servidor = Session["sServidor"].ToString();
                // Passes the whole ticket list, minus its last character, as one string.
                oImpresion.Tickets = Session["Tickets"].ToString().Substring(0, Session["Tickets"].ToString().Trim().Length - 1);
                // A QR acknowledgement is produced for every ticket before the report is printed.
                foreach (string iTicket in Tickets)
                {

                    generaAcuse(iTicket);
                }

                // NombreArchivo is set only when a name was typed, with the chosen extension
                // appended.
                if (txtArchivo.Text.Trim().Length > 0)
                    oImpresion.NombreArchivo = txtArchivo.Text.Trim() + ExtensionArchivo;

                oImpresion.Reporte = "nva_ordendistribucion.rpt";
                oImpresion.Impresora = cboImpresora.SelectedItem.Value;
                oImpresion.TipoArchivo = TipodeArchivo;
                // Files go to the impresion folder under the page's directory, which is where the
                // download links built below point.
                oImpresion.CarpetaDestinoArchivo = MapPath("") + "\\impresion\\";
                oImpresion.Extension = ExtensionArchivo;
                bool impresionOk = oImpresion.ImprimeOrdenDistribucion(chkMostrarDetalle.Checked);

                // The result splits three ways. Success on a device target shows a message,
                // success on a file target lists one link per ticket, and anything else reports
                // failure.
                if (impresionOk && cboImpresora.SelectedItem.Value.IndexOf("Archivo") == -1)
                {
                    oPers.ShowMessage("Impresion realizada exitosamente", this);
                }
                else if (impresionOk && cboImpresora.SelectedItem.Value.IndexOf("Archivo") > 0)
                {
                    CreaDataTable();

                    foreach (string iTicket in Tickets)
                    {
                        DataRow newRow = dtArchivos.NewRow();

                        newRow["Ticket"] = iTicket;
                        newRow["Archivo"] = "<a href='impresion/OrdenDistribucion" + iTicket + ".pdf' target='_blank'><img src='images/clonar.GIF' tooltip='Descargar' border='0'></a>";
                        dtArchivos.Rows.Add(newRow);

                    } //fin: foreach
                    grdArchivos.DataSource = dtArchivos;
                    grdArchivos.DataBind();

                }
                else
                {
                    oPers.ShowMessage("Impresion no realizada", this);
                }
            } //fin: if

        }//fin: imgImprime_Click

        /// <summary>
        /// Runs clsFHL_QR_Code for one ticket. Only when generation succeeds and the ticket parses
        /// as a long does it store the QR output path on that incident's distribution order.
        /// </summary>
        private void generaAcuse(string _ID_Incidencia) {
            clsFHL_QR_Code oQr = new clsFHL_QR_Code(_ID_Incidencia);
            long idIncidencia;
            if (oQr.QRGeneraAcuce() && long.TryParse(_ID_Incidencia.Trim(), out idIncidencia)) { 
                //actualizar ordendistribucion
                oPers.DataBase = Session["sBase"].ToString();
                // The id goes in as a parsed number, and the path has its single quotes doubled so
                // it stays one SQL string literal.
                oPers.Sentencia = "update FHL..ordendistribucion set Osa_QrCode='" + oQr.RutaSalidaQR.Trim().Replace("'", "''") + "' where id_incidencia=" + idIncidencia.ToString();
                oPers.BuscaInfo();
            }
        }

        /// <summary>
        /// Clears rows and columns before adding the two string columns, so calling it repeatedly
        /// never duplicates Ticket or Archivo.
        /// </summary>
        private void CreaDataTable()
        {
            dtArchivos.Clear();
            dtArchivos.Columns.Clear();

            DataColumn noColumn = new DataColumn();
            noColumn.ColumnName = "Ticket";
            noColumn.DataType = System.Type.GetType("System.String");
            dtArchivos.Columns.Add(noColumn);

            noColumn = new DataColumn();
            noColumn.ColumnName = "Archivo";
            noColumn.DataType = System.Type.GetType("System.String");
            dtArchivos.Columns.Add(noColumn);


        } //fin: CreaDataTable

        /// <summary>
        /// Reads the whole file into memory, deletes it from disk, then sends the bytes as a PDF
        /// attachment and ends the response. A missing file makes File.Open throw.
        /// </summary>
        private void DescarArchivoGenerado(String Archivo)
        {
            byte[] downloadedFile = null;
            System.IO.FileInfo fi = new System.IO.FileInfo(Archivo);
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                using (System.IO.FileStream fs = System.IO.File.Open(Archivo, System.IO.FileMode.Open))
                {
                    ms.SetLength(fs.Length);
                    // A single Read call fills a buffer sized to the file length, and the (int)
                    // cast limits this to files under 2 GB.
                    fs.Read(ms.GetBuffer(), 0, (int)fs.Length);
                    downloadedFile = ms.ToArray();
                    fs.Close();
                    if (System.IO.File.Exists(Archivo))
                        System.IO.File.Delete(Archivo);
                }

            }
            Response.Clear();
            Response.AddHeader("Content-Disposition", "attachment; filename=" + fi.Name);
            Response.AddHeader("Content-Length", downloadedFile.Length.ToString());
            Response.ContentType = "application/pdf";
            Response.BinaryWrite(downloadedFile);
            Response.End();
        }
        
    }
}
