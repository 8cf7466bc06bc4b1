namespace FenmeBex.WorkflowMigrator
{
    /// <summary>
    /// State and result of a page action. Waiting is the default of a new action.
    /// </summary>
    public enum PageActionState
    {
        Waiting = 0,
        Running,
        Success,
        SuccessWithWarning,
        Failed,
        Cancelled,
    }
}
