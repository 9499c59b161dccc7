using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace A
{
    /// <summary>
    /// The product's key pair, as far as this computer holds it: the public key that checks the
    /// signature of its licences and file packs.
    /// </summary>
    internal class af
    {
        private readonly RSACryptoServiceProvider key = new RSACryptoServiceProvider();

        /// <summary>
        /// The key in the XML form of RSA.ToXmlString.
        /// </summary>
        internal af(string publicKeyXml)
        {
            key.FromXmlString(publicKeyXml);
        }

        /// <summary>
        /// True when the "signature" field is an RSA signature (SHA-256, Base64) over the other fields,
        /// one "name=value" line each, sorted.
        /// </summary>
        internal bool Verifies(Dictionary<string, string> fields)
        {
            string signature;
            if (!fields.TryGetValue("signature", out signature))
                return false;
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> field in fields)
                if (field.Key != "signature")
                    lines.Add(field.Key + "=" + field.Value + "\n");
            lines.Sort(StringComparer.Ordinal);
            try
            {
                return key.VerifyData(Encoding.UTF8.GetBytes(string.Concat(lines)), "SHA256", Convert.FromBase64String(signature));
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }
}
