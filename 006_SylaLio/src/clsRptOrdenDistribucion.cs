/*
 * Lays out a report with Root.Reports. Create sets up fonts and a table layout manager sized to
 * the printable height, then hooks its new-container event. Each time the manager asks for a
 * container, the handler opens a new page, puts a centered title on page one and shrinks that
 * container, then places it so its bottom meets the bottom margin.
 */
using System.Collections.Generic;
using Root.Reports;
using System.Drawing;
using System.Data.SqlClient;
using SelroLin;

namespace SylaLio
{
	public class clsRptOrdenDistribucion : Report
	{
		#region propiedades de instancia
		private string m_strServer = "";
		private string m_strDataBase = "";
		#endregion
		#region propiedades
		public string Servidor
		{
			get { return m_strServer; }
			set { m_strServer = value; }
		}

		public string DataBase
		{
			get { return m_strDataBase; }
			set { m_strDataBase = value; }
		}
		#endregion

		//======================================
		// tamaño de pág
		private double rPosLeft = 20;
		/// <summary>
		/// Margins are in millimetres, since they are passed to the MM methods.
		/// </summary>
		private double rPosRight = 195;
		private double rPosTop = 24;
		private double rPosBottom = 278;

		private FontDef fd;
		protected override void Create()
		{
			fd = new FontDef(this,	"Arial");
			FontProp fp		= new FontPropMM(fd,1.9);
			FontProp fpBold	= new FontPropMM(fd,1.9);		fpBold.bBold	= true;
			using(TableLayoutManager tlm = new TableLayoutManager(fpBold))
			{
				// 278 - 24 gives 254 mm of table height per page.
				tlm.rContainerHeightMM = rPosBottom - rPosTop;

				tlm.headerCellDef.rAlignV = 0.5;
				tlm.cellDef.pp_LineBottom = new PenProp(this,0.05,Color.LightGray);

				tlm.eNewContainer += new TableLayoutManager.NewContainerEventHandler(Tlm_NewContainer);
			}
		}
		//======================================
		// contenedor nuevo
		public void Tlm_NewContainer(object oSender, TableLayoutManager.NewContainerEventArgs ea)
		{
			// página nueva
			new Page(this);

			// Formatear la información de cabencera
			if (page_Cur.iPageNo == 1)
			{
				FontProp fpTitle = new FontPropMM(fd,7);	fpTitle.bBold = true;
				// Centre x is 20 + (195 - 20)/2 = 107.5 mm.
				page_Cur.AddCT_MM(rPosLeft + (rPosRight - rPosLeft)/2,rPosTop,new RepString(fpTitle,"Customer List"));

				// reducir el tamaño del tlm para dejar el rectángulo del título fuera del tlm
				Container con = ea.container;
				// The container loses one title line height, so the title above it is not
				// overlapped.
				con.rHeightMM -= fpTitle.rLineFeedMM;
			}

			// posicionar placeholder
			page_Cur.AddMM(rPosLeft,rPosBottom - ea.container.rHeightMM,ea.container);
		}
	}
}
