/*
 * Lists the direct child webs of a web as plain Subsite values carrying title, url and last item
 * change time. It loads them in one round trip and builds each Subsite only after ExecuteQuery, so
 * the web properties it copies are already loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenmeBex.WorkflowMigrator.Common.ClaimsAuth;
using SP = Microsoft.SharePoint.Client;

namespace FenmeBex.WorkflowManagement
{
    public class Subsite
    {
        public string DisplayName { get; private set; }
        public string Url { get; private set; }
        public DateTime TimeLastModified { get; private set; }

        internal Subsite(SP.Web web)
        {
            DisplayName = web.Title;
            Url = web.Url;
            TimeLastModified = web.LastItemModifiedDate;
        }
    }

    public static class SubsiteManager
    {
        /// <summary>
        /// The direct subsites of the web.
        /// </summary>
        public static IEnumerable<Subsite> GetSubsites(ClientContextEx ctx, SP.Web web)
        {
            ctx.Load(web.Webs);
            ctx.ExecuteQuery();
            return web.Webs.ToList().Select(w => new Subsite(w)).ToList();
        }
    }
}
