using System;
using System.IO;

namespace A
{
    /// <summary>
    /// The products this library knows, their fixed properties and the texts of the licence dialog.
    /// </summary>
    internal static class au
    {
        /// <summary>
        /// Product 0's name is the one its registry key has (HKLM\SOFTWARE\QuaroRio\TSWebCam Pro).
        /// </summary>
        private static readonly string[] names = { "TSWebCam Pro" };
        private static readonly bool[] hasUnderlyingProblem = { false };
        private static readonly bool[] licensedByFileOnly = { false };

        internal static string wv(int prod)
        {
            return names[prod];
        }

        /// <summary>
        /// True for a product whose licence has an underlying problem that the dialog leaves alone.
        /// </summary>
        internal static bool aey(int prod)
        {
            return hasUnderlyingProblem[prod];
        }

        /// <summary>
        /// True for a product licensed by licence files alone, without file packs or this computer's code.
        /// </summary>
        internal static bool aex(int prod)
        {
            return licensedByFileOnly[prod];
        }

        /// <summary>
        /// The licence folder, with a separator at the end: the folder of this library, where the
        /// licence helper program copies imported licences and where the product's key file lies.
        /// </summary>
        internal static string ww(int prod)
        {
            UriBuilder uri = new UriBuilder(typeof(au).Assembly.CodeBase);
            return Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path)) + Path.DirectorySeparatorChar;
        }

        // The row names of the file-pack list.
        internal static string us { get { return "Pack"; } }
        internal static string uq { get { return "Network"; } }
        internal static string ur { get { return "Processor"; } }
        internal static string uu { get { return "Server"; } }
        internal static string ut { get { return "Extenders"; } }

        internal static string wj(string code, int prod)
        {
            return "The licence was issued to the computer with the code " + code + ", not to this one.";
        }

        internal static string xm(int prod)
        {
            return wv(prod) + ": computer changed";
        }

        internal static string xe(int prod)
        {
            return "The licence has expired.";
        }

        internal static string xd(int prod)
        {
            return "The licence is damaged.";
        }

        internal static string wy(int prod)
        {
            return "The licence file has been changed and cannot be used.";
        }

        internal static string xl(int prod)
        {
            return wv(prod) + ": licence damaged";
        }

        internal static string xc(int prod)
        {
            return "This computer has no licence for " + wv(prod) + ".";
        }

        internal static string xj(int prod)
        {
            return "The key that checks licences of " + wv(prod) + " is missing.";
        }

        internal static string wi(int prod, string text)
        {
            return text + " " + wv(prod);
        }
    }
}
