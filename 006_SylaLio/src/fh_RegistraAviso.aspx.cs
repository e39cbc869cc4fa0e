/*
 * Registers a notice against a ticket, recording either a bag number or a service-order number
 * with an optional status. Page_Load sends the user to logout when the session has no server. On
 * the first load it fills the status list, and on every load it puts the session's incident number
 * in the ticket box. imgGuarda_Click validates the inputs, opens a SqlConnection and a
 * transaction, and passes both to TerminaServicio. It commits or rolls back depending on
 * ProcesaTicket's result and shows the resulting message.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using ConsumeCalranex_WS;
using SelroLin;
namespace SylaLio
{
	public class FH_RegistraAviso : System.Web.UI.Page
	{
		clsPersLorraVio oPers = new clsPersLorraVio(); 
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected System.Web.UI.WebControls.Label lbTitulo;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.TextBox txtTicket;
		protected System.Web.UI.WebControls.Label Label2;
		protected System.Web.UI.WebControls.TextBox txtNoBolsa;
		protected System.Web.UI.WebControls.Label Label3;
		protected System.Web.UI.WebControls.TextBox txtNoOS;
		protected System.Web.UI.WebControls.Label Label5;
		protected System.Web.UI.WebControls.TextBox txtContacto;
		protected System.Web.UI.WebControls.Label Label4;
		protected System.Web.UI.WebControls.DropDownList cboEstatus;
		protected System.Web.UI.WebControls.ImageButton imgRegresa;
		protected System.Web.UI.WebControls.ImageButton imgGuarda;
		DataSet dsEstatus = new DataSet();

		protected void Page_Load(object sender, System.EventArgs e)
		{
            // Response.Redirect with a single argument ends the response, so the session reads
            // below do not run for a user without a server.
            if (Session["sServidor"]==null)
            {
                Response.Redirect("logout.aspx");
        
            }
            oPers.Servidor = Session["sServidor"].ToString(); 
			oPers.DataBase = Session["sBase"].ToString();
			// The status list is bound only on first load; on postbacks its items and the user's
			// selection come from view state.
			if (!Page.IsPostBack)
			{
				oPers.Sentencia =  "fh_gestion..sp_WebConsultaCatEstatusxEntidad " +  Session["Entidad"].ToString() + ",3,1";
				dsEstatus = oPers.BuscaInfo();
				this.cboEstatus.DataTextField = "Est_Nombre";
				this.cboEstatus.DataValueField = "id_Estatus";
				this.cboEstatus.DataSource = dsEstatus;
				this.cboEstatus.DataBind();
			}
			// Runs on postbacks as well, so any typed ticket is replaced by the session value
			// before imgGuarda_Click reads it.
			this.txtTicket.Text = Session["Noincidencia"].ToString();
		}


		protected void imgGuarda_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			// Validation order matters: ticket first, then at least one of bag or service order.
			if (this.txtTicket.Text.Trim().Length==0)
			{
				oPers.ShowMessage("Debe proporcionar el Ticket", this);
				return;
			}
			if(this.txtNoBolsa.Text.Trim().Length==0 && this.txtNoOS.Text.Trim().Length==0 )
			{	
				
				oPers.ShowMessage("Debe proporcionar la informacion requerida",this);
				return;
			}

			if(this.txtNoBolsa.Text.Trim().Length==0 && this.txtNoOS.Text.Trim().Length==0 )
			{
				oPers.ShowMessage("Debe proporcionar la informacion requerida",this);
				return;
			}

			// Together with the next two checks, this enforces exactly one of bag or service
			// order. A service order needs a status other than "-1". A bag must keep "-1".
			if(this.cboEstatus.SelectedItem.Value=="-1" && this.txtNoBolsa.Text.Trim().Length==0 && this.txtNoOS.Text.Trim().Length >0 )
			{
				oPers.ShowMessage("Debe proporcionar el estatus a registrar",this);
				return;
			}
			
			if(this.txtNoBolsa.Text.Trim().Length>0 && this.cboEstatus.SelectedValue!="-1" && this.txtNoOS.Text.Trim().Length ==0)
			{

				 oPers.ShowMessage("NO debe proporcionar estatus en el registro de bolsa",this);
				return;
			}
			
			if(this.txtNoBolsa.Text.Trim().Length>0 && this.txtNoOS.Text.Trim().Length>0)
			{
				oPers.ShowMessage("solo se permite registrar No. de bolsa o No. de OS",this);
				return;
			}
		
		
				string lsConn = "server='" + System.Configuration.ConfigurationManager.AppSettings["Servidor_10_10_4_5"] + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + Session["sBase"].ToString() + "'";
				// The connection and transaction are handed to TerminaServicio, so its database
				// work joins this transaction and is kept or undone as a whole below.
				IDbConnection Conn = new SqlConnection(lsConn);
				Conn.Open();
		
				IDbTransaction vlTransac = Conn.BeginTransaction();
		
				//TERMINA SERVICIO
				SelroLin.TerminaServicio oTerminaServicio = new SelroLin.TerminaServicio();
				oTerminaServicio.Servidor = Session["sServidor"].ToString();
				oTerminaServicio.Coneccion = Conn;
				oTerminaServicio.Transaccion = vlTransac;
				String Estatus = "";
				// A status text is sent only for a service-order registration. A bag registration
				// sends an empty reason, and so does the status with value "16". For example, bag
				// "B1" gives "", while OS "5" with a chosen status sends that status's display
				// text.
				if(this.txtNoBolsa.Text.Trim().Length == 0)
				{
					if (this.cboEstatus.SelectedValue != "16") //NO NOTIFICADA
					{
						Estatus =  this.cboEstatus.SelectedItem.Text;
					}
					else
						Estatus = "";
				}
			
				oTerminaServicio.Motivo = Estatus;
				oTerminaServicio.Ticket = this.txtTicket.Text;
				oTerminaServicio.Id_Aplicacion = 6; //Este ID se usa para tener la relacion con el nombre de la aplicacion en la tabla aplicacion, por eso en base de datos es llamada id_aplicacion
				oTerminaServicio.Latitud = ""; 
				oTerminaServicio.Longitud = ""; 
				oTerminaServicio.NodeBolsa =  this.txtNoBolsa.Text;
				oTerminaServicio.NoOS = this.txtNoOS.Text;
				oTerminaServicio.ID_Persona = Session["id_Persona"].ToString();
				oTerminaServicio.ContactoPOD = this.txtContacto.Text.Trim();
				try
				{
					// A false result rolls back but still shows Resultado, so the user sees the
					// reason the ticket was not processed.
					if (oTerminaServicio.ProcesaTicket() == true)
					{
						vlTransac.Commit();
					}
					else
					{
						vlTransac.Rollback();
					}
					oPers.ShowMessage(oTerminaServicio.Resultado ,this);
				}
				catch(Exception ex)
				{
					// The error is traced before the rollback attempt, whose own failure is
					// ignored, so the user always gets the generic message.
					System.Diagnostics.Trace.TraceError(ex.ToString());
					try { vlTransac.Rollback(); } catch (Exception) { }
					oPers.ShowMessage("No se proceso el aviso del ticket" ,this);
				}
				finally
				{
					Conn.Close();
				}
			}

		protected void imgRegresa_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			Response.Redirect("fh_detalleincidencias.aspx");
		}
		}
		}
