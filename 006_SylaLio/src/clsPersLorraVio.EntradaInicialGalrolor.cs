/*
 * Imports an uploaded Excel workbook of warehouse entries into SQL Server inside one transaction,
 * grouping rows into entry-order headers and turning each row into a detail line.
 * GuardaEntradaInicialGalrolor saves the upload, checks the header row against a configured
 * template, and finds the key columns from a per-entity parameter. It then walks the data rows: a
 * change of key creates a header through Sp_WebOrdenEntradaCabEdit, and each valid row adds a
 * detail through Sp_WebOrdenEntradaDetEdit. Columns 1 to 4 of the rows it handles receive status,
 * message, order id and incidence id. A closing tally against database sums decides commit or
 * rollback, and TextoSql and NumeroSql shape the literals spliced into every SQL string.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;
using Microsoft.VisualBasic;
using System.Net.Mail;
using System.Data.SqlClient;
using System.IO.Ports;
using System.Data;
using FlexCel.XlsAdapter;
using FlexCel.Core;
using System.IO;
using System.Security.Cryptography;
using SylaLio;
using System.Globalization;

namespace SylaLio
{
    public partial class clsPersLorraVio
    {
        #region "Galrolor Y Fedex"
        /// <summary>
        /// Returns true only after the transaction is committed. It returns false when no file was
        /// uploaded, the template header does not match, a required parameter row is absent, header
        /// creation fails, any exception reaches the outer catch, or the closing tally disagrees.
        /// Error is written only on the two header-creation failures and in the catch; the other
        /// false paths leave it as the caller passed it. bAfectaInventario switches on the database
        /// backup, the closing of each order through GuardaEntrada and the tally query against the
        /// entrada tables.
        /// </summary>
        public bool GuardaEntradaInicialGalrolor(string Server_MapPath, string IDPersona, System.Web.UI.WebControls.FileUpload fuLEnt, System.Web.UI.Page oPagina, string Entidad, ref string Error, bool bAfectaInventario)
        {
            // colOE receives one OrdenEntrada for each header created. It is iterated in the
            // closing tally, where each order's file quantity is compared with what the database
            // holds. oe is the order currently open, and accepted detail rows are added to it as
            // ExcelItems.
            colOrdenEntrada colOE = new colOrdenEntrada();
            OrdenEntrada oe = new OrdenEntrada();
            ExcelItems objExcel = null;
            // The upload is saved under this folder with its client file name appended. The
            // annotated copy is written to the same folder with a "log_" prefix on the catch path
            // and on the normal exit.
            string path = "c:\\tmp\\";
            string SeriesRequeridas = "";
            string NomBroker = "";
            string Ruta = "";
            string Fac = "";
            string Proveedor = "";
            string Documento = "";
            string Cliente = "";
            string id_almacen = "";
            string Almacen = "";
            string IDOrdenEntrada = "";
            string Cantidad = "";
            string Lote = "";
            string Serie = "";
            string BSERIE = "";
            string Localizacion = "";
            string Descripcion = "";
            string Producto = "";
            string NroParte = "";
            string Comentario = "";
            string ProductosNoEncontrados = "";
            string Poliza = "";
            string FechaDocumento = "";
            string CantidadCTNS = "";
            string SubTotal = "";
            string TotalEntrada = "";
            string Moneda = "";
            string FechaEntrada = "";
            string FechaProgramada = "";
            string TipoEnvio = "";
            string Flete = "";
            // This starting value does not reach any SQL. The header stage replaces it with a
            // looked-up carrier id or "-1", and the detail stage overwrites it with the raw column
            // 35 text.
            string IdCarrier = "1";
            string Incoterms = "";
            string Puerto = "";
            string PesoBruto = "";
            string PesoNeto = "";
            string Seguro = "";
            string Observacion = "";
            string Importe = "";
            string ImporteDolares = "";
            string FechaProduccion = "";
            string dtCad = "";
            string NoDocumento = "";
            string ClaseServicio = "";
            string Etiqueta = "";
            string ReferenciaBulto = "";
            string Nombre = "";
            string TipoUnidad = "";
            string PesoUnidad = "";
            string Serie2 = "";
            string Serie3 = "";
            string PaisOrigen = "";
            string Metrica = "";
            string Altura = "";
            string Lado = "";
            string Contenedor = "";
            string Package = "";
            string Cubicaje = "";
            string CodigoBarras = "";
            string dtRef = "";
            // campocorte holds the raw '|'-separated list of key-column names. strCutLlave is the
            // key of the order currently open, and strCutLlave2 is the key of the row being read.
            // Comparing the two decides when a new header starts.
            string campocorte = "";
            string strCutLlave2 = "";
            string strCutLlave = "";
            string MSGDesplegar = "";
            string Incidencia = "";
            string ValorCampo = "";
            int ExcelCount = 0;
            int cntInvalidos = 0;
            // Paso is a progress marker that is appended to Error and to the log line in the
            // catch, so a failure can be traced to the stage that raised it. The values are
            // labels, not an ordered count; several stages reuse the same number.
            int Paso = 0;
            int Flag = 0;
            int ExcelX = 0;
            // blnSeguir starts true and is cleared by any rejected header or detail row, a failed
            // GuardaEntrada call or a tally mismatch. Once false, the run ends either in the
            // InvalidDataException after the row loop or in the rollback after the tally, so
            // nothing from the file is committed.
            bool blnSeguir = true;
            bool FlagSeries = false;
            bool blProductoencontrado = true;
            bool blnExisteDocumento = false;
            bool blnFechaMenor = false;
            bool blnCantidadMenorCero = false;
            // blnCantidadCero is set when a row's quantity cell is empty. It is tested in the
            // acceptance condition and in the rejection message chain of each detail row.
            bool blnCantidadCero = false;
            bool blnDatosObligatorios = true;
            bool blFlag = true;
            DataSet dsControl = null;
            DataSet dsControl2 = null;
            string CamposObligatoriosCabeceraEntrada = "";
            string CamposObligatoriosEntradaMasiva = "";
            DateTime dtConvertida;
            // The backup runs only when inventory is to be affected and the current server differs
            // from the value stored under that app-settings key. It executes through Ejecuta
            // without the transaction, before the connection below is opened, so it is not rolled
            // back with the load.
            if (bAfectaInventario 
                && this.Servidor.Trim() != System.Configuration.ConfigurationManager.AppSettings["Servidor_10_10_4_232"])
            { 
                // The file name is the entity, an underscore, the local time written as
                // yyyyMMddHHmm with month, day, hour and minute padded to two digits, an
                // underscore and the person id. For example, entity ALM and person 7 give
                // "E:\Respaldo BD\ALM\ALM_<yyyyMMddHHmm>_7.bak".
                string cpBackUp = "E:\\Respaldo BD\\" + Entidad + "\\" + Entidad + "_" + DateTime.Now.Year.ToString() +
                            DateTime.Now.Month.ToString().PadLeft(2,'0') + DateTime.Now.Day.ToString().PadLeft(2,'0') +
                            DateTime.Now.Hour.ToString().PadLeft(2,'0') + DateTime.Now.Minute.ToString().PadLeft(2,'0') + "_" +
                            IDPersona + ".bak";
                this.Sentencia = "BACKUP DATABASE "+ Entidad +" TO DISK='" + cpBackUp + "'";
                this.Ejecuta();
            }
            // The connection uses the instance's Servidor and DataBase values, trimmed, with user
            // and password read from app settings. Every later query passed (tr, cx) runs on this
            // connection inside the one transaction opened next.
            this.str_cnx = "server='" + this.Servidor.Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + this.DataBase.Trim() + "'";
            IDbConnection cx = new SqlConnection(str_cnx); //abre conexion
            cx.Open();
            // All header inserts, detail inserts and lookups share this transaction. A failure
            // anywhere can therefore roll back the whole file, and nothing is committed until the
            // closing tally passes.
            IDbTransaction tr = cx.BeginTransaction();//inicia transaccion
            if (fuLEnt.HasFile)
            {
                #region "Copia archivo a tmp"
                // The client-supplied file name is kept in archivo. It is used for the temporary
                // copy, the "log_" output workbook and as the first argument of every bitacora
                // call.
                string archivo = fuLEnt.FileName;
                path += archivo;
                fuLEnt.SaveAs(path);
                #endregion
                XlsFile Excel = new XlsFile(true);
                try
                {
                    #region "Excel"
                    // The workbook is reopened from the saved copy rather than from the upload
                    // stream. All cell reads and the status writes that follow act on this
                    // in-memory XlsFile.
                    Excel.Open("c:\\tmp\\" + archivo);

                    // This template query is run through BuscaInfo without the transaction
                    // arguments, unlike the parameter queries after it. When it returns no row,
                    // the template check is skipped entirely.
                    Sentencia = "select pag_valor from fh_Gestion..fh_gestionparametro where pag_parametro='ID_CamposPlantillaEntradaMasiva'";
                    DataSet pag_valor = this.BuscaInfo();
                    if (pag_valor.Tables[0].Rows.Count > 0)
                    {
                        // The parameter value is a comma-separated list of expected header names.
                        // Each name is trimmed before it is compared with the trimmed text of a
                        // header cell.
                        string campos = pag_valor.Tables[0].Rows[0][0].ToString().Trim();
                        string[] arrcampos = campos.Split(',');

                        // x is the next header column to test, starting at column 10. The expected
                        // names must therefore occupy consecutive columns from 10 onward, in list
                        // order.
                        int y = 10; int x = 10;
                        foreach (string campoencontrado in arrcampos)
                        {
                            y = x;
                            // For each expected name, only column x is tested: a match moves x one
                            // column right and breaks, and a mismatch aborts. For example, list
                            // "Almacen,Referencia" requires column 10 to read Almacen and column
                            // 11 to read Referencia. Once x reaches ColCount-1 the loop body no
                            // longer runs, so any names left in the list go unchecked.
                            while (y < Excel.ColCount-1)
                            {
                                if (campoencontrado.Trim() != Excel.GetCellValue(1, y).ToString().Trim())
                                {
                                    // A template mismatch rolls back the still-empty transaction,
                                    // closes the connection and shows a message on the page. Error
                                    // is not filled, and no log workbook is saved.
                                    tr.Rollback();
                                    cx.Close();
                                    this.ShowMessage("Formato de plantilla Incorrecto", oPagina);
                                    return false;
                                }
                                else
                                { 
                                    x = y+1;
                                    break;
                                }
                            }

                        }
                    }
                    // The key-column list is looked up for the person whose per_razonsocial equals
                    // Entidad. If that query returns no row, FechaEntrada is used as the only key
                    // column.
                    Sentencia = "select pag_valor from fh_Gestion..fh_Gestionparametro where Pag_parametro='ID_CampoCorteEntradaMAsiva' and id_persona in (Select id_persona from fh_gestion..fh_persona where per_razonsocial='" + TextoSql(Entidad) + "')";
                    DataSet ds_campocorte = this.BuscaInfo(tr,cx);
                    if (ds_campocorte.Tables[0].Rows.Count == 0)
                    {
                        campocorte = "FechaEntrada"; //si no hay parametro x default crea ordenes de entradas
                    }
                    else 
                    {
                        campocorte = ds_campocorte.Tables[0].Rows[0][0].ToString().Trim();
                    }
                    // '|' separates the key-column names. IndCampoCorte gets one slot per name and
                    // is filled with column numbers by the header scan below.
                    string[] arrcampocorte = campocorte.Split('|');
                    int[] IndCampoCorte = new int[arrcampocorte.Length];

                    //obtiene los datos necesario para la cabecera
                    Sentencia = "select pag_Valor from fh_gestion..fh_gestionparametro where pag_parametro='ID_CamposobligatoriosCabeceraEntrada'";
                    // Both lists of mandatory fields must exist as parameters. If either is
                    // absent, the method rolls back, closes the connection and returns false
                    // without a message and without setting Error.
                    ds_campocorte = this.BuscaInfo(tr, cx);
                    if (ds_campocorte.Tables[0].Rows.Count > 0)
                    {
                        CamposObligatoriosCabeceraEntrada = ds_campocorte.Tables[0].Rows[0][0].ToString();
                    }
                    else
                    {
                        tr.Rollback();
                        cx.Close();
                        return false;
                    }
                    Sentencia = "select pag_Valor from fh_gestion..fh_gestionparametro where pag_parametro='ID_CamposObligatoriosPartidasEntrada'";
                    ds_campocorte = this.BuscaInfo(tr, cx);
                    if (ds_campocorte.Tables[0].Rows.Count > 0)
                    {
                        CamposObligatoriosEntradaMasiva = ds_campocorte.Tables[0].Rows[0][0].ToString();
                    }
                    else 
                    {
                        tr.Rollback();
                        cx.Close();
                        return false;
                    }

                    // Both lists are split on commas. Their entries are compared trimmed against
                    // trimmed header cells, so spaces after the commas do not matter.
                    string[] arrCamposObligatoriosCabeceraEntrada = CamposObligatoriosCabeceraEntrada.Split(',');
                    string[] arrCamposObligatoriosEntradaMasiva = CamposObligatoriosEntradaMasiva.Split(',');

                    #region "Busca columnas"
                    ds_campocorte = null;
                    //encuentra los indices de los campos de corte
                    for (int ExcelY = 10; ExcelY < Excel.ColCount-1; ExcelY++)
                    {
                        if (Excel.GetCellValue(1, 1) == null)
                        { break; }
                        if (Excel.GetCellValue(1, ExcelY) == null)
                        { break; }
                        if (ExcelY == 0)
                        {
                            if (Excel.GetCellValue(1, 1).ToString().Trim().Length == 0)
                            { break; }
                        }
                        else
                        {
                            if (Excel.GetCellValue(1, ExcelY).ToString().Trim().Length == 0)
                            { break; }
                        }
                        // A header counts as a key column when its text appears anywhere inside
                        // the raw campocorte string. The test is a substring search, so with
                        // "FechaEntrada|Documento" a header reading just "Fecha" would also match.
                        // Matches fill IndCampoCorte in left-to-right column order.
                        if (campocorte.IndexOf(Excel.GetCellValue(1, ExcelY).ToString()) >= 0)
                        {
                            IndCampoCorte[Flag] = ExcelY;
                            Flag++;
                        }
                    }
                    #endregion

                    Paso = 1;
                    #region "Lee datos de archivo"
                    // Data starts at row 2 because row 1 holds the header names. Columns 1 to 4 of
                    // each data row are written with results, so the input data is expected from
                    // column 10 onward.
                    for (ExcelX = 2; ExcelX <= Excel.RowCount + 0; ExcelX++)
                    {
                        // The first row whose column 12 is empty ends the whole read. Rows below
                        // it are neither validated nor marked.
                        if (Excel.GetCellValue(ExcelX, 12) == null) // documento
                        { break; }
                        // A row with both column 10 and column 11 empty is passed over silently.
                        // It receives no status in columns 1 and 2.
                        if (Excel.GetCellValue(ExcelX, 10) == null && Excel.GetCellValue(ExcelX, 11) == null)
                        {    }
                        else 
                        {
                            #region "llave comprobacion"
                            // The row key joins the text of the key columns with no separator, and
                            // empty cells contribute nothing. For example, key columns holding "X"
                            // and "D1" give "XD1". Because nothing separates the parts, "X"+"D1"
                            // and "XD"+"1" produce the same key.
                            strCutLlave2 = "";
                            for (int i = 0; i < IndCampoCorte.Length; i++)
                            {
                                if (Excel.GetCellValue(ExcelX, IndCampoCorte[i]) != null)
                                {
                                    strCutLlave2 += Excel.GetCellValue(ExcelX, IndCampoCorte[i]).ToString();
                                }
                                else
                                    strCutLlave2 += "";
                            }
                            #endregion

                            Paso = 2;
                            Paso = 37;
                            // Header handling is entered when the row names a warehouse or its key
                            // differs from the open order's key. A row with an empty column 10 and
                            // an unchanged key goes straight to the detail stage of the current
                            // order.
                            if (Excel.GetCellValue(ExcelX, 10) != null || strCutLlave2 != strCutLlave)
                            {
                                blnDatosObligatorios = true;
                                blFlag = true;
                                Paso = 3;
                                // The header check only acts on a column whose cell in this row is
                                // empty while the next cell is filled, and only below column 60.
                                // When such a column's header name is in the mandatory list, the
                                // row gets "0" in column 1 and "<name> es un dato necesario" in
                                // column 2.
                                foreach (string campo_entradaencabezado in arrCamposObligatoriosCabeceraEntrada)
                                {
                                    ValorCampo = campo_entradaencabezado;
                                    for (int ExcelY = 10; ExcelY < Excel.ColCount-1; ExcelY++)
                                    {
                                        if (Excel.GetCellValue(ExcelX, ExcelY) == null && Excel.GetCellValue(ExcelX, (ExcelY + 1)) != null && ExcelY < 60)
                                        {
                                            if (ValorCampo.Trim() == Excel.GetCellValue(1, ExcelY).ToString().Trim())
                                            {
                                                
                                                if (Excel.GetCellValue(ExcelX, ExcelY) == null)
                                                {
                                                    Excel.SetCellValue(ExcelX, 1, "0");
                                                    Excel.SetCellValue(ExcelX, 2, ValorCampo.Trim() + " es un dato necesario");
                                                    blnDatosObligatorios = false;
                                                    break;
                                                }
                                                else
                                                {
                                                    if (Excel.GetCellValue(ExcelX, ExcelY).ToString().Length == 0)
                                                    {
                                                        Excel.SetCellValue(ExcelX, 1, "0");
                                                        Excel.SetCellValue(ExcelX, 2, ValorCampo.Trim() + " es un dato necesario");
                                                        blnDatosObligatorios = false;
                                                        break;
                                                    }
                                                }
                                                if (blnDatosObligatorios == false)
                                                    blnDatosObligatorios = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                                // A row missing a mandatory header field is skipped without
                                // further processing. blnSeguir is not cleared here, so this alone
                                // does not stop the commit.
                                if (blnDatosObligatorios == false)
                                {  
                                    continue;
                                    
                                }

                                #region "cambia orden de entrada"
                                //si es entrada nueva procesa cabecera, genera orden  de entrada
                                if (Almacen != Excel.GetCellValue(ExcelX, 10).ToString() || strCutLlave2 != strCutLlave)
                                {
                                    // Before a new header is created, the previous order is closed
                                    // by passing its id_incidencia to GuardaEntrada on the same
                                    // connection and transaction. Sentencia is set to the
                                    // sp_CargaEntradaMasivaWeb call text first. A false result
                                    // clears blnSeguir, so the whole file will roll back.
                                    if (bAfectaInventario
                                        && IDOrdenEntrada.Trim().Length > 0)
                                    { 
                                        string MSGTERMINAR = "";
                                        Sentencia = "select id_incidencia from ordenentrada where id_ordenentrada=" + IDOrdenEntrada;
                                        dsControl2 = this.BuscaInfo(tr, cx);
                                        Sentencia = "sp_CargaEntradaMasivaWeb  0,0,14,0," + dsControl2.Tables[0].Rows[0]["Id_Incidencia"].ToString() + "," + IDPersona;
                                        if (this.GuardaEntrada(dsControl2.Tables[0].Rows[0]["Id_Incidencia"].ToString(), ref MSGTERMINAR, oPagina,false,cx,tr))
                                        { }
                                        else 
                                        {
                                            blnSeguir = false;
                                        }  
                                    }

                                    // The new key is stored as the open order's key. Later rows
                                    // with the same key then skip header creation, even when the
                                    // header below is rejected.
                                    strCutLlave = "";
                                    for (int i = 0; i < IndCampoCorte.Length; i++) 
                                    {
                                        if (Excel.GetCellValue(ExcelX, IndCampoCorte[i]) != null) 
                                        {
                                            strCutLlave += Excel.GetCellValue(ExcelX, IndCampoCorte[i]).ToString();
                                        }
                                        else
                                            strCutLlave += "";
                                    }
                                    
                                    
                                    Paso = 4;
                                    // Almacen is taken from the row only while it is empty.
                                    // Otherwise the value kept from the previous order is used for
                                    // the warehouse lookup below, and it is refreshed from this
                                    // row at the end of the header block.
                                    if (Almacen == "")
                                        Almacen = Excel.GetCellValue(ExcelX, 10).ToString();

                                    Paso = 5;
                                    if (Excel.GetCellValue(ExcelX, 12) != null)
                                        FechaDocumento = Excel.GetCellValue(ExcelX, 12).ToString();

                                    #region "Almacen"
                                    Paso = 6;
                                    // The warehouse description is resolved to its numeric id.
                                    // id_almacen is spliced unquoted into the existing-document
                                    // query, the header call and the detail location lookup.
                                    Sentencia = "select almacen from almacen where Descripcion='" + TextoSql(Almacen) + "'";
                                    DataSet dsAlmacenDescripcion = this.BuscaInfo(tr, cx);
                                    Paso = 7;
                                    if (dsAlmacenDescripcion != null)
                                        id_almacen = dsAlmacenDescripcion.Tables[0].Rows[0]["Almacen"].ToString();
                                    #endregion

                                    Paso = 8;
                                    if (Excel.GetCellValue(ExcelX, 11) != null)
                                        Fac = Excel.GetCellValue(ExcelX, 11).ToString();
                                    else
                                        Fac = "";

                                    Paso = 9;
                                    if (Excel.GetCellValue(ExcelX, 12) != null)
                                        Documento = Excel.GetCellValue(ExcelX, 12).ToString();
                                    else
                                        Documento = "";

                                    Paso = 11;
                                    if (Excel.GetCellValue(ExcelX, 13) != null)//Ruta
                                        Ruta = Excel.GetCellValue(ExcelX, 13).ToString();
                                    else
                                        Ruta = "";

                                    Paso = 12;
                                    if (Excel.GetCellValue(ExcelX, 14) != null)//cliente
                                    {
                                        Cliente = Excel.GetCellValue(ExcelX, 14).ToString();
                                        // The client is resolved by its exact razonsocial in the
                                        // configured database. When none is found, Cliente becomes
                                        // empty and blnSeguir is cleared; the empty value then
                                        // rejects both the header and every detail row.
                                        Sentencia = "select cliente from "+ this.DataBase +"..cliente where razonsocial='" + TextoSql(Cliente) + "'";
                                        DataSet dsCliente = this.BuscaInfo(tr, cx);
                                        if (dsCliente.Tables[0].Rows.Count == 0)
                                        {
                                            Cliente = "";
                                            blnSeguir = false;
                                        }
                                        else
                                            Cliente = dsCliente.Tables[0].Rows[0]["cliente"].ToString();
                                        dsCliente = null;
                                    }
                                    else
                                        Cliente = "";

                                    Paso = 13;
                                    if (Excel.GetCellValue(ExcelX, 15) != null)//Proveedor
                                        Proveedor = Excel.GetCellValue(ExcelX, 15).ToString();
                                    else
                                        Proveedor = "";

                                    Paso = 14;
                                    if (Excel.GetCellValue(ExcelX, 25) != null)
                                        CantidadCTNS = Excel.GetCellValue(ExcelX, 25).ToString();
                                    else
                                        CantidadCTNS = "";

                                    #region "Rate"
                                    Paso = 31;
                                    // The header reads rate and total from columns 28 and 29. The
                                    // defaults "0" and "-1" are valid numbers, so NumeroSql passes
                                    // them through unchanged.
                                    if (Excel.GetCellValue(ExcelX, 28) != null)//rate
                                        SubTotal = Excel.GetCellValue(ExcelX, 28).ToString();
                                    else
                                        SubTotal = "0";
                                    #endregion

                                    #region "Total"
                                    Paso = 32;
                                    if (Excel.GetCellValue(ExcelX, 29) != null)//Total
                                        TotalEntrada = Excel.GetCellValue(ExcelX, 29).ToString();
                                    else
                                        TotalEntrada = "-1";
                                    #endregion

                                    #region "Moneda"
                                    Paso = 33;
                                    if (Excel.GetCellValue(ExcelX, 30) != null)
                                    {
                                        Moneda = Excel.GetCellValue(ExcelX, 30).ToString();
                                        // An unknown or absent currency becomes the bare word
                                        // null. It is spliced into the header call without quotes,
                                        // so the procedure receives SQL NULL.
                                        Sentencia = "select top 1 id_moneda from fh_gestion..fh_moneda where mon_descripcion='" + TextoSql(Moneda) + "'";
                                        DataSet dsMoneda = this.BuscaInfo(tr, cx);
                                        if (dsMoneda.Tables[0].Rows.Count > 0)
                                        {
                                            Moneda = dsMoneda.Tables[0].Rows[0][0].ToString();
                                        }
                                        else
                                            Moneda = "null";
                                    }
                                    else
                                        Moneda = "null";
                                    #endregion

                                    #region "FechaEntrada"
                                    Paso = 34;
                                    if (Excel.GetCellValue(ExcelX, 31) != null)
                                    {
                                        DateTime dt;
                                        // The date is parsed with the current culture, and text
                                        // that cannot be parsed throws into the outer catch,
                                        // rolling back the whole file. It is then reformatted as
                                        // year, two-digit month and two-digit day, so 7 March
                                        // becomes the year followed by "0307".
                                        dt = DateTime.Parse(Excel.GetCellValue(ExcelX, 31).ToString());
                                        FechaEntrada = dt.Year.ToString() + dt.Month.ToString().PadLeft(2, '0') + dt.Day.ToString().PadLeft(2, '0');
                                    }
                                    else
                                        FechaEntrada = "";
                                    #endregion

                                    #region "FechaProgramada"
                                    Paso = 35;
                                    if (Excel.GetCellValue(ExcelX, 32) != null)
                                    {
                                        DateTime dt;
                                        dt = DateTime.Parse(Excel.GetCellValue(ExcelX, 32).ToString());
                                        FechaProgramada = dt.Year.ToString() + dt.Month.ToString().PadLeft(2, '0') + dt.Day.ToString().PadLeft(2, '0');
                                    }
                                    else
                                        FechaProgramada = "";
                                    #endregion

                                    #region "TE_TipoEnvio"
                                    Paso = 36;
                                    if (Excel.GetCellValue(ExcelX, 33) != null)
                                    {
                                        TipoEnvio = Excel.GetCellValue(ExcelX, 33).ToString();
                                        // The shipping type is resolved by exact description. When
                                        // it is unknown or the cell is empty, "0" is sent to the
                                        // header procedure instead.
                                        Sentencia = "select id_tipoEnvio from fhl..TipodeEnvio where te_descripcion='" + TextoSql(TipoEnvio) + "'";
                                        DataSet dsTC = this.BuscaInfo(tr, cx);
                                        if (dsTC.Tables[0].Rows.Count > 0)
                                        {
                                            TipoEnvio = dsTC.Tables[0].Rows[0][0].ToString();
                                        }
                                        else
                                            TipoEnvio = "0";
                                    }
                                    else
                                        TipoEnvio = "0";
                                    #endregion

                                    Paso = 37;
                                    if (Excel.GetCellValue(ExcelX, 34) != null)//Flete
                                        Flete = Excel.GetCellValue(ExcelX, 34).ToString();
                                    else
                                        Flete = "0";

                                    #region "TransCompañia"
                                    Paso = 38;
                                    if (Excel.GetCellValue(ExcelX, 35) != null)
                                    {
                                        IdCarrier = Excel.GetCellValue(ExcelX, 35).ToString();
                                        // Column 35 holds the carrier description. An unknown or
                                        // absent carrier becomes "-1", which rejects the header
                                        // with "No Existe el Transportista" unless a later check's
                                        // message overrides it.
                                        Sentencia = "select id_carrier from fhl..carrier where car_descripcion='" + TextoSql(IdCarrier) + "' ";
                                        DataSet dsCarrier = this.BuscaInfo(tr, cx);
                                        if (dsCarrier.Tables[0].Rows.Count > 0)
                                        {
                                            IdCarrier = dsCarrier.Tables[0].Rows[0][0].ToString();
                                        }
                                        else
                                            IdCarrier = "-1";
                                    }
                                    else
                                        IdCarrier = "-1";
                                    #endregion

                                    #region "Proceso"
                                    Paso = 39;
                                    string Procedimiento1 = "";
                                    // The process name defaults to "Entrada". It is resolved to an
                                    // id before the header is created; a name with no matching row
                                    // makes the Rows[0] access throw, which ends the run through
                                    // the outer catch.
                                    if (Excel.GetCellValue(ExcelX, 36) != null)//Proceso
                                        Procedimiento1 = Excel.GetCellValue(ExcelX, 36).ToString();
                                    else
                                        Procedimiento1 = "Entrada";

                                    Paso = 40;
                                    if (Excel.GetCellValue(ExcelX, 37) != null)//Incoterms
                                    {
                                        Incoterms = Excel.GetCellValue(ExcelX, 37).ToString();
                                        // Incoterms are matched by exact description. Unknown or
                                        // absent values become "0" in the header call.
                                        Sentencia = "select ID_TerminoComerNeg from fh_gestion..FH_InCoTerm where inct_Descripcion='" + TextoSql(Incoterms) + "'";
                                        DataSet dsincoterms = this.BuscaInfo(tr, cx);
                                        if (dsincoterms.Tables[0].Rows.Count > 0)
                                        {
                                            Incoterms = dsincoterms.Tables[0].Rows[0][0].ToString();
                                        }
                                        else
                                            Incoterms = "0";
                                        dsincoterms = null;
                                    }
                                    else
                                        Incoterms = "0";
                                    #endregion

                                    #region "Puerto"
                                    Paso = 41;
                                    if (Excel.GetCellValue(ExcelX, 38) != null)//Puerto
                                        Puerto = Excel.GetCellValue(ExcelX, 38).ToString();
                                    else
                                        Puerto = "";
                                    #endregion

                                    #region "Pesos"
                                    Paso = 42; //Peso bruto
                                    if (Excel.GetCellValue(ExcelX, 50) != null)
                                        PesoBruto = Excel.GetCellValue(ExcelX, 50).ToString();
                                    else
                                        PesoBruto = "0";

                                    Paso = 43; //peso neto
                                    if (Excel.GetCellValue(ExcelX, 51) != null)
                                        PesoNeto = Excel.GetCellValue(ExcelX, 51).ToString();
                                    else
                                        PesoNeto = "0";

                                    Paso = 45;//Seguro
                                    if (Excel.GetCellValue(ExcelX, 52) != null)
                                        Seguro = Excel.GetCellValue(ExcelX, 52).ToString();
                                    else
                                        Seguro = "0";

                                    Paso = 46;//Observaciones
                                    if (Excel.GetCellValue(ExcelX, 53) != null)
                                        Observacion = Excel.GetCellValue(ExcelX, 53).ToString();
                                    else
                                        Observacion = "";
                                    #endregion

                                    #region "FechaRef"
                                    Paso = 47;
                                    if (Excel.GetCellValue(ExcelX, 54) != null)
                                    {
                                        dtRef = Excel.GetCellValue(ExcelX, 54).ToString();
                                        if (IsNumeric(dtRef))
                                        {
                                            string siglo, anioCorto;
                                            siglo = "20";
                                            anioCorto = "10";
                                            dtConvertida = new DateTime(int.Parse(siglo + anioCorto), int.Parse(dtRef.Substring(3, 2)), int.Parse(dtRef.Substring(0, 2)));

                                        }
                                        else
                                            dtConvertida = DateTime.Parse(dtRef);

                                        // blnFechaMenor is true when the reference date in column
                                        // 54 lies after the current moment. Such a header is
                                        // rejected with "La fecha de entrada es incorrecta", and
                                        // an empty cell leaves the flag false.
                                        blnFechaMenor = DateTime.Parse(dtRef) > DateTime.Now;//Valida que fecha sea menor a la actual
                                        // dtRef is rewritten to the compact year, month, day form
                                        // so it can be sent quoted as the last header argument. It
                                        // is parsed again for each component.
                                        dtRef = DateTime.Parse(dtRef).Year.ToString() + DateTime.Parse(dtRef).Month.ToString().PadLeft(2, '0') + DateTime.Parse(dtRef).Day.ToString().PadLeft(2, '0');

                                    }
                                    else
                                    { dtRef = ""; blnFechaMenor = false; }
                                    #endregion

                                    #region "Ordenes de entrada"
                                    Paso = 155;

                                    Sentencia = "select id_procedimiento from fh_gestion..fh_procedimiento where Pro_nombre='" + TextoSql(Procedimiento1) + "'";
                                    DataSet dsP = this.BuscaInfo(tr, cx);
                                    Procedimiento1 = dsP.Tables[0].Rows[0][0].ToString().Trim();
                                    // A non-cancelled order (id_estatus not 2) with the same
                                    // reference, document and warehouse marks the document as
                                    // existing. This flag is not part of the header condition
                                    // below; it rejects every detail row of the order instead.
                                    Sentencia = "select * from "+ this.DataBase +"..ordenentrada where oen_referencia='" + TextoSql(Fac) + "' and oen_documento='"+TextoSql(Documento)+"' and almacen=" + id_almacen + " and id_estatus<>2 and id_entidad=130";
                                    DataSet dsExisteDocumento = this.BuscaInfo(tr,cx);
                                    if (dsExisteDocumento.Tables[0].Rows.Count > 0) //busca si ya existe el documento
                                        blnExisteDocumento = true;
                                    else
                                        blnExisteDocumento = false;

                                    // The header is created only when the client and carrier were
                                    // found, the reference date is not in the future and no
                                    // mandatory field was missing. Otherwise the row is marked and
                                    // blnSeguir is cleared.
                                    if ((Cliente.Trim().Length > 0)&& (IdCarrier != "-1") && (!blnFechaMenor) && blnDatosObligatorios == true)
                                    {
                                        blnDatosObligatorios = true;
                                        // Free text goes through TextoSql and is quoted, amounts
                                        // go through NumeroSql and are left unquoted, and
                                        // looked-up ids are spliced in raw. The broker name is
                                        // always empty here because NomBroker is never assigned.
                                        Sentencia = " Sp_WebOrdenEntradaCabEdit 0," + Procedimiento1 + ",1," + IDPersona + ",'" + TextoSql(NomBroker.Trim().ToUpper()) + "','" + TextoSql(Fac.Trim().ToUpper()) + "','" + TextoSql(Proveedor.Trim().ToUpper()) + "'," +
                                                    Cliente.Trim() + ",0,'" +
                                                    TextoSql(Documento.Trim()) + "'," + id_almacen.Trim() + ",'" +
                                                    TextoSql(Ruta.Trim()) + "','" + TextoSql(CantidadCTNS) + "','" +
                                                    FechaEntrada + "'," +
                                                    NumeroSql(SubTotal) + "," + Moneda + ",'" + FechaProgramada + "'," + Incoterms +
                                                    ",'" + TextoSql(Puerto) + "'," + NumeroSql(TotalEntrada) + "," +
                                                    IdCarrier + ",1," + TipoEnvio + "," + NumeroSql(PesoBruto) + "," +
                                                    NumeroSql(PesoNeto) + "," + NumeroSql(Flete) + "," + NumeroSql(Seguro) + ",'" +
                                                    TextoSql(Observacion) + "',null,'" + dtRef + "'";
                                        Paso = 15;
                                        int Ej;
                                        Ej = this.Ejecuta(cx, tr);
                                        // A zero result from Ejecuta is treated as a failed
                                        // insert. The transaction is rolled back and false is
                                        // returned with Error set.
                                        if (Ej == 0)
                                        {
                                            Paso = 16;
                                            Error = "No se pudo generar la cabecera";
                                            tr.Rollback();
                                            return false;
                                        }
                                        #region "Select id_ordenentrada"
                                        Paso = 17;
                                        // The new order id is read back as the highest
                                        // id_ordenentrada within the highest id_incidencia. For
                                        // example, rows (5,10), (8,11) and (9,11) of id and
                                        // incidence yield order 9 with incidence 11. This query
                                        // targets the Entidad database rather than DataBase.
                                        Sentencia = "select top 1 max(id_ordenentrada) MaxOrden,id_incidencia from " + Entidad + "..ordenentrada"; //obtiene id generado
                                        Sentencia += " group by id_incidencia order by id_incidencia desc";
                                        DataSet dsordenEntrada = this.BuscaInfo(tr,cx);
                                        Paso = 18;
                                        if (dsordenEntrada.Tables[0].Rows.Count > 0)
                                        {
                                            IDOrdenEntrada = dsordenEntrada.Tables[0].Rows[0]["MaxOrden"].ToString();
                                            Incidencia = dsordenEntrada.Tables[0].Rows[0]["id_incidencia"].ToString();
                                        }
                                        else
                                        {
                                            Error = "NO se genero orden de entrada";
                                            tr.Rollback(); //aborta la transaccion
                                            return false;
                                        }
                                        #endregion
                                        // A fresh OrdenEntrada records the key and number of the
                                        // new header, and detail items are attached to it. It is
                                        // added to colOE so the closing tally covers every header
                                        // created.
                                        oe = new OrdenEntrada();
                                        oe.Llave = strCutLlave2;
                                        oe.NoOrdenEntrada = Int32.Parse(IDOrdenEntrada);

                                        colOE.Add(oe);
                                    }
                                    else
                                    {
                                        // The checks run in sequence and each later match
                                        // overwrites the message. With both the client and the
                                        // carrier missing, the row shows "No Existe el Cliente"; a
                                        // mandatory-field failure would outrank both.
                                        // IDOrdenEntrada keeps its previous value, so following
                                        // rows still attach to the earlier order.
                                        string strError1 = "";
                                        if (IdCarrier == "-1")
                                            strError1 = "No Existe el Transportista";
                                        if (Cliente.Trim().Length == 0)
                                            strError1 = "No Existe el Cliente";
                                        if (blnExisteDocumento)
                                            strError1 = "Ya existe Documento";
                                        if (blnFechaMenor)
                                            strError1 = "La fecha de entrada es incorrecta";
                                        if (blnDatosObligatorios == false)
                                            strError1 = "Datos incompletos para generar la partida";

                                        Excel.SetCellValue(ExcelX, 1, "0");
                                        Excel.SetCellValue(ExcelX, 2, strError1);
                                        blnSeguir = false;
                                    }

                                    Paso = 19;

                                    // The warehouse is refreshed from this row so the next row's
                                    // comparison uses it. blnDatosObligatorios is reset for the
                                    // next header.
                                    Almacen = Excel.GetCellValue(ExcelX, 10).ToString();
                                    blnDatosObligatorios=true;
                                    #endregion
                                }
                                #endregion
                            }
                            // Rows read before any header has been created cannot be attached to
                            // an order and are skipped without marking.
                            if (IDOrdenEntrada.Trim().Length == 0)
                            {
                                continue;
                            }
                            oe.NoOrdenEntrada = Int32.Parse(IDOrdenEntrada);
                            Paso = 20;
                            #region "Producto"
                            // Detail columns reuse several column numbers that the header stage
                            // reads under other meanings. For example, 30 is currency for the
                            // header but a dollar amount here, and 52 is insurance there but net
                            // weight here.
                            if (Excel.GetCellValue(ExcelX, 19) != null)
                                Producto = Excel.GetCellValue(ExcelX, 19).ToString();
                            else
                                Producto = "";
                            #endregion

                            Paso = 121;
                            #region "Cantidad"
                            if (Excel.GetCellValue(ExcelX, 21) != null)//CANTIDAD
                            {
                                Cantidad = Excel.GetCellValue(ExcelX, 21).ToString();
                            }                            
                            else
                            {
                                // An empty quantity becomes "0" and sets blnCantidadCero. That
                                // flag rejects the row with "La cantidad  no puede ser cero".
                                Cantidad = "0";
                                blnCantidadCero = true;
                            }
                            #endregion

                            #region "Lote"
                            Paso = 122;
                            if (Excel.GetCellValue(ExcelX, 22) != null)//lote
                                Lote = Excel.GetCellValue(ExcelX, 22).ToString();
                            else
                                Lote = "";
                            #endregion

                            #region "Serie"
                            Paso = 123;
                            if (Excel.GetCellValue(ExcelX, 23) != null)//serie
                                Serie = Excel.GetCellValue(ExcelX, 23).ToString();
                            else
                                Serie = "";

                            #endregion

                            #region "B. Serie"
                            Paso = 124;
                            if (Excel.GetCellValue(ExcelX, 20) != null)//BSERIE
                                BSERIE = Excel.GetCellValue(ExcelX, 20).ToString();
                            else
                                BSERIE = "0";
                            #endregion
                            #region "SKU"
                            Paso = 125;
                            if (Excel.GetCellValue(ExcelX, 18) != null)//SKU
                            {
                                Localizacion = Excel.GetCellValue(ExcelX, 18).ToString();
                                // The location must exist in the warehouse of the current order.
                                // Otherwise Localizacion becomes empty, which rejects the row with
                                // "La ubicacion no existe".
                                Sentencia = "select localizacion from localizacion where localizacion='" + TextoSql(Localizacion) + "' and almacen=" + id_almacen;
                                DataSet dslocalizacion = this.BuscaInfo(tr,cx);
                                if (dslocalizacion.Tables[0].Rows.Count == 0)
                                    Localizacion = "";
                                else
                                    Localizacion = dslocalizacion.Tables[0].Rows[0][0].ToString().Trim();
                            }
                            else
                            {
                                Localizacion = "";
                            }                
                            #endregion
                            #region "No. Parte"
                            Paso = 126;
                            if (Excel.GetCellValue(ExcelX, 26) != null)
                                NroParte = Excel.GetCellValue(ExcelX, 26).ToString();
                            else
                                NroParte = "";

                            #endregion

                            #region "Description"
                            Paso = 127;
                            if (Excel.GetCellValue(ExcelX, 27) != null)//descripcion
                                Descripcion = Excel.GetCellValue(ExcelX, 27).ToString();
                            else
                                Descripcion = "";
                            #endregion

                            Paso = 129;
                            #region "Rate Partida"
                            if (Excel.GetCellValue(ExcelX, 28) != null)//RATE
                                SubTotal = Excel.GetCellValue(ExcelX, 28).ToString();
                            else
                                SubTotal = "0";

                            #endregion

                            #region "Total Partida"
                            Paso = 130;
                            if (Excel.GetCellValue(ExcelX, 29) != null)//IMPORTE
                                Importe = Excel.GetCellValue(ExcelX, 29).ToString();
                            else
                                Importe = "0";


                            #region "importe"
                            if (Excel.GetCellValue(ExcelX, 30) != null)//IMPORTE DLLs
                                ImporteDolares = Excel.GetCellValue(ExcelX, 30).ToString();
                            else
                                ImporteDolares = "0";
                            #endregion
                            #endregion
                            #region "FechaProduccion"
                            Paso = 131;
                            if (Excel.GetCellValue(ExcelX, 31) != null)
                                FechaProduccion = Excel.GetCellValue(ExcelX, 31).ToString();
                            else
                                FechaProduccion = "";

                            Paso = 132;
                            #endregion
                            #region "FechaCaducidad"
                            if (Excel.GetCellValue(ExcelX, 32) != null)
                                dtCad = Excel.GetCellValue(ExcelX, 32).ToString();
                            else
                                dtCad = "";
                            #endregion

                            #region "TE_TipoEnvio"
                            Paso = 133;
                            if (Excel.GetCellValue(ExcelX, 33) != null)
                            {
                                TipoEnvio = Excel.GetCellValue(ExcelX, 33).ToString();
                                Sentencia = "select id_tipoEnvio from fhl..TipodeEnvio where te_descripcion='" + TextoSql(TipoEnvio) + "'";
                                DataSet dsTC = this.BuscaInfo(tr,cx);
                                if (dsTC.Tables[0].Rows.Count > 0)
                                {
                                    TipoEnvio = dsTC.Tables[0].Rows[0][0].ToString();
                                }
                                else
                                    TipoEnvio = "";
                            }
                            else TipoEnvio = "";
                            #endregion


                            #region "No Documento"
                            Paso = 134;
                            if (Excel.GetCellValue(ExcelX, 34) != null)//No Documento
                                NoDocumento = Excel.GetCellValue(ExcelX, 34).ToString();
                            else
                                NoDocumento = "";

                            Paso = 135;
                            if (Excel.GetCellValue(ExcelX, 24) != null)  //poliza
                                Poliza = Excel.GetCellValue(ExcelX, 24).ToString();
                            else
                                Poliza = "";
                            #endregion

                            #region "Bulto"
                            // During the detail stage IdCarrier holds the raw column 35 text. The
                            // header stage reassigns it before it is next used in a header call.
                            if (Excel.GetCellValue(ExcelX, 35) != null)//no. bulto
                                IdCarrier = Excel.GetCellValue(ExcelX, 35).ToString();
                            else
                                IdCarrier = "";

                            Paso = 137;
                            if (Excel.GetCellValue(ExcelX, 36) != null)//Bulto ED
                                ClaseServicio = Excel.GetCellValue(ExcelX, 36).ToString();
                            else
                                ClaseServicio = "";

                            Paso = 138;
                            if (Excel.GetCellValue(ExcelX, 37) != null)//Etiqueta
                                Etiqueta = Excel.GetCellValue(ExcelX, 37).ToString();
                            else
                                Etiqueta = "";

                            Paso = 139;
                            // The default is the bare word null. NumeroSql returns it unchanged,
                            // so the detail procedure receives SQL NULL for the package reference.
                            if (Excel.GetCellValue(ExcelX, 38) != null)//Referencia Bultos
                                ReferenciaBulto = Excel.GetCellValue(ExcelX, 38).ToString();
                            else
                                ReferenciaBulto = "null";

                            #endregion

                            #region "NAFTA"
                            Paso = 140;
                            if (Excel.GetCellValue(ExcelX, 39) != null)//nombre
                                Nombre = Excel.GetCellValue(ExcelX, 39).ToString();
                            else
                                Nombre = "";

                            Paso = 141;
                            if (Excel.GetCellValue(ExcelX, 40) != null)//tipo unidad
                            {
                                TipoUnidad = Excel.GetCellValue(ExcelX, 40).ToString();
                                // An unknown or absent unit becomes the bare word null and is sent
                                // unquoted to the detail procedure.
                                Sentencia = "SELECT Id_Unidad FROM fhl..Unidad  where Descripcion='"+TextoSql(TipoUnidad)+"'";
                                DataSet dsUnidad = this.BuscaInfo(tr, cx);
                                if (dsUnidad.Tables[0].Rows.Count > 0)
                                    TipoUnidad = dsUnidad.Tables[0].Rows[0][0].ToString();
                                else

                                    TipoUnidad = "null";
                            }
                            else
                                TipoUnidad = "null";

                            Paso = 142;
                            if (Excel.GetCellValue(ExcelX, 41) != null)//peso unidad
                                PesoUnidad = Excel.GetCellValue(ExcelX, 41).ToString();
                            else
                                PesoUnidad = "0";


                            Paso = 143;
                            if (Excel.GetCellValue(ExcelX, 42) != null)//serie 2
                                Serie2 = Excel.GetCellValue(ExcelX, 42).ToString();
                            else
                                Serie2 = "";

                            Paso = 144;
                            if (Excel.GetCellValue(ExcelX, 43) != null)//serie 3
                                Serie3 = Excel.GetCellValue(ExcelX, 43).ToString();
                            else
                                Serie3 = "";

                            Paso = 145;
                            // "null" marks an absent country. It skips the country lookup below
                            // and reaches the detail call as SQL NULL.
                            if (Excel.GetCellValue(ExcelX, 44) != null)//pais origen
                                PaisOrigen = Excel.GetCellValue(ExcelX, 44).ToString();
                            else
                                PaisOrigen = "null";

                            Paso = 146;
                            if (Excel.GetCellValue(ExcelX, 45) != null)
                                Metrica = Excel.GetCellValue(ExcelX, 45).ToString();
                            else
                                Metrica = "0";

                            Paso = 147;
                            if (Excel.GetCellValue(ExcelX, 46) != null)//altura(mas/16)
                                Altura = Excel.GetCellValue(ExcelX, 46).ToString();
                            else
                                Altura = "0";

                            Paso = 148;
                            if (Excel.GetCellValue(ExcelX, 47) != null)//lado
                                Lado = Excel.GetCellValue(ExcelX, 47).ToString();
                            else
                                Lado = "null";

                            Paso = 149;
                            if (Excel.GetCellValue(ExcelX, 48) != null)
                                Contenedor = Excel.GetCellValue(ExcelX, 48).ToString();
                            else
                                Contenedor = "";

                            Paso = 150;
                            if (Excel.GetCellValue(ExcelX, 49) != null)
                                Package = Excel.GetCellValue(ExcelX, 49).ToString();
                            else
                                Package = "";


                            #endregion
                            #region "Metricas de embarque"
                            Paso = 152;
                            if (Excel.GetCellValue(ExcelX, 50) != null)                            
                                PesoBruto = Excel.GetCellValue(ExcelX, 50).ToString();                            
                            else
                                PesoBruto = "0";
                            #endregion
                            #region "Cubicacion"

                            Paso = 152;
                            if (Excel.GetCellValue(ExcelX, 51) != null)                            
                                Cubicaje = Excel.GetCellValue(ExcelX, 51).ToString();                            
                            else
                                Cubicaje = "null";
                            #endregion
                            #region "Peso Neto"
                            Paso = 153;
                            if (Excel.GetCellValue(ExcelX, 52) != null)
                                PesoNeto = Excel.GetCellValue(ExcelX, 52).ToString();
                            else
                                PesoNeto = "null";


                            #endregion


                            #region "Codigo de Barras"
                            Paso = 154;
                            if (Excel.GetCellValue(ExcelX, 53) != null)
                                CodigoBarras = Excel.GetCellValue(ExcelX, 53).ToString();
                            else
                                CodigoBarras = "";
                            #endregion


                            //valida si el pais existe
                            Paso = 155;
                            if (PaisOrigen != "null")
                            {
                                // The country is found by prefix with LIKE, and the first column
                                // of the first matching row is taken. A named country with no
                                // match falls back to the fixed id set in the else branch.
                                Sentencia = "Select * from fh_gestion..fh_pais where pa_descripcion like '" + TextoSql(PaisOrigen) + "%'";
                                DataSet dsPais = this.BuscaInfo(tr,cx);
                                if (dsPais.Tables[0].Rows.Count > 0)
                                {
                                    PaisOrigen = dsPais.Tables[0].Rows[0][0].ToString();
                                }
                                else
                                {
                                    PaisOrigen = "142"; //default valor de mexico
                                }
                            }

                            #region "Producto en catalogo"
                            Paso = 156;
                            // The UPC in column 19 is resolved to claveproducto, and Producto is
                            // replaced by that key. When bserie is "S" or "T" and the row has no
                            // serial, SeriesRequeridas becomes "S"; otherwise it is "N".
                            Sentencia = "select bserie,claveproducto from producto where upc='" + TextoSql(Producto.Trim()) + "'";
                            DataSet dsProducto = this.BuscaInfo(tr,cx);
                            if (dsProducto.Tables[0].Rows.Count > 0)
                            {
                                Paso = 1571;
                                if ((dsProducto.Tables[0].Rows[0][0].ToString() == "S" ||
                                    dsProducto.Tables[0].Rows[0][0].ToString() == "T") &&
                                    Serie.Trim().Length == 0)
                                {
                                    SeriesRequeridas = "S";
                                }
                                else
                                { SeriesRequeridas = "N"; }
                                blProductoencontrado = true;
                                Producto = dsProducto.Tables[0].Rows[0][1].ToString().Trim();
                            }
                            else
                            {
                                //valida si tiene 0 el upc
                                Sentencia = "select bserie,claveproducto from producto where upc='0" + TextoSql(Producto.Trim()) + "'";
                                dsProducto = this.BuscaInfo(tr,cx);
                                if (dsProducto.Tables[0].Rows.Count > 0)
                                {
                                    Paso = 1571;
                                    if ((dsProducto.Tables[0].Rows[0][0].ToString() == "S" ||
                                        dsProducto.Tables[0].Rows[0][0].ToString() == "T") &&
                                        Serie.Trim().Length == 0)
                                    {
                                        SeriesRequeridas = "S";
                                    }
                                    else
                                    { SeriesRequeridas = "N"; }
                                    blProductoencontrado = true;
                                    Producto = dsProducto.Tables[0].Rows[0][1].ToString().Trim();
                                }
                                else
                                {
                                    Paso = 1572;

                                    //no existe el producto 
                                    blProductoencontrado = false;
                                    // An unknown product clears blnSeguir and
                                    // blProductoencontrado. The row is then rejected with "no
                                    // existe en catalogo" unless a later check's message overrides
                                    // it.
                                    blnSeguir = false;
                                }
                            }
                            #endregion
                            Paso = 157;
                            // A non-empty serial already stored on the same order sets FlagSeries,
                            // which rejects the row. An empty serial never counts as a duplicate.
                            Sentencia = "select * from ordenentradadetalle where oed_serie ='"+TextoSql(Serie)+"' and id_ordenentrada="+ IDOrdenEntrada;
                            DataSet dsSerie = this.BuscaInfo(tr, cx);
                            if (dsSerie.Tables[0].Rows.Count > 0 && Serie.Trim().Length > 0)
                            {
                                FlagSeries = true;
                            }
                            else
                                FlagSeries = false;

                            // Each detail mandatory field is found by header name in columns 10 to
                            // 54. An empty cell writes "0" and "<name> es un dato necesario" into
                            // columns 1 and 2 and clears blFlag.
                            foreach (string campo_entradaencabezado in arrCamposObligatoriosEntradaMasiva)
                            {
                                ValorCampo = campo_entradaencabezado;
                                Paso = 599;
                                #region "Datos de partida"
                                for (int ExcelY = 10; ExcelY < Excel.ColCount-1; ExcelY++)
                                {
                                    Paso = 600;
                                    ExcelCount = ExcelY;
                                    if (ValorCampo.Trim() == Excel.GetCellValue(1, ExcelY).ToString().Trim() && ExcelY <= 54)
                                    {
                                        Paso = 601;
                                        if (Excel.GetCellValue(ExcelX, ExcelY) == null)
                                        {
                                            Paso = 602;
                                            Excel.SetCellValue(ExcelX, 1, "0");
                                            Excel.SetCellValue(ExcelX, 2, ValorCampo.Trim() + " es un dato necesario");
                                            blFlag = false;
                                        }
                                        else if (Excel.GetCellValue(ExcelX, ExcelY).ToString().Length == 0)
                                        {
                                            Paso = 603;
                                            Excel.SetCellValue(ExcelX, 1, "0");
                                            Excel.SetCellValue(ExcelX, 2, ValorCampo.Trim() + " es un dato necesario");
                                            blFlag = false;
                                        }
                                        else
                                            if (blFlag == false)
                                                blFlag = true;
                                        break;
                                    }
                                }

                                
                                #endregion

                            }
                            
                            // A detail is inserted only when every check passes. A quantity such
                            // as "2.5" passes the Double test, but the Int32.Parse calls that
                            // follow throw and end the run through the outer catch.
                            if (blnExisteDocumento == false && FlagSeries == false && blProductoencontrado == true && Double.Parse(Cantidad) > 0 
                                && Localizacion.Trim().Length > 0 && Cliente.Trim().Length > 0 && blnCantidadCero == false && blnCantidadMenorCero == false && blFlag == true)
                            {
                                blFlag = true;

                                #region "inserta en la lista de generacion"
                                // The accepted line is added to the open order with the same
                                // integer quantity sent to the database. The closing tally
                                // compares these file-side quantities with the database sums.
                                objExcel = new ExcelItems();

                                objExcel.NoOrdenEntrada = Int32.Parse(IDOrdenEntrada);
                                objExcel.Producto = Producto;
                                objExcel.Cantidad = Int32.Parse(Cantidad);
                                oe.Add(objExcel);
                                #endregion

                                // Only the order id, product key, quantity, person, lot, serial,
                                // description, serial flag, SeriesRequeridas, location, part
                                // number, country, package reference, name, unit and policy reach
                                // the procedure. Text is uppercased and trimmed where shown before
                                // being quoted.
                                Sentencia = "Sp_WebOrdenEntradaDetEdit "+IDOrdenEntrada+ ",'"+TextoSql(Producto.Trim())+"',"+Cantidad.Trim()+",1,"+IDPersona +
                                    ",'','"+TextoSql(Lote.ToUpper().Trim()) + "','"+TextoSql(Serie.ToUpper().Trim())+ "','"+TextoSql(Descripcion)+"',0.0,'',''," + NumeroSql(BSERIE.Trim()) +
                                    ",'"+SeriesRequeridas +"','"+
                                    TextoSql(Localizacion.Trim()) + "'"+
                                    ",0,'"+TextoSql(NroParte.Trim())+"',0,"+ PaisOrigen +","+ NumeroSql(ReferenciaBulto) +",'"+TextoSql(Nombre)+"',"+TipoUnidad+",'"+TextoSql(Poliza)+"'";
                                // The exact statement is logged under the file name before it
                                // runs. A failing row can therefore be matched in the log with its
                                // SQL text.
                                this.bitacora(archivo, Sentencia);

                                Comentario = ("--");
                                try
                                {

                                    // The detail procedure runs through BuscaInfo rather than
                                    // Ejecuta so that its result set is kept in dsControl. The
                                    // check after this block inspects that result set.
                                    dsControl = this.BuscaInfo(tr, cx);


                                    Excel.SetCellValue(ExcelX, 1, "1");
                                    Excel.SetCellValue(ExcelX, 2, "Procesado");
                                    Excel.SetCellValue(ExcelX, 3, IDOrdenEntrada);
                                    Excel.SetCellValue(ExcelX, 4, Incidencia);
                                }
                                catch (Exception e)
                                {
                                    // A failed detail insert writes "0" into column 45 as well as
                                    // into column 1. A message containing "DetEdit" or "T1" at any
                                    // position after the first character is reported as a missing
                                    // product; any other error is logged with its statement.
                                    Excel.SetCellValue(ExcelX, 45, "0");
                                    if (e.Message.IndexOf("DetEdit") > 0 || e.Message.IndexOf("T1") > 0)
                                    {
                                        MSGDesplegar = "No Procesado porque el producto: " + Producto + " no existe en catalogo";
                                    }
                                    else 
                                    {
                                        this.bitacora(archivo, Sentencia + "\n" + e.Message);
                                        MSGDesplegar = "No Procesado, motivo: " + e.Message;
                                    }
                                    Excel.SetCellValue(ExcelX, 1, "0");
                                    Excel.SetCellValue(ExcelX, 2, MSGDesplegar);
                                    blnSeguir = false;
                                }
                            }
                            else
                            {
                                // The messages overwrite one another, so the last true check
                                // decides. For example, an unknown product with an unknown
                                // location shows "La ubicacion no existe". A quantity text that is
                                // not an integer makes the Int32.Parse here throw into the outer
                                // catch.
                                if (blProductoencontrado == false)
                                    MSGDesplegar = "El producto: " + Producto + " no existe en catalogo";
                                if (FlagSeries == true)
                                    MSGDesplegar = "La serie: " + Serie + " ya existe en esta entrada";
                                if (Int32.Parse(Cantidad) == 0)
                                    MSGDesplegar = "La cantidad no debe ser CERO";
                                if (Localizacion.Trim().Length == 0)
                                    MSGDesplegar = "La ubicacion no existe";
                                if (Cliente.Trim().Length == 0)
                                    MSGDesplegar = "No Existe el Cliente";
                                if (blnExisteDocumento)
                                    MSGDesplegar = "Ya existe Documento";
                                if (blnCantidadMenorCero)
                                    MSGDesplegar = "La cantidad no puede ser Menor a Cero";
                                if (blnCantidadCero)
                                    MSGDesplegar = "La cantidad  no puede ser cero";

                                if (blFlag == false)
                                    MSGDesplegar = "Datos incompletos para generar la partida";
                                Excel.SetCellValue(ExcelX, 1, "0");
                                Excel.SetCellValue(ExcelX, 2, MSGDesplegar);
                                blnSeguir = false;

                            }

                            Paso = 33;

                            // A non-empty first cell in the detail procedure's result set is
                            // treated as a rejection reason. It is logged with the product and
                            // ExcelCount, then the thrown exception sends control to the outer
                            // catch, which rolls back the whole file.
                            if (dsControl != null && dsControl.Tables[0].Rows[0][0].ToString().Trim() != "")
                            {
                                Paso = 34;
                                ProductosNoEncontrados = ProductosNoEncontrados + Producto + ",";
                                cntInvalidos++;
                                string path2 = archivo;
                                this.bitacora(path2, "NO se proceso producto " + Producto + " Por la siguiente razon: " + dsControl.Tables[0].Rows[0][0].ToString().Trim() + "\nLinea " + ExcelCount.ToString());
                                throw new ArgumentNullException();
                            }
                            else
                            {
                                // While blnSeguir still holds, the row is marked again as
                                // processed with its order and incidence ids. After any earlier
                                // rejection, later rows keep whatever marking the checks above
                                // wrote.
                                if (blnSeguir)
                                {
                                    Paso = 35;
                                    this.bitacora(archivo, "Procesado " + ExcelX.ToString());
                                    ExcelCount++;
                                    Excel.SetCellValue(ExcelX, 1, "1");
                                    Excel.SetCellValue(ExcelX, 2, "Procesado");
                                    Excel.SetCellValue(ExcelX, 3, IDOrdenEntrada);
                                    Excel.SetCellValue(ExcelX, 4, Incidencia);
                                }
                            }
                        }
                    }
                    #endregion
                    #region "Aplicar Automatismo final"
                    // After the loop, ExcelX is the row at which reading stopped. The last open
                    // order is closed through GuardaEntrada only when that row is the sheet's last
                    // row or its warehouse column is empty.
                    if (ExcelX == Excel.RowCount || Excel.GetCellValue(ExcelX, 10) == null)
                    {
                        if (bAfectaInventario
                            && IDOrdenEntrada.Trim().Length > 0) //si esta activo el proceso en afecta inventario
                        {
                            string MSGTERMINAR = "";
                            Sentencia = "select id_incidencia from ordenentrada where id_ordenentrada=" + IDOrdenEntrada;
                            dsControl2 = this.BuscaInfo(tr, cx);
                            Sentencia = "sp_CargaEntradaMasivaWeb  0,0,14,0," + dsControl2.Tables[0].Rows[0]["Id_Incidencia"].ToString() + "," + IDPersona;
                            if (this.GuardaEntrada(dsControl2.Tables[0].Rows[0]["Id_Incidencia"].ToString(), ref MSGTERMINAR, oPagina,false,cx,tr))
                            {
                            }
                            else
                            {
                                blnSeguir = false;
                            }
                        } 
                        
                    }
                    #endregion
                    Paso = 36;
                    // Any rejection anywhere in the file throws here, so the outer catch rolls
                    // everything back and saves the annotated sheet. No partial load is committed.
                    if (!blnSeguir)
                    {

                        oe = null;
                        objExcel = null;
                        colOE = null;


                        throw new InvalidDataException("No se guardaron todos los registros");
                    }
                    #endregion
                }
                #region "catch"
                catch (Exception im)
                {
                    // The catch rolls back, closes the connection, logs the message with
                    // ExcelCount and Paso, and saves the annotated workbook so per-row messages
                    // can be read.
                    tr.Rollback();//rollback a primer commit
                    cx.Close();//cierra conexion
                    this.bitacora(archivo, "NO se realizo la entrada por " + im.Message + "\\nLinea" + ExcelCount.ToString() + ":" + Paso.ToString() + ":");
                    Excel.Save("c:\\tmp\\log_" + archivo);
                    Error = im.Message.Replace("'", "-").Replace("\n", "\\n") + ":" + Paso.ToString();
                    return false;
                }
                #endregion

                #region "Cuadre de información"
                // Tally lines start two rows below the sheet's last used row. Each created order
                // gets one line with its number, the colOE.Sum value, its key and the database
                // sum.
                int fila = Excel.RowCount + 2;
                Double dCantidad = 0;
                Double dCantidadEntrada = 0;
                Double dCantidadEntradaExcel = 0;
                foreach (OrdenEntrada cls in colOE)
                {
                    // With inventory affected, the database quantity is summed from detalleentrada
                    // rows linked through the order's incidence. Otherwise it is summed from the
                    // order's own detail rows; isnull turns an empty sum into 0.
                    if (bAfectaInventario)
                    {
                        Sentencia = "select isnull (sum(cantidad),0) from " + Entidad + "..entrada oe ";
                        Sentencia +=" inner join "+Entidad+"..detalleentrada de on de.almacen=oe.almacen and de.añoept=oe.añoept and de.entradapt = oe.entradapt";
                        Sentencia += " where id_incidencia in (select id_incidencia from " + Entidad + "..ordenentrada where id_ordenentrada=" +cls.NoOrdenEntrada+")";
                    }
                    else
                    {
                        Sentencia = "select isnull (sum(oed_cantidad),0) as SumaCantidad from " + Entidad + "..ordenentradadetalle where id_ordenentrada=" + cls.NoOrdenEntrada.ToString();
                    }

                    DataSet dscuadre = this.BuscaInfo(tr, cx);
                    #region "Archivo"
                    Excel.SetCellValue(fila, 1, "No Entrada");
                    Excel.SetCellValue(fila, 2, cls.NoOrdenEntrada);
                    Excel.SetCellValue(fila, 3, "Sumatoria ");
                    Excel.SetCellValue(fila, 4, colOE.Sum(cls.NoOrdenEntrada));
                    Excel.SetCellValue(fila, 5, "Llave");
                    Excel.SetCellValue(fila, 6, cls.Llave);
                    Excel.SetCellValue(fila, 7, "En BD");
                    Excel.SetCellValue(fila, 8, dscuadre.Tables[0].Rows[0][0].ToString());
                    dCantidadEntrada = Double.Parse(dscuadre.Tables[0].Rows[0][0].ToString());
                    dCantidadEntradaExcel = colOE.Sum(cls.NoOrdenEntrada);
                    // A mismatch for any order clears blnSeguir and relabels the line "Cantidade
                    // diferente en BD". The loop still continues, so every order gets its tally
                    // line.
                    if (dCantidadEntradaExcel != dCantidadEntrada)
                    {
                        blnSeguir = false;
                        Excel.SetCellValue(fila, 7, "Cantidade diferente en BD");
                        Excel.SetCellValue(fila,8, dscuadre.Tables[0].Rows[0][0].ToString());
                    }

                    fila++;
                    #endregion
                    dCantidad += dCantidadEntrada;
                }
                // The database grand total is compared with colOE.TotalItemsOrdenesEntrada. A
                // difference writes both totals one row further down and clears blnSeguir.
                double Obj = colOE.TotalItemsOrdenesEntrada();
                if (dCantidad != Obj)
                {
                    fila++;
                    Excel.SetCellValue(fila, 1, "Total Archivo ");
                    Excel.SetCellValue(fila, 2, Obj);
                    Excel.SetCellValue(fila, 3, "Total Base de datos ");
                    Excel.SetCellValue(fila, 4, dCantidad);
                    fila++;
                    blnSeguir = false;
                }
                #endregion
                // The annotated workbook, including the tally lines, is saved before the commit
                // decision, so it exists whether or not the load is kept.
                Excel.Save("c:\\tmp\\log_" + archivo);
                if (blnSeguir)
                {
                    // Commit happens only here, after every row and tally check has passed. Any
                    // earlier clearing of blnSeguir leads to the rollback branch and a false
                    // result without Error set.
                    tr.Commit();
                }
                else
                {
                    tr.Rollback();
                    return false;
                }

                return true;
            }
            else
            {
                // Without an uploaded file, the user sees a message and false is returned.
                this.ShowMessage("Debe especificarse un archivo", oPagina);
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Each apostrophe is doubled so the value can sit inside a single-quoted SQL literal; for
        /// example, It's becomes It''s. A null input is returned as null.
        /// </summary>
        private static string TextoSql(string valor)
        {
            return valor == null ? null : valor.Replace("'", "''");
        }

        /// <summary>
        /// The value is returned unchanged for splicing as an unquoted SQL number. null and the
        /// bare word null pass through as they are, and blank text becomes "null". Anything else
        /// must parse as an invariant-culture float, so "1.5" and "-1" pass while "1,5" throws
        /// FormatException, which the caller's catch turns into a rollback.
        /// </summary>
        private static string NumeroSql(string valor)
        {
            double numero;
            if (valor == null || valor == "null")
                return valor;
            if (valor.Trim().Length == 0)
                return "null";
            if (!double.TryParse(valor, NumberStyles.Float, CultureInfo.InvariantCulture, out numero))
                throw new FormatException("Valor numerico incorrecto: " + valor);
            return valor;
        }
    }
}
