using System.Security.Principal;

namespace A
{
    /// <summary>
    /// The current user's rights.
    /// </summary>
    internal static class an
    {
        /// <summary>
        /// True when the current user is an administrator.
        /// </summary>
        internal static bool rl()
        {
            return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
        }
    }
}
