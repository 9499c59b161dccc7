using System;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TSWebCam.Tests
{
  /// <summary>
  /// What the tests share: the stand-ins' folder, the session file, shell commands and broker processes.
  /// </summary>
  static class Stage
  {
    public static string StubBin
    {
      get
      {
        for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
          if (Directory.Exists(Path.Combine(dir.FullName, "stubs", "bin")))
            return Path.Combine(dir.FullName, "stubs", "bin");
        throw new DirectoryNotFoundException("stubs/bin: run make in stubs first");
      }
    }

    public static string NewFolder()
    {
      string dir = Path.Combine(Path.GetTempPath(), "tswebcam-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(dir);
      return dir;
    }

    /// <summary>Writes the Remote Desktop stand-in's session file and points it there.</summary>
    public static void Sessions(params string[] lines)
    {
      string file = Path.Combine(NewFolder(), "sessions.txt");
      File.WriteAllLines(file, lines);
      Environment.SetEnvironmentVariable("WTS_SESSIONS_FILE", file);
    }

    public static void Sh(string command, string workingDirectory = null)
    {
      var start = new ProcessStartInfo("/bin/sh", "-c \"" + command.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"");
      start.UseShellExecute = false;
      start.WorkingDirectory = workingDirectory ?? Environment.CurrentDirectory;
      using (var p = Process.Start(start))
        p.WaitForExit();
    }

    public static Process[] Brokers()
    {
      return Process.GetProcessesByName("TSWebCamConnectionBroker");
    }

    /// <summary>The "user session" arguments of each running broker stand-in.</summary>
    public static string[] BrokerArgs()
    {
      var args = new System.Collections.Generic.List<string>();
      foreach (Process p in Brokers())
      {
        string[] cmdline = File.ReadAllText("/proc/" + p.Id + "/cmdline").TrimEnd('\0').Split('\0');
        args.Add(string.Join(" ", cmdline, 1, cmdline.Length - 1));
      }
      return args.ToArray();
    }

    public static Process StartBroker(string user, int session)
    {
      return Process.Start(Path.Combine(StubBin, "TSWebCamConnectionBroker"), user + " " + session);
    }

    /// <summary>
    /// Kills every broker and waits until each is reaped. One that the helper started is init's child;
    /// until init reaps it, Mono's ProcessName throws for it and ends the service's process scans.
    /// </summary>
    public static void KillBrokers()
    {
      foreach (Process p in Brokers())
      {
        int id = p.Id;
        p.Kill();
        Eventually(() => !Directory.Exists("/proc/" + id));
      }
    }

    /// <summary>Polls until the condition holds or about five seconds pass.</summary>
    public static bool Eventually(Func<bool> condition, int milliseconds = 5000)
    {
      var clock = Stopwatch.StartNew();
      while (!condition())
      {
        if (clock.ElapsedMilliseconds > milliseconds)
          return false;
        System.Threading.Thread.Sleep(50);
      }
      return true;
    }
  }
}
