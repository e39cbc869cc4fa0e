/*
 * Builds a QR code image from a text and writes it to disk as a JPEG. QRGeneraAcuce builds the
 * text from an incident's accounting key, its id and the ACUSE type, and builds the file path
 * under a fixed directory. It then calls QRGenera, which rejects blank text before procesoQRGenera
 * encodes, draws, crops and saves the image. A caller using QRGenera directly must set Text and
 * RutaSalidaQR first. Each failure goes through generaResultado, which fills Resultado and
 * MensajeDeResultado and throws when lanzarExcepciones is true.
 */
using System;
using System.Data;

/// <summary>
///clsFHL_QR_Code
///Clase que deriva las necesidades de la aplicación, relacionadas con la lógica del negocio para cumplimentar la realización de los códigos QR.
/// </summary>
public class clsFHL_QR_Code
{
    #region variables

    /// <summary>
    /// Prefix for paths built by QRGeneraAcuce; it must end in a separator because the file name is
    /// appended directly.
    /// </summary>
    private string directorioQR = "C:\\tmp\\";

    private string m_Id_Incidencia = "";
    private string m_ClaveSistemaContable = "";

    private string m_Text = "";
    private string m_RutaSalidaQR = "";

    private QrType m_QrTipo;

    private DataSet m_Resultado;
    private string m_MensajeDeResultado = "";
    private bool m_lanzarExcepciones = false;

    #endregion

    #region constante
    public enum QrType
    {
        ACUSE,
        CARTAPORTE
    }
    #endregion

     #region constructores
    public clsFHL_QR_Code()
    {
    }

    public clsFHL_QR_Code(string _ID_Incidencia)
        : this()
    {
        ID_Incidencia = _ID_Incidencia;
    }
    #endregion

    #region métodos

    private bool procesoQRGenera()
    {
        bool bRes = false;

        try
        {

            iTextSharp.text.pdf.qrcode.QRCodeWriter qrCodeWriter = new iTextSharp.text.pdf.qrcode.QRCodeWriter();
            // Encodes Text into a module matrix at the requested 300 by 300 size; the bitmap below
            // takes the matrix's own width and height.
            iTextSharp.text.pdf.qrcode.ByteMatrix byteMatrix = qrCodeWriter.Encode(this.Text, 300, 300, null);
            
            sbyte[][] arrayBytes = byteMatrix.GetArray();
            System.Drawing.Bitmap bmpRes = new System.Drawing.Bitmap(byteMatrix.GetWidth(), byteMatrix.GetHeight());
            System.Drawing.Graphics gRes = System.Drawing.Graphics.FromImage(bmpRes);
            gRes.Clear(System.Drawing.Color.White);
            
            // i is the x position and j the y position, while the array is read as [j][i] and the
            // bounds come from the row count and row length, so this relies on a square matrix,
            // which the equal size request asks for. A cell of 0 becomes a black pixel and any
            // other value a white one.
            for (int i = 0; !(i > arrayBytes.Length - 1); i++)
            {
                for (int j = 0; !(j > arrayBytes[i].Length - 1); j++)
                {
                    if (arrayBytes[j][i] == 0)
                    {
                        gRes.FillRectangle(System.Drawing.Brushes.Black, i, j, 1, 1);
                    }
                    else
                    {
                        gRes.FillRectangle(System.Drawing.Brushes.White, i, j, 1, 1);
                    }

                }
            }

            // An existing file at the path is left as it is, and the method still reports success.
            if (!System.IO.File.Exists(this.RutaSalidaQR))
            {
                //Guardando el código QR de control interno
                bmpRes.Save(this.RutaSalidaQR, System.Drawing.Imaging.ImageFormat.Jpeg);

                // Cuts a 35-pixel margin from every side of the 300 by 300 image: x and y from 35
                // to 265, giving 230 by 230.
                System.Drawing.Rectangle rectImagen = new System.Drawing.Rectangle(35, 35, 230, 230);
                System.Drawing.Bitmap btmImagen = new System.Drawing.Bitmap(rectImagen.Width, rectImagen.Height);

                //Guardando el código QR con bordes eliminados, para cartas portes
                using (System.Drawing.Graphics grph = System.Drawing.Graphics.FromImage(btmImagen))
                {
                    grph.DrawImage(bmpRes, new System.Drawing.Rectangle(0, 0, btmImagen.Width, btmImagen.Height), rectImagen, System.Drawing.GraphicsUnit.Pixel);
                }

                // Writes to the same path as the full image, so only the cropped version stays on
                // disk.
                btmImagen.Save(this.RutaSalidaQR, System.Drawing.Imaging.ImageFormat.Jpeg);
            }


            bRes = true;
        }
        catch (Exception Ex)
        {
            // The method then returns false, unless lanzarExcepciones makes generaResultado throw.
            this.generaResultado(1, "Excepción en método clsFHL_QR_Code.procesoQRGenera. " + Ex.Message);
        }

        return bRes;
    }

    public bool QRGenera()
    {
        bool bRes = false;

        // Only the text is checked; an empty RutaSalidaQR reaches the save call and fails there.
        if (this.Text == null || this.Text.Trim().Length == 0)
        {
            this.generaResultado(1, "No se ha especificado el texto del Código QR");
            return bRes;
        }

        bRes = this.procesoQRGenera();

        return bRes;
    }

    public bool QRGeneraAcuce()
    {
        bool bRes = false;

        if (this.ID_Incidencia == null || this.ID_Incidencia.Trim().Length == 0)
        {
            this.generaResultado(1, "No se ha especificado el ticket con el cual generar el código QR de tipo Acuce.");
            return bRes;
        }

        this.QrTipo = QrType.ACUSE;

        clsFHL_Incidencia oInc = new clsFHL_Incidencia(this.ID_Incidencia);
        this.ClaveSistemaContable = oInc.ClaveClienteContable();
        if (this.ClaveSistemaContable == null || this.ClaveSistemaContable.Trim().Length == 0)
        {
            this.generaResultado(1, "La incidencia no tiene clave de sistema contable.");
            return false;
        }

        // With key "ABC" and incident "123" this gives "ABC|123|ACUSE"; the underscore replacement
        // changes nothing for ACUSE.
        this.Text = this.ClaveSistemaContable.Trim() + "|" + this.ID_Incidencia.Trim() + "|" + QrType.ACUSE.ToString().Replace("_", " ");
        // Pipes become underscores for the file name, so the example above is saved as
        // ABC_123_ACUSE.jpg in directorioQR.
        this.RutaSalidaQR = this.directorioQR + this.Text.Trim().Replace('|', '_') + ".jpg";

        bRes = this.QRGenera();

        return bRes;
    }

    /// <summary>
    /// Replaces any earlier result with a new one-row table holding the code and the text. Success
    /// paths never call it, so after a success Resultado and MensajeDeResultado keep their previous
    /// values.
    /// </summary>
    private void generaResultado(int Error, string ErrorDesc)
    {

        DataTable resTable = new DataTable();
        resTable.Columns.Add("Error", typeof(int));
        resTable.Columns.Add("ErrorDesc", typeof(String));

        DataRow resRow = resTable.NewRow();
        resRow["Error"] = Error;
        resRow["ErrorDesc"] = ErrorDesc;
        resTable.Rows.Add(resRow);

        DataSet resulta = new DataSet();
        resulta.Tables.Add(resTable);
        this.Resultado = resulta;
        this.MensajeDeResultado = ErrorDesc;

        if (Error > 0 && (lanzarExcepciones))
        {
            throw new Exception(ErrorDesc);
            
        }
    }

    #endregion

    #region propiedades

    public string ID_Incidencia
    {
        get { return this.m_Id_Incidencia; }
        set { this.m_Id_Incidencia = value; }
    }
    private string ClaveSistemaContable
    {
        get { return this.m_ClaveSistemaContable; }
        set { this.m_ClaveSistemaContable = value; }
    }
    
    public string Text
    {
        get { return this.m_Text; }
        set { this.m_Text = value; }
    }

    public string RutaSalidaQR
    {
        get { return this.m_RutaSalidaQR; }
        set { this.m_RutaSalidaQR = value; }
    }

    public QrType QrTipo
    {
        get { return this.m_QrTipo; }
        set { this.m_QrTipo = value; }
    }

    public DataSet Resultado
    {
        get { return this.m_Resultado; }
        set { this.m_Resultado = value; }
    }

    public string MensajeDeResultado
    {
        get { return this.m_MensajeDeResultado; }
        set { this.m_MensajeDeResultado = value; }
    }

    public bool lanzarExcepciones
    {
        set{this.m_lanzarExcepciones = value;}
        get{return this.m_lanzarExcepciones;}
    }

    #endregion
}
