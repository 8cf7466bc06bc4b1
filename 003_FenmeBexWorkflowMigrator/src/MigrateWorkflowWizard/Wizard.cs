/*
 * Builds the copy-workflow wizard by creating its welcome, settings, warnings and finish pages and
 * registering the page sequence. The credentials and warnings pages start out skipped. The
 * warnings page is unskipped only when, after the actions complete, a migration action reports
 * unavailable fields or lists.
 */
using System;
using System.Linq;
using FenmeBex.WorkflowMigrator.Common.Logging;
using FenmeBex.WorkflowMigrator.MigrateWorkflowWizard;
using FenmeBex.WorkflowMigrator.Properties;

namespace FenmeBex.WorkflowMigrator.MigrateWorkflowWizard
{
	public class Wizard : MigrateWizard.Wizard
	{
		public Wizard(MigratorConsole console, WorkflowManagement.Workflows.WorkflowItem[] workflows, NodeSite targetSite) 
			: base(Resources.StrCopyWorkflowButton, console, workflows, targetSite)
		{
			Image = Resources.ImgCopyWorkflow32;
			Text = Resources.StrMigratorWizard;

			PageWelcome = new PageWelcome(this);
			// Exactly one package gets PageSettings; zero or several get PageSettingsMulti.
			PageSettings = Packages.Length != 1 ? (PageSettingsCommon)new PageSettingsMulti(this) : new PageSettings(this);
			PageWarnings = new PageWarnings(this);

			PageActions.ActionsCompleted += (e, a) =>
			{
				// Any migration action with at least one unavailable field or list unskips
				// PageWarnings; otherwise it stays skipped as set below.
				bool warnings = PageActions.Actions.OfType<ActionMigrateWorkflow>().Where(mw => mw.UnavailableFields.Count() > 0 || mw.UnavailableLists.Count() > 0).Any();
				if (warnings)
					UndoPageSkipping(PageWarnings);
			};

			PageFinish = new MigrateWizard.PageFinish(this, Resources.StrMigrationFullSuccess, Resources.StrMigrationSuccessWithWarnings, Resources.StrMigrationError);

			AddPage(PageWelcome);
			AddPage(PageTargetSite);
			AddPage(PageTargetSiteCredentials, PageTargetSite);
			AddPage(PageSettings);
			AddPage(PageActions);
			AddPage(PageWarnings, PageActions);
			AddPage(PageFinish);

			SkipPage(PageTargetSiteCredentials);
			SkipPage(PageWarnings);
		}

		/// <summary>
		/// Null when Items is not a WorkflowItem array, in which case Packages.Length in the
		/// constructor throws NullReferenceException.
		/// </summary>
		public WorkflowManagement.Workflows.WorkflowItem[] Packages => (Items as WorkflowManagement.Workflows.WorkflowItem[]);

		public PageSettingsCommon PageSettings
		{
			get;
			private set;
		}

		public PageWarnings PageWarnings
		{
			get;
			private set;
		}
	}
}
