/*
 * Narrows the shared wizard page base to this namespace's Wizard type.
 */
using System.Windows.Forms;

namespace FenmeBex.WorkflowMigrator.MigrateWorkflowWizard
{
    public class PageBase : MigrateWizard.PageBase
    {
        public PageBase()
            : base()
        {
        }

        public PageBase(Wizard wizard)
            : base(wizard)
        {
        }

        /// <summary>
        /// Hides the base property; the as cast yields null when the base wizard is of another
        /// Wizard type.
        /// </summary>
        public new Wizard Wizard
        {
            get
            {
                return base.Wizard as Wizard;
            }
        }
    }
}
