/*
 * Narrows the shared wizard page so Wizard returns this namespace's Wizard type, or null
 * otherwise.
 */
namespace FenmeBex.WorkflowMigrator.MigrateListWizard {

	public class PageBase : MigrateWizard.PageBase {

		public PageBase() { }

		public PageBase(Wizard wizard) : base(wizard) { }

		public new Wizard Wizard {
			get { return base.Wizard as Wizard; }
		}
	}

}
