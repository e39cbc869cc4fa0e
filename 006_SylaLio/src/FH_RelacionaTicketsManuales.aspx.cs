/*
 * Runs a page for linking manual tickets to RMAs. Two DataGrids are filled through the static
 * class cls_SolictudesManuales_3B11: grdTicketsManuales with list type 2 and grdRMAs with list
 * type 1. Selecting a row in either grid compares the warehouse columns of both selections, and if
 * the ticket has no status, copies the RMA number into the ticket's txtRMA box. Saving opens a
 * SqlConnection and a transaction that are shared by the link step, the 3b3 responses and the
 * optional 3b13 and POD steps; it commits only if all of them succeed, then sends an email and
 * refreshes both grids. Two more buttons mark a ticket's relation as not applicable and send a No
 * Stock notice for an RMA, both under the same lock.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using PelvaVia;
using System.Data.SqlClient;

namespace SylaLio
{
    public partial class FH_RelacionaTicketsManuales : System.Web.UI.Page
    {
        // cls_SolictudesManuales_3B11 keeps its values in static fields, shared by every request:
        // each use of them, from setting them to the last call that reads them, holds this lock.
        private static readonly object oBloqueo = new object();

        /// <summary>
        /// A missing sServidor session value sends the user to logout.aspx; Response.Redirect(url)
        /// ends the response, so nothing below runs for that request.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Session["sServidor"] == null) Response.Redirect("logout.aspx");
            // Binding only on the first request matters because binding on a postback would reset
            // the grid selections and the txtRMA text that the handlers below read.
            if (!Page.IsPostBack)
            {
                // Type 1 fills the RMA grid and type 2 fills the ticket grid; both calls use the
                // unfiltered values.
                EnlazaGrid(1);                
                EnlazaGrid(2);
                cargaComboEstatusRelacion();
                cargaMotivosRegistroManual();
            }
        }

        /// <summary>
        /// The UNION adds a row with id 0 and text 'Seleccione...', so the list always has an entry
        /// that aplicaFiltro sends as 0 when no motive is chosen.
        /// </summary>
        private void cargaMotivosRegistroManual()
        {
            ddlMotivoRegistroManual.DataTextField = "MotivoRegistroManual";
            ddlMotivoRegistroManual.DataValueField = "Id_MotivoRegistroManual";
            ddlMotivoRegistroManual.DataSource = clsPersLorraVio.BuscaInfoTabla(Session["sServidor"].ToString()
                , Session["sBase"].ToString()
                , "SELECT 0 Id_MotivoRegistroManual,'Seleccione...' MotivoRegistroManual  UNION SELECT Id_MotivoRegistroManual,MotivoRegistroManual FROM fh_motivoregistromanual").DefaultView;
            ddlMotivoRegistroManual.DataBind();
        }

        /// <summary>
        /// Works like cargaMotivosRegistroManual: the id-0 'Seleccione...' row is what aplicaFiltro
        /// passes as 0 for "no status chosen".
        /// </summary>
        private void cargaComboEstatusRelacion()
        {
            ddlEstatusRelacion.DataTextField = "Ert_Nombre";
            ddlEstatusRelacion.DataValueField = "ID_EstatusRelacionTicketManual";
            ddlEstatusRelacion.DataSource = clsPersLorraVio.BuscaInfoTabla(Session["sServidor"].ToString()
                , Session["sBase"].ToString()
                , "SELECT 0 ID_EstatusRelacionTicketManual,'Seleccione...' Ert_Nombre  UNION SELECT ID_EstatusRelacionTicketManual,Ert_Nombre FROM FHL_EstatusRelacionTicketManual").DefaultView;
            ddlEstatusRelacion.DataBind();
        }
        protected void grdTicketsManuales_PageIndexChanged(object source, DataGridPageChangedEventArgs e)
        {
            // Paging rebinds through EnlazaGrid, which uses the unfiltered values, so the search
            // criteria are not applied to the page that is shown next.
            grdTicketsManuales.CurrentPageIndex = e.NewPageIndex;
            EnlazaGrid(2);
        }

        /// <summary>
        /// Rebinds one grid with no criteria. Tipo picks the grid and is also passed as the list
        /// type; any value other than 1 or 2 binds nothing.
        /// </summary>
        private void EnlazaGrid(int Tipo)
        {
            lock (oBloqueo)
            {
                // The server, database and RMA are set on the shared class before every call, since its
                // values are static.
                PelvaVia.cls_SolictudesManuales_3B11.Servidor = Session["sServidor"].ToString();
                PelvaVia.cls_SolictudesManuales_3B11.BasedeDatos = Session["sBase"].ToString();
                // Clears the RMA left in the static field by an earlier search, so it does not
                // narrow this unfiltered listing.
                PelvaVia.cls_SolictudesManuales_3B11.RMA = "";
                if (Tipo == 1)
                {
                    // The 01/01/1900 dates and the two zeros are the same values aplicaFiltro
                    // sends when the date boxes are empty and both lists show 'Seleccione...'.
                    grdRMAs.DataSource = PelvaVia.cls_SolictudesManuales_3B11.ObtieneRMA_NOSTOCK_SinRelacionar(DateTime.Parse("01/01/1900"), DateTime.Parse("01/01/1900"), Tipo,0,0);
                    grdRMAs.DataBind();
                }
                if (Tipo == 2)
                {
                    grdTicketsManuales.DataSource = PelvaVia.cls_SolictudesManuales_3B11.ObtieneRMA_NOSTOCK_SinRelacionar(DateTime.Parse("01/01/1900"), DateTime.Parse("01/01/1900"), Tipo, 0, 0);
                    grdTicketsManuales.DataBind();
                }
            }
        }

        protected void grdRMAs_PageIndexChanged(object source, DataGridPageChangedEventArgs e)
        {
            grdRMAs.CurrentPageIndex = e.NewPageIndex;
            EnlazaGrid(1);
        }

        protected void grdTicketsManuales_ItemCommand(object source, DataGridCommandEventArgs e)
        {
            if(e.CommandName== "Select")
            {
                // Header and footer items have an ItemIndex of -1, so only data rows go on.
                if (e.Item.ItemIndex >=0)
                {
                    // With no RMA selected yet, selecting a ticket does nothing more here; the RMA
                    // number is copied later by grdRMAs_ItemCommand when an RMA is picked.
                    if (grdRMAs.SelectedItem != null)
                    {
                        // A ticket and an RMA from different warehouses cannot be linked: this
                        // clears both selections and stops. The ticket's warehouse is column 4,
                        // the RMA's column 3.
                        if (HttpUtility.HtmlDecode(e.Item.Cells[4].Text).Trim() != HttpUtility.HtmlDecode(grdRMAs.SelectedItem.Cells[3].Text).Trim())
                        {
                            // An index of -1 removes the selection in both grids, so imgGuarda
                            // then reports that no ticket is selected.
                            grdTicketsManuales.SelectedIndex = -1;
                            grdRMAs.SelectedIndex = -1;
                            LblMensaje.Text = "Relacion no procede por ser de almacenes diferentes";
                            Message.Show();
                            return;
                        }

                        // Column 5 holds the ticket's status. Only a ticket with an empty status
                        // gets the RMA number from column 1 of the RMA grid in its txtRMA box, and
                        // imgGuarda refuses tickets whose status is set.
                        if(HttpUtility.HtmlDecode(e.Item.Cells[5].Text).Trim().Length==0)
                        {
                            TextBox txtRMA = (TextBox)e.Item.Cells[0].FindControl("txtRMA");
                            txtRMA.Text = grdRMAs.SelectedItem.Cells[1].Text;
                        }
                    }
                }
            }
        }
        protected void imgBuscar_Click(object sender, ImageClickEventArgs e)
        {
            // A search can find fewer pages than the page shown: both lists start again at their first page.
            grdTicketsManuales.CurrentPageIndex = grdRMAs.CurrentPageIndex = 0;
            aplicaFiltro();
        }

        /// <summary>
        /// Rebinds both grids with the same criteria: the RMA search text, the two dates and the
        /// two list values. Only the list type differs.
        /// </summary>
        private void aplicaFiltro()
        {
            // An empty date box keeps the 01/01/1900 default; any other text goes unchanged to
            // DateTime.Parse, which reads it in the server's current culture.
            String FI = "01/01/1900", FF = "01/01/1900";

            lock (oBloqueo)
            {
                PelvaVia.cls_SolictudesManuales_3B11.Servidor = Session["sServidor"].ToString();
                PelvaVia.cls_SolictudesManuales_3B11.BasedeDatos = Session["sBase"].ToString();
                PelvaVia.cls_SolictudesManuales_3B11.RMA = txtRMABusqueda.Text;

                if (txtFechaIncial.Text.Trim().Length > 0) FI = txtFechaIncial.Text;
                if (txtFechaFinal.Text.Trim().Length > 0) FF = txtFechaFinal.Text;

                // SelectedValue comes from the list's id column, so the 'Seleccione...' row parses
                // to 0.
                grdTicketsManuales.DataSource = PelvaVia.cls_SolictudesManuales_3B11.ObtieneRMA_NOSTOCK_SinRelacionar(DateTime.Parse(FI), DateTime.Parse(FF), 2, Int32.Parse(ddlEstatusRelacion.SelectedValue), Int32.Parse(ddlMotivoRegistroManual.SelectedValue));
                grdTicketsManuales.DataBind();

                grdRMAs.DataSource = PelvaVia.cls_SolictudesManuales_3B11.ObtieneRMA_NOSTOCK_SinRelacionar(DateTime.Parse(FI), DateTime.Parse(FF), 1, Int32.Parse(ddlEstatusRelacion.SelectedValue), Int32.Parse(ddlMotivoRegistroManual.SelectedValue));
                grdRMAs.DataBind();
            }
        }

        /// <summary>
        /// Used from the markup while a grid row is bound. It returns the trimmed order number, or
        /// "" when Eval or ToString throws, for example when the field is not in the row.
        /// </summary>
        protected object Eval_NumeroOrdenRelacionada()
        {
            try
            {
                return this.Eval("C3B11_SOHOrderNumber").ToString().Trim();
            }
            catch
            {
                return "";
            }
            
        }

        /// <summary>
        /// Sends the ticket id from column 3 of the selected ticket with the fixed value "2", then
        /// reruns aplicaFiltro so both grids show the current search.
        /// </summary>
        protected void imgNoProcedeRelacion_Click(object sender, ImageClickEventArgs e)
        {
            if (grdTicketsManuales.SelectedItem == null)
            {
                LblMensaje.Text = "No se ha seleccionado un Ticket";
                Message.Show();
            }
            else
            {
                // The lock covers the whole try statement. aplicaFiltro takes oBloqueo again on
                // the same thread, and because Monitor locks are reentrant this does not block.
                // Any exception is swallowed, so the user gets no message and the grids are not
                // refreshed.
                lock (oBloqueo)
                try
                {
                    String IdIncidencia = grdTicketsManuales.SelectedItem.Cells[3].Text;
                    PelvaVia.cls_SolictudesManuales_3B11.Servidor = Session["sServidor"].ToString();
                    PelvaVia.cls_SolictudesManuales_3B11.BasedeDatos = Session["sBase"].ToString();
                    PelvaVia.cls_SolictudesManuales_3B11.noProcedeRelacion(IdIncidencia,"2");
                    aplicaFiltro();
                }
                catch
                {
                    //No Hace nada
                }
            }
        }

        /// <summary>
        /// Checks, in order: a ticket is selected, an RMA is selected, the ticket has no status,
        /// and the ticket's txtRMA equals the ticket's column 1. Only then does it run the link in
        /// one transaction. Each failed check shows its own message and touches nothing.
        /// </summary>
        protected void imgGuarda_Click(object sender, ImageClickEventArgs e)
        {
            TextBox txtRMA;
            Boolean seGenero = false;
            String MensajeError = "";
            Persistencia Per = new Persistencia();
            Boolean GeneroPOD = false;
            if (grdTicketsManuales.SelectedItem == null)
            {
                LblMensaje.Text = "No se ha seleccionado un Ticket";
                Message.Show();
            }
            else if (grdRMAs.SelectedItem == null)
            {
                LblMensaje.Text = "No se ha seleccionado un RMA";
                Message.Show();
            }
            else if (HttpUtility.HtmlDecode(grdTicketsManuales.SelectedItem.Cells[5].Text).Trim().Length > 0)
            {
                LblMensaje.Text = "Este Ticket ya tiene un estatus y no se puede generar relacion con un RMA";
                Message.Show();
            }
            else
            {
                txtRMA = (TextBox)(grdTicketsManuales.SelectedItem.Cells[0].FindControl("txtRMA"));
                // For example, txtRMA "R100" against a column 1 of "R100" goes on; a box left
                // empty or changed by hand stops here.
                if (txtRMA.Text.Trim() != grdTicketsManuales.SelectedItem.Cells[1].Text.Trim())
                {
                    LblMensaje.Text = "Es incorrecta la relacion de RMA y Ticket Manual";
                    Message.Show();
                }
                else
                {
                    if (grdRMAs.SelectedItem != null)
                    {
                        // The server and database come from the session, and the user and password
                        // from the appSettings keys UsuarioBaseDatos and ContrasenaBaseDatos.
                        String stringConnection = "server='" + Session["sSErvidor"].ToString() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + Session["sBase"].ToString() + "'";
                        SqlConnection Coneccion = new SqlConnection(stringConnection);
                        // The connection is opened before the lock and the try, so an error while
                        // opening it is not handled by the catch below.
                        Coneccion.Open();
                        SqlTransaction Tran = Coneccion.BeginTransaction();
                        // The lock is held from the first static assignment through the commit,
                        // EnviaCorreo and the grid rebinds, because EnviaCorreo reads
                        // id_Incidencia from the static class and EnlazaGrid overwrites its RMA.
                        lock (oBloqueo)
                        try
                        {
                            // If the link step is skipped or EnalazaTicket23b11 returns false,
                            // seGenero stays false with an empty MensajeError, and the transaction
                            // is neither committed nor rolled back before the connection is
                            // closed.
                            if (txtRMA.Text.Trim().Length > 0)
                            {
                                PelvaVia.cls_SolictudesManuales_3B11.RMA = txtRMA.Text;
                                PelvaVia.cls_SolictudesManuales_3B11.id_Incidencia = grdTicketsManuales.SelectedItem.Cells[3].Text;
                                // Passing the open transaction and connection lets the link step
                                // write in the same transaction as the Persistencia calls below,
                                // so a later failure undoes it too.
                                PelvaVia.cls_SolictudesManuales_3B11.Transaccion = Tran;
                                PelvaVia.cls_SolictudesManuales_3B11.Coneccion = Coneccion;
                                if (PelvaVia.cls_SolictudesManuales_3B11.EnalazaTicket23b11())
                                {

                                    //' Genera respuesta 3b3                    
                                    if (!Per.Genera3b3NoStock(txtRMA.Text, "SIR", ref GeneroPOD,Coneccion,Tran))
                                    {
                                        // Each failed step throws, and the catch below rolls back
                                        // everything written so far and shows the exception text
                                        // as the reason.
                                        throw new System.InvalidProgramException("No se genero respuesta SIR 3b3");
                                    }

                                    if (!Per.Genera3b3NoStock(txtRMA.Text, "ITF", ref GeneroPOD, Coneccion, Tran))
                                    {
                                        throw new System.InvalidProgramException("No se genero respuesta ITF 3b3");
                                    }

                                    // Genera3b13 and GeneraPOD are read from the static class
                                    // after the link call, while the lock is still held.
                                    if(PelvaVia.cls_SolictudesManuales_3B11.Genera3b13)
                                    {
                                        Per.Entidad = "173";
                                        Per.BaseDatos = Session["sBase"].ToString().Trim();
                                        if (!Per.Genera3b13(PelvaVia.cls_SolictudesManuales_3B11.id_Incidencia,Coneccion,Tran))
                                        {
                                            throw new System.InvalidProgramException("No se genero respuesta 3b13");
                                        }
                                    }

                                    if (PelvaVia.cls_SolictudesManuales_3B11.GeneraPOD)
                                    {
                                        //' Genera evento de entrega
                                        if (Per.Genera3b3POD(txtRMA.Text, "DPD", Coneccion, Tran))
                                        {
                                            // The commit comes before the email and the rebinds.
                                            // EnviaCorreo swallows its own errors, so a mail
                                            // failure does not change the result reported.
                                            Tran.Commit();
                                            seGenero = true;
                                            EnviaCorreo(txtRMA.Text.Trim());
                                            EnlazaGrid(1);
                                            EnlazaGrid(2);
                                        }
                                        else
                                        {
                                            // A failed POD event rolls back the link and the 3b3
                                            // responses as well. No exception is raised here, so
                                            // the message shows no reason.
                                            seGenero = false;
                                            Tran.Rollback();
                                        }
                                    }
                                    else
                                    {
                                        Tran.Commit();
                                        seGenero = true;
                                        EnviaCorreo(txtRMA.Text.Trim());
                                        EnlazaGrid(1);
                                        EnlazaGrid(2);
                                    }
                                }
                            }
                        }
                        catch (Exception Ex)
                        {
                            MensajeError = Ex.Message;
                            Tran.Rollback();
                            seGenero = false;
                        }
                        finally
                        {
                            // The connection is closed on every path once the try is entered.
                            Coneccion.Close();
                        }
                    }
                    if (seGenero)
                    {
                        LblMensaje.Text = "Ticket relacionado correctamente";
                    }
                    else
                    {
                        LblMensaje.Text = "Ticket no relacionado por:<br/>" + MensajeError;
                    }
                    Message.Show();
                }
            }
        }

        /// <summary>
        /// Builds an HTML table with the ticket id taken from the static id_Incidencia and the
        /// given RMA, then sends it through EnviaMensaje. The caller must still hold oBloqueo so
        /// that id_Incidencia is the one it set. All exceptions are swallowed.
        /// </summary>
        private void EnviaCorreo(String RMA)
        {
            try
            {
                String patronMensaje = "<table width='100%' cellpadding='0' cellspacing='0'>";

                String CorreosDestinatarios = PelvaVia.cls_SolictudesManuales_3B11.Correos();

                patronMensaje = patronMensaje + "<tr font-size='XX-Small' Font-Names='Tahoma'><td>Entidad</td><td>NORTEX CORP</td></tr>";
                patronMensaje = patronMensaje + "<tr font-size='XX-Small' Font-Names='Tahoma'><td>Ticket</td><td>" + PelvaVia.cls_SolictudesManuales_3B11.id_Incidencia + "</td></tr>";
                patronMensaje = patronMensaje + "<tr font-size='XX-Small' Font-Names='Tahoma'><td>Referencia</td><td>" + RMA + "</td></tr>";
                patronMensaje = patronMensaje + "<tr font-size='XX-Small' Font-Names='Tahoma'><td>&nbsp;</td><td>&nbsp;</td></tr>";
                patronMensaje = patronMensaje + "<tr font-size='XX-Small' Font-Names='Tahoma'><td>Codigo de Alerta</td><td>Relacion de RMA con Ticket Manual</td></tr>";
                patronMensaje = patronMensaje + "<tr font-size='XX-Small' Font-Names='Tahoma'><td>&nbsp;</td><td>&nbsp;</td></tr>";

                patronMensaje = patronMensaje + "</table>";

                PelvaVia.cls_SolictudesManuales_3B11.EnviaMensaje("Administrador de Servicios LOGISTICA.NORTEX RMA " + RMA.Trim() + " Relacionado a ticket Manual", patronMensaje);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Mirrors grdTicketsManuales_ItemCommand from the RMA side. When a ticket is already
        /// selected, the RMA's warehouse in column 3 must match the ticket's in column 4; if they
        /// differ, both selections are cleared.
        /// </summary>
        protected void grdRMAs_ItemCommand(object source, DataGridCommandEventArgs e)
        {
            if (e.CommandName == "Select")
            {
                if (grdTicketsManuales.SelectedItem != null)
                {
                    if (HttpUtility.HtmlDecode(e.Item.Cells[3].Text).Trim() != HttpUtility.HtmlDecode(grdTicketsManuales.SelectedItem.Cells[4].Text.Trim()))
                    {
                        grdTicketsManuales.SelectedIndex = -1;
                        grdRMAs.SelectedIndex = -1;
                        LblMensaje.Text = "La relacion no procede por ser de almacenes diferentes";
                        Message.Show();
                        return;
                    }

                    // As on the ticket side, only a ticket without a status in column 5 gets this
                    // RMA's column 1 copied into its txtRMA box.
                    if (HttpUtility.HtmlDecode(grdTicketsManuales.SelectedItem.Cells[5].Text).Trim().Length == 0)
                    {
                        TextBox txtRMA = (TextBox)grdTicketsManuales.SelectedItem.Cells[0].FindControl("txtRMA");
                        txtRMA.Text = e.Item.Cells[1].Text;
                    }
                }
            }
        }
        /// <summary>
        /// Sends a No Stock notice for the selected RMA inside one transaction. The connection is
        /// opened and the transaction begun before the selection is checked, and the no-selection
        /// branch only closes the connection.
        /// </summary>
        protected void imgEnviaNoStock_Click(object sender, ImageClickEventArgs e)
        {
            String stringConnection = "server='" + Session["sSErvidor"].ToString() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + Session["sBase"].ToString() + "'";
            SqlConnection Coneccion = new SqlConnection(stringConnection);
            Coneccion.Open();
            SqlTransaction Tran = Coneccion.BeginTransaction();
            String RMA = "";
            // This local bool named Response hides the page's Response property inside this
            // method. It is passed by ref to Genera3b3SSG.
            bool Response = false;
            Persistencia Per;
            if (grdRMAs.SelectedItem == null)
            {
                Coneccion.Close();
                LblMensaje.Text = "No ha seleccionado el RMA a enviar la notificacion 'No Stock'";
                Message.Show();
            }
            else
            {
                lock (oBloqueo)
                try
                {
                    RMA = grdRMAs.SelectedItem.Cells[1].Text;
                    PelvaVia.cls_SolictudesManuales_3B11.BasedeDatos = Session["sBase"].ToString().Trim();
                    PelvaVia.cls_SolictudesManuales_3B11.Servidor = Session["sSErvidor"].ToString().Trim();
                    PelvaVia.cls_SolictudesManuales_3B11.Transaccion = Tran;
                    PelvaVia.cls_SolictudesManuales_3B11.Coneccion = Coneccion;
                    PelvaVia.cls_SolictudesManuales_3B11.RMA = RMA;

                    // Its return value is not checked. Only the result of Genera3b3SSG decides
                    // between commit and rollback.
                    PelvaVia.cls_SolictudesManuales_3B11.GeneraNoStockValidado();
                    Per = new Persistencia();
                    Per.BaseDatos = Session["sBase"].ToString().Trim();
                    Per.Servidor = Session["sSErvidor"].ToString().Trim();
                    if (PelvaVia.cls_SolictudesManuales_3B11.Genera3b3SSG(RMA,ref Response,Coneccion,Tran))
                    {
                        Tran.Commit();
                        LblMensaje.Text = "Notificacion No Stock enviada";
                    }
                    else
                    {
                        Tran.Rollback();
                        LblMensaje.Text = "No se genero la notificacion No Stock";
                    }

                    Message.Show();
                }
                catch (Exception ex)
                {
                    // Any exception from the static calls rolls back and shows its message; the
                    // finally block then closes the connection.
                    Tran.Rollback();
                    LblMensaje.Text = "No se genero la notificacion No Stock:<br/>" + ex.Message;
                    Message.Show();
                }
                finally
                {
                    Coneccion.Close();
                }
                
            }
        }
    }

}
