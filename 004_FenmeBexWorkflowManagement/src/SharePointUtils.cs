using System.Collections.Generic;
using FenmeBex.WorkflowMigrator.Common.ClaimsAuth;
using Microsoft.SharePoint.Client;

namespace FenmeBex.WorkflowManagement
{
    public static class SharePointUtils
    {
        /// <summary>
        /// Queues the load of the web's lists; they are there after the caller's ExecuteQuery.
        /// </summary>
        public static IEnumerable<List> GetLists(ClientContextEx ctx)
        {
            return ctx.LoadQuery(ctx.Web.Lists);
        }
    }
}
