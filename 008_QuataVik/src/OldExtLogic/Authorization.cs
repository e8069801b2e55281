/*
 * Holds an access token, its type and its expiry, all as strings.
 */
namespace QuataVik.OldExtLogic
{
    public class Authorization
    {
        public string AccessToken;
        public string TokenType;
        public string ExpiresIn;
    }
}
