/*
 * Reads a site's available content types into ContentTypeItem objects and links each one to its
 * parent by id. When a callback is given, it reports progress 0, 50 and 100. It can also delete a
 * content type of the web by id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenmeBex.WorkflowMigrator.Common.ClaimsAuth;
using SP = Microsoft.SharePoint.Client;

namespace FenmeBex.WorkflowManagement.ContentTypes
{
    public static class ContentTypeManager
    {
        /// <summary>
        /// Returns the content types available on the site, hidden ones included, each linked to
        /// its parent.
        /// </summary>
        public static ContentTypeItemCollection GetContentTypes(ClientContextEx ctx, Action<int> progress)
        {
            if (progress != null) progress(0);
            SP.ContentTypeCollection cts = ctx.Web.AvailableContentTypes;
            ctx.Load(cts);
            ctx.ExecuteQuery();
            if (progress != null) progress(50);
            ContentTypeItemCollection items = new ContentTypeItemCollection();
            items.AddRange(cts.ToList().Select(ct => new ContentTypeItem(ctx, ct)));
            Dictionary<string, ContentTypeItem> byId = items.ToDictionary(i => i.ContentTypeId);
            foreach (ContentTypeItem item in items)
            {
                ContentTypeItem parent;
                // 0x is skipped because ParentIdOf returns 0x for it, and the parent != item test
                // guards any other id that maps to itself. A parent not on the site leaves Parent
                // null.
                if (item.ContentTypeId != "0x" && byId.TryGetValue(ContentTypeItem.ParentIdOf(item.ContentTypeId), out parent) && parent != item)
                    item.Parent = parent;
            }
            if (progress != null) progress(100);
            return items;
        }

        /// <summary>
        /// Deletes through web.ContentTypes, so the content type must belong to this web itself.
        /// </summary>
        public static void DeleteContentType(ClientContextEx ctx, string contentTypeId)
        {
            ctx.Web.ContentTypes.GetById(contentTypeId).DeleteObject();
            ctx.ExecuteQuery();
        }
    }
}
