/*
 * Defines nested record types and typed collections for the partial class. OrdenEntrada groups
 * ExcelItems rows under an order number and a key, while colCajas and colPedido hold Cajas and
 * PedidosNormales records. The collections build on CollectionBase, which stores entries as
 * object. Their typed Add methods and indexers limit what goes in, and they cast back on read.
 * Every record field is a plain value with a default, and no logic here links one type to another.
 */
using System;
using System.Data.SqlClient;
using System.Collections;
using System.Collections.Generic;

namespace SylaLio
{
    public partial class clsPersLorraVio
    {
       

        /// <summary>
        /// NoOrdenEntrada and Llave are fields on the collection itself, separate from the items.
        /// Each ExcelItems also carries its own NoOrdenEntrada, and nothing here keeps the two
        /// values equal.
        /// </summary>
        internal class OrdenEntrada : CollectionBase
        {
	        public int NoOrdenEntrada;
            public string Llave;

            /// <summary>
            /// Add takes only ExcelItems, so the cast in the indexer getter succeeds for anything
            /// added through this method.
            /// </summary>
            public void Add(ExcelItems objItemExcel)
            {
                List.Add(objItemExcel);
            }

            /// <summary>
            /// An index outside the list is ignored rather than raising an error. For example, with
            /// Count 3, index 3 or -1 does nothing, while index 2 removes the last item.
            /// </summary>
            public void Remove(int index)
            {
                if (index <= Count - 1 && index >= 0)
                {
                    List.RemoveAt(index);
                }
            }

            /// <summary>
            /// The setter replaces the entry in place. An index outside 0 to Count-1 throws from
            /// the underlying list, for both get and set, because there is no range check here.
            /// </summary>
            public ExcelItems this[int index]
            {
                get
                {
                    return (ExcelItems)List[index];
                }

                set
                {
                    List[index] = value;
                }
            }
        }

        /// <summary>
        /// Holds one row with a quantity, a product and the order number it belongs to. The int
        /// fields default to 0 and the string defaults to null.
        /// </summary>
        internal class ExcelItems
        {
            public int Cantidad;
            public string Producto;
            public int NoOrdenEntrada;
        }

        internal class NoOrden
        {
            public int NumeroOrdenEntrada;
        }

        /// <summary>
        /// Gives read-only indexed access to Cajas with no setter. Removal and Clear still come
        /// from CollectionBase.
        /// </summary>
        internal class colCajas : System.Collections.CollectionBase
        {
            public virtual void  Add(Cajas NewCaja)
            {
                List.Add(NewCaja);
            }
            public virtual Cajas this[int Index]
            {
                get
                {
                    return ((Cajas)List[Index]);
                }

            }

        }

        /// <summary>
        /// Mirrors colCajas for PedidosNormales: a typed Add and a casting getter, with no setter.
        /// </summary>
        internal class colPedido : System.Collections.CollectionBase
        {
            public virtual void Add(PedidosNormales NewPedido)
            {
                List.Add(NewPedido);
            }
            public virtual PedidosNormales this[int Index]
            {
                get
                {
                    return ((PedidosNormales)List[Index]);
                }

            }

        }

        /// <summary>
        /// Each string property starts as an empty string, so it reads as "" until it is assigned.
        /// Numeric-looking values such as TotaldeUnidades and NumerodeCaja are stored as text.
        /// </summary>
        internal class Cajas
        {
            private string m_FechaFacturacion = "";
            public string FechaFacturacion
            {
                get { return m_FechaFacturacion; }
                set { m_FechaFacturacion = value; }
            }
            
            private string m_TipoDocumento = "";
            public string TipoDocumento
            {
                get { return m_TipoDocumento; }
                set { m_TipoDocumento = value; }
            }
            private string m_TipodeOrden = "";
            public string TipoOrden
            {
                get { return m_TipodeOrden; }
                set { m_TipodeOrden = value; }
            }

            private string m_CodigoAsesora = "";
            public string CodigoAsesora
            {
                get { return m_CodigoAsesora; }
                set { m_CodigoAsesora = value; }
            }

            private string m_NombreAsesora = "";
            public string NombreAsesora
            {
                get { return m_NombreAsesora; }
                set { m_NombreAsesora = value; }
            }


            private string m_Documento = "";
            public string Documento
            {
                get { return m_Documento; }
                set { m_Documento = value; }
            }
            private string m_Zona = "";
            public string Zona
            {
                get { return m_Zona; }
                set { m_Zona = value; }
            }
            private string m_Seccion = "";
            public string Seccion
            {
                get { return m_Seccion; }
                set { m_Seccion = value; }
            }
            private string m_NumeroCaja = "";
            public string NumerodeCaja
            {
                get { return m_NumeroCaja; }
                set { m_NumeroCaja = value; }
            }
            private string m_TipodeCaja = "";
            public string TipodeCaja
            {
                get { return m_TipodeCaja; }
                set { m_TipodeCaja = value; }
            }
            private string m_TotalUnidades = "";
            public string TotaldeUnidades
            {
                get { return m_TotalUnidades; }
                set { m_TotalUnidades = value; }
            }
            private string m_CodigoDeBarras = "";
            public string CodigodeBarras
            {
                get { return m_CodigoDeBarras; }
                set { m_CodigoDeBarras = value; }
            }
            
            /// <summary>
            /// Defaults to false until ExisteCabecera is set. This type does not set it.
            /// </summary>
            private bool m_ExisteCabecera = false;

            /// <summary>
            /// Holds a row number that starts at 0 until assigned, so 0 also means it was never
            /// set.
            /// </summary>
            private int m_RenglonExcel = 0;
            public int RenglonExcel
            {
                get { return m_RenglonExcel; }
                set { m_RenglonExcel = value; }
            }

           

            public bool ExisteCabecera
            {
                get { return m_ExisteCabecera; }
                set { m_ExisteCabecera = value; }
            }


        }

        /// <summary>
        /// Has only public fields, each starting as an empty string. Counts such as Cantidad_Docs,
        /// Total_cajas and Cantidad_FC are text, so any arithmetic needs a parse first. An unset
        /// field parses to nothing, since "" is not a number.
        /// </summary>
        internal class PedidosNormales
        {
             public string ZON_TER_COL_CP = "";
             public string Sector = "";
             public string Código = "";
             public string Asesora = "";
             public string Nueva = "";
             public string Ultima_campaña_clasificacion = "";
             public string Clasificación = "";
             public string Doble_chequeo = "";
             public string Reubicada = "";
             public string Fecha_reubicacion = "";
             public string Cambio_Dir = "";
             public string Fecha_cambio_Dir = "";
             public string Direccion = "";
             public string Referencia_Direccion = "";
             public string Telefonos = "";
             public string Pedido = "";
             public string Documentos = "";
             public string Cantidad_Docs = "";
             public string Total_cajas_FC = "";
             public string Total_cajas = "";
             public string Caja_Tipo_A = "";
             public string Caja_Tipo_B = "";
             public string Caja_tipo_mini_B = "";
             public string Interplast = "";
             public string Caja_tipo_mini_A = "";
             public string Caja_tipo_C = "";
             public string Cubicaje_pedidos_normales = "";
             public string Total_Unidades_FC = "";
             public string Referencia_FC = "";
             public string Descripcion_Referencia_FC = "";
             public string Cantidad_FC = "";
             public string Cubicaje_Pedidos_FC = "";

        }


    }


}
