namespace A
{
    /// <summary>
    /// The result of counting a product's sessions: how it went, and the uses left.
    /// </summary>
    internal class ae
    {
        internal z.bk ol;
        internal int om;
    }
}
