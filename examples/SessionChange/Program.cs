// The part of the Windows service manager that only Windows does here: it starts the service, delivers
// session changes to it, waits for the broker threads and stops it.
// Usage: SessionChange.exe REASON:SESSION ...   for example RemoteConnect:2 RemoteDisconnect:2
using System;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using TSWebCamConnectionService;

namespace SessionChange
{
  static class Program
  {
    const BindingFlags NonPublic = BindingFlags.NonPublic | BindingFlags.Instance;

    static void Main(string[] args)
    {
      TSWebCamConnection service = new TSWebCamConnection();
      Call(service, "OnStart", (object)new string[0]);
      foreach (string arg in args)
      {
        string[] parts = arg.Split(':');
        SessionChangeReason reason = (SessionChangeReason)Enum.Parse(typeof(SessionChangeReason), parts[0]);
        object change = Activator.CreateInstance(typeof(SessionChangeDescription), NonPublic, null, new object[] { reason, int.Parse(parts[1]) }, null);
        Console.WriteLine("Session change: " + reason + ", session " + parts[1]);
        Call(service, "OnSessionChange", change);
      }
      // Brokers start after the service's broker delay, on threads of its own.
      Thread.Sleep((int)Call(service, "GetProcesStartDelayTime") + 1000);
      Call(service, "OnStop");
    }

    static object Call(object service, string method, params object[] args)
    {
      return typeof(TSWebCamConnection).GetMethod(method, NonPublic).Invoke(service, args);
    }
  }
}
