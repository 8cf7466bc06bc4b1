/*
 * Shows the first page of the content-type copy wizard; when built with a wizard, its description
 * is a resource message formatted with the wizard's window text.
 */
using System;
using System.Windows.Forms;
using FenmeBex.WorkflowMigrator.Properties;

namespace FenmeBex.WorkflowMigrator.MigrateContentTypeWizard
{
    public partial class PageWelcome : PageBase
    {
        public PageWelcome()
        {
            InitializeComponent();
        }

        public PageWelcome(Wizard wizard)
            : base(wizard)
        {
            InitializeComponent();

            Description = String.Format(Resources.StrWelcomeMessage, Wizard.Text);
          
        }
    }
}
