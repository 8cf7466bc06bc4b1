namespace FenmeBex.WorkflowMigrator.Common
{
    using System;
    using FenmeBex.WorkflowMigrator.Common.ClaimsAuth;

    public static class Helpers
    {
        /// <summary>
        /// "/sites/source/Workflows/a/a.xoml" on the web "/sites/source" gives "/Workflows/a/a.xoml".
        /// Web.ServerRelativeUrl must be loaded. A URL outside the web is returned unchanged.
        /// </summary>
        public static string ConvertToSiteRelativeUrl(ClientContextEx ctx, string serverRelativeUrl)
        {
            string web = ctx.Web.ServerRelativeUrl.TrimEnd(new char[] { '/' });
            if (serverRelativeUrl.StartsWith(web + "/", StringComparison.OrdinalIgnoreCase))
            {
                return serverRelativeUrl.Substring(web.Length);
            }
            return serverRelativeUrl;
        }
    }
}
