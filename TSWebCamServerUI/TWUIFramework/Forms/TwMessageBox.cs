using System.Windows.Forms;

namespace TWUIFramework.Forms
{
   /// <summary>
   /// The framework's message box.
   /// </summary>
   public static class TwMessageBox
   {
      public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
      {
         return MessageBox.Show(text, caption, buttons, icon);
      }
   }
}
