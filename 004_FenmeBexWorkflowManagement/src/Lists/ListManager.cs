/*
 * Reads a site's lists for showing and ordering them. GetLists loads everything in two round trips
 * and builds one ListItem per list, with the site content types its list content types derive
 * from. It labels each lookup field with the title of the list the field points at, and gives each
 * list a depth: the longest chain of lookups it makes to other lists. ListDependencyComparer sorts
 * by that depth, and DeleteList removes one list by id right away.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using FenmeBex.WorkflowManagement.ContentTypes;
using FenmeBex.WorkflowMigrator.Common.ClaimsAuth;
using SP = Microsoft.SharePoint.Client;

namespace FenmeBex.WorkflowManagement.Lists
{
    public static class ListManager
    {
        /// <summary>
        /// Returns the site's lists, each with its fields and the site content types its own
        /// content types derive from.
        /// </summary>
        public static ListItemCollection GetLists(ClientContextEx ctx, Action<int> progress)
        {
            if (progress != null) progress(0);
            ContentTypeItemCollection siteTypes = ContentTypeManager.GetContentTypes(ctx, null);
            SP.ListCollection lists = ctx.Web.Lists;
            ctx.Load(ctx.Web);
            ctx.Load(lists);
            ctx.ExecuteQuery();
            if (progress != null) progress(30);
            // The per-list collections are taken here so the loop below can queue all their loads
            // for a single ExecuteQuery.
            Dictionary<SP.List, SP.FieldCollection> fields = lists.ToDictionary(l => l, l => l.Fields);
            Dictionary<SP.List, SP.ContentTypeCollection> types = lists.ToDictionary(l => l, l => l.ContentTypes);
            foreach (SP.List l in lists)
            {
                ctx.Load(fields[l]);
                ctx.Load(types[l]);
            }
            ctx.ExecuteQuery();
            if (progress != null) progress(80);

            // Lookup fields name their list as a braced guid, which is the "B" format, so keys are
            // built that way and compared without regard to case.
            Dictionary<string, string> titles = lists.ToList().ToDictionary(l => l.Id.ToString("B"), l => l.Title, StringComparer.OrdinalIgnoreCase);
            ListItemCollection items = new ListItemCollection();
            foreach (SP.List l in lists)
            {
                // A list content type derives from the site content type with the longest id that starts it.
                IEnumerable<ContentTypeItem> parents = types[l]
                    .Select(ct => siteTypes.Where(s => ct.Id.ToString().StartsWith(s.ContentTypeId)).OrderBy(s => s.ContentTypeId.Length).LastOrDefault())
                    .Where(s => s != null).Distinct();
                // List content types that match no site type give null and are dropped, and
                // Distinct keeps a parent shared by several list types only once.
                ListItem item = new ListItem(ctx, l, fields[l], parents);
                foreach (XElement f in item.Fields)
                {
                    string title;
                    if (f.Attribute("List") != null && titles.TryGetValue((string)f.Attribute("List"), out title))
                        f.SetAttributeValue("ListTitle", title);
                }
                items.Add(item);
            }
            foreach (ListItem item in items)
                item.Depth = GetDepth(item, items, 0);
            if (progress != null) progress(100);
            return items;
        }

        /// <summary>
        /// A list that looks up nothing has depth 0; otherwise its depth is 1 plus the deepest list
        /// it looks up, skipping self lookups and titles that match no list. For example, if A
        /// looks up B and B looks up C, then C is 0, B is 1 and A is 2. Once the level passes the
        /// list count, the level is returned and the recursion stops, so lookup cycles end.
        /// </summary>
        private static int GetDepth(ListItem item, ListItemCollection all, int level)
        {
            if (level > all.Count)
                return level;
            return item.LookupListTitles.Where(t => t != item.Title).Select(t => all.FirstOrDefault(l => l.Title == t))
                .Where(l => l != null).Select(l => 1 + GetDepth(l, all, level + 1)).DefaultIfEmpty(0).Max();
        }

        public static void DeleteList(ClientContextEx ctx, Guid listId)
        {
            // DeleteObject only queues the delete; ExecuteQuery sends it.
            ctx.Web.Lists.GetById(listId).DeleteObject();
            ctx.ExecuteQuery();
        }
    }

    /// <summary>
    /// Orders lists so that the lists others look up come before them.
    /// </summary>
    public class ListDependencyComparer : IComparer<ListItem>
    {
        public int Compare(ListItem x, ListItem y)
        {
            // Sorting is ascending, so lists with depth 0, which look up no other list, come
            // first.
            return x.Depth.CompareTo(y.Depth);
        }
    }
}
