namespace A
{
    /// <summary>
    /// Licence kinds.
    /// </summary>
    internal class aa
    {
        internal class bm
        {
            internal enum bt
            {
                UNKNOWN,
                FLOATING,
                WEB_BASED,
                SINGLE_NODELOCK,
                NODE_NODELOCK,
                SERVER_NODELOCK,
                TOTAL_USE
            }
        }
    }
}
