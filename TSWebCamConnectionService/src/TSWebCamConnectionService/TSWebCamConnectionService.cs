/*
 * Wraps Remote Desktop Services calls from wtsapi32 that look up a session's user name, domain and
 * window station name. GetSessionInfo queries the local server once per field, copies each
 * returned ANSI string, frees the native buffer and packs the results into a SessionInfo. A failed
 * query leaves that field as an empty string, not null. OpenServer and CloseServer pass straight
 * through and are meant to be used as a pair.
 */
using System;
using System.Security.Permissions;
using System.Security.AccessControl;
using System.Runtime.InteropServices;

using System.ServiceProcess;
using System.Configuration.Install;
using System.ComponentModel.Design;


namespace TSWebCamConnectionService
{
    /// <summary>
    /// Filled only by GetSessionInfo; the string fields are empty, not null, when their query
    /// failed.
    /// </summary>
    internal class SessionInfo
    {
        public int SessionID;
        public string UserName;
        public string Domain;
        public string WinStationName;
    }
    
    

	#region TSManager class
    /* TSManager class */
    internal class TSManager
    {
        /// <summary>
        /// Tells how much detail should be included in a session information query.
        /// </summary>        
        internal enum WTS_INFO_CLASS
        {
            /// <summary>
            /// Members take implicit values 0, 1, 2… that must equal the native information class
            /// numbers, e.g. WTSUserName is 5 and WTSWinStationName 6, so the order must not
            /// change.
            /// </summary>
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
		
		internal enum WtsConnectstateClass : Int32 {
			/// <summary>
			/// Order likewise fixes the native state numbers, starting with WTSActive at 0.
			/// </summary>
			WTSActive,              // User logged on to WinStation
			WTSConnected,           // WinStation connected to client
			WTSConnectQuery,        // In the process of connecting to client
			WTSShadow,              // Shadowing another WinStation
			WTSDisconnected,        // WinStation logged on without client
			WTSIdle,                // Waiting for client to connect
			WTSListen,              // WinStation is listening for connection
			WTSReset,               // WinStation is being reset
			WTSDown,                // WinStation is down due to error
			WTSInit,                // WinStation in initialization
		}
		
		// Struct returned for each session found.
		public struct WtsSessionInfo
		{
		    /// <summary>
		    /// Field order and types mirror the native session record so entries from
		    /// WTSEnumerateSessions marshal correctly; the station name is an ANSI string pointer.
		    /// </summary>
		    public readonly Int32             SessionID;
		    [MarshalAs(UnmanagedType.LPStr)] private readonly String     pWinStationName;
		    public readonly WtsConnectstateClass State;
		}
        [DllImport("wtsapi32.dll")]
        internal static extern IntPtr WTSOpenServer([MarshalAs(UnmanagedType.LPStr)]String pServerName);
        [DllImport("wtsapi32.dll")]
        internal static extern void WTSCloseServer(IntPtr hServer);
        [DllImport("wtsapi32.dll")]
        internal static extern Int32 WTSEnumerateSessions(IntPtr hServer, [MarshalAs(UnmanagedType.U4)] Int32 reserved, [MarshalAs(UnmanagedType.U4)] Int32 version, ref IntPtr ppSessionInfo, [MarshalAs(UnmanagedType.U4)] ref Int32 pCount);
        /// <summary>
        /// No CharSet is given, so default ANSI marshaling binds the A export; that is why results
        /// are read with PtrToStringAnsi.
        /// </summary>
        [DllImport("Wtsapi32.dll", SetLastError = true)] 
        internal static extern bool WTSQuerySessionInformation(IntPtr hServer, int sessionId, WTS_INFO_CLASS wtsInfoClass, out IntPtr ppBuffer, out uint pBytesReturned);
        [DllImport("wtsapi32.dll", ExactSpelling = true)]
        internal static extern void WTSFreeMemory(IntPtr memory);
        /// <summary>
        /// A handle from OpenServer should be released with CloseServer.
        /// </summary>
        internal static IntPtr OpenServer(String name) {
            return WTSOpenServer(name);
        }
        internal static void CloseServer(IntPtr serverHandle) {
            WTSCloseServer(serverHandle);
        }

        IntPtr WTS_CURRENT_SERVER_HANDLE = IntPtr.Zero;

        internal static SessionInfo GetSessionInfo(Int32 sessionID)
        {
            IntPtr pBuffer = IntPtr.Zero;
            UInt32 bufferSize = 0;
            String userName = "";
            String domainName = "";
            String winStationName = "";

            // IntPtr.Zero is the current-server handle; on success the buffer belongs to the
            // caller and must be freed with WTSFreeMemory once copied.
            if (WTSQuerySessionInformation(IntPtr.Zero, sessionID, WTS_INFO_CLASS.WTSUserName, out pBuffer, out bufferSize))
            {
                userName = Marshal.PtrToStringAnsi(pBuffer);
                TSManager.WTSFreeMemory(pBuffer);
                // Reset so the freed pointer is never reused by a later query.
                pBuffer = IntPtr.Zero;
            }
            if (WTSQuerySessionInformation(IntPtr.Zero, sessionID, WTS_INFO_CLASS.WTSDomainName, out pBuffer, out bufferSize))
            {
                domainName = Marshal.PtrToStringAnsi(pBuffer);
                TSManager.WTSFreeMemory(pBuffer);
                pBuffer = IntPtr.Zero;
            }
            if (WTSQuerySessionInformation(IntPtr.Zero, sessionID, WTS_INFO_CLASS.WTSWinStationName, out pBuffer, out bufferSize))
            {
                winStationName = Marshal.PtrToStringAnsi(pBuffer);
                TSManager.WTSFreeMemory(pBuffer);
                pBuffer = IntPtr.Zero;
            }
            SessionInfo d = new SessionInfo();
            d.Domain = domainName;
            d.UserName = userName;
            d.SessionID = sessionID;
            d.WinStationName = winStationName;
            return d;
        }
    }
#endregion
}
