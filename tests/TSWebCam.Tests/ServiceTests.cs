using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using Microsoft.Win32;
using TSWebCamConnectionService;
using TWLogging;
using Xunit;

namespace TSWebCam.Tests
{
  /// <summary>
  /// The connection service as the service manager drives it. Mono reports session 0 for every
  /// process, so a broker that must be found in its session runs in session 0.
  /// </summary>
  public class ServiceTests : IDisposable
  {
    const string ProductKey = @"SOFTWARE\QuaroRio\TSWebCam Pro";
    static readonly string Blist = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "blist_install.dat");
    static readonly string Ini = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TSWebCamServiceSettings.ini");
    readonly Service service = new Service();

    class Service : TSWebCamConnection
    {
      public void Start()
      {
        OnStart(new string[0]);
      }

      public new void Stop()
      {
        OnStop();
      }

      public void Change(SessionChangeReason reason, int sessionId)
      {
        OnSessionChange((SessionChangeDescription)Activator.CreateInstance(typeof(SessionChangeDescription),
          BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { reason, sessionId }, null));
      }
    }

    public ServiceTests()
    {
      TSWebCamConnection._isServiceStop = false;
      ((List<string>)typeof(TSWebCamConnection).GetField("_activeConnections", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
      Stage.KillBrokers();
      using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ProductKey))
        key.SetValue("BrokerDelay", 300, RegistryValueKind.DWord);
    }

    public void Dispose()
    {
      Stage.KillBrokers();
      File.Delete(Blist);
      DisableBroker("False");
      using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ProductKey))
        key.DeleteValue("BrokerDelay", false);
      TSWebCamConnection._isServiceStop = false;
    }

    static void DisableBroker(string value)
    {
      File.WriteAllText(Ini, "[Settings]\r\nDisableBroker=" + value + "\r\n");
    }

    static void WriteBlist(DateTime written, params string[] lines)
    {
      var all = new List<string>(lines);
      if (written != DateTime.MinValue)
        all.Add(written.Ticks.ToString());
      File.WriteAllLines(Blist, all.ToArray());
    }

    [Fact]
    public void StartResumesTheListedBrokersAndDeletesTheList()
    {
      WriteBlist(DateTime.Now, "U:alice;S:2", "U:bob;S:0");
      service.Start();
      Assert.True(Stage.Eventually(() => Stage.Brokers().Length == 1));
      Assert.Equal(new[] { "alice 2" }, Stage.BrokerArgs());
      Assert.False(File.Exists(Blist));
    }

    [Fact]
    public void StartDeletesAnOldListUnusedAndKeepsOneWithoutTicks()
    {
      WriteBlist(DateTime.Now.AddMinutes(-10), "U:alice;S:2");
      service.Start();
      Assert.False(File.Exists(Blist));

      WriteBlist(DateTime.MinValue, "U:alice;S:2");
      service.Start();
      Assert.True(File.Exists(Blist));
      System.Threading.Thread.Sleep(300);
      Assert.Empty(Stage.Brokers());
    }

    [Fact]
    public void ConnectStartsTheBrokerAfterTheDelay()
    {
      Stage.Sessions("2 alice CORP RDP-Tcp#1 RDP -");
      service.Change(SessionChangeReason.RemoteConnect, 2);
      System.Threading.Thread.Sleep(100);
      Assert.Empty(Stage.Brokers());
      Assert.True(Stage.Eventually(() => Stage.Brokers().Length == 1));
      Assert.Equal(new[] { "alice 2" }, Stage.BrokerArgs());
    }

    [Fact]
    public void DisabledBrokerStartsOnlyWhenTheClientAnswers()
    {
      DisableBroker("True");
      Stage.Sessions("0 alice CORP RDP-Tcp#0 RDP -");
      Stage.StartBroker("alice", 0);
      Assert.True(Stage.Eventually(() => Stage.Brokers().Length == 1));
      service.Change(SessionChangeReason.RemoteConnect, 0);
      Assert.True(Stage.Eventually(() => Stage.Brokers().Length == 0));

      service.Change(SessionChangeReason.RemoteDisconnect, 0);
      Stage.Sessions("0 alice CORP RDP-Tcp#0 RDP TSWCD");
      service.Change(SessionChangeReason.RemoteConnect, 0);
      Assert.True(Stage.Eventually(() => Stage.Brokers().Length == 1));
    }

    [Fact]
    public void SessionsWithoutAUserOrARemoteStationAreSkipped()
    {
      Stage.Sessions("3 - CORP Services RDP -", "4 bob CORP Console Console -", "6 dave CORP Console RDP -", "5 carol CORP Console PCoIP -");
      service.Change(SessionChangeReason.RemoteConnect, 3);
      service.Change(SessionChangeReason.ConsoleConnect, 4);
      service.Change(SessionChangeReason.RemoteConnect, 6);
      service.Change(SessionChangeReason.ConsoleConnect, 5);
      Assert.True(Stage.Eventually(() => Stage.Brokers().Length == 1));
      System.Threading.Thread.Sleep(500);
      Assert.Equal(new[] { "carol 5" }, Stage.BrokerArgs());
    }

    [Fact]
    public void DisconnectKillsTheSessionsBrokerAndLogoffDoesNot()
    {
      Stage.Sessions("0 alice CORP RDP-Tcp#0 RDP -");
      Stage.StartBroker("alice", 0);
      Assert.True(Stage.Eventually(() => Stage.Brokers().Length == 1));
      service.Change(SessionChangeReason.SessionLogoff, 0);
      System.Threading.Thread.Sleep(300);
      Assert.Single(Stage.Brokers());
      service.Change(SessionChangeReason.RemoteDisconnect, 0);
      Assert.True(Stage.Eventually(() => Stage.Brokers().Length == 0));
    }

    [Fact]
    public void AfterStopSessionEventsChangeNothing()
    {
      Stage.Sessions("2 alice CORP RDP-Tcp#1 RDP -");
      service.Stop();
      service.Change(SessionChangeReason.RemoteConnect, 2);
      System.Threading.Thread.Sleep(800);
      Assert.Empty(Stage.Brokers());
    }

    [Fact]
    public void ConnectToClientIsTrueOnlyWhenTheClientChannelTakesAWrite()
    {
      Stage.Sessions("2 alice CORP RDP-Tcp#1 RDP TSWCD", "3 bob CORP RDP-Tcp#2 RDP -", "4 carol CORP RDP-Tcp#3 RDP TSWCS1");
      Assert.True(service.ConnectToClient(2, 1));
      Assert.True(service.ConnectToClient(4, 1));
      Assert.False(service.ConnectToClient(3, 3));
      Assert.False(service.ConnectToClient(2, 0));
    }

    [Fact]
    public void LogWritesLinesUpToItsLevelEncryptedUnlessDebug()
    {
      Settings settings = TWLog.Instance.Settings;
      string folder = settings.LogFolder, file = settings.LogFileName;
      bool debug = settings.IsDebug;
      try
      {
        settings.LogFolder = Stage.NewFolder();
        settings.LogFileName = "test.log";
        settings.IsDebug = true;
        TWLog.Instance.Debug("plain line", LogLevel.INFO, true);
        TWLog.Instance.Debug("warning line", LogLevel.WARN, true);
        settings.IsDebug = false;
        TWLog.Instance.Debug("secret line", LogLevel.INFO, true);
        string[] lines = File.ReadAllLines(Path.Combine(settings.LogFolder, "test.log"));
        Assert.Equal(2, lines.Length);
        Assert.EndsWith("INFO plain line", lines[0]);
        Assert.DoesNotContain("secret", lines[1]);
        Convert.FromBase64String(lines[1]);
      }
      finally
      {
        settings.LogFolder = folder;
        settings.LogFileName = file;
        settings.IsDebug = debug;
      }
    }
  }
}
