/*
 * Runs as a Windows service that starts and ends a per-session broker process as users connect to
 * and disconnect from sessions, and offers -install/-uninstall when launched interactively.
 * Session events reach OnSessionChange, which under a lock records the session ID in a static list
 * and hands the work to a new thread. StartTSWebCamConnectionBroker waits a registry-set delay,
 * checks for a running broker in that session and then calls the native StartConnectionBroker
 * export. KillTSWebCamConnectionBroker ends the broker found in a session. An INI setting can
 * disable brokers; a broker is then started only when ConnectToClient can write to a virtual
 * channel in the session. At start, StartBrokersIfNeeded replays user/session pairs from a data
 * file whose timestamp line is under ten minutes old, and OnStop sets a static flag that makes
 * later session events return at once.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Configuration.Install;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using TWLogging;


namespace TSWebCamConnectionService
{
    public class TSWebCamConnection : System.ServiceProcess.ServiceBase
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Session IDs, as decimal text, that already had a broker start or kill dispatched; it
        /// blocks a second start when several connect events arrive for one session and is cleared
        /// on disconnect.
        /// </summary>
        static List<string> _activeConnections = new List<string>();
        /// <summary>
        /// Set by OnStop and read first in OnSessionChange; once true, every later session event is
        /// ignored for the rest of the process.
        /// </summary>
        internal static bool _isServiceStop = false;
        /// <summary>
        /// Serializes the body of OnSessionChange so the contains-then-add on _activeConnections
        /// cannot interleave between concurrent notifications.
        /// </summary>
        private Object sessionChangeLock = new Object();

        #region DLL imports
        /// <summary>
        /// Native export that launches the broker for a user and session; the user name is passed
        /// as a wide-character buffer with cdecl calling. It is called from background threads and
        /// from StartBroker.
        /// </summary>
        [DllImport(@"TSWebCamHelper.dll", CallingConvention = CallingConvention.Cdecl, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern void StartConnectionBroker(StringBuilder Username, int sessionId);

        #endregion

        /// <summary>
        /// Interactive launch acts only on "-install" or "-uninstall" as the first argument; any
        /// other argument, or none, exits doing nothing. Non-interactive launch, as by the service
        /// control manager, runs the service.
        /// </summary>
        private static void Main(string[] args)
        {
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            if (Environment.UserInteractive)
            {                
                if (args.Length > 0)
                {
                    switch (args[0])
                    {
                        case "-install":
                            try
                            {
                                ManagedInstallerClass.InstallHelper(new string[] { Assembly.GetExecutingAssembly().Location });
                            }
                            catch (Exception exception)
                            {
                                MessageBox.Show(exception.Message);
                                return;
                            }                            
                            // The service is started only when installation succeeded.
                            ServiceController sc = new ServiceController("TSWebCam Connection Service");
                            // The name given to the controller must equal the ServiceName set in
                            // the constructor, or the installed service cannot be found to start.
                            sc.Start();
                        break;
                        case "-uninstall":
                            try
                            {
                                // "/u" makes the same helper uninstall; a failure is only shown in
                                // a message box.
                                ManagedInstallerClass.InstallHelper(new string[] { "/u", Assembly.GetExecutingAssembly().Location });
                            }
                            catch (Exception exception)
                            {
                                MessageBox.Show(exception.Message);
                            }
                        break;
                    }
                }                
            }
            else
            {
                Run(new TSWebCamConnection());
            }
        }

        private static void WriteException(Exception ex)
        {

        }

        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
           
        }

        /// <summary>
        /// Public Constructor for WindowsService.
        /// - Put all of your Initialization code here.
        /// </summary>
        public TSWebCamConnection()
        {
            this.InitializeComponent();
            this.ServiceName = "TSWebCam Connection Service";
            this.EventLog.Source = "TSWebCam Connection Service";
            // The source below is registered under this log.
            this.EventLog.Log = "Application";
            base.CanHandlePowerEvent = true;
            // Without this flag the service control manager delivers no session events and
            // OnSessionChange never runs.
            base.CanHandleSessionChangeEvent = true;
            base.CanPauseAndContinue = true;
            base.CanShutdown = true;
            base.CanStop = true;
            // CreateEventSource throws for a source that already exists, so it is called only when
            // the source is missing; creating one needs administrative rights.
            if (!EventLog.SourceExists("TSWebCam Connection Service"))
            {
                EventLog.CreateEventSource("TSWebCam Connection Service", "Application");
            }

        }

        /// <summary>
        /// True for any OS whose major version is 5; it selects the older channel API in
        /// ConnectToClient and decides whether logoff events end the broker.
        /// </summary>
        public static bool IsWin2003()
        {
            return System.Environment.OSVersion.Version.Major == 5;
        }

        /// <summary>
        /// Method is executed on session change
        /// </summary>
        /// <param name="changeDescription"></param>
        protected override void OnSessionChange(SessionChangeDescription changeDescription)
        {
            try
            {
                // Returns before logging or touching the session list, and also skips
                // base.OnSessionChange at the end.
                if (_isServiceStop) return;                
                TWLog.Instance.Initialize();                
                // Get session info
                SessionInfo sessionInfo = TSManager.GetSessionInfo(changeDescription.SessionId);
                // GetSessionInfo returns empty strings for fields it could not query, so this
                // concatenation does not meet nulls from that lookup.
                TWLog.Instance.Debug("[SESSION=" + changeDescription.SessionId + "] Session changed, Reason: " + changeDescription.Reason + ", SessionId: " + changeDescription.SessionId + ", UserName: " + sessionInfo.UserName + ", WinStationName: " + sessionInfo.WinStationName, LogLevel.INFO, true);

                lock (sessionChangeLock)
                {
                    // Connect-type and disconnect-type reasons are grouped; other reasons such as
                    // lock or unlock match no case and change nothing.
                    switch (changeDescription.Reason)
                    {
                        case SessionChangeReason.ConsoleConnect:
                        case SessionChangeReason.RemoteConnect:
                        case SessionChangeReason.SessionLogon:
                            // Start Connection broker only for users
                            if (SessionChangeReason.ConsoleConnect == changeDescription.Reason && !printManagement.WtsApi32.VDP_IsPCoIPSession(sessionInfo.SessionID))
                            {
                                // A console connect is acted on only when VDP_IsPCoIPSession holds
                                // for the session; otherwise the event is dropped.
                                break;
                            }
                            // The key is the session ID as text, e.g. session 3 becomes "3"; a
                            // second connect for session 3 before any disconnect does nothing.
                            if (!_activeConnections.Contains(sessionInfo.SessionID.ToString()))
                            {
                                //add this condition to avoid lanuch brocastpo in none-user-session
                                if (null != sessionInfo.UserName && !sessionInfo.UserName.Equals("") && sessionInfo.WinStationName != null && (sessionInfo.WinStationName.StartsWith("RDP-") || sessionInfo.WinStationName.StartsWith("ICA-") || sessionInfo.WinStationName.StartsWith("Session#") || printManagement.WtsApi32.VDP_IsPCoIPSession(sessionInfo.SessionID)))
                                {
                                    TWLog.Instance.Debug("[SESSION=" + changeDescription.SessionId + "] RemoteConnect -> connection broker for session id " + changeDescription.SessionId + " started ...", LogLevel.INFO, true);
                                    // The ID is recorded before the thread is chosen, so even when
                                    // the broker is disabled and a kill is dispatched instead,
                                    // later connects for this session are ignored until a
                                    // disconnect removes it.
                                    _activeConnections.Add(sessionInfo.SessionID.ToString());
                                    // The thread method reads this list by position: index 0 the
                                    // user name string, index 1 the boxed session ID.
                                    List<Object> parameters = new List<Object>();
                                    parameters.Add(sessionInfo.UserName);
                                    parameters.Add(changeDescription.SessionId);
                                    // Decision: disabled and a client answers on the channel,
                                    // start; not disabled, start; disabled with no client, end any
                                    // broker in the session. IsBrokerDisabled rereads the INI file
                                    // on each call, and HasClient runs on this thread while the
                                    // lock is held.
                                    if (IsBrokerDisabled() && HasClient(changeDescription.SessionId))
                                    {
                                        Thread t = new Thread(new ParameterizedThreadStart(StartTSWebCamConnectionBroker));
                                        t.Start(parameters);
                                    }
                                    else if (!IsBrokerDisabled()) {
                                        Thread t = new Thread(new ParameterizedThreadStart(StartTSWebCamConnectionBroker));
                                        t.Start(parameters);
                                    }
                                    else
                                    {
                                        // End process with broker
                                        Thread t = new Thread(new ParameterizedThreadStart(KillTSWebCamConnectionBroker));
                                        t.Start(changeDescription.SessionId);
                                    }
                                    
                                }
                            }
                            break;
                        case SessionChangeReason.ConsoleDisconnect:
                        case SessionChangeReason.RemoteDisconnect:
                        case SessionChangeReason.SessionLogoff:
                            // Logoff ends the broker only when the major version is 5; on other
                            // versions only disconnect events reach the kill below.
                            if (SessionChangeReason.SessionLogoff == changeDescription.Reason && !IsWin2003())
                            {
                                break;
                            }                            

                            // Console disconnect is handled only for sessions passing
                            // VDP_IsPCoIPSession, matching the console-connect check.
                            if (SessionChangeReason.ConsoleDisconnect == changeDescription.Reason && !printManagement.WtsApi32.VDP_IsPCoIPSession(sessionInfo.SessionID))
                            {
                                break;
                            }

                            TWLog.Instance.Debug("[SESSION=" + changeDescription.SessionId + "] RemoteDisconnect -> end connection broker for session id " + changeDescription.SessionId + " started ...", LogLevel.INFO, true);
                            // Removing the ID lets a later connect for the same session start a
                            // broker again; removing an absent ID does nothing.
                            _activeConnections.Remove(sessionInfo.SessionID.ToString());
                            int sessionId = changeDescription.SessionId;
                            // End process with broker
                            Thread tProcessEnd = new Thread(new ParameterizedThreadStart(KillTSWebCamConnectionBroker));
                            // The kill runs on its own thread so the handler does not wait for
                            // process enumeration.
                            tProcessEnd.Start(sessionId);
                            TWLog.Instance.Debug("[SESSION=" + changeDescription.SessionId + "] OnSessionChange completed", LogLevel.INFO, true);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {                
                // Failures in session lookup or dispatch are only logged; base.OnSessionChange
                // still runs after the catch.
                TWLog.Instance.Debug("[SESSION=" + changeDescription.SessionId + "] Exception in SessionChange, message: " + ex.Message, LogLevel.INFO, true);
            }
            TWLog.Instance.Debug("[SESSION=" + changeDescription.SessionId + "] OnSessionChange completed", LogLevel.INFO, true);
            base.OnSessionChange(changeDescription);
        }

        /// <summary>
        /// Force to kill connection broker process
        /// </summary>
        /// <param name="obj">Session ID</param>
        private void KillTSWebCamConnectionBroker(Object obj)
        {
            // The cast expects the boxed int passed by OnSessionChange and sits outside the try,
            // so any other argument type throws here.
            int sessionId = (int)obj;
            TWLog.Instance.Debug("[SESSION=" + sessionId + "]  before end broker process ...", LogLevel.INFO, true);
            try
            {
                Process[] processList = Process.GetProcesses();
                foreach (Process p in processList)
                {
                    // Matches by substring of the process name plus session; the break stops after
                    // the first match, so only one broker per session is ended per call.
                    if (p.ProcessName.Contains("TSWebCamConnectionBroker") && p.SessionId == sessionId)
                    {
                        p.Kill();
                        TWLog.Instance.Debug("[SESSION=" + sessionId + "]  End process,  ProcessName: " + p.ProcessName + "  Id: " + p.Id + "  SessionId: " + p.SessionId, LogLevel.INFO, true);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                TWLog.Instance.Debug("Exception in end broker process, message: " + ex.Message, LogLevel.INFO, true);
            }
        }

        /// <summary>
        /// Probes for a client end of the virtual channel by opening a channel and writing zero
        /// bytes, up to connectRetries times with no pause between tries. Zero retries or any
        /// exception yields false, and a negative sessionId means the service's own session.
        /// </summary>
        public bool ConnectToClient(int sessionId, int connectRetries)
        {          
          if (sessionId < 0)
            {
              sessionId = Process.GetCurrentProcess().SessionId;
          }

          IntPtr hChannel = IntPtr.Zero;

            try
            {
                for (int i = 0; i < connectRetries; i++)
                {
                    //First use the new Win7-only API.
                    if (!IsWin2003())
                    {
                        // TSWebCam client is using Win7 API. So we can check if the client is started
                        hChannel = printManagement.WtsApi32.WTSVirtualChannelOpenEx(sessionId, "TSWCD", 1);
                    }

                    // When the Ex open was skipped (major version 5) or returned zero, the older
                    // open call with a second channel name is tried.
                    if (IntPtr.Zero == hChannel)
                    {
                        hChannel = printManagement.WtsApi32.WTSVirtualChannelOpen(System.IntPtr.Zero, sessionId, "TSWCS1");
                    }
                    if (IntPtr.Zero != hChannel)
                    {
                        int bytesWritten;
                        // A successful zero-length write counts as proof that a client is
                        // listening; the finally block still closes the handle before true is
                        // returned.
                        if (printManagement.WtsApi32.WTSVirtualChannelWrite(hChannel, new Byte[0], 0, out bytesWritten))
                        {
                            return true;
                        }
                        else
                        {
                          // Closing and zeroing here lets the next try reopen cleanly and keeps
                          // the finally block from closing the same handle twice.
                          printManagement.WtsApi32.WTSVirtualChannelClose(hChannel);
                          hChannel = IntPtr.Zero;
                        }
                    }
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (hChannel != IntPtr.Zero)
                {
                  printManagement.WtsApi32.WTSVirtualChannelClose(hChannel);
                }
            }
        }

        /// <summary>
        /// Method to check if the start of the broker process is disabled
        /// </summary>
        /// <returns>True if connection broker start is disabled</returns>
        private bool IsBrokerDisabled()
        {
            // The INI file lives beside the service executable; a missing file, section or key
            // yields the default "False".
            IniFile serviceConfigFile = new IniFile(ThisAssemblyDirectory + "\\TSWebCamServiceSettings.ini");
            String isDisabled = serviceConfigFile.IniReadValue("Settings", "DisableBroker", "False");
            TWLog.Instance.Debug("Broker start disabled: " + isDisabled, LogLevel.INFO, true);
            // Case-insensitive substring test: "True", "TRUE" or " true" all disable the broker;
            // any value without "true" leaves it enabled.
            if (isDisabled.ToLower().Contains("true"))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Checks if the Client is connected to the session
        /// </summary>
        /// <param name="sessionId">Current SessionID</param>
        /// <returns></returns>
        private bool HasClient(int sessionId)
        {
            TWLog.Instance.Debug("[SESSION=" + sessionId + "] Session check if client exists.", LogLevel.INFO, true);
            try
            {
                // A single attempt, so the answer reflects the channel state at the moment of the
                // session event.
                bool clientPresent = ConnectToClient(sessionId, 1);
                TWLog.Instance.Debug("[SESSION=" + sessionId + "] Session check if client exists, result: " + clientPresent, LogLevel.INFO, true);
                return clientPresent;
            }
            catch (Exception ex)
            {
                TWLog.Instance.Debug("[SESSION=" + sessionId + "] Session check if client exists. Exception: " + ex.Message, LogLevel.INFO, true);
                TWLog.Instance.Debug("[SESSION=" + sessionId + "] Session check if client exists. StackTrace: " + ex.StackTrace, LogLevel.INFO, true);
            }
            return false;
        }
        /// <summary>
        /// Thread method to start connection broker
        /// </summary>
        /// <param name="parameters">User name and session ID for the broker</param>
        private void StartTSWebCamConnectionBroker(Object parameters)
        {
            StringBuilder Username = new StringBuilder();
            int sessionId = 0;

            // Element order is fixed by OnSessionChange: index 0 user name, index 1 session ID.
            Username.Append((string)((List<Object>)parameters)[0]);

            sessionId = (int)((List<Object>)parameters)[1];

            // First check if there is another process in this session
            bool startProcess = true;
            int sleepTime = this.GetProcesStartDelayTime();
            //
            // START Connection broker
            //
            TWLog.Instance.Debug("[SESSION=" + sessionId + "]  before start TSWebCamConnectionBroker.exe ...", LogLevel.INFO, true);
            // The existing-broker check comes only after this wait, so a broker that appears
            // during the delay prevents a second launch.
            try
            {
                // Wait for broker to reinit if user is reconected
                Thread.Sleep(sleepTime);
            }
                catch (Exception ex)
            {
                TWLog.Instance.Debug("[SESSION=" + sessionId + "] Exception in StartTSWebCamConnectionBroker, message: " + ex.Message, LogLevel.INFO, true);
        }

            try
            {
                Process[] processList = Process.GetProcesses();
                foreach (Process p in processList)
                {
                    // Any broker already in the session suppresses the launch; unlike the kill
                    // loop, every process is checked.
                    if (p.ProcessName.Contains("TSWebCamConnectionBroker") && p.SessionId == sessionId)
                    {
                        startProcess = false;
                    }
                }
                if (startProcess)
                {
                    //Start broker
                    TWLog.Instance.Debug("[SESSION=" + sessionId + "]  starting TSWebCamConnectionBroker.exe ...", LogLevel.INFO, true);
                    StartConnectionBroker(Username, sessionId);
                }
            }
            catch (Exception ex)
            {
                TWLog.Instance.Debug("Exception in start process, message: " + ex.Message, LogLevel.INFO, true);
            }
        }

        private int GetProcesStartDelayTime()
        {
            int delay = 5000;
            try
            {
                // A missing key makes OpenSubKey return null and GetValue throw; a missing value
                // or one that is not a DWORD fails the int cast. Each case is caught and leaves
                // 5000, read as milliseconds by Thread.Sleep.
                using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\QuaroRio\TSWebCam Pro", false))
                {
                    delay = (int)key.GetValue("BrokerDelay");
                }
            }
            catch (Exception ex)
            {
                TWLog.Instance.Debug("Exception in StartTSWebCamConnectionBroker, message: " + ex.Message, LogLevel.INFO, true);
            }
            return delay;
        }

        private string ThisAssemblyDirectory
        {
            get
            {
                // CodeBase is an escaped file URI; unescaping the path turns sequences such as
                // "%20" back into spaces before the directory is taken.
                UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
                return System.IO.Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path));
            }
        }

        /// <summary>
        /// Method executed when server is started
        /// </summary>
        /// <param name="args"></param>
        protected override void OnStart(string[] args)
        {
            // Setting IsDebug clears the logger's encryption flag before the first message is
            // written.
            TWLog.Instance.Settings.IsDebug = true;
            TWLog.Instance.Debug("Service is started.", LogLevel.INFO, true);
            // Runs synchronously in OnStart, so the start request completes only after the replay
            // file has been handled.
            StartBrokersIfNeeded();
        }

        private void StartBrokersIfNeeded()
        {
            try
      {
                String path = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "blist_install.dat");
                if (!System.IO.File.Exists(path)) return;
                // Expected content: lines of the form "U:<user>;S:<session>" plus one all-digit
                // line holding DateTime ticks.
                String[] lines = System.IO.File.ReadAllLines(path);
                // A file aged ten minutes or more is deleted without starting anything. With no
                // digit-only line, the empty ticks string makes long.Parse throw; the catch logs
                // it and the file is left in place.
                if (IsFileOld(GetDateTimeTicksCreated(lines)))
                {
                    System.IO.File.Delete(path);
                    return;
                }
                // A snapshot taken once before the loop; brokers launched inside the loop are not
                // added to it.
                List<String> currentSessionIDs = GetBrokerSessionList();
                // The groups are greedy: "U:user1;S:2" gives user "user1" and session "2", and if
                // ";S:" appears twice the split falls at the last one. Lines that do not match,
                // such as the ticks line, are skipped.
                Regex regex = new Regex("U:(.+);S:(.+)");
                foreach (String line in lines)
                {
                    Match m = regex.Match(line);
                    if (m.Success)
                    {
                        String username = m.Groups[1].ToString();
                        String sessionID = m.Groups[2].ToString();
                        if (!currentSessionIDs.Contains(sessionID))
            {
                            StartBroker(username, sessionID);
                        }
                    }
                }
                // Deleted only after every line is handled; an exception earlier leaves the file
                // for the next start.
                System.IO.File.Delete(path);
            }
            catch (Exception ex)
            {
                TWLog.Instance.Debug("Exception in StartTSWebCamConnectionBroker, message: " + ex.Message, LogLevel.INFO, true);
            }
        }

        private List<String> GetBrokerSessionList()
        {
            List<String> sessionIDs = new List<String>();
            Process[] processList = Process.GetProcesses();
            foreach (Process p in processList)
            {
                if (p.ProcessName.Contains("TSWebCamConnectionBroker"))
                {
                    // Stored as text so entries compare directly with the session group parsed
                    // from the file.
                    sessionIDs.Add(p.SessionId.ToString());
                }
            }
            return sessionIDs;
        }

        private String GetDateTimeTicksCreated(String[] fileLines)
        {
            Regex regex = new Regex("^\\d+$");
            foreach (String line in fileLines)
            {
                Match m = regex.Match(line.Trim());
                if (m.Success)
                {
                    // The line is returned untrimmed; long.Parse in IsFileOld accepts surrounding
                    // whitespace.
                    return line;
                }
            }
            return "";
        }

        private bool IsFileOld(String fileCreatedTimeTicks)
        {
            // Ticks are read as local time because they are compared with DateTime.Now; e.g. ticks
            // from 12 minutes ago give diff 12, so the file is old.
            long ticks = long.Parse(fileCreatedTimeTicks);
            DateTime fileCreatedTime = new DateTime(ticks);
            double diff = (DateTime.Now - fileCreatedTime).TotalMinutes;
            if (diff >= 10d)
            {
                return true;
            }
            return false;
        }
        private static void StartBroker(string userName, string sessionID)
        {
            try
            {
                int iSessionID = 0;
                StringBuilder Username = new StringBuilder();
                Username.Append(userName);
                // Unparsable session text leaves 0, and 0 or negative IDs are skipped, so the
                // services session never gets a broker from this path.
                Int32.TryParse(sessionID, out iSessionID);
                if (iSessionID > 0)
        {
                    TWLog.Instance.Debug("Start broker for user " + Username + " with session " + iSessionID, LogLevel.INFO, true);
                    //Start broker
                    StartConnectionBroker(Username, iSessionID);
                }
            }
            catch (Exception ex)
            {
                TWLog.Instance.Debug("Exception in StartTSWebCamConnectionBroker, message: " + ex.Message, LogLevel.INFO, true);
            }
        }
        /// <summary>
        /// Method executed when server is stoped
        /// </summary>
        protected override void OnStop()
        {
            // Only sets the flag; brokers already running and threads in flight are not touched
            // here.
            _isServiceStop = true;
            TWLog.Instance.Debug("[SESSION=" + System.Diagnostics.Process.GetCurrentProcess().SessionId + "] Service is stopped", LogLevel.INFO, true);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.CanHandleSessionChangeEvent = true;
            this.CanPauseAndContinue = true;
            this.ServiceName = "TSWebCam Connection Service";
        }

        #endregion

    }
}
