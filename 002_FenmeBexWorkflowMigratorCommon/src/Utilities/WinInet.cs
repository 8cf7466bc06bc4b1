namespace FenmeBex.WorkflowMigrator.Common.Utilities
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary>
    /// The cookie store of wininet, which the WebBrowser control shares. Where wininet is missing
    /// (Mono) nothing is read.
    /// </summary>
    public static class WinInet
    {
        private const int INTERNET_COOKIE_HTTPONLY = 0x2000;

        [DllImport("wininet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool InternetGetCookieEx(string url, string cookieName, StringBuilder cookieData, ref int size, int flags, IntPtr reserved);

        /// <summary>
        /// The cookies the browser would send to url, HttpOnly ones included, as "a=1; b=2", or
        /// null if there are none.
        /// </summary>
        public static string GetCookieHeader(string url)
        {
            try
            {
                int size = 0;
                if (!InternetGetCookieEx(url, null, null, ref size, INTERNET_COOKIE_HTTPONLY, IntPtr.Zero) || size <= 0)
                {
                    return null;
                }
                StringBuilder data = new StringBuilder(size);
                if (!InternetGetCookieEx(url, null, data, ref size, INTERNET_COOKIE_HTTPONLY, IntPtr.Zero))
                {
                    return null;
                }
                return data.ToString();
            }
            catch (DllNotFoundException)
            {
                return null;
            }
            catch (EntryPointNotFoundException)
            {
                return null;
            }
        }
    }
}
