// Opens the licence dialog as a program of the product does.
using System;
using System.Windows.Forms;

namespace RegisterDialogExample
{
  static class Program
  {
    [STAThread]
    static void Main()
    {
      Application.EnableVisualStyles();
      new LicenseManagement.RegisterDialog().ShowDialog();
    }
  }
}
