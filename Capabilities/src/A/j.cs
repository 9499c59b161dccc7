using System.Diagnostics;

namespace A
{
    /// <summary>
    /// The licence log; its lines go to Trace.
    /// </summary>
    internal class j
    {
        internal static readonly j ach = new j();

        internal void ed(string text, g level)
        {
            Trace.WriteLine(level + " " + text, "Licence");
        }
    }
}
