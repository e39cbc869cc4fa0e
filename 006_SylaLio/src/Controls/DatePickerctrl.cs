using System.Web.UI;
using System.Web.UI.WebControls;

namespace iX.Controls
{
    /// <summary>
    /// Captura de fecha: una caja de texto que se habilita o deshabilita con Habilita.
    /// </summary>
    public class DatePickerctrl : UserControl
    {
        private readonly TextBox txtFecha = new TextBox();

        public string Text
        {
            get { EnsureChildControls(); return txtFecha.Text; }
            set { EnsureChildControls(); txtFecha.Text = value; }
        }

        public void Habilita(bool bHabilita)
        {
            EnsureChildControls();
            txtFecha.Enabled = bHabilita;
        }

        protected override void CreateChildControls()
        {
            txtFecha.ID = "txtFecha";
            Controls.Add(txtFecha);
        }
    }
}
