/*
 * A console helper whose first argument picks a task: "check" compares the product version of the
 * installed camera driver with a candidate driver file and returns 900 when the candidate should
 * be installed; "rs" removes the world SID's access rules from the install folder; "make_blist"
 * writes the users and sessions running a broker process to a file. The install folder and the
 * 64-bit test both depend on whether the ProgramFiles(x86) variable exists. Any exception is
 * printed, and 0 is returned.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text.RegularExpressions;


namespace TSWebCamInstall
{

  class Program
  {
    /// <summary>
    /// Returned when the candidate driver is newer or no installed driver is found; every other
    /// path of Main returns 0.
    /// </summary>
    private const int RESTART_EXIT_CODE = 900;

    public enum WtsInfoClass
    {
      WTSInitialProgram,
      WTSApplicationName,
      WTSWorkingDirectory,
      WTSOEMId,
      WTSSessionId,
      WTSUserName,
      WTSWinStationName,
      WTSDomainName,
      WTSConnectState,
      WTSClientBuildNumber,
      WTSClientName,
      WTSClientDirectory,
      WTSClientProductId,
      WTSClientHardwareId,
      WTSClientAddress,
      WTSClientDisplay,
      WTSClientProtocolType,
      WTSIdleTime,
      WTSLogonTime,
      WTSIncomingBytes,
      WTSOutgoingBytes,
      WTSIncomingFrames,
      WTSOutgoingFrames,
      WTSClientInfo,
      WTSSessionInfo
    }

    [DllImport("Wtsapi32.dll")]
    static extern bool WTSQuerySessionInformation(
      IntPtr hServer, int sessionId, WtsInfoClass wtsInfoClass, out IntPtr ppBuffer, out int pBytesReturned);

    [DllImport("Wtsapi32.dll")]
    static extern void WTSFreeMemory(IntPtr pointer);

    /// <summary>
    /// The trailing backslash lets callers append relative paths directly, as
    /// CheckIfCameraNeedUpdate does with bin\DriverInstaller.exe.
    /// </summary>
    static string GetInstallDir()
    {
      string progFilesx86 = Environment.GetEnvironmentVariable("ProgramFiles(x86)");
      if (progFilesx86 == null)
        return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) +
            @"\TerminalWorks\TSWebCam Pro Server\";
      else
        return progFilesx86 + @"\TerminalWorks\TSWebCam Pro Server\";
    }

    /// <summary>
    /// Treats the presence of ProgramFiles(x86) as meaning 64-bit Windows, the same test
    /// GetInstallDir uses to pick a folder.
    /// </summary>
    private static bool IsWin64()
    {
      string progFilesx86 = Environment.GetEnvironmentVariable("ProgramFiles(x86)");
      if (progFilesx86 == null) // 32-bit
        return false;
      else
        return true;
    }
    
    static int Main(string[] args)
    {
      try
      {
        // With no arguments, args[0] throws; the catch prints the message and 0 is returned.
        // "check" with any other argument count falls through to the remaining tests.
        if (args.Length == 2 && args[0].Equals("check"))
        {
          return CheckIfCameraNeedUpdate(args[1]);
        }else if(args[0].Equals("rs")) // remove "Evryone" access
        {
          RemoveEveryoneAccess();
        }else if(args[0].Equals("make_blist")) // Create the initial broker list file!
        {
          MakeBrokerList();
        }
      }
      catch (Exception ex)
      {
        Console.WriteLine(ex.Message);
      }

      return 0;
    }

    private static void RemoveEveryoneAccess()
    {
      DirectorySecurity dirSec = Directory.GetAccessControl(GetInstallDir());

      SecurityIdentifier everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
      dirSec.PurgeAccessRules(everyone);
      Directory.SetAccessControl(GetInstallDir(), dirSec);
    }

    private static void MakeBrokerList()
    {
      List<string> localBrokerFiles = new List<string>();
      String brokerFileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "blist_install.dat");
      // Any process whose name starts with the prefix counts, and each one adds a line such as
      // "U:user1;S:2". A session without a user name gives "U:SYSTEM;S:2".
      foreach (Process p in Process.GetProcesses())
        if (p.ProcessName.StartsWith("TSWebCamConnectionBroker"))
        {
          String uname = GetUsernameBySessionId(p.SessionId, false);
          localBrokerFiles.Add("U:" + uname + ";S:" + p.SessionId);
        }
      // The last line is the current time in ticks. WriteAllLines replaces any existing file, and
      // the path is printed so the caller can find it.
      localBrokerFiles.Add(DateTime.Now.Ticks + "");
      File.WriteAllLines(brokerFileName, localBrokerFiles.ToArray());
      Console.WriteLine(brokerFileName);
    }
    
    private static int CheckIfCameraNeedUpdate(string driverToInstall)
    {
      string driverInstalled = "";
      string installerPath = GetInstallDir() + @"bin\DriverInstaller.exe";
      if (File.Exists(installerPath))
      {
        Process installCheck = new Process();
        installCheck.StartInfo.FileName = installerPath;
        installCheck.StartInfo.Arguments = @"driverfiles tswcdrv";
        installCheck.StartInfo.UseShellExecute = false;
        installCheck.StartInfo.RedirectStandardOutput = true;
        installCheck.StartInfo.RedirectStandardError = true;
        installCheck.Start();
        // Output is read to its end before WaitForExit, so the child is not left blocked on a full
        // output pipe.
        string output = installCheck.StandardOutput.ReadToEnd();
        Console.WriteLine(installCheck.StandardError.ReadToEnd());
        installCheck.WaitForExit();
        // Matches a drive letter, colon and backslash, then everything up to the last
        // "tswcdrv.sys" on that line, as in C:\Windows\system32\drivers\tswcdrv.sys.
        Regex rx = new Regex(@"(\w:\\.+tswcdrv\.sys)");
        Match matchDrv = rx.Match(output);
        if (matchDrv.Success)
        {
          driverInstalled = matchDrv.Groups[1].Value;
          if (IsWin64())
          {
            // Replace is case-sensitive, so only a lowercase "system32" in the reported path is
            // rewritten.
            driverInstalled = driverInstalled.Replace("system32", "Sysnative"); // in win64 system32 is redirected for 32 bit
          }

          if (File.Exists(driverInstalled) && File.Exists(driverToInstall))
          {
            FileVersionInfo installedDriverVers = FileVersionInfo.GetVersionInfo(driverInstalled);
            FileVersionInfo driverToInstallVers = FileVersionInfo.GetVersionInfo(driverToInstall);
            Version ivers = new Version(installedDriverVers.ProductVersion);
            Version tivers = new Version(driverToInstallVers.ProductVersion);
            if (tivers > ivers )
              return RESTART_EXIT_CODE;
            Console.WriteLine(@"TSWebCam version installed: " + ivers.ToString());
          }
          else
          {
            Console.WriteLine(@"Driver path does not exist.");
          }
        }else
        {
          // When no driver path appears in the output, the camera counts as not installed, so
          // installing is requested.
          Console.WriteLine(@"Camera not installed.");
          return RESTART_EXIT_CODE;
        }
      }
      else
      {
        // A missing installer returns 0, so no install is requested.
        Console.WriteLine(@"Installer app does not exist.");
      }
      return 0;
    }

    public static string GetUsernameBySessionId(int sessionId, bool prependDomain)
    {
      IntPtr buffer;
      int strLen;
      string username = "SYSTEM";
      // strLen counts the terminating null, so a value of 1 or less means an empty name, and
      // "SYSTEM" is kept. The buffer of every successful query is freed.
      if (WTSQuerySessionInformation(System.IntPtr.Zero, sessionId, WtsInfoClass.WTSUserName, out buffer, out strLen))
      {
        if (strLen > 1)
          username = Marshal.PtrToStringAnsi(buffer);
        WTSFreeMemory(buffer);
        if (prependDomain && strLen > 1)
        {
          // The domain is only looked up when a user name was found. An empty domain leaves the
          // bare user name.
          if (WTSQuerySessionInformation(System.IntPtr.Zero, sessionId, WtsInfoClass.WTSDomainName, out buffer, out strLen))
          {
            if (strLen > 1)
              username = Marshal.PtrToStringAnsi(buffer) + "\\" + username;
            WTSFreeMemory(buffer);
          }
        }
      }
      return username;
    }
  }
}
