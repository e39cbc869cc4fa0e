/*
 * Imports a spreadsheet of inbound orders into the warehouse database inside one transaction, and
 * writes a marked-up copy of the workbook as a log. GuardaEntradaInicial saves the upload to
 * c:\tmp and checks its header row against a configured template. It then walks the data rows from
 * row 2: a change in the warehouse cell or in the configured cut columns starts a new order header
 * through Sp_WebOrdenEntradaCabEdit, and each row adds a detail line to the current order through
 * Sp_WebOrdenEntradaDetEdit. SqlTexto and SqlNumero prepare cell values before they are
 * concatenated into SQL text. Statements are handed over through the shared Sentencia member,
 * which is assigned right before each BuscaInfo or Ejecuta call. Rejected rows get status 0 and a
 * message in columns 1 and 2, and any rejection, exception or total mismatch rolls the transaction
 * back instead of committing it.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Globalization;
using System.Web.UI;
using FlexCel.Core;
using FlexCel.XlsAdapter;
namespace SylaLio
{
    public partial class clsPersLorraVio
    {
        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal; for example
        /// O'Neil becomes O''Neil. A null argument comes back as null and an empty string comes
        /// back empty. Callers still add the surrounding quotes themselves.
        /// </summary>
        private static string SqlTexto(string valor)
        {
            return valor == null ? null : valor.Replace("'", "''");
        }

        /// <summary>
        /// Checks a cell value meant for an unquoted numeric slot in a statement. It returns the
        /// trimmed text when that text is the word null or parses as a decimal under
        /// NumberStyles.Float with the invariant culture, and throws FormatException otherwise. For
        /// example, " 12.5 " returns "12.5" and "1e3" passes because exponents are allowed, but
        /// "1,5" throws because thousands separators are not part of Float.
        /// </summary>
        private static string SqlNumero(string valor)
        {
            decimal numero;
            // A null argument becomes an empty string here, and an empty string fails TryParse, so
            // null ends in the FormatException below.
            string texto = valor == null ? "" : valor.Trim();
            // The word null is returned as is and lands unquoted in the statement, where SQL reads
            // it as NULL; UV relies on this when its cell is empty.
            if (texto == "null" || decimal.TryParse(texto, NumberStyles.Float, CultureInfo.InvariantCulture, out numero))
                return texto;
            // The exception is not caught locally: inside GuardaEntradaInicial it reaches the
            // outer catch, which rolls back the whole import and reports the message with the last
            // noError step.
            throw new FormatException("Valor numerico invalido: " + valor);
        }

        /// <summary>
        /// Returns true only when the commit at the end is reached. Error is filled when the header
        /// insert or the order read-back fails, or when the outer catch handles an exception;
        /// several other false returns leave it unchanged. With bAfectaInventario set, each
        /// finished order is also posted through GuardaEntrada, and the totals check reads the
        /// inventory tables instead of the order detail table.
        /// </summary>
        public bool GuardaEntradaInicial(string Server_MapPath, string IDPersona, FileUpload fuLEnt, Page oPagina, string Entidad, ref string Error, bool bAfectaInventario)
        {
            // Gets one OrdenEntrada per header created in this run; the totals section after the
            // loop iterates it to compare file quantities with what the database holds.
            colOrdenEntrada colOrdenEntradas = new colOrdenEntrada();
            // Order currently receiving detail items; it is replaced each time a new header is
            // inserted.
            OrdenEntrada miOrdenEntrada = new OrdenEntrada();
            // Detail item built for each accepted row and added to miOrdenEntrada before the
            // detail procedure runs.
            ExcelItems oOrden = null;
            // Folder for the uploaded file; the file name is appended below, and the log copy is
            // later written beside it with a log_ prefix.
            string pPath = "c:\\tmp\\";
            // Serial flag sent to the detail procedure: S when the product is flagged S or T and
            // the row gives no serial, N otherwise.
            string cBSerie = "";
            string refClienteDet = "";
            // id_ordenentrada of the header being filled, read back after the header insert; empty
            // until the first header exists, and detail rows are skipped while it is empty.
            string Incidencia = "";
            // Warehouse description (column 10) of the current header; together with refDocto it
            // decides when a new header starts.
            string strAlmacen = "";
            // Concatenated cut-column values of the current header; a row whose concatenation
            // differs starts a new header.
            string refDocto = "";
            // Column 54 date of the header, rewritten to yyyyMMdd before it reaches the header
            // procedure.
            string fechaCadEnt = "";
            string Transportista = "";
            string Franquicia = "";
            string Ocompra = "";
            string Proveedor = "";
            string Procedimiento = "";
            string TipoEnvio = "";
            string Producto = "";
            string Cantidad = "";
            string Lote = "";
            string Serie = "";
            string pais = "";
            string Localizacion = "";
            string numparte = "";
            string pedimentoe = "";
            string strBuscar = "";
            // Product codes that the detail procedure answered with a message, separated by
            // commas.
            string strNoProcesados = "";
            string noPaquetes = "";
            string cantTarimas = "";
            string strFechaEnt = "";
            string strFechacad = "";
            string TipoEnvioD = "";
            string FactBroker = "";
            string Carrier = "";
            string Cliente = "";
            // Pipe-separated names of the cut columns, loaded per client below, with Factura as
            // the fallback.
            string METcampoCorte = "";
            // id_incidencia of the current header, written to column 4 of every processed row next
            // to the order number.
            string Llave = "";
            string Obsentrada = "";
            string Attn = "";
            string Almacen = "";
            string Estatus = "";
            string Ccostos = "";
            string Aduana = "";
            string cBultos = "";
            string cPeso = "";
            string cValorD = "";
            string cObservaciones = "";
            string cBultosD = "";
            string cPesoD = "";
            string cValorDD = "";
            string FechaFabD = "";
            string FechaCadD = "";
            string AlmacenD = "";
            string CCostosD = "";
            string PlazoD = "";
            string UV = "";
            string UnidadAlm = "";
            string UnidadAlt = "";
            string Factor = "";
            string Coo = "";
            string cAduana = "";
            string PaisOrigen = "";
            string GenerarTarima = "";
            string Nocaja = "";
            string TipoTarima = "";
            string TrackingTarimaD = "";
            string EmpaqueD = "";
            string cErrorLinea = "";
            // Column index from the detail required-field scan, and otherwise a counter; it is
            // written into the log text when the import fails.
            int ihoja = 0;
            // Step marker set along the way; the catch block appends it to Error and to the log
            // message, which is how a failure is traced to a stage of processing.
            int noError = 0;
            int numErr = 0;
            int linea = 0;
            int c1 = 0;
            // Turns false on any rejected row, failed lookup, failed inventory posting or total
            // mismatch, and is never reset to true; at the end it decides between commit and
            // rollback.
            bool blTodoProcesado = true;
            // True when the detail serial already appears on the same order.
            bool blnoExisteProducto = false;
            // Result of the header required-field check; reset to true for each header row and
            // again after a header is handled.
            bool blCompleto = true;
            // Result of the detail required-field check for the current row.
            bool blcampVal = true;
            bool blProdVal = true;
            // True when the duplicate query finds an open order with the same reference, document
            // and warehouse; a true value blocks both the header and its details.
            bool blnoExisteEnt = false;
            // True when the column 54 date lies after the current time; such a header is rejected.
            bool blcampFechaE = false;
            // Set by a negative quantity and cleared only by a positive one.
            bool blnoMenorCeroCant = false;
            // Set by a zero or empty quantity and cleared only by a positive one.
            bool blnoCeroCant = false;
            DataSet Registro = null;
            DataSet Registro1 = null;
            // Result of the last detail procedure call; it stays set across rows and is checked
            // after each detail row.
            DataSet dsCambia = null;
            DateTime fechaCadProd;

            string sCamposObligatorios = "";
            string sCamposObligatoriosPartida = "";

            // The connection and transaction are opened before the upload is checked, so the
            // no-file branch at the end still has to roll back and close them.
            this.str_cnx = "server='" + this.Servidor.Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + this.DataBase.Trim() + "'";
            System.Data.IDbConnection oConn = new System.Data.SqlClient.SqlConnection(this.str_cnx);
            oConn.Open();
            // Every statement of the import, including those issued by GuardaEntrada, runs on this
            // transaction, so nothing written by the stored procedures becomes permanent unless
            // the Commit near the end is reached.
            System.Data.IDbTransaction oTran = oConn.BeginTransaction();
            if (fuLEnt.HasFile == true)
            {
                string cNomArchivo = fuLEnt.FileName;
                pPath = pPath + cNomArchivo;
                // The upload is written to disk because FlexCel opens the workbook from the saved
                // path.
                fuLEnt.SaveAs(pPath);
                // Row status marks are written into this in-memory workbook and saved later under
                // the log_ name, so the saved upload itself keeps its original cells.
                XlsFile PruebaXlsFile = new XlsFile(true);

                try
                {
                    PruebaXlsFile.Open("c:\\tmp\\" + cNomArchivo);

                    // HABILITADO PARA VALIDAR EL FORMATO DE PLANTILLA CORRECTA
                    Sentencia = "select pag_valor from fh_Gestion..fh_gestionparametro where pag_parametro='ID_CamposPlantillaEntradaMasiva'";
                    // This template query runs through the parameterless BuscaInfo, outside the
                    // transaction used by every later query.
                    DataSet dtsConsulta = this.BuscaInfo();
                    if (dtsConsulta.Tables[0].Rows.Count > 0)
                    {
                        
                        // The parameter holds the expected header names separated by commas; only
                        // the first row returned is used.
                        string sFormatoPlantilla = dtsConsulta.Tables[0].Rows[0][0].ToString().Trim();
                        string[] sPLantilla = sFormatoPlantilla.Split(',');

                        //Validacion de Plantilla(Que sea el formato correcto)
                        int iCampoInicial = 10;
                        // Each expected name must equal the row 1 header in the next column,
                        // starting at column 10. The inner loop looks at one column only: a
                        // mismatch rolls back and returns false, a match moves iCampoInicial one
                        // column to the right. For the list A,B,C the headers must read A in
                        // column 10, B in 11 and C in 12. Names left over once iCampoInicial
                        // reaches ColCount - 1 are not compared.
                        foreach (string sCampo in sPLantilla)
                        {
                            for (int iCampo = iCampoInicial; iCampo < PruebaXlsFile.ColCount - 1; iCampo++)
                            {
                                if (sCampo.Trim() != PruebaXlsFile.GetCellValue(1, iCampo).ToString().Trim())
                                {
                                    oTran.Rollback();
                                    oConn.Close();
                                    this.ShowMessage("Formato de plantilla Incorrecto", oPagina);
                                    // This return happens before any row is read, so no log
                                    // workbook is written for a wrong template.
                                    return false;
                                }
                                else
                                {
                                    iCampoInicial = iCampo + 1;
                                    break;
                                }
                            }
                        }
                    }                    
                                                                           
                    //obtener campo por cliente
                    Sentencia = "select pag_valor from fh_Gestion..fh_Gestionparametro where Pag_parametro='ID_CampoCorteEntradaMAsiva' and id_persona in (Select id_persona from fh_gestion..fh_persona where per_razonsocial='" + SqlTexto(Entidad) + "')";
                    // The cut fields come from a parameter stored for the persona whose razón
                    // social equals Entidad; when no row exists, the single name Factura is used.
                    // Rows that share the same values in those columns belong to one order header.
                    DataSet x_ds = this.BuscaInfo(oTran, oConn);                                 
                    if(x_ds.Tables[0].Rows.Count==0)
                        METcampoCorte = "Factura";
                    else
                        METcampoCorte = x_ds.Tables[0].Rows[0][0].ToString().Trim();

                    
                    // A value such as Factura|Pedido gives two names, and campCorte then gets one
                    // slot per name, filled by the header scan below.
                    string[] camposCorte = METcampoCorte.Split('|');
                    int[] campCorte = new int[camposCorte.Length];
                    //obtiene campos obligatorios
                    Sentencia = "select pag_Valor from fh_gestion..fh_gestionparametro where pag_parametro='ID_CamposobligatoriosCabeceraEntrada'";
                    // The required header and detail field lists are both mandatory parameters: if
                    // either is missing the method rolls back, closes the connection and returns
                    // false without a message and without setting Error.
                    x_ds = this.BuscaInfo(oTran, oConn);
                    if (x_ds.Tables[0].Rows.Count > 0)
                        sCamposObligatorios = x_ds.Tables[0].Rows[0][0].ToString();
                    else
                    {
                        oTran.Rollback();
                        oConn.Close();
                        return false;
                    }


                    Sentencia = "select pag_Valor from fh_gestion..fh_gestionparametro where pag_parametro='ID_CamposObligatoriosPartidasEntrada'";
                    x_ds = this.BuscaInfo(oTran, oConn);
                    if (x_ds.Tables[0].Rows.Count > 0)
                        sCamposObligatoriosPartida = x_ds.Tables[0].Rows[0][0].ToString();
                    else
                    {
                        oTran.Rollback();
                        oConn.Close();
                        return false;
                    }
                    // Both lists are comma separated; each name is trimmed and compared with the
                    // trimmed row 1 header text when the rows are checked.
                    string[] CampObliga = sCamposObligatorios.Split(',');
                    string[] CampObligaPartida = sCamposObligatoriosPartida.Split(',');

                    x_ds = null;
                    // Scans row 1 from column 10 up to the first null or blank header and records
                    // in campCorte each column whose header text occurs inside METcampoCorte. The
                    // test is IndexOf, a substring match, so with Factura|Pedido a header named
                    // Pedido is recorded, and so would be any header text found inside that
                    // string. c1 counts the recorded columns and is the next free slot.
                    for (int j = 10; j < PruebaXlsFile.ColCount - 1; j++)
                    {
                        if (PruebaXlsFile.GetCellValue(1, 1) == null)
                            break;

                        if (PruebaXlsFile.GetCellValue(1, j) == null)
                            break;
                        if (j == 0)
                        {
                            if (PruebaXlsFile.GetCellValue(1, 1).ToString().Trim().Length == 0)
                                break;
                        }
                        else if (PruebaXlsFile.GetCellValue(1, j).ToString().Trim().Length == 0)
                        {
                            break;
                        }
                        if (METcampoCorte.IndexOf(PruebaXlsFile.GetCellValue(1, j).ToString()) >= 0)
                        {
                            campCorte[c1] = j;
                            c1++;
                        }
                    }
                    noError = 1;
                    // Row 1 holds the headers, so data starts at row 2 and runs through RowCount
                    // inclusive.
                    for (linea = 2; linea <= PruebaXlsFile.RowCount; linea++)
                    {
                        // A row with both column 10 (warehouse) and column 11 empty is skipped
                        // entirely: it is neither marked nor counted.
                        if (PruebaXlsFile.GetCellValue(linea, 10) != null || PruebaXlsFile.GetCellValue(linea, 11) != null)
                        {

                            // Builds the row's cut key by joining the cut-column values with no
                            // separator; with cut columns Factura and Pedido holding F12 and P7
                            // the key is F12P7, and an empty cell adds nothing.
                            string strCampCorte = "";
                            //Verificar si es el mismo pedimento
                            for (int i = 0; i < campCorte.Length; i++)
                            {
                                if (PruebaXlsFile.GetCellValue(linea, campCorte[i]) != null)
                                    strCampCorte += PruebaXlsFile.GetCellValue(linea, campCorte[i]).ToString();
                                else
                                    strCampCorte += "";
                            }
                            noError = 2;

                            noError = 37;
                            // A row is treated as a possible header when it carries a warehouse
                            // value in column 10 or its cut key differs from the current header's;
                            // a row with an empty column 10 and the same key goes straight to the
                            // detail part as another line of the current order.
                            if (PruebaXlsFile.GetCellValue(linea, 10) != null || refDocto != strCampCorte)
                            {
                                blCompleto = true;
                                blcampVal = true;
                                noError = 3;
                                // For each required header name, the column loop only looks at
                                // cells that are null while the cell to their right holds a value,
                                // and only below column 60. When such a column's header equals the
                                // name, the row gets status 0 and the message "<name> es un dato
                                // necesario" in columns 1 and 2, and the search for that name
                                // stops.
                                foreach (string s in CampObliga)
                                {
                                    for (int c = 10; c < PruebaXlsFile.ColCount - 1; c++)
                                    {

                                        if (PruebaXlsFile.GetCellValue(linea, c) == null && PruebaXlsFile.GetCellValue(linea, c + 1) != null && c < 60)
                                        {
                                            if (s.Trim() == PruebaXlsFile.GetCellValue(1, c).ToString().Trim())
                                            {
                                                if (PruebaXlsFile.GetCellValue(linea, c) == null)
                                                {
                                                    PruebaXlsFile.SetCellValue(linea, 1, "0");
                                                    PruebaXlsFile.SetCellValue(linea, 2, s.Trim() + " es un dato necesario");
                                                    blCompleto = false;
                                                    break;
                                                }
                                                else if (PruebaXlsFile.GetCellValue(linea, c).ToString().Length == 0)
                                                {
                                                    PruebaXlsFile.SetCellValue(linea, 1, "0");
                                                    PruebaXlsFile.SetCellValue(linea, 2, s.Trim() + " es un dato necesario");
                                                    blCompleto = false;
                                                    break;
                                                }
                                                else if (blCompleto == false)
                                                    blCompleto = true;
                                                break;
                                            }
                                        }
                                    }
                                }

                                // An incomplete header row fails the whole run and is skipped, so
                                // its detail values are not read either.
                                if (blCompleto == false)
                                {
                                    blTodoProcesado = false;
                                    continue;
                                }
                                // A new header is needed when the warehouse description or the cut
                                // key changed. Column 10 is converted with ToString here, so a row
                                // reaching this line must have a value in that cell.
                                if (strAlmacen != PruebaXlsFile.GetCellValue(linea, 10).ToString() || refDocto != strCampCorte)
                                {
                                    
                                        // Before moving to a new header, the order built so far is
                                        // posted when bAfectaInventario is set: its id_incidencia
                                        // is read back and passed to GuardaEntrada on the same
                                        // connection and transaction, and a false result marks the
                                        // run as not fully processed. The last order of the file
                                        // is posted the same way after the loop.
                                        if (bAfectaInventario && Incidencia.Trim().Length > 0)
                                        {
                                            string stvar = "";
                                            Sentencia = "select id_incidencia from ordenentrada where id_ordenentrada=" + Incidencia;
                                            DataSet dtsinci = BuscaInfo(oTran, oConn);
                                            
                                            Sentencia = "sp_CargaEntradaMasivaWeb  0,0,14,0," + dtsinci.Tables[0].Rows[0]["Id_Incidencia"].ToString() + "," + IDPersona;
                                            if (!GuardaEntrada(dtsinci.Tables[0].Rows[0]["Id_Incidencia"].ToString(), ref stvar, oPagina, false,oConn, oTran))
                                            {
                                                blTodoProcesado = false;
                                            }
                                        }
                                    // The new cut key is computed exactly as strCampCorte was
                                    // above, so the next row with the same values is not seen as a
                                    // key change.
                                    refDocto = "";
                                    for (int i = 0; i < campCorte.Length; i++)
                                    {
                                        if (PruebaXlsFile.GetCellValue(linea, campCorte[i]) != null)
                                            refDocto += PruebaXlsFile.GetCellValue(linea, campCorte[i]).ToString();
                                        else
                                            refDocto += "";
                                    }
                                    noError = 4;
                                    // strAlmacen is filled here only for the first header; from
                                    // then on it is updated after each header is handled.
                                    if (strAlmacen == "")
                                        strAlmacen = PruebaXlsFile.GetCellValue(linea, 10).ToString();
                                    noError = 5;
                                    if (PruebaXlsFile.GetCellValue(linea, 12) != null)
                                        Aduana = PruebaXlsFile.GetCellValue(linea, 12).ToString();
                                    noError = 6;
                                    // Converts the warehouse description into the numeric almacen
                                    // id, which later goes unquoted into the duplicate check, the
                                    // header procedure and the location lookup.
                                    Sentencia = "select almacen from almacen where Descripcion='" + SqlTexto(PruebaXlsFile.GetCellValue(linea, 10).ToString()) + "'";
                                    Registro1 = this.BuscaInfo(oTran, oConn);
                                    noError = 7;
                                    // The first returned row is read directly, so a description
                                    // missing from the almacen table leaves no row and raises an
                                    // exception that ends the import in the catch block.
                                    if (Registro1 != null)
                                        Almacen = Registro1.Tables[0].Rows[0]["Almacen"].ToString();
                                    noError = 8;
                                    // Column 11 is stored as the order reference and column 12 as
                                    // the order document; the duplicate check below compares both.
                                    if (PruebaXlsFile.GetCellValue(linea, 11) != null)
                                        Proveedor = PruebaXlsFile.GetCellValue(linea, 11).ToString();
                                    else
                                        Proveedor = "";
                                    noError = 9;
                                    if (PruebaXlsFile.GetCellValue(linea, 12) != null)
                                        Ocompra = PruebaXlsFile.GetCellValue(linea, 12).ToString();
                                    else
                                        Ocompra = "";
                                    noError = 11;
                                    if (PruebaXlsFile.GetCellValue(linea, 13) != null)
                                    {
                                        Franquicia = PruebaXlsFile.GetCellValue(linea, 13).ToString().Trim();
                                    }
                                    else Franquicia = "";

                                    noError = 12;
                                    // Column 14 is a client razón social that is swapped for its
                                    // numeric cliente id, which goes unquoted into the header
                                    // procedure. An unknown name leaves it empty, fails the run,
                                    // and makes the header and its details report "No Existe el
                                    // Cliente".
                                    if (PruebaXlsFile.GetCellValue(linea, 14) != null)
                                    {
                                        Transportista = PruebaXlsFile.GetCellValue(linea, 14).ToString();
                                        Sentencia = "select cliente from " + this.DataBase + "..cliente where razonsocial='" + SqlTexto(Transportista) + "'";
                                        Registro = this.BuscaInfo(oTran, oConn);
                                        if (Registro.Tables[0].Rows.Count == 0)
                                        {
                                            Transportista = "";
                                            blTodoProcesado = false;
                                        }
                                        else
                                            Transportista = Registro.Tables[0].Rows[0]["cliente"].ToString();
                                        Registro = null;
                                    }
                                    else
                                        Transportista = "";
                                    noError = 13;
                                    if (PruebaXlsFile.GetCellValue(linea, 15) != null)
                                        TipoEnvio = PruebaXlsFile.GetCellValue(linea, 15).ToString();
                                    else
                                        TipoEnvio = "";
                                    noError = 14;
                                    if (PruebaXlsFile.GetCellValue(linea, 25) != null)
                                        Ccostos = PruebaXlsFile.GetCellValue(linea, 25).ToString();
                                    else
                                        Ccostos = "";
                                    // Missing package and pallet counts default to 0 and -1; both
                                    // still pass through SqlNumero when the header statement is
                                    // built.
                                    noError = 31;
                                    if (PruebaXlsFile.GetCellValue(linea, 28) != null)
                                        noPaquetes = PruebaXlsFile.GetCellValue(linea, 28).ToString();
                                    else
                                        noPaquetes = "0";
                                    noError = 32;
                                    if (PruebaXlsFile.GetCellValue(linea, 29) != null)
                                        cantTarimas = PruebaXlsFile.GetCellValue(linea, 29).ToString();
                                    else
                                        cantTarimas = "-1";
                                    noError = 33;
                                    // Column 30 holds a currency description that is replaced by
                                    // its id_moneda; an unknown or empty value becomes the bare
                                    // word null, which reaches the header procedure as SQL NULL.
                                    if (PruebaXlsFile.GetCellValue(linea, 30) != null)
                                    {
                                        Obsentrada = PruebaXlsFile.GetCellValue(linea, 30).ToString();
                                        Sentencia = "select top 1 id_moneda from fh_gestion..fh_moneda where mon_descripcion='"+SqlTexto(Obsentrada)+"'";
                                        DataSet dsMoneda = this.BuscaInfo(oTran, oConn);
                                        if (dsMoneda.Tables[0].Rows.Count > 0)
                                        {
                                            Obsentrada = dsMoneda.Tables[0].Rows[0][0].ToString();
                                        }
                                        else
                                            Obsentrada = "null";
                                    }
                                    else
                                        Obsentrada = "null";
                                    noError = 34;
                                    // Column 31 is read as text with dashes removed and handed to
                                    // DateTime.Parse; when that throws, the same text is read as
                                    // an OLE Automation serial number, which is how Excel stores
                                    // dates as numbers.
                                    if (PruebaXlsFile.GetCellValue(linea, 31) != null)
                                    {
                                        DateTime fechafun;
                                        try
                                        {
                                            fechafun = DateTime.Parse(PruebaXlsFile.GetCellValue(linea, 31).ToString().Replace("-", ""));
                                        }
                                        catch
                                        {
                                            fechafun = DateTime.FromOADate(double.Parse(PruebaXlsFile.GetCellValue(linea, 31).ToString().Replace("-", "")));
                                        }


                                        // Writes the date as year, two-digit month and two-digit
                                        // day, so day 5 of month 3 gives the year followed by
                                        // 0305; an empty cell leaves an empty string, which is
                                        // sent as ''.
                                        strFechaEnt = fechafun.Year.ToString() + fechafun.Month.ToString().PadLeft(2, '0') + fechafun.Day.ToString().PadLeft(2, '0');
                                    }
                                    else
                                        strFechaEnt = "";
                                    noError = 35;
                                    // Column 32 goes through the same parse, fallback and yyyyMMdd
                                    // formatting as column 31.
                                    if (PruebaXlsFile.GetCellValue(linea, 32) != null)
                                    {
                                        DateTime fechafun;
                                        try
                                        {
                                            fechafun = DateTime.Parse(PruebaXlsFile.GetCellValue(linea, 32).ToString().Replace("-", ""));
                                        }
                                        catch
                                        {
                                            fechafun = DateTime.FromOADate(double.Parse(PruebaXlsFile.GetCellValue(linea, 32).ToString().Replace("-", "")));
                                        }
                                        strFechacad = fechafun.Year.ToString() + fechafun.Month.ToString().PadLeft(2, '0') + fechafun.Day.ToString().PadLeft(2, '0');
                                    }
                                    else
                                        strFechacad = "";
                                    noError = 36;
                                    // Column 33 is a shipment type description that is replaced by
                                    // its id; an unknown or empty value becomes 0.
                                    if (PruebaXlsFile.GetCellValue(linea, 33) != null)
                                    {
                                        TipoEnvioD = PruebaXlsFile.GetCellValue(linea, 33).ToString();
                                        Sentencia = "select id_tipoEnvio from fhl..TipodeEnvio where te_descripcion='" + SqlTexto(TipoEnvioD) + "'";
                                        DataSet dsTipoEnvio = this.BuscaInfo(oTran, oConn);
                                        if (dsTipoEnvio.Tables[0].Rows.Count > 0)
                                        {
                                            TipoEnvioD = dsTipoEnvio.Tables[0].Rows[0][0].ToString();
                                        }
                                        else
                                            TipoEnvioD = "0";
                                    }
                                    else
                                        TipoEnvioD = "0";
                                    noError = 37;
                                    // The broker value defaults to 0 and is checked by SqlNumero
                                    // when the header statement is built.
                                    if (PruebaXlsFile.GetCellValue(linea, 34) != null)
                                        FactBroker = PruebaXlsFile.GetCellValue(linea, 34).ToString();
                                    else
                                        FactBroker = "0";
                                    noError = 38;
                                    // Column 35 is a carrier description that is replaced by its
                                    // id; an unknown or empty value becomes -1, which blocks the
                                    // header and gives the message "No Existe el Transportista".
                                    if (PruebaXlsFile.GetCellValue(linea, 35) != null)
                                    {
                                        Carrier = PruebaXlsFile.GetCellValue(linea, 35).ToString();
                                        Sentencia = "select id_carrier from fhl..carrier where car_descripcion='" + SqlTexto(Carrier) + "' ";
                                        DataSet edsCarrier = this.BuscaInfo(oTran, oConn);
                                        if (edsCarrier.Tables[0].Rows.Count > 0)
                                        {
                                            Carrier = edsCarrier.Tables[0].Rows[0][0].ToString();
                                        }
                                        else
                                            Carrier = "-1";
                                    }
                                    else
                                        Carrier = "-1";
                                    noError = 39;
                                    // An empty column 36 defaults to the procedure name Entrada,
                                    // which is turned into an id a few steps below.
                                    if (PruebaXlsFile.GetCellValue(linea, 36) != null)
                                        Procedimiento = PruebaXlsFile.GetCellValue(linea, 36).ToString();
                                    else
                                        Procedimiento = "Entrada";
                                    noError = 40;
                                    // Column 37 is a trade term description that is replaced by
                                    // its ID_TerminoComerNeg; an unknown or empty value becomes 0.
                                    if (PruebaXlsFile.GetCellValue(linea, 37) != null)
                                    {
                                        Estatus = PruebaXlsFile.GetCellValue(linea, 37).ToString();
                                        Sentencia = "select ID_TerminoComerNeg from fh_gestion..FH_InCoTerm where inct_Descripcion='"+SqlTexto(Estatus)+"'";
                                        DataSet dsestatus = this.BuscaInfo(oTran, oConn);
                                        if (dsestatus.Tables[0].Rows.Count > 0)
                                        {
                                            Estatus = dsestatus.Tables[0].Rows[0][0].ToString();
                                        }
                                        else
                                            Estatus = "0";
                                        dsestatus = null;
                                    }
                                    else
                                        Estatus = "0";
                                    noError = 41;
                                    if (PruebaXlsFile.GetCellValue(linea, 38) != null)
                                        Attn = PruebaXlsFile.GetCellValue(linea, 38).ToString();
                                    else
                                        Attn = "";
                                    noError = 42;
                                    // Columns 50 to 52 give the header's packages, weight and
                                    // value, with 0 as the default for each; the detail part reads
                                    // the same cells again for its own rows.
                                    if (PruebaXlsFile.GetCellValue(linea, 50) != null)
                                        cBultos = PruebaXlsFile.GetCellValue(linea, 50).ToString();
                                    else
                                        cBultos = "0";
                                    noError = 43;
                                    if (PruebaXlsFile.GetCellValue(linea, 51) != null)
                                        cPeso = PruebaXlsFile.GetCellValue(linea, 51).ToString();
                                    else
                                        cPeso = "0";
                                    noError = 45;
                                    if (PruebaXlsFile.GetCellValue(linea, 52) != null)
                                        cValorD = PruebaXlsFile.GetCellValue(linea, 52).ToString();
                                    else
                                        cValorD = "0";

                                    noError = 46;
                                    if (PruebaXlsFile.GetCellValue(linea, 53) != null)
                                        cObservaciones = PruebaXlsFile.GetCellValue(linea, 53).ToString();
                                    else
                                        cObservaciones = "";

                                    noError = 47;
                                    // Column 54 is read as an OLE Automation serial when IsNumeric
                                    // accepts it, and through DateTime.Parse otherwise; a date
                                    // later than now sets blcampFechaE and rejects the header with
                                    // "La fecha de entrada es incorrecta".
                                    if (PruebaXlsFile.GetCellValue(linea, 54) != null)
                                    {
                                        fechaCadEnt = PruebaXlsFile.GetCellValue(linea, 54).ToString();
                                        if (IsNumeric(fechaCadEnt))
                                        {
                                            String siglo ="20";
                                            String anioCorto = "10";
                                            fechaCadProd = DateTime.FromOADate(double.Parse(fechaCadEnt));
                                        }
                                        else
                                            fechaCadProd = DateTime.Parse(fechaCadEnt);
                                        blcampFechaE = (fechaCadProd > DateTime.Now);
                                        // Same yyyyMMdd layout as the other dates, passed as the
                                        // last argument of the header procedure.
                                        fechaCadEnt = fechaCadProd.Year.ToString() + fechaCadProd.Month.ToString().PadLeft(2, '0') + fechaCadProd.Day.ToString().PadLeft(2, '0');

                                        
                                    }
                                    else
                                    {
                                        fechaCadEnt = "";
                                        blcampFechaE = false;
                                    }


                                    noError = 155;
                                    // The procedure name must exist in fh_procedimiento, because
                                    // the first row's id is read without a row check; an unknown
                                    // name raises an exception and rolls back the import.
                                    Sentencia = "select id_procedimiento from fh_gestion..fh_procedimiento where Pro_nombre='" + SqlTexto(Procedimiento) + "'";
                                    DataSet dsProc = this.BuscaInfo(oTran, oConn);
                                    Procedimiento = dsProc.Tables[0].Rows[0][0].ToString().Trim();
                                    // An order with the same reference (column 11), document
                                    // (column 12) and warehouse, and an id_estatus other than 2,
                                    // counts as an existing document. The query also filters on
                                    // id_entidad=130.
                                    Sentencia = "select * from " + this.DataBase + "..ordenentrada where oen_referencia='" + SqlTexto(Proveedor) + "' and oen_documento='" + SqlTexto(Ocompra) + "' and almacen=" + Almacen + " and id_estatus<>2 and id_entidad=130";
                                    DataSet dsRefDocto = BuscaInfo(oTran, oConn);

                                    if (dsRefDocto.Tables[0].Rows.Count > 0)
                                        blnoExisteEnt = true;
                                    else
                                        blnoExisteEnt = false;
                                    // The header is inserted only when the client and carrier were
                                    // found, no matching order exists, the column 54 date is not
                                    // in the future and the required fields are complete.
                                    if (Transportista.Trim().Length > 0 && Carrier != "-1" && blnoExisteEnt == false && blcampFechaE == false && blCompleto == true)
                                    {
                                        //inserta cabecero
                                        blCompleto = true;
                                        // Text values are passed through SqlTexto inside quotes
                                        // and numeric cells through SqlNumero, so a non-numeric
                                        // count, weight or value throws and aborts the whole
                                        // import. Ids obtained from lookups go in as read, dates
                                        // as yyyyMMdd or empty, and Obsentrada may be the bare
                                        // word null.
                                        strBuscar = " Sp_WebOrdenEntradaCabEdit 0," + Procedimiento + ",1," + IDPersona + ",'"
                                                    + SqlTexto(refClienteDet.Trim().ToUpper()) + "','" + SqlTexto(Proveedor.Trim().ToUpper()) + "','" + SqlTexto(TipoEnvio.Trim().ToUpper()) + "',"
                                                    + Transportista.Trim() + ",0,'" + SqlTexto(Ocompra.Trim()) + "'," + Almacen.Trim() + ",'" + SqlTexto(Franquicia.Trim()) + "','" + SqlTexto(Ccostos) + "','" + strFechaEnt + "'," + SqlNumero(noPaquetes) + ","
                                                    + Obsentrada + ",'" + strFechacad + "'," + Estatus + ",'" + SqlTexto(Attn) + "'," + SqlNumero(cantTarimas) + "," + Carrier + ",1," + TipoEnvioD + ","
                                                    + SqlNumero(cBultos) + "," + SqlNumero(cPeso) + "," + SqlNumero(FactBroker) + "," + SqlNumero(cValorD) + ",'" + SqlTexto(cObservaciones) + "',null,'" + fechaCadEnt + "'";
                                        Sentencia = strBuscar;
                                        noError = 15;

                                        // Ejecuta returning 0 is taken as a failed insert: Error
                                        // is set and the transaction is rolled back before
                                        // returning.
                                        int ids = Ejecuta(oConn, oTran);
                                        if (ids == 0)
                                        {
                                            noError = 16;
                                            Error = "No se pudo generar la cabecera";
                                            oTran.Rollback();
                                            return false;
                                        }

                                        noError = 17;
                                        // Reads back the new order number. Grouping by
                                        // id_incidencia and sorting descending returns the highest
                                        // id_incidencia together with the largest id_ordenentrada
                                        // under it. This query names the database through Entidad,
                                        // where most other queries use DataBase.
                                        strBuscar = "select top 1 max(id_ordenentrada) MaxOrden,id_incidencia from " + Entidad + "..ordenentrada";
                                        strBuscar += " group by id_incidencia order by id_incidencia desc";
                                        Sentencia = strBuscar;
                                        DataSet ds = this.BuscaInfo(oTran, oConn);



                                        noError = 18;
                                        if (ds.Tables[0].Rows.Count > 0)
                                        {
                                            // Incidencia gets the order number, which later rows
                                            // use for their details, and the local Llave gets the
                                            // incidence id written to column 4.
                                            Incidencia = ds.Tables[0].Rows[0]["MaxOrden"].ToString();
                                            Llave = ds.Tables[0].Rows[0]["id_incidencia"].ToString();
                                        }
                                        else
                                        {
                                            Error = "NO se genero orden de entrada";
                                            oTran.Rollback();
                                            return false;
                                        }
                                        // The object's Llave holds the cut key, not the incidence
                                        // id kept in the local Llave; the totals section writes it
                                        // next to each order number.
                                        miOrdenEntrada = new OrdenEntrada();
                                        miOrdenEntrada.Llave = refDocto;
                                        miOrdenEntrada.NoOrdenEntrada = int.Parse(Incidencia);
                                        colOrdenEntradas.Add(miOrdenEntrada);
                                    }
                                    else
                                    {
                                        // Each later test overwrites strError, so with several
                                        // problems the last one wins; an unknown carrier together
                                        // with an unknown client reports "No Existe el Cliente".
                                        string strError = "";
                                        if (Carrier == "-1")
                                            strError = "No Existe el Transportista";
                                        if (Transportista.Trim().Length == 0)
                                            strError = "No Existe el Cliente";
                                        if (blnoExisteEnt == true)
                                            strError = "Ya existe Documento";
                                        if (blcampFechaE == true)
                                            strError = "La fecha de entrada es incorrecta";
                                        if (blCompleto == false)
                                            strError = "Datos incompletos para generar la partida";
                                        // The rejected row is marked with status 0 and the
                                        // message; blTodoProcesado turns false, so the run will
                                        // roll back.
                                        PruebaXlsFile.SetCellValue(linea, 1, "0");
                                        PruebaXlsFile.SetCellValue(linea, 2, strError);

                                        blTodoProcesado = false;
                                    }
                                    noError = 19;
                                    // Remembers this row's warehouse whether or not the header was
                                    // accepted, so the next row with the same warehouse and key is
                                    // not treated as a new header.
                                    strAlmacen = PruebaXlsFile.GetCellValue(linea, 10).ToString();
                                    blCompleto = true;
                                }
                            }
                            // The detail part runs for each processed row once a header order
                            // exists, including the row that created the header, so a single row
                            // can be both a header and its first detail line.
                            if (Incidencia.Trim().Length > 0)
                            {
                                miOrdenEntrada.NoOrdenEntrada = int.Parse(Incidencia);
                                noError = 20;
                                if (PruebaXlsFile.GetCellValue(linea, 19) != null)
                                    Producto = PruebaXlsFile.GetCellValue(linea, 19).ToString();
                                else
                                    Producto = "";
                                noError = 121;
                                // The quantity is read with int.Parse, so a non-integer cell
                                // throws and aborts the import. A positive value clears both
                                // flags, while a negative or zero value sets only its own flag and
                                // leaves the other as an earlier row left it.
                                if (PruebaXlsFile.GetCellValue(linea, 21) != null)
                                {
                                    Cantidad = PruebaXlsFile.GetCellValue(linea, 21).ToString();
                                    if (int.Parse(Cantidad) < 0)
                                    {
                                        blnoMenorCeroCant = true;
                                    }
                                    else if (int.Parse(Cantidad) == 0)
                                    {
                                        blnoCeroCant = true;
                                    }

                                    else
                                    {
                                        Cantidad = PruebaXlsFile.GetCellValue(linea, 21).ToString();
                                        blnoMenorCeroCant = false;
                                        blnoCeroCant = false;
                                    }
                                }
                                else
                                {
                                    // An empty quantity counts as 0 and sets the zero flag, which
                                    // rejects the line with a cero message.
                                    Cantidad = "0";
                                    blnoCeroCant = true;
                                }
                                noError = 122;
                                if (PruebaXlsFile.GetCellValue(linea, 22) != null)
                                    Lote = PruebaXlsFile.GetCellValue(linea, 22).ToString();
                                else
                                    Lote = "";
                                noError = 123;
                                if (PruebaXlsFile.GetCellValue(linea, 23) != null)
                                    Serie = PruebaXlsFile.GetCellValue(linea, 23).ToString();
                                else
                                    Serie = "";

                                noError = 124;
                                // Column 20 defaults to 0 and must pass SqlNumero when the detail
                                // statement is built.
                                if (PruebaXlsFile.GetCellValue(linea, 20) != null)
                                    pais = PruebaXlsFile.GetCellValue(linea, 20).ToString();
                                else
                                    pais = "0";
                                noError = 125;
                                // The location must exist in the header's warehouse; when it does
                                // not, Localizacion becomes empty and the line is rejected with
                                // "La ubicacion no existe".
                                if (PruebaXlsFile.GetCellValue(linea, 18) != null)
                                {
                                    Localizacion = PruebaXlsFile.GetCellValue(linea, 18).ToString();
                                    Sentencia = "select localizacion from localizacion where localizacion='" + SqlTexto(Localizacion) + "' and almacen=" + Almacen;
                                    DataSet dsUbi = this.BuscaInfo(oTran, oConn);
                                    if (dsUbi.Tables[0].Rows.Count == 0)
                                        Localizacion = "";
                                    else
                                        Localizacion = dsUbi.Tables[0].Rows[0][0].ToString().Trim();
                                }
                                else
                                    Localizacion = "";
                                noError = 126;
                                if (PruebaXlsFile.GetCellValue(linea, 26) != null)
                                    pedimentoe = PruebaXlsFile.GetCellValue(linea, 26).ToString();
                                else
                                    pedimentoe = "";
                                noError = 127;
                                if (PruebaXlsFile.GetCellValue(linea, 27) != null)
                                    numparte = PruebaXlsFile.GetCellValue(linea, 27).ToString();
                                else
                                    numparte = "";

                                noError = 129;
                                // Columns 28 to 53 are read again here under detail names; they
                                // are the same cells of the row that the header part read for
                                // packages, dates, carrier, procedure and the other header values.
                                if (PruebaXlsFile.GetCellValue(linea, 28) != null)
                                    cBultosD = PruebaXlsFile.GetCellValue(linea, 28).ToString();
                                else
                                    cBultosD = "0";
                                noError = 130;
                                if (PruebaXlsFile.GetCellValue(linea, 29) != null)
                                    cPesoD = PruebaXlsFile.GetCellValue(linea, 29).ToString();
                                else
                                    cPesoD = "0";
                                if (PruebaXlsFile.GetCellValue(linea, 30) != null)
                                    cValorDD = PruebaXlsFile.GetCellValue(linea, 30).ToString();
                                else
                                    cValorDD = "0";
                                noError = 131;
                                if (PruebaXlsFile.GetCellValue(linea, 31) != null)
                                    FechaFabD = PruebaXlsFile.GetCellValue(linea, 31).ToString();
                                else
                                    FechaFabD = "";

                                noError = 132;
                                if (PruebaXlsFile.GetCellValue(linea, 32) != null)
                                    FechaCadD = PruebaXlsFile.GetCellValue(linea, 32).ToString();
                                else
                                    FechaCadD = "";
                                noError = 133;
                                // Here an unknown or empty shipment type becomes an empty string,
                                // unlike the 0 used for the header.
                                if (PruebaXlsFile.GetCellValue(linea, 33) != null)
                                {
                                    TipoEnvioD = PruebaXlsFile.GetCellValue(linea, 33).ToString();
                                    Sentencia = "select id_tipoEnvio from fhl..TipodeEnvio where te_descripcion='" + SqlTexto(TipoEnvioD) + "'";
                                    DataSet edsTipoEnv= this.BuscaInfo(oTran, oConn);
                                    if (edsTipoEnv.Tables[0].Rows.Count > 0)
                                    {
                                        TipoEnvioD = edsTipoEnv.Tables[0].Rows[0][0].ToString();
                                    }
                                    else
                                        TipoEnvioD = "";
                                }
                                else
                                    TipoEnvioD = "";
                                noError = 134;
                                if (PruebaXlsFile.GetCellValue(linea, 34) != null)
                                    FactBroker = PruebaXlsFile.GetCellValue(linea, 34).ToString();
                                else
                                    FactBroker = "";
                                noError = 135;
                                if (PruebaXlsFile.GetCellValue(linea, 35) != null)
                                    AlmacenD = PruebaXlsFile.GetCellValue(linea, 35).ToString();
                                else
                                    AlmacenD = "";


                                noError = 137;
                                if (PruebaXlsFile.GetCellValue(linea, 36) != null)
                                    CCostosD = PruebaXlsFile.GetCellValue(linea, 36).ToString();
                                else
                                    CCostosD = "";

                                noError = 138;
                                if (PruebaXlsFile.GetCellValue(linea, 37) != null)
                                    PlazoD = PruebaXlsFile.GetCellValue(linea, 37).ToString();
                                else
                                    PlazoD = "";
                                noError = 139;
                                // UV defaults to the bare word null, which SqlNumero lets through
                                // so the detail procedure receives SQL NULL.
                                if (PruebaXlsFile.GetCellValue(linea, 38) != null)
                                    UV = PruebaXlsFile.GetCellValue(linea, 38).ToString();
                                else
                                    UV = "null";
                                noError = 140;
                                if (PruebaXlsFile.GetCellValue(linea, 39) != null)
                                    UnidadAlm = PruebaXlsFile.GetCellValue(linea, 39).ToString();
                                else
                                    UnidadAlm = "";

                                noError = 141;
                                // Column 40 is a unit description that is replaced by its
                                // Id_Unidad; when it is unknown or empty the bare word null goes
                                // unquoted into the detail statement.
                                if (PruebaXlsFile.GetCellValue(linea, 40) != null)
                                {
                                    UnidadAlt = PruebaXlsFile.GetCellValue(linea, 40).ToString();
                                    Sentencia = "SELECT Id_Unidad FROM fhl..Unidad  where Descripcion='"+SqlTexto(UnidadAlt)+"'";
                                    DataSet dsunidadAlt=this.BuscaInfo(oTran, oConn);
                                    if (dsunidadAlt.Tables[0].Rows.Count > 0)
                                        UnidadAlt = dsunidadAlt.Tables[0].Rows[0][0].ToString();
                                    else
                                        UnidadAlt = "null";
                                }
                                else
                                    UnidadAlt = "null";
                                noError = 142;
                                if (PruebaXlsFile.GetCellValue(linea, 41) != null)
                                    Factor = PruebaXlsFile.GetCellValue(linea, 41).ToString();
                                else
                                    Factor = "0";
                                noError = 143;
                                if (PruebaXlsFile.GetCellValue(linea, 42) != null)
                                    Coo = PruebaXlsFile.GetCellValue(linea, 42).ToString();
                                else
                                    Coo = "";
                                noError = 144;
                                if (PruebaXlsFile.GetCellValue(linea, 43) != null)
                                    cAduana = PruebaXlsFile.GetCellValue(linea, 43).ToString();
                                else
                                    cAduana = "";
                                noError = 145;
                                // PaisOrigen keeps the word null when column 44 is empty, and in
                                // that case it is passed unquoted as SQL NULL.
                                if (PruebaXlsFile.GetCellValue(linea, 44) != null)
                                    PaisOrigen = PruebaXlsFile.GetCellValue(linea, 44).ToString();
                                else
                                    PaisOrigen = "null";
                                noError = 146;
                                if (PruebaXlsFile.GetCellValue(linea, 45) != null)
                                    GenerarTarima = PruebaXlsFile.GetCellValue(linea, 45).ToString();
                                else
                                    GenerarTarima = "0";
                                noError = 147;
                                if (PruebaXlsFile.GetCellValue(linea, 46) != null)
                                    Nocaja = PruebaXlsFile.GetCellValue(linea, 46).ToString();
                                else
                                    Nocaja = "0";
                                noError = 148;
                                if (PruebaXlsFile.GetCellValue(linea, 47) != null)
                                    TipoTarima = PruebaXlsFile.GetCellValue(linea, 47).ToString();
                                else
                                    TipoTarima = "null";
                                noError = 149;
                                if (PruebaXlsFile.GetCellValue(linea, 48) != null)
                                    TrackingTarimaD = PruebaXlsFile.GetCellValue(linea, 48).ToString();
                                else
                                    TrackingTarimaD = "";
                                noError = 150;
                                if (PruebaXlsFile.GetCellValue(linea, 49) != null)
                                    EmpaqueD = PruebaXlsFile.GetCellValue(linea, 49).ToString();
                                else
                                    EmpaqueD = "";
                                noError = 152;
                                if (PruebaXlsFile.GetCellValue(linea, 50) != null)
                                    cBultos = PruebaXlsFile.GetCellValue(linea, 50).ToString();
                                else
                                    cBultos = "0";
                                noError = 152;
                                if (PruebaXlsFile.GetCellValue(linea, 51) != null)
                                    cPeso = PruebaXlsFile.GetCellValue(linea, 51).ToString();
                                else
                                    cPeso = "null";
                                noError = 153;
                                if (PruebaXlsFile.GetCellValue(linea, 52) != null)
                                    cValorD = PruebaXlsFile.GetCellValue(linea, 52).ToString();
                                else
                                    cValorD = "null";
                                noError = 154;
                                if (PruebaXlsFile.GetCellValue(linea, 53) != null)
                                    cObservaciones = PruebaXlsFile.GetCellValue(linea, 53).ToString();
                                else
                                    cObservaciones = "";
                                noError = 155;
                                // A given country text is matched as a prefix of pa_descripcion
                                // and the first column of the first match is used; with no match
                                // the fixed id 142 is used.
                                if (PaisOrigen != "null")
                                {
                                    DataSet dsPaisId;
                                    strBuscar = "Select * from fh_gestion..fh_pais where pa_descripcion like '" + SqlTexto(PaisOrigen) + "%'";
                                    Sentencia = strBuscar;
                                    dsPaisId = this.BuscaInfo(oTran, oConn);
                                    if (dsPaisId.Tables[0].Rows.Count > 0)
                                    {
                                        PaisOrigen = dsPaisId.Tables[0].Rows[0][0].ToString();
                                    }
                                    else
                                    { 
                                        PaisOrigen= "142";
                                    }
                                }
                                noError = 156;
                                // The product code must exist in the producto table; a missing
                                // product rejects the line and fails the run, and its bserie flag
                                // sets cBSerie.
                                strBuscar = "select bserie from producto where claveproducto='" + SqlTexto(Producto.Trim()) + "'";
                                Sentencia = strBuscar;
                                DataSet dsSerie = this.BuscaInfo(oTran, oConn);
                                if (dsSerie.Tables[0].Rows.Count > 0)
                                {
                                    noError = 1571;
                                    // cBSerie is S only when the product is flagged S or T and the
                                    // row gives no serial; for every other combination it is N.
                                    if ((dsSerie.Tables[0].Rows[0][0].ToString() == "S" || dsSerie.Tables[0].Rows[0][0].ToString() == "T") && Serie.Trim().Length == 0)
                                        cBSerie = "S";
                                    else
                                        cBSerie = "N";
                                    blProdVal = true;
                                }
                                else
                                {
                                    noError = 1572;
                                    blProdVal = false;
                                    blTodoProcesado = false;
                                }

                                noError = 157;
                                //Verificar si ya existe la serie
                                Sentencia = "select * from ordenentradadetalle where oed_serie ='" + SqlTexto(Serie) + "' and id_ordenentrada=" + Incidencia;
                                dsSerie = this.BuscaInfo(oTran, oConn);
                                if (dsSerie.Tables[0].Rows.Count > 0 && Serie.Trim().Length > 0)
                                {
                                    blnoExisteProducto = true;
                                }
                                else
                                    blnoExisteProducto = false;

                                blcampVal = true;
                                // Each required detail name is looked up among row 1 headers from
                                // column 10 up to column 54; at the first header that matches, a
                                // null or zero-length cell marks the row and clears blcampVal, and
                                // the search for that name stops.
                                foreach (string s in CampObligaPartida)
                                {
                                    noError = 599;
                                    for (int c = 10; c < PruebaXlsFile.ColCount - 1; c++)
                                    {
                                        noError = 600;
                                        // ihoja ends up at the column where the scan stopped, and
                                        // that value appears in the failure log.
                                        ihoja = c;
                                        if (s.Trim() == PruebaXlsFile.GetCellValue(1, c).ToString().Trim() && c <= 54)
                                        {
                                            noError = 601;
                                            if (PruebaXlsFile.GetCellValue(linea, c) == null)
                                            {
                                                noError = 602;
                                                PruebaXlsFile.SetCellValue(linea, 1, "0");
                                                PruebaXlsFile.SetCellValue(linea, 2, s.Trim() + " es un dato necesario");
                                                blcampVal = false;
                                            }
                                            else if (PruebaXlsFile.GetCellValue(linea, c).ToString().Length == 0)
                                            {
                                                noError = 603;
                                                PruebaXlsFile.SetCellValue(linea, 1, "0");
                                                PruebaXlsFile.SetCellValue(linea, 2, s.Trim() + " es un dato necesario");
                                                blcampVal = false;
                                            }



                                            break;
                                        }
                                    }
                                }

                                // A detail line is stored only when every check passed: no
                                // existing document, a new serial, a known product, a positive
                                // quantity, a known location, a known client and all required
                                // fields present.
                                if (blnoExisteEnt == false && blnoExisteProducto == false && blProdVal != false &&
                                   int.Parse(Cantidad) > 0 && Localizacion.Trim().Length > 0
                                   && Transportista.Trim().Length > 0 && blnoCeroCant == false
                                   && blnoMenorCeroCant == false && blcampVal == true)
                                {
                                    blcampVal = true;
                                    #region detalles
                                    // The item is added to the in-memory order before the
                                    // procedure runs; the totals section later compares these
                                    // in-memory quantities with the database.
                                    oOrden = new ExcelItems();
                                    oOrden.NoOrdenEntrada = int.Parse(Incidencia);
                                    oOrden.Producto = Producto;
                                    oOrden.Cantidad = int.Parse(Cantidad);
                                    miOrdenEntrada.Add(oOrden);


                                    // Product, lot, serial, part number, location and pedimento
                                    // are quoted through SqlTexto; the quantity, country and UV
                                    // pass through SqlNumero; PaisOrigen and UnidadAlt are
                                    // inserted as ids or as the word null.
                                    strBuscar = "Sp_WebOrdenEntradaDetEdit " + Incidencia + ",'" + SqlTexto(Producto.Trim()) + "'," + SqlNumero(Cantidad) + ",1," + IDPersona + ",'','" + SqlTexto(Lote.ToUpper().Trim()) + "','" + SqlTexto(Serie.ToUpper().Trim()) + "','" + SqlTexto(numparte) + "',0.0,'','',"
                                                    + SqlNumero(pais) + ",'" + cBSerie + "','" + SqlTexto(Localizacion.Trim()) + "',0,'" + SqlTexto(pedimentoe.Trim()) + "',0," + PaisOrigen + "," + SqlNumero(UV) + ",'" + SqlTexto(UnidadAlm) + "'," + UnidadAlt;
                                    // Each detail statement is logged under the uploaded file name
                                    // before it runs.
                                    bitacora(cNomArchivo, strBuscar);
                                    Sentencia = strBuscar;
                                    string squery = "--";


                                    try
                                    {
                                        // The procedure is run through BuscaInfo so that its
                                        // returned rows are kept in dsCambia; a non-empty first
                                        // value is treated as a rejection message further down.
                                        dsCambia = this.BuscaInfo(oTran, oConn);
                                        
                                        PruebaXlsFile.SetCellValue(linea, 1, "1");
                                        PruebaXlsFile.SetCellValue(linea, 2, "Procesado");
                                        PruebaXlsFile.SetCellValue(linea, 3, Incidencia);
                                        PruebaXlsFile.SetCellValue(linea, 4, Llave);
                                    }

                                    catch (Exception ex)
                                    {
                                        
                                        // A failed detail call writes 0 into column 45 as well as
                                        // marking the row's status and message.
                                        PruebaXlsFile.SetCellValue(linea, 45, "0");
                                        // Messages containing DetEdit or T1 after their first
                                        // character are reported as a product missing from the
                                        // catalog; any other message is logged with the statement
                                        // and shown as the reason.
                                        if (ex.Message.IndexOf("DetEdit") > 0 || ex.Message.IndexOf("T1") > 0)
                                        {
                                            cErrorLinea = "No Procesado porque el producto: " + Producto + " no existe en catalogo";
                                        }
                                        else
                                        {
                                            bitacora(cNomArchivo,Sentencia+"\n"+  ex.Message);
                                            cErrorLinea = "No Procesado, motivo: " + ex.Message;
                                        }
                                        PruebaXlsFile.SetCellValue(linea, 1, "0");
                                        PruebaXlsFile.SetCellValue(linea, 2, cErrorLinea);
                                        blTodoProcesado = false;
                                    }
                                    #endregion
                                }
                                else
                                {
                                    // Each later test overwrites cErrorLinea, so with several
                                    // problems the last matching message is shown, and incomplete
                                    // required fields win over all others.
                                    if (blProdVal == false)
                                        cErrorLinea = "El producto: " + Producto + " no existe en catalogo";
                                    if (blnoExisteProducto == true)
                                        cErrorLinea = "La serie: " + Serie + " ya existe en esta entrada";
                                    if (int.Parse(Cantidad) == 0)
                                        cErrorLinea = "La cantidad no debe ser CERO";
                                    if (Localizacion.Trim().Length == 0)
                                        cErrorLinea = "La ubicacion no existe";
                                    if (Transportista.Trim().Length == 0)
                                        cErrorLinea = "No Existe el Cliente";
                                    if (blnoExisteEnt == true)
                                        cErrorLinea = "Ya existe Documento";
                                    if (blnoMenorCeroCant == true)
                                        cErrorLinea = "La cantidad no puede ser Menor a Cero";
                                    if (blnoCeroCant == true)
                                        cErrorLinea = "La cantidad  no puede ser cero";
                                    if (blcampVal == false)
                                        cErrorLinea = "Datos incompletos para generar la partida";

                                    PruebaXlsFile.SetCellValue(linea, 1, "0");
                                    PruebaXlsFile.SetCellValue(linea, 2, cErrorLinea);
                                    blTodoProcesado = false;
                                }
                                noError = 33;
                                // When the last detail call returned a non-empty first value, it
                                // is logged with the product and the column index, and the
                                // exception thrown here ends the loop so the catch block rolls
                                // back the whole import.
                                if (dsCambia != null && dsCambia.Tables[0].Rows[0][0].ToString().Trim() != "")
                                {
                                    noError = 34;
                                    strNoProcesados += Producto + ",";
                                    numErr++;
                                    this.bitacora(cNomArchivo, "NO se proceso producto " + Producto + " Por la siguiente razon: " + dsCambia.Tables[0].Rows[0][0].ToString().Trim() +
                                        "\nLinea " + ihoja);
                                    throw new System.ArgumentNullException();
                                }
                                // While the run is still clean, the row is marked processed with
                                // its order number and incidence id, repeating the marks written
                                // after a successful procedure call.
                                if (blTodoProcesado)
                                {
                                    noError = 35;
                                    bitacora(cNomArchivo, "Procesado " + linea.ToString());
                                    ihoja++;
                                    PruebaXlsFile.SetCellValue(linea, 1, "1");
                                    PruebaXlsFile.SetCellValue(linea, 2, "Procesado");
                                    PruebaXlsFile.SetCellValue(linea, 3, Incidencia);
                                    PruebaXlsFile.SetCellValue(linea, 4, Llave);
                                }
                            }
                        }
                    }
                    // After the loop linea is RowCount + 1, so this test normally passes through
                    // its second clause, reading a cell below the last used row. The block then
                    // posts the last order to inventory the same way as at each header change.
                    if (linea == PruebaXlsFile.RowCount || PruebaXlsFile.GetCellValue(linea, 10) == null)
                    {
                        if (bAfectaInventario && Incidencia.Trim().Length > 0)
                        {
                            string stvar = "";
                            Sentencia = "select id_incidencia from ordenentrada where id_ordenentrada=" + Incidencia;
                            DataSet dtsinci = BuscaInfo(oTran, oConn);

                            Sentencia = "sp_CargaEntradaMasivaWeb  0,0,14,0," + dtsinci.Tables[0].Rows[0]["Id_Incidencia"].ToString() + "," + IDPersona;
                            if (!GuardaEntrada(dtsinci.Tables[0].Rows[0]["Id_Incidencia"].ToString(), ref stvar, oPagina, false, oConn, oTran))
                            {
                                blTodoProcesado = false;
                            }
                        }
                    }
                    noError = 36;
                    // Any earlier rejection turns into an exception here, so the catch block rolls
                    // back, saves the marked log and fills Error instead of the totals being
                    // written.
                    if (blTodoProcesado == false)
                    {
                        colOrdenEntradas = null;
                        miOrdenEntrada = null;
                        oOrden = null;
                        throw new System.IO.InvalidDataException("No se guardaron todos los registros");
                    }
                    
                }

                catch (Exception ex)
                {                    
                    // Every failure path that reaches this catch undoes all headers and details
                    // inserted so far, including those already posted through GuardaEntrada.
                    oTran.Rollback();
                    oConn.Close();
                    this.bitacora(cNomArchivo, "NO se realizo la entrada por " + ex.Message + "\\nLinea"
                        + ihoja.ToString() + ":" + noError.ToString() + ":");
                    // The log copy keeps the status marks written before the failure, so the user
                    // can see which rows were rejected and why.
                    PruebaXlsFile.Save("c:\\tmp\\log_" + cNomArchivo);
                    // Single quotes become dashes and line breaks become the two characters \n, so
                    // the returned text holds neither; the last noError step is appended after a
                    // colon.
                    Error = ex.Message.Replace("'", "-").Replace("\n", "\\n") + ":" + noError.ToString();
                    return false;
                }

                //POner totales
                int sRow = PruebaXlsFile.RowCount + 2;
                // Totals start at RowCount + 2, leaving one empty row below the data, with one row
                // per created order.
                int sTotalBD = 0;
                int sValosDet = 0;
                int sValosEnt = 0;
                // Each order created in this run is checked against the database before the
                // commit, while the transaction still sees its own uncommitted rows.
                foreach (OrdenEntrada oEntrada in colOrdenEntradas)
                {
                    // With inventory posting, the database figure is the sum of cantidad in
                    // detalleentrada for the entrada rows that share the order's id_incidencia;
                    // otherwise it is the sum of oed_cantidad over the order's detail rows. isnull
                    // turns an order with no rows into 0.
                    if (bAfectaInventario)
                    {
                        Sentencia = "select isnull (sum(cantidad),0) from " + Entidad + "..entrada oe ";
                        Sentencia += " inner join " + Entidad + "..detalleentrada de on de.almacen=oe.almacen and de.añoept=oe.añoept and de.entradapt = oe.entradapt";
                        Sentencia += " where id_incidencia in (select id_incidencia from " + Entidad + "..ordenentrada where id_ordenentrada=" + oEntrada.NoOrdenEntrada + ")";
                    }
                    else
                    {
                        Sentencia = "select isnull (sum(oed_cantidad),0) as SumaCantidad from " + Entidad + "..ordenentradadetalle where id_ordenentrada=" + oEntrada.NoOrdenEntrada;
                    }

                    DataSet dsEntrada = BuscaInfo(oTran, oConn);
                    PruebaXlsFile.SetCellValue(sRow, 1, "No Entrada");
                    PruebaXlsFile.SetCellValue(sRow, 2, oEntrada.NoOrdenEntrada);
                    PruebaXlsFile.SetCellValue(sRow, 3, "Sumatoria ");                    
                    // The file-side figure for the order comes from the collection's Sum for that
                    // order number, and the same call feeds the comparison below.
                    PruebaXlsFile.SetCellValue(sRow, 4, colOrdenEntradas.Sum(oEntrada.NoOrdenEntrada));
                    PruebaXlsFile.SetCellValue(sRow, 5, "Llave");
                    PruebaXlsFile.SetCellValue(sRow, 6, oEntrada.Llave);
                    PruebaXlsFile.SetCellValue(sRow, 7, "En BD");
                    PruebaXlsFile.SetCellValue(sRow, 8, dsEntrada.Tables[0].Rows[0][0].ToString());
                    // The database sum is parsed as a double and truncated to int, so 12.75
                    // compares as 12.
                    sValosEnt = (int)double.Parse(dsEntrada.Tables[0].Rows[0][0].ToString());
                    sValosDet = colOrdenEntradas.Sum(oEntrada.NoOrdenEntrada);
                    // A difference between the file and the database for any order keeps the
                    // database figure in column 8, relabels column 7 and forces a rollback.
                    if (sValosDet != sValosEnt)
                    {
                        blTodoProcesado = false;
                        PruebaXlsFile.SetCellValue(sRow, 7, "Cantidade diferente en BD");
                        PruebaXlsFile.SetCellValue(sRow, 8, dsEntrada.Tables[0].Rows[0][0].ToString());
                    }

                    sRow++;
                    // sTotalBD adds up the database figures of all orders for the overall
                    // comparison after the loop.
                    sTotalBD += sValosEnt;

                }
                // When the overall database total differs from the collection's total item count,
                // a summary row with both totals is written one row further down and the run is
                // rolled back.
                int sValLinea= colOrdenEntradas.TotalItemsOrdenesEntrada();
                if (sTotalBD != sValLinea)
                {
                    sRow++;
                    PruebaXlsFile.SetCellValue(sRow, 1, "Total Archivo ");
                    PruebaXlsFile.SetCellValue(sRow, 2, sValLinea);
                    PruebaXlsFile.SetCellValue(sRow, 3, "Total Base de datos ");
                    PruebaXlsFile.SetCellValue(sRow, 4, sTotalBD);
                    sRow++;
                    blTodoProcesado = false;
                }
                // The log workbook is saved whether the run commits or rolls back, so it always
                // carries the row marks and the total rows.
                PruebaXlsFile.Save("c:\\tmp\\log_" + cNomArchivo);
                if (blTodoProcesado)
                {
                    // Only a run with no rejected row, no failed posting and matching totals
                    // reaches the commit.
                    oTran.Commit();
                }
                else
                {
                    oTran.Rollback();
                    oConn.Close();
                    return false;
                }
                oConn.Close();
                return true;
            }

            else
            {
                // No file was uploaded: the transaction opened at the start is rolled back and the
                // connection closed before the page shows the message.
                oTran.Rollback();
                oConn.Close();
                this.ShowMessage("Debe especificarse un archivo", oPagina);
                return false;
            }
        }    
    }
}
