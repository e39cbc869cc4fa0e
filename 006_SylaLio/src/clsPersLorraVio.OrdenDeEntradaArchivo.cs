/*
 * Reads an uploaded spreadsheet of product, SKU and item rows, stages each row in SQL Server
 * through Sp_WebOrdenEntradaArchivo, then runs sp_CargaCatalogo and sp_ImportaASN, all inside one
 * transaction. The connection and transaction open first, then the upload is saved under c:\tmp,
 * the header cell is checked, catalogo is emptied and the next folio is looked up. Rows are read
 * from row 6 until the first empty column 1, and status text is written into columns 125 and 126
 * of the same workbook. A missing required cell or a zero result from any Ejecuta call sets
 * perror, which ends in rollback; otherwise the work is committed, and the annotated workbook is
 * saved as a log_ copy in both cases. Every database call follows the same order: assign the
 * Sentencia member, then call Ejecuta or BuscaInfo.
 */
using System;
using System.Data;
using PelvaVia;


namespace SylaLio{
    public partial class clsPersLorraVio{
		/// <summary>
		/// Returns false when the header check fails, when perror is set or when an exception is
		/// caught. Returns true after a commit, and also when no file was uploaded. fuLEnt supplies
		/// the workbook and oPagina receives the ShowMessage pop-ups. IDPersona, cliente,
		/// referencia and almacen go only to sp_ImportaASN, while archivo goes to every staging row
		/// and to sp_ImportaASN. archivo must be non-null because Replace is called on it directly.
		/// The sp_ImportaASN values pass through QuitaComillas, which turns null into "".
		/// </summary>
		public bool OrdenDeEntradaArchivo(string Server_MapPath,string IDPersona,System.Web.UI.WebControls.FileUpload fuLEnt,System.Web.UI.Page oPagina,string Entidad,ref string Error,bool bAfectaInventario,int id_entidad,string archivo,string almacen,string cliente,string referencia){
            // Starts as the folder for the upload. The file name is appended once a file is
            // present, so it becomes the full path given to SaveAs. The Open and Save calls below
            // rebuild the same folder from their own literals.
            String NOMBRE_ARCHIVO	= @"c:\tmp\";
            // Holds the SQL text built for each call. It is copied into the Sentencia member just
            // before every Ejecuta or BuscaInfo call, and that member is what those calls read.
            string sentencia = "";
            // Each of these strings holds one spreadsheet column. They are reset to "" at the top
            // of every row and filled only when that row's cell is non-null, so an empty cell
            // reaches the stored procedure as ''.
            string codigoitem = "";
            string fecharegistro = "";
            string metiercode = "";
            string metierdesc = "";
            string productcode = "";
            string productdesc = "";
            string productimage = "";
            string preoductqty = "";
            string volume = "";
            string weight = "";
            string length = "";
            string width = "";
            string height = "";
            string productdimunit = "";
            string productweightunit = "";
            string productinternalcolor = "";
            string productsize = "";
            string productexternalcolour = "";
            string skucode = "";
            string lotserialnum = "";
            string skubarcode = "";
            string skudesc = "";
            string skuimage = "";
            string skupartnumber = "";
            string skumodel = "";
            string skuvariant = "";
            string skufamily = "";
            string skuclass = "";
            string skupackage = "";
            string skustockfactor = "";
            string skuhandingsys = "";
            string skuvolume = "";
            string skuweight = "";
            string skulength = "";
            string skuwidth = "";
            string skuheight = "";
            string skudimensionunit = "";
            string skuweightunit = "";
            string skuinternalcolor = "";
            string skusize = "";
            string skuexternalcolor = "";
            string skuec = "";
            string operationcode = "";
            string itemid = "";
            string lotnum = "";
            string serialnum = "";
            string itemtype = "";
            string itemstatus = "";
            string itemqualifier = "";
            string itemcost = "";
            string itemlotexp = "";
            string currencycode = "";
            string incoterm = "";
            string itemcompany = "";
            string itemdeclaredvalue = "";
            string itemprice = "";
            string itemmiscconcept = "";
            string itemmiscqty = "";
            string itemmiscprice = "";
            string itemmiscdimunit = "";
            string iteminvoice = "";
            string itemdescription = "";
            string comments = "";
            string itemlen = "";
            string itemwi = "";
            string itemhi = "";
            string itemwe = "";
            string warehouseid = "";
            string sku = "";
            // columna70 through columna123 hold columns 70 to 123 by number. Of these, columns 94,
            // 117, 118 and 120 are required and flag the row when empty.
            string columna70 = "";
            string columna71 = "";
            string columna72 = "";
            string columna73 = "";
            string columna74 = "";
            string columna75 = "";
            string columna76 = "";
            string columna77 = "";
            string columna78 = "";
            string columna79 = "";
            string columna80 = "";
            string columna81 = "";
            string columna82 = "";
            string columna83 = "";
            string columna84 = "";
            string columna85 = "";
            string columna86 = "";
            string columna87 = "";
            string columna88 = "";
            string columna89 = "";
            string columna90 = "";
            string columna91 = "";
            string columna92 = "";
            string columna93 = "";
            string columna94 = "";
            string columna95 = "";
            string columna96 = "";
            string columna97 = "";
            string columna98 = "";
            string columna99 = "";
            string columna100 = "";
            string columna101 = "";
            string columna102 = "";
            string columna103 = "";
            string columna104 = "";
            string columna105 = "";
            string columna106 = "";
            string columna107 = "";
            string columna108 = "";
            string columna109 = "";
            string columna110 = "";
            string columna111 = "";
            string columna112 = "";
            string columna113 = "";
            string columna114 = "";
            string columna115 = "";
            string columna116 = "";
            string columna117 = "";
            string columna118 = "";
            string columna119 = "";
            string columna120 = "";
            string columna121 = "";
            string columna122 = "";
            string columna123 = "";
            // Receives the next id_folio. It is placed unquoted in every staging call, so it must
            // stay a numeric string.
            string numeroorden = "";
            // resultado keeps the last Ejecuta return, and 0 is treated as failure. lineaerror
            // goes into the log text on exception: it is 0 if the failure came before the workbook
            // opened and 1 after. perror turns 1 at the first missing required cell or failed call
            // and is never reset, so one bad row rolls back the whole load.
            int resultado = 0;
            int lineaerror = 0;
            int perror = 0;
            // One connection and one transaction are shared by every Ejecuta call in this method,
            // so all of its writes commit or roll back together.
            System.Data.IDbConnection _cnx;
            System.Data.IDbTransaction __tran;
            // Builds a SQL Server connection string from the trimmed Servidor and DataBase members
            // and from the credentials in the UsuarioBaseDatos and ContrasenaBaseDatos application
            // settings. The result is stored in the str_cnx member, not in a local.
            str_cnx = "server='" + Servidor.Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + DataBase.Trim() + "'";
            _cnx = new System.Data.SqlClient.SqlConnection(str_cnx);
            // The connection opens and the transaction starts before any check for a file. Every
            // exit below therefore has to roll back or commit and then close, and each branch does
            // both before it returns.
            _cnx.Open();
            __tran = _cnx.BeginTransaction();
            // Without an uploaded file, the method only rolls back and closes in the else branch,
            // then falls through to return true.
            if (fuLEnt.HasFile) {
                //leer el archivo
                string filename = System.IO.Path.GetFileName(fuLEnt.FileName);
                NOMBRE_ARCHIVO += filename;
                // The upload is written to disk first because the workbook is then opened from
                // that path, not from the upload stream.
                fuLEnt.SaveAs(NOMBRE_ARCHIVO);
                // The same FlexCel workbook object is used to read the rows and to write status
                // text into columns 125 and 126. It is later saved as the log copy.
                FlexCel.XlsAdapter.XlsFile xls = new FlexCel.XlsAdapter.XlsFile(true);
                try {
                    // FlexCel rows and columns are 1-based, so GetCellValue(5, 1) below is cell
                    // A5.
                    xls.Open("c:\\tmp\\" + filename);
                    // From here on, any exception is logged with Linea1 in its message.
                    lineaerror = 1;
                    // Row 5 must be the header row, with "Métier code" in column 1, and data is
                    // read from row 6 onward. If this cell is null, ToString throws and the catch
                    // block handles it instead of this message.
                    if (xls.GetCellValue(5, 1).ToString() != "Métier code") {
                        ShowMessage("Archivo con formato incorrecto", oPagina);
                        // Nothing has been written yet, but the open transaction is still rolled
                        // back before the connection is closed.
                        __tran.Rollback();
                        _cnx.Close();
                        return false;
                    }
                    //vacia tabla temporal
                    sentencia = "delete from catalogo";
                    Sentencia = sentencia;
                    // Ejecuta takes the shared connection and transaction, so this delete is part
                    // of the same unit of work as the staging calls.
                    resultado = this.Ejecuta(_cnx, __tran);
                    //busca la ultima orden de entrada
                    sentencia = "select  isnull(max(id_folio),0)+1 as Id_Folio from " + DataBase.Trim() + "..ordenentradaarchivo ";
                    Sentencia = sentencia;
                    // BuscaInfo is called without the connection or transaction arguments that
                    // Ejecuta receives; it reads the query from Sentencia.
                    DataSet dsbusca = BuscaInfo();
                    // An aggregate query with no grouping returns exactly one row, so this guard
                    // matters only if BuscaInfo returns an empty table. In that case numeroorden
                    // stays "".
                    if (dsbusca.Tables[0].Rows.Count > 0) {
                        numeroorden = dsbusca.Tables[0].Rows[0][0].ToString();
                    }
                    // The loop runs from row 6 up to RowCount, but the break below stops it
                    // earlier at the first row whose column 1 is empty.
                    for (int x = 6; x <= xls.RowCount; x++) {
                        //inserta en la tabla temporal el catalogo
                        fecharegistro = metiercode = metierdesc = productcode = productdesc = productimage = preoductqty = volume = weight = length = width = height = "";
                        productdimunit = productweightunit = productinternalcolor = productsize = productexternalcolour = skucode = lotserialnum = skubarcode = skudesc = skuimage = "";
                        skupartnumber = skumodel = skuvariant = skufamily = skuclass = skupackage = skustockfactor = skuhandingsys = skuvolume = skuweight = skulength = skuwidth = skuheight = "";
                        skudimensionunit = skuweightunit = skuinternalcolor = skusize = skuexternalcolor = skuec = operationcode = itemid = lotnum = serialnum = itemtype = itemstatus = "";
                        itemqualifier = itemcost = itemlotexp = currencycode = incoterm = itemcompany = itemdeclaredvalue = itemprice = itemmiscconcept = itemmiscqty = itemmiscprice = "";
                        itemmiscdimunit = iteminvoice = itemdescription = comments = itemlen = itemwi = itemhi = itemwe = warehouseid = codigoitem = sku = "";
                        columna70 = columna71 = columna72 = columna73 = columna74 = columna75 = columna76 = columna77 = columna78 = columna79 = columna80 = columna81 = "";
                        columna82 = columna83 = columna84 = columna85 = columna86 = columna87 = columna88 = columna89 = columna90 = columna91 = columna92 = columna93 = "";
                        columna94 = columna95 = columna96 = columna97 = columna98 = columna99 = columna100 = columna101 = columna102 = columna103 = columna104 = columna105 = "";
                        columna106 = columna107 = columna108 = columna109 = columna110 = columna111 = columna112 = columna113 = columna114 = columna115 = columna116 = "";
                        columna117 = columna118 = columna119 = columna120 = columna121 = columna122 = columna123 = "";
                        // A null in column 1 ends the import. Rows after the first gap are never
                        // read, even if they hold data.
                        if (xls.GetCellValue(x, 1) == null) break;
                        // Because of the break just above, column 1 is known to be non-null at
                        // this point.
                        if (xls.GetCellValue(x, 1) != null) {
                            fecharegistro = xls.GetCellValue(x, 1).ToString();
                        }
                        if (xls.GetCellValue(x, 2) != null) {
                            metiercode = xls.GetCellValue(x, 2).ToString();
                        }
                        if (xls.GetCellValue(x, 3) != null) {
                            metierdesc = xls.GetCellValue(x, 3).ToString();
                        }
                        if (xls.GetCellValue(x, 4) != null) {
                            productcode = xls.GetCellValue(x, 4).ToString();
                        }
                        // Column 5 is required. When it is empty, the row gets a message in column
                        // 125 and perror is set, but the rest of the row is still read and still
                        // staged.
                        if (xls.GetCellValue(x, 5) != null) {
                            productdesc = xls.GetCellValue(x, 5).ToString();
                        } else {
                            xls.SetCellValue(x, 125, " Es necesario el Product_code");
                            perror = 1;
                        }
                        if (xls.GetCellValue(x, 6) != null) {
                            productimage = xls.GetCellValue(x, 6).ToString();
                        }
                        if (xls.GetCellValue(x, 7) != null) {
                            preoductqty = xls.GetCellValue(x, 7).ToString();
                        }
                        if (xls.GetCellValue(x, 8) != null) {
                            volume = xls.GetCellValue(x, 8).ToString();
                        }
                        if (xls.GetCellValue(x, 9) != null) {
                            weight = xls.GetCellValue(x, 9).ToString();
                        }
                        if (xls.GetCellValue(x, 10) != null) {
                            length = xls.GetCellValue(x, 10).ToString();
                        }
                        if (xls.GetCellValue(x, 11) != null) {
                            width = xls.GetCellValue(x, 11).ToString();
                        }
                        if (xls.GetCellValue(x, 12) != null) {
                            height = xls.GetCellValue(x, 12).ToString();
                        }
                        if (xls.GetCellValue(x, 13) != null) {
                            productdimunit = xls.GetCellValue(x, 13).ToString();
                        }
                        if (xls.GetCellValue(x, 14) != null) {
                            productweightunit = xls.GetCellValue(x, 14).ToString();
                        }
                        if (xls.GetCellValue(x, 15) != null) {
                            productinternalcolor = xls.GetCellValue(x, 15).ToString();
                        }
                        if (xls.GetCellValue(x, 16) != null) {
                            productsize = xls.GetCellValue(x, 16).ToString();
                        }
                        if (xls.GetCellValue(x, 17) != null) {
                            productexternalcolour = xls.GetCellValue(x, 17).ToString();
                        }
                        if (xls.GetCellValue(x, 18) != null) {
                            skucode = xls.GetCellValue(x, 18).ToString();
                        }
                        if (xls.GetCellValue(x, 19) != null) {
                            lotserialnum = xls.GetCellValue(x, 19).ToString();
                        }
                        if (xls.GetCellValue(x, 20) != null) {
                            skubarcode = xls.GetCellValue(x, 20).ToString();
                        }
                        if (xls.GetCellValue(x, 21) != null) {
                            skudesc = xls.GetCellValue(x, 21).ToString();
                        }
                        if (xls.GetCellValue(x, 22) != null) {
                            skuimage = xls.GetCellValue(x, 22).ToString();
                        }
                        if (xls.GetCellValue(x, 23) != null) {
                            skupartnumber = xls.GetCellValue(x, 23).ToString();
                        }
                        // Column 24 is required in the same way. Column 125 holds only one message
                        // per row, so when several required cells are empty the last one checked
                        // wins: empty columns 5 and 24 leave the column 24 message.
                        if (xls.GetCellValue(x, 24) != null) {
                            skumodel = xls.GetCellValue(x, 24).ToString();
                        } else {
                            xls.SetCellValue(x, 125, " Es necesario el SKU_code");
                            perror = 1;
                        }
                        if (xls.GetCellValue(x, 25) != null) {
                            skuvariant = xls.GetCellValue(x, 25).ToString();
                        }
                        if (xls.GetCellValue(x, 26) != null) {
                            skufamily = xls.GetCellValue(x, 26).ToString();
                        }
                        if (xls.GetCellValue(x, 27) != null) {
                            skuclass = xls.GetCellValue(x, 27).ToString();
                        }
                        if (xls.GetCellValue(x, 28) != null) {
                            skupackage = xls.GetCellValue(x, 28).ToString();
                        }
                        if (xls.GetCellValue(x, 29) != null) {
                            skustockfactor = xls.GetCellValue(x, 29).ToString();
                        }
                        if (xls.GetCellValue(x, 30) != null) {
                            skuhandingsys = xls.GetCellValue(x, 30).ToString();
                        }
                        // Column 31 is required. Its message replaces any earlier one already
                        // written into column 125 for this row.
                        if (xls.GetCellValue(x, 31) != null) {
                            skuvolume = xls.GetCellValue(x, 31).ToString();
                        } else {
                            xls.SetCellValue(x, 125, " Es necesario el Item");
                            perror = 1;
                        }
                        if (xls.GetCellValue(x, 32) != null) {
                            skuweight = xls.GetCellValue(x, 32).ToString();
                        }
                        if (xls.GetCellValue(x, 33) != null) {
                            skulength = xls.GetCellValue(x, 33).ToString();
                        }
                        if (xls.GetCellValue(x, 34) != null) {
                            skuwidth = xls.GetCellValue(x, 34).ToString();
                        }
                        if (xls.GetCellValue(x, 35) != null) {
                            skuheight = xls.GetCellValue(x, 35).ToString();
                        }
                        if (xls.GetCellValue(x, 36) != null) {
                            skudimensionunit = xls.GetCellValue(x, 36).ToString();
                        }
                        if (xls.GetCellValue(x, 37) != null) {
                            skuweightunit = xls.GetCellValue(x, 37).ToString();
                        }
                        if (xls.GetCellValue(x, 38) != null) {
                            skuinternalcolor = xls.GetCellValue(x, 38).ToString();
                        }
                        if (xls.GetCellValue(x, 39) != null) {
                            skusize = xls.GetCellValue(x, 39).ToString();
                        }
                        if (xls.GetCellValue(x, 40) != null) {
                            skuexternalcolor = xls.GetCellValue(x, 40).ToString();
                        }
                        if (xls.GetCellValue(x, 41) != null) {
                            skuec = xls.GetCellValue(x, 41).ToString();
                        }
                        if (xls.GetCellValue(x, 42) != null) {
                            operationcode = xls.GetCellValue(x, 42).ToString();
                        }
                        if (xls.GetCellValue(x, 43) != null) {
                            itemid = xls.GetCellValue(x, 43).ToString();
                        }
                        if (xls.GetCellValue(x, 44) != null) {
                            lotnum = xls.GetCellValue(x, 44).ToString();
                        }
                        if (xls.GetCellValue(x, 45) != null) {
                            serialnum = xls.GetCellValue(x, 45).ToString();
                        }
                        if (xls.GetCellValue(x, 46) != null) {
                            itemtype = xls.GetCellValue(x, 46).ToString();
                        }
                        if (xls.GetCellValue(x, 47) != null) {
                            itemstatus = xls.GetCellValue(x, 47).ToString();
                        }
                        if (xls.GetCellValue(x, 48) != null) {
                            itemqualifier = xls.GetCellValue(x, 48).ToString();
                        }
                        if (xls.GetCellValue(x, 49) != null) {
                            itemcost = xls.GetCellValue(x, 49).ToString();
                        }
                        if (xls.GetCellValue(x, 50) != null) {
                            itemlotexp = xls.GetCellValue(x, 50).ToString();
                        }
                        if (xls.GetCellValue(x, 51) != null) {
                            currencycode = xls.GetCellValue(x, 51).ToString();
                        }
                        if (xls.GetCellValue(x, 52) != null) {
                            incoterm = xls.GetCellValue(x, 52).ToString();
                        }
                        if (xls.GetCellValue(x, 53) != null) {
                            itemcompany = xls.GetCellValue(x, 53).ToString();
                        }
                        if (xls.GetCellValue(x, 54) != null) {
                            itemdeclaredvalue = xls.GetCellValue(x, 54).ToString();
                        }
                        if (xls.GetCellValue(x, 55) != null) {
                            itemprice = xls.GetCellValue(x, 55).ToString();
                        }
                        if (xls.GetCellValue(x, 56) != null) {
                            itemmiscconcept = xls.GetCellValue(x, 56).ToString();
                        }
                        if (xls.GetCellValue(x, 57) != null) {
                            itemmiscqty = xls.GetCellValue(x, 57).ToString();
                        }
                        if (xls.GetCellValue(x, 58) != null) {
                            itemmiscprice = xls.GetCellValue(x, 58).ToString();
                        }
                        if (xls.GetCellValue(x, 59) != null) {
                            itemmiscdimunit = xls.GetCellValue(x, 59).ToString();
                        }
                        if (xls.GetCellValue(x, 60) != null) {
                            iteminvoice = xls.GetCellValue(x, 60).ToString();
                        }
                        if (xls.GetCellValue(x, 61) != null) {
                            itemdescription = xls.GetCellValue(x, 61).ToString();
                        }
                        if (xls.GetCellValue(x, 62) != null) {
                            comments = xls.GetCellValue(x, 62).ToString();
                        }
                        if (xls.GetCellValue(x, 63) != null) {
                            itemlen = xls.GetCellValue(x, 63).ToString();
                        }
                        if (xls.GetCellValue(x, 64) != null) {
                            itemwi = xls.GetCellValue(x, 64).ToString();
                        }
                        if (xls.GetCellValue(x, 65) != null) {
                            itemhi = xls.GetCellValue(x, 65).ToString();
                        }
                        if (xls.GetCellValue(x, 66) != null) {
                            itemwe = xls.GetCellValue(x, 66).ToString();
                        }
                        if (xls.GetCellValue(x, 67) != null) {
                            warehouseid = xls.GetCellValue(x, 67).ToString();
                        }
                        if (xls.GetCellValue(x, 68) != null) {
                            codigoitem = xls.GetCellValue(x, 68).ToString();
                        }
                        if (xls.GetCellValue(x, 69) != null) {
                            sku = xls.GetCellValue(x, 69).ToString();
                        }
                        // From column 70 on, cells are read into numbered variables that carry no
                        // named meaning here. Only their position in the staging call below links
                        // them to the procedure's parameters.
                        if (xls.GetCellValue(x, 70) != null) {
                            columna70 = xls.GetCellValue(x, 70).ToString();
                        }
                        if (xls.GetCellValue(x, 71) != null) {
                            columna71 = xls.GetCellValue(x, 71).ToString();
                        }
                        if (xls.GetCellValue(x, 72) != null) {
                            columna72 = xls.GetCellValue(x, 72).ToString();
                        }
                        if (xls.GetCellValue(x, 73) != null) {
                            columna73 = xls.GetCellValue(x, 73).ToString();
                        }
                        if (xls.GetCellValue(x, 74) != null) {
                            columna74 = xls.GetCellValue(x, 74).ToString();
                        }
                        if (xls.GetCellValue(x, 75) != null) {
                            columna75 = xls.GetCellValue(x, 75).ToString();
                        }
                        if (xls.GetCellValue(x, 76) != null) {
                            columna76 = xls.GetCellValue(x, 76).ToString();
                        }
                        if (xls.GetCellValue(x, 77) != null) {
                            columna77 = xls.GetCellValue(x, 77).ToString();
                        }
                        if (xls.GetCellValue(x, 78) != null) {
                            columna78 = xls.GetCellValue(x, 78).ToString();
                        }
                        if (xls.GetCellValue(x, 79) != null) {
                            columna79 = xls.GetCellValue(x, 79).ToString();
                        }
                        if (xls.GetCellValue(x, 80) != null) {
                            columna80 = xls.GetCellValue(x, 80).ToString();
                        }
                        if (xls.GetCellValue(x, 81) != null) {
                            columna81 = xls.GetCellValue(x, 81).ToString();
                        }
                        if (xls.GetCellValue(x, 82) != null) {
                            columna82 = xls.GetCellValue(x, 82).ToString();
                        }
                        if (xls.GetCellValue(x, 83) != null) {
                            columna83 = xls.GetCellValue(x, 83).ToString();
                        }
                        if (xls.GetCellValue(x, 84) != null) {
                            columna84 = xls.GetCellValue(x, 84).ToString();
                        }
                        if (xls.GetCellValue(x, 85) != null) {
                            columna85 = xls.GetCellValue(x, 85).ToString();
                        }
                        if (xls.GetCellValue(x, 86) != null) {
                            columna86 = xls.GetCellValue(x, 86).ToString();
                        }
                        if (xls.GetCellValue(x, 87) != null) {
                            columna87 = xls.GetCellValue(x, 87).ToString();
                        }
                        if (xls.GetCellValue(x, 88) != null) {
                            columna88 = xls.GetCellValue(x, 88).ToString();
                        }
                        if (xls.GetCellValue(x, 89) != null) {
                            columna89 = xls.GetCellValue(x, 89).ToString();
                        }
                        if (xls.GetCellValue(x, 90) != null) {
                            columna90 = xls.GetCellValue(x, 90).ToString();
                        }
                        if (xls.GetCellValue(x, 91) != null) {
                            columna91 = xls.GetCellValue(x, 91).ToString();
                        }
                        if (xls.GetCellValue(x, 92) != null) {
                            columna92 = xls.GetCellValue(x, 92).ToString();
                        }
                        if (xls.GetCellValue(x, 93) != null) {
                            columna93 = xls.GetCellValue(x, 93).ToString();
                        }
                        // Column 94 is required. Here perror is set before the message is written,
                        // which has the same effect as the other checks.
                        if (xls.GetCellValue(x, 94) != null) {
                            columna94 = xls.GetCellValue(x, 94).ToString();
                        } else {
                            perror = 1;
                            xls.SetCellValue(x, 125, "Es necesario el Costo");
                        }
                        if (xls.GetCellValue(x, 95) != null) {
                            columna95 = xls.GetCellValue(x, 95).ToString();
                        }
                        if (xls.GetCellValue(x, 96) != null) {
                            columna96 = xls.GetCellValue(x, 96).ToString();
                        }
                        if (xls.GetCellValue(x, 97) != null) {
                            columna97 = xls.GetCellValue(x, 97).ToString();
                        }
                        if (xls.GetCellValue(x, 98) != null) {
                            columna98 = xls.GetCellValue(x, 98).ToString();
                        }
                        if (xls.GetCellValue(x, 99) != null) {
                            columna99 = xls.GetCellValue(x, 99).ToString();
                        }
                        if (xls.GetCellValue(x, 100) != null) {
                            columna100 = xls.GetCellValue(x, 100).ToString();
                        }
                        if (xls.GetCellValue(x, 101) != null) {
                            columna101 = xls.GetCellValue(x, 101).ToString();
                        }
                        if (xls.GetCellValue(x, 102) != null) {
                            columna102 = xls.GetCellValue(x, 102).ToString();
                        }
                        if (xls.GetCellValue(x, 103) != null) {
                            columna103 = xls.GetCellValue(x, 103).ToString();
                        }
                        if (xls.GetCellValue(x, 104) != null) {
                            columna104 = xls.GetCellValue(x, 104).ToString();
                        }
                        if (xls.GetCellValue(x, 105) != null) {
                            columna105 = xls.GetCellValue(x, 105).ToString();
                        }
                        if (xls.GetCellValue(x, 106) != null) {
                            columna106 = xls.GetCellValue(x, 106).ToString();
                        }
                        if (xls.GetCellValue(x, 107) != null) {
                            columna107 = xls.GetCellValue(x, 107).ToString();
                        }
                        if (xls.GetCellValue(x, 108) != null) {
                            columna108 = xls.GetCellValue(x, 108).ToString();
                        }
                        if (xls.GetCellValue(x, 109) != null) {
                            columna109 = xls.GetCellValue(x, 109).ToString();
                        }
                        if (xls.GetCellValue(x, 110) != null) {
                            columna110 = xls.GetCellValue(x, 110).ToString();
                        }
                        if (xls.GetCellValue(x, 111) != null) {
                            columna111 = xls.GetCellValue(x, 111).ToString();
                        }
                        if (xls.GetCellValue(x, 112) != null) {
                            columna112 = xls.GetCellValue(x, 112).ToString();
                        }
                        if (xls.GetCellValue(x, 113) != null) {
                            columna113 = xls.GetCellValue(x, 113).ToString();
                        }
                        if (xls.GetCellValue(x, 114) != null) {
                            columna114 = xls.GetCellValue(x, 114).ToString();
                        }
                        if (xls.GetCellValue(x, 115) != null) {
                            columna115 = xls.GetCellValue(x, 115).ToString();
                        }
                        if (xls.GetCellValue(x, 116) != null) {
                            columna116 = xls.GetCellValue(x, 116).ToString();
                        }
                        // Columns 117 and 118 are both required and write the same message, so the
                        // log cannot show which of the two was empty.
                        if (xls.GetCellValue(x, 117) != null) {
                            columna117 = xls.GetCellValue(x, 117).ToString();
                        } else {
                            perror = 1;
                            xls.SetCellValue(x, 125, "Es necesario el precio");
                        }
                        if (xls.GetCellValue(x, 118) != null) {
                            columna118 = xls.GetCellValue(x, 118).ToString();
                        } else {
                            perror = 1;
                            xls.SetCellValue(x, 125, "Es necesario el precio");
                        }
                        if (xls.GetCellValue(x, 119) != null) {
                            columna119 = xls.GetCellValue(x, 119).ToString();
                        }
                        // Column 120 is required. Being the last check, its message overrides
                        // every earlier one for the row.
                        if (xls.GetCellValue(x, 120) != null) {
                            columna120 = xls.GetCellValue(x, 120).ToString();
                        } else {
                            perror = 1;
                            xls.SetCellValue(x, 125, "Es necesaria la Factura");
                        }
                        if (xls.GetCellValue(x, 121) != null) {
                            columna121 = xls.GetCellValue(x, 121).ToString();
                        }
                        if (xls.GetCellValue(x, 122) != null) {
                            columna122 = xls.GetCellValue(x, 122).ToString();
                        }
                        if (xls.GetCellValue(x, 123) != null) {
                            columna123 = xls.GetCellValue(x, 123).ToString();
                        }
                        // Builds a positional call to Sp_WebOrdenEntradaArchivo with 125
                        // arguments: columns 1 to 118 in order, then numeroorden unquoted, then
                        // archivo, then columns 119 to 123. Every text value has its apostrophes
                        // removed and is trimmed, so " O'Neil " becomes "ONeil". Adding or moving
                        // a column means changing this order and the procedure's parameters
                        // together.
                        sentencia = "Sp_WebOrdenEntradaArchivo '" + fecharegistro.Replace("'", "").Trim() + "','" + metiercode.Replace("'", "").Trim() + "','" + metierdesc.Replace("'", "").Trim() + "','" + productcode.Replace("'", "").Trim() + "','" + productdesc.Replace("'", "").Trim() + "','" + productimage.Replace("'", "").Trim() + "','" + preoductqty.Replace("'", "").Trim() + "','" + volume.Replace("'", "").Trim() + "','" + weight.Replace("'", "").Trim() + "','" + length.Replace("'", "").Trim() + "','" + width.Replace("'", "").Trim() + "','" + height.Replace("'", "").Trim() + "','" + productdimunit.Replace("'", "").Trim() + "','" + productweightunit.Replace("'", "").Trim() + "','" + productinternalcolor.Replace("'", "").Trim() + "','" + productsize.Replace("'", "").Trim() + "','" + productexternalcolour.Replace("'", "").Trim() + "','" + skucode.Replace("'", "").Trim() + "','" + lotserialnum.Replace("'", "").Trim() + "','" + skubarcode.Replace("'", "").Trim() + "','" + skudesc.Replace("'", "").Trim() + "','" + skuimage.Replace("'", "").Trim() + "','" + skupartnumber.Replace("'", "").Trim() + "','" + skumodel.Replace("'", "").Trim() + "','" + skuvariant.Replace("'", "").Trim() + "','" + skufamily.Replace("'", "").Trim() + "','" + skuclass.Replace("'", "").Trim() + "','" + skupackage.Replace("'", "").Trim() + "','" + skustockfactor.Replace("'", "").Trim() + "','" + skuhandingsys.Replace("'", "").Trim() + "','" + skuvolume.Replace("'", "").Trim() + "','" + skuweight.Replace("'", "").Trim() + "','" + skulength.Replace("'", "").Trim() + "','" + skuwidth.Replace("'", "").Trim() + "','" + skuheight.Replace("'", "").Trim() + "','" + skudimensionunit.Replace("'", "").Trim() + "','" + skuweightunit.Replace("'", "").Trim() + "','" + skuinternalcolor.Replace("'", "").Trim() + "','" + skusize.Replace("'", "").Trim() + "','" + skuexternalcolor.Replace("'", "").Trim() + "','" + skuec.Replace("'", "").Trim() + "','" + operationcode.Replace("'", "").Trim() + "','" + itemid.Replace("'", "").Trim() + "','" + lotnum.Replace("'", "").Trim() + "','" + serialnum.Replace("'", "").Trim() + "','" + itemtype.Replace("'", "").Trim() + "','" + itemstatus.Replace("'", "").Trim() + "','" + itemqualifier.Replace("'", "").Trim() + "','" + itemcost.Replace("'", "").Trim() + "','" + itemlotexp.Replace("'", "").Trim() + "','" + currencycode.Replace("'", "").Trim() + "','" + incoterm.Replace("'", "").Trim() + "','" + itemcompany.Replace("'", "").Trim() + "','" + itemdeclaredvalue.Replace("'", "").Trim() + "','" + itemprice.Replace("'", "").Trim() + "','" + itemmiscconcept.Replace("'", "").Trim() + "','" + itemmiscqty.Replace("'", "").Trim() + "','" + itemmiscprice.Replace("'", "").Trim() + "','" + itemmiscdimunit.Replace("'", "").Trim() + "','" + iteminvoice.Replace("'", "").Trim() + "','" + itemdescription.Replace("'", "").Trim() + "','" + comments.Replace("'", "").Trim() + "','" + itemlen.Replace("'", "").Trim() + "','" + itemwi.Replace("'", "").Trim() + "','" + itemhi.Replace("'", "").Trim() + "','" + itemwe.Replace("'", "").Trim() + "','" + warehouseid.Replace("'", "").Trim() + "','" + codigoitem.Replace("'", "").Trim() + "','" + sku.Replace("'", "").Trim() + "','" + columna70.Replace("'", "").Trim() + "','" + columna71.Replace("'", "").Trim() + "','" + columna72.Replace("'", "").Trim() + "','" + columna73.Replace("'", "").Trim() + "','" + columna74.Replace("'", "").Trim() + "','" + columna75.Replace("'", "").Trim() + "','" + columna76.Replace("'", "").Trim() + "','" + columna77.Replace("'", "").Trim() + "','" + columna78.Replace("'", "").Trim() + "','" + columna79.Replace("'", "").Trim() + "','" + columna80.Replace("'", "").Trim() + "','" + columna81.Replace("'", "").Trim() + "','" + columna82.Replace("'", "").Trim() + "','" + columna83.Replace("'", "").Trim() + "','" + columna84.Replace("'", "").Trim() + "','" + columna85.Replace("'", "").Trim() + "','" + columna86.Replace("'", "").Trim() + "','" + columna87.Replace("'", "").Trim() + "','" + columna88.Replace("'", "").Trim() + "','" + columna89.Replace("'", "").Trim() + "','" + columna90.Replace("'", "").Trim() + "','" + columna91.Replace("'", "").Trim() + "','" + columna92.Replace("'", "").Trim() + "','" + columna93.Replace("'", "").Trim() + "','" + columna94.Replace("'", "").Trim() + "','" + columna95.Replace("'", "").Trim() + "','" + columna96.Replace("'", "").Trim() + "','" + columna97.Replace("'", "").Trim() + "','" + columna98.Replace("'", "").Trim() + "','" + columna99.Replace("'", "").Trim() + "','" + columna100.Replace("'", "").Trim() + "','" + columna101.Replace("'", "").Trim() + "','" + columna102.Replace("'", "").Trim() + "','" + columna103.Replace("'", "").Trim() + "','" + columna104.Replace("'", "").Trim() + "','" + columna105.Replace("'", "").Trim() + "','" + columna106.Replace("'", "").Trim() + "','" + columna107.Replace("'", "").Trim() + "','" + columna108.Replace("'", "").Trim() + "','" + columna109.Replace("'", "").Trim() + "','" + columna110.Replace("'", "").Trim() + "','" + columna111.Replace("'", "").Trim() + "','" + columna112.Replace("'", "").Trim() + "','" + columna113.Replace("'", "").Trim() + "','" + columna114.Replace("'", "").Trim() + "','" + columna115.Replace("'", "").Trim() + "','" + columna116.Replace("'", "").Trim() + "','" + columna117.Replace("'", "").Trim() + "','" + columna118.Replace("'", "").Trim() + "'," + numeroorden.Trim() + ",'" + archivo.Replace("'", "").Trim() + "','" + columna119.Replace("'", "").Trim() + "','" + columna120.Replace("'", "").Trim() + "','" + columna121.Replace("'", "").Trim() + "','" + columna122.Replace("'", "").Trim() + "','" + columna123.Replace("'", "").Trim() + "'";

                        // A row is staged even when a required cell was flagged. The flag only
                        // decides the rollback at the end, so later rows are still checked and
                        // annotated.
                        Sentencia = sentencia;
                        resultado = this.Ejecuta(_cnx, __tran);
                        // A zero return marks column 126 with an error and sets perror; otherwise
                        // column 126 gets "Correcto". Because this is a different column from 125,
                        // a row can show both a missing-cell message and "Correcto".
                        if (resultado == 0) {
                            perror = 1;
                            xls.SetCellValue(x, 126, "Hubo un error al generar el sp " + "Sp_WebOrdenEntradaArchivo");
                        } else {
                            xls.SetCellValue(x, 126, "Correcto");
                        }

                    }
                    // Runs once, after all rows are staged, and inside the same transaction, so it
                    // sees every row of this file that was staged.
                    sentencia = "execute sp_CargaCatalogo";
                    Sentencia = sentencia;
                    resultado = this.Ejecuta(_cnx, __tran);
                    // The result goes into row 1, column 126. The sp_ImportaASN outcome below
                    // overwrites that same cell, so the saved log keeps only the later text, but a
                    // failure here still sets perror.
                    if (resultado == 0) {
                        perror = 1;
                        xls.SetCellValue(1, 126, "Hubo un error al generar el sp " + "sp_CargaCatalogo");
                    } else {
                        xls.SetCellValue(1, 126, "Se dieron de alta todos los productos");
                    }

                    // Passes IDPersona, three empty strings, cliente, referencia, almacen, the
                    // literal '0' and archivo, in that order. The caller's values go through
                    // QuitaComillas first, and archivo has its apostrophes removed and is trimmed.
                    sentencia = "execute sp_ImportaASN '" + QuitaComillas(IDPersona) + "','','','','" + QuitaComillas(cliente) + "','" + QuitaComillas(referencia) + "','" + QuitaComillas(almacen) + "','0','" + archivo.Replace("'", "").Trim() + "'";

                    Sentencia = sentencia;
                    resultado = this.Ejecuta(_cnx, __tran);
                    // A zero return sets perror and replaces the row 1 summary with the
                    // sp_ImportaASN error text. Otherwise the summary becomes the order-created
                    // message.
                    if (resultado == 0) {
                        perror = 1;
                        xls.SetCellValue(1, 126, "Hubo un error al generar el sp " + "sp_ImportaASN");
                    } else {
                        xls.SetCellValue(1, 126, "Se Realizo la orden de entrada");
                    }
                    // Any earlier flag, whether from a row or from either procedure, rolls back
                    // everything in the transaction. That includes the catalogo delete and all
                    // staged rows.
                    if (perror == 1) {

                        // The annotated workbook is saved as log_ plus the uploaded name before
                        // the rollback, so the per-row messages survive. No pop-up is shown on
                        // this path.
                        xls.Save("c:\\tmp\\log_" + filename);
                        __tran.Rollback();
                        _cnx.Close();
                        return false;
                    }

                    // On success, the same log copy is saved, the transaction commits, the
                    // connection closes and only then is "Archivo procesado" shown.
                    xls.Save("c:\\tmp\\log_" + filename);
                    __tran.Commit();
                    _cnx.Close();
                    ShowMessage("Archivo procesado", oPagina);

                } catch (Exception Ex) {
                    // An exception from reading, writing or any call rolls back and closes the
                    // connection, then records the file name and the exception message through
                    // bitacora. No log workbook is saved on this path. The \\n in the literal is a
                    // backslash followed by n in the text, not a line break.
                    __tran.Rollback();
                    _cnx.Close();
                    bitacora(filename, "NO se realizo la carga del archivo por " + Ex.Message + "\\nLinea" + lineaerror);
                    return false;
                }
            } else {
                // With no upload, the transaction has done no work and is rolled back just so the
                // connection can be closed.
                __tran.Rollback();
                _cnx.Close();
            }
            // Reached only after a commit or on the no-file path.
            return true;

        }

        /// <summary>
        /// Removes apostrophes and turns null into "", so the value can be placed between the
        /// quotes of the SQL text. For example, "D'Alba" becomes "DAlba", and a null almacen
        /// becomes ''.
        /// </summary>
        private static string QuitaComillas(string valor) {
            return valor == null ? "" : valor.Replace("'", "");
        }
    }
}
