namespace FenmeBex.WorkflowMigrator.Common
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text.RegularExpressions;

    /// <summary>
    /// author.dll meta_info of a document: keys of MetaInfoProperty, values made by its From
    /// methods.
    /// </summary>
    public class MetaInfoDictionary : Dictionary<string, string>
    {
    }

    /// <summary>
    /// Each key carries its FrontPage RPC type (SR string, TR time), so that "key|value" reads as
    /// "vti_author;SR|DOMAIN\user".
    /// </summary>
    public static class MetaInfoProperty
    {
        public static readonly string ModifiedBy = "vti_modifiedby;SR";
        public static readonly string Author = "vti_author;SR";
        public static readonly string TimeLastModified = "vti_timelastmodified;TR";

        /// <summary>
        /// Escapes the characters that delimit meta_info with a backslash.
        /// </summary>
        public static string FromString(string value)
        {
            return Regex.Replace(value, @"[\\;|\[\]]", @"\$0");
        }

        /// <summary>
        /// UTC, in the form "13 Dec 2026 12:27:31 -0000".
        /// </summary>
        public static string FromDateTime(DateTime value)
        {
            return value.ToUniversalTime().ToString("dd MMM yyyy HH:mm:ss '-0000'", CultureInfo.InvariantCulture);
        }
    }
}
