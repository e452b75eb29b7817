// Stand-in for the maker's framework: the dialog buttons OK and Cancel.
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>Closes its dialog with OK, and is the button that Enter presses.</summary>
    public class CyOkButton : Button
    {
        public CyOkButton()
        {
            Text = "OK";
            DialogResult = DialogResult.OK;
        }

        protected override void OnParentChanged(System.EventArgs e)
        {
            base.OnParentChanged(e);
            Form form = Parent as Form;
            if (form != null && form.AcceptButton == null)
            {
                form.AcceptButton = this;
            }
        }
    }

    /// <summary>Closes its dialog with Cancel, and is the button that Escape presses.</summary>
    public class CyCancelButton : Button
    {
        public CyCancelButton()
        {
            Text = "Cancel";
            DialogResult = DialogResult.Cancel;
        }

        protected override void OnParentChanged(System.EventArgs e)
        {
            base.OnParentChanged(e);
            Form form = Parent as Form;
            if (form != null && form.CancelButton == null)
            {
                form.CancelButton = this;
            }
        }
    }
}
