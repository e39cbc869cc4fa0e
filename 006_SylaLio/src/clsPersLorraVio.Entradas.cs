/*
 * Handles inventory receipts, inventory queries and bulk catalog loads for the partial class,
 * building every SQL statement as text in the shared Sentencia field. After Sentencia is set, the
 * very next BuscaInfo or Ejecuta call runs it, so each assignment must come right before its call.
 * The GuardaEntrada overloads run a caller-prepared statement inside one transaction, then walk
 * the b2b_3b2cab and b2b_4b2cab checks, Genera4b2 and a stored procedure, and commit only if
 * nothing throws. ConsultaInventario returns stock with committed and available quantities for one
 * or more warehouses. GuardaEntradaProductos validates an uploaded spreadsheet row by row, fills
 * the catalogo table and commits only when every row passes.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using PelvaVia;
using SylaLio.wsTransfer;

namespace SylaLio
{
    public partial class clsPersLorraVio
    {
        #region "METODOS BASE DE DATOS"

        /// <summary>
        /// Confirms the receipt for incidence Incidencia inside a single transaction. The caller
        /// must put a query in Sentencia beforehand, because it runs first and has to return at
        /// least one row. Any branch that fails throws into the catch, which rolls back and returns
        /// false while leaving Mensaje with the text set just before the throw. On success it
        /// commits, returns true and sets Mensaje to an "Inventario afectado" text.
        /// EnviaNotificacionGalrolor only affects databases named fh_galrolor.
        /// </summary>
        public Boolean GuardaEntrada(string Incidencia, ref string Mensaje, System.Web.UI.Page oPagina, ref Boolean bAfectarSalida, ref DataSet Error, Boolean EnviaNotificacionGalrolor)
        {
            // Both the try and the catch assign this, so it always has a value at the final
            // return.
            Boolean Cumplimiento;
            // The callers read Error's first table when the receipt is refused; it is handed back empty.
            Error = new DataSet();
            Error.Tables.Add();

            long nIncidencia;
            // A non-numeric incidence returns false before any connection is opened, and Mensaje
            // is left as it was. Once this check passes, the long.Parse further down cannot fail
            // on the same text.
            if (!long.TryParse(Incidencia, out nIncidencia))
                return false;

            // The connection string is stored in the str_cnx field and built from the Servidor and
            // DataBase members plus two appSettings keys for the user and password.
            str_cnx = "server='" + Servidor + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + DataBase + "'";
            IDbConnection cnx = new SqlConnection(str_cnx);
            IDbCommand dcmd;
            IDataReader dreader;
            IDbTransaction transaccion;
            cnx.Open();

            dcmd = cnx.CreateCommand();
            // Every command from here on, including those inside Genera4b2, runs in this
            // transaction, so one Rollback undoes all of them together.
            transaccion = cnx.BeginTransaction();
            dcmd.Connection = cnx;
            // CommandTimeout is in seconds, which lets the caller's first statement run for up to
            // 17200 seconds.
            dcmd.CommandTimeout = 17200;
            dcmd.Transaction = transaccion;

            // Sentencia still holds whatever the caller left in it; this method does not set it
            // before the first execution.
            dcmd.CommandText = Sentencia;

            try
            {
                dreader = dcmd.ExecuteReader();
                // If the caller's query returns no row, the else branch throws
                // InvalidOperationException, which leads to rollback and false.
                if (dreader.Read())
                {
                    // The reader has to be closed before the next command runs, because the
                    // connection cannot run another command while a reader is still open on it.
                    dreader.Close();

                    Sentencia = "select id_incidencia from b2b_3b2cab where id_incidencia=" + Incidencia;

                    // BuscaInfo receives the open transaction and connection, so this lookup sees
                    // the uncommitted work of this same transaction.
                    DataSet oDatSetAgente = BuscaInfo(transaccion, cnx);
                    if (oDatSetAgente != null)
                    {
                        string sError = "";
                        
                        // A row in b2b_3b2cab sends the incidence down the first branch. With no
                        // row, the order and warehouse checks in the else branch decide what
                        // happens.
                        if (oDatSetAgente.Tables[0].Rows.Count > 0)
                        {
                            // The database name is compared without regard to case. When DataBase
                            // is fh_galrolor but the flag is false, neither this branch nor the
                            // next one applies, and only the final else sets Mensaje.
                            if (DataBase.ToUpper() == "fh_galrolor".ToUpper() && EnviaNotificacionGalrolor)
                            {
                                FH_wsTransfer wsTransfer = new FH_wsTransfer();
                                // The web service result is a string, and only "340" counts as
                                // success. Any other reply throws, so the transaction is rolled
                                // back.
                                string sRespuesta = wsTransfer.wsT_01R(2711, long.Parse(Incidencia));
                                if (sRespuesta == "340")
                                    Mensaje = "Inventario Afectado";
                                else
                                {
                                    Mensaje = "No se afecto inventario, y no envio notificacion a Galrolor";
                                    // The exception type only serves to reach the catch. The
                                    // caller sees false, with Mensaje holding the text set on the
                                    // line above.
                                    throw new System.ArgumentNullException("No se afecto inventario, y no envio notificacion a Galrolor");
                                }
                            }
                            else if (DataBase.ToUpper() != "fh_galrolor".ToUpper())
                            {
                                Sentencia = "select id_incidencia from b2b_4b2cab where id_incidencia=" + Incidencia;
                                oDatSetAgente = BuscaInfo(transaccion, cnx);
                                if (oDatSetAgente != null)
                                {
                                    // Genera4b2 runs only when b2b_4b2cab has no row for the
                                    // incidence yet. If a row already exists, the method counts it
                                    // as success and does not generate again.
                                    if (oDatSetAgente.Tables[0].Rows.Count == 0)
                                    {
                                        // Genera4b2 gets the same connection and transaction, so
                                        // its writes are committed or rolled back together with
                                        // this method's.
                                        if (oPersCalranex.Genera4b2(Incidencia, ref sError, cnx, transaccion) == true)
                                            Mensaje = "Inventario afectado";
                                        else
                                        {
                                            Mensaje = oPersCalranex.MensajeError;
                                            // On failure the message comes from
                                            // oPersCalranex.MensajeError, and the throw makes the
                                            // whole transaction roll back.
                                            throw new System.ArgumentNullException();
                                        }
                                    }
                                    else
                                        Mensaje = "Inventario afectado";
                                }
                                else
                                    Mensaje = "Inventario afectado";
                            }
                            else
                                Mensaje = "Inventario afectado";
                        }
                        else
                        {
                            DataSet dsProc;

                            // The procedure and entity come from the fh_gestion database. Column 0
                            // is id_procedimiento and column 1 is id_entidad, and
                            // procedimientopropiedad below uses both.
                            Sentencia = "select id_procedimiento,id_entidad from fh_gestion..fh_incidencia where id_incidencia=" + Incidencia;
                            dsProc = BuscaInfo(transaccion, cnx);

                            // Selects warehouses with es_dgi=1 that appear in both this
                            // incidence's entrada rows and the ordenentrada table of the current
                            // database.
                            Sentencia = "select almacen from almacen where (almacen in ( select almacen from entrada where id_incidencia="
                                        + Incidencia + ") and   almacen in (select almacen from " + DataBase + "..ordenentrada where id_incidencia ="
                                        + Incidencia + ")) and es_dgi=1";
                            DataSet oDatSet = BuscaInfo(transaccion, cnx);

                            // If no warehouse matches, nothing is written here and the method goes
                            // on to commit.
                            if (oDatSet.Tables[0].Rows.Count > 0)
                            {
                                // Entity is passed first, then procedure, along with the fixed
                                // arguments "8" and "1". Only a result other than "1" goes on to
                                // create the order-entry records.
                                if (procedimientopropiedad(dsProc.Tables[0].Rows[0].ItemArray[1].ToString(), dsProc.Tables[0].Rows[0].ItemArray[0].ToString(),
                                                    "8", "1") != "1")
                                {
                                    // The stored procedure runs inside the transaction. The
                                    // follow-up query then checks whether it left a b2b_4b2cab row
                                    // for the incidence.
                                    Sentencia = "exec Sp_B2B4B2_ordenEntrada " + Incidencia;
                                    oDatSet = BuscaInfo(transaccion, cnx);
                                    Sentencia = "select id_incidencia from b2b_4b2cab where id_incidencia=" + Incidencia;
                                    oDatSet = BuscaInfo(transaccion, cnx);
                                    if (oDatSet != null)
                                    {
                                        // Genera4b2 runs here only when the stored procedure did
                                        // produce a b2b_4b2cab row, which is the reverse of the
                                        // test in the first branch.
                                        if (oDatSet.Tables[0].Rows.Count > 0)
                                        {
                                            if (oPersCalranex.Genera4b2(Incidencia, ref sError, cnx, transaccion) == true)
                                                Mensaje = "Inventario afectado";
                                            else
                                            {
                                                Mensaje = oPersCalranex.MensajeError;
                                                throw new System.ArgumentNullException();
                                            }
                                        }
                                        else
                                            Mensaje = "Inventario afectado";
                                    }
                                    else
                                        Mensaje = "Inventario afectado";
                                }
                            }

                            // This assignment runs every time the else branch finishes without
                            // throwing, so Mensaje ends up as "Inventario afectado" whatever the
                            // inner branches set.
                            Mensaje = "Inventario afectado";
                        }
                    }
                    else
                        Mensaje = "Inventario afectado";
                }
                else
                {
                    dreader.Close();
                    // Nothing has been written at this point, so the rollback in the catch only
                    // releases the transaction.
                    throw new System.InvalidOperationException();
                }

                // Commit is reached only if no branch threw, and it makes every write from this
                // call permanent at once.
                transaccion.Commit();
                Cumplimiento = true;
            }
            catch (Exception ex)
            {
                // Every exception is handled here, including failures of the commands, the web
                // service call and Genera4b2.
                transaccion.Rollback();
                Cumplimiento = false;
            }
            finally
            {
                // The finally block closes the connection on both success and failure before the
                // method returns.
                cnx.Close();
                cnx = null; dcmd = null; transaccion = null;
            }

            return Cumplimiento;

        }

        /// <summary>
        /// Works like the overload with the notification flag, with one difference: for a database
        /// named fh_galrolor the web service is always called. Every other database takes the
        /// b2b_4b2cab and Genera4b2 path.
        /// </summary>
        public Boolean GuardaEntrada(string Incidencia, ref string Mensaje, System.Web.UI.Page oPagina, ref Boolean bAfectarSalida, ref DataSet Error)
        {
            Boolean Cumplimiento;
            // The callers read Error's first table when the receipt is refused; it is handed back empty.
            Error = new DataSet();
            Error.Tables.Add();

            long nIncidencia;
            if (!long.TryParse(Incidencia, out nIncidencia))
                return false;

            str_cnx = "server='" + Servidor + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + DataBase + "'";
            IDbConnection cnx = new SqlConnection(str_cnx);
            IDbCommand dcmd;
            IDataReader dreader;
            IDbTransaction transaccion;
            cnx.Open();

            dcmd = cnx.CreateCommand();
            transaccion = cnx.BeginTransaction();
            dcmd.Connection = cnx;
            dcmd.CommandTimeout = 17200;
            dcmd.Transaction = transaccion;

            // As in the other overload, the caller must have set Sentencia to a query that returns
            // at least one row.
            dcmd.CommandText = Sentencia;

            try
            {
                dreader = dcmd.ExecuteReader();
                if (dreader.Read())
                {
                    // The reader is closed for the same reason as in the other overload, before
                    // BuscaInfo reuses the connection.
                    dreader.Close();

                    Sentencia = "select id_incidencia from b2b_3b2cab where id_incidencia=" + Incidencia;

                    DataSet oDatSetAgente = BuscaInfo(transaccion, cnx);
                    if (oDatSetAgente != null)
                    {
                        string sError = "";

                        if (oDatSetAgente.Tables[0].Rows.Count > 0)
                        {
                            // Without the flag, this test alone decides between the web service
                            // notification and the Genera4b2 path.
                            if (DataBase.ToUpper() == "fh_galrolor".ToUpper())
                            {
                                FH_wsTransfer wsTransfer = new FH_wsTransfer();
                                string sRespuesta = wsTransfer.wsT_01R(2711, long.Parse(Incidencia));
                                if (sRespuesta == "340")
                                    Mensaje = "Inventario Afectado";
                                else
                                {
                                    Mensaje = "No se afecto inventario, y no envio notificacion a Galrolor";
                                    throw new System.ArgumentNullException("No se afecto inventario, y no envio notificacion a Galrolor");
                                }
                            }
                            else
                            {
                                Sentencia = "select id_incidencia from b2b_4b2cab where id_incidencia=" + Incidencia;
                                oDatSetAgente = BuscaInfo(transaccion, cnx);
                                if (oDatSetAgente != null)
                                {
                                    if (oDatSetAgente.Tables[0].Rows.Count == 0)
                                    {
                                        // Genera4b2 shares this transaction, so its failure throws
                                        // and undoes the whole receipt.
                                        if (oPersCalranex.Genera4b2(Incidencia, ref sError, cnx, transaccion) == true)
                                            Mensaje = "Inventario afectado";
                                        else
                                        {
                                            Mensaje = oPersCalranex.MensajeError;
                                            throw new System.ArgumentNullException();
                                        }
                                    }
                                    else
                                        Mensaje = "Inventario afectado";
                                }
                                else
                                    Mensaje = "Inventario afectado";
                            }
                        }
                        else
                        {
                            DataSet dsProc;

                            Sentencia = "select id_procedimiento,id_entidad from fh_gestion..fh_incidencia where id_incidencia=" + Incidencia;
                            dsProc = BuscaInfo(transaccion, cnx);

                            Sentencia = "select almacen from almacen where (almacen in ( select almacen from entrada where id_incidencia="
                                        + Incidencia + ") and   almacen in (select almacen from " + DataBase + "..ordenentrada where id_incidencia ="
                                        + Incidencia + ")) and es_dgi=1";
                            DataSet oDatSet = BuscaInfo(transaccion, cnx);

                            if (oDatSet.Tables[0].Rows.Count > 0)
                            {
                                // As above, the call passes the entity first, then the procedure.
                                // Only a result other than "1" leads to the stored procedure and
                                // the Genera4b2 check.
                                if (procedimientopropiedad(dsProc.Tables[0].Rows[0].ItemArray[1].ToString(), dsProc.Tables[0].Rows[0].ItemArray[0].ToString(),
                                                    "8", "1") != "1")
                                {
                                    Sentencia = "exec Sp_B2B4B2_ordenEntrada " + Incidencia;
                                    oDatSet = BuscaInfo(transaccion, cnx);
                                    Sentencia = "select id_incidencia from b2b_4b2cab where id_incidencia=" + Incidencia;
                                    oDatSet = BuscaInfo(transaccion, cnx);
                                    if (oDatSet != null)
                                    {
                                        if (oDatSet.Tables[0].Rows.Count > 0)
                                        {
                                            if (oPersCalranex.Genera4b2(Incidencia, ref sError, cnx, transaccion) == true)
                                                Mensaje = "Inventario afectado";
                                            else
                                            {
                                                Mensaje = oPersCalranex.MensajeError;
                                                throw new System.ArgumentNullException();
                                            }
                                        }
                                        else
                                            Mensaje = "Inventario afectado";
                                    }
                                    else
                                        Mensaje = "Inventario afectado";
                                }
                            }

                            // This overwrites whatever the inner branches set, just as in the
                            // other overload.
                            Mensaje = "Inventario afectado";
                        }                        
                    }
                    else
                        Mensaje = "Inventario afectado";
                }
                else
                {
                    dreader.Close();
                    throw new System.InvalidOperationException();
                }

                // Commit is reached only if no branch threw.
                transaccion.Commit();
                Cumplimiento = true;
            }
            catch (Exception ex)
            {
                // Any failure ends up here and the method returns false.
                transaccion.Rollback();
                Cumplimiento = false;
            }
            finally
            {
                cnx.Close();
                cnx = null; dcmd = null; transaccion = null;
            }

            return Cumplimiento;

        }

        /// <summary>
        /// Builds one SELECT per warehouse code in the comma-separated Almacen list, filtered to
        /// the product key Producto, and joins them with UNION. Each row reports stock, the
        /// quantity reserved in ApartadoPT as Comprometido, and stock minus reserved as Disponible.
        /// Results are sorted by Depot and product key.
        /// </summary>
        public DataSet ConsultaInventario(string Almacen, string Producto)
        {
            // Each code is trimmed, has its quotes doubled and is wrapped in single quotes. For
            // example, "01, 02" becomes '01' and '02', which produces two unioned SELECTs. An
            // empty Almacen still gives one element, ''.
            string[] sPasa = Almacen.Split(',');
            for (int i = 0; i < sPasa.Length; i++)
                sPasa[i] = "'" + EscapaTexto(sPasa[i].Trim()) + "'";

            Sentencia = "";

            foreach (string s in sPasa)
            {
                Sentencia = Sentencia + "Select E.Almacen, E.Producto, ltrim(rtrim(P.ClaveProducto)) ClaveProducto, P.Presentacion, rtrim(ltrim(IsNull(IP.Descripcion, '(No disponible)'))) Descripcion, Convert(int,E.Existencia) as Existencia, IsNull( ";

                // This test uses the whole Almacen string, not the current element. The text
                // "88888" or an empty list makes the reserved sum follow each row's own warehouse
                // instead of a fixed one.
                if (Almacen.Trim().Length > 0)
                {
                    if (Almacen.Trim() != "88888")
                    {
                        // The reserved quantity for the current warehouse is summed over
                        // ApartadoPT. IsNull turns a missing sum into 0.
                        Sentencia = Sentencia + "(Select Sum(Cantidad) Cantidad from ApartadoPT A Where A.Almacen = " + s + " And A.Producto = P.Producto Group By A.Almacen),0) AS Comprometido,";                                            
                    }
                    else
                        Sentencia = Sentencia + "(Select Sum(Cantidad) Cantidad from ApartadoPT A Where A.Producto = P.Producto and a.almacen=e.almacen  Group By A.Almacen),0) AS Comprometido,";
                }
                else
                    Sentencia = Sentencia + "(Select Sum(Cantidad) Cantidad from ApartadoPT A Where A.Producto = P.Producto and a.almacen=e.almacen  Group By A.Almacen),0) AS Comprometido,";
    
                // Disponible is computed as Existencia minus the same reserved sum, with 0 when
                // nothing is reserved. For example, 10 in stock with 3 reserved gives 7.
                Sentencia = Sentencia + " E.Existencia - IsNull(";

                if (Almacen.Trim().Length > 0)
                {
                    if (Almacen.Trim() != "88888")
                    {
                        Sentencia = Sentencia + " (Select Sum(Cantidad) Cantidad from ApartadoPT A Where A.Almacen =" + s + " And A.Producto = E.Producto Group By A.Almacen), 0) AS Disponible,";
                    }
                    else
                        Sentencia = Sentencia + "(Select Sum(Cantidad) Cantidad from ApartadoPT A Where A.Producto = E.Producto and a.almacen=e.almacen Group By A.Almacen), 0) AS Disponible,";
                }
                else
                    Sentencia = Sentencia + "(Select Sum(Cantidad) Cantidad from ApartadoPT A Where A.Producto = E.Producto and a.almacen=e.almacen Group By A.Almacen), 0) AS Disponible,";

                Sentencia = Sentencia + " E.Maximo, E.Minimo, E.Reorden, U.Unidad, U.Descripcion NombreUnidad, P.Status, F.Descripcion FamiliaPT, P.FamiliaPT Familia, ltrim(rtrim(al.descripcion))+' - Distribution - '+'MX' as Depot";
                Sentencia = Sentencia + " From   Producto P INNER JOIN Existencia E ON P.Producto = E.Producto";
                Sentencia = Sentencia + " INNER JOIN Unidad U ON U.Unidad = P.Unidad";
                Sentencia = Sentencia + " LEFT OUTER JOIN FamiliaPT F ON P.FamiliaPT = F.FamiliaPT";
                Sentencia = Sentencia + " LEFT OUTER JOIN IdiomaProducto IP ON P.Producto = IP.Producto";
                Sentencia = Sentencia + " inner join almacen Al on e.almacen=al.almacen";
                Sentencia = Sentencia + " And IP.Idioma = 'INGLES' Where ";
                // For a single real warehouse, the filter is on that warehouse and on ACTIVO
                // status. For "88888" nothing is added here, so every warehouse and status
                // qualifies. For an empty list, only the ACTIVO filter is added.
                if (Almacen.Trim().Length > 0)
                {
                    if (Almacen.Trim() != "88888")
                    {
                        Sentencia = Sentencia + " E.Almacen = " + s + "  And P.Status = 'ACTIVO' And";
                    }
                }
                else
                    Sentencia = Sentencia + "  P.Status = 'ACTIVO' And";

                // A row qualifies if its stock is flagged Disponible=1 or at least one unit is
                // unreserved in warehouse s. It must also match the quote-doubled product key.
                Sentencia = Sentencia + "(E.Disponible = 1 or E.Existencia - IsNull( (Select Sum(Cantidad) Cantidad from ApartadoPT A Where A.Almacen =" + s + " And A.Producto = E.Producto Group By A.Almacen), 0) >= 1 ) and p.ClaveProducto = '" + EscapaTexto(Producto) + "'";

                // Rows where reservations exceed stock are excluded, so Disponible is never
                // negative in the result.
                Sentencia = Sentencia + " And E.Existencia - IsNull((Select Sum(Cantidad) Cantidad from ApartadoPT A Where A.Almacen = " + s + " And A.Producto = E.Producto Group By A.Almacen), 0)>=0";
                
                Sentencia = Sentencia + " union ";
            }

            // Trimming leaves the text ending in "union", and cutting 6 more characters also
            // removes the space before it. For "X union ", the trimmed length is len(X)+6, so
            // Substring keeps exactly X.
            Sentencia = Sentencia.Substring(0, Sentencia.Trim().Length - 6);
            // The ORDER BY applies to the whole UNION result.
            Sentencia = Sentencia + " order by Depot,P.ClaveProducto";

            // The parameterless BuscaInfo runs Sentencia without this class's transaction.
            DataSet Info = BuscaInfo();

            return Info;
        }


        /// <summary>
        /// Single-warehouse version: lists every ACTIVE product flagged Disponible=1 with
        /// non-negative stock in that warehouse. It reports the same Comprometido and Disponible
        /// columns and the same sort order.
        /// </summary>
        public DataSet ConsultaInventario(string Almacen)
        {
            // Almacen is reassigned to its quoted, quote-doubled form, so every later use of it in
            // the query is a SQL literal.
            Almacen = "'" + EscapaTexto(Almacen) + "'";
            Sentencia = "Select E.Almacen, E.Producto, ltrim(rtrim(P.ClaveProducto)) Claveproducto, P.Presentacion, IsNull(IP.Descripcion, '(No disponible)') Descripcion, E.Existencia, IsNull( ";
            Sentencia = Sentencia + "(Select Sum(Cantidad) Cantidad from ApartadoPT A Where A.Almacen = " + Almacen + " And A.Producto = P.Producto Group By A.Almacen),0) AS Comprometido,";

            Sentencia = Sentencia + " E.Existencia - IsNull(";
            Sentencia = Sentencia + "(Select Sum(Cantidad) Cantidad from ApartadoPT A Where A.Almacen = " + Almacen + " And A.Producto = E.Producto Group By A.Almacen), 0) AS Disponible,";
            Sentencia = Sentencia + " E.Maximo, E.Minimo, E.Reorden, U.Unidad, U.Descripcion NombreUnidad, P.Status, F.Descripcion FamiliaPT, P.FamiliaPT Familia, ltrim(rtrim(al.descripcion))+' - Distribution - '+'MX' as Depot";
            Sentencia = Sentencia + " From   Producto P INNER JOIN Existencia E ON P.Producto = E.Producto";
            Sentencia = Sentencia + " INNER JOIN Unidad U ON U.Unidad = P.Unidad";
            Sentencia = Sentencia + " LEFT OUTER JOIN FamiliaPT F ON P.FamiliaPT = F.FamiliaPT";
            Sentencia = Sentencia + " LEFT OUTER JOIN IdiomaProducto IP ON P.Producto = IP.Producto";
            Sentencia = Sentencia + " inner join almacen Al on e.almacen=al.almacen";
            Sentencia = Sentencia + " And IP.Idioma = 'INGLES'";
            Sentencia = Sentencia + " Where  E.Almacen = " + Almacen + "  And P.Status = 'ACTIVO' And";
            // Unlike the two-argument overload, this one does not check Disponible against
            // reservations. It requires the flag and Existencia >= 0.
            Sentencia = Sentencia + " E.Disponible = 1 AND E.Existencia >=0";
            Sentencia = Sentencia + " order by Depot,P.ClaveProducto";

            DataSet Info = BuscaInfo();

            return Info;
        }

        /// <summary>
        /// Loads a product catalog from an uploaded spreadsheet into the catalogo table in one
        /// transaction. Column 1 of each row gets a status message, and the annotated workbook is
        /// saved as a log_ copy. Row 1 is treated as the header, and data starts at row 2, column 3
        /// holding the product key. Any row error causes the whole load to roll back and return
        /// false. IDPersona, Entidad, bAfectaInventario, Server_MapPath and Error are not read
        /// here.
        /// </summary>
        public Boolean GuardaEntradaProductos(string Server_MapPath, string IDPersona, FileUpload fuLEnt, System.Web.UI.Page oPagina, string Entidad, ref string Error, Boolean bAfectaInventario, int actualiza)
        {
            //Carga de Productos
            string txtRuta = "c:\\tmp\\";

            string sAlmacen = "";
            string sProducto = "";
            string sDProducto = "";
            string sFamiliaPT = "";
            string sCollection = "";
            string sSubCollection = "";
            string sDepartamento = "";
            string sGrupoProducto = "";
            string sMaximo = "";
            string sMinimo = "";
            string sMarca = "";
            string sBserie = "";
            string sModelo = "";
            string sCosto = "";
            string sPeso = "";
            string sCompanyCode = "";
            string sContenidoreal = "";
            string sNumeroCajas = "";
            string sTemporada = "";
            string sObservaciones = "";

            int iRenglon;
            int icolreporte = 0;

            // iError covers only the current row and decides whether that row is written.
            int iError = 0;

            // iErrorCarga stays set once any row fails, and it rolls back the whole load at the
            // end.
            int iErrorCarga = 0;

            str_cnx = "server='" + Servidor.Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + DataBase.Trim() + "'";

            IDbConnection cnx = new SqlConnection(str_cnx);
            IDbTransaction transaccion;

            cnx.Open();
            // The transaction opens before the file check. If no file was posted, the else branch
            // only closes the connection.
            transaccion = cnx.BeginTransaction();

            if (fuLEnt.HasFile)
            {
                string filename = fuLEnt.FileName;
                txtRuta = txtRuta + filename;

                // An earlier upload with the same file name is overwritten.
                fuLEnt.SaveAs(txtRuta);

                DataSet Info1;

                FlexCel.XlsAdapter.XlsFile flxExcel = new FlexCel.XlsAdapter.XlsFile(true);

                try
                {
                    flxExcel.Open("c:\\tmp\\" + filename);
                    
                    // icolreporte tracks the last row fully read, and the exception handler
                    // reports it. It is 1 until the first data row has been read.
                    icolreporte = 1;

                    // An empty product key in row 2 is reported as a bad format. The return still
                    // passes through the finally block, which closes the connection, and the
                    // catalogo table has not been touched yet.
                    if (flxExcel.GetCellValue(2, 3) == null)
                    {
                        ShowMessage("Archivo con formato incorrecto", oPagina);
                        return false;
                    }

                    // catalogo is emptied inside the transaction, so a rollback restores its
                    // previous contents.
                    Sentencia = "Delete  from " + DataBase.Trim() + "..catalogo";
                    int resultado1 = Ejecuta(cnx, transaccion);

                    // FlexCel cell indexes are 1-based here: rows start at 2 and column 2 is the
                    // warehouse.
                    for (iRenglon = 2; iRenglon <= flxExcel.RowCount; iRenglon++)
                    {
                        // The first row with an empty product key ends the load, and later rows
                        // are ignored even if they have data.
                        if (flxExcel.GetCellValue(iRenglon, 3) == null)
                            break;

                        iError = 0;

                        //almacen
                        if (flxExcel.GetCellValue(iRenglon, 2) != null)
                        {
                            sAlmacen = flxExcel.GetCellValue(iRenglon, 2).ToString();
                            // The warehouse is given by its description and replaced with its
                            // code. An unknown description marks the row as failed.
                            Sentencia = "select almacen from " + DataBase.Trim() + "..almacen where descripcion='" + EscapaTexto(sAlmacen) + "'";
                            // The lookups inside the loop use the parameterless BuscaInfo, not the
                            // load transaction.
                            Info1 = BuscaInfo();
                            if (Info1.Tables[0].Rows.Count > 0)
                            {
                                sAlmacen = Info1.Tables[0].Rows[0][0].ToString();
                            }
                            else
                            {
                                // Column 1 of the sheet holds the per-row result. A later check in
                                // the same row overwrites an earlier message.
                                flxExcel.SetCellValue(iRenglon, 1, " Esta mal escrito el almacen");
                                iError = 1;
                                iErrorCarga = 1;
                            }
                        }
                        else
                            sAlmacen = "";

                        //Producto
                        if (flxExcel.GetCellValue(iRenglon, 3) != null)
                        {
                            sProducto = flxExcel.GetCellValue(iRenglon, 3).ToString();
                            Sentencia = "select producto from " + DataBase.Trim() + "..producto where claveproducto='" + EscapaTexto(sProducto) + "'";
                            // The product key is only checked for existence and kept as written.
                            // It is not replaced by the internal product code.
                            Info1 = BuscaInfo();
                            //sp_cargacatalogo busca el producto por su clave (Codigo)
                            if (Info1.Tables[0].Rows.Count == 0)
                            {
                                flxExcel.SetCellValue(iRenglon, 1, " Esta mal escrito el producto");
                                iError = 1;
                                iErrorCarga = 1;
                            }
                        }
                        else
                        {
                            flxExcel.SetCellValue(iRenglon, 1, " Es un dato necesario el producto");
                            iError = 1;
                            iErrorCarga = 1;
                        }

                        //DescProducto
                        if (flxExcel.GetCellValue(iRenglon, 4) != null)
                            sDProducto = flxExcel.GetCellValue(iRenglon, 4).ToString();
                        else
                        {
                            flxExcel.SetCellValue(iRenglon, 1, " Es un dato necesario la descripción");
                            iError = 1;
                            iErrorCarga = 1;
                        }

                        //Familia
                        if (flxExcel.GetCellValue(iRenglon, 5) != null)
                        {
                            // The family description is converted to its code. A blank cell
                            // defaults to family "1", while an unknown description marks the row
                            // as failed.
                            sFamiliaPT = flxExcel.GetCellValue(iRenglon, 5).ToString();
                            Sentencia = "select familiapt from " + DataBase.Trim() + "..familiapt where descripcion='" + EscapaTexto(sFamiliaPT) + "'";
                            Info1 = BuscaInfo();
                            if (Info1.Tables[0].Rows.Count > 0)
                            {
                                sFamiliaPT = Info1.Tables[0].Rows[0][0].ToString();
                            }
                            else
                            {
                                flxExcel.SetCellValue(iRenglon, 1, " Esta mal escrita la familia");
                                iError = 1;
                                iErrorCarga = 1;
                            }
                        }
                        else
                        {
                            sFamiliaPT = "1";
                        }

                        //collection
                        if (flxExcel.GetCellValue(iRenglon, 6) != null)
                            sCollection = flxExcel.GetCellValue(iRenglon, 6).ToString();
                        else
                            sCollection = "";
                        

                        // Columns 6 to 9 are free text and become empty strings when blank.
                        if (flxExcel.GetCellValue(iRenglon, 7) != null)
                            sSubCollection = flxExcel.GetCellValue(iRenglon, 7).ToString();
                        else
                            sSubCollection = "";

                        if (flxExcel.GetCellValue(iRenglon, 8) != null)
                            sDepartamento = flxExcel.GetCellValue(iRenglon, 8).ToString();
                        else
                            sDepartamento = "";

                        if (flxExcel.GetCellValue(iRenglon, 9) != null)
                            sGrupoProducto = flxExcel.GetCellValue(iRenglon, 9).ToString();
                        else
                            sGrupoProducto = "";

                        //maximo
                        if (flxExcel.GetCellValue(iRenglon, 10) != null)
                        {
                            // Maximum and minimum must pass IsNumeric, because they are inserted
                            // without quotes. Blank cells default to "0".
                            sMaximo = flxExcel.GetCellValue(iRenglon, 10).ToString();
                            if (IsNumeric(sMaximo) == true)
                            {
                                sMaximo = flxExcel.GetCellValue(iRenglon, 10).ToString();
                            }
                            else
                            {
                                flxExcel.SetCellValue(iRenglon, 1, " Solo números en el campo maximo");
                                iError = 1;
                                iErrorCarga = 1;
                            }
                        }
                        else
                            sMaximo = "0";

                        //minimo
                        if (flxExcel.GetCellValue(iRenglon, 11) != null)
                        {
                            sMinimo = flxExcel.GetCellValue(iRenglon, 11).ToString();
                            if (IsNumeric(sMinimo) == true)
                            {
                                sMinimo = flxExcel.GetCellValue(iRenglon, 11).ToString();
                            }
                            else
                            {
                                flxExcel.SetCellValue(iRenglon, 1, " Solo números en el campo minimo");
                                iError = 1;
                                iErrorCarga = 1;
                            }
                        }
                        else
                            sMinimo = "0";

                        //Marca
                        if (flxExcel.GetCellValue(iRenglon, 12) != null)
                        {
                            // The brand description is converted to its code. A blank cell becomes
                            // "0", which is inserted unquoted like the numbers.
                            sMarca = flxExcel.GetCellValue(iRenglon, 12).ToString();
                            Sentencia = "select marca from " + DataBase.Trim() + "..marca where descripcion='" + EscapaTexto(sMarca) + "'";
                            Info1 = BuscaInfo();
                            if (Info1.Tables[0].Rows.Count > 0)
                            {
                                sMarca = Info1.Tables[0].Rows[0][0].ToString();
                            }
                            else
                            {
                                iErrorCarga = 1;
                                iError = 1;
                                flxExcel.SetCellValue(iRenglon, 1, " Esta mal escrita la Marca");
                            }
                        }
                        else
                            sMarca = "0";

                        if (flxExcel.GetCellValue(iRenglon, 13) != null)
                            sBserie = flxExcel.GetCellValue(iRenglon, 13).ToString();
                        else
                            sBserie = "";

                        if (flxExcel.GetCellValue(iRenglon, 14) != null)
                            sModelo = flxExcel.GetCellValue(iRenglon, 14).ToString();
                        else
                            sModelo = "";

                        //iCosto
                        if (flxExcel.GetCellValue(iRenglon, 15) != null)
                        {
                            // Cost and weight follow the same rule: numeric or the row fails, and
                            // "0" when blank.
                            sCosto = flxExcel.GetCellValue(iRenglon, 15).ToString();
                            if (IsNumeric(sCosto) == true)
                            {
                                sCosto = flxExcel.GetCellValue(iRenglon, 15).ToString();
                            }
                            else
                            {
                                flxExcel.SetCellValue(iRenglon, 1, " Solo números en el campo de costo");
                                iError = 1;
                                iErrorCarga = 1;
                            }
                        }
                        else
                            sCosto = "0";

                        //iPeso
                        if (flxExcel.GetCellValue(iRenglon, 16) != null)
                        {
                            sPeso = flxExcel.GetCellValue(iRenglon, 16).ToString();
                            if (IsNumeric(sPeso) == true)
                            {
                                sPeso = flxExcel.GetCellValue(iRenglon, 16).ToString();
                            }
                            else
                            {
                                flxExcel.SetCellValue(iRenglon, 1, " Solo números en el campo de peso");
                                iError = 1;
                                iErrorCarga = 1;
                            }
                        }
                        else
                            sPeso = "0";

                        if (flxExcel.GetCellValue(iRenglon, 17) != null)
                            sCompanyCode = flxExcel.GetCellValue(iRenglon, 17).ToString();
                        else
                            sCompanyCode = "";

                        if (flxExcel.GetCellValue(iRenglon, 18) != null)
                        {
                            // Real content and box count are also inserted unquoted, so they must
                            // pass IsNumeric too.
                            sContenidoreal = flxExcel.GetCellValue(iRenglon, 18).ToString();
                            if (IsNumeric(sContenidoreal) != true)
                            {
                                flxExcel.SetCellValue(iRenglon, 1, " Solo números en el campo contenido real");
                                iError = 1;
                                iErrorCarga = 1;
                            }
                        }
                        else
                            sContenidoreal = "0";

                        if (flxExcel.GetCellValue(iRenglon, 19) != null)
                        {
                            sNumeroCajas = flxExcel.GetCellValue(iRenglon, 19).ToString();
                            if (IsNumeric(sNumeroCajas) != true)
                            {
                                flxExcel.SetCellValue(iRenglon, 1, " Solo números en el campo numero de cajas");
                                iError = 1;
                                iErrorCarga = 1;
                            }
                        }
                        else
                            sNumeroCajas = "0";

                        // Season and observations are free text and become empty strings when
                        // blank.
                        if (flxExcel.GetCellValue(iRenglon, 20) != null)
                            sTemporada = flxExcel.GetCellValue(iRenglon, 20).ToString();
                        else
                            sTemporada = "";

                        if (flxExcel.GetCellValue(iRenglon, 21) != null)
                            sObservaciones = flxExcel.GetCellValue(iRenglon, 21).ToString();
                        else
                            sObservaciones = "";

                        // From here on icolreporte is this row's number. It is stored as the linea
                        // column and used in the exception log.
                        icolreporte = iRenglon;

                        //Borra actualiza
                        if (iError == 0)
                        {
                            // In FH_TALTEDEX with actualiza equal to 1, valid rows go straight to
                            // sp_CargaProductos instead of catalogo. They pass the warehouse code,
                            // product key, family code and cost, all without quotes.
                            if (actualiza == 1 && DataBase.Trim() == "FH_TALTEDEX")
                            {
                                if (DataBase.Trim() == "FH_TALTEDEX")
                                {
                                    Sentencia = "execute sp_CargaProductos " + sAlmacen + "," + sProducto + "," + sFamiliaPT + "," + sCosto;
                                }
                            }
                            else
                            {
                                // All other cases insert one catalogo row per valid sheet row.
                                // Text values are quoted and quote-doubled, and numeric ones go in
                                // as they were read.
                                Sentencia = "insert into " + DataBase.Trim() + "..catalogo (Almacen,Codigo,";
                                Sentencia = Sentencia + " Descripcion,Familiapt,Collection,SubCollection,Departamento,";
                                Sentencia = Sentencia + " GrupoProducto,Maximo,Minimo,Marca,Bserie,Modelo, Costo,PesoKilogramos,CompanyCode,contenidoreal,numerocajas,temporada,observaciones,linea) values ";
                                Sentencia = Sentencia + " ('" + EscapaTexto(sAlmacen) + "','" + EscapaTexto(sProducto) + "','" + EscapaTexto(sDProducto) + "','" + EscapaTexto(sFamiliaPT) + "','" + EscapaTexto(sCollection) + "','";
                                Sentencia = Sentencia + EscapaTexto(sSubCollection) + "','" + EscapaTexto(sDepartamento) + "','";

                                Sentencia = Sentencia + EscapaTexto(sGrupoProducto) + "'," + sMaximo + "," + sMinimo + "," + sMarca;

                                Sentencia = Sentencia + ",'" + EscapaTexto(sBserie) + "','" + EscapaTexto(sModelo) + "'," + sCosto + "," + sPeso + ",'" + EscapaTexto(sCompanyCode) + "'";

                                // linea receives the sheet row number, so a catalogo row can be
                                // traced back to its spreadsheet row.
                                Sentencia = Sentencia + "," + sContenidoreal + "," + sNumeroCajas + ",'" + EscapaTexto(sTemporada) + "','" + EscapaTexto(sObservaciones) + "','" + icolreporte + "')";
                            }

                            // A return of 0 from Ejecuta counts as failure and marks the load
                            // failed. Otherwise the row is reported as correct.
                            int resultado = Ejecuta(cnx, transaccion);
                            if (resultado == 0)
                            {
                                iErrorCarga = 1;
                                flxExcel.SetCellValue(iRenglon, 1, "Error al insertar en la tabla de catalogo");
                            }
                            else
                                flxExcel.SetCellValue(iRenglon, 1, "Producto correcto");
                        }
                    }

                    // Outside FH_TALTEDEX, sp_cargacatalogo runs once after all rows, in the same
                    // transaction, and its result is written to cell (1,25).
                    if (DataBase.Trim() != "FH_TALTEDEX")
                    {
                        Sentencia = "execute sp_cargacatalogo";

                        int resultado2 = Ejecuta(cnx, transaccion);
                        if (resultado2 == 0)
                        {
                            iErrorCarga = 1;
                            flxExcel.SetCellValue(1, 25, "Error al ejecutar el sp");
                        }
                        else
                        {
                            flxExcel.SetCellValue(1, 25, "Se dieron de alta los productos");
                        }
                    }

                    // The log copy is saved whether the load failed or not, so the user can see
                    // every row's status.
                    if (iErrorCarga == 1)
                    {
                        flxExcel.Save("c:\\tmp\\log_" + filename);
                        // A single bad row rolls back the catalogo delete and every insert.
                        transaccion.Rollback();
                        return false;
                    }
                    else
                    {
                        flxExcel.Save("c:\\tmp\\log_" + filename);
                        transaccion.Commit();
                    }


                }
                catch (Exception ex)
                {
                    // Any exception rolls back everything and writes a log entry with the
                    // exception message. For example, a failure while reading row 7 reports
                    // "Linea6", because icolreporte still holds the last finished row.
                    transaccion.Rollback();
                    cnx.Close();

                    bitacora(filename, "NO se realizo la carga del archivo por " + ex.Message + "\\nLinea" + icolreporte.ToString());
                    return false;
                }
                finally
                {
                    // The connection is closed here after the commit, the rollback or an early
                    // return from inside the try.
                    cnx.Close();
                }

                return true;

            }
            else
            {
                // With no uploaded file, nothing has been written. The connection is closed and
                // the user is asked for a file.
                cnx.Close();
                ShowMessage("Debe especificarse un archivo", oPagina);
                return false;
            }

        }

        //Duplica las comillas simples de un valor de texto para la sentencia
        private static string EscapaTexto(string valor)
        {
            // A null value stays null. Otherwise each single quote is doubled, so a'b becomes a''b
            // and stays inside one SQL string literal.
            return valor == null ? null : valor.Replace("'", "''");
        }
        #endregion
    }
}
