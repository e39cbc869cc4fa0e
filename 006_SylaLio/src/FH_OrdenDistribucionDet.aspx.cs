/*
 * Shows the lines of one distribution order and lets the user open a line for editing, start a new
 * line, select rows and print labels for them. The order, ticket, order number and account come
 * from Context.Items when the previous page used Server.Transfer, and from Session otherwise. They
 * are stored in labels so the button handlers can read them on postbacks. The grid shows a union
 * of current order lines, outgoing stock tied to the ticket in the account's own database, and
 * historical lines. Navigation puts values in Context.Items and then calls Server.Transfer, so the
 * target page reads them within the same request.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Globalization;
using System.Threading;
using PelvaVia;
using DataGridControls;

namespace SylaLio
{
    public partial class FH_OrdenDistribucionDet : System.Web.UI.Page
    {

        /// <summary>
        /// Data access helper; its server and database are reset from Session on every request
        /// before any query runs.
        /// </summary>
        clsPersOrdenDistribucion oPers = new clsPersOrdenDistribucion();
        string sOrdenDistribucion = "";
        /// <summary>
        /// Message lookup object: it is loaded into CBO_Mensajes on the first request, and Aviso is
        /// later given a key together with that same dropdown.
        /// </summary>
        private clsMensajes oMensajes = new clsMensajes();

        protected void Page_Load(object sender, System.EventArgs e)
        {
            HttpContext oContexto = HttpContext.Current;
            string sTicket = "";
            string sNoOrden = "";
            string sCuenta = "";

            oPers.Servidor = Session["sServidor"].ToString().Trim();
            oPers.DataBase = Session["sBase"].ToString();

            //Realiza cuando la página se carga por primera vez
            if (!this.Page.IsPostBack)
            {
                // The select-all state is kept in Session as the string "True" or "False", and
                // imgSeleccionaTodo_Click toggles it.
                if (Session["SeleccionaTodo"] == null)
                    Session.Add("SeleccionaTodo", "False");

                oMensajes.Idioma = Session["lang"].ToString();
                oMensajes.Pagina = "fh_OrdenDistribucionDet";
                // Fills CBO_Mensajes from mensajes.xml, using this page name and the session
                // language.
                oMensajes.Descripciones(Server.MapPath("mensajes.xml"), CBO_Mensajes);

                // Context.Items carries these values only after a Server.Transfer into this page;
                // otherwise the same four values must already be in Session.
                if (oContexto.Items["id_OrdenDistribucion"] != null)
                {
                    sOrdenDistribucion = oContexto.Items["id_OrdenDistribucion"].ToString();
                    sTicket = oContexto.Items["id_Ticket"].ToString();
                    sNoOrden = oContexto.Items["No_Orden"].ToString();
                    sCuenta = oContexto.Items["Cuenta"].ToString();
                }
                else
                {
                    sTicket = Session["id_Ticket"].ToString();
                    sNoOrden = Session["No_Orden"].ToString();
                    sOrdenDistribucion = Session["Id_OrdenDistribucion"].ToString();
                    sCuenta = Session["Cuenta"].ToString();
                }

                // The labels carry these values across postbacks, and the button handlers read
                // them from there instead of from Context or Session.
                lblIDOrdenDist.Text = sOrdenDistribucion;
                lbTitulo.Text += " " + sNoOrden;
                lblCuenta.Text = sCuenta;
                lblTicket.Text = sTicket;

                oPers.Servidor = Session["sServidor"].ToString();
                // The account name is inserted as a database name with the ".." prefix, so the
                // producto, salida, detallesalida and existenciaserielote tables are read from
                // that account's database.
                string sBaseCuenta = lblCuenta.Text.Trim();

                //Detalle de la orden
                oPers.Sentencia = "select ID_OrdenDistribucionDetalle,ID_OrdenDistribucion,cantidad,status,p.claveproducto,p.Descripcion, Serie, Lote, SubCollection from ordendistribuciondetalle odd with (nolock)";
                oPers.Sentencia += " inner join " + sBaseCuenta + "..producto p with (nolock) on p.producto =odd.producto";
                oPers.Sentencia += " where odd.id_ordendistribucion=" + sOrdenDistribucion;
                // UNION also removes rows that are duplicated across the three sources.
                oPers.Sentencia += " union ";

                //Salidas de la incidencia
                oPers.Sentencia += " select '0' ID_OrdenDistribucionDetalle,'" + sOrdenDistribucion
                    + "' as ID_OrdenDistribucion, osd.cantidad,p.status,claveproducto,descripcion, isnull(serie,'') Serie, isnull(lote,'') Lote, SubCollection  from "
                    + sBaseCuenta + "..detallesalida osd with (nolock)";
                oPers.Sentencia += " inner join " + sBaseCuenta + "..salida os with (nolock) on osd.salidapt = os.salidapt and osd.almacen=os.almacen and osd.añospt=os.añospt";
                oPers.Sentencia += " inner join " + sBaseCuenta + "..producto p with (nolock) on p.producto=osd.producto";
                oPers.Sentencia += " inner join " + sBaseCuenta + "..existenciaserielote esl with (nolock) on esl.almacen=osd.almacen and osd.producto=esl.producto and osd.consecutivo=esl.consecutivo";
                // Outgoing lines are matched by the ticket id in lblTicket, not by the order id.
                oPers.Sentencia += " where os.id_incidencia =" + lblTicket.Text;
                oPers.Sentencia += " Union ";

                //Detalle historico
                oPers.Sentencia += "select ID_OrdenDistribucionDetalle,ID_OrdenDistribucion,cantidad,status,p.claveproducto,p.Descripcion, Serie, Lote, SubCollection from ordendistribuciondetalle_historico_Menor_2011 oddh with (nolock)";
                oPers.Sentencia += " inner join " + sBaseCuenta + "..producto p with (nolock) on p.producto =oddh.producto";
                oPers.Sentencia += " where oddh.id_ordendistribucion=" + sOrdenDistribucion;

                // The grid is bound to the whole DataSet; with no DataMember set, it shows the
                // first table.
                Gr_Detalle.DataSource = oPers.BuscaInfo().Tables[0].DataSet;
                Gr_Detalle.DataBind();
            }

            // Repeats the culture setup from InitializeCulture after the grid has been bound.
            string culture = Session["lang"].ToString();
            if (culture != null)
            {
                if (Session["lang"] == null)
                    Session.Add("lang", culture);
                if (culture != "")
                {
                    try
                    {
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
                        Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(culture);
                    }
                    catch
                    {
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }
        }

        protected override void InitializeCulture()
        {
            // Session["lang"] has to be present here. An empty value skips the culture setup, and
            // an unknown culture name shows a message instead.
            string culture = Session["lang"].ToString();
            if (culture != null)
            {
                if (culture != "")
                {
                    try
                    {
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
                        Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(culture);
                    }
                    catch
                    {
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }
        }

        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // InitializeComponent attaches the grid and button handlers before base.OnInit runs,
            // so they are in place when postback events are raised.
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Gr_Detalle.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.Gr_Detalle_ItemCommand);
            this.imgRegresa.Click += new System.Web.UI.ImageClickEventHandler(this.imgRegresa_Click);
            this.imgNuevo.Click += new System.Web.UI.ImageClickEventHandler(this.imgNuevo_Click);
            this.imgEdit.Click += new System.Web.UI.ImageClickEventHandler(this.imgEdit_Click);

        }
        #endregion    

        private void imgEdit_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            int i=-1;
            // Column 0 is the checkbox column, and its SelectedIndexes lists the rows that are
            // checked.
            DataGridControls.CheckBoxColumn ochkColum= (DataGridControls.CheckBoxColumn)Gr_Detalle.Columns[0];
            if (ochkColum.SelectedIndexes.Length > 0)
                i = Int32.Parse(ochkColum.SelectedIndexes[0].ToString());
            // Editing needs exactly one checked row; no rows or several rows both show the
            // Err_SelOrdEntr message.
            if (ochkColum.SelectedIndexes.Length == 0)
            {
                oPers.ShowMessage(oMensajes.Aviso("Err_SelOrdEntr",CBO_Mensajes), this);
                return;
            }
            else if (ochkColum.SelectedIndexes.Length > 1)
            {
                oPers.ShowMessage(oMensajes.Aviso("Err_SelOrdEntr", CBO_Mensajes), this);
                return;
            }
            else
            {
                // Cell 3 supplies the order id, cell 4 the product and cell 2 the detail id. These
                // positions depend on the grid's column layout.
                this.Context.Items.Add("id_OrdenDistribucion", Gr_Detalle.Items[i].Cells[3].Text.Trim());
                this.Context.Items.Add("id_Producto", Gr_Detalle.Items[i].Cells[4].Text.Trim());
                this.Context.Items.Add("id_Ticket", lblTicket.Text);
                this.Context.Items.Add("No_Orden", lblNoOrdenDist.Text);
                this.Context.Items.Add("id_OrdenDistribucionDet", Gr_Detalle.Items[i].Cells[2].Text.Trim());
                this.Context.Items.Add("Cuenta", lblCuenta.Text);
                Server.Transfer("FH_OrdenDistribucionDetedit.aspx");
            }
        }

        private void imgRegresa_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            Server.Transfer("FH_OrdenDistribucioncab.aspx");
        }

        private void imgNuevo_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            this.Context.Items.Add("id_OrdenDistribucion", lblIDOrdenDist.Text);
            this.Context.Items.Add("id_Ticket", lblTicket.Text);
            this.Context.Items.Add("No_Orden", lblNoOrdenDist.Text);
            // Sends -1 as the detail id, in the slot where imgEdit_Click sends the selected row's
            // id.
            this.Context.Items.Add("id_OrdenDistribucionDet", "-1");
            this.Context.Items.Add("Cuenta", lblCuenta.Text.Trim());
            Server.Transfer("FH_OrdenDistribucionDetEdit.aspx");
        }

        private void Gr_Detalle_ItemCommand(object source, DataGridCommandEventArgs e)
        {
            if (e.CommandName == "Select")
            {
                // On a Select command, copies the row's cells 3, 2 and 1 into the product, order
                // and detail labels.
                lblProducto.Text = e.Item.Cells[3].Text;
                lblIDOrdenDist.Text = e.Item.Cells[2].Text;
                lblIdOrdenDistDetalle.Text = e.Item.Cells[1].Text;

            }
        }

        protected void Gr_Detalle_ItemDataBound(Object sender, DataGridItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Header)
            {
                for (int i = 0; i < e.Item.Cells.Count; i++)
                {
                    // Each header cell's text is replaced with what GetHeader returns for that
                    // column index, this page's ToString() text and the grid ID.
                    e.Item.Cells[i].Text = oPers.GetHeader(i, this.ToString(), Gr_Detalle.ID);
                }
            }
        }

        protected void ImgImprimeEtiqueta_Click(object sender, ImageClickEventArgs e)
        {

            DataGridColumn column = null;
            // Labels are only set up for entity 173. For any other entity, column stays null, the
            // cast gives null, and the handler returns without a message.
            if ((Session["Entidad"].ToString()) == "173") {
                column = Gr_Detalle.Columns[0];
            }

            DataGridControls.CheckBoxColumn ochkColumCalranex = (DataGridControls.CheckBoxColumn)column;
            if (ochkColumCalranex == null)
                return;

            // At least one checked row is required, and each checked row gets its own label.
            if (ochkColumCalranex.SelectedIndexes.Length == 0) {
                oPers.ShowMessage("Debe seleccionar un producto. ", this);
                return;
            } else {
                if ((Session["Entidad"].ToString()) == "173") {
                    ImprimeEtiquetaCalranex(ochkColumCalranex);
                }
            }

        }

        private void ImprimeEtiquetaCalranex(CheckBoxColumn ochkColum) {

            string eTicket = "";
            string eRMA = "";
            string eCliente = "";
            string eDireccion = "";
            string eNoParte = "";
            string eNoSerie = "";
            string eCollection = "";
            string eNombreImpresora = "";

            //Obtine Imrpesora de Etiquetas
            oPers.Sentencia = "select ltrim(rtrim(pag_Valor)) as Impresora "
                + "from fh_gestion..fh_gestionparametro " 
                + "where pag_Parametro='ID_Impresora_Etiquetas_ODI' and id_persona=" + Session["Entidad"].ToString();
            DataSet dsImp = oPers.BuscaInfo();
            if (dsImp.Tables[0].Rows.Count > 0) {
                eNombreImpresora = dsImp.Tables[0].Rows[0][0].ToString().Trim();
            } else {
                //Mostrar mensaje por no tener definida la impresora
                oPers.ShowMessage((Session["Lang"].ToString() == "es-MX" ? "No se ha definido impresora de etiquetas" : "Not defined label printer"), this);
                return;
            }

            dsImp = null;

            int i = 0;
            int[] sel = ochkColum.SelectedIndexes;
            for (int l = 0; l < sel.Length; l++) {
                i = sel[l];
                // Ticket, reference, client and address come from Session and are the same on
                // every label; only the part number, serial and subcollection change from row to
                // row.
                eTicket = (Session["E_Incidencia"].ToString());
                eRMA = (Session["E_OdiReferencia"].ToString());
                eCliente = (Session["E_Cliente"].ToString());
                eDireccion = (Session["E_Direccion"].ToString());
                // Cells 4, 8 and 10 are read by position, so changing the grid's columns changes
                // what gets printed.
                eNoParte = Gr_Detalle.Items[i].Cells[4].Text.Trim(); //numero de parte
                eNoSerie = Gr_Detalle.Items[i].Cells[8].Text.Trim(); //numero de serie
                eCollection = Gr_Detalle.Items[i].Cells[10].Text.Trim(); //Subcollection

                ImprimeEtiqueta(eTicket, eRMA, eCliente, eDireccion, eNoParte,
                    eNoSerie, eCollection, eNombreImpresora);
            }

        }

        private bool ImprimeEtiqueta(string eTicket, string eRMA, string eCliente, string eDireccion, 
            string eNoParte, string eNoSerie, string eCollection, string NombreImpresora) 
        {
            //Reemplaza vocales con acento
            eCliente = eCliente.Replace("á", "a").Replace("é", "e").Replace("í", "i").Replace("ó", "o").Replace("ú", "u").Trim();
            eDireccion = eDireccion.Replace("á", "a").Replace("é", "e").Replace("í", "i").Replace("ó", "o").Replace("ú", "u").Trim();

            // Builds one label as a printer command string: ^XA opens the label, each ^FOx,y sets
            // a field's position in dots, ^FD…^FS holds the field's text, and ^XZ closes the
            // label.
            string lineaDato = "^XA";           

            lineaDato = lineaDato + "^FO10,35^AB,22,14^FDRMA : " + eRMA.Trim() + "^FS";

            // ^BY sets the bar width, and ^BC then prints the reference as a Code 128 bar code 85
            // dots high without a readable text line.
            lineaDato = lineaDato + "^FO10,65^BY3";     
            lineaDato = lineaDato + "^BCN,85,N,N,N";
            lineaDato = lineaDato + "^FD>;" + eRMA.Trim() + "^FS";

            lineaDato = lineaDato + "^FO10,175^A0,29,20^FDTicket : " + eTicket.Trim() + "^FS";
            lineaDato = lineaDato + "^FO10,210^AB,22,14^FDNumero de Parte : " + eNoParte.Trim() + "^FS";
            lineaDato = lineaDato + "^FO10,245^A0,29,20^FDNumero de Serie : " + eNoSerie.Trim() + "^FS";

            lineaDato = lineaDato + "^FO10,275^A0,29,20";

            lineaDato = lineaDato + "^FO10,305^A0,29,20^FDDestinatario : ^FS";
            lineaDato = lineaDato + "^FO10,335^A0,29,20^FDNombre del Cliente : " + eCliente.Trim() + "^FS";

            // lino_1 is the running vertical position; it starts at 365, and each later line adds
            // 30 dots.
            int lino_1 = 365;
            // An address of up to 68 characters fits on one line; a longer one is split after 67
            // characters with a trailing hyphen. For example, a 100-character address prints 67
            // characters at y 365 and the other 33 at y 395, which moves every later line down 30
            // dots.
            if (eDireccion.Length <= 68)
            {
                lineaDato = lineaDato + "^FO10," + lino_1.ToString() + "^A0,29,20^FDDireccion : " + eDireccion.Trim() + "^FS";
            }
            if (eDireccion.Length > 68)
            {
                string direc1 = null;
                string direc2 = null;
                direc1 = eDireccion.Substring(0, 67);
                lineaDato = lineaDato + "^FO10," + lino_1.ToString() + "^A0,29,20^FDDireccion : " + direc1.Trim() + "- ^FS";

                direc2 = eDireccion.Substring(67, eDireccion.Length - 67);
                lineaDato = lineaDato + "^FO10," + (lino_1 = lino_1 + 30).ToString() + "^A0,29,20^FD" + direc2.Trim() + "^FS";
            }
            lineaDato = lineaDato + "^FO10," + (lino_1 = lino_1 + 30).ToString() + "^A0,29,20^FDTelefono : ^FS";
            lineaDato = lineaDato + "^FO10," + (lino_1 = lino_1 + 30).ToString() + "^A0,29,20";
            lineaDato = lineaDato + "^FO10," + (lino_1 = lino_1 + 30).ToString() + "^A0,29,20^FDRemitente : ^FS";
            lineaDato = lineaDato + "^FO10," + (lino_1 = lino_1 + 30).ToString() + "^A0,29,20^FDContoso/Empresa Ejemplo S.A. de CV. Av. Ejemplo # 100 Col. Centro ^FS";
            lineaDato = lineaDato + "^FO10," + (lino_1 = lino_1 + 30).ToString() + "^A0,29,20^FDCiudad Ejemplo, Mexico, CP. 00000, Tel. (55) 0000 0000 ^FS ";
            lineaDato = lineaDato + "^FO10," + (lino_1 = lino_1 + 30).ToString() + "^A0,29,20";

            // The note depends on the subcollection text: RECOLECTABLE asks for the part to be
            // returned, NO RECOLECTABLE says it must not be returned, and any other value prints
            // no note.
            if (eCollection.Trim() == "RECOLECTABLE") {
                lineaDato = lineaDato + "^FO10," + (lino_1 = lino_1 + 30).ToString() + "^A0,29,20^FDNOTA : Favor de retornar la parte danada en los siguientes 10 dias^FS";
            } else if (eCollection.Trim() == "NO RECOLECTABLE") {
                lineaDato = lineaDato + "^FO10," + (lino_1+30).ToString() + "^A0,29,20^FDNOTA : ESTA PARTE NO SE DEBE RETORNAR^FS";
            }

            lineaDato = lineaDato + "^FO10," + (lino_1 = lino_1 + 30).ToString() + "^A0,29,20";
            lineaDato = lineaDato + "^FO10," + (lino_1 = lino_1 + 30).ToString() + "^A0,29,20^FDLos terminos y condiciones de su contrato con Contoso indican que la parte reemplazada o ^FS";
            lineaDato = lineaDato + "^FO10," + (lino_1 = lino_1 + 30).ToString() + "^A0,29,20^FDdanada debe de retornar a los almacenes de Contoso dentro de los siguientes 10 dias habiles ^FS";
            lineaDato = lineaDato + "^FO10," + (lino_1 = lino_1 + 30).ToString() + "^A0,29,20^FDde haber recibido esta pieza.Para consultar las instrucciones de retorno por favor consultar  ^FS";
            lineaDato = lineaDato + "^FO10," + (lino_1 = lino_1 + 30).ToString() + "^A0,29,20^FDel link: http://docs.example/v2/Docs/CartaRecoleccionDGI.pdf o llamar a 018000000000^FS";

            lineaDato = lineaDato + "^XZ";


            // The label is written to a temporary text file named with the current millisecond,
            // passed with the printer name to RawPrinterHelper.SendFileToPrinter, and then the
            // file is deleted.
            string tmpFilePath = "c:\\tmp\\" + "CONTOSO" + DateTime.Now.Millisecond.ToString() + ".txt";
            System.IO.StreamWriter objSWr = new System.IO.StreamWriter(tmpFilePath, true);
            objSWr.Write(lineaDato);
            objSWr.Close();
            RawPrinterHelper.SendFileToPrinter(NombreImpresora,tmpFilePath);
            if (System.IO.File.Exists(tmpFilePath)) {
                System.IO.File.Delete(tmpFilePath);
            }

            // Returns true in every case, and the caller does not use the result.
            return(true);

        }

        protected void imgSeleccionaTodo_Click(object sender, ImageClickEventArgs e)
        {
            DataGridColumn column = Gr_Detalle.Columns[0];
            CheckBoxColumn ochkColumAll = (CheckBoxColumn)column;

            // Flips the stored flag, then passes the new value to SeleccionarTodos on the checkbox
            // column, so each click alternates the value sent.
            if ((Session["SeleccionaTodo"].ToString()) == "False")
                Session["SeleccionaTodo"] = "True";
            else
                Session["SeleccionaTodo"] = "False";

            ochkColumAll.SeleccionarTodos(Boolean.Parse(Session["SeleccionaTodo"].ToString()));


        }

    }
}
