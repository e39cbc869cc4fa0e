// Stand-in for AjaxControlToolkit.ReorderList: lists its items from ItemTemplate; a postback "reorder:from:to"
// (no drag and drop here) moves an item and updates through its data source the items whose SortOrderField changed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace AjaxControlToolkit
{
    public class ReorderList : Repeater, IPostBackEventHandler
    {
        public string DataKeyField { get; set; }
        public string SortOrderField { get; set; }
        public bool AllowReorder { get; set; }
        public bool PostBackOnReorder { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(RepeaterItem))]
        public ITemplate DragHandleTemplate { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(RepeaterItem))]
        public ITemplate ReorderTemplate { get; set; }

        /// <summary>
        /// Unlike the toolkit's list, this one raises no ItemReorder event, so the new order
        /// reaches the application only through the data source Update calls below.
        /// </summary>
        public void RaisePostBackEvent(string eventArgument)
        {
            string[] partes = (eventArgument ?? "").Split(':');
            if (partes.Length != 3 || partes[0] != "reorder") return;
            DataSourceView vista = ((IDataSource)NamingContainer.FindControl(DataSourceID)).GetView("");
            List<OrderedDictionary> filas = new List<OrderedDictionary>();
            vista.Select(DataSourceSelectArguments.Empty, datos =>
            {
                foreach (object fila in datos)
                {
                    OrderedDictionary campos = new OrderedDictionary(StringComparer.OrdinalIgnoreCase);
                    foreach (PropertyDescriptor p in TypeDescriptor.GetProperties(fila)) campos[p.Name] = p.GetValue(fila);
                    filas.Add(campos);
                }
            });
            int de = int.Parse(partes[1]), a = int.Parse(partes[2]);
            if (de < 0 || de >= filas.Count || a < 0 || a >= filas.Count || de == a) return;
            List<object> orden = filas.ConvertAll(f => f[SortOrderField]);
            OrderedDictionary movida = filas[de];
            filas.RemoveAt(de);
            filas.Insert(a, movida);
            for (int i = 0; i < filas.Count; i++)
            {
                if (Equals(filas[i][SortOrderField], orden[i])) continue;
                filas[i][SortOrderField] = orden[i];
                vista.Update(new OrderedDictionary(), filas[i], null, (n, ex) => ex == null);
            }
            DataBind();
        }
    }
}
