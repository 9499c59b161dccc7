using System;
using System.Collections.Generic;

namespace A
{
    /// <summary>
    /// A file pack: the fields of a file pack ("name=value" lines with a signature). An empty pack, with
    /// pack number 0, stands for none.
    /// </summary>
    internal class ac
    {
        internal enum bn
        {
            UNKNOWN,
            FLOATING,
            WEB_BASED,
            SINGLE_NODELOCK,
            NODE_NODELOCK,
            SERVER_NODELOCK,
            TOTAL_USE
        }

        internal readonly Dictionary<string, string> fields;

        internal ac(Dictionary<string, string> fields)
        {
            this.fields = fields;
        }

        /// <summary>
        /// The pack number.
        /// </summary>
        internal int ni
        {
            get { return Number("pack"); }
        }

        internal string nm
        {
            get { return Field("network"); }
        }

        internal string nn
        {
            get { return Field("processor"); }
        }

        internal bool nr
        {
            get { return Field("server") == "true"; }
        }

        /// <summary>
        /// The number of extenders.
        /// </summary>
        internal int nq
        {
            get { return Number("extenders"); }
        }

        /// <summary>
        /// True when the pack is to be checked again, with its result shown.
        /// </summary>
        internal bool nl
        {
            get { return Field("online") == "true"; }
        }

        /// <summary>
        /// True for a trial pack.
        /// </summary>
        internal bool nj
        {
            get { return Field("trial") == "true"; }
        }

        internal bn nv
        {
            get
            {
                bn type;
                return Enum.TryParse(Field("type"), out type) ? type : bn.UNKNOWN;
            }
        }

        private string Field(string name)
        {
            string value;
            return fields.TryGetValue(name, out value) ? value : "";
        }

        private int Number(string name)
        {
            int value;
            return int.TryParse(Field(name), out value) ? value : 0;
        }
    }
}
