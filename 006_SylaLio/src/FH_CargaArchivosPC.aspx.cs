/*
 * Takes a pedidos file and a cajas file from the user, saves both under c:\tmp and loads them into
 * the database through clsPersLorraVio over one connection and transaction. Page_Load points the
 * helper at the server and database held in session. imgGuardar_Click checks the inputs, loads
 * pedidos first and loads cajas only when pedidos succeeded. The outcome and the helper's Errores
 * code pick what the user gets: a log-download popup, a grid of documents, a message, or a log
 * file streamed from c:\tmp. The uploaded file names are kept in session so the two log buttons
 * can rebuild the log paths on a later postback.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using PelvaVia;
using System.IO;
using System.Web.Script.Services;

namespace SylaLio {
    public partial class FH_CargaArchivosPC : System.Web.UI.Page {
        protected FileUpload fuPedidos;
        protected FileUpload fuCajas;
        protected Panel PnlLog;
        protected Panel PnlGrid;
        protected Label LblGrid;
        protected DropDownList cboTipoMovimiento;
        protected DataGrid Gr_Docuemntos;
        protected AjaxControlToolkit.ModalPopupExtender MPE_DescargaLog;
        /// <summary>
        /// Created anew on each request; its Servidor, DataBase and Errores values carry state
        /// between the load calls and the result branches of imgGuardar_Click.
        /// </summary>
        clsPersLorraVio oPers = new clsPersLorraVio();
        String str_cnx = "";

        protected void Page_Load(object sender, EventArgs e) {
            // Runs on every request, postbacks included, so the helper has its server and database
            // before any click handler runs; a missing session key makes ToString throw.
            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString();
        }
        protected void imgGuardar_Click(object sender, ImageClickEventArgs e) {
            Boolean blnPedidos = false, blnCajas = false;

            if (fuCajas.FileName.ToString().Length == 0 || fuPedidos.FileName.ToString().Length == 0) {
                oPers.ShowMessage("Debe proporcionar los 2 archivos.", this);
            } else {
                // Equal names would make both SaveAs calls write the same c:\tmp path.
                if (fuCajas.FileName == fuPedidos.FileName) {
                    oPers.ShowMessage("Los archivo no pueden ser los mismos", this);
                } else {
                    // "-1" is the unselected entry; a movement type is required only when the
                    // pedidos upload has content.
                    if (cboTipoMovimiento.SelectedValue == "-1" && fuPedidos.HasFile) {
                        oPers.ShowMessage("Debe proporcionar el tipo de movimiento a realizar.", this);
                    } else {
                        str_cnx = "server='" + oPers.Servidor.Trim() + @"'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + oPers.DataBase.Trim() + "'";

                        IDbConnection cnx = new System.Data.SqlClient.SqlConnection(str_cnx);

                        // Opened before the try, so the finally block runs only once the open has
                        // succeeded.
                        cnx.Open();
                        try {
                        IDbTransaction trans = cnx.BeginTransaction();
                        // HasFile is false for an empty upload; if either file is empty nothing is
                        // loaded and the click ends with no message.
                        if (fuPedidos.HasFile && fuCajas.HasFile) {
                            fuPedidos.SaveAs(@"c:\tmp\" + fuPedidos.FileName);
                            fuCajas.SaveAs(@"c:\tmp\" + fuCajas.FileName);

                            // Session.Add overwrites an existing key, so the log buttons always
                            // use the names from the latest upload.
                            Session.Add("fuPedidos", fuPedidos.FileName);
                            Session.Add("fuCajas", fuCajas.FileName);

                            blnPedidos = oPers.CargaArchivoPedidos(fuPedidos, Session["sBase"].ToString(), cboTipoMovimiento.SelectedValue, cnx, trans);
                            if (fuPedidos.HasFile && fuCajas.HasFile) {
                                // blnCajas is still false here, so this test reduces to whether
                                // pedidos loaded.
                                if (blnPedidos && !blnCajas) {
                                    DataSet dsDocs = new DataSet();
                                    // The pedidos file name ties the cajas load to the pedidos
                                    // just loaded; the helper fills dsDocs through the ref
                                    // parameter.
                                    blnCajas = oPers.CargaArchivoCajas(fuCajas, Session["sBase"].ToString(), fuPedidos.FileName.ToString().Trim(), cnx, trans,ref dsDocs);
                                    if (blnPedidos && blnCajas) {
                                        PnlLog.Visible = true;
                                        PnlGrid.Visible = false;
                                        MPE_DescargaLog.Show();
                                    }

                                    if (!blnCajas) {
                                        // With cajas failed and Errores "0", the rows of the first
                                        // table are documents with no cajas; the imp_Archivo
                                        // column of the first row names the file. An empty table
                                        // shows nothing.
                                        if (oPers.Errores == "0") {
                                            if (dsDocs.Tables[0].Rows.Count > 0) {
                                                PnlLog.Visible = false;
                                                PnlGrid.Visible = true;
                                                LblGrid.Text = "El archivo " + dsDocs.Tables[0].Rows[0]["imp_Archivo"].ToString().Trim() + ", no se proceso porque los siguientes Documentos no tienen cajas asignadas.";
                                                Gr_Docuemntos.DataSource = dsDocs;
                                                // The page-level DataBind binds every control, the
                                                // grid included.
                                                DataBind();
                                                MPE_DescargaLog.Show();
                                            }
                                        } else {
                                            // "1" means the file was already processed; any other
                                            // value sends the code looking for a log file, and
                                            // failing that shows the Errores text itself.
                                            if (oPers.Errores == "1") {
                                                oPers.ShowMessage("No se guardo la informacion de cajas, el archivo que intenta guardar ya se proceso", this);
                                            } else {
                                                // The log path is the prefix joined directly to the
                                                // upload name, e.g. cajas file "c1.xlsx" gives
                                                // c:\tmp\LogDetallePedidoc1.xlsx.
                                                if (File.Exists(@"c:\tmp\LogDetallePedido" + fuCajas.FileName)) {
                                                    DescargaArchivoLog(@"c:\tmp\LogDetallePedido" + fuCajas.FileName);
                                                } else {
                                                    oPers.ShowMessage(oPers.Errores.ToString(), this);
                                                }
                                            }
                                        }
                                    }
                                }

                                // Checked separately from the cajas block, so a failed pedidos
                                // load reports its own log or message.
                                if (!blnPedidos) {
                                    if (oPers.Errores == "1") {
                                        oPers.ShowMessage("No se guardo la informacion de pedidos, el archivo que intenta guardar ya se proceso", this);
                                    } else {
                                        if (File.Exists(@"c:\tmp\logPedidos" + fuPedidos.FileName)) {
                                            DescargaArchivoLog(@"c:\tmp\logPedidos" + fuPedidos.FileName);
                                        } else {
                                            oPers.ShowMessage(oPers.Errores.ToString(), this);
                                        }
                                    }
                                }
                            }

                        }
                        } finally {
                            if (cnx.State == ConnectionState.Open) {
                                cnx.Close();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the whole file into memory and sends it as a download. Response.End ends the
        /// request by throwing ThreadAbortException, so caller code after this call does not run,
        /// though the caller's finally still closes the connection.
        /// </summary>
        private void DescargaArchivoLog(String Archivo) {
            byte[] fileData = null;
            using (var mem = new MemoryStream()) {
                using (var fileStr = File.Open(Archivo, FileMode.Open)) {
                    // SetLength sizes the stream's internal buffer so GetBuffer can take the whole
                    // file; the int cast limits the read to files under 2 GB.
                    mem.SetLength(fileStr.Length);
                    fileStr.Read(mem.GetBuffer(), 0, (int)fileStr.Length);
                    fileData = mem.ToArray();

                    fileStr.Close();
                }
            }

            Response.Clear();
            // Path.GetFileName keeps only the name, so the c:\tmp folder is not shown in the
            // download name.
            Response.AddHeader("Content-Disposition", "attachment; filename=" + Path.GetFileName(Archivo));
            Response.AddHeader("Content-Length", fileData.Length.ToString());
            Response.ContentType = "application/excel";
            Response.BinaryWrite(fileData);
            Response.End();
        }

        protected void BtnLogPedidos_Click(object sender, ImageClickEventArgs e) {
            // Relies on Session["fuPedidos"] being set by imgGuardar_Click; if it is absent,
            // ToString throws.
            if (File.Exists(@"c:\tmp\logPedidos" + Session["fuPedidos"].ToString())) {
                DescargaArchivoLog(@"c:\tmp\logPedidos" + Session["fuPedidos"].ToString());
            } else {
                oPers.ShowMessage("No se genero archivo", this);
            }
            // Reached only when no log file exists, because a download ends the response first.
            MPE_DescargaLog.Show();
        }

        protected void BtnLogCajas_Click(object sender, ImageClickEventArgs e) {
            // Same as the pedidos button, but uses the cajas name stored in session and the
            // LogDetallePedido prefix.
            if (File.Exists(@"c:\tmp\LogDetallePedido" + Session["fuCajas"].ToString())) {
                DescargaArchivoLog(@"c:\tmp\LogDetallePedido" + Session["fuCajas"].ToString());
            } else {
                oPers.ShowMessage("No se genero archivo", this);
            }
            MPE_DescargaLog.Show();
        }
    }
}
