/*
 * Lists candidate references within a date range and a text filter, and attaches the checked ones
 * to the manifest whose id is held in session. On first load a day count read from a parameter
 * table sets the default range, then cargaManifiestosActivos runs a stored procedure and binds the
 * grid, whose header texts come from oPers.GetHeader. imgGuarda_Click reads the checked rows from
 * the grid's first column, which must be a CheckBoxColumn, and runs one assign call per row inside
 * a single transaction, so either every checked row is attached or none is. After a commit it
 * reloads two sibling frames of the parent window.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using DataGridControls;

namespace SylaLio
{
	public class FH_ManifiestoDet : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected System.Web.UI.WebControls.DataGrid GrManifiestosActivos;
		protected System.Web.UI.WebControls.ImageButton imgGuarda;
		protected System.Web.UI.WebControls.ImageButton imgSeleccionaTodos;
		protected System.Web.UI.WebControls.CheckBox chkSelTodos;
		protected System.Web.UI.WebControls.TextBox txtDescripcion;


		/// <summary>
		/// Connection and filter values are copied from session on every request, and oPers gets
		/// the server and database in Page_Load before any handler runs a query.
		/// </summary>
		private string lsServidor="";
		private string lsBase="";
		private string lsIdPersona="";
		private string lsEntidad="";
		/// <summary>
		/// Compact year-month-day strings, rebuilt from the date pickers by cargaManifiestosActivos
		/// before each search.
		/// </summary>
		private string lsFecIni="";
		private string lsFecFin="";
		private clsPersLorraVio oPers=new clsPersLorraVio();

		protected Westwind.Web.Controls.jQueryDatePicker da_Ini;
		protected Westwind.Web.Controls.jQueryDatePicker da_Fin;
		protected System.Web.UI.WebControls.ImageButton imgBuscaOrden;
		protected System.Web.UI.WebControls.DropDownList CBO_Mensajes;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Every one of these session keys must be present; a missing key makes ToString throw
			// before the page renders.
			lsServidor=Session["sServidor"].ToString();
			lsBase=Session["sBase"].ToString();
			lsIdPersona=Session["Id_persona"].ToString();
			lsEntidad=Session["Entidad"].ToString();
			oPers.Servidor=lsServidor;
			oPers.DataBase=lsBase;
			if (!IsPostBack)
			{
				oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro  with (nolock) where pag_parametro='ID_Dias_FiltroOrdenSalida'";
				DataSet Ds = oPers.BuscaInfo();
				if (Ds!=null)
				{
					da_Fin.Text = DateTime.Now.ToShortDateString();
					// The parameter holds a whole number of days N, so the range runs from N days
					// before today up to today; N = 7 puts the start seven days before the end.
					da_Ini.Text = DateTime.Now.AddDays( - int.Parse(Ds.Tables[0].Rows[0][0].ToString())).ToShortDateString();
				}
				cargaManifiestosActivos();
			}
		}
		private void cargaManifiestosActivos()
		{
			// PadLeft(2) pads with spaces and the Replace below turns them into zeros, so month 3
			// and day 5 become "03" and "05" and the value is a fixed eight-digit year-month-day
			// string.
			lsFecIni=DateTime.Parse(da_Ini.Text).Year.ToString()+DateTime.Parse(da_Ini.Text).Month.ToString().PadLeft(2)+DateTime.Parse(da_Ini.Text).Day.ToString().PadLeft(2);
			lsFecIni=lsFecIni.Replace(" ","0");
			lsFecFin=DateTime.Parse(da_Fin.Text).Year.ToString()+DateTime.Parse(da_Fin.Text).Month.ToString().PadLeft(2)+DateTime.Parse(da_Fin.Text).Day.ToString().PadLeft(2);
			lsFecFin=lsFecFin.Replace(" ","0");

			// The description has its single quotes doubled, the start date gets 00:00 and the end
			// date 23:59 so the whole last day is included, and the entity id is passed unquoted
			// as a number.
			oPers.Sentencia="execute fhl..sp_webManifiestoObtieneActivos '"+txtDescripcion.Text.Trim().Replace("'","''")+"','"+lsFecIni.Trim()+" 00:00','"+lsFecFin+" 23:59',"+lsEntidad;
			DataSet Ds=oPers.BuscaInfo();
			GrManifiestosActivos.DataSource=Ds;
			// Page-level DataBind binds every control on the page, including the grid whose
			// DataSource was just set; ItemDataBound then rewrites the header row.
			DataBind();
		}

		protected void GrManifiestosActivos_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
		{
			if (e.Item.ItemType==ListItemType.Header)
			{
				for (int x=0; x<e.Item.Cells.Count; x++)
				{
					// Each header cell's text is looked up by column position, the page object's
					// ToString text and the grid ID, replacing whatever the column declared.
					e.Item.Cells[x].Text=oPers.GetHeader(x,this.ToString(),GrManifiestosActivos.ID);
				}
			}
		}

		protected void imgGuarda_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			string lsReferencia="";
			string lsReferencia2="";
			string lsReferencia3="";
			int liInserta=0;

			SqlTransaction myTrans;
			// Abre la coneccion a SQL SERVER
			SqlConnection Tracnsaccion=new SqlConnection("server='"+oPers.Servidor+"'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='"+oPers.DataBase.Trim()+"'");
			Tracnsaccion.Open();
			oPers.Coneccion=Tracnsaccion;
			// Inicia Transaccion
			myTrans = Tracnsaccion.BeginTransaction();
			try
			{
				int liRegX;
				int x;
				// Obtiene las Referencias Seleccionadas en el DataGRid
				CheckBoxColumn cc = (CheckBoxColumn)GrManifiestosActivos.Columns[0];
				// Nothing checked: the empty transaction is rolled back and the user is asked to
				// pick a row.
				if (cc.SelectedIndexes.Length==0)
				{
					myTrans.Rollback();
					Tracnsaccion.Close();
					oPers.ShowMessage("Debes seleccionar una referencia",this);
					return;
				}

				if(cc.SelectedIndexes.Length>1)
				{
					for (int j=0;j<cc.SelectedIndexes.Length;j++)
					{
						liRegX=cc.SelectedIndexes[j];
						// For the database name compared here the reference sits in the fourth
						// cell, otherwise in the third, so the grid's column order must match this
						// choice.
						if(Session["sBase"].ToString().Trim()== "FH_TELBEDOR")
						{
							lsReferencia=GrManifiestosActivos.Items[liRegX].Cells[3].Text.Trim();
						}
						else
						{
							lsReferencia=GrManifiestosActivos.Items[liRegX].Cells[2].Text.Trim();
						}

						// Assigns one reference to the manifest id stored in session under
						// id_manifiesto, with single quotes in the reference doubled.
						oPers.Sentencia="execute fhl..sp_WebManifiestoAsignaDet "+Session["id_manifiesto"].ToString()+",'"+lsReferencia.Replace("'","''")+"',"+lsEntidad;

						liInserta=oPers.Ejecuta(Tracnsaccion,myTrans);
						// A zero result for any row rolls back every assignment made earlier in
						// this batch and returns before the commit.
						if(liInserta==0)
						{
							myTrans.Rollback();
							Tracnsaccion.Close();
							oPers.ShowMessage("No se Pudo Guardar la "+lsReferencia.Trim(),this);
							return;
						}
					}


					myTrans.Commit();
					Tracnsaccion.Close();
					// Refresca el Browser
					Page.RegisterStartupScript("FrameRefresh1","<script languaje=javascript>window.parent.frames[1].location='fh_manifiestoDet_Edit.aspx';</script>");
					Page.RegisterStartupScript("FrameRefresh2","<script languaje=javascript>window.parent.frames[2].location='fh_manifiestoDet.aspx';</script>");

				}
				else
				{
					// Single selection: success requires Ejecuta to return more than zero,
					// otherwise the transaction is rolled back and the reference is named in the
					// message.
					x=int.Parse(cc.SelectedIndexes[0].ToString());
					if(Session["sBase"].ToString().Trim()== "FH_TELBEDOR")
					{
						lsReferencia=GrManifiestosActivos.Items[x].Cells[3].Text.Trim();
					}
					else
					{
						lsReferencia=GrManifiestosActivos.Items[x].Cells[2].Text.Trim();
					}

					oPers.Sentencia="execute fhl..sp_WebManifiestoAsignaDet "+Session["id_manifiesto"].ToString()+",'"+lsReferencia.Replace("'","''")+"',"+lsEntidad;

					liInserta=oPers.Ejecuta(Tracnsaccion,myTrans);
					if(liInserta>0)
					{
						myTrans.Commit();
						Tracnsaccion.Close();
						// Refresca el Browser
						Page.RegisterStartupScript("FrameRefresh1","<script languaje=javascript>window.parent.frames[1].location='fh_manifiestoDet_Edit.aspx';</script>");
						Page.RegisterStartupScript("FrameRefresh2","<script languaje=javascript>window.parent.frames[2].location='fh_manifiestoDet.aspx';</script>");				

					}
					else
					{
						myTrans.Rollback();
						Tracnsaccion.Close();
						oPers.ShowMessage("No se Pudo Guardar la "+lsReferencia.Trim(),this);
					}

				}
			}
			catch
			{
				// Any exception, including a failed cast of column 0 or an index outside the grid,
				// rolls back and shows a generic failure message.
				myTrans.Rollback();
				oPers.ShowMessage("No se guardaron los Datos",this);
				Tracnsaccion.Close();
			}
		}

		protected void imgBuscaOrden_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			cargaManifiestosActivos();		
		}

		protected void imgSeleccionaTodos_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			// Does nothing on an empty grid; otherwise chkSelTodos holds the toggle state, so
			// repeated clicks alternate between checking and clearing all rows.
			if(GrManifiestosActivos.Items.Count>0)
			{
				chkSelTodos.Checked=! chkSelTodos.Checked;
				DataGridColumn dgOrdenes=GrManifiestosActivos.Columns[0];
				CheckBoxColumn chkSelReferencias=(CheckBoxColumn)dgOrdenes;
				chkSelReferencias.SeleccionarTodos(chkSelTodos.Checked);
			}
		}
	}
}
