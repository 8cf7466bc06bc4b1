namespace FenmeBex.WorkflowMigrator.Common
{
    /// <summary>
    /// SharePoint release, from the server version's major number (14 and 15).
    /// </summary>
    public enum SharePointGeneration
    {
        Unknown,
        Sp2010,
        Sp2013
    }
}
