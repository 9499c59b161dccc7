namespace A
{
    /// <summary>
    /// The levels of the licence log.
    /// </summary>
    internal enum g
    {
        Error,
        Info,
        Verbose
    }
}
