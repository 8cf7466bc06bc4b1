namespace FenmeBex.WorkflowMigrator
{
    /// <summary>
    /// Licence state; every value after Trial is a registered edition.
    /// </summary>
    public enum License
    {
        Invalid,
        Trial,
        N1,
        N5,
        N10,
        Corporate
    }
}
