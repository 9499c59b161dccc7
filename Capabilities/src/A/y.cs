namespace A
{
    /// <summary>
    /// Shows this computer's code, for support.
    /// </summary>
    internal class y : w
    {
        internal y(int prod, string name)
            : base(name, z.lq())
        {
        }
    }
}
