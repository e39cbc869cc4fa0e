/*
 * Loads two kinds of uploaded Excel workbooks into SQL Server, each call inside one transaction,
 * using FlexCel to read cells and to write per-row results back into a copy saved under c:\tmp.
 * ImportacionRMA requires an "RMA" heading. It sends each row's RMA, ship-to and bill-to values to
 * sp_ImportacionRmasRecoleccion and writes the reply in column 47. HoyCargaPedidos first rejects a
 * file name that is already recorded and a row 15 that does not match the expected headings. It
 * then inserts one importacioncab row per data row and re-queries every invoice, committing only
 * if all were found. Both build the same connection string and assign Sentencia right before each
 * BuscaInfo call.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Linq;

using FlexCel.XlsAdapter;
namespace SylaLio
{
    public partial class clsPersLorraVio
    {

        /// <summary>
        /// Returns false when the heading is wrong or an exception occurs, with the transaction
        /// rolled back in both cases. Returns true after a commit, and also when no file was
        /// uploaded, in which case the empty transaction is rolled back. The hoja argument selects
        /// the worksheet.
        /// </summary>
        public bool ImportacionRMA(string Server_MapPath, string IDPersona, FileUpload fuLEnt, Page oPagina, string Entidad, ref string Error, bool bAfectaInventario, int id_entidad,string hoja)
        {
            //VALORES PARA IMPORTAR

            string rutatmp = "c:\\tmp\\";
            string str_q = "";
            string str_q1 = "";
            string ShipTo = "";
            string Billto = "";
            string respuesta = "";

            int Renglon = 0;
            int col = 0;

            // Server and database come from the class's Servidor and DataBase members, and the
            // credentials come from the UsuarioBaseDatos and ContrasenaBaseDatos appSettings keys;
            // the result is stored in the shared str_cnx field.
            str_cnx = "server='" + Servidor.Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + DataBase.Trim() + "'";


            IDbConnection cnMatriz = new SqlConnection(str_cnx);

            cnMatriz.Open();
            // The transaction is opened before the file is checked, so every exit path has to roll
            // back or commit it and close the connection.
            IDbTransaction idtTrnMatriz = cnMatriz.BeginTransaction();
            if (fuLEnt.HasFile)
            {
                string nombre = Path.GetFileName(fuLEnt.FileName);
                rutatmp += nombre;
                fuLEnt.SaveAs(rutatmp);
                FlexCel.XlsAdapter.XlsFile xls = new XlsFile(true);


                try
                {
                    xls.Open("c:\\tmp\\" + nombre);
                    Renglon = 1;
                    // int.Parse throws FormatException on a non-numeric hoja, which the catch
                    // below turns into a rollback and a bitacora entry. FlexCel sheet indexes
                    // start at 1.
                    xls.ActiveSheet = (int.Parse(hoja));
                    // If A1 is empty, ToString throws, which also lands in the catch rather than
                    // in this format-error branch.
                    if (xls.GetCellValue(1, 1).ToString().Trim() != "RMA")
                    {
                        idtTrnMatriz.Rollback();
                        cnMatriz.Close();
                        ShowMessage("Archivo con formato incorrecto", oPagina);
                        return false;
                    }
                   
                    
                    
                    // Data starts in row 2, and the first row whose column 1 is empty ends the
                    // import even if later rows hold data.
                    for (int r = 2; r <= xls.RowCount; r++)
                    {
                        // col acts as a per-row flag. It is reset to 0 for each row and set to 1
                        // when a required cell is missing, and a row with the flag set is skipped
                        // without calling the database.
                        col = 0;
                        if (xls.GetCellValue(r, 1) == null)
                        {
                            break;
                        }
                        else
                        {
                            if (xls.GetCellValue(r, 1) != null)
                                str_q1 = xls.GetCellValue(r, 1).ToString();
                            else
                            {
                                // Column 47 is the status column. When several required cells are
                                // missing, each message overwrites the previous one, so only the
                                // last (bill-to) message remains.
                                xls.SetCellValue(r, 47, " Es necesario el Rma");
                                col = 1;
                            }

                            if (xls.GetCellValue(r, 11) != null)
                                ShipTo = xls.GetCellValue(r, 11).ToString();
                            else
                            {
                                xls.SetCellValue(r, 47, " Es necesario el ShipToCostumer");
                                col = 1;
                                
                            }

                            if (xls.GetCellValue(r, 25) != null)
                                Billto = xls.GetCellValue(r, 25).ToString();
                            else
                            {
                                xls.SetCellValue(r, 47, " Es necesario el BilltoCostumer");
                                col = 1;
                                
                            }

                            if (col == 0)
                            {
                                // The RMA goes through EscapaTexto, while the ship-to and bill-to
                                // values have single quotes replaced by spaces, so "O'Hara" is
                                // sent as "O Hara".
                                str_q = "exec sp_ImportacionRmasRecoleccion '" + EscapaTexto(str_q1).Trim() + "','" + ShipTo.Replace("'", " ").Trim() + "','" + Billto.Replace("'", " ").Trim() + "'";
                                Sentencia = str_q;
                                DataSet dts = BuscaInfo(idtTrnMatriz, cnMatriz);
                                if (dts.Tables.Count > 0)
                                {
                                    // Only the first column of the first row of the first result
                                    // table is read as the procedure's reply.
                                    respuesta = dts.Tables[0].Rows[0][0].ToString();
                                }
                                else
                                {

                                }

                                // Any reply, "Registro Correcto" or not, is written trimmed to
                                // column 47. The reply does not influence the commit, which
                                // happens once the loop ends.
                                if (respuesta.Trim() == "Registro Correcto")
                                {
                                    xls.SetCellValue(r, 47, respuesta.Trim());
                                }
                                else
                                {
                                    
                                    xls.SetCellValue(r, 47, respuesta.Trim());
                                }
                            
                            }
                            
                        }
                    }
                    
                   


                    

                    // The annotated workbook is saved before the commit, so an exception while
                    // saving still rolls the database work back.
                    xls.Save("c:\\tmp\\log_" + nombre);

                    idtTrnMatriz.Commit();
                    ShowMessage("Archivo procesado", oPagina);
                   
                }
                catch (Exception e)
                {
                    idtTrnMatriz.Rollback();
                    cnMatriz.Close();

                    bitacora(nombre, "NO se realizo la carga del archivo por " + e.Message + "\\nLinea" + Renglon);
                    return false;
                }
            }
            else
            {
                idtTrnMatriz.Rollback();
            }
            cnMatriz.Close();
            return true;
        }

        /// <summary>
        /// Returns true only when every data row was inserted and its invoice was found again
        /// inside the transaction. Otherwise it returns false and puts the reason in Errores, or
        /// writes per-row notes into the saved log copy. The workbook is opened from c:\tmp under
        /// the upload's file name and is not saved there by this method, so it must already be
        /// present.
        /// </summary>
        public bool HoyCargaPedidos(FileUpload fuCarga,string Cuenta, string TipoMovimiento)
        {
            int rows = 0;
            str_cnx = "server='" + Servidor.Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + DataBase.Trim() + "'";
            IDbConnection cnMatriz = new SqlConnection(str_cnx);
            cnMatriz.Open();
            IDbTransaction idMatriz = cnMatriz.BeginTransaction();
            string archivo = Path.GetFileName(fuCarga.FileName);
            // Expected headings for row 15, compared in order against columns 1 onward.
            string[] titulos ={"ZON_TER_COL_CP","Sector","Código","Asesora","Nueva","Ultima campaña clasificación",
                              "Clasificación","Doble chequeo","Reubicada","Fecha reubicación","Cambio Dir","Fecha cambio Dir","Dirección","Referencia Dirección","Teléfonos","Pedido",
                              "Documentos","Cantidad Docs.","Total cajas + FC","Total cajas","Caja Tipo A","Caja Tipo B","Caja tipo mini B","Interplast","Caja tipo mini A","Caja tipo C","Cubicaje pedidos normales","Total Unidades FC","Referencia FC",
                              "Descripción Referencia FC","Cantidad FC","Cubicaje Pedidos FC"};
            bool exito = false;
            bool cargafallida = false;
            DataSet dst = null;
            // A file whose name already appears in imp_Archivo of the account's importacioncab
            // table is refused. Because LIKE with surrounding % is used, a stored name that merely
            // contains this one also matches.
            Sentencia = "select  * from "+Cuenta+"..importacioncab where imp_Archivo like '%" + EscapaTexto(Path.GetFileName(archivo)) + "%'";
            dst = BuscaInfo(idMatriz, cnMatriz);

            if (dst.Tables[0].Rows.Count > 0)
            {
                idMatriz.Rollback();
                cnMatriz.Close();
                Errores = "el archivo que intenta guardar ya se proceso";
                return false;
            }
            FlexCel.XlsAdapter.XlsFile xls = new XlsFile(true);
            xls.Open("c:\\tmp\\" + archivo);
            // Each checked heading cell must be non-empty and equal, after trimming, to the title
            // at the same position. Any mismatch rolls back, closes and returns false before any
            // row is read.
            for (int j = 1; j < titulos.Length; j++)
                if (xls.GetCellValue(15, j) != null)
                {
                    if (j <= titulos.Length)
                    {
                        if (xls.GetCellValue(15, j).ToString().Trim() != titulos[j - 1].Trim())
                        {
                            Errores = "El formato del archivo que intenta ingresar, no es correcto";
                            idMatriz.Rollback();
                            cnMatriz.Close();
                            return false;

                        }
                    }

                }
                else
                {
                    Errores = "El formato del archivo que intenta ingresar, no es correcto";
                    idMatriz.Rollback();
                    cnMatriz.Close();
                    return false;
                }
            int Grupos = 1;

            colPedido ped = new colPedido();
            try
            {
                // Row 16 is the first data row, and the first row with an empty column 1 ends the
                // data.
                for (int i = 16; i <= xls.RowCount; i++)
                {
                    if (xls.GetCellValue(i, 1) == null)
                    {
                        Grupos++;
                        break;
                    }
                    PedidosNormales pedidoN = new PedidosNormales();
                    // Only columns 7, 14 and 29 are null-guarded. An empty cell in any other
                    // column makes ToString throw, and the catch rolls back and copies the
                    // exception message into Errores.
                    pedidoN.ZON_TER_COL_CP = xls.GetCellValue(i, 1).ToString().Trim();
                    pedidoN.Sector = xls.GetCellValue(i, 2).ToString().Trim();
                    pedidoN.Código = xls.GetCellValue(i, 3).ToString().Trim();
                    pedidoN.Asesora = xls.GetCellValue(i, 4).ToString().Trim();
                    pedidoN.Nueva = xls.GetCellValue(i, 5).ToString().Trim();
                    pedidoN.Ultima_campaña_clasificacion = xls.GetCellValue(i, 6).ToString().Trim();
                    pedidoN.Clasificación = xls.GetCellValue(i, 7) == null ? "" : xls.GetCellValue(i, 7).ToString().Trim();
                    pedidoN.Doble_chequeo = xls.GetCellValue(i, 8).ToString().Trim();
                    pedidoN.Reubicada = xls.GetCellValue(i, 9).ToString().Trim();
                    pedidoN.Fecha_reubicacion = xls.GetCellValue(i, 10).ToString().Trim();
                    pedidoN.Cambio_Dir = xls.GetCellValue(i, 11).ToString().Trim();
                    pedidoN.Fecha_cambio_Dir = xls.GetCellValue(i, 12).ToString().Trim();
                    pedidoN.Direccion = xls.GetCellValue(i, 13).ToString().Trim();
                    pedidoN.Referencia_Direccion = xls.GetCellValue(i, 14)==null?"":xls.GetCellValue(i, 14).ToString().Trim();
                    pedidoN.Telefonos = xls.GetCellValue(i, 15).ToString().Trim();
                    pedidoN.Pedido = xls.GetCellValue(i, 16).ToString().Trim();
                    pedidoN.Documentos = xls.GetCellValue(i, 17).ToString().Trim();
                    pedidoN.Cantidad_Docs = xls.GetCellValue(i, 18).ToString().Trim();
                    pedidoN.Total_cajas_FC = xls.GetCellValue(i, 19).ToString().Trim();
                    pedidoN.Total_cajas = xls.GetCellValue(i, 20).ToString().Trim();
                    pedidoN.Caja_Tipo_A = xls.GetCellValue(i, 21).ToString().Trim();
                    pedidoN.Caja_Tipo_B = xls.GetCellValue(i, 22).ToString().Trim();
                    pedidoN.Caja_tipo_mini_B = xls.GetCellValue(i, 23).ToString().Trim();
                    pedidoN.Interplast = xls.GetCellValue(i, 24).ToString().Trim();
                    pedidoN.Caja_tipo_mini_A = xls.GetCellValue(i, 25).ToString().Trim();
                    pedidoN.Caja_tipo_C = xls.GetCellValue(i, 26).ToString().Trim();
                    pedidoN.Cubicaje_pedidos_normales = xls.GetCellValue(i, 27).ToString().Trim();
                    pedidoN.Total_Unidades_FC = xls.GetCellValue(i, 28).ToString().Trim();
                    pedidoN.Referencia_FC = xls.GetCellValue(i, 29) == null ? "" : xls.GetCellValue(i, 29).ToString().Trim();
                    pedidoN.Descripcion_Referencia_FC = xls.GetCellValue(i, 30).ToString().Trim();
                    pedidoN.Cantidad_FC = xls.GetCellValue(i, 31).ToString().Trim();
                    pedidoN.Cubicaje_Pedidos_FC = xls.GetCellValue(i, 32).ToString().Trim();
                    string documento = "";
                    // documento is re-created as "" on every iteration, so the insert runs for
                    // every row whose Documentos is not blank. A blank-Documentos row is still
                    // added to ped but not counted in rows, which later fails the load.
                    if ((documento.Trim() != pedidoN.Documentos.Trim()))
                    {

                        // The new id is MAX(id_importacion)+1, computed in the same batch and
                        // transaction as the insert, so an empty table starts at 1.
                        Sentencia = "declare @MaxId numeric;select @MaxId =isnull(Max(id_importacion),0)+1  from "+Cuenta+"..importacioncab;";

                        Sentencia += "insert into "+Cuenta+"..importacioncab(Id_Importacion,id_incidencia,imp_FoliodeTransporte,imp_Factura,";
                        Sentencia += " imp_Delivery, imp_SubRuta,imp_DescripcionSubruta, imp_Destinatariodemercancia, imp_Descripciondestinatario,";
                        Sentencia += " imp_Calleynumero,imp_Colonia,imp_Poblacion, imp_CP, imp_CajasTotales, imp_Peso, imp_Volumen,";
                        Sentencia += " imp_Fechadeembarque, imp_fechadecitacliente, imp_ImporteFactura, imp_Ruta_Pallet,imp_Descripcionderutapallet,imp_Archivo,imp_RenglonExcel,imp_TipoMovimiento,imp_ReferenciaDomicilio,imp_telefono)";
                        // imp_Factura is Documentos with uppercase "A", spaces and hyphens
                        // removed, so "A-1002 3" becomes "10023". The same transformation is
                        // repeated in the verification query below. imp_fechadecitacliente comes
                        // from tomorrow at 18:00 (style 112 gives yyyymmdd) passed through a
                        // fh_Gestion function. TipoMovimiento is inserted unquoted.
                        Sentencia += " values(@MaxId ,null,'" + EscapaTexto(pedidoN.Documentos) + "','" + EscapaTexto(pedidoN.Documentos.Replace("A","").Replace(" ","").Replace("-","")) + "','" + EscapaTexto(pedidoN.Pedido) + "','" + EscapaTexto(pedidoN.Sector) + "','"
                            + EscapaTexto(pedidoN.ZON_TER_COL_CP) + "','" + EscapaTexto(pedidoN.Código) + "','" + pedidoN.Asesora.Replace("'","''") + "','" + EscapaTexto(pedidoN.Direccion) + "',null,null,null"
                            + ",'" + EscapaTexto(pedidoN.Total_cajas_FC) + "',null,'" + EscapaTexto(pedidoN.Cubicaje_pedidos_normales) + "',getdate(),fh_Gestion.dbo.DiaFestivoAProximoLaboralxTablaCalendario (dateadd(day,1,rtrim(convert(char(19),getdate(),112))+' 18:00')),null"
                            + ",null,null,'" + EscapaTexto(Path.GetFileName(archivo)) + "'," + i.ToString() + "," + TipoMovimiento + ",'"+EscapaTexto(pedidoN.Referencia_Direccion)+"','"+EscapaTexto(pedidoN.Telefonos.Trim())+"')";

                        BuscaInfo(idMatriz, cnMatriz);

                        documento = pedidoN.Documentos.Trim();
                        // Column 33 marks rows that were inserted.
                        xls.SetCellValue(i, 33, "Procesado");
                        rows++;
                    }
                    ped.Add(pedidoN);
                }

                DataSet dsConsulta = new DataSet();
                // a starts at 16 because ped holds the rows in sheet order from row 16, so each
                // note in column 34 lands on the row that produced that document.
                int a = 16;
                foreach (PedidosNormales p in ped)
                {
                    

                    // Each document is looked up by the same derived invoice number used in the
                    // insert. The uncommitted inserts are visible here because the query runs on
                    // the same transaction.
                    Sentencia = "select * from "+Cuenta+"..importacioncab where imp_factura='" + EscapaTexto(p.Documentos.Replace("A", "").Replace(" ", "").Replace("-", "").Trim())+"'";
                    dsConsulta = BuscaInfo(idMatriz, cnMatriz);
                    if (dsConsulta.Tables[0].Rows.Count == 0)
                    {
                        cargafallida = true;
                        xls.SetCellValue(a, 34, "No se encontro el documento " + p.Documentos.Replace("A", "").Replace(" ", "").Replace("-", "") + " en la base de datos");
                    }
                    a++;
                }

                // Fewer inserts than collected rows means some row had blank Documentos. That
                // alone marks the load as failed even if every lookup succeeded.
                if (rows < ped.Count)
                    cargafallida = true;
                if (cargafallida)
                {
                    idMatriz.Rollback();
                    // The log copy is named logPedidos followed directly by the file name, and it
                    // is saved both after a rollback and after a commit.
                    xls.Save("c:\\tmp\\logPedidos" + Path.GetFileName(archivo));
                    exito = false;

                }
                else
                {

                    idMatriz.Commit();
                    xls.Save("c:\\tmp\\logPedidos" + Path.GetFileName(archivo));
                    exito = true;
                }
            }
            catch (Exception ex)
            {
                idMatriz.Rollback();
                Errores = ex.Message;
                exito = false;

            }
            finally
            {
                // The finally block closes the connection on success, on a counted failure and
                // after an exception, since none of those paths closes it earlier.
                if (cnMatriz.State == ConnectionState.Open)
                    cnMatriz.Close();
            }

            return exito;
        }
    }
}
