using System.Windows.Forms;

namespace A
{
    /// <summary>
    /// The licence code's message box.
    /// </summary>
    internal static class al
    {
        internal static DialogResult qz(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            return MessageBox.Show(text, caption, buttons, icon, defaultButton);
        }
    }
}
