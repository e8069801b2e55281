namespace Manager
{
    /// <summary>The edition the server runs as; the host sets Current.</summary>
    public sealed class Edition
    {
        public static readonly Edition Free = new Edition("Free");
        public static readonly Edition Windows = new Edition("Windows");
        public static readonly Edition Server = new Edition("Server");
        public static readonly Edition Cloud = new Edition("Cloud");
        public static readonly Edition Enterprise = new Edition("Enterprise");

        public static Edition Current = Server;

        public static bool IsServer => Current == Server;

        public static bool IsDesktop => Current == Free || Current == Windows;

        public readonly string Name;

        Edition(string name) { Name = name; }

        public override string ToString() => Name;
    }
}
