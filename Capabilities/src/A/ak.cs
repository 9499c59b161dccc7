namespace A
{
    /// <summary>
    /// What a calling program hands the dialog with its product. It has no members.
    /// </summary>
    internal class ak
    {
    }
}
