using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;

namespace A
{
    /// <summary>
    /// The product's licence state: the installed licence (pk) and file pack (pj), the product version
    /// (pn) and the result of the last check (po).
    /// </summary>
    internal static class aj
    {
        internal static ab pk;
        internal static ac pj;
        internal static string pn;
        internal static ah po;
        private static int prod;

        /// <summary>
        /// Loads the product's state: its licence (.lic) and file pack (.pack) from the licence folder,
        /// empty when there are none.
        /// </summary>
        internal static void pq(int product)
        {
            prod = product;
            pn = typeof(aj).Assembly.GetName().Version.ToString();
            pk = new ab(Installed(".lic"));
            pj = new ac(Installed(".pack"));
        }

        /// <summary>
        /// Checks the licence; true when there is a problem, which po names.
        /// </summary>
        internal static bool aej()
        {
            po = Check(true);
            return po != ah.LICENSE_VALID;
        }

        /// <summary>
        /// The check for products licensed by licence files alone: the computer code is not compared.
        /// </summary>
        internal static bool aek()
        {
            po = Check(false);
            return po != ah.LICENSE_VALID;
        }

        internal static void pq(bool reload, bool showError, ak ev)
        {
            Recheck(reload, showError, prod, false);
        }

        internal static void pq(bool reload, bool showError, int product, ak ev)
        {
            Recheck(reload, showError, product, true);
        }

        /// <summary>
        /// The licence in a file, or null when the file cannot be read or the product's key pair does
        /// not verify it.
        /// </summary>
        internal static ab aei(string file, int product)
        {
            string msg = "";
            Dictionary<string, string> fields = z.lp(file, ref msg);
            af keyPair = z.lp(product, "");
            if (msg != "" || keyPair == null || !keyPair.Verifies(fields))
                return null;
            return new ab(fields);
        }

        /// <summary>
        /// The licence's maximum of connections, 0 without one.
        /// </summary>
        internal static int pq()
        {
            string connections;
            int max;
            return pk.aec().TryGetValue("connections", out connections) && int.TryParse(connections, out max) ? max : 0;
        }

        /// <summary>
        /// The registration page: the RegistrationPage value under the product's registry key, empty
        /// when it is not set.
        /// </summary>
        internal static string aeh(int product)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\QuaroRio\" + au.wv(product)))
                return key == null ? "" : (string)key.GetValue("RegistrationPage", "");
        }

        private static Dictionary<string, string> Installed(string extension)
        {
            string file = au.ww(prod) + au.wv(prod) + extension;
            string msg = "";
            return File.Exists(file) ? z.lp(file, ref msg) : new Dictionary<string, string>();
        }

        /// <summary>
        /// Runs the check again, after loading the state anew when reload is set; with showError a
        /// problem is shown in a message box.
        /// </summary>
        private static void Recheck(bool reload, bool showError, int product, bool machineBound)
        {
            if (reload)
                pq(product);
            po = Check(machineBound);
            if (showError && po != ah.LICENSE_VALID)
                al.qz(Problem(), au.wv(prod), MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
        }

        private static ah Check(bool machineBound)
        {
            Dictionary<string, string> fields = pk.aec();
            string product;
            if (fields.Count == 0)
                return ah.MACHINE_CODE_NOT_SET;
            af keyPair = z.lp(prod, "");
            if (keyPair == null || !keyPair.Verifies(pk.fields))
                return ah.LICENSE_CORRUPT;
            if (!fields.TryGetValue("product", out product) || product != au.wv(prod))
                return ah.PRODUCT_CODE_INCORRECT;
            if (machineBound && z.lu(prod) != z.lq())
                return ah.MACHINE_CODE_WAS_CHANGED;
            if (pk.ng())
                return ah.LICENSE_INVALID_OR_EXPIRED;
            return ah.LICENSE_VALID;
        }

        private static string Problem()
        {
            switch (po)
            {
                case ah.LICENSE_CORRUPT:
                    return au.xd(prod);
                case ah.MACHINE_CODE_WAS_CHANGED:
                    return au.wj(z.lu(prod), prod);
                case ah.LICENSE_INVALID_OR_EXPIRED:
                    return au.xe(prod);
                default:
                    return au.xc(prod);
            }
        }
    }
}
