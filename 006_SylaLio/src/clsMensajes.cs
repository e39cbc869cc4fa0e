/*
 * Loads message texts from an XML file into a drop-down list, filtered by language and page. Aviso
 * later finds a text by its message id in that list, so Descripciones must run first.
 */
using System;
using System.Linq;
using System.Web;
using System.Data;
using System.Web.UI.WebControls;

namespace SylaLio
{
	public class clsMensajes
	{
		private string mLang;
		private string mMensaje;
		private string mPaginaWeb;
		private string mPagina;
		private int mTipo;
		public string Mensaje;

		public clsMensajes()
		{
			mLang = "";
			mMensaje = "";
			mPaginaWeb = "";
			mPagina = "";
			mTipo = 0;
			Mensaje = "";
		}
		public void Descripciones(string sPath, DropDownList dlControl)
		{
			DataSet thisDataSet = new DataSet();
			string strSQL = "";

			try
			{
				thisDataSet.ReadXml(sPath);
				// Keeps rows in the current language both for the page "Todas" and for this page;
				// Idioma and Pagina go into the filter text as given.
				strSQL = "(msg_Pagina ='Todas' and msg_IDIdioma='"+ Idioma +"') or (msg_Pagina='"+ Pagina+ "' and  msg_IDIdioma='"+Idioma+"')";
				DataRow[] foundRows;
				ListItem lItem = null;
				foundRows = thisDataSet.Tables[0].Select(strSQL);
				dlControl.Items.Clear();
				foreach (DataRow myRow in foundRows)
				{
					// The item value is the message id that Aviso matches on.
					lItem = new ListItem(myRow["msg_Descripcion"].ToString().Trim(), myRow["msg_ErrorID"].ToString().Trim());
					dlControl.Items.Add(lItem);
				}
				Mensaje = "";
			}
			catch (System.Exception ex)
			{
				// Mensaje is empty after a successful load and holds the exception text otherwise.
				Mensaje = ex.Message;

			}
		}

		public string Aviso(string IdError, DropDownList dlMensajes)
		{
			ListItem oItem = new ListItem();
			// Matches the trimmed id against item values; when nothing matches, the method returns
			// an empty string.
			oItem = dlMensajes.Items.FindByValue(IdError.Trim());
			if (oItem != null)
				return oItem.Text.Trim();
			else
				return "";

		}
		public string Pagina
		{
			set
			{
				mPagina = value;

			}
			get
			{
				return mPagina;
			}
		}
		public string Idioma
		{
			set
			{
				mLang = value;
			}
			get
			{
				return mLang;
			}
		}
		public int Tipo
		{
			set
			{
				mTipo = value;
			}
			get
			{
				return mTipo;
			}
		}
		public string WebPagina
		{
			set
			{
				mPaginaWeb = value;
			}
			get
			{
				return mPaginaWeb;
			}
		}
		public string MensajeDescripcion
		{
			set
			{
				mMensaje = value;
			}
			get
			{
				return mMensaje;
			}
		}
	}
}
