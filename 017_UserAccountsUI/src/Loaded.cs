namespace UserAccountsUI
{
    /// <summary>
    /// The message the sign-in page posts once it has its final size: <c>{Name:'Loaded', Title, Width, Height}</c>.
    /// </summary>
    internal sealed class Loaded
    {
        public string Name { get; set; }

        public string Title { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public bool IsValid =>
            string.Equals(Name, "Loaded", System.StringComparison.OrdinalIgnoreCase);
    }
}
