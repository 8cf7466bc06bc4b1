/*
 * A tree folder node that shows the folder ribbon panel while it is active, but only when it has a
 * parent. It hides the panel again when deactivated, and in sibling ordering it sorts ahead of
 * site nodes.
 */
using System;
using FenmeBex.DesktopConsole;

namespace FenmeBex.WorkflowMigrator
{
	class NodeFolder : Node
	{
		public NodeFolder(string title)
			: base(title)
		{
			IconIndex = 0;
		}

		public MigratorConsole Console { get { return base.Console as MigratorConsole; } }

		public override void OnActivated()
		{
			base.OnActivated();

			Console.Ribbon.SuspendLayout();

			// A root folder, with no Parent, keeps the folder panel hidden.
			Console.PanelFolder.Visible = this.Parent != null;

			Console.Ribbon.ResumeLayout();
		}

		public override void OnDeactivated()
		{
			base.OnDeactivated();

			Console.Ribbon.SuspendLayout();
			Console.PanelFolder.Visible = false;
			Console.Ribbon.ResumeLayout(false);
		}

		protected override int Compare(Node other)
		{
			// Returning -1 puts the folder before any NodeSite sibling; other comparisons go to
			// the base ordering.
			if (other is NodeSite)
				return -1;
			return base.Compare(other);
		}
	}
}
