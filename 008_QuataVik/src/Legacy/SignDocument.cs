/*
 * Pairs a document identifier string with its token; both start as empty text rather than null.
 */
namespace QuataVik.Legacy
{
    internal class SignDocument
    {
        internal string Guid;
        internal string Token;


        internal SignDocument()
        {
            Guid = string.Empty;
            Token = string.Empty;
        }
    }
}
