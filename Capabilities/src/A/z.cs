using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace A
{
    /// <summary>
    /// Computer codes, the session count, and reading and checking licence files and file packs.
    /// </summary>
    internal static class z
    {
        internal enum bk
        {
            SUCCEEDED,
            NOT_TRIED,
            NO_CONNECTIONS_LEFT
        }

        /// <summary>
        /// Set when an installed file pack, not a licence file, licenses the product.
        /// </summary>
        internal static bool lo;

        /// <summary>
        /// This computer's code: a hash of its name.
        /// </summary>
        internal static string lq()
        {
            return Hash(Environment.MachineName);
        }

        /// <summary>
        /// The hash a user sends to register: of the computer code, the product and its version.
        /// </summary>
        internal static string lt(string code, int prod, string version)
        {
            return Hash(code + "|" + au.wv(prod) + "|" + version);
        }

        /// <summary>
        /// The computer code that the installed licence was issued to.
        /// </summary>
        internal static string lu(int prod)
        {
            string code;
            return aj.pk.aec().TryGetValue("machine", out code) ? code : "";
        }

        /// <summary>
        /// Counts the sessions that use the product, one broker each, with the asking session, against
        /// the licence's maximum. NOT_TRIED when the session id is not a number.
        /// </summary>
        internal static ae lp(string sessionId, int max, int prod)
        {
            ae result = new ae();
            int asking;
            if (!int.TryParse(sessionId, out asking))
            {
                result.ol = bk.NOT_TRIED;
                return result;
            }
            HashSet<int> sessions = new HashSet<int>();
            sessions.Add(asking);
            foreach (Process p in Process.GetProcessesByName("TSWebCamConnectionBroker"))
                sessions.Add(p.SessionId);
            result.om = Math.Max(max - sessions.Count, 0);
            result.ol = sessions.Count > max ? bk.NO_CONNECTIONS_LEFT : bk.SUCCEEDED;
            return result;
        }

        /// <summary>
        /// Words a count that did not succeed.
        /// </summary>
        internal static string lq(ae result, int max, int prod)
        {
            if (result.ol == bk.NOT_TRIED)
                return "The sessions of " + au.wv(prod) + " could not be counted.";
            return "All " + max + " connections that the licence allows are in use.";
        }

        /// <summary>
        /// Reads the "name=value" lines of a licence file or file pack; msg tells why it could not be
        /// read, and the fields are then empty.
        /// </summary>
        internal static Dictionary<string, string> lp(string file, ref string msg)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            try
            {
                foreach (string line in File.ReadAllLines(file))
                {
                    int equals = line.IndexOf('=');
                    if (line.Trim() == "")
                        continue;
                    if (equals <= 0)
                    {
                        msg = Path.GetFileName(file) + " is not a licence file.";
                        return new Dictionary<string, string>();
                    }
                    fields[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
                }
            }
            catch (Exception ex)
            {
                msg = "The file could not be read: " + ex.Message;
            }
            return fields;
        }

        /// <summary>
        /// Makes the file pack of the fields. A missing or unknown type gives UNKNOWN, with a message.
        /// </summary>
        internal static ac adz(Dictionary<string, string> fields, ref string msg)
        {
            ac pack = new ac(fields);
            if (pack.nv == ac.bn.UNKNOWN)
                msg = "The file pack has no known type.";
            return pack;
        }

        /// <summary>
        /// Checks the pack with the product's key pair and returns its type, or UNKNOWN with the reason
        /// in msg.
        /// </summary>
        internal static ac.bn adw(ac pack, ref string msg, int prod)
        {
            af keyPair = lp(prod, "");
            if (keyPair == null)
            {
                msg = au.xj(prod);
                return ac.bn.UNKNOWN;
            }
            int decCode = 0;
            return lp(keyPair, ref msg, prod, ref pack, ref decCode) ? pack.nv : ac.bn.UNKNOWN;
        }

        /// <summary>
        /// Words a file pack type that cannot be installed here.
        /// </summary>
        internal static string lp(ac.bn ticket)
        {
            return "A file pack of type " + ticket + " cannot be installed here.";
        }

        /// <summary>
        /// The product's key pair from keyFile, or from the product's key file in the licence folder when
        /// keyFile is empty; null when there is none.
        /// </summary>
        internal static af lp(int prod, string keyFile)
        {
            string path = keyFile == "" ? au.ww(prod) + au.wv(prod) + ".key" : keyFile;
            return File.Exists(path) ? new af(File.ReadAllText(path)) : null;
        }

        /// <summary>
        /// Checks a pack's signature and product. decCode is 0 when it passes, 1 for the signature and 2
        /// for the product; msg tells which.
        /// </summary>
        internal static bool lp(af keyPair, ref string msg, int prod, ref ac pack, ref int decCode)
        {
            string product;
            if (!keyPair.Verifies(pack.fields))
            {
                decCode = 1;
                msg = "The file pack's signature does not match.";
                return false;
            }
            if (!pack.fields.TryGetValue("product", out product) || product != au.wv(prod))
            {
                decCode = 2;
                msg = "The file pack is for another product.";
                return false;
            }
            decCode = 0;
            return true;
        }

        /// <summary>
        /// The same check; with report, msg also tells when the pack passes.
        /// </summary>
        internal static bool lp(af keyPair, ac pack, ref string msg, int prod, ref int decCode, bool report)
        {
            bool ok = lp(keyPair, ref msg, prod, ref pack, ref decCode);
            if (ok && report)
                msg = "The file pack is valid.";
            return ok;
        }

        private static string Hash(string text)
        {
            using (SHA256 sha = SHA256.Create())
            {
                string hex = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "");
                return hex.Substring(0, 4) + "-" + hex.Substring(4, 4) + "-" + hex.Substring(8, 4) + "-" + hex.Substring(12, 4);
            }
        }
    }
}
