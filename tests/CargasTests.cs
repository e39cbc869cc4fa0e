/*
 * Covers the spreadsheet upload pages. Each test seeds its own catalogue rows under random or
 * unique keys and builds an .xls in memory with NPOI (Libro and the file builders below). It posts
 * the workbook through a page's file field with the Web helper. It then reads the log the page
 * answers with or writes under run/c:/tmp (Bitacora), and the rows left in the account's database
 * (Valores, Db). Many tests make a second upload with one bad row and check that nothing of that
 * file is stored, valid rows included. Tests on the default login go through Sube, while the
 * others log in as a user that Cuenta makes for their account.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace Tests;

/// <summary>The upload pages: each gets a small Excel file made here, uploaded through its FileUpload.</summary>
public class CargasTests
{
    /// <summary>
    /// The database that the tests on the default login seed and query.
    /// </summary>
    const string B = "FH_GALROLOR";



    /// <summary>An .xls with the rows given from row 1 (a null leaves the cell empty; numbers are written as numbers).</summary>
    static byte[] Libro(params object?[][] filas)
    {
        // HSSF writes the binary .xls format, whose sheets take at most 256 columns; the widest
        // row built here has 123.
        var libro = new HSSFWorkbook();
        var hoja = libro.CreateSheet("Hoja1");
        for (int r = 0; r < filas.Length; r++)
        {
            // Row index r is Excel row r + 1; an empty array still creates its row, which is how
            // tests leave blank rows above a header.
            var fila = hoja.CreateRow(r);
            for (int c = 0; c < filas[r].Length; c++)
                switch (filas[r][c])
                {
                    // A null creates no cell, so the page finds the cell missing rather than
                    // holding an empty string.
                    case null: break;
                    case string s: fila.CreateCell(c).SetCellValue(s); break;
                    // A date goes in as its OLE Automation serial number: a numeric cell with no
                    // date format applied.
                    case DateTime d: fila.CreateCell(c).SetCellValue(d.ToOADate()); break;
                    // Every other value is converted to double, so an int such as 2 becomes a
                    // numeric cell and a value that cannot convert throws; this case matches all
                    // that is left, so it has to come last.
                    case var n: fila.CreateCell(c).SetCellValue(Convert.ToDouble(n)); break;
                }
        }
        var ms = new MemoryStream();
        libro.Write(ms);
        return ms.ToArray();
    }

    /// <summary>Logs in, opens the page and uploads the file in its file field with the button given.</summary>
    static async Task<Web> Sube(string pagina, string campo, string archivo, byte[] libro, params (string, string)[] cambios)
    {
        var web = new Web();
        await web.Login();
        // The page is fetched before the post; cambios go with the file as extra form fields, such
        // as a page's button or a ticked checkbox.
        await web.Get(pagina);
        await web.PostFile(campo, archivo, libro, cambios);
        return web;
    }

    /// <summary>The log sheet that the page answered with.</summary>
    static ISheet Bitacora(Web web) => WorkbookFactory.Create(new MemoryStream(web.Bytes)).GetSheetAt(0);

    /// <summary>The sheet that the code wrote under c:\tmp\ (run/c:/tmp).</summary>
    static ISheet Bitacora(string archivo)
    {
        // Create reads the whole workbook into memory, so the sheet stays usable after the using
        // closes the file.
        using var fs = File.OpenRead(Path.Combine(B2BTests.Root, "run", "c:", "tmp", archivo));
        return WorkbookFactory.Create(fs).GetSheetAt(0);
    }

    /// <summary>
    /// Row and column are counted from 1 as in Excel and turned into NPOI's 0-based indices. A
    /// missing row or cell gives "", and a numeric cell gives its number as text, such as "6" or
    /// "-1" in the stock report.
    /// </summary>
    static string Celda(ISheet hoja, int fila, int col) => hoja.GetRow(fila - 1)?.GetCell(col - 1)?.ToString() ?? "";

    /// <summary>A warehouse with location A-01, a client and two products (keys clave-1 and clave-2, UPC clave1 and clave2)
    /// on keys far from the max + 1 that other tests take; all named after clave.</summary>
    static (int Almacen, string P1, string P2) Catalogo(string b, string clave)
    {
        // One random id from 3,000,000 to 8,999,999 serves as warehouse, client and first product,
        // and the second product takes the id plus one. For example, 4123456 gives products
        // 4123456 and 4123457. For a clave K, the keys are K-1 and K-2 and the UPCs K1 and K2, and
        // K is also the warehouse's description and the client's name.
        int almacen = Random.Shared.Next(3000000, 9000000), producto = almacen;
        Db.Execute(b, "insert into almacen (almacen, descripcion) values (@a, @d);" +
            "insert into localizacion (almacen, localizacion, descripcion) values (@a, 'A-01', 'A-01');" +
            "insert into cliente (cliente, numerocliente, razonsocial, tipocliente, status) values (@a, @a, @d, 5, 'ACTIVO');" +
            "insert into producto (producto, claveproducto, descripcion, upc, bserie) values (@a, @k1, 'Uno', @u1, 'N'), (@a+1, @k2, 'Dos', @u2, 'N')",
            ("@a", almacen), ("@d", clave), ("@k1", clave + "-1"), ("@k2", clave + "-2"), ("@u1", clave + "1"), ("@u2", clave + "2"));
        return (almacen, clave + "-1", clave + "-2");
    }

    /// <summary>
    /// Each row's values are joined with spaces and rows with |. DBNull prints as "", so a null
    /// column leaves a trailing space, as in "{p2} ". Decimals keep their column's scale, such as
    /// 5.00.
    /// </summary>
    static string Valores(string b, string sql, params (string, object)[] args) =>
        string.Join("|", Db.Table(b, sql, args).AsEnumerable().Select(r => string.Join(" ", r.ItemArray)));

    [Fact]
    public async Task ProductCatalogUploadChangesTheProducts()
    {
        var clave = Web.Unico("PC");
        var (_, p1, p2) = Catalogo(B, clave);
        // Serial flags are set on the first product so the check below can tell they survive the
        // upload.
        Db.Execute(B, "update producto set BSerie='S', SerieCliente='S' where ClaveProducto=@p", ("@p", p1));
        var archivo = clave + ".xls";
        // Row 1 is a header. Data rows carry warehouse, product key and description in columns 2
        // to 4, and maximum and minimum in columns 10 and 11 (10 and 2, then 20 and 4).
        var web = await Sube("FH_EntradaProductos_bk.aspx", "fuEntrada", archivo, Libro(
            new object?[] { "", "Almacen", "Producto", "Descripcion" },
            new object?[] { null, clave, p1, "Uno nuevo", null, null, null, null, null, 10, 2 },
            new object?[] { null, clave, p2, "Dos nuevo", null, null, null, null, null, 20, 4 }), ("imgGuarda!", ""));
        Assert.Equal("Producto correcto", Celda(Bitacora(web), 3, 1));
        Assert.Equal("Uno nuevo 10 2|Dos nuevo 20 4", Valores(B, "select Descripcion, Maximo, Minimo from producto where ClaveProducto like @c order by ClaveProducto", ("@c", clave + "%")));
        // The file brings no serial settings (column 13 and the customer's serial flag): the product keeps its own.
        Assert.Equal("S S", Valores(B, "select BSerie, SerieCliente from producto where ClaveProducto=@p", ("@p", p1)));
    }

    [Fact]
    public async Task ProductCatalogRowWithALetterInItsMaximumChangesNothing()
    {
        var clave = Web.Unico("PM");
        var (_, p1, p2) = Catalogo(B, clave);
        var archivo = clave + ".xls";
        var web = await Sube("FH_EntradaProductos_bk.aspx", "fuEntrada", archivo, Libro(
            new object?[] { "", "Almacen", "Producto", "Descripcion" },
            new object?[] { null, clave, p1, "Uno nuevo", null, null, null, null, null, 10, 2 },
            new object?[] { null, clave, p2, "Dos nuevo", null, null, null, null, null, "x", 4 }), ("imgGuarda!", ""));
        // The letter in the second row's maximum is reported with the message's leading space, and
        // the whole file is refused: the first row's valid change is not stored either.
        Assert.Equal(" Solo números en el campo maximo", Celda(Bitacora(web), 3, 1));
        Assert.Equal("Uno|Dos", Valores(B, "select Descripcion from producto where ClaveProducto like @c order by ClaveProducto", ("@c", clave + "%")));
    }

    [Fact]
    public async Task MinMaxUploadSetsTheProductsLimits()
    {
        var clave = Web.Unico("MM");
        var (_, p1, p2) = Catalogo(B, clave);
        var archivo = clave + ".xls";
        // Part, group, description, minimum and maximum, in that column order.
        var encabezado = new object?[] { "N° DE PARTE", "GRUPO", "DESCRIPCIÓN", "MÍNIMO", "MÁXIMO" };
        var web = await Sube("FH_CargaMaximoMinimo.aspx", "fuEntrada", archivo, Libro(encabezado,
            new object?[] { p1, "G", "Uno", 3, 30 }, new object?[] { p2, "G", "Dos", 4, 40 }), ("imgGuarda!", ""));
        // The log answers each data row in column 7; the leading space is part of the message.
        Assert.Equal(" Datos Guardados", Celda(Bitacora(web), 2, 7));
        Assert.Equal("3 30|4 40", Valores(B, "select Minimo, Maximo from producto where ClaveProducto like @c order by ClaveProducto", ("@c", clave + "%")));

        // A second file changes p1 and names a key not in the catalogue; p1 keeps 3 and 30, so the
        // file is stored whole or not at all.
        archivo = clave + "b.xls";
        web = await Sube("FH_CargaMaximoMinimo.aspx", "fuEntrada", archivo, Libro(encabezado,
            new object?[] { p1, "G", "Uno", 5, 50 }, new object?[] { clave + "-9", "G", "Nueve", 4, 40 }), ("imgGuarda!", ""));
        Assert.Equal(" Datos No Guardados", Celda(Bitacora(web), 3, 7));
        Assert.Equal("3 30", Valores(B, "select Minimo, Maximo from producto where ClaveProducto = @c", ("@c", p1)));
    }

    [Fact]
    public async Task CollectableProductsUploadMarksThePartsListedAsNotCollected()
    {
        var clave = Web.Unico("RC");
        var (_, p1, p2) = Catalogo(B, clave);
        var archivo = clave + ".xls";
        // One existing part and one key that is not in the catalogue, under the header Part.
        var web = await Sube("FH_CargaProductoRecolectable.aspx", "fuEntrada", archivo, Libro(
            new object?[] { "Part" }, new object?[] { p1 }, new object?[] { clave + "-9" }), ("imgGuarda!", ""));
        var log = Bitacora(web);
        Assert.Equal("Producto actualizado|No existe el producto", Celda(log, 2, 3) + "|" + Celda(log, 3, 3));
        // Only the listed part changes; p2, not in the file, keeps the value it was inserted with.
        Assert.Equal("NO RECOLECTABLE|RECOLECTABLE", Valores(B, "select SubCollection from producto where ClaveProducto like @c order by ClaveProducto", ("@c", clave + "%")));
    }

    [Fact]
    public async Task InboundFileMakesTheOrderWithEachLinesOwnExpiry()
    {
        var clave = Web.Unico("EQ");
        var (_, p1, p2) = Catalogo(B, clave);
        // A 15-column inbound line; the expiry goes in column 13, and p2's line leaves it out.
        object?[] Linea(string producto, string? caducidad) =>
            new object?[] { clave, "F" + clave, "OC1", producto, null, 2, null, "P1", "2026/12/01", null, "L1", null, caducidad, clave, "RECEPCION" };
        // Five empty rows put the header on row 6 and the lines from row 7. With cmbGenera 1 the
        // log reports inbound orders, and with 2 (outbound test below) outbound ones.
        await Sube("FH_CargaSalida.aspx", "fuEntrada", clave + ".xls", Libro(new object?[0], new object?[0], new object?[0], new object?[0], new object?[0],
            new object?[] { "PROVEEDOR ORIGEN", "FACTURA", "# OC", "CODIGO PRODUCTO", "DESCRIPCION", "CANTIDAD", "PRESENTACION ENVASE", "NUMERO DE PEDIMENTO",
                "FECHADO PEDIMENTO", "CANT.  ENVASES", "LOTE", "FECHA  MANUFACT", "FECHA  CADUCIDAD", "LOCALIDAD", "TIPO SERVICIO" },
            Linea(p1, "2027/01/31"), Linea(p2, null)), ("cmbGenera", "1"), ("imgGuarda!", ""));
        // Each detail keeps its own expiry: p2's is null and prints empty, not p1's date carried
        // down.
        Assert.Equal($"{p1} 2027-01-31|{p2} ", Valores(B, "select p.ClaveProducto, date_format(d.Oed_FCaducidad, '%Y-%m-%d') from importacioncab c " +
            "join ordenentrada o on o.ID_Incidencia = c.id_incidencia join ordenentradadetalle d on d.ID_OrdenEntrada = o.ID_OrdenEntrada " +
            "join producto p on p.producto = d.Producto where c.imp_Factura = @f order by 1", ("@f", "F" + clave)));
    }

    [Fact]
    public async Task ExtendedZoneUploadAddsAndChangesPostalCodes()
    {
        // A random nine-digit postal code and the two after it: 123456789 gives 123456790 for a
        // new code and 123456791 for a new code without IATA.
        var cp = Random.Shared.Next(100000000, 999999999).ToString();
        var nuevo = (long.Parse(cp) + 1).ToString();
        var sinIata = (long.Parse(cp) + 2).ToString();
        // Only cp exists beforehand, with IATA MEX and zeros; its id is the highest plus one.
        Db.Execute("FHL", "insert into codigopostal (id_cp, id_pais, id_carrier, cod_cp, cod_iata, cod_830, cod_compex) select ifnull(max(id_cp),0)+1, 142, 1, @c, 'MEX', 0, 0 from codigopostal", ("@c", cp));
        var archivo = "ZE" + cp + ".xls";
        var encabezado = new object?[] { "CP", "IATA", "830", "11", "14", "24", "2D" };
        // A title row, the header on row 2 and codes from row 3, written as numbers; the third row
        // leaves IATA empty.
        var web = await Sube("FH_CargaZonaExtendida.aspx", "fuEntrada", archivo, Libro(new object?[] { "Zona extendida" }, encabezado,
            new object?[] { double.Parse(cp), "MEX", 1, 2, 3, 4, 5 }, new object?[] { double.Parse(nuevo), "TIJ", 0, 0, 0, 0, 1 },
            new object?[] { double.Parse(sinIata), null, 0, 0, 0, 0, 1 }), ("imgGuarda!", ""));
        Assert.Equal("Se proceso el archivo " + archivo, web.Aviso);
        // cp is changed in place and keeps cod_compex 0, nuevo is added with 1, and sinIata is
        // added with a null IATA rather than TIJ from the row above.
        Assert.Equal($"{cp} MEX 1 2 3 4 5 0|{nuevo} TIJ 0 0 0 0 1 1|{sinIata} null 0 0 0 0 1 0", Valores("FHL", "select cod_cp, ifnull(cod_iata, 'null'), cod_830, cod_11, cod_14, cod_24, cod_2D, cod_compex from codigopostal where cod_cp in (@a, @b, @c) order by cod_cp", ("@a", cp), ("@b", nuevo), ("@c", sinIata)));

        // The same file name again: cp's values become 9, but nuevo's 830 is the letter x.
        web = await Sube("FH_CargaZonaExtendida.aspx", "fuEntrada", archivo, Libro(new object?[] { "Zona extendida" }, encabezado,
            new object?[] { double.Parse(cp), "MEX", 9, 9, 9, 9, 9 }, new object?[] { double.Parse(nuevo), "TIJ", "x", 0, 0, 0, 1 }), ("imgGuarda!", ""));
        Assert.Equal($"No se proceso el archivo {archivo} Valor numérico no válido: x", web.Aviso);
        // cp still has 830 equal to 1, so the valid first row was not stored; comparing through
        // ToString leaves the column's numeric type aside.
        Assert.Equal("1", Db.Scalar("FHL", "select cod_830 from codigopostal where cod_cp = @a", ("@a", cp)).ToString());
        // The reason is also written to LogCargaZonaExtendida.txt in 006_SylaLio/src under the
        // repository root.
        Assert.Contains("Valor numérico no válido: x", File.ReadAllText(Path.Combine(B2BTests.Root, "006_SylaLio", "src", "LogCargaZonaExtendida.txt")));
    }

    [Fact]
    public async Task CustomerStockFileIsComparedWithTheStock()
    {
        var clave = Web.Unico("IC");
        var (almacen, p1, p2) = Catalogo(B, clave);
        var archivo = clave + ".xls";
        // A title row, the header on row 2 and products from row 3: product in column 2, quantity
        // in column 4 and location in column 10.
        var web = await Sube("FH_Inventario_Cliente.aspx", "fuEntrada", archivo, Libro(new object?[] { "Inventario" }, new object?[] { "", "Producto", "", "Cantidad" },
            new object?[] { "", p1, "", 5, "", "", "", "", "", "A-01" }, new object?[] { "", p2, "", 7, "", "", "", "", "", "A-02" }), ("imgGuarda!", ""));
        Assert.Equal("Archivo procesado", web.Aviso);
        // The file is kept in FH_AVAYA's FH_Inventario_Cliente under its file name, with
        // quantities to two decimals.
        Assert.Equal($"{p1} 5.00 A-01|{p2} 7.00 A-02", Valores("FH_AVAYA", "select ClaveProducto, Cantidad, Ubicacion from FH_Inventario_Cliente where Archivo = @a order by ClaveProducto", ("@a", archivo)));
        // Stock of 6 for each product is added only after the upload, for the report to compare
        // with the file.
        Db.Execute(B, "insert into existencia (Almacen, Producto, Existencia) select @a, producto, 6 from producto where ClaveProducto like @c", ("@a", almacen), ("@c", clave + "%"));
        // A second post on the same page asks for the report, which comes back as a workbook.
        await web.Post(("imgReporte!", ""));
        var reporte = WorkbookFactory.Create(new MemoryStream(web.Bytes)).GetSheetAt(0);
        // LastRowNum is 0-based, so rows 1 to LastRowNum + 1 cover the sheet; columns 1, 3, 4 and
        // 5 give the key and three numbers.
        var filas = Enumerable.Range(1, reporte.LastRowNum + 1).Select(f => string.Join(" ", new[] { 1, 3, 4, 5 }.Select(c => Celda(reporte, f, c))));
        // Only this test's products: stock 6 against file 5 gives 1, and 6 against 7 gives -1.
        Assert.Equal($"{p1} 6 5 1|{p2} 6 7 -1", string.Join("|", filas.Where(f => f.StartsWith(clave))));
    }

    /// <summary>A row of FH_GALROLOR's opening-stock file: the columns the code reads, by number, from the values given.</summary>
    static object?[] Fila(params (int Col, object Valor)[] celdas)
    {
        // Fifty-four cells addressed from 1: (21, 5) puts 5 at index 20, and a column above 54
        // throws.
        var fila = new object?[54];
        foreach (var (col, valor) in celdas) fila[col - 1] = valor;
        return fila;
    }

    [Fact]
    public async Task OpeningStockUploadMakesAnInboundOrderAndPostsIt()
    {
        var clave = Web.Unico("EI");
        var (almacen, p1, p2) = Catalogo(B, clave);
        // A carrier whose description is clave, the value the rows carry in column 35.
        Db.Execute("FHL", "insert into carrier (Id_carrier, car_descripcion) values (@a, @d)", ("@a", almacen), ("@d", clave));
        // The upload takes the order of the highest ticket as its own: the next ticket goes above those of orders other tests made.
        Db.Execute("FH_GESTION", "insert into fh_incidencia (Id_Incidencia, Id_Estatus) select max(ID_Incidencia) + 1, 2 from FH_GALROLOR.ordenentrada " +
            "having max(ID_Incidencia) >= (select max(Id_Incidencia) from fh_incidencia)");
        // Header names at the columns the code reads; every other column is named Col plus its
        // number.
        var nombres = new Dictionary<int, string> { [10] = "Almacen", [11] = "Factura", [12] = "Documento", [14] = "Cliente", [18] = "SKU", [19] = "UPC",
            [21] = "Cantidad", [31] = "FechaEntrada", [35] = "Transporte", [36] = "Proceso" };
        var encabezado = Enumerable.Range(1, 54).Select(c => (object?)(nombres.TryGetValue(c, out var n) ? n : "Col" + c)).ToArray();
        (int, object)[] Cabecera(string upc, int cantidad) => new (int, object)[] { (10, clave), (11, "F" + clave), (12, "D" + clave), (14, clave),
            (18, "A-01"), (19, upc), (21, cantidad), (30, "Dolar"), (31, "2024/01/15"), (33, "Nacional"), (35, clave), (36, "RECEPCION"), (37, "EXW") };
        var archivo = clave + ".xls";
        // Two rows of one document with p1's and p2's UPCs. "on" is what a browser posts for a
        // ticked checkbox, and with it the stock rises as checked below.
        var web = await Sube("fh_EntradaInicial.aspx", "fuEntrada", archivo, Libro(encabezado, Fila(Cabecera(clave + "1", 5)), Fila(Cabecera(clave + "2", 7))),
            ("chkAfectaInventario", "on"), ("imgGuarda!", ""));
        var log = Bitacora(web);
        Assert.Equal("Procesado|Procesado", Celda(log, 2, 2) + "|" + Celda(log, 3, 2));
        Assert.Equal($"{p1} 5|{p2} 7", Valores(B, "select p.ClaveProducto, d.Oed_Cantidad from ordenentrada o join ordenentradadetalle d on d.ID_OrdenEntrada = o.ID_OrdenEntrada join producto p on p.producto = d.Producto where o.Oen_Documento = @d order by 1", ("@d", "D" + clave)));
        // Stock in the new warehouse, ordered by product id: 5 for p1, then 7 for p2.
        Assert.Equal("5|7", Valores(B, "select Existencia from existencia where Almacen = @a order by Producto", ("@a", almacen)));

        archivo = clave + "b.xls";
        // The same document again, without the checkbox and with a UPC that no product has.
        web = await Sube("fh_EntradaInicial.aspx", "fuEntrada", archivo, Libro(encabezado, Fila(Cabecera(clave + "1", 5)), Fila(Cabecera(clave + "9", 7))), ("imgGuarda!", ""));
        Assert.Equal($"El producto: {clave}9 no existe en catalogo", Celda(Bitacora(web), 3, 2));
        // Still one order for the document: the second file added none, not even for its valid
        // first row.
        Assert.Equal(1L, Convert.ToInt64(Db.Scalar(B, "select count(*) from ordenentrada where Oen_Documento = @d", ("@d", "D" + clave))));
    }

    [Fact]
    public async Task OpeningStockUploadOfAnotherAccountMakesEachDocumentInItsWarehouse()
    {
        const string b = "FH_TELBEDOR";
        var clave = Web.Unico("EG");
        var (almacen, p1, p2) = Catalogo(b, clave);
        // A second warehouse, id almacen + 1 and named B plus clave, with its own A-01 location.
        Db.Execute(b, "insert into almacen (almacen, descripcion) values (@a + 1, @d); insert into localizacion (almacen, localizacion, descripcion) values (@a + 1, 'A-01', 'A-01')",
            ("@a", almacen), ("@d", "B" + clave));
        Db.Execute("FHL", "insert into carrier (Id_carrier, car_descripcion) values (@a, @d)", ("@a", almacen), ("@d", clave));
        var nombres = new Dictionary<int, string> { [10] = "Almacen", [11] = "Factura", [12] = "Documento", [14] = "Cliente", [18] = "SKU", [19] = "UPC",
            [21] = "Cantidad", [31] = "FechaEntrada", [35] = "Transporte", [36] = "Proceso" };
        var encabezado = Enumerable.Range(1, 54).Select(c => (object?)(nombres.TryGetValue(c, out var n) ? n : "Col" + c)).ToArray();
        (int, object)[] Documento(string almacenes, string doc, string producto, int cantidad) => new (int, object)[] { (10, almacenes), (11, "F" + doc), (12, "D" + doc),
            (14, clave), (18, "A-01"), (19, producto), (21, cantidad), (30, "Dolar"), (31, "2024/01/15"), (33, "Nacional"), (35, clave), (36, "RECEPCION"), (37, "EXW") };
        var web = await Cuenta(b, 2658);
        await web.Get("fh_EntradaInicial.aspx");
        // One document goes to the warehouse named clave and one to the warehouse named B plus
        // clave.
        await web.PostFile("fuEntrada", clave + ".xls", Libro(encabezado, Fila(Documento(clave, clave + "A", p1, 5)), Fila(Documento("B" + clave, clave + "B", p2, 7))), ("imgGuarda!", ""));
        Assert.Equal("Procesado|Procesado", Celda(Bitacora(web), 2, 2) + "|" + Celda(Bitacora(web), 3, 2));
        // Each document sits in the warehouse its row named: almacen and almacen + 1.
        Assert.Equal($"D{clave}A {almacen}|D{clave}B {almacen + 1}", Valores(b, "select Oen_Documento, Almacen from ordenentrada where Oen_Documento like @d order by 1", ("@d", "D" + clave + "%")));

        // A document without its number is refused, and with it the whole file.
        await web.Get("fh_EntradaInicial.aspx");
        // The second row drops column 12, the document number, and puts Franquicia in column 13
        // instead.
        await web.PostFile("fuEntrada", clave + "b.xls", Libro(encabezado, Fila(Documento(clave, clave + "C", p1, 5)),
            Fila(Documento(clave, clave + "D", p2, 7).Where(c => c.Item1 != 12).Append((13, "Franquicia")).ToArray())), ("imgGuarda!", ""));
        Assert.Equal("Documento es un dato necesario", Celda(Bitacora(web), 3, 2));
        // The first row's document C is not stored either.
        Assert.Equal(0L, Convert.ToInt64(Db.Scalar(b, "select count(*) from ordenentrada where Oen_Documento = @d", ("@d", "D" + clave + "C"))));
    }

    /// <summary>A user of the customer's account (database b, entity e) that logs in straight to it.</summary>
    internal static async Task<Web> Cuenta(string b, int e)
    {
        Db.Execute("FH_GESTION", "insert ignore into fh_acceso (id_acceso, Acc_Servidor, Acc_Base, Acc_ClaveDocufy) values (@e, '127.0.0.1', @b, @b);" +
            "insert ignore into fh_persona (id_persona, id_acceso, Per_RazonSocial, per_estatus) values (@e, @e, @b, 1);" +
            "insert ignore into fh_persona (id_persona, Per_Nombre, Per_Alias, Per_Contrasena, per_estatus, per_FechaUltCambioPwd) values (@u, @b, @b, @b, 1, now());" +
            "insert ignore into fh_personaacceso (id_persona, id_acceso, id_entidad1) values (@u, @e, @e);" +
            "insert ignore into fh_personaroll (id_persona, id_roll, id_entidad, id_estatus) values (@u, 1, @e, 1)", ("@e", e), ("@b", b), ("@u", 120000 + e));
        var web = new Web();
        await web.Login(b, b);
        return web;
    }

    /// <summary>
    /// ArchivoPedidos writes the order in column 16 and the document in column 17, with an advisor
    /// code of C plus the document's last four characters: A-123456781 gives C6781. ArchivoCajas
    /// repeats that code so the boxes meet their orders.
    /// </summary>
    static readonly string[] Pedidos = { "ZON_TER_COL_CP", "Sector", "Código", "Asesora", "Nueva", "Ultima campaña clasificación", "Clasificación",
        "Doble chequeo", "Reubicada", "Fecha reubicación", "Cambio Dir", "Fecha cambio Dir", "Dirección", "Referencia Dirección", "Teléfonos", "Pedido",
        "Documentos", "Cantidad Docs.", "Total cajas + FC", "Total cajas", "Caja Tipo A", "Caja Tipo B", "Caja tipo mini B", "Interplast", "Caja tipo mini A",
        "Caja tipo C", "Cubicaje pedidos normales", "Total Unidades FC", "Referencia FC", "Descripción Referencia FC", "Cantidad FC" };

    /// <summary>An orders file: its column names on row 15, one row from 16 on per (document, order).</summary>
    static byte[] ArchivoPedidos(params (string Documento, object Pedido)[] filas) =>
        Libro(Enumerable.Range(1, 14).Select(_ => new object?[] { "" })
            .Append(Pedidos.Cast<object?>().ToArray())
            .Concat(filas.Select(f => new object?[] { "Z1", "S1", "C" + f.Documento[^4..], "Asesora " + f.Documento, null, null, null, null, null, null, null, null,
                "Calle 1", null, "5555", f.Pedido, f.Documento, 1, 2, null, null, null, null, null, null, null, 0.5 })).ToArray());

    [Fact]
    public async Task OrdersUploadKeepsEachDocumentAndItsBoxes()
    {
        const string b = "FH_DYCLASS";
        // An eight-digit folio; documents are A- plus the folio plus one digit.
        var folio = Random.Shared.Next(10000000, 99999999).ToString();
        var archivo = "PD" + folio + ".xls";
        var web = await Cuenta(b, 2695);
        await web.Get("FH_CargaPedidos.aspx");
        await web.PostFile("fuPedidos", archivo, ArchivoPedidos(("A-" + folio + "1", 11), ("A-" + folio + "2", 12)), ("cboTipoMovimiento", "1"), ("imgGuardar!", ""));
        // Row 16, the first data row, is answered in column 40.
        Assert.Equal("Procesado", Celda(Bitacora(web), 16, 40));
        // The invoice is the document without its A- prefix, the delivery the order number, and
        // the recipient the name written for the document.
        Assert.Equal($"{folio}1 11 Asesora A-{folio}1|{folio}2 12 Asesora A-{folio}2",
            Valores(b, "select imp_Factura, imp_Delivery, imp_Descripciondestinatario from importacioncab where imp_Archivo = @a order by 1", ("@a", archivo)));

        archivo = "PD" + folio + "b.xls";
        await web.Get("FH_CargaPedidos.aspx");
        // Row 17 carries the order x, which is not a whole number.
        await web.PostFile("fuPedidos", archivo, ArchivoPedidos(("A-" + folio + "3", 13), ("A-" + folio + "4", "x")), ("cboTipoMovimiento", "1"), ("imgGuardar!", ""));
        var log = Bitacora(web);
        Assert.Equal("NO PROCESADO, Porque el campo PEDIDO solo acepta valores Númericos(Enteros).", Celda(log, 17, 40));
        // Row 15, the header row, answers for the whole file, and nothing of it is stored, not
        // even row 16.
        Assert.Equal("NO SE PROCESO EL ARCHIVO, VERIFIQUE NUEVAMENTE EL ARCHIVO", Celda(log, 15, 40));
        Assert.Equal(0L, Convert.ToInt64(Db.Scalar(b, "select count(*) from importacioncab where imp_Archivo = @a", ("@a", archivo))));

        var (d1, d2) = ("A-" + folio + "5", "A-" + folio + "6");
        await web.Get("FH_CargaPedidos.aspx");
        // Orders and boxes files in one post, through the fuPedidos and fuCajas fields.
        await web.PostFiles(new[] { ("fuPedidos", "PD" + folio + "c.xls", ArchivoPedidos((d1, 15), (d2, 16))),
            ("fuCajas", "PC" + folio + ".xls", ArchivoCajas((d1, "K" + folio + "01", 2), (d2, "K" + folio + "02", 3))) }, ("cboTipoMovimiento", "1"), ("imgGuardar!", ""));
        Assert.Equal("Procesado", Celda(Bitacora(web), 3, 14));
        // Each box becomes a distribution line in FHL under its order: its lot ASN is the box's
        // barcode and its quantity the box's units.
        Assert.Equal($"15 K{folio}01 2|16 K{folio}02 3", Valores("FHL", "select o.Odi_Referencia, d.odi_LoteASN, d.odi_CantidadASN from ordendistribucion o " +
            "join ordendistribuciondetalle d on d.ID_OrdenDistribucion = o.Id_OrdenDistribucion where d.odi_LoteASN like @c order by 2", ("@c", "K" + folio + "%")));
    }

    [Fact]
    public async Task EDocumentUploadRegistersEachDocumentOnce()
    {
        const string b = "FH_AVAYA";
        var control = Web.Unico("ED");
        var web = await Cuenta(b, 2690);
        await web.Get("FH_CargaeDocument.aspx");
        var encabezado = new object?[] { "Control", "Nombre", "eDocument", "Documento" };
        // Two documents under one control number.
        await web.PostFile("fuPedidos", control + ".xls", Libro(encabezado, new object?[] { control, "Factura", "E1", "F-1.pdf" },
            new object?[] { control, "Pedimento", "E2", "P-1.pdf" }), ("imgGuardar!", ""));
        Assert.Equal("Archivo procesado", Celda(Bitacora(web), 5, 1));
        Assert.Equal("Factura E1 F-1.pdf|Pedimento E2 P-1.pdf", Valores(b, "select ed_Nombre, ed_eDocument, ed_Documento from FHL_Edocumento where ed_Control = @c order by 1", ("@c", control)));

        await web.Get("FH_CargaeDocument.aspx");
        // A Factura for the same control again: the log refuses it in column 5, with the file's
        // result on row 1 and the row's reason on row 2.
        await web.PostFile("fuPedidos", control + "b.xls", Libro(encabezado, new object?[] { control, "Factura", "E3", "F-2.pdf" }), ("imgGuardar!", ""));
        var log = Bitacora(web);
        Assert.Equal($"Archivo No procesado|El documento Factura del control {control} ya fue registrado", Celda(log, 1, 5) + "|" + Celda(log, 2, 5));
    }

    [Fact]
    public async Task ServiceOrdersUploadKeepsTheirCollectionStatus()
    {
        const string b = "FH_TELBEDOR";
        // A seven-digit ticket number that names both files and their logs.
        var ticket = Random.Shared.Next(1000000, 9999999).ToString();
        var web = await Cuenta(b, 2658);
        var encabezado = new object?[] { "Ticket", "OS", "TIPO DE SERVICIO", "CAC (SERÍA CON CLAVE)", "ESTATUS", "Incidencia por clave", "OPERADOR", "CONTACTO", "Fecha", "Notas" };
        await web.Get("FHL_CargaOSBright.aspx");
        // OS1 is collected with its incidence cell empty; OS2 is not collected and carries
        // incidence 20.
        await web.PostFile("fuEntrada", "OS" + ticket + ".xls", Libro(encabezado,
            new object?[] { ticket, "OS1", "Cambio", "CAC1", "RECOLECTADO", "", "Juan", "Ana", "2024/01/15" },
            new object?[] { ticket, "OS2", "Cambio", "CAC1", "NO RECOLECTADO", "20", "Juan", "Ana", "2024/01/15" }), ("imgGuarda!", ""));
        Assert.Equal("Datos Guardados", Celda(Bitacora("log_OS" + ticket + ".xls"), 3, 12));
        // OS1 is stored with incidence 16 though its cell was empty, and OS2 with the 20 it
        // carried.
        Assert.Equal("OS1 RECOLECTADO 16|OS2 NO RECOLECTADO 20", Valores(b, "select OS, Estatus, Id_Incidencia from osdetalle where Ticket = @t order by OS", ("@t", ticket)));

        await web.Get("FHL_CargaOSBright.aspx");
        // OS4 is not collected and has no incidence, which refuses the file; OS3, valid on its
        // own, is not stored either, so the count stays 2.
        await web.PostFile("fuEntrada", "OS" + ticket + "b.xls", Libro(encabezado,
            new object?[] { ticket, "OS3", "Cambio", "CAC1", "RECOLECTADO", "", "Juan", "Ana", "2024/01/15" },
            new object?[] { ticket, "OS4", "Cambio", "CAC1", "NO RECOLECTADO", "", "Juan", "Ana", "2024/01/15" }), ("imgGuarda!", ""));
        Assert.Equal("Es necesaria la incidencia", Celda(Bitacora("log_OS" + ticket + "b.xls"), 3, 12));
        Assert.Equal(2L, Convert.ToInt64(Db.Scalar(b, "select count(*) from osdetalle where Ticket = @t", ("@t", ticket))));
    }

    [Fact]
    public async Task AvayaDeliveryOrdersAndTheirSerialsAreKept()
    {
        const string b = "FH_AVAYA";
        // A random eight-digit delivery order, which every line and serial below carries.
        var dO = Random.Shared.Next(10000000, 99999999).ToString();
        // A pipe-separated line with a leading pipe: order, item, quantity 2, material,
        // description, client, destination, amount, sales order, reference, a day-first date and
        // filler fields.
        string Linea(string item, string material) =>
            $"|{dO}|{item}|2|{material}|Telefono IP|Cliente|Destino|150000.75|OV1|REF|15/01/2024|c12|c13|c14|c15|c16|c17|c18|c19|";
        // Six header lines come first and a line of dashes ends the data; lines are joined by line
        // feeds.
        var texto = string.Join("\n", Enumerable.Range(1, 6).Select(n => "Encabezado " + n)
            .Concat(new[] { Linea("10", "IP-1"), Linea("20", "IP-2"), "|" + new string('-', 40) }));
        var web = await Cuenta(b, 2690);
        await web.Get("FH_CargaPedidos.aspx");
        await web.PostFile("fuPedidos", "DO" + dO + ".txt", System.Text.Encoding.UTF8.GetBytes(texto), ("imgGuardar!", ""));
        Assert.Equal("Archivo procesado", web.Aviso);
        // The amount keeps four decimals, 150000.7500, and the day-first date is stored as
        // year-month-day.
        Assert.Equal("10 IP-1 2.0000 150000.7500 2024-01-15|20 IP-2 2.0000 150000.7500 2024-01-15", Valores(b, "select ido_Item, ido_Material, ido_Cantidad, ido_Importe, date_format(ido_Fecha, '%Y-%m-%d') from importaciondo where ido_DO = @d order by 1", ("@d", dO)));
        // A line whose amount is not a number refuses the file: it is rolled back and the page answers.
        await web.Get("FH_CargaPedidos.aspx");
        await web.PostFile("fuPedidos", "DO" + dO + "b.txt", System.Text.Encoding.UTF8.GetBytes(texto.Replace("150000.75", "x")), ("imgGuardar!", ""));
        Assert.DoesNotContain("Exception", web.Page);
        // Still the first file's two lines: none of the refused file's lines was added.
        Assert.Equal(2L, Convert.ToInt64(Db.Scalar(b, "select count(*) from importaciondo where ido_DO = @d", ("@d", dO))));

        // Six empty rows put this header on row 7, with serials from row 8.
        var encabezado = new object?[] { null, "Delivery Order", "Delivery Date", "Delivery Item", "Product", "Product Name", "Serial Number", "FUP",
            "Sales Order", "Sales Type", "Wholesaler", "Bussiness Partner", "End User", "Executive", "Customer PO", "SO Amount" };
        // The FUP defaults to F; passing null leaves the cell out.
        object?[] Serie(string d, string serie, string? fup = "F") => new object?[] { null, d, "2024/01/15", "10", "IP-1", "Telefono IP", serie, fup, "OV1", "V", "M", "S", "U", "E", "PO", "150" };
        byte[] Series(params object?[][] filas) => Libro(Enumerable.Range(1, 6).Select(_ => new object?[] { "" }).Append(encabezado).Concat(filas).ToArray());
        await web.Get("FH_CargaPedidos.aspx");
        await web.PostFile("fuCajas", "SE" + dO + ".xls", Series(Serie(dO, "S1" + dO), Serie(dO, "S2" + dO, null)), ("imgGuardar!", ""));
        // Row 9 is the second serial's, answered in column 17 of the log written as log_ plus the
        // file name.
        Assert.Equal("Correcto", Celda(Bitacora("log_SE" + dO + ".xls"), 9, 17));
        // The second serial leaves its FUP blank: it is kept blank, not the first serial's.
        Assert.Equal($"S1{dO} F|S2{dO} ", Valores(b, "select SerialNumber, FUP from importacionsaw where DeliveryOrder = @d order by 1", ("@d", dO)));

        await web.Get("FH_CargaPedidos.aspx");
        // The second serial belongs to another delivery order, which refuses the file; the count
        // stays 2, so S3 was not added.
        await web.PostFile("fuCajas", "SE" + dO + "b.xls", Series(Serie(dO, "S3" + dO), Serie("X" + dO, "S4" + dO)), ("imgGuardar!", ""));
        Assert.Equal("No se guardaron los Datos", Celda(Bitacora("log_SE" + dO + "b.xls"), 9, 17));
        Assert.Equal(2L, Convert.ToInt64(Db.Scalar(b, "select count(*) from importacionsaw where DeliveryOrder = @d", ("@d", dO))));
    }

    [Fact]
    public async Task RelabellingUploadKeepsEachProductsNewLabel()
    {
        var clave = Web.Unico("RE");
        var (_, p1, p2) = Catalogo(B, clave);
        var encabezado = new object?[] { "Referencia", "Cliente", "UPC_ReEtiquetado", "UPC", "Descripcion", "NoArticulo", "SKU_Validar", "Cantidad",
            "Almacen", "Moneda", "PUnitario", "Total", "OrdenDeCompra", "CantidadPedido" };
        // New label N plus the UPC, unit price 10 and a total of 10 times the quantity, 30 for 3.
        object?[] Fila(string upc, int cantidad) => new object?[] { clave, "Cliente", "N" + upc, upc, "Uno", "A1", "S1", cantidad, clave, "MXN", 10, 10 * cantidad, "OC1", cantidad };
        var web = await Sube("FH_ImportacionReEtiquetado.aspx", "fuEntrada", clave + ".xls", Libro(encabezado, Fila(clave + "1", 3), Fila(clave + "2", 4)), ("imgGuarda!", ""));
        // The first data row is answered Registrado in column 16.
        Assert.Equal("Registrado", Celda(Bitacora("log_" + clave + ".xls"), 2, 16));
        Assert.Equal($"N{clave}1 3.0000|N{clave}2 4.0000", Valores(B, "select Imr_UPC_ReEtiquetado, Imr_Cantidad from FHL_ImportacionReEtiquetado where Imr_Referencia = @r order by 1", ("@r", clave)));

        // The same reference with a UPC no product has; the log names it on the second data row.
        await Sube("FH_ImportacionReEtiquetado.aspx", "fuEntrada", clave + "b.xls", Libro(encabezado, Fila(clave + "1", 3), Fila(clave + "9", 4)), ("imgGuarda!", ""));
        Assert.Equal($"No existe el producto con UPC {clave}9", Celda(Bitacora("log_" + clave + "b.xls"), 3, 16));
        // Still the first file's two rows under the reference: neither row of the second file was
        // stored.
        Assert.Equal(2L, Convert.ToInt64(Db.Scalar(B, "select count(*) from FHL_ImportacionReEtiquetado where Imr_Referencia = @r", ("@r", clave))));
    }

    [Fact]
    public async Task LineItemsUploadGeneratesEachItem()
    {
        var clave = Web.Unico("LI");
        var (_, p1, p2) = Catalogo(B, clave);
        var encabezado = new object?[] { "PO", "Entrega", "Cliente", "Venta", "Item", "Material", "Descripcion", "Cantidad", "Proforma", "Factura", "Rastreo" };
        // The material is the product key; every other column is fixed.
        object?[] Fila(string material) => new object?[] { "PO" + clave, "E1", "Cliente", "V1", "10", material, "Uno", 2, "PF", "F1", "R1" };
        var web = await Sube("FH_ImportacionPartida.aspx", "fuEntrada", clave + ".xls", Libro(encabezado, Fila(p1), Fila(p2)), ("imgGuarda!", ""));
        var log = Bitacora(web);
        // Row 1 of column 14 gives the file's result, and row 3 the second line's.
        Assert.Equal("Se generaron las partidas|Partida generada", Celda(log, 1, 14) + "|" + Celda(log, 3, 14));
        Assert.Equal($"{p1} Partida generada|{p2} Partida generada", Valores(B, "select ImpPar_Material, ImpPar_EstatusConsumo from FHL_ImpPartidas where ImpPar_Archivo = @a order by 1", ("@a", clave + ".xls")));

        web = await Sube("FH_ImportacionPartida.aspx", "fuEntrada", clave + "b.xls", Libro(encabezado, Fila(p1), Fila(clave + "-9")), ("imgGuarda!", ""));
        log = Bitacora(web);
        Assert.Equal($"No se generaron las partidas|No existe el material {clave}-9", Celda(log, 1, 14) + "|" + Celda(log, 3, 14));
        // No line of the second file is kept, the valid p1 line included.
        Assert.Equal(0L, Convert.ToInt64(Db.Scalar(B, "select count(*) from FHL_ImpPartidas where ImpPar_Archivo = @a", ("@a", clave + "b.xls"))));
    }

    [Fact]
    public async Task CalranexOutboundFileIsKeptWhenItsTicketsExist()
    {
        const string b = "FH_CALRANEX";
        // Tickets from 50,000,000 up, with ticket and ticket + 1 both seeded open for entity 173.
        var ticket = Random.Shared.Next(50000000, 99999999);
        Db.Execute("FH_GESTION", "insert into fh_incidencia (Id_Incidencia, Id_Entidad, Id_Estatus) values (@t, 173, 1), (@t + 1, 173, 1)", ("@t", ticket));
        var encabezado = new object?[] { "Service Order", "Ticket", "Ship Date", "Tracking", "Weight" };
        var web = await Cuenta(b, 173);
        await web.Get("FH_CargaArchivoSalidasCalranex.aspx");
        // Ship dates as month-day-year text with a 12-hour time, and weights as numbers.
        await web.PostFile("fuEntrada", "SC" + ticket + ".xls", Libro(encabezado, new object?[] { "SO1", ticket, "01-15-2024 10:00:00 AM", "TRK1", 2.5 },
            new object?[] { "SO2", ticket + 1, "01-16-2024 11:30:00 AM", "TRK2", 3 }), ("imgGuarda!", ""));
        Assert.Equal("Datos procesados correctamente.", Celda(Bitacora(web), 1, 6));
        // Dates kept to the minute (10:00 and 11:30), and weights with four decimals, so 3 reads
        // 3.0000.
        Assert.Equal($"{ticket} 2024-01-15 10:00 TRK1 2.5000|{ticket + 1} 2024-01-16 11:30 TRK2 3.0000",
            Valores(b, "select Ticket, date_format(Ship_Date, '%Y-%m-%d %H:%i'), Tracking, Weight from FHL_Imp_ArchivoSalidasCalranex where Ars_NombreArchivo = @a order by Ticket", ("@a", "SC" + ticket + ".xls")));

        await web.Get("FH_CargaArchivoSalidasCalranex.aspx");
        await web.PostFile("fuEntrada", "SC" + ticket + "b.xls", Libro(encabezado, new object?[] { "SO3", ticket, "01-15-2024 10:00:00 AM", "TRK3", 1 },
            new object?[] { "SO4", ticket, "mañana", "TRK4", 1 }), ("imgGuarda!", ""));
        // The second data row's date is a word; the message counts row and column from 1 with the
        // header as row 1.
        Assert.Equal("Se esperaba un valor de tipo fecha en la fila 3, columna 3 'mañana'.", Celda(Bitacora(web), 3, 6));
        Assert.Equal(0L, Convert.ToInt64(Db.Scalar(b, "select count(*) from FHL_Imp_ArchivoSalidasCalranex where Ars_NombreArchivo = @a", ("@a", "SC" + ticket + "b.xls"))));
    }

    /// <summary>A row of an ASN file (123 columns): the SKU, its description and quantity, cost, price and invoice.</summary>
    static object?[] Asn(string sku, int cantidad, object? costo)
    {
        // Indices are 0-based: date at 0, name at 4, quantity at 6, description at 20, SKU at 23,
        // IT- plus the SKU at 30, cost at 93, 12 at 116 and 117, and the invoice at 119. A null
        // cost leaves that cell out.
        var fila = new object?[123];
        fila[0] = "2024/01/15"; fila[4] = "Producto " + sku; fila[6] = cantidad; fila[20] = "Equipo " + sku; fila[23] = sku; fila[30] = "IT-" + sku;
        fila[93] = costo; fila[116] = 12; fila[117] = 12; fila[119] = "FAC-1";
        return fila;
    }

    [Fact]
    public async Task AsnUploadAddsItsProductsAndMakesTheInboundOrder()
    {
        var clave = Web.Unico("AS");
        var (almacen, _, _) = Catalogo(B, clave);
        // Four empty rows and a header on row 5, so the two products are rows 6 and 7.
        byte[] Archivo(params object?[][] filas) => Libro(Enumerable.Range(1, 4).Select(_ => new object?[] { "" }).Append(new object?[] { "Métier code" }).Concat(filas).ToArray());
        var web = new Web();
        await web.Login();
        await web.Get("FH_CargaArchivoTaltedex.aspx");
        // Warehouse and client are posted with the same id, since Catalogo used one id for both.
        await web.PostFile("fuEntrada", clave + ".xls", Archivo(Asn(clave + "-3", 4, 10), Asn(clave + "-4", 6, 11)),
            ("cboAlmacen", almacen.ToString()), ("cboCliente", almacen.ToString()), ("txtReferencia", clave), ("imgGuarda!", ""));
        var log = Bitacora("log_" + clave + ".xls");
        // Column 126 answers: row 1 for the order, row 7 for the second product.
        Assert.Equal("Se Realizo la orden de entrada|Correcto", Celda(log, 1, 126) + "|" + Celda(log, 7, 126));
        // Neither SKU was in the catalogue: the upload made both, with the description from column
        // 21, and put their quantities in Oed_CantidadASN.
        Assert.Equal($"{clave}-3 Equipo {clave}-3 4|{clave}-4 Equipo {clave}-4 6", Valores(B, "select p.ClaveProducto, p.Descripcion, d.Oed_CantidadASN from ordenentrada o " +
            "join ordenentradadetalle d on d.ID_OrdenEntrada = o.ID_OrdenEntrada join producto p on p.producto = d.Producto where o.Oen_Referencia = @r and o.Almacen = @a order by 1", ("@r", clave), ("@a", almacen)));

        await web.Get("FH_CargaArchivoTaltedex.aspx");
        // The second product has no cost, which refuses the file.
        await web.PostFile("fuEntrada", clave + "b.xls", Archivo(Asn(clave + "-5", 4, 10), Asn(clave + "-6", 6, null)),
            ("cboAlmacen", almacen.ToString()), ("cboCliente", almacen.ToString()), ("txtReferencia", clave + "b"), ("imgGuarda!", ""));
        Assert.Equal("Es necesario el Costo", Celda(Bitacora("log_" + clave + "b.xls"), 7, 125));
        // Neither product is created, not even the one that has a cost.
        Assert.Equal(0L, Convert.ToInt64(Db.Scalar(B, "select count(*) from producto where ClaveProducto in (@a, @b)", ("@a", clave + "-5"), ("@b", clave + "-6"))));
    }

    [Fact]
    public async Task TrackingNumbersUploadSetsThemOnTheDistributionOrders()
    {
        var ticket = Random.Shared.Next(50000000, 99999999);
        // Two distribution orders of entity 2 under tickets ticket and ticket + 1, with no guide
        // yet.
        Db.Execute("FHL", "insert into ordendistribucion (Id_Incidencia, Id_Entidad) values (@t, 2), (@t + 1, 2)", ("@t", ticket));
        byte[] Archivo(params object?[][] filas) => Libro(Enumerable.Range(1, 15).Select(_ => new object?[] { "" })
            .Append(new object?[] { null, "Guia", "Referencia", null, "Peso" }).Concat(filas).ToArray());
        var archivo = "GU" + ticket + ".xls";
        // Fifteen empty rows and a header on row 16 put the data on rows 17 and 18: guide in
        // column 2, the ticket in column 3 and weight in column 5.
        var web = await Sube("FH_CargaGuias.aspx", "fuEntrada", archivo, Archivo(new object?[] { null, "G" + ticket, ticket, null, 2 },
            new object?[] { null, "G" + (ticket + 1), ticket + 1, null, 3 }), ("imgGuarda!", ""));
        // Row 18, the second data row, is answered in column 19.
        Assert.Equal("Correcto", Celda(Bitacora(web), 18, 19));
        Assert.Equal($"G{ticket} 2.00|G{ticket + 1} 3.00", Valores("FHL", "select Odi_Guia, odi_Peso from ordendistribucion where Id_Incidencia in (@t, @t + 1) order by Id_Incidencia", ("@t", ticket)));

        archivo = "GU" + ticket + "b.xls";
        // H1 is two characters, below the seven the page asks for; H plus an eight-digit ticket is
        // nine.
        web = await Sube("FH_CargaGuias.aspx", "fuEntrada", archivo, Archivo(new object?[] { null, "H" + ticket, ticket, null, 4 },
            new object?[] { null, "H1", ticket + 1, null, 5 }), ("imgGuarda!", ""));
        Assert.Equal("La guia no debe ser menor a 7 caracteres", Celda(Bitacora(web), 18, 19));
        // The first order still has its G guide: the valid first row was not stored.
        Assert.Equal($"G{ticket}", Db.Scalar("FHL", "select Odi_Guia from ordendistribucion where Id_Incidencia = @t", ("@t", ticket)));
    }

    [Fact]
    public async Task ManifestUploadPutsTheOrdersOfEachClientOnARoute()
    {
        var pedido = Random.Shared.Next(50000000, 99999999);
        // Orders pedido, pedido + 1 and pedido + 4 for entity 2695, each referenced by its own
        // number.
        Db.Execute("FHL", "insert into ordendistribucion (Id_Incidencia, Id_Entidad, Odi_Referencia) values (@t, 2695, @t), (@t + 1, 2695, @t + 1), (@t + 4, 2695, @t + 4)", ("@t", pedido));
        // Client in column 5, destination in column 6 and the order in column 16; the destination
        // can be passed as null.
        object?[] Fila(string cliente, object pedido, string? destino = "Toluca") => new object?[] { "Operador", "ABC-1", "M1", 1, cliente, destino, "Z1", "L1", "R1", "", "", "", "", "", "", pedido };
        byte[] Archivo(params object?[][] filas) => Libro(filas.Prepend(new object?[] { "Operador" }).ToArray());
        var web = await Cuenta("FH_DYCLASS", 2695);
        await web.Get("FH_CargaManifiesto.aspx");
        // Two orders of client C and one of client E, whose destination cell is empty.
        await web.PostFile("fuEntrada", "MA" + pedido + ".xls", Archivo(Fila("C" + pedido, pedido), Fila("C" + pedido, pedido + 1), Fila("E" + pedido, pedido + 4, null)), ("imgGuarda!", ""));
        Assert.Equal("Se genero el detalle", Celda(Bitacora("log_MA" + pedido + ".xls"), 3, 22));
        // The next client leaves its destination blank: its manifest has none, not the one above it.
        Assert.Equal("", Db.Scalar("FHL", "select ma_zonacliente from fh_manifiesto where ma_referencia = @c", ("@c", "E" + pedido)));
        // Client C's two orders share one manifest, numbered 1 and 2 in file order.
        Assert.Equal($"C{pedido} {pedido} 1|C{pedido} {pedido + 1} 2", Valores("FHL", "select m.ma_referencia, o.Odi_Referencia, d.consecutivo from fh_manifiestodetalle d " +
            "join fh_manifiesto m on m.id_manifiesto = d.id_Manifiesto join ordendistribucion o on o.Id_OrdenDistribucion = d.id_ordendistribucion " +
            "where o.Id_Incidencia in (@t, @t + 1) order by d.consecutivo", ("@t", pedido)));

        // Only pedido + 2 exists for the second file; pedido + 3 does not.
        Db.Execute("FHL", "insert into ordendistribucion (Id_Incidencia, Id_Entidad, Odi_Referencia) values (@t + 2, 2695, @t + 2)", ("@t", pedido));
        await web.Get("FH_CargaManifiesto.aspx");
        await web.PostFile("fuEntrada", "MA" + pedido + "b.xls", Archivo(Fila("D" + pedido, pedido + 2), Fila("D" + pedido, pedido + 3)), ("imgGuarda!", ""));
        Assert.Equal("No encontro el pedido", Celda(Bitacora("log_MA" + pedido + "b.xls"), 3, 22));
        // No manifest for client D: the row that did find its order was not kept either.
        Assert.Equal(0L, Convert.ToInt64(Db.Scalar("FHL", "select count(*) from fh_manifiesto where ma_referencia = @c", ("@c", "D" + pedido))));
    }

    [Fact]
    public async Task ImeiUploadMakesADistributionOrderForEachClient()
    {
        var clave = Web.Unico("IM");
        var (almacen, _, _) = Catalogo(B, clave);
        // A client group row for the id almacen, named clave, which the upload is then posted
        // with.
        Db.Execute(B, "insert into fh_clientegrupo values (@a, @d)", ("@a", almacen), ("@d", clave));
        // Folio F plus the IMEI, the IMEI in column 4 and the client in column 5.
        object?[] Fila(object cliente, string imei) => new object?[] { "F" + imei, "Marca", "Modelo", imei, cliente, "Punto" };
        var web = new Web();
        await web.Login();
        await web.Get("FH_CargaImeis.aspx");
        // The third phone has no IMEI: it keeps none, not the one above it.
        await web.PostFile("fuEntrada", clave + ".xls", Libro(new object?[] { "Folio" }, Fila(almacen, clave + "1"), Fila(almacen, clave + "2"),
            new object?[] { "F" + clave + "3", "Marca", "Modelo", null, almacen, "Punto" }),
            ("cmbClienteGrupo", almacen.ToString()), ("rbTipoIme", "0"), ("imgGuarda!", ""));
        // The ticket the upload opened, found through this file's import header.
        var ticket = Db.Scalar(B, "select id_incidencia from importacioncab where imp_Archivo = @a", ("@a", clave + ".xls"))!.ToString();
        Assert.Equal(ticket, Celda(Bitacora("log_" + clave + ".xls"), 3, 7));
        // The distribution order is for client almacen with 3 pieces. group_concat skips nulls, so
        // the leading comma shows that the third phone's IMEI was stored as an empty string, which
        // sorts first.
        Assert.Equal($"{almacen} 3 ,{clave}1,{clave}2", Valores("FHL", "select o.Id_ClienteDestino, o.Odi_Piezas, " +
            "(select group_concat(d.impdet_EAN13 order by 1) from FH_GALROLOR.importaciondet d join FH_GALROLOR.importacioncab c on c.Id_Importacion = d.id_Importacion where c.id_incidencia = o.Id_Incidencia) " +
            "from ordendistribucion o where o.Id_Incidencia = @t", ("@t", ticket)));

        await web.Get("FH_CargaImeis.aspx");
        // The second row's client, almacen + 1, is not in the group, which refuses the file.
        await web.PostFile("fuEntrada", clave + "b.xls", Libro(new object?[] { "Folio" }, Fila(almacen, clave + "3"), Fila(almacen + 1, clave + "4")),
            ("cmbClienteGrupo", almacen.ToString()), ("rbTipoIme", "0"), ("imgGuarda!", ""));
        Assert.Equal("No esta dado de alta el cliente", Celda(Bitacora("log_" + clave + "b.xls"), 3, 14));
        Assert.Equal(0L, Convert.ToInt64(Db.Scalar(B, "select count(*) from importacioncab where imp_Archivo = @a", ("@a", clave + "b.xls"))));
    }

    [Fact]
    public async Task CollectedImeisUploadNamesTheTicketOfEachRowInItsLog()
    {
        var clave = Web.Unico("IR");
        var (almacen, _, _) = Catalogo(B, clave);
        Db.Execute(B, "insert into fh_clientegrupo values (@a, @d)", ("@a", almacen), ("@d", clave));
        var web = new Web();
        await web.Login();
        await web.Get("FH_CargaImeis.aspx");
        // With rbTipoIme 2 the header sits in column 2 of row 1, and the row carries folio, client
        // and key in columns 2, 3 and 7.
        await web.PostFile("fuEntrada", clave + ".xls", Libro(new object?[] { null, "Folio Orden" },
            new object?[] { null, "F" + clave, almacen, "Punto", null, null, clave, "Marca", "Modelo" }),
            ("cmbClienteGrupo", almacen.ToString()), ("rbTipoIme", "2"), ("imgGuarda!", ""));
        var ticket = Db.Scalar(B, "select id_incidencia from importacioncab where imp_Archivo = @a", ("@a", clave + ".xls"))!.ToString();
        // Row 2 of the log names the ticket in column 15.
        Assert.Equal(ticket, Celda(Bitacora("log_" + clave + ".xls"), 2, 15));
    }

    /// <summary>
    /// A header and one row per box: the advisor code is ArchivoPedidos' C plus the document's last
    /// four characters, the box number is the barcode's last two, and TOTUNIDADES holds the units.
    /// For example, barcode B1234567801 gives box 01.
    /// </summary>
    static byte[] ArchivoCajas(params (string Documento, string Caja, int Unidades)[] cajas) =>
        Libro(cajas.Select(c => new object?[] { "2024/01/15", "F", "N", "C" + c.Documento[^4..], "Asesora " + c.Documento, c.Documento, "Z1", "S1",
                c.Caja[^2..], "A", c.Unidades, c.Caja })
            .Prepend(new object?[] { "FECHAFACTURACION", "TIPODOCUMENTO", "TIPODEORDEN", "CODIGOASESORA", "NOMBREASESORA", "DOCUMENTO", "ZONA", "SECCION",
                "NUMEROCAJA", "TIPODECAJA", "TOTUNIDADES", "CODIGOBARRAS" }).ToArray());

    [Fact]
    public async Task OrdersAndBoxesUploadMakesTheDistributionOrders()
    {
        const string b = "FH_DYCLASS";
        var folio = Random.Shared.Next(10000000, 99999999).ToString();
        var (d1, d2) = ("A-" + folio + "1", "A-" + folio + "2");
        var web = await Cuenta(b, 2695);
        await web.Get("FH_CargaArchivosPC.aspx");
        // Two boxes for the first document and one for the second.
        await web.PostFiles(new[] { ("fuPedidos", "PP" + folio + ".xls", ArchivoPedidos((d1, 11), (d2, 12))),
            ("fuCajas", "CJ" + folio + ".xls", ArchivoCajas((d1, "B" + folio + "01", 3), (d1, "B" + folio + "02", 4), (d2, "B" + folio + "03", 5))) },
            ("cboTipoMovimiento", "1"), ("imgGuardar!", ""));
        // A second post asks for the boxes' log, which the page answers.
        await web.Post(("BtnLogCajas!", ""));
        Assert.Equal("Procesado", Celda(Bitacora(web), 4, 14));
        // One distribution line per box, under the order of its document.
        Assert.Equal($"11 B{folio}01 3|11 B{folio}02 4|12 B{folio}03 5", Valores("FHL", "select o.Odi_Referencia, d.odi_LoteASN, d.odi_CantidadASN from ordendistribucion o " +
            "join ordendistribuciondetalle d on d.ID_OrdenDistribucion = o.Id_OrdenDistribucion where o.Id_Entidad = 2695 and d.odi_LoteASN like @c order by 2", ("@c", "B" + folio + "%")));

        await web.Get("FH_CargaArchivosPC.aspx");
        // The orders file has only document 3, while the boxes also name document 4.
        await web.PostFiles(new[] { ("fuPedidos", "PP" + folio + "b.xls", ArchivoPedidos(("A-" + folio + "3", 13))),
            ("fuCajas", "CJ" + folio + "b.xls", ArchivoCajas(("A-" + folio + "3", "B" + folio + "04", 3), ("A-" + folio + "4", "B" + folio + "05", 4))) },
            ("cboTipoMovimiento", "1"), ("imgGuardar!", ""));
        var log = Bitacora(web);
        // The message gives the document without A- and the advisor code from ArchivoCajas: for
        // folio 12345678 it is C plus 678 plus 4, C6784.
        Assert.Equal($"No existe el documento {folio}4 de la asesora C{folio[^3..]}4", Celda(log, 3, 14));
        Assert.Equal("NO SE PROCESO EL ARCHIVO, VERIFIQUE NUEVAMENTE EL ARCHIVO", Celda(log, 1, 15));
        // Nothing of the orders file is stored.
        Assert.Equal(0L, Convert.ToInt64(Db.Scalar(b, "select count(*) from importacioncab where imp_Archivo like @a", ("@a", "PP" + folio + "b%"))));
    }

    [Fact]
    public async Task InboundFileMakesTheInboundOrderOfEachInvoice()
    {
        var clave = Web.Unico("QE");
        var (almacen, p1, p2) = Catalogo(B, clave);
        var encabezado = new object?[] { "PROVEEDOR ORIGEN", "FACTURA", "# OC", "CODIGO PRODUCTO", "DESCRIPCION", "CANTIDAD", "PRESENTACION ENVASE",
            "NUMERO DE PEDIMENTO", "FECHADO PEDIMENTO", "CANT.  ENVASES", "LOTE", "FECHA  MANUFACT", "FECHA  CADUCIDAD", "LOCALIDAD", "TIPO SERVICIO" };
        // A 15-column line with invoice, product and quantity; LOCALIDAD is clave, the warehouse's
        // description.
        object?[] Fila(string factura, string producto, int cantidad) => new object?[] { clave, factura, "OC1", producto, "Uno", cantidad, "CAJA",
            "PED1", "2024/01/10", 1, "L1", "2024/01/01", "2025/01/01", clave, "RECEPCION" };
        // Five empty rows put the header on row 6 and the lines from row 7.
        byte[] Archivo(params object?[][] filas) => Libro(Enumerable.Range(1, 5).Select(_ => new object?[] { "" }).Append(encabezado).Concat(filas).ToArray());
        var web = await Sube("FH_CargaSalida.aspx", "fuEntrada", clave + ".xls", Archivo(Fila("F" + clave, p1, 3), Fila("F" + clave, p2, 4)),
            ("cmbGenera", "1"), ("imgGuarda!", ""));
        Assert.Equal("Se Generaron Orden de Entrada", Celda(Bitacora("log_" + clave + ".xls"), 3, 16));
        // The order goes to the warehouse named clave, referenced by the invoice, with each line's
        // lot L1 and PED1.
        Assert.Equal($"{almacen} {p1} 3 L1 PED1|{almacen} {p2} 4 L1 PED1", Valores(B, "select o.Almacen, p.ClaveProducto, d.Oed_Cantidad, d.Oed_Lote, d.Oed_Pedimento " +
            "from ordenentrada o join ordenentradadetalle d on d.ID_OrdenEntrada = o.ID_OrdenEntrada join producto p on p.producto = d.Producto where o.Oen_Referencia = @f order by 2", ("@f", "F" + clave)));

        await Sube("FH_CargaSalida.aspx", "fuEntrada", clave + "b.xls", Archivo(Fila("G" + clave, p1, 3), Fila("G" + clave, clave + "-9", 4)),
            ("cmbGenera", "1"), ("imgGuarda!", ""));
        // Row 8, the second line, names the missing product in column 16.
        Assert.Equal("No existe el producto", Celda(Bitacora("log_" + clave + "b.xls"), 8, 16));
        Assert.Equal(0L, Convert.ToInt64(Db.Scalar(B, "select count(*) from ordenentrada where Oen_Referencia = @f", ("@f", "G" + clave))));
    }

    [Fact]
    public async Task OutboundFileMakesTheOutboundOrderOfEachClient()
    {
        var clave = Web.Unico("QS");
        var (almacen, p1, p2) = Catalogo(B, clave);
        // Each product weighs 2 kg.
        Db.Execute(B, "update producto set PesoKilogramos = 2 where ClaveProducto like @c", ("@c", clave + "-%"));
        var encabezado = new object?[] { "FECHA DE ENTREGA", "# ORDEN DE VENTA", "CLIENTE", "PRODUCTO", "ITEM", "KG", "LOTE", "CUSTOMER", "# ENVASES", "KG X ENV." };
        // Sales order OV plus clave for client clave, with the product in column 5 and kilograms
        // in column 6.
        object?[] Fila(string producto, int kg) => new object?[] { "20/01/2024", "OV" + clave, clave, "Uno", producto, kg, "L1", "Cliente final", 1, kg };
        var archivo = clave + "s.xls";
        // The second line takes Fila(p2, 8), puts null at index 3, the description, and stops
        // after index 7, so the containers and kg per container cells are left out.
        await Sube("FH_CargaSalida.aspx", "fuEntrada", archivo, Libro(Enumerable.Range(1, 5).Select(_ => new object?[] { "" }).Append(encabezado)
            .Append(Fila(p1, 6)).Append(Fila(p2, 8)[..3].Append(null).Concat(Fila(p2, 8)[4..8]).ToArray()).ToArray()), ("cmbGenera", "2"), ("imgGuarda!", ""));
        Assert.Equal("Se Generaron Orden de Salida", Celda(Bitacora("log_" + archivo), 3, 15));
        // The second line leaves its description, containers and kg per container blank: they stay blank, not the first line's.
        Assert.Equal($"{p1} Uno 1 6|{p2}   ", Valores(B, "select d.impdet_Claveproducto, d.impdet_Descripciondelproducto, d.impdet_HandlingUnit, d.impdet_Tipodecaja " +
            "from importaciondet d join importacioncab c on c.Id_Importacion = d.id_Importacion where c.imp_Archivo = @a order by 1", ("@a", archivo)));
        // Quantities are kilograms over the product's weight: 6 / 2 gives 3 and 8 / 2 gives 4; the
        // client id is almacen, as Catalogo made it.
        Assert.Equal($"{almacen} {p1} 3|{almacen} {p2} 4", Valores(B, "select o.Id_Cliente, p.ClaveProducto, d.Osd_Cantidad from ordensalida o " +
            "join ordensalidadetalle d on d.ID_OrdenSalida = o.ID_OrdenSalida join producto p on p.producto = d.Producto where o.Osa_Referencia = @r order by 2", ("@r", "OV" + clave)));
    }

    [Fact]
    public async Task DalrotroCatalogAndItsBoxesMakeAnInboundOrder()
    {
        const string b = "FH_DALROTRO";
        var clave = Web.Unico("DR");
        var (almacen, _, _) = Catalogo(b, clave);
        var web = await Cuenta(b, 2679);
        await web.Get("FH_EntradaProductos_bk.aspx");
        // Columns warehouse, style, key, units and description: two styles under one key.
        await web.PostFile("fuEntrada", clave + ".xls", Libro(new object?[] { "Almacen", "Estilo", "Clave", "Unidades", "Descripcion" },
            new object?[] { clave, "E1", clave, 6, "Playera" }, new object?[] { clave, "E2", clave, 12, "Pantalon" }), ("imgGuarda!", ""));
        Assert.Equal("Se dieron de alta los productos", Celda(Bitacora("log_" + clave + ".xls"), 1, 6));
        // Product keys are style|key|units, such as E1|K|6; in the LIKE, _ stands for any one
        // character.
        Assert.Equal($"E1|{clave}|6 Playera|E2|{clave}|12 Pantalon", Valores(b, "select ClaveProducto, Descripcion from producto where ClaveProducto like @c order by 1", ("@c", "E_|" + clave + "|%")));

        // A 20-column box row: invoice FA plus clave in column 5, box in columns 7 and 20, style
        // in 16, key in 18 and units in 19.
        object?[] Caja(string estilo, int unidades, string caja) => new object?[] { null, null, null, null, "FA" + clave, null, caja, null, null, null, null, null,
            "D1", null, "T1", estilo, null, clave, unidades, caja };
        await web.Get("FH_ImportacionCarga.aspx");
        await web.PostFile("fuEntrada", "BX" + clave + ".xls", Libro(Caja("E1", 6, "C1"), Caja("E1", 6, "C2"), Caja("E2", 12, "C3")),
            ("rbArchivo", "1"), ("cboAlmacen", almacen.ToString()), ("imgGuarda!", ""));
        var log = Bitacora(web);
        Assert.Equal("SE REALIZO LA ORDEN DE ENTRADA|Correcto", Celda(log, 1, 26) + "|" + Celda(log, 3, 25));
        // Units add up per product: E1's two boxes of 6 give 12, and E2's one box of 12 gives 12.
        Assert.Equal($"{almacen} E1|{clave}|6 12|{almacen} E2|{clave}|12 12", Valores(b, "select o.Almacen, p.ClaveProducto, d.Oed_Cantidad from ordenentrada o " +
            "join ordenentradadetalle d on d.ID_OrdenEntrada = o.ID_OrdenEntrada join producto p on p.producto = d.Producto where o.Oen_Referencia = @f order by 2", ("@f", "FA" + clave)));

        await web.Get("FH_ImportacionCarga.aspx");
        // Style E9 has no product, which refuses the file.
        await web.PostFile("fuEntrada", "BX" + clave + "b.xls", Libro(Caja("E1", 6, "C4"), Caja("E9", 6, "C5")),
            ("rbArchivo", "1"), ("cboAlmacen", almacen.ToString()), ("imgGuarda!", ""));
        Assert.Equal("No se Encontro el Producto", Celda(Bitacora(web), 2, 24));
        Assert.Equal(0L, Convert.ToInt64(Db.Scalar(b, "select count(*) from importaciondet where impdet_Archivo = @a", ("@a", "BX" + clave + "b.xls"))));
    }

    [Fact]
    public async Task DalrotroOrdersFileLoadsEachBoxForTheClientOfItsCode()
    {
        const string b = "FH_DALROTRO";
        var clave = Web.Unico("DP");
        var cliente = Random.Shared.Next(3000000, 9000000);
        // A client numbered clave, a space and 2; the rows carry clave and 2 in their last two
        // columns, and each box is loaded for this client.
        Db.Execute(b, "insert into cliente (cliente, numerocliente, razonsocial, status) values (@c, @n, @d, 'ACTIVO')", ("@c", cliente), ("@n", clave + " 2"), ("@d", clave));
        object?[] Caja(string caja) => new object?[] { "C1", "CIA", "15/01/2024", "", "PF" + clave, "D1", caja, "OC1", clave, "RFC", "Calle 1", "Toluca", clave, 2 };
        var web = await Cuenta(b, 2679);
        await web.Get("FH_ImportacionCarga.aspx");
        await web.PostFile("fuEntrada", "PD" + clave + ".xls", Libro(Caja("K1"), Caja("K2")), ("rbArchivo", "0"), ("imgGuarda!", ""));
        var log = Bitacora(web);
        Assert.Equal("Correcto|Correcto", Celda(log, 1, 16) + "|" + Celda(log, 2, 16));
        // Each box becomes a header for the invoice, with the box as its delivery and the client
        // id as its recipient.
        Assert.Equal($"K1 {cliente}|K2 {cliente}", Valores(b, "select imp_Delivery, imp_Destinatariodemercancia from importacioncab where imp_Factura = @f order by 1", ("@f", "PF" + clave)));
    }

    [Fact]
    public async Task DalrotroPriceFileKeepsItsLabelLinesOnce()
    {
        var clave = Web.Unico("DE");
        // A 15-column line: box in column 6, invoice PF plus clave in column 7, quantity in 12 and
        // price description in 13.
        object?[] Linea(string caja, int qty) => new object?[] { "C1", "CIA", "15/01/2024", 2, "CAJA", caja, "PF" + clave, "D1", "FFV", "DIO", "LUHC", qty, "Precio " + caja, 2, "R1" };
        var archivo = "PH" + clave + ".xls";
        var libro = Libro(new object?[] { "CARGA", "CIA" }, Linea("K1", 5), Linea("K2", 7));
        var web = await Cuenta("FH_DALROTRO", 2679);
        await web.Get("FH_ImportacionCarga.aspx");
        await web.PostFile("fuEntrada", archivo, libro, ("rbArchivo", "2"), ("imgGuarda!", ""));
        var log = Bitacora(web);
        Assert.Equal("SE REALIZO LA ORDEN DE ENTRADA|Datos Procesados", Celda(log, 1, 26) + "|" + Celda(log, 3, 28));
        // Label lines in file order, one row per line.
        Assert.Equal("K1 5 Precio K1|K2 7 Precio K2", Valores("FH_DALROTRO", "select CajaInformacion, QTY, DescripcionPH from ImportacionInfoEtiquetas where Archivo = @a order by Renglon", ("@a", archivo)));

        await web.Get("FH_ImportacionCarga.aspx");
        // The same name and content again: the page answers that the file was already registered.
        await web.PostFile("fuEntrada", archivo, libro, ("rbArchivo", "2"), ("imgGuarda!", ""));
        Assert.Equal("El archivo ya fue dado de alta", web.Aviso);
    }

    [Fact]
    public async Task BulkOutboundFileMakesTheOrderAndReservesItsStock()
    {
        var clave = Web.Unico("SM");
        var (almacen, p1, p2) = Catalogo(B, clave);
        // Stock of 10 per product in existencia, in existenciaserielote under lot L1 and in
        // ubicacionpt at location A-01.
        Db.Execute(B, "insert into existencia (Almacen, Producto, Existencia) select @a, producto, 10 from producto where ClaveProducto like @c;" +
            "insert into existenciaserielote (Almacen, Producto, Consecutivo, Lote, Existencia) select @a, producto, 1, 'L1', 10 from producto where ClaveProducto like @c;" +
            "insert into ubicacionpt (Almacen, Producto, Consecutivo, Localizacion, Cantidad) select @a, producto, 1, 'A-01', 10 from producto where ClaveProducto like @c",
            ("@a", almacen), ("@c", clave + "-%"));
        // Warehouse and client clave in columns 3 and 5, the reference in column 4, delivery date
        // in 7, product in 9, quantity in 10, lot in 11 and location in 12; the date defaults to
        // text.
        object?[] Fila(string referencia, string producto, int cantidad, object? fecha = null) =>
            new object?[] { null, null, clave, referencia, clave, null, fecha ?? "2024/01/20", null, producto, cantidad, "L1", "A-01" };
        byte[] Archivo(params object?[][] filas) => Libro(filas.Prepend(new object?[] { null, null, "Almacen" }).ToArray());
        // The delivery date typed as a date in Excel.
        var web = await Sube("m_FH_SalidaMasiva.aspx", "fuEntrada", clave + ".xls", Archivo(Fila(clave, p1, 3, new DateTime(2024, 1, 20)), Fila(clave, p2, 4, new DateTime(2024, 1, 20))), ("imgGuarda!", ""));
        var log = Bitacora(web);
        // Column 1 gives each row's result, and column 2 of row 2 holds the ticket used below.
        Assert.Equal("Procesado|Procesado", Celda(log, 2, 1) + "|" + Celda(log, 3, 1));
        Assert.Equal(12, Db.Scalar("FH_GESTION", "select Id_Procedimiento from fh_incidencia where Id_Incidencia = @t", ("@t", Celda(log, 2, 2))));
        // Each line's quantity is fully reserved: the sum of its reservations equals it.
        Assert.Equal($"{p1} 3 3|{p2} 4 4", Valores(B, "select p.ClaveProducto, d.Osd_Cantidad, (select sum(a.Oda_Cantidad) from ordensalidadetalleapartado a " +
            "where a.ID_OrdenSalidaDetalle = d.ID_OrdenSalidaDetalle) from ordensalida o join ordensalidadetalle d on d.ID_OrdenSalida = o.ID_OrdenSalida " +
            "join producto p on p.producto = d.Producto where o.Osa_Referencia = @r and o.Id_Incidencia = @t order by 1", ("@r", clave), ("@t", Celda(log, 2, 2))));

        // 40 of p2 is more than the 10 in stock, which refuses the file; no order is made for the
        // reference clave plus b, not even for p1's 3.
        web = await Sube("m_FH_SalidaMasiva.aspx", "fuEntrada", clave + "b.xls", Archivo(Fila(clave + "b", p1, 3), Fila(clave + "b", p2, 40)), ("imgGuarda!", ""));
        Assert.Equal("No hay suficiente cantidad para apartar", Celda(Bitacora(web), 3, 1));
        Assert.Equal(0L, Convert.ToInt64(Db.Scalar(B, "select count(*) from ordensalida where Osa_Referencia = @r", ("@r", clave + "b"))));
    }
}
