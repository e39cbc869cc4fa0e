/*
 * Edits one detail line of a distribution order. On first load the page reads the order, ticket,
 * account and detail identifiers from HttpContext.Items, fills the status, product and kit-product
 * lists, and loads the stored values when the detail identifier is positive. Picking or typing a
 * product calls EstadoProducto, which reads the product's BSerie flag and sets the lot, serial and
 * quantity inputs to match. Saving parses the numbers, builds one stored-procedure call string and
 * runs it on FHL through principal.SSQL. Going back puts the order keys into Items again and
 * transfers to the detail list page.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Resources;
using System.Threading;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace SylaLio
{
	public class FH_OrdenDistribucionDetEdit : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Label lbTitulo;
		protected System.Web.UI.WebControls.Label lbPartida;
		protected System.Web.UI.WebControls.Label lbTicket;
		protected System.Web.UI.WebControls.TextBox Ed_Incidencia;
		protected System.Web.UI.WebControls.Label lbOrden;
		protected System.Web.UI.WebControls.TextBox Ed_Orden;
		/// <summary>
		/// Order identifier, copied from lblIdOrdenDistribucion at the end of every Page_Load
		/// because the page object and its fields are created anew on each request; imgGuarda_Click
		/// sends it as the first procedure argument.
		/// </summary>
		private	string lsOrden="";
		/// <summary>
		/// User identifier, read from the session on every request and passed to the stored
		/// procedure.
		/// </summary>
		private string lsIdPersona="";
		/// <summary>
		/// Page_Load sets its Servidor and DataBase before BuscaOrdenDistribucion uses it; it also
		/// shows the user messages.
		/// </summary>
		private clsPersOrdenDistribucion oPers= new clsPersOrdenDistribucion();
		/// <summary>
		/// Fills the CBO_Mensajes list with localized texts on first load; imgGuarda_Click later
		/// looks up Err_Producto in that list.
		/// </summary>
		private clsMensajes oMensajes = new clsMensajes();
		protected System.Web.UI.WebControls.Label lbProducto;
		protected System.Web.UI.WebControls.TextBox Ed_Producto;
		protected System.Web.UI.WebControls.ImageButton ImgbuscaProd;
		protected System.Web.UI.WebControls.DropDownList cmbProducto;
		protected System.Web.UI.WebControls.Label lbLote;
		protected System.Web.UI.WebControls.CheckBox chLote;
		protected System.Web.UI.WebControls.Label lbSerie;
		protected System.Web.UI.WebControls.CheckBox chSerie;
		protected System.Web.UI.WebControls.Label lbEstatus;
		protected System.Web.UI.WebControls.DropDownList cmbEstatusDetalle;
		protected System.Web.UI.WebControls.Label lbCantidad;
		protected System.Web.UI.WebControls.TextBox Ed_Cantidad;
		protected System.Web.UI.WebControls.Label lbLote2;
		protected System.Web.UI.WebControls.TextBox Ed_Lote;
		protected System.Web.UI.WebControls.Label lbSerie2;
		protected System.Web.UI.WebControls.TextBox Ed_Serie;
		protected System.Web.UI.WebControls.Label lbJob;
		protected System.Web.UI.WebControls.TextBox Ed_Job;
		protected System.Web.UI.WebControls.Label lbKit;
		protected System.Web.UI.WebControls.TextBox Ed_KitProducto;
		protected System.Web.UI.WebControls.ImageButton ImgKitbuscaProd;
		protected System.Web.UI.WebControls.DropDownList cmbKitProducto;
		protected System.Web.UI.WebControls.Label lbKitSerie;
		protected System.Web.UI.WebControls.TextBox Ed_KitSerie;
		protected System.Web.UI.WebControls.Label lbPeso;
		protected System.Web.UI.WebControls.TextBox Ed_Peso;
		protected System.Web.UI.WebControls.Label lbCosto;
		protected System.Web.UI.WebControls.TextBox Ed_Costo;
		protected System.Web.UI.WebControls.Label lbFechaCadu;
		protected TMSWebControls.DatePicker ds_FechaCaducidad;
		protected TMSWebControls.DatePicker da_FechaCaducidad;
		protected System.Web.UI.WebControls.ImageButton imgRegresa;
		protected System.Web.UI.WebControls.ImageButton imgGuarda;
		protected System.Web.UI.WebControls.Label lblIdOrdenDistribucion;
		protected System.Web.UI.WebControls.Label lblIdOrdenDistribucionDet;
		protected System.Web.UI.WebControls.Label lblCuenta;
		protected System.Web.UI.WebControls.DropDownList CBO_Mensajes;
	
#region Web Form Designer generated code

		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.ImgbuscaProd.Click += new System.Web.UI.ImageClickEventHandler(this.ImgbuscaProd_Click);
			this.ImgKitbuscaProd.Click += new System.Web.UI.ImageClickEventHandler(this.ImgKitbuscaProd_Click);
			this.imgRegresa.Click += new System.Web.UI.ImageClickEventHandler(this.imgRegresa_Click);
			this.imgGuarda.Click += new System.Web.UI.ImageClickEventHandler(this.imgGuarda_Click);

		}
		#endregion
		protected void Page_Load(object sender, System.EventArgs e)
		{
		
			HttpContext thisPage;
			thisPage = HttpContext.Current;
			// These session reads run on every request, postbacks included, and ToString throws
			// when sServidor or Id_persona is missing.
			oPers.Servidor = Session["sServidor"].ToString();
			oPers.DataBase = "FHL";
		
			
			lsIdPersona = Session["Id_persona"].ToString();
			// Items set before Server.Transfer exist only for that one request, so every Items
			// read stays in this first-load branch; on postback the values come back from the
			// controls.
			if (!Page.IsPostBack)
			{

				// id_Ticket, id_OrdenDistribucion, id_OrdenDistribucionDet, Cuenta and No_Orden
				// must be present or ToString throws; only id_Producto is checked for null.
				Ed_Incidencia.Text = thisPage.Items["id_Ticket"].ToString();
				lblIdOrdenDistribucion.Text = thisPage.Items["id_OrdenDistribucion"].ToString();
				lblIdOrdenDistribucionDet.Text = thisPage.Items["id_OrdenDistribucionDet"].ToString();
				if(thisPage.Items["id_Producto"]!= null) Ed_Producto.Text = thisPage.Items["id_Producto"].ToString();

				oMensajes.Idioma = Session["lang"].ToString();
				oMensajes.Pagina = "FH_OrdenDistribucionDetEdit";
				oMensajes.Descripciones(Server.MapPath("mensajes.xml"),CBO_Mensajes);

				// Set before the list fillers run, because LlenaComboProductos and
				// LlenaComboKitProductos use this text as the database name in their queries.
				lblCuenta.Text = thisPage.Items["Cuenta"].ToString().Trim();
				Ed_Orden.Text = thisPage.Items["No_Orden"].ToString().Trim();
				
				LlenaComboEstatusDetalle();
				LlenaComboProductos();
				LlenaComboKitProductos();

				// An empty detail identifier means a new line, so only the product passed in Items
				// is preselected. A positive one, such as 15, loads that line first, and zero or a
				// negative value skips the load; int.Parse throws on non-numeric text.
				if(lblIdOrdenDistribucionDet.Text.Trim().Length >0)
				{
					if (int.Parse(lblIdOrdenDistribucionDet.Text.Trim())>0)
					{
						BuscaOrdenDistribucion(lblIdOrdenDistribucionDet.Text);
					}
					// FindByValue needs an exact match with the list value, so a code that is not
					// in the list leaves nothing selected.
					ListItem li =cmbProducto.Items.FindByValue(Ed_Producto.Text);
					if(li != null) li.Selected = true;
				}
				else
				{
					ListItem li =cmbProducto.Items.FindByValue(Ed_Producto.Text);
					if(li != null) li.Selected = true;
				}
			
	
			}
			lsOrden = lblIdOrdenDistribucion.Text;
			// Sets the thread culture again from the session language; an unknown culture name
			// makes CultureInfo throw, so a message is shown and Page_Load ends.
			string c=Session["lang"].ToString();
			if(c!=null)
			{
				if(Session["lang"] == null) 
					Session.Add("lang",c);
				if(c!="")
				{
					try 
					{
						Thread.CurrentThread.CurrentUICulture =  new CultureInfo(c);
						Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(c);
					}
					catch 
					{
						oPers.ShowMessage("Idioma no soportado",this);
						return;
					}
				}


			}
		}


		/// <summary>
		/// ASP.NET calls this early in the page life cycle, so the culture set here applies to the
		/// posted values that ParseNumero reads, and ParseNumero tries this culture first.
		/// </summary>
		protected override void InitializeCulture() 
		{
			string c=Session["lang"].ToString();
			if(c!=null)
			{	
				if(c!="")
				{
					try 
					{
						Thread.CurrentThread.CurrentUICulture =  new CultureInfo(c);
						Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(c);
					}
					catch 
					{
						oPers.ShowMessage("Idioma no soportado",this);
						return;
					}
				}
			}
		}	

		/// <summary>
		/// Passes the order identifier, ticket, order number and account back through Items.
		/// Server.Transfer runs the list page in the same request, so that page can read them.
		/// </summary>
		private void imgRegresa_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			
			HttpContext thisPage = HttpContext.Current;
			thisPage.Items.Add("id_OrdenDistribucion",lblIdOrdenDistribucion.Text);
			thisPage.Items.Add("id_Ticket",Ed_Incidencia.Text);
			thisPage.Items.Add("No_Orden",Ed_Orden.Text);
			thisPage.Items.Add("Cuenta", lblCuenta.Text.Trim());
			
			Server.Transfer("FH_OrdenDistribucionDet.aspx");
			
		}

		/// <summary>
		/// Limits the status list to identifiers 1, 2 and 3 from FH_Gestion. this.DataBind binds
		/// the whole page, so each of the three fillers rebinds every bound control.
		/// </summary>
		private void LlenaComboEstatusDetalle()
		{
			string sqlqry="select Id_estatus,Est_Nombre  from FH_Gestion..Fh_estatus Where Id_estatus in(1,2,3)";
			this.cmbEstatusDetalle.DataTextField="Est_Nombre";
			this.cmbEstatusDetalle.DataValueField="Id_estatus";
			this.cmbEstatusDetalle.DataSource= clsPersLorraVio.BuscaInfoTabla(Session["sServidor"].ToString(),"FH_Gestion",sqlqry).DefaultView;
			this.DataBind();
		}
		/// <summary>
		/// Each row's text is the product code padded or cut to 20 characters, then two spaces,
		/// then the description, so the codes line up; AB12, for example, gets 16 trailing spaces.
		/// A fixed Sin Seleccion row is added by UNION, and ORDER BY 3 sorts by this display text.
		/// The item value is claveproducto, the value Ed_Producto and the lookup button compare
		/// against.
		/// </summary>
		private void LlenaComboProductos()
		{
			string sqlqry;
			sqlqry = "SELECT p.producto, claveproducto,Substring(ltrim(rtrim(claveproducto))+'                    ',1,20) + '  ' +ip.descripcion Descripcion FROM " + lblCuenta.Text.Trim() + "..producto p  INNER JOIN " + lblCuenta.Text.Trim() + "..idiomaproducto ip ON p.producto = ip.producto Union Select 88888,'Sin Seleccion','Sin Seleccion' Order by 3";
			this.cmbProducto.DataTextField="descripcion";
			this.cmbProducto.DataValueField="claveproducto";
			this.cmbProducto.DataSource= clsPersLorraVio.BuscaInfoTabla(Session["sServidor"].ToString(),Session["sBase"].ToString(),sqlqry).DefaultView;
			this.DataBind();
		}
		

		/// <summary>
		/// Same query as the product list, kept to products that appear as productokit in
		/// maestrakit. After binding, the kit text box gets the selected value, which on first load
		/// is the first item in display order.
		/// </summary>
		private void LlenaComboKitProductos()
		{
			string sqlqry;
			sqlqry = "SELECT p.producto, claveproducto,Substring(ltrim(rtrim(claveproducto))+'                    ',1,20) + '  ' +ip.descripcion Descripcion FROM " + lblCuenta.Text.Trim() + "..producto p  INNER JOIN " + lblCuenta.Text.Trim() + "..idiomaproducto ip ON p.producto = ip.producto Inner Join (select distinct productokit producto from " + lblCuenta.Text.Trim() + "..maestrakit) Kit On  p.producto = kit.producto  Union Select 88888,'Sin Seleccion','Sin Seleccion' Order by 3";
			this.cmbKitProducto.DataTextField="descripcion";
			this.cmbKitProducto.DataValueField="claveproducto";
			this.cmbKitProducto.DataSource= clsPersLorraVio.BuscaInfoTabla(Session["sServidor"].ToString(),Session["sBase"].ToString(),sqlqry).DefaultView;
			this.DataBind();
			
			Ed_KitProducto.Text = cmbKitProducto.SelectedValue.ToString();
		}

		/// <summary>
		/// Copies the chosen code into Ed_Producto, then resets the lot and serial controls for it
		/// through EstadoProducto.
		/// </summary>
		protected void cmbProducto_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			Ed_Producto.Text = cmbProducto.SelectedValue.ToString();
			EstadoProducto(cmbProducto.SelectedValue.ToString());
		}
		protected void cmbKitProducto_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			Ed_KitProducto.Text = cmbKitProducto.SelectedValue.ToString();
		}
		
		/// <summary>
		/// Pads the typed code with 30 spaces and keeps the first 30 characters, so it is matched
		/// as a fixed 30-character value; AB12 becomes AB12 plus 26 spaces. With no match, Sin
		/// Seleccion is selected and the product and quantity boxes are cleared.
		/// </summary>
		private void ImgbuscaProd_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{	
			cmbProducto.ClearSelection();
			string lsProd=Ed_Producto.Text + "                              ";
			lsProd = lsProd.Substring(0,30); 
			if(cmbProducto.Items.FindByValue(lsProd)!=null)
			{
				cmbProducto.Items.FindByValue(lsProd).Selected=true;
				EstadoProducto(cmbProducto.SelectedValue.ToString());
			}
			else
			{
				cmbProducto.Items.FindByValue("Sin Seleccion").Selected = true;
				Ed_Producto.Text="";
				Ed_Cantidad.Text="";
			}
		}
		/// <summary>
		/// Clears both flags and both boxes first, then reads BSerie for the code from the session
		/// database. L enables lot entry and clears the quantity, S enables serial entry and sets
		/// the quantity to 1, and T enables both. No row or any other value leaves lot and serial
		/// off.
		/// </summary>
		private void EstadoProducto(string fsClaveProducto)
		{
			chLote.Checked=false;
			chSerie.Checked=false;
			Ed_Lote.Enabled = false;
			Ed_Serie.Enabled = false;
			Ed_Lote.Text = "";
			Ed_Serie.Text = "";

			// Single quotes in the code are doubled so the string literal stays well formed.
			DataTable dtb1 = clsPersLorraVio.BuscaInfoTabla(Session["sServidor"].ToString(),Session["sBase"].ToString(),"Select BSerie from producto Where Claveproducto = '" + fsClaveProducto.Replace("'","''") + "'");
			if(dtb1.Rows.Count>0)
			{
				if(dtb1.Rows[0]["Bserie"].ToString() =="L") 
				{
					chLote.Checked=true;
					Ed_Lote.Enabled = true;
					Ed_Cantidad.Text="";
					Ed_Cantidad.ReadOnly = false;
				}
				if(dtb1.Rows[0]["Bserie"].ToString() =="S")
				{
					chSerie.Checked=true;
					Ed_Serie.Enabled = true;
					Ed_Cantidad.Text="1";
				}

				if(dtb1.Rows[0]["Bserie"].ToString()=="T")
				{
					chSerie.Checked=true;
					chLote.Checked=true;
					Ed_Lote.Enabled = true;
					Ed_Serie.Enabled = true;
					Ed_Cantidad.Text="";
					Ed_Cantidad.ReadOnly = false;
				}
			}
		}

		/// <summary>
		/// Same fixed 30-character match as ImgbuscaProd_Click, but for the kit list; it does not
		/// call EstadoProducto or change the quantity.
		/// </summary>
		private void ImgKitbuscaProd_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
	
			cmbKitProducto.ClearSelection();
			string lsProd=Ed_KitProducto.Text + "                              ";

			lsProd = lsProd.Substring(0,30); 
			if(cmbKitProducto.Items.FindByValue(lsProd)!=null)
			{
				cmbKitProducto.Items.FindByValue(lsProd).Selected=true;

			}
			else
			{
				cmbKitProducto.Items.FindByValue("Sin Seleccion").Selected = true;
				Ed_KitProducto.Text="";
			}
	
		}
		

		private void imgGuarda_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			// Sent as the -1 procedure argument, then reused to hold the SSQL result, where only 0
			// counts as success.
			int intX = -1;
			string lsBSerie = "N"; string lsLote = "";    string lsSerie = "";   string lsQry = "";
		
			// A blank quantity, weight or cost becomes 0 before parsing, so an empty box is saved
			// as zero.
			if(Ed_Cantidad.Text.Trim() == "") { Ed_Cantidad.Text = "0";}

			if(Ed_Peso.Text.Trim() == "") { Ed_Peso.Text = "0";}
			if(Ed_Costo.Text.Trim() == "") { Ed_Costo.Text = "0";}

			
			if(Ed_Producto.Text.Trim() == "")
			{
				oPers.ShowMessage(oMensajes.Aviso("Err_Producto",CBO_Mensajes),this);

			}
			else
			{
				lsLote = "-1"; 
				// lsBSerie stays N unless a checked flag has an empty box: lot checked with no lot
				// gives L, and serial checked with no serial gives S. S wins when both apply
				// because it is tested second.
				if(chLote.Checked == true) 
				{if(Ed_Lote.Text.Trim().Length==0) lsBSerie = "L";}
				if(chSerie.Checked == true) 
				{if(Ed_Serie.Text.Trim().Length==0) lsBSerie = "S";}
				
				
				string dateVal = "";
				// Builds a quoted yyyyMMdd literal, padding month 3 and day 5 to 03 and 05 so the
				// literal always has eight digits. An unset picker (MinValue) sends Null instead.
				if(da_FechaCaducidad.Date.Date != DateTime.MinValue)
				{    
					dateVal = da_FechaCaducidad.Year.ToString();
					dateVal = dateVal + da_FechaCaducidad.Month.ToString().PadLeft(2,'0');
					dateVal = dateVal + da_FechaCaducidad.Day.ToString().PadLeft(2,'0');
					dateVal = "'" + dateVal + "'";
				}
				else
					dateVal = "Null";		

				decimal ldCantidad, ldCosto, ldPeso;
				// A field that parses in neither culture stops the save with a message before the
				// query is built.
				if(!ParseNumero(Ed_Cantidad.Text.Trim(), out ldCantidad)
					|| !ParseNumero(Ed_Costo.Text.Trim(), out ldCosto)
					|| !ParseNumero(Ed_Peso.Text.Trim(), out ldPeso))
				{
					oPers.ShowMessage("No es posible guardar datos",this);
					return;
				}

				//Armando la cadena de los querys
				if(lblIdOrdenDistribucionDet.Text.Trim().Length == 0) lblIdOrdenDistribucionDet.Text="-1";
                 // Arguments are positional and must keep the procedure's parameter order.
                 // Decimals use the invariant culture, so a comma decimal separator can't split
                 // the argument list. Text values are trimmed and have their quotes doubled, and
                 // job, lot and serial are also uppercased.
                 lsQry = "Sp_WebOrdenDistribucionDetEdit " + lsOrden + "," + lblIdOrdenDistribucionDet.Text + ",'" + Ed_Producto.Text.Replace("'","''") + "'," + ldCantidad.ToString(CultureInfo.InvariantCulture) + "," + cmbEstatusDetalle.SelectedValue.ToString() + "," + lsIdPersona + ",'" + Ed_Job.Text.ToUpper().Trim().Replace("'","''") + "','" + Ed_Lote.Text.ToUpper().Trim().Replace("'","''") + "','" + Ed_Serie.Text.ToUpper().Trim().Replace("'","''") + "'," + ldCosto.ToString(CultureInfo.InvariantCulture) + "," + intX + ",'" + Ed_KitSerie.Text.Trim().Replace("'","''") + "'," + ldPeso.ToString(CultureInfo.InvariantCulture) + ",'" + lsBSerie + "',' '," + dateVal + ",'" + lblCuenta.Text.Trim() + "'" ;

				//Ejecutando los querys
				intX = principal.SSQL(Session["sServidor"].ToString(),"FHL",lsQry);
				// Only a 0 result from SSQL is reported as saved; any other value shows the
				// failure message.
				if(intX==0)
				{ 
					oPers.ShowMessage("Datos Guardados",this);
				}
				else
				{
					oPers.ShowMessage("No es posible guardar datos",this);
				}
				
			}	
		}

		/// <summary>
		/// Tries the current culture first and the invariant culture second, so 12,5 under a comma
		/// culture and 12.5 under any culture both parse. It returns false only when both attempts
		/// fail.
		/// </summary>
		private static bool ParseNumero(string fsTexto, out decimal fdNumero)
		{
			return decimal.TryParse(fsTexto, NumberStyles.Float, CultureInfo.CurrentCulture, out fdNumero)
				|| decimal.TryParse(fsTexto, NumberStyles.Float, CultureInfo.InvariantCulture, out fdNumero);
		}

		/// <summary>
		/// Unchecking serial clears the quantity and makes it editable; checking it changes
		/// nothing.
		/// </summary>
		protected void chSerie_CheckedChanged(object sender, System.EventArgs e)
		{
			if(chSerie.Checked)
			{
			}
			else
			{
 

				Ed_Cantidad.Text="";
				Ed_Cantidad.ReadOnly = false;
			}

		}

		/// <summary>
		/// Loads one detail row, joined to its product in the account database and to its order
		/// header, and fills the form from it. EstadoProducto runs before Lote and Serie are filled
		/// because it clears those boxes. The product and status values must be in their lists, or
		/// setting Selected throws.
		/// </summary>
		private void BuscaOrdenDistribucion(string OrdenDistribucionDet)
		{
			string lsProd="";
			oPers.Sentencia = "select ID_OrdenDistribucionDetalle,odd.ID_OrdenDistribucion,cantidad,status,";
			oPers.Sentencia = oPers.Sentencia + " p.claveproducto,p.Descripcion,id_estatus,Lote,serie,KitProducto,FCaducidad,";
			oPers.Sentencia = oPers.Sentencia + " peso,KitSerie,odd.CostoUSD from ordendistribuciondetalle odd";
			oPers.Sentencia = oPers.Sentencia + " inner join " + lblCuenta.Text.Trim() + "..producto p on p.producto =odd.producto";
			oPers.Sentencia = oPers.Sentencia + " inner join ordendistribucion od on  od.ID_OrdenDistribucion=odd.ID_OrdenDistribucion";
			oPers.Sentencia = oPers.Sentencia + " where odd.id_ordendistribuciondetalle=" +  OrdenDistribucionDet;

			DataSet dts2 = oPers.BuscaInfo();	
			if(dts2.Tables[0].Rows.Count>0)
			{
				Ed_Producto.Text = dts2.Tables[0].Rows[0]["ClaveProducto"].ToString();
				lsProd= dts2.Tables[0].Rows[0]["ClaveProducto"].ToString();
				cmbProducto.ClearSelection();
				cmbProducto.Items.FindByValue(lsProd).Selected=true;
				EstadoProducto(cmbProducto.SelectedValue.ToString());
				cmbEstatusDetalle.ClearSelection();
				cmbEstatusDetalle.Items.FindByValue(dts2.Tables[0].Rows[0]["id_Estatus"].ToString().Trim()).Selected = true;
				Ed_Cantidad.Text = dts2.Tables[0].Rows[0]["Cantidad"].ToString().Trim();
				Ed_Lote.Text= dts2.Tables[0].Rows[0]["Lote"].ToString().Trim();
				Ed_Serie.Text = dts2.Tables[0].Rows[0]["Serie"].ToString().Trim();
				// A quantity above 1 clears the serial box; quantity 3 shows no serial, while
				// quantity 1 keeps it.
				if(Convert.ToDecimal(dts2.Tables[0].Rows[0]["Cantidad"].ToString().Trim()) > 1)
				{
					Ed_Serie.Text="";
				}
				
				cmbKitProducto.ClearSelection();
				// The kit item is selected only when it is in the list; the kit text box is not
				// updated here.
				if(cmbKitProducto.Items.FindByValue(dts2.Tables[0].Rows[0]["KitProducto"].ToString().Trim())!=null)
				{
					cmbKitProducto.Items.FindByValue(dts2.Tables[0].Rows[0]["KitProducto"].ToString().Trim()).Selected=true;
				}
				
				Ed_KitSerie.Text = dts2.Tables[0].Rows[0]["KitSerie"].ToString().Trim();
				// A null expiry leaves the picker unset, and saving then sends Null.
				if(dts2.Tables[0].Rows[0]["FCaducidad"] != System.DBNull.Value)
				{
					da_FechaCaducidad.Date = Convert.ToDateTime(dts2.Tables[0].Rows[0]["FCaducidad"].ToString().Trim());
				}

				Ed_Peso.Text = dts2.Tables[0].Rows[0]["Peso"].ToString();
				Ed_Costo.Text = dts2.Tables[0].Rows[0]["CostoUSD"].ToString();
			}	
		}

	}
}
