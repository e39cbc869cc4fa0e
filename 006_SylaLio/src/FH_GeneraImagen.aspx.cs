/*
 * Draws a 50×20 JPEG status bar and writes it straight to the response. The bar's colours come
 * from the session entity's status record, found by the estatus query value. The bar is a
 * horizontal gradient from the first colour toward the second on a white canvas, with a black
 * outline. For status "1" the filled width follows the progreso percentage. Every other status
 * fills the whole width.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Drawing.Imaging;
using System.Drawing;


namespace SylaLio
{
    public partial class FH_GeneraImagen : System.Web.UI.Page
    {


        protected void Page_Load(object sender, EventArgs e)
        {
            clsPersLorraVio oPers = new clsPersLorraVio();
            
            // The connection target and database come from session values set elsewhere, so the
            // session must hold them before this image is requested.
            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString();

            string estatus = Request.QueryString["estatus"];
            string progreso = Request.QueryString["progreso"];
            
            DataSet ds = new DataSet();

            int idEstatus;
            // A missing or non-numeric estatus leaves idEstatus at 0, and that 0 is used in the
            // lookup.
            int.TryParse(estatus, out idEstatus);
        
            string strPrincipal = "Select IES_Color1, IES_Color2 from fh_gestion..FH_IncidenciaEstatus where id_Entidad="+ Session["Entidad"].ToString() +" and Id_Estatus=" + idEstatus.ToString();
            
            oPers.Sentencia = strPrincipal;
            ds = oPers.BuscaInfo();

            System.String HexColor1, HexColor2;

            // Row 0 is read directly, so the lookup must return a row; column 0 is the start
            // colour.
            HexColor1 = ds.Tables[0].Rows[0][0].ToString();
            if (ds.Tables[0].Rows[0][1] == System.DBNull.Value)
            {
                // With no second colour both ends match, so the bar is drawn in one solid colour.
                HexColor2 = HexColor1;
            }
            else
            {
                HexColor2 = ds.Tables[0].Rows[0][1].ToString();
            }

            int W, H;

            W = 50;
            H = 20;

            System.Drawing.Bitmap myBitmap = new System.Drawing.Bitmap(W, H);
            System.Drawing.Graphics blankCanvas = System.Drawing.Graphics.FromImage(myBitmap);
            System.Drawing.SolidBrush whiteBrush = new System.Drawing.SolidBrush(System.Drawing.Color.White);

            blankCanvas.FillRectangle(whiteBrush, 0, 0, W, H);

            int XLength;

            // The switch tests the raw query text, not idEstatus, so "01" parses to 1 for the
            // lookup but still takes the default full-width branch.
            switch (estatus)
            {
                case "1":
                    XLength = Convert.ToInt32(progreso);
                    // The percentage becomes pixel columns, e.g. progreso 40 gives 0.4 × 50 = 20
                    // columns.
                    XLength = (int)((XLength / 100f) * W);
                    if (XLength > W)
                    {
                        XLength = W;
                        // Above 100%, e.g. 150 giving 75 columns, the width is clamped to 50 and
                        // the bar is drawn solid in the end colour.
                        HexColor1 = HexColor2;
                    }
                    break;
                default:
                    XLength = W;
                    break;

            }

            // Each colour must be at least seven characters; the first is skipped and the next
            // three pairs are read as hex, e.g. #FF8000 gives R=255, G=128, B=0.
            int R1 = Convert.ToInt32(HexColor1.Substring(1, 2), 16);
            int G1 = Convert.ToInt32(HexColor1.Substring(3, 2), 16);
            int B1 = Convert.ToInt32(HexColor1.Substring(5, 2), 16);
            int R2 = Convert.ToInt32(HexColor2.Substring(1, 2), 16);
            int G2 = Convert.ToInt32(HexColor2.Substring(3, 2), 16);
            int B2 = Convert.ToInt32(HexColor2.Substring(5, 2), 16);

            int r, g, b;

            float fp1, fp2;

            for (int i = 0; i < XLength; i++)
            {
                // The blend fraction divides by the full width W, not XLength, so a partial bar
                // shows only the early part of the gradient; at column 25 it is an even mix.
                fp1 = (float)i / W;
                fp2 = -fp1 + 1;
                r = (int)(fp2 * R1 + fp1 * R2);
                g = (int)(fp2 * G1 + fp1 * G2);
                b = (int)(fp2 * B1 + fp1 * B2);
                whiteBrush.Color = System.Drawing.Color.FromArgb(r, g, b);
                blankCanvas.DrawLine(new System.Drawing.Pen(whiteBrush), i, 0, i, H);
            }

            whiteBrush.Color = System.Drawing.Color.Black;
            blankCanvas.DrawRectangle(new System.Drawing.Pen(whiteBrush), 0, 0, W, H);

            myBitmap.Save(Response.OutputStream, ImageFormat.Jpeg);
        }
    }
}
