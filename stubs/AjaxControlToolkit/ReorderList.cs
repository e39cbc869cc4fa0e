// Stand-in for AjaxControlToolkit.ReorderList: lists its items from ItemTemplate; no drag-and-drop reordering.
using System.Web.UI;
using System.Web.UI.WebControls;

namespace AjaxControlToolkit
{
    public class ReorderList : Repeater
    {
        public string DataKeyField { get; set; }
        public string SortOrderField { get; set; }
        public bool AllowReorder { get; set; }
        public bool PostBackOnReorder { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(RepeaterItem))]
        public ITemplate DragHandleTemplate { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(RepeaterItem))]
        public ITemplate ReorderTemplate { get; set; }
    }
}
