using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using A;
using LicenseManagement;
using Xunit;

namespace TSWebCam.Tests
{
  /// <summary>
  /// The licence dialog and the checks it rests on. No key exists, so every licence is refused.
  /// </summary>
  public class LicenceTests : IDisposable
  {
    readonly string folder = Stage.NewFolder();
    readonly string installed = au.ww(0) + "TSWebCam Pro.lic";

    public void Dispose()
    {
      File.Delete(installed);
    }

    string Write(string name, params string[] lines)
    {
      string path = Path.Combine(folder, name);
      File.WriteAllLines(path, lines);
      return path;
    }

    static T Field<T>(RegisterDialog dialog, string name)
    {
      return (T)typeof(RegisterDialog).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
    }

    [Fact]
    public void DialogOpensWithoutALicenceAndSaysSo()
    {
      using (RegisterDialog dialog = new RegisterDialog())
      {
        dialog.Show();
        Label info = Field<Label>(dialog, "labelInfo");
        Assert.Equal(au.xc(0), info.Text);
        Assert.Equal(Color.Red, info.ForeColor);
        Assert.Equal(typeof(RegisterDialog).Assembly.GetName().Version.ToString(), Field<Label>(dialog, "label5").Text);
        Assert.True(Field<Button>(dialog, "buttonRefreshLic").Visible);
        Assert.True(Field<Button>(dialog, "buttonCheckRegistration").Visible);
        Assert.StartsWith("TSWebCam Pro", dialog.Text);
        dialog.Close();
      }
    }

    [Fact]
    public void AnInstalledLicenceThatNoKeyVerifiesIsCorrupt()
    {
      File.WriteAllLines(installed, new[] { "id=L-1", "product=TSWebCam Pro", "machine=" + z.lq(), "type=FLOATING", "signature=AAAA" });
      aj.pq(0);
      Assert.True(aj.aej());
      Assert.Equal(ah.LICENSE_CORRUPT, aj.po);
      Assert.Equal("L-1", aj.pk.mj);
    }

    [Fact]
    public void LicenceFilesThatCannotBeReadOrCheckedGiveNoLicence()
    {
      Assert.Null(aj.aei(Path.Combine(folder, "missing.lic"), 0));
      Assert.Null(aj.aei(Write("unsigned.lic", "id=L-1", "product=TSWebCam Pro", "type=FLOATING"), 0));
      string msg = "";
      Assert.Empty(z.lp(Write("notes.lic", "id=L-1", "not a licence"), ref msg));
      Assert.Equal("notes.lic is not a licence file.", msg);
    }

    [Fact]
    public void FilePacksWithoutAKnownTypeOrAKeyPairAreRefused()
    {
      string msg = "";
      ac pack = z.adz(z.lp(Write("a.pack", "pack=7", "product=TSWebCam Pro"), ref msg), ref msg);
      Assert.Equal(ac.bn.UNKNOWN, pack.nv);
      Assert.Equal("The file pack has no known type.", msg);

      msg = "";
      pack = z.adz(z.lp(Write("b.pack", "pack=7", "product=TSWebCam Pro", "type=FLOATING", "signature=AAAA"), ref msg), ref msg);
      Assert.Equal(ac.bn.FLOATING, pack.nv);
      Assert.Equal(ac.bn.UNKNOWN, z.adw(pack, ref msg, 0));
      Assert.Equal(au.xj(0), msg);
    }
  }
}
