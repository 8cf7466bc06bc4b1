/*
 * Narrows the general wizard page so its Wizard property returns this namespace's Wizard, or null
 * when the page's wizard is another type.
 */
using System.Windows.Forms;
using FenmeBex.WorkflowMigrator.MigrateWizard;
using FenmeBex.WorkflowMigrator.Properties;

namespace FenmeBex.WorkflowMigrator.MigrateContentTypeWizard
{
    public class PageBase : FenmeBex.WorkflowMigrator.MigrateWizard.PageBase
    {
        public PageBase()
            : base()
        {
        }
        public PageBase(Wizard wizard)
            : base(wizard)
        {
        }

        public new Wizard Wizard
        {
            get
            {
                return base.Wizard as Wizard;
            }
        }
    }
}
