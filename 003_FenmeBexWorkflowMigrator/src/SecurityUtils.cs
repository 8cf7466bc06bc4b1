/*
 * Round-trips strings through Windows DPAPI for the current user: ProtectString encodes the text
 * as UTF-8, protects it with a fixed entropy array and returns Base64, and UnprotectString undoes
 * those steps in reverse order.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace FenmeBex.WorkflowMigrator
{
    static class SecurityUtils
    {
        // Placeholder entropy
        private static readonly byte[] entropy = { 0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0A, 0x0B, 0x0C, 0x0D, 0x0E, 0x0F };

        public static string ProtectString(string stringToEncrypt)
        {
            var encryptedString = ProtectedData.Protect(Encoding.UTF8.GetBytes(stringToEncrypt), entropy, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(encryptedString);            
        }


        public static string UnprotectString(string stringToUnprotect)
        {
            // Succeeds only with the same entropy and the same user account that protected the
            // data; otherwise Unprotect throws CryptographicException.
            var decryptedString = ProtectedData.Unprotect(Convert.FromBase64String(stringToUnprotect), entropy, DataProtectionScope.CurrentUser);
            return Encoding.UTF8.GetString(decryptedString);            
        }

        

    }
}
