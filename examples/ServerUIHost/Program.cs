// The native host's part, and no more: it loads TSWebCamServerUI.dll from the folder it ships in,
// creates the server dialog through UIWrapper, fills it by control name and runs it. Its callback
// prints each user action and closes the dialog on OK and Cancel.
// Usage: ServerUIHost.exe PATH/TSWebCamServerUI.dll
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace ServerUIHost
{
  static class Program
  {
    static Type wrapper;
    static Type callbackIds;
    static int dialog;
    // Kept alive while the dialog runs, as a native host keeps its callback.
    static Delegate callback;

    [STAThread]
    static void Main(string[] args)
    {
      Assembly ui = Assembly.LoadFrom(args[0]);
      ui.GetType("TSWebCamServerUI.Program").GetMethod("Initialize").Invoke(null, null);
      wrapper = ui.GetType("TSWebCamServerUI.UIWrapper");
      callbackIds = wrapper.GetNestedType("UIEventCallbackID", BindingFlags.NonPublic);
      callback = Delegate.CreateDelegate(wrapper.GetNestedType("UIEventCallback"), typeof(Program).GetMethod("OnUIEvent", BindingFlags.NonPublic | BindingFlags.Static));

      dialog = (int)Call("Dialog_Ctr", "TSWebCamServerUI.ServerDialog", Ansi("TSWebCam Server"), callback);
      foreach (string camera in new[] { "Camera 1", "Camera 2" })
        Call("AddComboBoxItem", dialog, Ansi("comboBox"), Ansi(camera));
      foreach (string user in new[] { "alice", "bob", "carol" })
        Call("AddListBoxItem", dialog, Ansi("listBoxUsers"), Ansi(user));
      Call("UpdateTrayStatus", dialog, Ansi("3 users"));
      Call("Show", dialog, 1);
      Console.WriteLine("Dialog closed.");
    }

    static IntPtr OnUIEvent(int id, IntPtr data)
    {
      string name = Enum.GetName(callbackIds, id);
      string text = "";
      if (name == "LBSelIndexChanged" || name == "CBSelIndexChanged")
        text = Marshal.ReadInt32(data).ToString();
      else if (name == "OnButtonClick")
        text = Marshal.PtrToStringAnsi(data);
      Console.WriteLine(id + " " + name + " " + text);
      if (data != IntPtr.Zero)
        Marshal.FreeHGlobal(data);
      if (name == "OK" || name == "Cancel")
        Call("CloseDialog", dialog);
      return IntPtr.Zero;
    }

    static object Call(string method, params object[] args)
    {
      return wrapper.GetMethod(method).Invoke(null, args);
    }

    static IntPtr Ansi(string text)
    {
      return Marshal.StringToHGlobalAnsi(text);
    }
  }
}
