namespace A
{
    /// <summary>
    /// The product's hidden strings. This build holds none of them: fb returns a placeholder that names
    /// the id, in the shape "text|pattern" that a file dialog's filter also takes.
    /// </summary>
    internal static class m
    {
        internal static string fb(int id)
        {
            return "#" + id.ToString("x4") + "|*";
        }
    }
}
