/*
 * Records the delivery date, time, contact and optional motive for the incident held in session
 * and closes its service. On first load it reads the order's committed date and the start of the
 * latest detail step, which becomes the lower bound for the entered date, and fills the motive
 * list. imgGuarda_Click opens one transaction: if the incident already has a POD or NOTDELV row it
 * only calls oPelvaVia again, otherwise oTermina.ProcesaTicket runs, a notice is mailed and the
 * work commits. For entity 173 a long-distance check may send a second mail; both mail helpers
 * catch every exception.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Net.Mail;
using System.Net;

namespace SylaLio
{
	public class fh_GeneraPOD : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlHead Head1;
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected System.Web.UI.WebControls.Label lbTitulo;
		protected System.Web.UI.WebControls.Label lbIncidencia;
		protected System.Web.UI.WebControls.Label lbId;
		protected System.Web.UI.WebControls.TextBox TXT_Id;
		protected System.Web.UI.WebControls.Label Label1;
		protected System.Web.UI.WebControls.TextBox txtOrden;
		protected System.Web.UI.WebControls.Label lbContacto;
		protected System.Web.UI.WebControls.TextBox ed_Contacto;
		protected System.Web.UI.WebControls.Label lbFechaEntrega;
		protected System.Web.UI.WebControls.Label lbHoraEntrega;
		protected TMSWebControls.AdvTimeEdit Ed_HoraEntrega;
		protected System.Web.UI.WebControls.Label lbMotivo;
		protected System.Web.UI.WebControls.DropDownList cboMotivoNoEntrega;
		protected System.Web.UI.WebControls.ImageButton imgRegresar;
		protected System.Web.UI.WebControls.ImageButton imgGuarda;
		protected Westwind.Web.Controls.jQueryDatePicker dtFechaEntrega;
		/// <summary>
		/// SQL text buffer shared by CaragaCboEstatus and imgGuarda_Click before being passed to
		/// oPers.Sentencia.
		/// </summary>
		string strSQL="";

		protected System.Web.UI.WebControls.DropDownList CBO_Mensajes;
		clsPersLorraVio oPers=new clsPersLorraVio();
		PelvaVia.Persistencia oPelvaVia=new PelvaVia.Persistencia();
		SelroLin.TerminaServicio oTermina=new SelroLin.TerminaServicio();
		protected System.Web.UI.WebControls.Label lbFecha_Anterior;
		protected System.Web.UI.WebControls.Label lbFechaSolEntrega;
		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Ticket and order boxes are overwritten from session on every request; NoIncidencia
			// and No_Orden must be set or ToString throws.
			oPers.Servidor=Session["sServidor"].ToString();
			oPers.DataBase=Session["sBase"].ToString();
			TXT_Id.Text=Session["NoIncidencia"].ToString();
			txtOrden.Text=Session["No_Orden"].ToString();
			if (!IsPostBack)
			{
				// odi_fechacompromiso is read under the alias osa_fechasolentrega, and the rest of
				// Page_Load refers to it only by that alias.
				oPers.Sentencia = "select odi_fechacompromiso osa_fechasolentrega,i.inc_fecha_alta,odi_contactodestino";
				oPers.Sentencia +=" from fhl..ordendistribucion od with (nolock)   ";
				oPers.Sentencia += " inner join fh_gestion..fh_incidencia i  with (nolock)   on i.id_incidencia = od.id_incidencia ";
				oPers.Sentencia +=" where i.id_incidencia ="+Session["NoIncidencia"].ToString().Trim();
				DataSet Ds=oPers.BuscaInfo();				
				if(Ds.Tables[0].Rows.Count>0)
				{
					// A null committed date skips the field fills and the step lookup, leaving
					// lbFecha_Anterior empty, which later turns off the date check in
					// imgGuarda_Click.
					if(Ds.Tables[0].Rows[0]["osa_fechasolentrega"]!=System.DBNull.Value)
					{
						// Latest detail step by highest ide_secuencia, excluding processes 120 and
						// 121; its start time becomes lbFecha_Anterior, the earliest date a save
						// accepts.
						oPers.Sentencia = "select top 1 ide_secuencia,ide_fechainicio";
						oPers.Sentencia +=" from fH_gestion..fh_incidenciadetalle  where id_incidencia="+Session["NoIncidencia"].ToString().Trim();
						oPers.Sentencia +=" and id_Proceso not in (120,121) order by ide_secuencia desc";
						DataSet Ds1=oPers.BuscaInfo();
						// The committed date prefills both the date picker and the time control
						// before the step check, so they are filled even when saving is then
						// hidden.
						dtFechaEntrega.Text = DateTime.Parse(Ds.Tables[0].Rows[0]["osa_fechasolentrega"].ToString()).ToShortDateString();
						Ed_HoraEntrega.Time=DateTime.Parse(Ds.Tables[0].Rows[0]["osa_fechasolentrega"].ToString());
						if(Ds1.Tables[0].Rows.Count>0)
						{
							if(Ds1.Tables[0].Rows[0]["ide_fechainicio"]!=System.DBNull.Value)
							{
								lbFecha_Anterior.Text=Ds1.Tables[0].Rows[0]["ide_fechainicio"].ToString();
							}
							else
							{
								// Without a started step there is no lower bound, so saving is
								// hidden and the return leaves the motive list unloaded.
								oPers.ShowMessage("No se ha iniciado el proceso de entrega a cliente",this);
								imgGuarda.Visible=false;
								return;
							}
						}
						else
						{
							oPers.ShowMessage("No se ha iniciado el proceso de entrega a cliente",this);
							imgGuarda.Visible=false;
							return;
						}
						ed_Contacto.Text=Ds.Tables[0].Rows[0]["odi_contactodestino"].ToString().Trim();
						lbFechaSolEntrega.Text=Ds.Tables[0].Rows[0]["osa_fechasolentrega"].ToString();
					}
				}				
				else
				{
					// No order row for the incident: saving is hidden, lbFecha_Anterior gets a
					// fixed floor value and the method returns before the motive list is filled.
					oPers.ShowMessage("Debe de completarse el proceso para terminar el servicio",this);
					imgGuarda.Visible=false;
					lbFecha_Anterior.Text="01/01/1900 00:00";
					return;
				}
				CaragaCboEstatus();
			} 
		}
		/// <summary>
		/// Fills cboMotivoNoEntrega with a placeholder valued -1 followed by the statuses linked to
		/// entity 173 with id 16. It runs only on first load, so postbacks do not append the items
		/// again.
		/// </summary>
		private void CaragaCboEstatus()
		{
			strSQL = "selecT s.id_estatus,est_nombre from fh_gestion..fh_estatus s with (nolock)";
			strSQL += " inner join fh_gestion..fh_estatusentidad  se with (nolock) on s.id_estatus=se.id_estatus";
			strSQL += " where se.id_entidad=173 and s.id_Estatus=16 order by 1";

			oPers.Sentencia = strSQL;
			DataSet Ds = oPers.BuscaInfo();
			ListItem li=new ListItem("Sel.","-1");
			cboMotivoNoEntrega.Items.Add(li);
			foreach (DataRow dr in Ds.Tables[0].Rows)
			{				
				li=new ListItem();
				li.Text=dr["est_nombre"].ToString();
				li.Value=dr["id_estatus"].ToString();
				cboMotivoNoEntrega.Items.Add(li);
			}
			li=null;

		}
		protected void imgGuarda_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			bool lbSWOk=false;

			// The entered date plus the time control's zero-padded hour and minute (hour 9, minute
			// 5 give "09:05") must not be earlier than the latest step's start; an empty
			// lbFecha_Anterior skips this check.
			if(lbFecha_Anterior.Text!="" && DateTime.Parse(dtFechaEntrega.Text+" "+Ed_HoraEntrega.Hour.ToString().PadLeft(2,'0')+":"
				+Ed_HoraEntrega.Minute.ToString().PadLeft(2,'0'))< DateTime.Parse(lbFecha_Anterior.Text))
			{
				oPers.ShowMessage("La fecha proporcionada no es correcta", this);
			}
			else
				if(cboMotivoNoEntrega.SelectedValue=="-1")
			{
				oPers.ShowMessage("Debe seleccionar una opcion valida", this);
			}
			else
			{
				string lsServidor = Session["sServidor"].ToString();

				// The connection uses AppSettings credentials; the finally block closes it on
				// every exit, including the early returns inside the try.
				string ConnectionStringNT = "server='"+Session["sServidor"].ToString()+"'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='"+Session["sBase"].ToString()+"'";
				SqlConnection cnnNT = new SqlConnection(ConnectionStringNT);
				cnnNT.Open();
				try
				{
				System.Data.IDbConnection cnn = cnnNT;
				System.Data.IDbTransaction trnCntrl;
				
				// Every query and call below shares trnCntrl and cnn, so they all commit or roll
				// back together.
				trnCntrl = cnnNT.BeginTransaction();
		
				if(Session["NoIncidencia"]!=null)
				{
					string lsTicket=Session["NoIncidencia"].ToString().Trim();
					string sFolio="";

					string sMotivoNoEntrega = "";
					// Motive text is kept only for a selected index of 2 or more whose value is
					// above 1; index 1 with value 16 first gets the text, then the check after
					// this block clears it, so the first real status is saved with no motive.
					if(!(cboMotivoNoEntrega.SelectedIndex<1))
					{
						if(cboMotivoNoEntrega.SelectedItem.Value!="-1")
						{
							if(int.Parse(cboMotivoNoEntrega.SelectedItem.Value)>1)
							{
								sMotivoNoEntrega=cboMotivoNoEntrega.SelectedItem.Text.Trim();
							}
							else sMotivoNoEntrega="";
						}
						else
						{
							// The open transaction is not committed here; closing the connection
							// in finally rolls it back.
							oPers.ShowMessage("Seleccione un motivo", this);
							return;
						}
					}

					if(cboMotivoNoEntrega.SelectedIndex==1) sMotivoNoEntrega="";

				
				// If the incident already has a POD or NOTDELV row in b2b_3b3cab, the ticket is
				// not processed again and only the matching oPelvaVia call runs.
				strSQL = "select * from b2b_3b3cab where id_incidencia="+Session["NoIncidencia"].ToString().Trim()+"";
				strSQL += " and (c3b3_SSHShipDescription='POD' or c3b3_SSHShipDescription='NOTDELV')";
				oPers.Sentencia= strSQL;

				DataSet Ds=oPers.BuscaInfo(trnCntrl,cnn);
				if(Ds.Tables[0].Rows.Count>0)
				{
					// The first matching row decides the branch: POD passes the order number with
					// "DPD", NOTDELV the ticket with "OND". When the call returns false nothing is
					// committed and the later Close rolls the transaction back without a message.
					if(Ds.Tables[0].Rows[0]["c3b3_SSHShipDescription"].ToString().Trim()=="POD") 
					{
						if(oPelvaVia.Genera3b3POD(txtOrden.Text.Trim(),"DPD",cnn,trnCntrl)) 
						{
							oPers.ShowMessage("Archivo generado",this); 
							trnCntrl.Commit();
							cnnNT.Close();
							Ds = null;
							return;
						}
					}
					else if(Ds.Tables[0].Rows[0]["c3b3_SSHShipDescription"].ToString().Trim()=="NOTDELV")
					{
						if(oPelvaVia.Genera3b3OND(Session["NoIncidencia"].ToString().Trim(),"OND",cnn,trnCntrl))
						{
							oPers.ShowMessage("Archivo generado",this); 
							trnCntrl.Commit();
							cnnNT.Close();
							Ds = null;
							return;
						}
					}
				}
				else
				{
				// oTermina works on the same connection and transaction, so its changes commit or
				// roll back with the queries below.
				oTermina.Servidor=lsServidor;
				oTermina.Coneccion=cnn;
				oTermina.Transaccion=trnCntrl;

				oTermina.Motivo=sMotivoNoEntrega;
				oTermina.Ticket=lsTicket;

				oTermina.ID_Persona=Session["id_persona"].ToString();
				oTermina.Id_Aplicacion=6;
				// Built as year, two-digit month and day, a space and HH:mm; month 3, day 5, hour
				// 9 and minute 5 give the year followed by "0305 09:05".
				oTermina.NuevaFechaPOD=DateTime.Parse(dtFechaEntrega.Text).Year.ToString()+DateTime.Parse(dtFechaEntrega.Text).Month.ToString().PadLeft(2,'0')
					+DateTime.Parse(dtFechaEntrega.Text).Day.ToString().PadLeft(2,'0')+" "+Ed_HoraEntrega.Hour.ToString().PadLeft(2,'0')+":"
					+Ed_HoraEntrega.Minute.ToString().PadLeft(2,'0');
				oTermina.ContactoPOD=ed_Contacto.Text.Trim();
				oTermina.CodigoAlerta="FHWebApp";
				if(oTermina.ProcesaTicket())
				{
					// Server time is read inside the transaction for the mail body, so the notice
					// shows database time rather than web server time.
					oPers.Sentencia="select getdate()";
					DataSet Ds1 = new DataSet();
					Ds1=oPers.BuscaInfo(trnCntrl,cnn);


					//Mandar correo de aviso para el ejecutivo
					oPers.Sentencia="select i.id_estatus, max(ide_fechatermino)";
					oPers.Sentencia+=" as UltimaFecha,est_Nombre  from fh_gestion..fh_incidencia i ";
					oPers.Sentencia+=" inner join fh_gestion..fh_incidenciadetalle  ide  on ide.id_incidencia=i.id_incidencia";
					oPers.Sentencia+=" inner join Fh_gestion..fh_estatus est on est.id_estatus=i.id_estatus";
					// Picks the latest step outside processes 120 and 121 by highest ide_secuencia
					// and reports the incident status with that step's latest end time; the body
					// below reads row 0, so an empty result throws and nothing is committed.
					oPers.Sentencia+=" where i.id_incidencia="+lsTicket+"and id_proceso in (select top 1 id_proceso from fh_gestion..fh_incidenciadetalle where id_incidencia="+lsTicket+" and id_proceso not in (120,121) order by ide_secuencia desc)";
					oPers.Sentencia+=" group by i.id_estatus,est_Nombre";

					DataSet Ds2 = new DataSet();
					Ds2=oPers.BuscaInfo(trnCntrl,cnn);

					// Tabs align the labels and \r separates lines; NotificaEnvioPOD catches its
					// own errors, so the commit after it still runs.
					string lsBody="Ticket\t\t\t"+TXT_Id.Text+"\r\r";
					lsBody+="Orden\t\t\t"+txtOrden.Text.Trim()+"\r";
					lsBody+="Contacto\t\t"+ed_Contacto.Text.Trim()+"\r";
					lsBody+="Fecha Entrega\t\t"+dtFechaEntrega.Text+"\r";
					lsBody+="Hora Entrega\t\t"+Ed_HoraEntrega.Hour.ToString().PadLeft(2,'0')+":"
					+Ed_HoraEntrega.Minute.ToString().PadLeft(2,'0')+"\r";
					lsBody+="Motivo\t\t\t"+cboMotivoNoEntrega.SelectedItem.Text.Trim()+"\r";
					lsBody+="Hora servidor\t\t"+Ds1.Tables[0].Rows[0][0].ToString()+"\r";
					lsBody+="Usuario\t\t\t"+Session["Id_persona"].ToString()+" "+Session["Per_Nombre"].ToString()+"\r";
					lsBody+="Fecha ultimo proceso\t"+Ds2.Tables[0].Rows[0]["UltimaFecha"].ToString().Trim()+"\r";
					lsBody+="Estatus servicio\t"+Ds2.Tables[0].Rows[0]["id_estatus"].ToString().Trim()+" "+Ds2.Tables[0].Rows[0]["est_Nombre"].ToString().Trim()+"\r\r";
					lsBody+="Codigo de alerta\tGeneraWebPOD\r";
					NotificaEnvioPOD(lsBody);



					// The commit follows the notice attempt; the long-distance check below runs
					// afterwards through the BuscaInfo overload without transaction arguments.
					trnCntrl.Commit();

					if(Session["Entidad"].ToString()=="173")
					{
						// Only for entity "173": returns the order's procedure, and a row only
						// when the distribution order's long-distance kilometres exceed zero.
						oPers.Sentencia="Select id_procedimiento from fH_CALRANEX..ordensalida where id_incidencia="+Session["NoIncidencia"].ToString().Trim()+" and (select isnull(odi_kilometrajelongdistance,0) from fhl..ordendistribucion where id_incidencia="+Session["NoIncidencia"].ToString().Trim()+")>0";
						DataSet dsOrdenes = new DataSet();
						dsOrdenes = oPers.BuscaInfo();

						if(dsOrdenes.Tables[0].Rows.Count>0)
						{
							if(int.Parse(dsOrdenes.Tables[0].Rows[0][0].ToString())==18) //Si existe el procedimiento LDD de la orden
							{
								// The left join counts the incident's mail rows (zero when none)
								// beside the long-distance kilometres; fewer than two mails leads
								// to the warning below.
								oPers.Sentencia= "select count(c.id_incidencia) NodeCorreos,isnull(odi_kilometrajeLongDistance,0) as kilometrajeLongDistance from fhl..ordendistribucion odi  with (nolock) ";
								oPers.Sentencia+= " left outer join fh_gestion..fh_correo c  with (nolock) on c.id_incidencia=odi.id_incidencia";
								oPers.Sentencia+= " where odi.id_incidencia="+lsTicket;
								oPers.Sentencia+= " group by odi_kilometrajeLongDistance";
								DataSet dsDatos = oPers.BuscaInfo();
								if(dsDatos.Tables[0].Rows.Count>0)
								{
									if(int.Parse(dsDatos.Tables[0].Rows[0][0].ToString())<2)
									{
										lsBody="Ticket\t\t"+TXT_Id.Text.Trim()+"\r\r";
										lsBody+="Orden\t\t\t"+txtOrden.Text.Trim()+"\r";
										lsBody+="Contacto\t\t"+ed_Contacto.Text.Trim()+"\r";
										lsBody+="Usuario\t\t"+Session["Id_persona"].ToString()+" "+Session["Per_Nombre"].ToString().Trim()+"\r";
										lsBody+="Km\t\t\t"+dsDatos.Tables[0].Rows[0][1].ToString()+"\r";
										lsBody+="No. de Correos\t"+dsDatos.Tables[0].Rows[0][0].ToString().Trim()+"\r";
										if(sMotivoNoEntrega.Trim().Length>0) lsBody+="Motivo\t\t"+cboMotivoNoEntrega.SelectedItem.Text.Trim()+"\r";
										// Kilometre bands pick the alert line: above 120 up to
										// 240, and above 240, each add "seguimiento incorrecto"
										// when no motive was chosen or "Cancelacion de LDD" when
										// one was; 120 or less adds none. 200 km, one mail and no
										// motive give the "menor a 240 Km" line.
										if(int.Parse(dsDatos.Tables[0].Rows[0][1].ToString())>120 && int.Parse(dsDatos.Tables[0].Rows[0][1].ToString())<=240)
										{
											if(int.Parse(dsDatos.Tables[0].Rows[0][0].ToString())<2) 
											{
												if(sMotivoNoEntrega.Trim().Length==0)	
												{
													lsBody+="Codigo de alerta\tLDD menor a 240 Km, seguimiento incorrecto\r";
												}
												else
												{
													lsBody+="Codigo de alerta\tCancelacion de LDD";
												}
											}
											else
											{
												
												if(sMotivoNoEntrega.Trim().Length>0)	
												{
													lsBody+="Codigo de alerta\tCancelacion de LDD";
												}
											}
										}
										if(int.Parse(dsDatos.Tables[0].Rows[0][1].ToString())>240)
										{
											if(int.Parse(dsDatos.Tables[0].Rows[0][0].ToString())<2)
											{
												if(sMotivoNoEntrega.Trim().Length==0)
												{
													lsBody+="Codigo de alerta\tLDD mayor a 240 Km, seguimiento incorrecto\r";
												}
												else
												{
													lsBody+="Codigo de alerta\tCancelacion de LDD";
												}
											}
											else
											{
												
												if(sMotivoNoEntrega.Trim().Length>0)	
												{
													lsBody+="Codigo de alerta\tCancelacion de LDD";
												}
											}
										}

										//Si existen menos de 2 correos la entrega no se realizo
										//por lo que se manda correo de advertencia
										NotificaLDDNoCorrecto(lsBody,sMotivoNoEntrega.Trim().Length>0);
									}
								}
							}
						}
					}
				}
				else
				{
					// ProcesaTicket failed: everything done in this transaction is undone, and
					// oTermina.Resultado is still shown below.
					trnCntrl.Rollback();
				}
				oPers.ShowMessage(oTermina.Resultado,this);
				}
				}
				// Closing here and again in finally is harmless, because Close on an already
				// closed SqlConnection does nothing.
				cnnNT.Close();
				trnCntrl = null;
				cnn = null;
				}
				finally
				{
					cnnNT.Close();
				}
				
			}

		}

		protected void imgRegresar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			// Server.Transfer hands the request to the incident detail page on the server, so the
			// browser URL stays unchanged.
			Server.Transfer("fh_detalleincidencias.aspx");
		}

		/// <summary>
		/// Sends the delivery notice. It stops without mail when the SMTP server parameter for the
		/// session entity or the recipient parameter under id_persona 27 is missing; sender, host,
		/// credentials and port come from the first row of sp_FHL_ParametrosCorreo. Every
		/// exception, from lookup or send, is swallowed, so the caller's save goes on.
		/// </summary>
		private void NotificaEnvioPOD(string Body)
		{

			MailMessage mmCorreo = new MailMessage();
			string lsServidorCorreoSMTP="";
			string lsCorreoDestinoPOD="";
			try
			{
				oPers.Sentencia="select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='ID_ServidorCorreoSMTP' and id_persona= "+Session["Entidad"].ToString();
				DataSet Ds = oPers.BuscaInfo();
				if(Ds.Tables[0].Rows.Count>0)
				{
					lsServidorCorreoSMTP=Ds.Tables[0].Rows[0][0].ToString().Trim();
				}
				else return;

				oPers.Sentencia="select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='ID_CorreoAVisoPOD' and id_persona=27";
				Ds = oPers.BuscaInfo();
				if(Ds.Tables[0].Rows.Count>0)
				{
					lsCorreoDestinoPOD=Ds.Tables[0].Rows[0][0].ToString().Trim();
				}
				else return;

				// consulta la configuracion de correos
				DataSet DsCorreo = new DataSet();
				oPers.Sentencia="EXec FH_GESTION..sp_FHL_ParametrosCorreo";
				DsCorreo=oPers.BuscaInfo();
				string sCuenta=DsCorreo.Tables[0].Rows[0]["Usuario"].ToString().Trim();
				string sCuentaDestino=lsCorreoDestinoPOD;
			
				// The subject combines the session database name, the ticket and the order
				// reference.
				mmCorreo = new MailMessage(sCuenta,sCuentaDestino,"Administrador de servicios FHL."+Session["sBase"].ToString().Trim()+" Generacion de POD Ticket "+TXT_Id.Text+" Referencia del cliente "+txtOrden.Text.Trim(),Body);
				SmtpClient server = new SmtpClient(DsCorreo.Tables[0].Rows[0]["Servidor"].ToString().Trim());
				server.Credentials=new NetworkCredential(DsCorreo.Tables[0].Rows[0]["Usuario"].ToString().Trim(),DsCorreo.Tables[0].Rows[0]["Password"].ToString().Trim());
				// A non-numeric PuertoSMTP makes int.Parse throw, which the outer catch swallows,
				// so no mail is sent.
				server.Port=int.Parse(DsCorreo.Tables[0].Rows[0]["PuertoSMTP"].ToString());
				try
				{
					server.Send(mmCorreo);
					mmCorreo=null;
				}
				catch
				{

				}


			}
			catch
			{

			}



		}
		/// <summary>
		/// Sends the long-distance warning. OND false picks the ID_CorreoAVisoLDDMal recipient and
		/// "Validación" in the subject; true picks ID_CorreoAvisoCancelaLDDViaOND and "Cancelacion
		/// ". Both recipients are read under id_persona 173, missing parameters end it silently and
		/// all exceptions are swallowed.
		/// </summary>
		private void NotificaLDDNoCorrecto(string Body,bool OND)
		{

			MailMessage mmCorreo = new MailMessage();
			string lsServidorCorreoSMTP="";
			string lsCorreoDestino="";
			try
			{
				oPers.Sentencia="select pag_valor from fh_gestion..fh_gestionparametro with (nolock) where pag_parametro ='ID_ServidorCorreoSMTP' and id_persona= "+Session["Entidad"].ToString();
				DataSet Ds = oPers.BuscaInfo();
				if(Ds.Tables[0].Rows.Count>0)
				{
					lsServidorCorreoSMTP=Ds.Tables[0].Rows[0][0].ToString().Trim();
				}
				else return;

				string sCorreo="";
				if(!OND) sCorreo="ID_CorreoAVisoLDDMal";
				else sCorreo="ID_CorreoAvisoCancelaLDDViaOND";


				oPers.Sentencia="select pag_valor from fh_gestion..fh_gestionparametro  with (nolock) where pag_parametro ='"+sCorreo+"' and id_persona=173";
				Ds = oPers.BuscaInfo();
				if(Ds.Tables[0].Rows.Count>0)
				{
					lsCorreoDestino=Ds.Tables[0].Rows[0][0].ToString().Trim();
				}
				else return;
				// sCorreo is reused: after the recipient lookup it holds the subject word instead
				// of the parameter name.
				if(!OND) sCorreo="Validación";
				else sCorreo="Cancelacion ";
				// consulta la configuracion de correos
				DataSet DsCorreo = new DataSet();
				oPers.Sentencia="EXec FH_GESTION..sp_FHL_ParametrosCorreo";
				DsCorreo=oPers.BuscaInfo();
				string sCuenta=DsCorreo.Tables[0].Rows[0]["Usuario"].ToString().Trim();
				string sCuentaDestino=lsCorreoDestino;
			
				mmCorreo = new MailMessage(sCuenta,sCuentaDestino,"Administrador de Servicios FHL.   "+Session["sBase"].ToString().Trim()+"  "+sCorreo+" LDD Ticket "+TXT_Id.Text,Body);
				
				SmtpClient server = new SmtpClient(DsCorreo.Tables[0].Rows[0]["Servidor"].ToString().Trim());
				server.Credentials=new NetworkCredential(DsCorreo.Tables[0].Rows[0]["Usuario"].ToString().Trim(),DsCorreo.Tables[0].Rows[0]["Password"].ToString().Trim());
				server.Port=int.Parse(DsCorreo.Tables[0].Rows[0]["PuertoSMTP"].ToString());
				
				try
				{
					server.Send(mmCorreo);
					mmCorreo=null;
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
