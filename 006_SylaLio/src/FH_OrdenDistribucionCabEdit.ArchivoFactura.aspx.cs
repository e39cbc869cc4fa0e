/*
 * Writes fixed-width text invoice files for a distribution-order ticket, and checks delivery dates
 * and postal codes on the distribution-order edit page. ArchivoFactura resolves the ticket's
 * warehouse and an output directory from the database, then writes one timestamp-named file for
 * each distinct incidence/lot pair: header records IV001–IV015, five records per reserved product
 * line, and an IV099 trailer with the record count. ValidaFechaEntrega reads the selected
 * procedure's flags and either warns the user or fills the delivery date and appointment time from
 * a database function. The two dropdown handlers call it only while no tickets are selected.
 * Session entries (Entidad, Almacen, sBase) are shared state read and written across these
 * methods, and ValorNumerico cleans user text before it is put into SQL.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Configuration.Assemblies;

using Westwind.Web.Controls;


namespace SylaLio
{
    public partial class FH_OrdenDistribucionCabEdit : System.Web.UI.Page
    {
        /// <summary>
        /// Trims the input (null counts as empty) and parses it as a long, so " 0042 " becomes "42"
        /// and "-5" stays "-5". Empty text, text with letters such as "12a", and numbers outside
        /// the long range all yield the SQL literal NULL, so the query text it is put into stays
        /// syntactically valid.
        /// </summary>
        private static string ValorNumerico(string valor)
        {
            long numero;
            return long.TryParse((valor ?? "").Trim(), out numero) ? numero.ToString() : "NULL";
        }

        /// <summary>
        /// Produces the invoice files for the ticket in txtTicket. It returns without writing
        /// anything when the entity is not "130", when no warehouse is known, or when the warehouse
        /// is 1 or 4. Otherwise it creates one file per row of the incidence/lot query.
        /// </summary>
        private void ArchivoFactura()
        {
            string ArchivoACrear = "";
            string Sentencia = "";
            string Directorio = "";
            string NombreB = "";
            string strVacio = "";
            string MedTransp = "";
            // Record counter for the current file, reset to 1 for each file and written in the
            // IV099 trailer. Counted through the code, it ends equal to the number of lines
            // written, trailer included.
            int cuenta = 1;
            DataTable dt = new DataTable() ;
            DataTable dtOE = new DataTable();
            DataTable dtPa = new DataTable();
            DataTable dtPR = new DataTable();
            FileInfo ArchivoInstrucciones;

            // Session["Entidad"] must be present: calling ToString on a missing session entry
            // throws NullReferenceException before any query runs.
            if (Session["Entidad"].ToString() != "130") return;
                
                // Takes the warehouse of the first exit order linked to this distribution ticket;
                // ValorNumerico turns an empty or non-numeric ticket into NULL.
                Sentencia = "select Top 1 Almacen from ordensalida with (nolock) Where  Id_IncidenciaOrdenDistribucion = " + ValorNumerico(txtTicket.Text);

                dt = clsPersLorraVio.BuscaInfoTabla(oPers.Servidor, oPers.DataBase, Sentencia);
                if (dt.Rows.Count > 0)
                {
                    // The session value is overwritten only when a row is found; otherwise
                    // whatever Almacen the session already holds is kept and used by the checks
                    // below.
                    Session["Almacen"] = dt.Rows[0]["Almacen"].ToString().Trim();
                }

                if (Session["Almacen"] == null) return;
                // int.Parse throws FormatException if the stored warehouse is not an integer.
                // Warehouses 1 and 4 produce no file.
                if (int.Parse(Session["Almacen"].ToString().Trim()) == 1 || int.Parse(Session["Almacen"].ToString().Trim()) == 4) return;

                // The output directory comes from the ID_Out_Origen parameter row; when the row is
                // missing, Directorio stays empty and the file path below begins with a bare
                // backslash.
                Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro with (nolock) where pag_parametro ='ID_Out_Origen'";
                dt = clsPersLorraVio.BuscaInfoTabla(oPers.Servidor, oPers.DataBase, Sentencia);
                if (dt.Rows.Count > 0)
                {
                    Directorio = dt.Rows[0]["pag_valor"].ToString().Trim();
                }

                // Each distinct (id_Incidencia, Lote) pair among the ticket's reserved serial/lot
                // stock yields one file. Lote is later matched against the entry order's
                // reference, or against reference@document.
                Sentencia = "  select  Distinct id_Incidencia , Lote " +
                            "  from Ordensalida o with (nolock) " +
                            "    Inner Join OrdenSalidaDetalle d with (nolock) On o.Id_OrdenSalida = d.Id_OrdenSalida " +
                            "    Inner Join OrdenSalidaDetalleApartado a with (nolock) On a.Id_OrdenSalidaDetalle = d.Id_OrdenSalidaDetalle " +
                            "    Inner Join ExistenciaSerielote esl with (nolock) On esl.Almacen = a.Almacen And esl.Producto = a.Producto And esl.Consecutivo = a.Consecutivo " +
                            "    Inner Join Producto p with (nolock) On p.Producto = d.producto " +
                            "    Where Id_IncidenciaOrdenDistribucion = " + ValorNumerico(txtTicket.Text);

                dt = clsPersLorraVio.BuscaInfoTabla(oPers.Servidor, oPers.DataBase, Sentencia);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow Datos in dt.Rows)
                    {
                        // Every file starts its record count at 1, independent of the files
                        // already written in this loop.
                        cuenta = 1;

                        do
                        {
                            // The name is two-digit day, month, year, hour, minute and second plus
                            // ".txt", for example "05" for day 5. So names are unique only to the
                            // second.
                            NombreB = DateTime.Now.Day.ToString().PadLeft(2, '0') +
                                DateTime.Now.Month.ToString().PadLeft(2, '0') +
                                DateTime.Now.Year.ToString().Substring(2, 2) +
                                DateTime.Now.Hour.ToString().PadLeft(2, '0') +
                                DateTime.Now.Minute.ToString().PadLeft(2, '0') +
                                DateTime.Now.Second.ToString().PadLeft(2, '0') + ".txt";
                            // The loop rebuilds the name until no file with it exists. A collision
                            // within the same second therefore busy-waits until the clock moves
                            // on, and two lots processed in the same second still get distinct
                            // files.
                            ArchivoACrear = Directorio.Trim() + "\\" + NombreB;
                        }
                        while (File.Exists(ArchivoACrear));
                       

                        // The writer below is created from this FileInfo, so the path chosen by
                        // the loop above is the one written.
                        ArchivoInstrucciones = new System.IO.FileInfo(ArchivoACrear);
                        if (ArchivoInstrucciones.Exists)
                        {
                            ArchivoACrear = Directorio.Trim() + "\\" +
                                DateTime.Now.Day.ToString().PadLeft(2, '0') +
                                DateTime.Now.Month.ToString().PadRight(2, '0') +
                                DateTime.Now.Year.ToString().Substring(2, 2) +
                                DateTime.Now.Hour.ToString().PadLeft(2, '0') +
                                DateTime.Now.Minute.ToString().PadLeft(2, '0') +
                                DateTime.Now.Second.ToString().PadLeft(2, '0') + ".txt";

                        }
                        // The file is created before any query runs. When the distribution-order
                        // query returns no row, an empty file is left behind. Disposing the writer
                        // when the block ends closes the file even if a query or write throws.
                        using (StreamWriter Archivo = ArchivoInstrucciones.CreateText())
                        {
                            //Encabezado de la Factura
                            Sentencia = "select RTrim(oen_documento) Factura,isnull(Oen_FechaFactura,'') FechaFactura,convert(datetime,getdate(),14) hoy," +
                                        "RTrim(oen_referencia) PO,rtrim(Oen_SalesOrdeNumber) Oen_SalesOrdeNumber,Replace(cast(Oen_ValorFactura as numeric(19,2)),'.','') Oen_ValorFactura, " +
                                        " (select Replace(rtrim(Cast(isnull(Sum(Oed_Peso),0) as Char(12))),'.','') PesoTotal " +
                                            "from ordenentradadetalle with (nolock) where id_ordenentrada = o.id_ordenentrada) PesoTotal,Substring(Oen_Observaciones,1,20) Oen_Observaciones, " +
                                        " m.Mon_Clave, SubString(pv.RazonSocial,1,56) Proveedor,inct_Descripcion incoterm,Entradapt,añoept,mf.Mon_Clave MonFlete " +
                                        " from ordenentrada o  with (nolock)  " +
                                        "  Left Outer Join Fh_Gestion..Fh_Moneda M with (nolock) On M.Id_moneda = o.Oen_moneda   " +
                                        "  Left Outer Join Cliente pv with (nolock) On pv.Cliente = o.Id_Proveedor   " +
                                        "  Left Outer Join Fh_Gestion..Fh_incoterm co with (nolock) On co.ID_TerminoComerNeg = o.Oen_Incoterm " +
                                        "  Left Outer Join Entrada e with (nolock) On e.Id_Incidencia = o.Id_Incidencia   " +
                                        "  Left Outer Join Fh_Gestion..Fh_Moneda Mf with (nolock) On Mf.Id_moneda = o.Id_DivisaFlete " + 
                                        " where oen_referencia = '" + Datos["Lote"].ToString().Trim().Replace("'", "''") + "' or (rtrim(oen_referencia)+'@'+rtrim(oen_documento)= '" +
                                        Datos["Lote"].ToString().Trim().Replace("'", "''") + "')";
                            // Entry-order header for the lot, matched on oen_referencia alone or
                            // on reference@document. Amounts are cast to two decimals with the
                            // point removed, so 1234.5 becomes "123450". The supplier name is cut
                            // to 56 characters in SQL so it fits the IV10I field.
                            dtOE = clsPersLorraVio.BuscaInfoTabla(oPers.Servidor, oPers.DataBase, Sentencia);
                            //Agrega Sección de la orden de distribución 

                            Sentencia = "select    convert(datetime,getdate(),14) hoy,dig.Odi_Guia Guia,u.Descripcion1,Cl.razonSocial Embarcado," +
                                        "Rtrim(l.Calle)+'/'+RTrim(l.Colonia) DirEmbarcado,    l.ciudad CiudadEmbarcado,pd.Pa_Clave PaisEmbarcado,Car_Descripcion Carrier, odi_pedido " +
                                        "  from Ordensalida o with (nolock)   " +
                                        "    Left Outer Join Fhl..OrdenDistribucion dig with (nolock) On dig.Id_OrdenDistribucion = o.Id_incidenciaOrdenDistribucion   " +
                                        "    Left Outer Join Fhl..Unidad u with (nolock) On u.Id_unidad = dig.Id_unidadMedida " +
                                        "	Left Outer Join Cliente cl with (nolock) On cl.Cliente = dig.Id_ClienteDestino " +
                                        "	Left Outer Join EntregaLugar l with (nolock) On l.Cliente = dig.Id_ClienteDestino and l.EntregaLugar = dig.Id_EntregaLugarDestino " +
                                        "	Left Outer Join Fh_Gestion..Fh_Pais pd with (nolock) On pd.Id_Pais = l.Pais " +
                                        "	Left Outer Join Fhl..Carrier ca with (nolock) On ca.Id_Carrier = dig.Id_Carrier  " +
                                        "where o.id_incidencia = " + Datos["id_Incidencia"].ToString().Trim(); 

                            // Shipping data for the incidence: guide, unit description, consignee
                            // name, street/colony, city, country code and carrier. The header and
                            // product records are written only when this returns a row.
                            dtPR = clsPersLorraVio.BuscaInfoTabla(oPers.Servidor, oPers.DataBase, Sentencia);
                            // IV001 holds the invoice number left-aligned in 20 columns, then the
                            // invoice date reordered by Substring(8,2), (3,2) and (0,2). For date
                            // text shaped dd/MM/yyyy this gives yyMMdd. It is followed by the
                            // generation time as yyMMddHH:mm:ss and the trailing "  S". The
                            // Substring calls throw if the date text is shorter than ten
                            // characters.
                            if (dtPR.Rows.Count > 0)
                            {

                                //IV001 Sección 1 sección fija 
                                Archivo.WriteLine("IV001" + dtOE.Rows[0]["Factura"].ToString().PadRight(20, ' ') +
                                    dtOE.Rows[0]["FechaFactura"].ToString().Substring(8, 2) +
                                    dtOE.Rows[0]["FechaFactura"].ToString().Substring(3, 2) +
                                    dtOE.Rows[0]["FechaFactura"].ToString().Substring(0, 2) +
                                    DateTime.Now.Year.ToString().Substring(2, 2) +   // Fecha y Hora en que se genera el archivo 
                                    DateTime.Now.Month.ToString().PadLeft(2, '0') +
                                    DateTime.Now.Day.ToString().PadLeft(2, '0') +
                                    DateTime.Now.Hour.ToString().PadLeft(2, '0') + ":" +
                                    DateTime.Now.Minute.ToString().PadLeft(2, '0') + ":" +
                                    DateTime.Now.Second.ToString().PadLeft(2, '0') + "  S"
                                    );

                                // Incremented once after each record, so the trailer can report
                                // how many lines the file holds.
                                cuenta = cuenta + 1;  // cuenta el numero de registros que se agregan



                                //IV002 Sección 3 Datos de la factura
                                Archivo.WriteLine("IV002" + dtOE.Rows[0]["PO"].ToString().PadRight(20, ' ') + // PO ok
                                strVacio.ToString().PadLeft(6, ' ') + // Oen_PO ok   
                                strVacio.ToString().PadLeft(20, ' ') + // OEn_PedidoFlete// Codigo GUid de la factura
                                dtPR.Rows[0]["Guia"].ToString().PadLeft(20, ' ') +
                                dtOE.Rows[0]["Oen_SalesOrdeNumber"].ToString().PadRight(20, ' ')// SalesOrderNumber
                                );

                                // IV002 carries the PO left-aligned in 20 columns, 26 blank
                                // columns, the guide right-aligned in 20 columns and the sales
                                // order number left-aligned in 20 columns.
                                cuenta = cuenta + 1;

                                /*IV003 Sección 4*/

                                Archivo.WriteLine("IV003" + dtOE.Rows[0]["Oen_ValorFactura"].ToString().PadLeft(14, ' ') + // Valor de la factura
                                dtOE.Rows[0]["PesoTotal"].ToString().PadLeft(12, ' ') +  //Peso Total de la Factura
                                dtOE.Rows[0]["Oen_Observaciones"].ToString().PadRight(20, ' ') + // Observaciones
                                strVacio.ToString().PadLeft(20, ' ') +// Motivo de la Salida
                                dtOE.Rows[0]["Mon_Clave"].ToString().PadRight(3, ' ')
                                );

                                // Flete de la Factura
                                Archivo.WriteLine("IV003" +
                                strVacio.ToString().PadLeft(14, ' ') + // Valor total del Flete 
                                strVacio.ToString().PadLeft(12, ' ') +
                                strVacio.ToString().PadRight(20, ' ') +
                                strVacio.ToString().PadLeft(20, ' ')+
                                 strVacio.ToString().PadRight(3, ' ')
                                );
                                MedTransp = dtOE.Rows[0]["Mon_Clave"].ToString().PadRight(3, ' ');

                                // The first IV003 record holds the invoice value (14), total
                                // weight (12), observations (20), a blank reason (20) and the
                                // currency code (3). The second repeats the same widths entirely
                                // blank for freight.
                                cuenta = cuenta + 1;

                                /*IV004 Sección 5*/
                                MedTransp = "Terrestre";
                                // IV004 fills only the unit description and the fixed transport
                                // mode "Terrestre", both right-aligned in 20 columns. The weight,
                                // insurance and cargo-type fields are blank.
                                Archivo.WriteLine("IV004" + strVacio.ToString().PadLeft(12, ' ') + // peso bruto /
                                strVacio.ToString().PadLeft(12, ' ') + // oed_pesoneto /
                                dtPR.Rows[0]["Descripcion1"].ToString().PadLeft(20, ' ') + // tipo de bulto o Unidad //
                                MedTransp.ToString().PadLeft(20,' ') + // MEDIO TRANSPORTE //
                                strVacio.ToString().PadLeft(20, ' ') +  // Tipo de Seguros 
                                strVacio.ToString().PadLeft(15, ' ')    // tipo de Carga 
                                );

                                cuenta = cuenta + 1;

                                /*IV005 Sección 6*/
                                Archivo.WriteLine("IV005" +
                                strVacio.ToString().PadLeft(40,' ') + 
                                strVacio.ToString().PadLeft(3, ' ')
                                );

                                // IV005 is a fixed 43-column blank record.
                                cuenta = cuenta + 1;

                                
                                // IV10I/S/B are right-aligned 56-column party names: supplier,
                                // consignee, and a fixed literal for the third. PadLeft never
                                // truncates, so a value longer than 56 characters widens its line.
                                Archivo.WriteLine("IV10I" +
                                dtOE.Rows[0]["Proveedor"].ToString().PadLeft(56, ' ') 
                                );

                                 cuenta = cuenta + 1;

                                Archivo.WriteLine("IV10S" +
                                dtPR.Rows[0]["Embarcado"].ToString().PadLeft(56, ' ') 
                                );

                                cuenta = cuenta + 1;

                                MedTransp = "Compañía Ejemplo S.A. de C.V.";
                                Archivo.WriteLine("IV10B" +
                                MedTransp.ToString().PadLeft(56, ' ') 
                                );

                                // IV11I/S/B are written as three 56-column blank records.
                                cuenta = cuenta + 1;
                                /*IV011 Sección 7*/

                                Archivo.WriteLine("IV11I" +
                                strVacio.ToString().PadLeft(56, ' ')
                               );

                                cuenta = cuenta + 1;

                                Archivo.WriteLine("IV11S" +
                                strVacio.ToString().PadLeft(56, ' ')
                                );

                                cuenta = cuenta + 1;

                                Archivo.WriteLine("IV11B" +
                                strVacio.ToString().PadLeft(56, ' ')
                                );

                                cuenta = cuenta + 1;
                                /*IV012 Sección 8*/
                                MedTransp = "Calle Ejemplo No 100 Int 1 Col Centro";
                                        // IV12I and IV12B use fixed address literals, while IV12S
                                        // uses the consignee's street/colony from dtPR. All three
                                        // are right-aligned in 56 columns.
                                        Archivo.WriteLine("IV12I" +
                                MedTransp.ToString().PadLeft(56, ' ')
                                );

                                cuenta = cuenta + 1;

                                Archivo.WriteLine("IV12S" + 
                                dtPR.Rows[0]["DirEmbarcado"].ToString().PadLeft(56,' ')
                                );

                                cuenta = cuenta + 1;

                                MedTransp = "Avenida Muestra # 200 piso 2 Col. Centro C.P. 00000";
                                Archivo.WriteLine("IV12B" +
                                MedTransp.ToString().PadLeft(56, ' ')
                                );

                                cuenta = cuenta + 1;

                                /*IV013 Sección 9*/
                                MedTransp = "México";
                                // IV13I/S/B carry city or country names in 56 columns; only the S
                                // record comes from the consignee's delivery place.
                                Archivo.WriteLine("IV13I" +
                                MedTransp.ToString().PadLeft(56, ' ')
                                );

                                cuenta = cuenta + 1;

                                Archivo.WriteLine("IV13S" +
                                dtPR.Rows[0]["CiudadEmbarcado"].ToString().PadLeft(56,' ')
                                );

                                cuenta = cuenta + 1;

                                MedTransp = "México";
                                Archivo.WriteLine("IV13B" +
                                MedTransp.ToString().PadLeft(56, ' ')
                                );

                                cuenta = cuenta + 1;
                                /*IV014 Sección 10*/

                                MedTransp = "MEX";
                                // IV14I/S/B are three-column country codes; the S code is the
                                // consignee's country key, the other two are fixed.
                                Archivo.WriteLine("IV14I" +
                                MedTransp.ToString().PadLeft(3, ' ')
                                );

                                cuenta = cuenta + 1;

                                Archivo.WriteLine("IV14S" +
                                dtPR.Rows[0]["PaisEmbarcado"].ToString().PadLeft(3, ' ')
                                );

                                cuenta = cuenta + 1;

                                MedTransp = "MEX";

                                Archivo.WriteLine("IV14B" +
                                 MedTransp.ToString().PadLeft(3, ' ')
                                );

                                // IV015 packs the incoterm description (3), the consignee country
                                // (3) and the carrier (10), all right-aligned without truncation.
                                cuenta = cuenta + 1;

                                /*IV015 Sección 11*/
                                Archivo.WriteLine("IV015" +
                                dtOE.Rows[0]["incoterm"].ToString().PadLeft(3, ' ') +
                                dtPR.Rows[0]["PaisEmbarcado"].ToString().PadLeft(3, ' ') +
                                dtPR.Rows[0]["Carrier"].ToString().PadLeft(10, ' ')
                               
                                
                                );

                                // Reaching here, 22 lines have been written and cuenta is 22,
                                // since it started at 1 and the two IV003 lines share one
                                // increment. The query returns one row per reserved serial/lot, so
                                // a product can appear several times. Line cost, weight and
                                // freight are unit value times quantity, with the decimal point
                                // removed.
                                cuenta = cuenta + 1;
                                //Sección de Productos
                                Sentencia = "select    p.ClaveProducto,m.Descripcion Marca,  "+
                                        "	Replace(cast(Isnull(esl.Costo,0) * Isnull(Oda_Cantidad,0) as numeric(19,2)),'.','') CostoPartida,    Replace(cast(Isnull(oda_Cantidad,0) as numeric(19,2)),'.','') Cantidad,    "+
                                        "    Replace(cast(Isnull(esl.Costo,0) as numeric(19,2)),'.','') CostoU,     Replace(cast(esl.Peso as numeric(19,2)),'.','') Oed_Peso,    "+
                                        "    Replace(cast(Isnull(esl.Peso,0) * Isnull(oda_Cantidad,0) as numeric(19,2)),'.','') PesoPartida,  "+
                                        "	Replace(cast(isnull(CostoFleteunitario,0)  * Isnull(Oda_Cantidad,0) as numeric(19,2)),'.','')  "+
                                        "  FletePartida,  	Serie oed_serie,p.Producto   "+
                                        " from Ordensalida o with (nolock)  "+
                                        "	Inner Join OrdenSalidaDetalle d with (nolock) On o.Id_OrdenSalida = d.Id_OrdenSalida  "+
                                        "	Inner Join OrdenSalidaDetalleApartado a with (nolock) On a.Id_OrdenSalidaDetalle = d.Id_OrdenSalidaDetalle  "+
                                        "	Inner Join ExistenciaSerielote esl with (nolock) On esl.Almacen = a.Almacen And esl.Producto = a.Producto And esl.Consecutivo = a.Consecutivo  "+
                                        "	Inner Join Producto p with (nolock) On p.Producto = d.producto "+
                                        "	Left outer Join Marca m with (nolock) On m.Marca = p.Marca "+
                                        "Where Id_Incidencia = " + Datos["id_Incidencia"].ToString().Trim();

                                //Productos
                                dtPR = clsPersLorraVio.BuscaInfoTabla(oPers.Servidor, oPers.DataBase, Sentencia);

                                // With no product rows, neither product records nor the IV099
                                // trailer is written, leaving a header-only file.
                                if (dtPR.Rows.Count>0)
                                {
                                    foreach (DataRow rowProducto in dtPR.Rows)
                                    {
                                        /* IV020 sección 12 productos*/
                                        Sentencia = "select top 1 id_Unidad,oed_SecuenciaFactura, Modelo " +
                                            "  from ordenentrada o with (nolock)   " +
                                            "    Inner Join OrdenEntradaDetalle ed with (nolock) On ed.Id_OrdenEntrada = o.Id_OrdenEntrada   " +
                                            "    Inner Join Entrada e with (nolock) On e.Id_Incidencia = o.Id_Incidencia " +
                                            "	Inner Join Producto p with (nolock) On p.Producto = ed.producto where (oen_referencia = '" + Datos["Lote"].ToString().Trim().Replace("'", "''") + 
                                            "' or (rtrim(oen_referencia)+'@'+rtrim(oen_documento)= '" + Datos["Lote"].ToString().Trim().Replace("'", "''") + "')) and ed.Producto = " + rowProducto["Producto"].ToString();
                                        // For each product row, the first matching entry-order
                                        // detail line for the same lot and product supplies the
                                        // unit id, invoice sequence and model used below.
                                        dtPa = clsPersLorraVio.BuscaInfoTabla(oPers.Servidor, oPers.DataBase, Sentencia);


                                        // IV020 has the invoice sequence right-aligned in four
                                        // columns followed by three blanks.
                                        Archivo.WriteLine("IV020" + dtPa.Rows[0]["Oed_SecuenciaFactura"].ToString().PadLeft(4, ' ') +
                                                           strVacio.ToString().PadLeft(3, ' ')
                                         );
                                        cuenta = cuenta + 1;

                                        // IV021 has the product key (20), brand (30) and model
                                        // (30), all right-aligned.
                                        Archivo.WriteLine("IV021" + rowProducto["ClaveProducto"].ToString().PadLeft(20, ' ') +
                                                           rowProducto["Marca"].ToString().PadLeft(30, ' ') +
                                                           dtPa.Rows[0]["Modelo"].ToString().PadLeft(30, ' ')                                                            
                                        );
                                        cuenta = cuenta + 1;

                                        /*IV022 sección 13 importaciones*/

                                        Archivo.WriteLine("IV022" + strVacio.ToString().PadLeft(80, ' ') +
                                         strVacio.ToString().PadLeft(3, ' '));

                                        // IV022 is an 83-column blank import record. The following
                                        // IV023 carries the freight currency, line cost, unit id
                                        // zero-padded to two digits (7 becomes "07"), quantity, a
                                        // 10-column blank, unit cost, unit weight, line weight,
                                        // line freight and a 12-column blank.
                                        cuenta = cuenta + 1;

                                        /*IV023 sección 14 valores monetarios*/
                                        Archivo.WriteLine("IV023" + dtOE.Rows[0]["MonFlete"].ToString().PadLeft(3, ' ') +
                                                             rowProducto["CostoPartida"].ToString().PadLeft(12, ' ') +
                                                          dtPa.Rows[0]["Id_Unidad"].ToString().PadLeft(2, '0') +
                                                           rowProducto["Cantidad"].ToString().PadLeft(12, ' ') +
                                                          strVacio.ToString().PadLeft(10, ' ') +
                                            rowProducto["CostoU"].ToString().PadLeft(12, ' ') +
                                            rowProducto["Oed_Peso"].ToString().PadLeft(12, ' ') +
                                            rowProducto["PesoPartida"].ToString().PadLeft(12, ' ') +
                                           rowProducto["FletePartida"].ToString().PadLeft(12, ' ') +
                                           strVacio.ToString().PadLeft(12, ' ')
                                        
                                        );

                                        cuenta = cuenta + 1;

                                        //IV027 Serie/Lote sección 15 Series
                                        MedTransp = "";
                                        // IV027 holds the serial right-aligned in 50 columns plus
                                        // three blanks; MedTransp is cleared so the last field is
                                        // all spaces.
                                        Archivo.WriteLine("IV027" + rowProducto["Oed_Serie"].ToString().PadLeft(50, ' ') +
                                            MedTransp.ToString().PadLeft(3, ' '));

                                        cuenta = cuenta + 1;

                                    }
                                    // The extra increment counts the trailer itself. With two
                                    // product rows: 22 + 2×5 + 1 = 33, matching the 33 lines
                                    // written.
                                    cuenta = cuenta + 1;
                                    //Fin del Archivo
                                    Archivo.WriteLine("IV099"+ cuenta.ToString().PadLeft(10,' '));
                                }

                            }

                            // Close flushes the buffered records to disk; the using block's
                            // disposal afterwards has nothing left to do.
                            Archivo.Close();
                        }
                    }

                }

        } // Fin del Procedimiento 
        /// <summary>
        /// Recomputes the delivery date when the procedure changes, but only while no tickets have
        /// been added to lstTicketsSeleccionados.
        /// </summary>
        protected void cmbProcedimiento_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lstTicketsSeleccionados.Items.Count == 0)
            {
                ValidaFechaEntrega();
            }
        }

        /// <summary>
        /// Checks in a fixed order: priority required, zone required, date required. The first
        /// failing rule shows its message and reveals imgGuarda. When none fails and the
        /// procedure's calculated-date flag is "1", the date and time are filled from
        /// TiempoMetrica. Nothing happens without a delivery place or when the procedure id matches
        /// no row.
        /// </summary>
        private void ValidaFechaEntrega()
        {
            if (txtLugarEntregaDestino.Text.Trim().Length == 0) return;

            DataSet ds = null;
            string sp = "select pro_ValidaPrioridad,pro_ValidaZona,pro_FechaEntregaCalculada  from fh_gestion..fh_procedimiento with (nolock) Where id_Procedimiento =" + ValorNumerico(cmbProcedimiento.SelectedValue);
            string Calcula = "";
            string fechaEntrega = "";
            string strFechaEntrega = "";

            oPers.Sentencia = sp;
            ds = oPers.BuscaInfo();

            if (ds.Tables[0].Rows.Count > 0) // Existe un procedimiento seleccionado
            {
                // The flags are compared as the strings "1" and "0". & on bools evaluates both
                // sides, which here are plain reads, so the result equals &&.
                if (ds.Tables[0].Rows[0]["pro_ValidaPrioridad"].ToString() == "1" & cmbPrioridad.SelectedValue.ToString().Trim() == "0")
                {
                    imgGuarda.Visible = true;
                    oPers.ShowMessage("Es necesario establecer la prioridad", this);
                }
                else if (ds.Tables[0].Rows[0]["pro_ValidaZona"].ToString() == "1" & txtZonaDestino.Text.Trim() == "")
                {
                    imgGuarda.Visible = true;
                    oPers.ShowMessage("El lugar de entrega no tiene establecida una zona", this);
                }
                else
                {
                    Calcula = ds.Tables[0].Rows[0]["pro_FechaEntregaCalculada"].ToString().Trim();

                    // dtpFechaEntrega is cast to TextBox, so the control must derive from TextBox
                    // or an InvalidCastException is thrown. A manual date is required only when
                    // the procedure does not calculate it.
                    if (ds.Tables[0].Rows[0]["pro_FechaEntregaCalculada"].ToString() == "0" & ((TextBox)dtpFechaEntrega).Text.ToString().Trim() == "") // Es necesario establecer fecha
                    {
                        imgGuarda.Visible = true;
                        oPers.ShowMessage("La fecha de entrega debe ser ingresada.", this);
                    }
                    else
                    {
                        // This parses the delivery date text when one has been entered.
                        if (((TextBox)dtpFechaEntrega).Text.Trim() != "")
                        {
                            // DateTime.Parse uses the current culture and throws FormatException
                            // on unparseable text. Hour and minute are not padded, so 9:05 yields
                            // "9:5".
                            strFechaEntrega = DateTime.Parse(((TextBox)dtpFechaEntrega).Text).Hour.ToString().Trim() + ":" + DateTime.Parse(((TextBox)dtpFechaEntrega).Text).Minute.ToString().Trim();
                            fechaEntrega = ((TextBox)dtpFechaEntrega).Text.ToString() + " " + strFechaEntrega;
                        }

                        if (Calcula == "1")
                        {

                            // The argument list is built as text: entity from the session, then
                            // procedure, priority, destination client and delivery place. Each id
                            // passes through ValorNumerico, so an empty field is sent as NULL.
                            sp = "select fh_gestion.dbo.TiempoMetrica (-1," + Session["Entidad"].ToString().Trim()
                            + "," + ValorNumerico(cmbProcedimiento.SelectedValue) + " ,"
                            + ValorNumerico(cmbPrioridad.SelectedValue) + ","
                            + ValorNumerico(txtIdClienteDestino.Text) + " ,"
                            + ValorNumerico(txtIdLugarEntregaDestino.Text) + " ,";

                            if (((TextBox)dtpFechaServicio).Text.Trim() != "")
                            {
                                // The start time is the service date as yyyyMMdd with the current
                                // time as HH:mm, quoted, for example day 7, month 3 at 14:05
                                // giving a "…0307 14:05" value. Without a service date, GETDATE()
                                // is used.
                                strFechaEntrega = DateTime.Parse(((TextBox)dtpFechaServicio).Text.Trim()).Year.ToString() +
                                    DateTime.Parse(((TextBox)dtpFechaServicio).Text.Trim()).Month.ToString().PadLeft(2, '0') +
                                    DateTime.Parse(((TextBox)dtpFechaServicio).Text.Trim()).Day.ToString().PadLeft(2, '0') + " " +
                                    DateTime.Now.Hour.ToString().PadLeft(2, '0') + ":" + DateTime.Now.Minute.ToString().PadLeft(2, '0');
                                sp = sp + "'" + strFechaEntrega + "',";
                            }
                            else
                                sp = sp + "Getdate(),";

                            sp = sp + "-1,1,0,1 ) as TiempoDeServicioMetrica";

                            oPers.Sentencia = sp;
                            ds = oPers.BuscaInfo();

                            if (ds.Tables[0].Rows.Count > 0)
                            {
                                // If the function returns no row, fechaEntrega keeps its earlier
                                // value: the entered date plus time, or empty text.
                                fechaEntrega = ds.Tables[0].Rows[0]["TiempoDeServicioMetrica"].ToString().Trim();
                            }


                            // The computed value is split into the date box (short date, current
                            // culture) and the appointment box as zero-padded HH:mm, so 8:30
                            // becomes "08:30". Both controls are then disabled so the calculated
                            // values are not edited by hand.
                            System.Globalization.CultureInfo provider = new System.Globalization.CultureInfo("fr-FR");
                            ((TextBox)dtpFechaEntrega).Text = DateTime.Parse(fechaEntrega).ToShortDateString();
                            txtHoraCita.Text = DateTime.Parse(fechaEntrega.ToString(provider)).Hour.ToString().PadLeft(2, '0')
                                + ":" + DateTime.Parse(fechaEntrega.ToString(provider)).Minute.ToString().PadLeft(2, '0');
                            ((WebControl)dtpFechaEntrega).Enabled = false;
                            txtHoraCita.Enabled = false;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Same rule as the procedure dropdown: recalculation runs only while no tickets are
        /// selected.
        /// </summary>
        protected void cmbPrioridad_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lstTicketsSeleccionados.Items.Count == 0)
            {
                ValidaFechaEntrega();
            }
        }

        /// <summary>
        /// Looks up the carrier assigned to the destination postal code. If the first match differs
        /// from the selected transport's text, it shows a recommendation only; the selection is not
        /// changed. No check runs for an empty postal code.
        /// </summary>
        private void validaC_P()
        {
            if (txtCPDestino.Text.Trim().Length > 0)
            {
                oPers.Sentencia = "select car_descripcion from fhl..codigopostal cp with (nolock)";

                oPers.Sentencia += " inner join fhl..carrier ca with (nolock) on cp.id_carrier = ca.id_carrier";

                oPers.Sentencia += " where cp.cod_cp=" + ValorNumerico(txtCPDestino.Text);

                DataSet ds;
                ds = oPers.BuscaInfo();

                if (ds.Tables[0].Rows.Count > 0)
                {
                    if (cboTransporte.SelectedItem.Text.Trim() != ds.Tables[0].Rows[0][0].ToString().Trim())
                    {
                        oPers.ShowMessage("Se recomienda que se envie por medio de " + ds.Tables[0].Rows[0][0].ToString().Trim(), this);
                    }
                }
            }
        }
        protected void imgAgregar_Click1(object sender, ImageClickEventArgs e)
        {

        }
        /// <summary>
        /// Valida que el ticket que se esta ingresando en la Orden de Distribucion pertenezca a la entidad del usuario
        /// </summary>
        /// <param name="Ticket">Recibe como parametro el numero de ticket que se desea validar</param>
        /// <returns>Retorna el numero de almacen que tiene asigando </returns>
        private string ValidaTicket(string Ticket)
        {
            // The database name is taken from Session["sBase"]. Exit orders with status 2 or 3 are
            // excluded. The first column of the first match (almacen) is returned, or an empty
            // string when the ticket has no qualifying order.
            oPers.Sentencia = "SELECT almacen,ID_INCIDENCIA FROM " + Session["sBase"].ToString().Trim() + "..Ordensalida with (nolock) WHERE (id_estatus!=2 and id_estatus!=3) and id_incidencia=" + ValorNumerico(Ticket);

            DataSet ds;
            ds =oPers.BuscaInfo();

            if (ds.Tables[0].Rows.Count > 0)
            {
                return  ds.Tables[0].Rows[0][0].ToString();
            }
            else
                return "";
         }
    }
}
