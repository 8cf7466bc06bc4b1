/*
 * Base for migration wizard pages: it exposes the owning wizard as this namespace's Wizard type
 * and writes Detailed-level log lines to the wizard's log file, skipping the write when none is
 * set.
 */
using FenmeBex.WorkflowMigrator.Common;

namespace FenmeBex.WorkflowMigrator.MigrateWizard
{
    public class PageBase : PelriRia.ExchangeSearch.Controls.WizardPage
    {
        public PageBase(Wizard wizard) : base(wizard)
        {
        }

        public PageBase()
        {
        }

        public new Wizard Wizard
        {
            get
            {
                // The as cast gives null when the page's wizard is not this Wizard type.
                return base.Wizard as Wizard;
            }
        }

        protected void WriteLogFull(string message)
        {
            if (Wizard.LogFile != null)
            {
                Wizard.LogFile.Write(LogLevel.Detailed, message);
            }
        }

        protected void WriteLogFull(string fmt, params object[] args)
        {
            if (Wizard.LogFile != null)
            {
                Wizard.LogFile.Write(LogLevel.Detailed, fmt, args);
            }
        }
    }
}
