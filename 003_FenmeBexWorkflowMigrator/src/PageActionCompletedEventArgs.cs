/*
 * Carries the PageActionState of a finished page action; the state cannot change after
 * construction.
 */
namespace FenmeBex.WorkflowMigrator
{
    public class PageActionCompletedEventArgs
    {
        public PageActionCompletedEventArgs(PageActionState state)
        {
            this.State = state;
        }

        public PageActionState State { get; private set; }
    }
}
