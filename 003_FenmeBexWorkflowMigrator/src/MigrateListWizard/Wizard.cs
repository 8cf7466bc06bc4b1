/*
 * Configures the list migration wizard: sets its image and title, chooses a single-list or
 * multi-list settings page, and registers the pages in order. The credentials page starts out
 * skipped.
 */
using System.Linq;
using FenmeBex.WorkflowManagement.Lists;
using FenmeBex.WorkflowMigrator.MigrateWizard;

using System.Windows.Forms;
using FenmeBex.WorkflowMigrator.Properties;

namespace FenmeBex.WorkflowMigrator.MigrateListWizard
{
    public class Wizard : FenmeBex.WorkflowMigrator.MigrateWizard.Wizard
    {
        public Wizard(MigratorConsole console, ListItem[] lists, NodeSite targetSite)
            : base(Resources.StrCopyListButton, console, lists, targetSite)
        {
            Image = Resources.ImgCopyList32;
            Text = Resources.StrListMigrationWizard;

            PageWelcome = new PageWelcome(this);

           
            // The choice follows the number of selected lists. One list gets the single-list
            // PageSettings; for example, three lists get PageSettingsMulti.
            PageSettings = (lists.Count() == 1) ? (PageBase)new PageSettings(this) : (PageBase)new PageSettingsMulti(this);
            PageFinish = new PageFinish(this, Resources.StrMigrationFullSuccess, Resources.StrMigrationSuccessWithWarnings, Resources.StrMigrationError);

            AddPage(PageWelcome);
            AddPage(PageTargetSite);
            // The credentials page is registered with PageTargetSite as a second argument, and it
            // is skipped at first by the SkipPage call below.
            AddPage(PageTargetSiteCredentials, PageTargetSite);
            AddPage(PageSettings);
            AddPage(PageActions);
            AddPage(PageFinish);

            SkipPage(PageTargetSiteCredentials);
        }

        public ListItem[] ListItems
        {
            get
            {
                // The as cast yields null if the base wizard holds anything other than a ListItem
                // array.
                return Items as ListItem[];
            }
        }

        public PageBase PageSettings { get; private set; }
    }
}
