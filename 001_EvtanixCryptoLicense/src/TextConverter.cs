/*
 * Converts CRLF pairs to LF so License parsing splits only on "\n".
 */
using System;

namespace Evtanix.CryptoLicense
{
    class TextConverter
    {
        public static string CrlfToLf(string String)
        {
            return String.Replace("\r\n", "\n");
        }
    }
}
