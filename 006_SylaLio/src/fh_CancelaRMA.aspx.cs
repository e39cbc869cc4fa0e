/*
 * Cancels the ticket whose number and order are held in the session. The save handler first
 * requires a reason. It then opens one connection and transaction and checks whether the ticket
 * already has status 2. Next it runs the order procedures, writes the affected items to a
 * temporary XML file and runs the cancellation procedure, then calls Genera3b3SSG. Only when that
 * call returns true does it mark the ticket as status 2 with the reason appended and commit. After
 * the commit, NotificaCancelacion reads the XML file back and emails the item list. Any exception
 * inside the transaction rolls everything back and shows a failure message.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Globalization;
using System.Threading;
using System.Data.SqlClient;
using System.Net.Mail;
using System.IO;


namespace SylaLio
{
	public class fh_CancelaRMA : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected System.Web.UI.WebControls.Label lbTitulo;
		protected System.Web.UI.WebControls.Label lbIncidencia;
		protected System.Web.UI.WebControls.Label lbId;
		protected System.Web.UI.WebControls.TextBox TXT_Id;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.TextBox txtOrden;
		protected System.Web.UI.WebControls.Label lbMotivo;
		protected System.Web.UI.WebControls.TextBox TXT_Motivo;
		protected System.Web.UI.WebControls.ImageButton imgRegresar;
		protected System.Web.UI.WebControls.ImageButton imgGuarda;
		protected System.Web.UI.WebControls.DropDownList CBO_Mensajes;
		protected System.Web.UI.WebControls.Label lbFecha_Anterior;

		string strSQL="";
		private string connectionString="";
		private int IDIncidencia=0;
		clsMensajes oMensajes=new clsMensajes();
		private clsPersLorraVio oPers=new clsPersLorraVio();
		private PelvaVia.Persistencia oPersCalranex=new PelvaVia.Persistencia();


		protected void Page_Load(object sender, System.EventArgs e)
		{
			connectionString="server='" +Session["sServidor"].ToString().Trim()+ "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='"+ Session["sBase"].ToString().Trim()+"'";
			oMensajes.Idioma=Session["lang"].ToString();
			oMensajes.Pagina="fh_CancelaRMA";
			//traslado de parametros
			TXT_Id.Text=Session["NoIncidencia"].ToString();
			// Both text boxes are refilled from the session on every request, postbacks included.
			txtOrden.Text=Session["No_Orden"].ToString();
			if (!IsPostBack)
			{IDIncidencia=Convert.ToInt32(Session["NoIncidencia"]);}


			string strLenguaje=Session["lang"].ToString();
			if (strLenguaje!=null)
			{
				if (Session["lang"]==null)
					Session.Add("lang",strLenguaje);
				if (strLenguaje!="")
				{
					try
					{
						// CreateSpecificCulture on the next line turns a neutral code such as "es"
						// into a specific culture, so numbers and dates can be formatted. An
						// unsupported code shows a message and stops the load.
						System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(strLenguaje); 
						System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(strLenguaje);
					}
					catch
					{
						oPers.ShowMessage("Idioma no soportado",this);
						return;
					}
				}
			}
		}

		protected void imgGuarda_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			
			bool Respuesta=false;
            bool Result=false;
			// A blank or whitespace-only reason stops the save before any connection is opened.
			if 	(TXT_Motivo.Text.Trim().Length==0)
            {
                oPers.ShowMessage("Es necesario proporcionar un motivo de cancelacion", this);
            }
            else 
			{
				int numIncidencia=Convert.ToInt32(Session["NoIncidencia"]);
				// The quotes are doubled because the order is embedded in SQL strings.
				string orden=Session["No_orden"].ToString().Replace("'", "''");
				string strConexion ="server='" +Session["sServidor"].ToString()+"'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='"+Session["sBase"].ToString()+"'";
                IDbConnection myConn = new SqlConnection(strConexion);
                myConn.Open();
                // Every statement up to the status update runs on this connection and transaction,
                // so one rollback undoes all of them.
                IDbTransaction tran = myConn.BeginTransaction();
				//evalua si este ticket aun no ha sido cancelado 
                strSQL="SELECT * FROM fh_Gestion..fh_incidencia WHERE (Id_Incidencia = "+numIncidencia + ") and id_estatus=2";
                oPers.Sentencia=strSQL;
                DataSet myDataSet=oPers.BuscaInfo(tran, myConn);
                // Status 2 is what this method sets on success, so a match means the ticket was
                // already cancelled. The early return has to roll back and close the connection
                // itself.
                if (myDataSet.Tables[0].Rows.Count>0)
				{
                    tran.Rollback();
                    myConn.Close();
                    myConn = null;
                    oPers.ShowMessage("Ya fue procesado este ticket", this);
                    return;
				}
				//revisa orden de salida para esta orden de venta, para obtener el RMA
				strSQL="sp_b2b3b14 '"+orden+"',0,1";
                oPers.Sentencia=strSQL;
                try 
				{
                    myDataSet=oPers.BuscaInfo(tran, myConn);
				// Lists each reserved item line (product key and serial) for the orders tied to
				// this ticket. The left join leaves Serie null when no serial row matches.
				oPers.Sentencia="	select id_ordensalidadetalleapartado, p.ClaveProducto, esl.Serie	from ordensalidadetalleapartado osda ";
				oPers.Sentencia+="	    inner join ordensalidadetalle osd on osd.ID_OrdenSalidaDetalle=osda.ID_OrdenSalidaDetalle ";
				oPers.Sentencia+="	    inner join ordensalida os on osd.ID_OrdenSalida =os.ID_OrdenSalida ";
				oPers.Sentencia+="	    inner join producto p on p.producto=osda.producto ";
				oPers.Sentencia+="	    left join existenciaserielote esl on esl.almacen=osda.almacen and esl.producto=osda.producto and esl.consecutivo=osda.consecutivo ";
				oPers.Sentencia+="  where os.id_incidencia= "+numIncidencia;
				DataSet myDataSet2=oPers.BuscaInfo(tran, myConn);
				// The affected items are saved to a file named after the ticket, in the
				// temporary folder, so the notification can list them after commit.
				if (myDataSet2.Tables[0].Rows.Count>0) 
				{ 	myDataSet2.WriteXml(Path.Combine(Path.GetTempPath(), "CancelRMA" + Session["NoIncidencia"].ToString() + ".xml"));}
					// The reason's quotes are doubled for the SQL string.
					strSQL="Sp_b2bCancelaRMA '"+orden+"' ,173,'"+TXT_Motivo.Text.Replace("'", "''")+"' ";
					oPers.Sentencia=strSQL;
					DataSet myDataSet3=oPers.BuscaInfo(tran, myConn);

					// Only a true result leads to the status update and commit; false rolls back
					// everything, including the cancellation procedure already run on this
					// transaction.
					if (oPersCalranex.Genera3b3SSG(Session["NoIncidencia"].ToString(),ref Result,myConn,tran))
						{
							// isnull turns a missing note into empty text, and rtrim strips the
							// padding added by the nchar conversion, so the reason is appended
							// with no separator: a note "abc" plus the reason "x" becomes "abcx".
							strSQL="UPDATE fh_gestion..fh_incidencia set id_estatus=2, inc_nota= rtrim(convert(nchar(1350),isnull(inc_nota,''))) + '" + TXT_Motivo.Text.Replace("'", "''")+"'  WHERE (Id_Incidencia = " + numIncidencia + ")";
							oPers.Sentencia=strSQL;
							oPers.Ejecuta(myConn, tran);
						tran.Commit();
						Respuesta=true;
						// NotificaCancelacion queries without the transaction, so the data object
						// is pointed back at the session's server and database first.
						oPers.Servidor = Session["sServidor"].ToString();
						oPers.DataBase = Session["sBase"].ToString();
						// Runs only after the commit, so a mail failure cannot undo the
						// cancellation.
						NotificaCancelacion();
						}
						else{
						tran.Rollback();
						}
                }
				catch (Exception)
				{ 
                    // Any failure leaves Respuesta false, which leads to the failure message.
                    tran.Rollback();
                }
                myConn.Close();
                myConn = null;
                if (Respuesta) 
				{                          
                    oPers.ShowMessage("Cancelación realizada", this);
				}
				else 
				{                          
                    oPers.ShowMessage("No se Realizo la cancelación ", this);
				}
				
			}//if validacion de mensajes
		
		}//metodo

		protected void imgRegresar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			Response.Redirect("FH_DetalleIncidencias.aspx");
		}
		//notifica por correo la cancelacion del ticket
		private void NotificaCancelacion()
		{
			 
			// These stay empty when the matching parameter rows are missing.
			string mailFrom="";
			string mailTo="";
			string strBody="";
			DataSet myDataSetLabel;

			try
			{
				//busca correo desde donde saldra el email
				oPers.Sentencia="select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='ID_ServidorCorreoSMTP' and id_persona= " + Convert.ToInt32(Session["entidad"].ToString().Trim());
				DataSet myDataset=oPers.BuscaInfo();
				if (myDataset.Tables[0].Rows.Count>0) 
				{mailFrom=myDataset.Tables[0].Rows[0][0].ToString().Trim();} 

				//buscar una direccion de correo electronico donde se reportaran las cancelaciones
				
				oPers.Sentencia="select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='ID_b2b_CorreoCancelacionRMA' and id_persona= " + Convert.ToInt32(Session["entidad"].ToString().Trim());
				myDataset=oPers.BuscaInfo();
				
				if (myDataset.Tables[0].Rows.Count>0) 
				{mailTo=myDataset.Tables[0].Rows[0][0].ToString().Trim();}
				
				strBody+="Ticket: " + Session["NoIncidencia"].ToString() + "\n";
				strBody+="RMA: "+ Session["No_orden"].ToString()+ "\n" ;
				// Builds the date as year, month and day run together, with month 3 and day 5
				// padded to 03 and 05.
				strBody+="Transaction Date: " +  DateTime.Now.Year.ToString() + DateTime.Now.Month.ToString().PadLeft(2,'0') + DateTime.Now.Day.ToString().PadLeft(2,'0') + "\n";

				strBody+="Item:\n";
				
				myDataSetLabel=new DataSet();
				// If this save wrote no file, ReadXml throws and the outer catch ends the
				// notification without sending mail.
				myDataSetLabel.ReadXml(Path.Combine(Path.GetTempPath(), "CancelRMA" + Session["NoIncidencia"].ToString() + ".xml"));
				foreach( DataRow myRow in  myDataSetLabel.Tables[0].Rows)
				{
					{ strBody+=  myRow["Claveproducto"].ToString() + "\t" +  myRow["Serie"].ToString().Trim() + "\n";}
				}
				DataSet myParametrosCorreo=new DataSet();
				// The first row of this result supplies the sender address, the SMTP server, the
				// credentials and the port.
				oPers.Sentencia="EXec FH_GESTION..sp_FHL_ParametrosCorreo";
				myParametrosCorreo=oPers.BuscaInfo();

				// An empty recipient makes this constructor throw, and the outer catch then
				// absorbs it.
				MailMessage mMailMessage=new MailMessage(myParametrosCorreo.Tables[0].Rows[0]["Usuario"].ToString().Trim(),mailTo.Trim(), "RMA Cancel:" + Session["No_orden"].ToString(), strBody);
				System.Net.Mail.SmtpClient mSMTPClient=new System.Net.Mail.SmtpClient(myParametrosCorreo.Tables[0].Rows[0]["Servidor"].ToString().Trim());
				mSMTPClient.Credentials = new System.Net.NetworkCredential(myParametrosCorreo.Tables[0].Rows[0]["Usuario"].ToString().Trim(), myParametrosCorreo.Tables[0].Rows[0]["Password"].ToString().Trim());
				// A non-numeric port throws into the outer catch.
				mSMTPClient.Port=int.Parse(myParametrosCorreo.Tables[0].Rows[0]["PuertoSMTP"].ToString());

				try
				{
					// Send errors are swallowed here, so the page still reports the cancellation
					// as done.
					mSMTPClient.Send(mMailMessage);
					mMailMessage=null;
				}
				catch
				{
				}
			}
			catch
			{
			}
		}
	}
}
