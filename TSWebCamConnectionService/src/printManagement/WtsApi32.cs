using System;
using System.Runtime.InteropServices;


namespace printManagement
{
    /// <summary>
    /// The Remote Desktop virtual-channel functions, and the PCoIP bridge's session test.
    /// </summary>
    class WtsApi32
    {
        [DllImport("wtsapi32.dll", SetLastError = true)]
        public static extern IntPtr WTSVirtualChannelOpen(IntPtr hServer, int sessionId, [MarshalAs(UnmanagedType.LPStr)] string pVirtualName);

        [DllImport("wtsapi32.dll", SetLastError = true)]
        public static extern IntPtr WTSVirtualChannelOpenEx(int sessionId, [MarshalAs(UnmanagedType.LPStr)] string pVirtualName, int flags);

        [DllImport("wtsapi32.dll", SetLastError = true)]
        public static extern bool WTSVirtualChannelWrite(IntPtr hChannel, byte[] buffer, int length, out int bytesWritten);

        [DllImport("wtsapi32.dll", SetLastError = true)]
        public static extern bool WTSVirtualChannelClose(IntPtr hChannel);

        [DllImport("vdp_rdpvcbridge.dll")]
        public static extern bool VDP_IsPCoIPSession(int sessionId);
    }
}
