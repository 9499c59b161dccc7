using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using Xunit;

namespace TSWebCam.Tests
{
  /// <summary>
  /// TSWebCamInstall.exe through its Main, as the installer calls it. The stand-in system drive lies in
  /// the working directory: the "C:" folder that Mono's process start uses, and files named by their
  /// whole Windows path for its file calls.
  /// </summary>
  public class InstallerTests : IDisposable
  {
    const string Tool = @"C:\Program Files (x86)\TerminalWorks\TSWebCam Pro Server\bin\DriverInstaller.exe";
    const string Installed = @"C:\Windows\system32\drivers\tswcdrv.sys";
    readonly string drive = Stage.NewFolder();
    readonly string oldDirectory = Environment.CurrentDirectory;

    public InstallerTests()
    {
      Environment.CurrentDirectory = drive;
      Environment.SetEnvironmentVariable("ProgramFiles(x86)", @"C:\Program Files (x86)");
      Environment.SetEnvironmentVariable("SystemRoot", @"C:\Windows");
      Stage.Sh(@"ln -s '" + Installed + @"' 'C:\Windows\Sysnative\drivers\tswcdrv.sys'");
    }

    public void Dispose()
    {
      Environment.CurrentDirectory = oldDirectory;
      Stage.KillBrokers();
    }

    static int Main(out string output, params string[] args)
    {
      var entry = Assembly.Load("TSWebCamInstall").EntryPoint;
      var oldOut = Console.Out;
      var writer = new StringWriter();
      Console.SetOut(writer);
      try
      {
        return (int)entry.Invoke(null, new object[] { args });
      }
      finally
      {
        Console.SetOut(oldOut);
        output = writer.ToString();
      }
    }

    void InstallTool()
    {
      string real = Tool.Substring(0, 2) + Tool.Substring(2).Replace('\\', '/');
      Directory.CreateDirectory(Path.GetDirectoryName(real));
      File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DriverInstaller.exe"), real);
      Stage.Sh("chmod +x '" + real + "' && ln -s '" + real + "' '" + Tool + "'");
    }

    /// <summary>A PE file whose version resource carries the given ProductVersion.</summary>
    static void WriteDriver(string path, string productVersion)
    {
      string name = "drv" + Guid.NewGuid().ToString("N");
      var builder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(name), AssemblyBuilderAccess.Save);
      builder.DefineDynamicModule(name, name + ".dll");
      builder.DefineVersionInfoResource("tswcdrv", productVersion, "", "", "");
      builder.Save(name + ".dll");
      File.Move(name + ".dll", path);
    }

    [Fact]
    public void CheckAsksForRestartOnlyForANewerOrMissingDriver()
    {
      string output;
      Assert.Equal(0, Main(out output, "check", "new.sys"));
      Assert.Contains("Installer app does not exist.", output);

      InstallTool();
      Assert.Equal(900, Main(out output, "check", "new.sys"));
      Assert.Contains("Camera not installed.", output);

      WriteDriver(Installed, "2.0");
      WriteDriver("new.sys", "2.1");
      Assert.Equal(900, Main(out output, "check", "new.sys"));

      WriteDriver("same.sys", "2.0");
      Assert.Equal(0, Main(out output, "check", "same.sys"));
      Assert.Contains("TSWebCam version installed: 2.0", output);

      WriteDriver("odd.sys", "two");
      Assert.Equal(0, Main(out output, "check", "odd.sys"));
      Assert.DoesNotContain("TSWebCam version installed", output);
    }

    [Fact]
    public void MakeBlistListsEachRunningBrokerWithItsUser()
    {
      // Mono reports session 0 for every process, so the brokers run in session 0 here.
      Stage.Sessions("0 alice DOMAIN RDP-Tcp#1 RDP -");
      Stage.StartBroker("alice", 0);
      Assert.True(Stage.Eventually(() => Stage.Brokers().Length == 1));
      string output;
      Assert.Equal(0, Main(out output, "make_blist"));
      string file = output.Trim();
      string[] lines = File.ReadAllLines(file);
      Assert.Equal(new[] { "U:alice;S:0" }, new[] { lines[0] });
      Assert.Equal(2, lines.Length);
      Assert.True(new DateTime(long.Parse(lines[1])) > DateTime.Now.AddMinutes(-1));

      Stage.Sessions("0 - DOMAIN Services Console -");
      Main(out output, "make_blist");
      Assert.Equal("U:SYSTEM;S:0", File.ReadAllLines(file)[0]);
      File.Delete(file);
    }

    [Fact]
    public void NoArgumentsPrintsTheMessageAndExitsZero()
    {
      string output;
      Assert.Equal(0, Main(out output));
      Assert.NotEqual("", output.Trim());
    }
  }
}
