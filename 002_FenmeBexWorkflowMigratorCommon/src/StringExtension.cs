namespace FenmeBex.WorkflowMigrator
{
    public static class StringExtension
    {
        /// <summary>
        /// Cuts a text longer than maxLength and ends it with "...", keeping it within maxLength.
        /// </summary>
        public static string Truncate(this string s, int maxLength)
        {
            if (s.Length <= maxLength)
            {
                return s;
            }
            return s.Substring(0, maxLength - 3) + "...";
        }
    }
}
