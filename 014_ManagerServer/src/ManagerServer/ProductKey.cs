namespace ManagerServer
{
    /// <summary>Whether this server holds a product key the ProductKey page accepted.</summary>
    static class ProductKey
    {
        public static bool Valid;
    }
}
