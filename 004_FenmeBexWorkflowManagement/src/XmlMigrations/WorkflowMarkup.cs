using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace FenmeBex.WorkflowManagement.XmlMigrations
{
    /// <summary>
    /// Reads and rewrites the files of a SharePoint Designer workflow (.xoml, .xoml.rules,
    /// .xoml.wfconfig.xml) so that their list and field references fit another site.
    /// </summary>
    public static class WorkflowMarkup
    {
        static readonly Regex GuidPattern = new Regex(@"[0-9a-fA-F]{8}-(?:[0-9a-fA-F]{4}-){3}[0-9a-fA-F]{12}");

        /// <summary>
        /// Every id written in the text, braced or not.
        /// </summary>
        internal static IEnumerable<Guid> FindIds(string text)
        {
            return GuidPattern.Matches(text).Cast<Match>().Select(m => new Guid(m.Value)).Distinct();
        }

        /// <summary>
        /// Replaces each id found in the map by its target, keeping the letter case it was written in.
        /// </summary>
        internal static string ReplaceIds(string text, IDictionary<Guid, Guid> ids)
        {
            return GuidPattern.Replace(text, m =>
            {
                Guid target;
                if (!ids.TryGetValue(new Guid(m.Value), out target))
                    return m.Value;
                string s = target.ToString("D");
                return m.Value.Any(char.IsUpper) ? s.ToUpper() : s;
            });
        }

        /// <summary>
        /// The fields the workflow's activities read or write (FieldName, ExternalFieldName, or
        /// the keys of the item properties an activity sets), each with the id of its list (the
        /// activity's ListId, __ListId or ExternalListId), or Guid.Empty for the list of the item
        /// the workflow runs on.
        /// </summary>
        internal static IEnumerable<KeyValuePair<Guid, string>> FindFieldReferences(string xoml)
        {
            foreach (XElement e in XDocument.Parse(xoml).Descendants())
            {
                XAttribute field = e.Attribute("FieldName") ?? e.Attribute("ExternalFieldName") ?? (e.Name.LocalName == "DictionaryEntry" ? e.Attribute("Key") : null);
                if (field == null || String.IsNullOrEmpty(field.Value))
                    continue;
                XAttribute list = e.AncestorsAndSelf().SelectMany(a => a.Attributes())
                    .FirstOrDefault(a => a.Name.LocalName == "ListId" || a.Name.LocalName == "__ListId" || a.Name.LocalName == "ExternalListId");
                Match m = list != null ? GuidPattern.Match(list.Value) : Match.Empty;
                yield return new KeyValuePair<Guid, string>(m.Success ? new Guid(m.Value) : Guid.Empty, field.Value);
            }
        }

        /// <summary>
        /// Rewrites a .xoml.wfconfig.xml for its new place: the template's name, files and base id,
        /// the association's lists (Guid.Empty leaves a list out), content type and start options
        /// (null keeps the source's). List ids elsewhere are replaced from the map.
        /// </summary>
        internal static string MigrateConfig(string xml, IDictionary<Guid, Guid> ids, string oldName, string newName, Guid baseId,
            Guid listId, Guid taskListId, Guid historyListId, string contentTypeId, bool? startManually, bool? startOnCreate, bool? startOnChange)
        {
            XDocument doc = XDocument.Parse(ReplaceIds(xml, ids));
            XElement template = doc.Root.Element("Template");
            if (template != null)
            {
                template.SetAttributeValue("Name", newName);
                template.SetAttributeValue("BaseID", baseId.ToString("B"));
                foreach (XAttribute a in template.Attributes().Where(a => a.Name.LocalName.EndsWith("Href")))
                    a.Value = RenameFile(a.Value, oldName, newName);
            }
            XElement association = doc.Root.Element("Association");
            if (association != null)
            {
                association.SetAttributeValue("ListID", listId == Guid.Empty ? null : listId.ToString("B"));
                association.SetAttributeValue("TaskListID", taskListId == Guid.Empty ? null : taskListId.ToString("B"));
                association.SetAttributeValue("HistoryListID", historyListId == Guid.Empty ? null : historyListId.ToString("B"));
                if (!String.IsNullOrEmpty(contentTypeId))
                    (template != null && template.Attribute("ContentTypeId") != null ? template : association).SetAttributeValue("ContentTypeId", contentTypeId);
                if (startManually.HasValue)
                    association.SetAttributeValue("StartManually", startManually.Value.ToString().ToLower());
                if (startOnCreate.HasValue)
                    association.SetAttributeValue("StartOnCreate", startOnCreate.Value.ToString().ToLower());
                if (startOnChange.HasValue)
                    association.SetAttributeValue("StartOnChange", startOnChange.Value.ToString().ToLower());
            }
            foreach (XAttribute a in doc.Descendants().Where(e => e.Name.LocalName != "Template").SelectMany(e => e.Attributes())
                .Where(a => a.Name.LocalName == "URL" || a.Name.LocalName.EndsWith("Href")))
                a.Value = RenameFile(a.Value, oldName, newName);
            return (doc.Declaration != null ? doc.Declaration + Environment.NewLine : "") + doc.ToString();
        }

        /// <summary>
        /// "Workflows/Old/Old.xoml" becomes "Workflows/New/New.xoml".
        /// </summary>
        internal static string RenameFile(string path, string oldName, string newName)
        {
            if (oldName == newName)
                return path;
            string[] parts = path.Split('/');
            for (int i = 0; i < parts.Length; i++)
            {
                if (parts[i] == oldName)
                    parts[i] = newName;
                else if (parts[i].StartsWith(oldName + "."))
                    parts[i] = newName + parts[i].Substring(oldName.Length);
            }
            return String.Join("/", parts);
        }
    }
}
