// Stand-in for Westwind.Web.Controls.jQueryDatePicker: a date text box, without the jQuery calendar.
using System.Web.UI.WebControls;

namespace Westwind.Web.Controls
{
    public class jQueryDatePicker : TextBox { }
}
