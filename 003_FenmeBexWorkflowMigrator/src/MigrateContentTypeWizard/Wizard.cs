/*
 * Assembles the content-type copy wizard. It passes the items to the base wizard and adds a
 * welcome page, an options page and a finish page around the shared target-site, credentials and
 * actions pages. The options page depends on the item count: exactly one item uses the
 * single-title page, and any other count uses the grid page.
 */
using System.Windows.Forms;
using FenmeBex.WorkflowManagement.ContentTypes;
using FenmeBex.WorkflowMigrator.MigrateWizard;

namespace FenmeBex.WorkflowMigrator.MigrateContentTypeWizard
{
	public class Wizard : MigrateWizard.Wizard
	{
        public Wizard(MigratorConsole console, ContentTypeItem[] contentTypes, NodeSite targetSite)
            : base(Properties.Resources.StrCopyContentTypeButton, console, contentTypes, targetSite)
        {
            Image = Properties.Resources.ImgCopyContentType32;
            // Replaces the window title the base constructor built from the button caption.
            Text = Properties.Resources.StrContentTypeMigrationWizard;

            PageWelcome = new PageWelcome(this);

            PageSettings = contentTypes.Length == 1
                ? (PageBase)new PageSettings(this)
                : (PageBase)new PageSettingsMulti(this);
            
            PageFinish = new PageFinish(this,
                Properties.Resources.StrMigrationFullSuccess,
                Properties.Resources.StrMigrationSuccessWithWarnings,
                Properties.Resources.StrMigrationError);

            AddPage(PageWelcome);
            AddPage(PageTargetSite);
            // The credentials page is registered with the target-site page as its second argument
            // and is skipped until something un-skips it.
            AddPage(PageTargetSiteCredentials, PageTargetSite);
            AddPage(PageSettings);
            AddPage(PageActions);
            AddPage(PageFinish);

            SkipPage(PageTargetSiteCredentials);
        }

        #region Public properties
        public PageBase PageSettings
        { get; private set; }

        /// <summary>
        /// The cast works because the base stores the array passed to the constructor, which is a
        /// ContentTypeItem[].
        /// </summary>
        public ContentTypeItem[] Items
        {
            get
            {
                return (ContentTypeItem[])base.Items;
            }
        }
        #endregion
	}
}
