/*
 * Shared helpers for PelvaVia. clsFHL_ZPL_Codificador builds ZPL label code: each command method
 * formats one fragment, appends it to a running buffer and returns that same fragment, so a caller
 * can join the returned strings or read the whole label through ToString. Sizes and positions
 * given in inches (i-prefixed methods) or millimetres (m-prefixed) become printer dots through
 * ImpresoraPPP. clsPersFH holds one SQL statement in Sentencia and runs it as a query (Muestra) or
 * as a write (GuardaCab, GuardaDet), on a caller's connection and transaction or on a connection
 * it builds itself.
 */
using System;
using ConsumeCalranex_WS;
using System.Data;

namespace PelvaVia
{
    #region clsFHL_ZPL_Codificador
    public class clsFHL_ZPL_Codificador : clsFHL_ClaseBase
    {
        /// <summary>
        /// Dots per inch used by every unit conversion; 200 unless ImpresoraPPP is changed, so set
        /// it before emitting any command whose numbers depend on it.
        /// </summary>
        private int v_PrinterResolution;
        /// <summary>
        /// Accumulated label text; every command method appends to it and only a new instance
        /// starts it empty again.
        /// </summary>
        private String codigoZPL;
        public double pt05 = 0.06944444444444445;
        public double pt08 = 0.11111111111111110;
        public double pt12 = 0.16666666666666666;
        public double pt13 = 0.18055555555555555;

        /// <summary>
        /// Width of one character in inches, subtracted once per character by iWriteTextRightAlign;
        /// it starts at 0, which places right-aligned text exactly at iX.
        /// </summary>
        private Double v_iCharWidth;

        public clsFHL_ZPL_Codificador()
        {
            this.codigoZPL = "";
            this.v_PrinterResolution = 200;

        }
        public override String ToString()
        {
            return this.codigoZPL;
        }
        /// <summary>
        /// ^XA opens a label and ^XZ below closes it, so a label's commands are emitted between an
        /// XA and an XZ call.
        /// </summary>
        public String XA()
        {
            String lsTemp = "^XA\r\n";
            this.codigoZPL += lsTemp;
            return lsTemp;
        }
        public String XZ()
        {
            String lsTemp = "^XZ\r\n";
            this.codigoZPL += lsTemp;
            return lsTemp;
        }
        /// <summary>
        /// No line break follows ^FD; the ^FS written by FS() ends the field and supplies it.
        /// </summary>
        public String FD(String dataToPrint)
        {
            String lsTemp = (("^FD" + dataToPrint));
            this.codigoZPL += lsTemp;
            return lsTemp;
        }
        public String BY(Int32 moduleWidth, Decimal wideToNarrowRatio)
        {
            // A wide-to-narrow ratio outside 2 to 3 falls back to 2, e.g. BY(3, 3.5m) emits
            // ^BY3,2.0 while BY(2, 2.5m) emits ^BY2,2.5; moduleWidth is written unchecked.
            if ((wideToNarrowRatio < 2 || wideToNarrowRatio > 3))
            {
                wideToNarrowRatio = 2;
            }
            String lsTemp = "^BY" + moduleWidth.ToString() + "," + wideToNarrowRatio.ToString("0.0") + "\r\n";
            this.codigoZPL += lsTemp;
            return lsTemp;
        }
        public String BY(Int32 moduleWidth)
        {
            return this.BY(moduleWidth, new Decimal(2));
        }
        public String iBC(String orientation, Double iH, Boolean interpretationLine, Boolean interpretationLineAbove, Boolean UCC_Check_Digit, String mode)
        {
            // The bar code height is given in inches and converted to dots, e.g. iH 0.5 at 200 dpi
            // gives 100; the three flags become Y or N, and mode is added only when it is
            // non-blank after trimming.
            String lsTemp = "^BC" + orientation + "," + this.pointToString(this.iToPoint(iH)) + "," +
            ((interpretationLine) ? 'Y' : 'N') + "," +
            ((interpretationLineAbove) ? 'Y' : 'N') + "," +
            ((UCC_Check_Digit) ? 'Y' : 'N') +
            ((mode != null && mode.Trim().Length > 0) ? ("," + mode.Trim()) : (""));
            this.codigoZPL += lsTemp;
            return lsTemp;
        }
        public String iGB(Double iW, Double iH, Int32 borderThickness)
        {
            // Width and height are inches converted to dots, while borderThickness is passed
            // through already in dots.
            String lsTemp = "^GB" + this.iPairToPoint(iW, iH) + "," + borderThickness.ToString();
            this.codigoZPL += lsTemp;
            return lsTemp;
        }
        public String iA(String fontName, String orientation, Double iH)
        {
            // Width -1 tells the four-argument overload to emit the height only.
            return this.iA(fontName, orientation, iH, -1);
        }
        public enum Align
        {
            Left,
            Rigth,
        }
        /// <param name="fontName">Type of character:</param>
        /// fontName:        A-> Scalabe Font
        ///                  B,C,D,E,F,G,H,P,Q,R,T,U,V and S->Bitmap Font
        ///                  0-Bitmap Font CG Triumvirate Bold Condensed.
        ///                  Widest character 32 dots wide. 10 lines/inch
        /// <param name="orientation">Orientation:</param> 
        /// orientation:     N->Normal 
        ///                  R->Rotate 90 degree clockwise
        ///                  I->Invert 180 degree
        ///                  B->Read from botton 270 degree
        /// <param name="iH">Vertical size in dots 0-32,000</param>
        /// <param name="iW">Vertical or (Vertical and Horizontal) size</param>
        public String iA(String fontName, String orientation, Double iH, Double iW)
        {
            String lsTemp;
            // -1 is the no-width sentinel and yields only the height in dots; otherwise height
            // comes before width, both converted from inches.
            if (iW == -1)
                lsTemp = "^A" + fontName + orientation + "," + pointToString(iToPoint(iH));
            else
                lsTemp = "^A" + fontName + orientation + "," + this.iPairToPoint(iH, iW);

            this.codigoZPL += lsTemp;
            return lsTemp;
        }
        public String iFO(Double iX, Double iY)
        {
            String lsTemp;
            lsTemp = "^FO" + this.iPairToPoint(iX, iY);
            this.codigoZPL += lsTemp;
            return lsTemp;
        }
        public String mGB(Double mmW, Double mmH, Int32 borderThickness, Int32 lineColor)
        {
            // Millimetre version of the box: 50.8 mm by 25.4 mm at 200 dpi gives ^GB400,200, with
            // thickness and lineColor written unconverted.
            string lsTemp = "^GB" + this.mPairToPoint(mmW, mmH) + "," + borderThickness.ToString() + "," + lineColor.ToString();
            this.codigoZPL += lsTemp;
            return lsTemp;
        }
        public String mFO(Double mmX, Double mmY)
        {
            string lsTemp;
            lsTemp = "^FO" + this.mPairToPoint(mmX, mmY);
            this.codigoZPL += lsTemp;
            return lsTemp;
        }
        public String FS()
        {
            string lsTemp = "^FS\r\n";
            this.codigoZPL += lsTemp;
            return lsTemp;
        }
        private String iPairToPoint(Double iX, Double iY)
        {
            Double lsiX = this.iToPoint(iX);
            Double lsiY = this.iToPoint(iY);
            // Each coordinate is converted and rounded on its own, e.g. (1.5, 0.25) at 200 dpi
            // gives "300,50".
            return pointToString(lsiX) + "," + pointToString(lsiY);
        }
        private Double iToPoint(Double iPos)
        {
            return iPos * ImpresoraPPP;
        }
        private String mPairToPoint(Double mmX, Double mmY)
        {
            Double lsmmX = this.mToPoint(mmX);
            Double lsmmY = this.mToPoint(mmY);
            return pointToString(lsmmX) + "," + pointToString(lsmmY);
        }
        private String pointToString(Double pointPos)
        {
            // Format "0" rounds to a whole number of dots, e.g. 99.6 becomes 100.
            return pointPos.ToString("0");
        }
        private Double mToPoint(Double mmPos)
        {
            // Millimetres go to inches by dividing by 25.4 and then to dots, e.g. 12.7 mm at 200
            // dpi is 0.5 in and 100 dots.
            return this.iToPoint(mToI(mmPos));
        }
        private Double mToI(Double mm)
        {
            return mm / 25.4;
        }
        /// <summary>
        /// Returns one space per character of str, e.g. "ABC" gives three spaces; null or empty
        /// gives an empty string. Nothing is appended to the label buffer.
        /// </summary>
        public String spaceStr(String str)
        {
            String lsTemp = "";
            if ((str == null || str.Length == 0))
                return lsTemp;
            char[] myChars;
            myChars = str.ToCharArray();
            foreach (char aChar in myChars)
            {
                lsTemp = lsTemp + " ";
            }
            return lsTemp;
        }
        public String iWriteText(Double iX, Double iY, String fontName, String orientation, Double iH, String strText)
        {
            // The shorter overloads fill in -1 for no width and Align.Left, and all of them land
            // in the eight-argument version.
            return this.iWriteText(iX, iY, fontName, orientation, iH, -1, strText, Align.Left);
        }
        public String iWriteText(Double iX, Double iY, String fontName, String orientation, Double iH, Double iW, String strText)
        {
            return this.iWriteText(iX, iY, fontName, orientation, iH, iW, strText, Align.Left);
        }
        public String iWriteText(Double iX, Double iY, String fontName, String orientation, Double iH, String strText, Align textAlign)
        {
            return this.iWriteText(iX, iY, fontName, orientation, iH, -1, strText, textAlign);
        }
        public String iWriteText(Double iX, Double iY, String fontName, String orientation, Double iH, Double iW, String strText, Align textAlign)
        {
            String lsTemp = "";
            if (textAlign == Align.Left)
            {
                // Left alignment emits the whole field (origin, font, data, separator); each call
                // also appends its own fragment to the buffer, so lsTemp is only a copy for the
                // caller.
                lsTemp = this.iFO(iX, iY);
                lsTemp += this.iA(fontName, orientation, iH, iW);
                lsTemp += this.FD(strText);
                lsTemp += this.FS();
            }
            else if (textAlign == Align.Rigth)
            {
                // Rigth shifts the origin first; the helper then calls the seven-argument
                // overload, which uses Left, so the recursion ends after one step.
                lsTemp = this.iWriteTextRightAlign(iX, iY, fontName, orientation, iH, iW, strText);
            }
            return lsTemp;
        }
        public String iWriteTextRightAlign(Double iX, Double iY, String fontName, String orientation, Double iH, Double iW, String strText)
        {
            String lsTemp = "";
            // Moves the start left by iCharWidth for each character, so n characters start n times
            // iCharWidth before iX, e.g. 4 characters, iCharWidth 0.1 and iX 3.0 start at 2.6 in.
            // A null strText throws here.
            foreach (char aChar in strText.ToCharArray())
            {
                iX -= iCharWidth;
            }
            lsTemp += this.iWriteText(iX, iY, fontName, orientation, iH, iW, strText);
            return lsTemp;
        }
        /// <summary>
        /// Funciones para el encoder ZPL, estas funciones definen el número de puntos que se obtienen 
        /// por cada unidad de medida
        /// </summary>
        public Int32 ImpresoraPPP
        {
            get { return this.v_PrinterResolution; }
            set { this.v_PrinterResolution = value; }
        }
        public Double iCharWidth
        {
            get { return this.v_iCharWidth; }
            set { this.v_iCharWidth = value; }
        }
    }
    #endregion clsFHL_ZPL_Codificador

    #region clsPersFH
    /// <summary>
    /// Apart from the three properties the class keeps nothing between calls, so one instance can
    /// run several statements in turn by reassigning Sentencia, which each method reads afresh.
    /// </summary>
    public class clsPersFH
    {
        private string m_Servidor = "";
        private string m_BaseDatos;
        /// <summary>
        /// Holds the last connection string built; each self-connecting method rewrites it.
        /// </summary>
        private string strConn = "";
        private string strSQL = "";

        private System.Data.DataSet BuscaInfo(System.Data.IDbConnection oConnection, System.Data.IDbTransaction oTrans)
        {
            // A null connection makes the method build its own from Servidor, BaseDatos and the
            // UsuarioBaseDatos and ContrasenaBaseDatos app settings; Fill then opens and closes
            // it. A caller's connection is used as given and must be open when oTrans is passed.
            if (oConnection == null)
            {
                strConn = "server='" + this.Servidor + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + this.BaseDatos + "'";
                oConnection = new System.Data.SqlClient.SqlConnection(strConn);
            }

            string Seperador = "";
            System.Data.IDbCommand oCommand = new System.Data.SqlClient.SqlCommand();
            oCommand.CommandText = this.Sentencia;
            oCommand.Connection = oConnection;
            if (oTrans != null)
                oCommand.Transaction = oTrans;

            oCommand.CommandTimeout = 5400;
            System.Data.IDbDataAdapter myDAta = new System.Data.SqlClient.SqlDataAdapter();
            myDAta.SelectCommand = oCommand;
            System.Data.DataSet myDS = new System.Data.DataSet();
            myDAta.Fill(myDS);
            
            // Setting the parameter to null affects only the local variable; the connection object
            // is not closed or disposed here.
            if (oTrans==null)
                oConnection = null;
            return myDS;
        }
        //Abre solo el datatable
        private System.Data.DataSet BuscaInfo()
        {
            strConn = "server='" + this.Servidor + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + this.BaseDatos + "'";
            System.Data.IDbConnection oConnection = new System.Data.SqlClient.SqlConnection(strConn);

            System.Data.IDbCommand oCommand = new System.Data.SqlClient.SqlCommand();
            oCommand.CommandText = this.Sentencia;
            oCommand.Connection = oConnection;
            oCommand.CommandTimeout = 5400;
            System.Data.IDbDataAdapter myDAta = new System.Data.SqlClient.SqlDataAdapter();
            myDAta.SelectCommand = oCommand;
            System.Data.DataSet myDS = new System.Data.DataSet();
            myDAta.Fill(myDS);
            return myDS;
        }
        
        private int Ejecuta(System.Data.IDbConnection oCon, System.Data.IDbTransaction oTran)
        {
            // Requires oCon to be open already; any failure, including a closed connection or a
            // SQL error, is caught and reported as 0, the same value as a statement that changed
            // no rows.
            System.Data.IDbCommand oCommand = new System.Data.SqlClient.SqlCommand();
            oCommand.CommandText = this.Sentencia;
            oCommand.CommandTimeout = 15000;
            oCommand.Connection = oCon;
            oCommand.Transaction = oTran;
            
            int res = 0;            
            try
            {
                // ExecuteNonQuery returns the rows affected by INSERT, UPDATE and DELETE and -1
                // for other statements or with SET NOCOUNT ON, so callers that test for more than
                // 0 treat -1 as failure.
                res = oCommand.ExecuteNonQuery();                
            }
            catch (Exception)
            {
                res = 0;
            }

            return res;
        }

        private int Ejecuta()
        {
            strConn = "server='" + this.Servidor + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + this.BaseDatos + "'";
            System.Data.IDbConnection oConnection = new System.Data.SqlClient.SqlConnection(strConn);

            System.Data.IDbCommand oCommand = new System.Data.SqlClient.SqlCommand();
            oCommand.CommandText = this.Sentencia;
            oCommand.Connection = oConnection;
            int res = 0;
            // Unlike the transactional overload, exceptions from this one reach the caller; the
            // finally block still closes the connection.
            oConnection.Open();
            try
            {
                res = oCommand.ExecuteNonQuery();                
            }
            finally
            {
                oConnection.Close();
            }

            return res;
        }

        /// <summary>
        /// Muestra los registros a procesar
        /// </summary>
        /// La sentencia SQL debe de asignarse antes de utilizar esta función
        /// <returns>datatable</returns>
        public System.Data.DataSet Muestra(System.Data.IDbTransaction oTransaccion, System.Data.IDbConnection oConeccion)
        {
            // The argument order here is transaction first, connection second, the reverse of
            // BuscaInfo and the Guarda methods.
            System.Data.DataSet myDSBase = this.BuscaInfo(oConeccion, oTransaccion);

            return myDSBase;
        }

        public System.Data.DataSet Muestra()
        {
            System.Data.DataSet myDSBase = this.BuscaInfo();

            return myDSBase;
        }
        public bool GuardaCab()
        {
            bool swResul = false;

            // True only when the statement reports at least one affected row; an UPDATE matching
            // nothing returns 0 and gives false.
            swResul = this.Ejecuta() > 0;

            return swResul;
        }
        public bool GuardaCab(System.Data.IDbConnection oConexion, System.Data.IDbTransaction oTransaction)
        {
            bool swResul = false;

            swResul = this.Ejecuta(oConexion, oTransaction) > 0;

            
            return swResul;
        }
        public bool GuardaDet(System.Data.IDbConnection Conexion, System.Data.IDbTransaction Transaction)
        {
            bool swRes = false;

            // Behaves exactly like GuardaCab with a connection and transaction; the two names
            // differ only for the caller.
            swRes = this.Ejecuta(Conexion, Transaction) > 0;
                                
            return swRes;
        }        
        public bool GuardaDet()
        {
            bool swRes = false;


            // Same as GuardaCab(): its own connection, with exceptions propagating.
            swRes = this.Ejecuta() > 0;
            return swRes;
        }

        /// <summary>
        /// Nombre del servidor del sistema original
        /// </summary>
        public string Servidor
        {
            get { return m_Servidor; }
            set { m_Servidor = value; }
        }

        /// <summary>
        /// BaseDatos has no initializer and starts null; string concatenation treats null as empty,
        /// giving database='' in the built connection string.
        /// </summary>
        public string BaseDatos
        {
            get { return m_BaseDatos; }
            set { m_BaseDatos = value; }
        }

        /// <summary>
        /// Sentencia a ejecutar en la base de datos
        /// </summary>
        public string Sentencia
        {
            get { return strSQL; }
            set { strSQL = value; }
        }
    }
    #endregion clsPersFH
}
