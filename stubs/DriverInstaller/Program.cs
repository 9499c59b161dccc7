// Stand-in for the installer's driver tool DriverInstaller.exe, in the one form that
// TSWebCamInstall calls: "driverfiles NAME" prints the full Windows path of each installed
// file of driver NAME, and nothing when the driver is not installed.
using System;
using System.IO;

namespace DriverInstaller
{
  static class Program
  {
    static int Main(string[] args)
    {
      if (args.Length == 2 && args[0] == "driverfiles")
      {
        string driverFile = Environment.ExpandEnvironmentVariables(@"%SystemRoot%\system32\drivers\" + args[1] + ".sys");
        if (File.Exists(driverFile))
          Console.WriteLine(driverFile);
      }
      return 0;
    }
  }
}
