using System;
using System.Collections.Generic;
using System.Globalization;

namespace A
{
    /// <summary>
    /// A licence: the fields of a licence file ("name=value" lines with a signature). An empty licence
    /// stands for none.
    /// </summary>
    internal class ab
    {
        internal readonly Dictionary<string, string> fields;

        internal ab(Dictionary<string, string> fields)
        {
            this.fields = fields;
        }

        /// <summary>
        /// The fields shown in the dialog's list: all but the signature.
        /// </summary>
        internal Dictionary<string, string> aec()
        {
            Dictionary<string, string> shown = new Dictionary<string, string>(fields);
            shown.Remove("signature");
            return shown;
        }

        /// <summary>
        /// The licence's id, the information its owner quotes.
        /// </summary>
        internal string mj
        {
            get { return Field("id"); }
        }

        /// <summary>
        /// True for a trial licence.
        /// </summary>
        internal bool mt
        {
            get { return Field("trial") == "true"; }
        }

        /// <summary>
        /// The expiry date as the licence writes it (yyyy-MM-dd), empty when it does not expire.
        /// </summary>
        internal string ms
        {
            get { return Field("expires"); }
        }

        internal aa.bm.bt mx
        {
            get
            {
                aa.bm.bt type;
                return Enum.TryParse(Field("type"), out type) ? type : aa.bm.bt.UNKNOWN;
            }
        }

        /// <summary>
        /// True when a web-based licence has been activated.
        /// </summary>
        internal bool nd
        {
            get { return Field("activated") == "true"; }
        }

        /// <summary>
        /// The licence kind, for the log.
        /// </summary>
        internal string nf()
        {
            return mx.ToString();
        }

        /// <summary>
        /// The licence's state for the dialog. manual is set for a full licence of the product, which
        /// the dialog shows as registered.
        /// </summary>
        internal string nf(int prod, ref bool manual)
        {
            manual = !mt && Field("product") == au.wv(prod);
            return mt ? "This is a trial licence." : "";
        }

        /// <summary>
        /// True when the expiry date has passed.
        /// </summary>
        internal bool ng()
        {
            DateTime expires;
            return DateTime.TryParseExact(ms, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out expires)
                && expires < DateTime.Today;
        }

        private string Field(string name)
        {
            string value;
            return fields.TryGetValue(name, out value) ? value : "";
        }
    }
}
