/*
 * Carries one parsed request: its mode, the older text and base64 payload fields, and the optional
 * API-core arguments. The constructor runs Init, which sets BMode to ModeFlag.Error, so a request
 * counts as an error until something assigns a real mode.
 */
using QuataVik.Models;

namespace QuataVik.Legacy
{
    internal class Data
    {
        internal ModeFlag BMode;     // UPLOAD, DOC_SIGN, CERT_INFO

        // DEPRECATED

        internal string DataBase64;

        internal string DataText;

        // === NEW

        internal bool IsApiCore;

        internal ApiCoreArgs? ApiCoreArgs;  // Dekodováno z base64(JSON). Null v legacy režimu.



        internal Data()
        {
            Init();
        }


        internal void Init()
        {
            BMode = ModeFlag.Error;
            DataBase64 = string.Empty;
            DataText = string.Empty;

            IsApiCore = false;
            ApiCoreArgs = null;
        }
    }
}
