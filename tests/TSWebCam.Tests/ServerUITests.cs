using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using TSWebCamServerUI;
using TWUIFramework.Controls;
using Xunit;

namespace TSWebCam.Tests
{
  /// <summary>
  /// The server dialog as a native host drives it through UIWrapper: strings go in as ANSI pointers.
  /// </summary>
  public class ServerUITests : IDisposable
  {
    readonly List<string> events = new List<string>();
    readonly UIWrapper.UIEventCallback callback;
    readonly int dialog;
    readonly IntPtr comboBox = Ansi("comboBox"), listBox = Ansi("listBoxUsers");

    public ServerUITests()
    {
      callback = OnUIEvent;
      dialog = UIWrapper.Dialog_Ctr("TSWebCamServerUI.ServerDialog", Ansi("TSWebCam Server"), callback);
    }

    public void Dispose()
    {
      Form.Dispose();
    }

    ServerDialog Form
    {
      get { return (ServerDialog)Control.FromHandle(new IntPtr(dialog)); }
    }

    IntPtr OnUIEvent(int id, IntPtr data)
    {
      string text = "";
      if (id == 6 || id == 8)
        text = Marshal.ReadInt32(data).ToString();
      else if (id == 7)
        text = Marshal.PtrToStringAnsi(data);
      events.Add(id + " " + text);
      return IntPtr.Zero;
    }

    static IntPtr Ansi(string text)
    {
      return Marshal.StringToHGlobalAnsi(text);
    }

    static NotifyIcon TrayIcon(ServerDialog form)
    {
      return (NotifyIcon)typeof(ServerDialog).GetField("trayIcon", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
    }

    [Fact]
    public void ComboBoxCallsRoundTrip()
    {
      Assert.Equal(0, UIWrapper.AddComboBoxItem(dialog, comboBox, Ansi("Camera A")));
      Assert.Equal(1, UIWrapper.AddComboBoxItem(dialog, comboBox, Ansi("Camera B")));
      Assert.Equal(0, UIWrapper.InsertComboBoxItem(dialog, comboBox, Ansi("None"), 0));

      UIWrapper.SelectComboBoxIndex(dialog, comboBox, 1);
      Assert.Equal(1, UIWrapper.GetComboBoxSelectedIndex(dialog, comboBox));
      Assert.Equal("Camera A", Marshal.PtrToStringBSTR(UIWrapper.GetComboBoxSelectedItem(dialog, comboBox)));
      UIWrapper.SelectComboBoxIndex(dialog, comboBox, 3);
      UIWrapper.SelectComboBoxItem(dialog, comboBox, Ansi("camera b"));
      Assert.Equal(1, UIWrapper.GetComboBoxSelectedIndex(dialog, comboBox));
      UIWrapper.SelectComboBoxItem(dialog, comboBox, Ansi("Camera B"));
      Assert.Equal(2, UIWrapper.GetComboBoxSelectedIndex(dialog, comboBox));

      Assert.Equal(2, UIWrapper.GetComboBoxIndexOf(dialog, comboBox, Ansi("Camera B")));
      Assert.Equal(-1, UIWrapper.GetComboBoxIndexOf(dialog, comboBox, Ansi("Camera C")));
      UIWrapper.DeleteComboBoxItem(dialog, comboBox, 0);
      Assert.Equal(1, UIWrapper.GetComboBoxIndexOf(dialog, comboBox, Ansi("Camera B")));

      UIWrapper.RemoveComboBoxItems(dialog, comboBox);
      Assert.Equal(-1, UIWrapper.GetComboBoxIndexOf(dialog, comboBox, Ansi("Camera B")));
      Assert.Equal("", Marshal.PtrToStringBSTR(UIWrapper.GetComboBoxSelectedItem(dialog, comboBox)));
    }

    [Fact]
    public void ListBoxCallsSelectByIndexAndText()
    {
      UIWrapper.AddListBoxItem(dialog, listBox, Ansi("alice"));
      UIWrapper.AddListBoxItem(dialog, listBox, Ansi("bob"));
      Assert.Equal(IntPtr.Zero, UIWrapper.GetListBoxSelectedItem(dialog, listBox));

      UIWrapper.SelectListBoxIndex(dialog, listBox, 1);
      Assert.Equal(1, UIWrapper.GetListBoxSelectedIndex(dialog, listBox));
      Assert.Equal("bob", Marshal.PtrToStringBSTR(UIWrapper.GetListBoxSelectedItem(dialog, listBox)));
      UIWrapper.SelectListBoxIndex(dialog, listBox, 2);
      UIWrapper.SelectListBoxItem(dialog, listBox, Ansi("carol"));
      Assert.Equal(1, UIWrapper.GetListBoxSelectedIndex(dialog, listBox));
      UIWrapper.SelectListBoxItem(dialog, listBox, Ansi("alice"));
      Assert.Equal(0, UIWrapper.GetListBoxSelectedIndex(dialog, listBox));

      UIWrapper.RemoveListBoxItems(dialog, listBox);
      Assert.Equal(-1, UIWrapper.GetListBoxSelectedIndex(dialog, listBox));
      Assert.Equal(IntPtr.Zero, UIWrapper.GetListBoxSelectedItem(dialog, listBox));
    }

    [Fact]
    public void EachUserActionReachesTheCallbackWithItsId()
    {
      ServerDialog form = Form;
      Assert.Equal("TSWebCam Server", form.Text);
      UIWrapper.AddComboBoxItem(dialog, comboBox, Ansi("Camera A"));
      UIWrapper.AddComboBoxItem(dialog, comboBox, Ansi("Camera B"));
      UIWrapper.AddListBoxItem(dialog, listBox, Ansi("alice"));
      UIWrapper.AddListBoxItem(dialog, listBox, Ansi("bob"));
      form.Show();
      foreach (string name in new[] { "buttonOK", "buttonCancel", "buttonClearAll", "buttonClearUser", "buttonSaveForAll", "buttonAction" })
        ((Button)form.Controls[name]).PerformClick();
      TrayIcon(form).ContextMenu.MenuItems[0].PerformClick();
      ((TwListBox)form.Controls["listBoxUsers"]).SelectedIndex = 1;
      ((ComboBox)form.Controls["comboBox"]).SelectedIndex = 1;

      Assert.Equal(new[] { "0 ", "1 ", "2 ", "3 ", "4 ", "7 buttonAction", "5 ", "6 1", "8 1" }, events);
    }

    [Fact]
    public void UpdateTrayStatusSetsTheTrayText()
    {
      UIWrapper.UpdateTrayStatus(dialog, Ansi("2 users connected"));
      Assert.Equal("2 users connected", TrayIcon(Form).Text);
    }

    [Fact]
    public void InitializeResolvesTheFrameworkFromTheLibraryFolderOnly()
    {
      Type program = typeof(UIWrapper).Assembly.GetType("TSWebCamServerUI.Program");
      program.GetMethod("Initialize").Invoke(null, null);
      var resolve = (ResolveEventHandler)Delegate.CreateDelegate(typeof(ResolveEventHandler),
        program.GetMethod("AssemblyResolveEventHandler", BindingFlags.NonPublic | BindingFlags.Static));
      // The resolver looks for "<folder>\TWUIFramework.dll". Without MONO_IOMAP, Mono takes that
      // backslash as part of a file name, so the library is laid out under that name too.
      string folder = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
      File.Copy(Path.Combine(folder, "TWUIFramework.dll"), folder + "\\TWUIFramework.dll", true);
      try
      {
        Assert.Equal("TWUIFramework", resolve(null, new ResolveEventArgs("TWUIFramework, Version=1.0.0.0")).GetName().Name);
        Assert.Null(resolve(null, new ResolveEventArgs("TWUIFramework.resources, Version=1.0.0.0")));
        Assert.Null(resolve(null, new ResolveEventArgs("Capabilities, Version=1.0.0.0")));
      }
      finally
      {
        File.Delete(folder + "\\TWUIFramework.dll");
      }
    }
  }
}
