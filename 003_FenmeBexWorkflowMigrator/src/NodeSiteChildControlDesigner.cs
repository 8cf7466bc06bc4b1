/*
 * Design-time designer built on ParentControlDesigner, which lets a designed control hold child
 * controls; its Initialize only runs the base setup, adding nothing of its own.
 */
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.ComponentModel;

namespace FenmeBex.WorkflowMigrator
{
	internal class NodeSiteChildControlDesigner : ParentControlDesigner
	{
		#region Constructors (1) 

		public NodeSiteChildControlDesigner()
		{
		}

		#endregion 

		#region Methods (1) 

		// Public Methods (1) 

		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
		}

		#endregion 
	}
}
