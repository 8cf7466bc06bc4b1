/*
 * Hosts a ribbon-driven desktop console that keeps a tree of folders and site connections and
 * sends ribbon clicks, context menus and drag-and-drop to the workflow, list and content-type
 * nodes of a site. The constructor starts a background probe for the designer application, builds
 * the ribbon and orb menu, and adds the single root folder. OnStartup reads the saved XML tree
 * under that root and then loads licenses on a pool thread, keeping the ribbon disabled until that
 * finishes. OnFormClosing writes the tree back. During a drag, DragOver, DragLeave and DragDrop
 * share the one highlighted node in _dragHighlightedNode, and LoadTree and ReadNode share
 * _nodeToSelect.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using FenmeBex.DesktopConsole;
using FenmeBex.WorkflowManagement;
using FenmeBex.WorkflowManagement.ContentTypes;
using FenmeBex.WorkflowManagement.Lists;
using FenmeBex.WorkflowManagement.Workflows;
using FenmeBex.WorkflowManagement.XmlMigrations;
using FenmeBex.WorkflowMigrator.Properties;

namespace FenmeBex.WorkflowMigrator
{
	/// <summary>
	/// Main console window: it owns the ribbon controls, the persisted folder/site tree and the
	/// license and trial state.
	/// </summary>
	public sealed class MigratorConsole : FenmeBexDesktopConsole
	{
		/// <summary>
		/// License store shared with the About, Register and Trial dialogs and with every
		/// MigratorLicenseChecker query; OnStartup loads it on a pool thread.
		/// </summary>
		private MigratorLicenseFileManager _licenses = new MigratorLicenseFileManager();
		/// <summary>
		/// The one node drawn highlighted as the current drop target, or null; each drag handler
		/// turns off the old highlight before replacing or clearing this.
		/// </summary>
		private Node _dragHighlightedNode;
		/// <summary>
		/// Starts at construction time, so a non-forced, non-expired trial check within 4 hours of
		/// startup shows no dialog; ShowTrialIfNeeded resets it each time it shows the dialog.
		/// </summary>
		private DateTime _lastTrialDialogShowd = DateTime.Now;
		/// <summary>
		/// ReadNode sets this to each node whose IsSelected attribute is true, so the last such
		/// node in document order wins; LoadTree selects it only after the whole file is read.
		/// </summary>
		private Node _nodeToSelect;
		/// <summary>
		/// Window class name that OpenInDesigner passes to ConsoleInterop.ActivateWindow to find
		/// and raise the designer window.
		/// </summary>
		private static readonly string SfenmeBexDesignerWindowClass = "FrontPageExplorerWindow40";
		/// <summary>
		/// Stays empty until the background probe finds a ProgID whose type can be instantiated;
		/// OpenInDesigner creates its instance from this value.
		/// </summary>
		private string DesignerProgId = string.Empty;
		/// <summary>
		/// Set to true by the Register menu item or by ShowTrialIfNeeded when the license is
		/// neither Invalid nor Trial; nothing in this class sets it back to false.
		/// </summary>
		public bool IsLicensed { get; private set; }

		public MigratorConsole()
		{
			// Images are appended in this order, so each one takes the next free index of the
			// tree's image list.
			Title = Globals.ProductName;
			Icon = Resources.MainIcon;
			IsDesignerInstalled = false;
			// The probe runs asynchronously, so IsDesignerInstalled stays false until it
			// completes, even on machines where the designer exists.
			CheckIsDesignerInstalled();
			CreateRibbon();
			ImageList.Images.AddRange(new Image[]
				{
					Resources.ImgFolder16,
					Resources.ImgSite16,
					Resources.ImgListWorkflow16,
					Resources.ImgList16,
					Resources.ImgContentType16,
					Resources.ImgSubsites16
				});
			// This root folder is the parent that LoadTree reads saved nodes into and whose
			// children SaveTree writes; its own title and state are never saved.
			AddNode(new NodeFolder(Globals.ProductName));
		}

		#region Controls

		public RibbonButton ButtonRemoveFolder { get; private set; }
		public RibbonButton ButtonRemoveSite { get; private set; }
		public RibbonButton ButtonRenameFolder { get; private set; }
		public RibbonButton ButtonSiteConnect { get; private set; }
		public RibbonButton ButtonSiteRefresh { get; private set; }
		public RibbonButton ButtonSiteProperties { get; private set; }
		public RibbonButton ButtonWorkflowDelete { get; private set; }
		public RibbonButton ButtonWorkflowDownload { get; private set; }
		public RibbonButton ButtonWorkflowInformation { get; private set; }
		public RibbonButton ButtonWorkflowMigrate { get; private set; }
		public RibbonButton ButtonWorkflowOpenInDesigner { get; private set; }
		public RibbonButton ButtonWorkflowUpload { get; private set; }
		public RibbonButton ButtonListDownload { get; private set; }
		public RibbonButton ButtonListMigrate { get; private set; }
		public RibbonButton ButtonListInformation { get; private set; }
		public RibbonButton ButtonListDelete { get; private set; }
		public RibbonButton ButtonListOpenInDesigner { get; private set; }
		public RibbonButton ButtonListUpload { get; private set; }
		public RibbonButton ButtonContentTypeDownload { get; private set; }
		public RibbonButton ButtonContentTypeUpload { get; private set; }
		public RibbonButton ButtonContentTypeMigrate { get; private set; }
		public RibbonButton ButtonContentTypeInformation { get; private set; }
		public RibbonButton ButtonContentTypeDelete { get; private set; }
		public RibbonButton ButtonContentTypeOpenInDesigner { get; private set; }
		/// <summary>
		/// Read by OpenInDesigner, which does nothing while this is false, including during the
		/// window before the startup probe completes.
		/// </summary>
		public bool IsDesignerInstalled { get; private set; }
		public RibbonPanel PanelFolder { get; private set; }
		public RibbonPanel PanelNew { get; private set; }
		public RibbonPanel PanelSite { get; private set; }
		public RibbonPanel PanelWorkflow { get; private set; }
		public RibbonPanel PanelList { get; private set; }
		public RibbonPanel PanelContentType { get; private set; }
		public RibbonTab TabHome { get; private set; }
		private RibbonOrbMenuItem MenuExit { get; set; }
		private RibbonOrbMenuItem MenuRegister { get; set; }
		private string SfenmeBexDesignerPath { get; set; }

		#endregion

		#region Designer connection

		///<summary>Checks if the SfenmeBex designer application is installed on the local machine and therefore the "open in designer" button should be enabled</summary>
		public void CheckIsDesignerInstalled()
		{
			var bw = new BackgroundWorker();

			bw.DoWork += (sender, e) =>
				{
					// ProgIDs are tried in this order, most specific version first, and the first
					// one that yields an instance is kept.
					var designerProgIds = new[] {
				"SfenmeBex.OpenDocuments.3",
			    "SfenmeBex.OpenDocuments.2",
			    "SfenmeBex.OpenDocuments.1",
			    "SfenmeBex.OpenDocuments"
			};

					foreach (var designerProgId in designerProgIds)
					{
						try
						{
							// Reset before each attempt so that a type lookup or creation that
							// fails leaves the result false; this also means e.Result always holds
							// a bool by the time the loop ends.
							e.Result = false;
							Type sfenmeBexTestType = Type.GetTypeFromProgID(designerProgId);
							if (sfenmeBexTestType != null)
							{
								object sfenmeBexTestInstance = Activator.CreateInstance(sfenmeBexTestType);
								if (sfenmeBexTestInstance != null)
								{
									e.Result = true;
									// Written on the worker thread; OpenInDesigner reads it only
									// after IsDesignerInstalled has become true in the completion
									// handler.
									DesignerProgId = designerProgId;
									break;
								}

								Trace.WriteLine(string.Format("Could not create {0} instance.", designerProgId),
												"CheckIsDesignerInstalled");
							}
							else
							{
								Trace.WriteLine(string.Format("Type {0} is not available.", designerProgId),
												"CheckIsDesignerInstalled");
							}
						}
						catch (Exception ex)
						{
							// A failing ProgID is only traced, and the loop moves on to the next
							// candidate.
							Trace.WriteLine(ex.ToString());
						}
					}

					if ((bool)e.Result)
					{
						Trace.WriteLine("SfenmeBex Designer is available on the local machine.",
										"CheckIsDesignerInstalled");
					}
					else
					{
						Trace.WriteLine("SfenmeBex Designer is not avaliable on the local machine.",
										"CheckIsDesignerInstalled");
					}
				};

			bw.RunWorkerCompleted += (sender, e) =>
									   {
										   // Copies the probe outcome into IsDesignerInstalled
										   // once the worker has finished.
										   if (e.Result is bool)
										   {
											   IsDesignerInstalled = (bool)e.Result;
										   }
									   };

			bw.RunWorkerAsync();
		}

		#endregion

		#region GUI

		public override ContextMenuStrip GetNodeContextMenu(Node node)
		{
			// A site node gets the site panel's items as its menu, with the remove buttons made
			// visible by matching each item's Tag, since ButtonRemoveSite is hidden on the ribbon
			// and reachable only here.
			if (node is NodeSite)
			{
				var cm = CreateContextMenuFromRibbonPanel(PanelSite);

				foreach (ToolStripItem tsi in cm.Items)
				{
					if (tsi.Tag == ButtonRemoveFolder || tsi.Tag == ButtonRemoveSite)
					{
						tsi.Visible = true;
					}
				}

				return cm;
			}
			else if (node is NodeFolder)
			{
				// A folder node gets the New panel's items, plus a separator and the folder
				// panel's items when that panel is currently visible and enabled on the ribbon.
				var cm = CreateContextMenuFromRibbonPanel(PanelNew);

				if (PanelFolder.Visible && PanelFolder.Enabled)
				{
					cm.Items.Add(new ToolStripSeparator());
					var toolStrip = CreateContextMenuFromRibbonPanel(PanelFolder);
					ToolStripManager.Merge(toolStrip, cm);
				}

				return cm;
			}
			else {
				return base.GetNodeContextMenu(node);
			}
		}

		public override void OnFormClosing(FormClosingEventArgs e)
		{
			try
			{
				// A save failure is reported, but the window still closes, so unsaved tree changes
				// are lost.
				SaveTree();
			}
			catch (Exception ex)
			{
				MessageBox.Show(Window, "Could not save configuration. " + ex.Message, Globals.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			base.OnFormClosing(e);
		}

		public override void OnStartup()
		{
			base.OnStartup();

			try
			{
				// The config folder must exist before LoadTree runs, because SaveTree later writes
				// the tree file into it.
				if (!Directory.Exists(Globals.ConfigFolder))
				{
					Directory.CreateDirectory(Globals.ConfigFolder);
				}

				// Any parse error or missing attribute in the saved file lands in the catch below;
				// nodes already added before the error stay in the tree.
				LoadTree();
			}
			catch (Exception ex)
			{
				MessageBox.Show(Window, "Could not load configuration. " + ex.Message, Globals.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			try
			{
				if (!Directory.Exists(Globals.CommonAppDataFolder))
				{
					Directory.CreateDirectory(Globals.CommonAppDataFolder);
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(Window, "Could create logs folder. " + ex.Message, Globals.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			// License loading runs on a pool thread; each UI change goes through Invoke, which
			// blocks this thread until the UI thread has run it.
			ThreadPool.QueueUserWorkItem(o =>
			{
				Invoke(new Action(() =>
				{
					// Ribbon actions stay unavailable until the licenses have been read, so trial
					// checks triggered by buttons see loaded data.
					Ribbon.Enabled = false;
				}));

				try
				{
					_licenses.LoadLicenses();

					Invoke(new Action(() =>
					{
						// Passing true forces the trial dialog on startup for unlicensed users,
						// bypassing the 4-hour throttle.
						ShowTrialIfNeeded(true);
					}));
				}
				finally
				{
					// Runs in finally, so the ribbon is re-enabled even when LoadLicenses or the
					// trial check throws.
					Invoke(new Action(() =>
					{
						Ribbon.Enabled = true;
					}));
				}
			});
		}

		public override void OnTreeItemDrag(Node node, ItemDragEventArgs e, DoDragDropDelegate doDragDrop)
		{
			// The root folder and site child nodes cannot be dragged; only folders and sites below
			// the root can move.
			if (node.Parent == null) { return; }
			if (!(node is NodeSite) && !(node is NodeFolder)) { return; }

			var data = new DataObject();
			// Stored under the Node type key, which OnTreeViewDragOver and OnTreeViewDragDrop test
			// to tell a tree move from a dragged item collection.
			data.SetData(typeof(Node), node);
			doDragDrop(data, DragDropEffects.Move);

			base.OnTreeItemDrag(node, e, doDragDrop);
		}

		public override void OnTreeViewDragDrop(Node node, DragEventArgs e)
		{
			// Clears the drop highlight before handling the drop, whatever kind of data was
			// dropped.
			if (_dragHighlightedNode != null && _dragHighlightedNode.IsHightlighted)
			{
				_dragHighlightedNode.IsHightlighted = false;
			}
			_dragHighlightedNode = null;

			// Item collections are dragged out of the active node's view, so the drop is handled
			// only when the active node is the matching container; the target resolves to the site
			// itself or to the parent site of a site child, and any other target is ignored.
			if (e.Data.GetDataPresent(typeof(WorkflowItemCollection)))
			{
				if (!(ActiveNode is NodeWorkflows)) { return; }

				NodeSite targetSite = null;
				if (node is NodeSite)
				{
					targetSite = node as NodeSite;
				}
				else if (node is NodeSiteChild)
				{
					targetSite = (node as NodeSiteChild).Parent;
				}
				else
				{
					return;
				}

				(ActiveNode as NodeWorkflows).StartWorkflowMigratorWizard(targetSite, e.Data.GetData(typeof(WorkflowItemCollection)) as WorkflowItemCollection);
			}
			else if (e.Data.GetDataPresent(typeof(ListItemCollection)))
			{
				if (!(ActiveNode is NodeLists)) { return; }

				NodeSite targetSite = null;
				if (node is NodeSite)
				{
					targetSite = node as NodeSite;
				}
				else if (node is NodeSiteChild)
				{
					targetSite = (node as NodeSiteChild).Parent;
				}
				else
				{
					return;
				}

				(ActiveNode as NodeLists).StartMigrationWizard(targetSite, e.Data.GetData(typeof(ListItemCollection)) as ListItemCollection);
			}
			else if (e.Data.GetDataPresent(typeof(ContentTypeItemCollection)))
			{
				if (!(ActiveNode is NodeContentTypes)) { return; }

				NodeSite targetSite = null;
				if (node is NodeSite)
				{
					targetSite = node as NodeSite;
				}
				else if (node is NodeSiteChild)
				{
					targetSite = (node as NodeSiteChild).Parent;
				}
				else
				{
					return;
				}

				(ActiveNode as NodeContentTypes).StartMigrationWizard(targetSite, e.Data.GetData(typeof(ContentTypeItemCollection)) as ContentTypeItemCollection);
			}
			else if (e.Data.GetDataPresent(typeof(Node)))
			{
				// A move of a folder or site node within the tree.
				var sourceNode = (Node)e.Data.GetData(typeof(Node));

				// Dropping onto the node's current parent changes nothing, so it is skipped.
				if (sourceNode.Parent == node) { return; }

				var nodeStack = new Stack<Node>();
				// The stack holds the source and all of its descendants in post-order, with the
				// source on top.
				FillNodeStack(sourceNode, nodeStack);

				RemoveNode(sourceNode);
				node.AddChildNode(sourceNode);

				// Each descendant is re-attached to its own Parent, with parents before their
				// children. For source S with child A (which holds A1) and child B, the pops give
				// S (skipped), B, A, A1, so B and A are attached to S and A1 to A.
				while (nodeStack.Count > 0)
				{
					var nodeInStack = nodeStack.Pop();
					if (nodeInStack != sourceNode)
					{
						nodeInStack.Parent.AddChildNode(nodeInStack);
					}
				}
			}
		}

		public override void OnTreeViewDragEnter(Node node, DragEventArgs e)
		{
			// Entering a node is evaluated like a drag-over, so the effect and highlight are
			// correct from the first moment.
			OnTreeViewDragOver(node, e);
		}

		public override void OnTreeViewDragLeave()
		{
			// The drag has left the tree, so no node stays highlighted.
			if (_dragHighlightedNode != null && _dragHighlightedNode.IsHightlighted)
			{
				_dragHighlightedNode.IsHightlighted = false;
			}
			_dragHighlightedNode = null;
		}

		public override void OnTreeViewDragOver(Node node, DragEventArgs e)
		{
			// Over empty space nothing can be dropped, and any highlight is removed.
			if (node == null)
			{
				e.Effect = DragDropEffects.None;
				if (_dragHighlightedNode != null && _dragHighlightedNode.IsHightlighted)
				{
					_dragHighlightedNode.IsHightlighted = false;
				}
				_dragHighlightedNode = null;
				return;
			}

			if (e.Data.GetDataPresent(typeof(WorkflowItemCollection))
				|| e.Data.GetDataPresent(typeof(ListItemCollection))
				|| e.Data.GetDataPresent(typeof(ContentTypeItemCollection)))
			{
				// A workflow, list or content-type collection can be copied onto a site or any
				// site child; either way the site itself is highlighted.
				if (node is NodeSite || node is NodeSiteChild)
				{
					e.Effect = DragDropEffects.Copy;

					if (node is NodeSiteChild)
					{
						node = (node as NodeSiteChild).Parent;
					}

					// The new target is highlighted first and the previous one turned off only if
					// it differs, so hovering on the same site does not flicker.
					node.IsHightlighted = true;
					if (node != _dragHighlightedNode)
					{
						if (_dragHighlightedNode != null && _dragHighlightedNode.IsHightlighted)
						{
							_dragHighlightedNode.IsHightlighted = false;
						}
						_dragHighlightedNode = node;
					}
				}
				else
				{
					e.Effect = DragDropEffects.None;
					if (_dragHighlightedNode != null && _dragHighlightedNode.IsHightlighted)
					{
						_dragHighlightedNode.IsHightlighted = false;
					}
					_dragHighlightedNode = null;
				}
			}
			else if (e.Data.GetDataPresent(typeof(Node)))
			{
				var sourceNode = (Node)e.Data.GetData(typeof(Node));
				var targetNode = node;

				// Tree nodes may only be dropped onto folders.
				bool canMove = node is NodeFolder;
				if (canMove)
				{
					// Walks from the target up to the root and forbids the move if the source is
					// on that path, which stops a node being dropped into itself or one of its
					// descendants. For folder F dragged onto its child G, the walk reaches F and
					// sets canMove to false.
					while (targetNode.Parent != null || targetNode == sourceNode)
					{
						if (targetNode == sourceNode)
						{
							canMove = false;
						}
						targetNode = targetNode.Parent;
					}
				}

				if (canMove)
				{
					e.Effect = DragDropEffects.Move;

					var targetFolder = node is NodeSite ? node.Parent : node;

					targetFolder.IsHightlighted = true;
					if (targetFolder != _dragHighlightedNode)
					{
						if (_dragHighlightedNode != null && _dragHighlightedNode.IsHightlighted)
						{
							_dragHighlightedNode.IsHightlighted = false;
						}
						_dragHighlightedNode = targetFolder;
					}
				}
				else
				{
					e.Effect = DragDropEffects.None;
					if (_dragHighlightedNode != null && _dragHighlightedNode.IsHightlighted)
					{
						_dragHighlightedNode.IsHightlighted = false;
					}
					_dragHighlightedNode = null;
				}
			}
		}

		public override void OnTreeViewDoubleClick()
		{
			var node = ActiveNode as NodeSite;

			// Double-clicking a site starts a connection only when it is neither connected nor
			// already connecting.
			if (node != null && !node.IsConnected && !node.IsConnectingInProgress)
			{
				node.Connect();
			}

			base.OnTreeViewDoubleClick();
		}

		public void OpenInDesigner(string url, string siteUrl)
		{
			// Returns silently when the probe found no designer or has not finished yet.
			if (!IsDesignerInstalled) { return; }

			// Runs on a pool thread because creating the COM instance and the polling below would
			// otherwise block the UI; each call gets its own thread.
			ThreadPool.QueueUserWorkItem(o =>
			{
				try
				{
					// launch the application
					var progType = Type.GetTypeFromProgID(DesignerProgId);
					object openInDesignerInstance = Activator.CreateInstance(progType);
					// Late-bound call of EditDocument on the COM object, passing the document URL
					// and a document type string.
					progType.InvokeMember("EditDocument", BindingFlags.InvokeMethod | BindingFlags.Instance, null, openInDesignerInstance, new object[] {
					url,
					"SfenmeBex.WebPartPage.Document"
				});

					// give SPD 5 seconds to start
					for (int n = 0; n < 10; n++)
					{
						Thread.Sleep(500);

						// ensure the application still has focus
						bool hasFocus = false;
						Invoke(new Action(() =>
						{
							// HasFocus has to be read on the UI thread, so it is fetched through a
							// blocking Invoke.
							hasFocus = HasFocus;
						}));

						if (!hasFocus)
						{
							// Stops trying once the user has switched away from the console, so
							// the designer window is not pushed to the front later.
							break;
						}

						// activate the window if it is available
						if (ConsoleInterop.ActivateWindow(SfenmeBexDesignerWindowClass, siteUrl.TrimEnd(new char[] { '/' })))
						{
							break;
						}
					}
				}
				catch (Exception ex)
				{
					// Shown from the pool thread without an owner window, so the message box is
					// not modal to the console.
					MessageBox.Show(Resources.StrCantOpenInDesigner + ex.Message, Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			});

		}

		#endregion

		#region Methods
		/// <summary>
		/// Depth-first search that returns true as soon as any descendant at any depth is selected;
		/// WriteNode uses it so a site is saved as selected when one of its unsaved child nodes was
		/// the selection.
		/// </summary>
		private static bool IsAnyChildSelected(Node root)
		{
			foreach (var node in root.Nodes)
			{
				if (node.IsSelected) { return true; }

				var isSelected = IsAnyChildSelected(node);
				if (isSelected) { return true; }
			}

			return false;
		}

		private void CreateMenu()
		{
			////help
			var mi = new RibbonOrbMenuItem(Resources.StrHelp);
			Ribbon.OrbDropDown.MenuItems.Add(mi);
			{
				mi.DropDownArrowDirection = RibbonArrowDirection.Left;
				mi.Image = Resources.ImgHelp32;
				mi.SmallImage = Resources.ImgHelp16;
				mi.Style = RibbonButtonStyle.Normal;
				mi.Click += (e, a) =>
				{
					Ribbon.OrbDropDown.Close();
					// The manual is expected next to the executing assembly; the separator check
					// keeps the path well formed before the file name is added, and any failure to
					// start it shows one error message.
					var location = Assembly.GetExecutingAssembly().Location;
					location = Path.GetDirectoryName(location);
					if (!location.EndsWith(Path.DirectorySeparatorChar.ToString()))
					{
						location += Path.DirectorySeparatorChar;
					}

					location += "Manual.pdf";

					try
					{
						try
						{
							Process.Start("Explorer.exe", location);
						}
						catch
						{
							throw;
						}
					}
					catch
					{
						MessageBox.Show(Window, Resources.StrCouldNotOpenManual, Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				};
			}

			////about
			mi = new RibbonOrbMenuItem(string.Format(Resources.StrAbout));
			Ribbon.OrbDropDown.MenuItems.Add(mi);
			{
				mi.DropDownArrowDirection = RibbonArrowDirection.Left;
				mi.Image = new Icon(Resources.MainIcon, 32, 32).ToBitmap();
				mi.SmallImage = new Icon(Resources.MainIcon, 16, 16).ToBitmap();
				mi.Style = RibbonButtonStyle.Normal;
				mi.Click += (e, a) =>
				{
					Ribbon.OrbDropDown.Close();
					// The About dialog receives the license store so it can show the current
					// license details.
					using (var dlg = new AboutDialog(_licenses)) { dlg.ShowDialog(); }
				};
			}

			// This item is built but not added here; ShowRegisterButton inserts it into or removes
			// it from the orb menu according to the license state.
			MenuRegister = new RibbonOrbMenuItem(Resources.StrRegister);
			{
				MenuRegister.DropDownArrowDirection = RibbonArrowDirection.Left;
				MenuRegister.Image = new Icon(Resources.MainIcon, 32, 32).ToBitmap();
				MenuRegister.SmallImage = new Icon(Resources.MainIcon, 16, 16).ToBitmap();
				MenuRegister.Style = RibbonButtonStyle.Normal;
				MenuRegister.Click += (e, a) =>
				{
					Ribbon.OrbDropDown.Close();

					var mlc = new MigratorLicenseChecker();
					var license = mlc.GetLicense(_licenses);

					// Already licensed (neither Invalid nor Trial): the item is just hidden and no
					// dialog appears.
					if (license != License.Invalid && license != License.Trial)
					{
						ShowRegisterButton(false);
						IsLicensed = true;
						return;
					}

					using (var dlg = new RegisterDialog(_licenses))
					{
						if (dlg.ShowDialog() == DialogResult.OK)
						{
							// The license is read again after the dialog, because registering
							// changes what the license store returns.
							license = mlc.GetLicense(_licenses);

							if (license != License.Invalid && license != License.Trial)
							{
								ShowRegisterButton(false);
								IsLicensed = true;
							}
						}
					}
				};
			}

			////exit
			MenuExit = new RibbonOrbMenuItem(Resources.StrExit);
			Ribbon.OrbDropDown.MenuItems.Add(MenuExit);
			{
				MenuExit.DropDownArrowDirection = RibbonArrowDirection.Left;
				MenuExit.Image = new Icon(Resources.IcoDeleteItem, 32, 32).ToBitmap();
				MenuExit.SmallImage = new Icon(Resources.IcoDeleteItem, 16, 16).ToBitmap();
				MenuExit.Style = RibbonButtonStyle.Normal;
				MenuExit.Click += (e, a) =>
				{
					Ribbon.OrbDropDown.Close();
					// Closing through the menu takes the same path as closing the window.
					Close();
				};
			}
		}

		private void CreateRibbon()
		{
			//// tab home
			TabHome = new RibbonTab();
			TabHome.Text = Resources.StrTabHomeTitle;
			Ribbon.Tabs.Add(TabHome);
			{
				// The New panel is the only panel visible from the start; every panel below starts
				// hidden.
				PanelNew = new RibbonPanel();
				PanelNew.ButtonMoreVisible = false;
				PanelNew.Text = Resources.StrPanelNewTitle;
				TabHome.Panels.Add(PanelNew);
				{
					var buttonAddSite = new RibbonButton(Resources.StrAddSiteButton);
					buttonAddSite.SmallImage = Resources.ImgSite16;
					buttonAddSite.Image = Resources.ImgSite32;
					buttonAddSite.Click += buttonAddSite_Click;
					PanelNew.Items.Add(buttonAddSite);

					var buttonAddFolder = new RibbonButton(Resources.StrAddFolderButton);
					buttonAddFolder.SmallImage = Resources.ImgFolder16;
					buttonAddFolder.Image = Resources.ImgFolder32;
					buttonAddFolder.Click += buttonAddFolder_Click;
					PanelNew.Items.Add(buttonAddFolder);
				}

				PanelFolder = new RibbonPanel();
				TabHome.Panels.Add(PanelFolder);
				{
					PanelFolder.ButtonMoreVisible = false;
					PanelFolder.Text = Resources.StrPanelFolderTitle;
					PanelFolder.Visible = false;

					ButtonRenameFolder = new RibbonButton(Resources.StrRename);
					ButtonRenameFolder.SmallImage = Resources.ImgRename16;
					ButtonRenameFolder.Image = Resources.ImgRename32;
					ButtonRenameFolder.Click += (e, a) =>
					{
						if (ActiveNode == null) { return; }

						// Renaming reuses the add-folder dialog, prefilled with the current title
						// and captioned with the button text.
						using (var dlg = new AddFolderDialog())
						{
							dlg.FolderName = ActiveNode.Title;
							dlg.Text = ButtonRenameFolder.Text;

							if (dlg.ShowDialog() == DialogResult.OK)
							{
								ActiveNode.Title = dlg.FolderName;
							}
						}
					};
					PanelFolder.Items.Add(ButtonRenameFolder);

					ButtonRemoveFolder = new RibbonButton(Resources.StrRemoveFolderButton);
					ButtonRemoveFolder.SmallImage = Resources.ImgWorkflowDelete16;
					ButtonRemoveFolder.Image = Resources.ImgWorkflowDelete32;
					ButtonRemoveFolder.Click += (e, a) =>
					{
						if (ActiveNode == null) { return; }

						// The node title is cut to 40 characters in the confirmation text.
						if (MessageBox.Show(Window, string.Format(Resources.StrRemoveFolderQuestion, ActiveNode.Title.Truncate(40)), ButtonRemoveFolder.Text
							, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
						{
							ActiveNode.Remove();
						}
					};
					PanelFolder.Items.Add(ButtonRemoveFolder);
				}

				PanelSite = new RibbonPanel();
				TabHome.Panels.Add(PanelSite);
				{
					PanelSite.ButtonMoreVisible = false;
					PanelSite.Text = Resources.StrPanelSiteTitle;
					PanelSite.Visible = false;

					ButtonSiteConnect = new RibbonButton(Resources.StrConnect);
					ButtonSiteConnect.SmallImage = Resources.ImgSfenmeBex16;
					ButtonSiteConnect.Image = Resources.ImgSfenmeBex32;
					ButtonSiteConnect.Click += buttonConnect_Click;
					// With CheckOnClick the button toggles itself, and buttonConnect_Click reads
					// that checked state to choose between connect and disconnect.
					ButtonSiteConnect.CheckOnClick = true;
					PanelSite.Items.Add(ButtonSiteConnect);

					ButtonSiteRefresh = new RibbonButton(Resources.StrRefresh);
					ButtonSiteRefresh.SmallImage = Resources.ImgRefresh16;
					ButtonSiteRefresh.Image = Resources.ImgRefresh32;
					// Stays disabled until buttonConnect_Click enables it for a checked
					// (connected) state.
					ButtonSiteRefresh.Enabled = false;
					ButtonSiteRefresh.Click += (e, a) =>
					{
						if (ActiveNode == null) { return; }

						// A site reloads as a whole; a site child reloads only its own data.
						if (ActiveNode is NodeSite)
						{
							(ActiveNode as NodeSite).Refresh();
						}
						else if (ActiveNode is NodeSiteChild)
						{
							(ActiveNode as NodeSiteChild).RefreshData();
						}
					};
					PanelSite.Items.Add(ButtonSiteRefresh);

					ButtonWorkflowUpload = new RibbonButton(Resources.StrUploadWorkflowButton);
					ButtonWorkflowUpload.SmallImage = Resources.ImgUpload16;
					ButtonWorkflowUpload.Image = Resources.ImgUpload32;
					ButtonWorkflowUpload.Click += (e, a) =>
					{
						if (ActiveNode == null || !(ActiveNode is NodeWorkflows || ActiveNode is NodeSite)) { return; }

						ShowTrialIfNeeded();
						// Works from either the workflows node or its site; for a site the first
						// NodeWorkflows child is used. The list and content-type upload buttons
						// below follow the same pattern.
						NodeWorkflows nodeWorkflows = ActiveNode as NodeWorkflows ?? ActiveNode.GetFirstChild<NodeWorkflows>();
						nodeWorkflows.LoadWorkflows();
					};
					ButtonWorkflowUpload.Visible = false;
					PanelSite.Items.Add(ButtonWorkflowUpload);

					ButtonListUpload = new RibbonButton(Resources.StrUploadListButton);
					ButtonListUpload.SmallImage = Resources.ImgListUpload16;
					ButtonListUpload.Image = Resources.ImgListUpload32;
					ButtonListUpload.Click += (e, a) =>
					{
						if (ActiveNode == null || !(ActiveNode is NodeLists || ActiveNode is NodeSite)) { return; }

						ShowTrialIfNeeded();
						var nodeLists = ActiveNode as NodeLists ?? ActiveNode.GetFirstChild<NodeLists>();
						nodeLists.LoadLists();
					};
					ButtonListUpload.Visible = false;
					PanelSite.Items.Add(ButtonListUpload);

					ButtonContentTypeUpload = new RibbonButton(Resources.StrUploadContentTypeButton);
					ButtonContentTypeUpload.SmallImage = Resources.ImgContentTypeUpload16;
					ButtonContentTypeUpload.Image = Resources.ImgContentTypeUpload32;
					ButtonContentTypeUpload.Click += (e, a) =>
					{
						if (ActiveNode == null || !(ActiveNode is NodeContentTypes || ActiveNode is NodeSite)) { return; }

						ShowTrialIfNeeded();
						var nodeContentTypes = ActiveNode as NodeContentTypes ?? ActiveNode.GetFirstChild<NodeContentTypes>();
						nodeContentTypes.LoadContentTypes();
					};
					ButtonContentTypeUpload.Visible = false;
					PanelSite.Items.Add(ButtonContentTypeUpload);

					ButtonRemoveSite = new RibbonButton(Resources.StrRemoveSiteButton);
					ButtonRemoveSite.SmallImage = Resources.ImgWorkflowDelete16;
					ButtonRemoveSite.Image = Resources.ImgWorkflowDelete32;
					// Hidden on the ribbon; GetNodeContextMenu makes it visible in the site node's
					// context menu.
					ButtonRemoveSite.Visible = false;
					ButtonRemoveSite.Click += (e, a) =>
					{
						if (ActiveNode == null) { return; }

						if (MessageBox.Show(Window, string.Format(Resources.StrRemoveSiteQuestion, ActiveNode.Title.Truncate(40)), ButtonRemoveSite.Text
							, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
						{
							ActiveNode.Remove();
						}
					};
					PanelSite.Items.Add(ButtonRemoveSite);

					var rs = new RibbonSeparator();
					PanelSite.Items.Add(rs);

					ButtonSiteProperties = new RibbonButton(Resources.StrSiteProperties);
					ButtonSiteProperties.SmallImage = Resources.ImgSiteSettings16;
					ButtonSiteProperties.Image = Resources.ImgSiteSettings32;
					ButtonSiteProperties.Click += buttonSiteProperties_Click;
					PanelSite.Items.Add(ButtonSiteProperties);
				}

				PanelWorkflow = new RibbonPanel();
				TabHome.Panels.Add(PanelWorkflow);
				{
					PanelWorkflow.Text = Resources.StrPanelWorkflowTitle;
					PanelWorkflow.ButtonMoreVisible = false;
					PanelWorkflow.Visible = false;

					ButtonWorkflowDownload = new RibbonButton(Resources.StrDownloadWorkflowButton);
					ButtonWorkflowDownload.SmallImage = Resources.ImgDownload16;
					ButtonWorkflowDownload.Image = Resources.ImgDownload32;
					ButtonWorkflowDownload.Click += (e, a) =>
					{
						if (ActiveNode == null || !(ActiveNode is NodeWorkflows)) { return; }

						(ActiveNode as NodeWorkflows).SaveWorkflows();
					};
					PanelWorkflow.Items.Add(ButtonWorkflowDownload);

					ButtonWorkflowMigrate = new RibbonButton(Resources.StrCopyWorkflowButton);
					ButtonWorkflowMigrate.SmallImage = Resources.ImgCopyWorkflow16;
					ButtonWorkflowMigrate.Image = Resources.ImgCopyWorkflow32;
					ButtonWorkflowMigrate.Click += (e, a) =>
					{
						if (ActiveNode == null || !(ActiveNode is NodeWorkflows)) { return; }

						ShowTrialIfNeeded();
						(ActiveNode as NodeWorkflows).StartWorkflowMigratorWizard();
					};
					PanelWorkflow.Items.Add(ButtonWorkflowMigrate);

					ButtonWorkflowInformation = new RibbonButton(Resources.StrWorkflowInformation);
					ButtonWorkflowInformation.MaxSizeMode = RibbonElementSizeMode.Large;
					ButtonWorkflowInformation.SmallImage = Resources.ImgWorkflowInformation16;
					ButtonWorkflowInformation.Image = Resources.ImgWorkflowInformation32;
					ButtonWorkflowInformation.Click += (e, a) =>
					{
						if (ActiveNode == null || !(ActiveNode is NodeWorkflows)) { return; }
						var node = ActiveNode as NodeWorkflows;

						// Details are shown for the first selected workflow only; with nothing
						// selected the click does nothing.
						var wfi = node.Control.SelectedWorkflows.FirstOrDefault();
						if (wfi == null) { return; }

						using (var dlg = new WorkflowDetailsDialog(wfi)) { dlg.ShowDialog(); }
					};
					PanelWorkflow.Items.Add(ButtonWorkflowInformation);

					ButtonWorkflowDelete = new RibbonButton(Resources.StrDeleteWorkflow);
					ButtonWorkflowDelete.MaxSizeMode = RibbonElementSizeMode.Large;
					ButtonWorkflowDelete.SmallImage = Resources.ImgWorkflowDelete16;
					ButtonWorkflowDelete.Image = Resources.ImgWorkflowDelete32;
					ButtonWorkflowDelete.Click += (e, a) =>
					{
						if (ActiveNode == null || !(ActiveNode is NodeWorkflows)) { return; }
						var node = ActiveNode as NodeWorkflows;

						// With exactly one item selected the question names it; otherwise the
						// generic plural question is used.
						string s = node.Control.SelectedWorkflows.Count() == 1 ?
										string.Format(Resources.StrDeleteWorkflowQuestion, node.Control.SelectedWorkflows.First().Title) : Resources.StrDeleteWorkflowsQuestion;

						if (MessageBox.Show(Window
							, s
							, ButtonWorkflowDelete.Text
							, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
						{
							node.DeleteSelectedWorkflows();
						}
					};
					PanelWorkflow.Items.Add(ButtonWorkflowDelete);

					ButtonWorkflowOpenInDesigner = new RibbonButton(Resources.StrOpenInDesigner);
					ButtonWorkflowOpenInDesigner.MaxSizeMode = RibbonElementSizeMode.Large;
					ButtonWorkflowOpenInDesigner.SmallImage = new Icon(Resources.IcoSpDesign16, new Size(16, 16)).ToBitmap();
					ButtonWorkflowOpenInDesigner.Image = new Icon(Resources.IcoSpDesign16, new Size(32, 32)).ToBitmap();
					ButtonWorkflowOpenInDesigner.Click += (e, a) =>
					{
						if (ActiveNode == null || !(ActiveNode is NodeWorkflows)) { return; }
						var node = ActiveNode as NodeWorkflows;
						if (node == null) { return; }

						try
						{
							foreach (var wfi in node.Control.SelectedWorkflows)
							{
								// Builds site URL, folder path and file name, each separated by
								// one slash. For Url "S/", folder "/Workflows/A/" and file
								// "A.xoml" the result is "S/Workflows/A/A.xoml".
								var sb = new StringBuilder();
								sb.Append(node.Parent.Url.TrimEnd(new char[] { '/' }));
								sb.Append("/");
								sb.Append(wfi.OnlineFolderSiteRelativeUrl.Trim(new char[] { '/' }));
								sb.Append("/");
								sb.Append(wfi.XomlFileName);

								// Every selected workflow gets its own OpenInDesigner call and so
								// its own designer request.
								OpenInDesigner(sb.ToString(), node.Parent.ClientContext.Url.TrimEnd(new char[] { '/' }));
							}
						}
						catch (Exception ex)
						{
							MessageBox.Show(Resources.StrCantOpenInDesigner + ex.Message, Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
					};
					PanelWorkflow.Items.Add(ButtonWorkflowOpenInDesigner);

					// Besides starting hidden, the workflow panel also starts disabled.
					PanelWorkflow.Enabled = false;
				}

				PanelList = new RibbonPanel();
				TabHome.Panels.Add(PanelList);
				{
					PanelList.ButtonMoreVisible = false;
					PanelList.Text = Resources.StrPanelListTitle;
					PanelList.Visible = false;

					ButtonListDownload = new RibbonButton(Resources.StrDownloadListButton);
					ButtonListDownload.SmallImage = Resources.ImgListDownload16;
					ButtonListDownload.Image = Resources.ImgListDownload32;
					ButtonListDownload.Click += (e, a) =>
					{
						if (ActiveNode == null || !(ActiveNode is NodeLists)) { return; }

						(ActiveNode as NodeLists).SaveLists();
					};
					PanelList.Items.Add(ButtonListDownload);

					ButtonListMigrate = new RibbonButton(Resources.StrCopyListButton);
					ButtonListMigrate.SmallImage = Resources.ImgCopyList16;
					ButtonListMigrate.Image = Resources.ImgCopyList32;
					ButtonListMigrate.Click += (e, a) =>
					{
						if (ActiveNode == null || !(ActiveNode is NodeLists)) { return; }

						ShowTrialIfNeeded();
						(ActiveNode as NodeLists).StartMigrationWizard();
					};
					PanelList.Items.Add(ButtonListMigrate);

					ButtonListInformation = new RibbonButton(Resources.StrListInformation);
					ButtonListInformation.MaxSizeMode = RibbonElementSizeMode.Large;
					ButtonListInformation.SmallImage = Resources.ImgListInformation16;
					ButtonListInformation.Image = Resources.ImgListInformation32;
					ButtonListInformation.Click += (e, a) =>
					{
						if (ActiveNode == null || !(ActiveNode is NodeLists)) { return; }
						var node = ActiveNode as NodeLists;

						// Only the first selected list is shown; none selected means no dialog.
						var li = node.Control.SelectedLists.FirstOrDefault();
						if (li == null) { return; }

						using (var dlg = new ListDetailsDialog(li)) { dlg.ShowDialog(); }
					};
					PanelList.Items.Add(ButtonListInformation);

					ButtonListDelete = new RibbonButton(Resources.StrDeleteList);
					ButtonListDelete.MaxSizeMode = RibbonElementSizeMode.Large;
					ButtonListDelete.SmallImage = Resources.ImgListDelete16;
					ButtonListDelete.Image = Resources.ImgListDelete32;
					ButtonListDelete.Click += (e, a) =>
					{
						if (ActiveNode == null || !(ActiveNode is NodeLists)) { return; }
						var node = ActiveNode as NodeLists;

						string s = node.Control.SelectedLists.Count() == 1 ?
										string.Format(Resources.StrDeleteListQuestion, node.Control.SelectedLists.First().Title) : Resources.StrDeleteListsQuestion;

						if (MessageBox.Show(Window
							, s
							, ButtonListDelete.Text
							, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
						{
							node.DeleteSelectedLists();
						}
					};
					PanelList.Items.Add(ButtonListDelete);

					ButtonListOpenInDesigner = new RibbonButton(Resources.StrOpenInDesigner);
					ButtonListOpenInDesigner.MaxSizeMode = RibbonElementSizeMode.Large;
					ButtonListOpenInDesigner.SmallImage = new Icon(Resources.IcoSpDesign16, new Size(16, 16)).ToBitmap();
					ButtonListOpenInDesigner.Image = new Icon(Resources.IcoSpDesign16, new Size(32, 32)).ToBitmap();
					ButtonListOpenInDesigner.Click += (e, a) =>
					{
						if (ActiveNode == null || !(ActiveNode is NodeLists)) { return; }
						var node = ActiveNode as NodeLists;
						if (node == null) { return; }

						try
						{
							foreach (var list in node.Control.SelectedLists)
							{
								var sb = new StringBuilder();
								sb.Append(node.Parent.Url.TrimEnd(new char[] { '/' }));
								sb.Append("/?Cmd=EditList&ListId=");
								// The list Id is written in the braced "B" GUID format and
								// upper-cased, appended to the EditList command of the site URL.
								sb.Append(list.Id.ToString("B").ToUpper());

								// The context URL is passed as is here; OpenInDesigner removes any
								// trailing slash itself before looking up the window.
								OpenInDesigner(sb.ToString(), node.Parent.ClientContext.Url);
							}
						}
						catch (Exception ex)
						{
							MessageBox.Show(Resources.StrCantOpenInDesigner + ex.Message, Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
					};
					PanelList.Items.Add(ButtonListOpenInDesigner);
				}

				PanelContentType = new RibbonPanel();
				TabHome.Panels.Add(PanelContentType);
				{
					PanelContentType.ButtonMoreVisible = false;
					PanelContentType.Text = Resources.StrPanelContentTypeTitle;
					PanelContentType.Visible = false;

					ButtonContentTypeDownload = new RibbonButton(Resources.StrDownloadContentTypeButton);
					ButtonContentTypeDownload.SmallImage = Resources.ImgContentTypeDownload16;
					ButtonContentTypeDownload.Image = Resources.ImgContentTypeDownload32;
					ButtonContentTypeDownload.Click += (e, a) =>
					{
						if (ActiveNode == null || !(ActiveNode is NodeContentTypes)) { return; }

						(ActiveNode as NodeContentTypes).SaveContentTypes();
					};
					PanelContentType.Items.Add(ButtonContentTypeDownload);

					ButtonContentTypeMigrate = new RibbonButton(Resources.StrCopyContentTypeButton);
					ButtonContentTypeMigrate.SmallImage = Resources.ImgCopyContentType16;
					ButtonContentTypeMigrate.Image = Resources.ImgCopyContentType32;
					ButtonContentTypeMigrate.Click += (e, a) =>
					{
						if (ActiveNode == null || !(ActiveNode is NodeContentTypes)) { return; }

						(ActiveNode as NodeContentTypes).StartMigrationWizard();
					};
					PanelContentType.Items.Add(ButtonContentTypeMigrate);

					ButtonContentTypeInformation = new RibbonButton(Resources.StrContentTypeInformation);
					ButtonContentTypeInformation.MaxSizeMode = RibbonElementSizeMode.Large;
					ButtonContentTypeInformation.SmallImage = Resources.ImgContentTypeInformation16;
					ButtonContentTypeInformation.Image = Resources.ImgContentTypeInformation32;
					ButtonContentTypeInformation.Click += (e, a) =>
					{
						if (ActiveNode == null || !(ActiveNode is NodeContentTypes)) { return; }
						var node = ActiveNode as NodeContentTypes;

						// Only the first selected content type is shown; none selected means no
						// dialog.
						var ct = node.Control.SelectedContentTypes.FirstOrDefault();
						if (ct == null) { return; }

						using (var dlg = new ContentTypeDetailsDialog(ct)) { dlg.ShowDialog(); }
					};
					PanelContentType.Items.Add(ButtonContentTypeInformation);

					ButtonContentTypeDelete = new RibbonButton(Resources.StrDeleteContentType);
					ButtonContentTypeDelete.MaxSizeMode = RibbonElementSizeMode.Large;
					ButtonContentTypeDelete.SmallImage = Resources.ImgContentTypeDelete16;
					ButtonContentTypeDelete.Image = Resources.ImgContentTypeDelete32;
					ButtonContentTypeDelete.Click += (e, a) =>
					{
						if (ActiveNode == null || !(ActiveNode is NodeContentTypes)) { return; }
						var node = ActiveNode as NodeContentTypes;

						string s = node.Control.SelectedContentTypes.Count() == 1 ?
										string.Format(Resources.StrDeleteContentTypeQuestion, node.Control.SelectedContentTypes.First().Title) : Resources.StrDeleteContentTypesQuestion;

						if (MessageBox.Show(Window
							, s
							, ButtonContentTypeDelete.Text
							, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
						{
							node.DeleteSelectedContentTypes();
						}
					};
					PanelContentType.Items.Add(ButtonContentTypeDelete);

					ButtonContentTypeOpenInDesigner = new RibbonButton(Resources.StrOpenInDesigner);
					ButtonContentTypeOpenInDesigner.MaxSizeMode = RibbonElementSizeMode.Large;
					ButtonContentTypeOpenInDesigner.SmallImage = new Icon(Resources.IcoSpDesign16, new Size(16, 16)).ToBitmap();
					ButtonContentTypeOpenInDesigner.Image = new Icon(Resources.IcoSpDesign16, new Size(32, 32)).ToBitmap();
					ButtonContentTypeOpenInDesigner.Click += (e, a) =>
					{
						if (ActiveNode == null || !(ActiveNode is NodeContentTypes)) { return; }
						var node = ActiveNode as NodeContentTypes;
						if (node == null) { return; }

						try
						{
							foreach (var ct in node.Control.SelectedContentTypes)
							{
								var sb = new StringBuilder();
								sb.Append(node.Parent.Url.TrimEnd(new char[] { '/' }));
								sb.Append("/?Cmd=CTypeEdit&CTypeId=");
								// The content type id is appended unchanged after the CTypeEdit
								// command.
								sb.Append(ct.ContentTypeId);

								OpenInDesigner(sb.ToString(), node.Parent.ClientContext.Url);
							}
						}
						catch (Exception ex)
						{
							MessageBox.Show(Resources.StrCantOpenInDesigner + ex.Message, Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
					};
					PanelContentType.Items.Add(ButtonContentTypeOpenInDesigner);
				}
			}

			// The orb menu is built last, after the ribbon tab and panels exist.
			CreateMenu();
		}

		private void FillNodeStack(Node node, Stack<Node> stack)
		{
			// Children are pushed before their parent, so after this call the node sits above all
			// of its descendants.
			foreach (Node child in node.Nodes)
			{
				FillNodeStack(child, stack);
			}

			stack.Push(node);
		}

		/// <summary>
		/// Collects the Url of every site at any depth below the top-level nodes, including sites
		/// nested under sites; the list is handed to the connection dialog.
		/// </summary>
		private string[] GetAllNodesUrls()
		{
			var urls = new List<string>();
			foreach (var node in Nodes)
			{
				urls.AddRange(GetAllNodesUrls(node));
			}

			return urls.ToArray();
		}

		private IEnumerable<string> GetAllNodesUrls(Node node)
		{
			var list = new List<string>();

			foreach (var childNode in node.Nodes)
			{
				if (childNode is NodeSite)
				{
					list.Add((childNode as NodeSite).Url);
				}

				list.AddRange(GetAllNodesUrls(childNode));
			}

			return list;
		}

		private void LoadTree()
		{
			// With no saved file the tree keeps only the root folder.
			if (!File.Exists(Globals.SavedTreeFile)) { return; }
			_nodeToSelect = null;

			var doc = new XmlDocument();
			// With a null resolver, external resources referenced by the saved XML are not fetched
			// while it is parsed.
			doc.XmlResolver = null;
			doc.LoadXml(File.ReadAllText(Globals.SavedTreeFile));

			foreach (XmlNode node in doc["root"])
			{
				// Every top-level saved element is placed under the root folder built in the
				// constructor.
				ReadNode(Nodes.First(), node);
			}

			if (_nodeToSelect != null)
			{
				// Selection is deferred until the whole tree exists, so the selected node's
				// parents are already in place.
				_nodeToSelect.Select();
				_nodeToSelect = null;
			}
		}

		private void ReadNode(Node node, XmlNode xml)
		{
			// Element names are the full type names that WriteNode writes; an element with any
			// other name is skipped together with its whole subtree.
			switch (xml.Name)
			{
				case "FenmeBex.WorkflowMigrator.NodeFolder":
					// Title, IsExpanded and IsSelected are required; a missing attribute throws,
					// and OnStartup reports that as a load error.
					var folder = new NodeFolder(xml.Attributes["Title"].Value);
					if (node != null)
					{
						node.AddChildNode(folder);
					}
					else
					{
						AddNode(folder);
					}

					// Children are read before Expand is called, so the folder already holds them
					// when it opens.
					foreach (XmlNode xmlChild in xml.ChildNodes)
					{
						ReadNode(folder, xmlChild);
					}
					
					var isExpanded = bool.Parse(xml.Attributes["IsExpanded"].Value);
					if (isExpanded) { folder.Expand(); }

					var isSelected = bool.Parse(xml.Attributes["IsSelected"].Value);
					if (isSelected) { _nodeToSelect = folder; }

					break;

				case "FenmeBex.WorkflowMigrator.NodeSite":
					// Password is optional because WriteNode writes it only for a non-empty
					// password; the stored value is passed back through
					// SecurityUtils.UnprotectString.
					var site = new NodeSite(xml.Attributes["Title"].Value,
								   xml.Attributes["Url"].Value,
								   xml.Attributes["Username"].Value,
								   xml.Attributes["Password"] != null ? SecurityUtils.UnprotectString(xml.Attributes["Password"].Value) : null);

					if (node != null)
					{
						// A site read inside another site goes into that site's SavedNodes
						// collection instead of becoming a direct child.
						if (node is NodeSite)
						{
							(node as NodeSite).SavedNodes.Add(site);
						}
						else
						{
							node.AddChildNode(site);
						}
					}
					else
					{
						AddNode(site);
					}

					foreach (XmlNode xmlChild in xml.ChildNodes)
					{
						ReadNode(site, xmlChild);
					}

					var isSelected2 = bool.Parse(xml.Attributes["IsSelected"].Value);
					if (isSelected2) { _nodeToSelect = site; }

					break;
			}
		}

		private void SaveTree()
		{
			// With no nodes there is no root folder to save, and an existing file is left
			// untouched.
			if (Nodes.Count() == 0) { return; }

			var sb = new StringBuilder();
			var writer = XmlWriter.Create(sb, new XmlWriterSettings
												{
													Indent = true,
													ConformanceLevel = ConformanceLevel.Document
												});
			writer.WriteStartDocument(true);

			writer.WriteStartElement("root");
			// Only the root folder's children are written; on load they are placed back under the
			// root created by the constructor.
			foreach (Node node in Nodes.First().Nodes)
			{
				WriteNode(node, writer);
			}
			writer.WriteEndElement();

			writer.WriteEndDocument();
			writer.Close();

			// The whole document is built in memory and written at once, replacing the previous
			// file.
			File.WriteAllText(Globals.SavedTreeFile, sb.ToString());
		}

		private void ShowRegisterButton(bool show)
		{
			if (show)
			{
				// Idempotent: an item already shown is not inserted again, and the item is always
				// placed just before Exit.
				if (Ribbon.OrbDropDown.MenuItems.Contains(MenuRegister)) { return; }

				Ribbon.OrbDropDown.Close();
				Ribbon.OrbDropDown.MenuItems.Insert(Ribbon.OrbDropDown.MenuItems.IndexOf(MenuExit), MenuRegister);
			}
			else
			{
				if (!Ribbon.OrbDropDown.MenuItems.Contains(MenuRegister)) { return; }

				// Idempotent as well; the drop-down is closed before its items change.
				Ribbon.OrbDropDown.Close();
				Ribbon.OrbDropDown.MenuItems.Remove(MenuRegister);
			}
		}

		private void ShowTrialIfNeeded()
		{
			// Non-forced variant used by ribbon actions; it respects the 4-hour throttle.
			ShowTrialIfNeeded(false);
		}

		private void ShowTrialIfNeeded(bool isShowAlways)
		{
			var r = new Random();
			// Next(0, 10) yields 0 to 9, so a licensed user skips the check in 8 of 10 calls
			// (values 0 to 7) and re-validates the license in the other 2.
			if (IsLicensed && r.Next(0, 10) < 8)
			{
				// skip trial, since registered
				return;
			}

			int daysLeft = 0;
			var mlc = new MigratorLicenseChecker();
			var license = mlc.GetLicense(_licenses);
			// Only Invalid and Trial licenses lead to the register item and the trial dialog.
			if (license == License.Invalid || license == License.Trial)
			{
				ShowRegisterButton(true);

				mlc = new MigratorLicenseChecker();
				var isExpired = mlc.IsTrialExpired(out daysLeft);
				if (!isExpired && !isShowAlways)
				{
					// A running, non-expired trial shows its dialog at most once every 4 hours
					// unless isShowAlways is set. Example: if the last dialog was 3 hours ago,
					// this call returns without showing one.
					if ((DateTime.Now - _lastTrialDialogShowd).TotalHours < 4)
					{
						return;
					}
				}
				_lastTrialDialogShowd = DateTime.Now;

				// BeginInvoke queues the dialog on the UI thread, so the current handler, such as
				// a button click, finishes before it appears.
				BeginInvoke((Action)(() =>
				{
					using (var dlg = new TrialDialog(isExpired, daysLeft, _licenses))
					{
						var r2 = dlg.ShowDialog();
						if (r2 == DialogResult.Cancel && isExpired)
						{
							// Cancelling the dialog after the trial has expired closes the
							// application.
							Application.Exit();
						}
						else if (r2 == DialogResult.OK)
						{
							// OK hides the register item; IsLicensed stays unchanged until a later
							// check confirms a valid license.
							ShowRegisterButton(false);
						}
					}
				}));
			}
			else
			{
				// A valid license hides the register item and marks the console as licensed.
				ShowRegisterButton(false);
				IsLicensed = true;
			}
		}

		private void WriteNode(Node node, XmlWriter writer)
		{
			if (node is NodeSite)
			{
				var nodeSite = node as NodeSite;

				// The element name is the full type name, which is exactly what ReadNode matches
				// on.
				writer.WriteStartElement(node.GetType().FullName);
				writer.WriteAttributeString("Title", node.Title);
				writer.WriteAttributeString("Url", nodeSite.Url);
				writer.WriteAttributeString("IsPasswordEmpty", nodeSite.IsPasswordEmpty.ToString());
				writer.WriteAttributeString("Username", nodeSite.Username);

				var isSelected = node.IsSelected;
				// A site also counts as selected when any node below it is, because its child
				// nodes are not saved and the selection would otherwise be lost.
				if (!isSelected) { isSelected = IsAnyChildSelected(node); }
				writer.WriteAttributeString("IsSelected", isSelected.ToString());

				if (!nodeSite.IsPasswordEmpty)
				{
					// The password is stored only when it is not empty, and always through
					// SecurityUtils.ProtectString.
					writer.WriteAttributeString("Password", SecurityUtils.ProtectString(nodeSite.Password));
				}
				// Only folders and sites are written, so other child node types are dropped from
				// the saved file along with their subtrees.
				foreach (Node childNode in node.Nodes)
				{
					WriteNode(childNode, writer);
				}
				writer.WriteEndElement();
			}
			else if (node is NodeFolder)
			{
				writer.WriteStartElement(node.GetType().FullName);
				writer.WriteAttributeString("Title", node.Title);
				// Folders keep their expanded and selected state; sites store only their
				// selection.
				writer.WriteAttributeString("IsExpanded", node.IsExpanded.ToString());
				writer.WriteAttributeString("IsSelected", node.IsSelected.ToString());
				foreach (Node childNode in node.Nodes)
				{
					WriteNode(childNode, writer);
				}
				writer.WriteEndElement();
			}
		}

		#endregion

		#region Event handlers

		private void buttonAddFolder_Click(object sender, EventArgs e)
		{
			if (ActiveNode == null) { return; }

			using (var dlg = new AddFolderDialog())
			{
				if (dlg.ShowDialog(Window) == DialogResult.OK)
				{
					var folder = new NodeFolder(dlg.FolderName);
					// Placement of the new folder: inside the active folder; otherwise in the
					// folder returned by GetFirstParent<NodeFolder>() for a nested node; otherwise
					// at the top level.
					if (ActiveNode != null && ActiveNode is NodeFolder)
					{
						ActiveNode.AddChildNode(folder);
					}
					else if (ActiveNode.Parent != null)
					{
						ActiveNode.GetFirstParent<NodeFolder>().AddChildNode(folder);
					}
					else
					{
						AddNode(folder);
					}

					// The new folder becomes the selection, so a following add goes inside it.
					folder.Select();
				}
			}
		}

		private void buttonAddSite_Click(object sender, EventArgs e)
		{
			if (ActiveNode == null) { return; }

			// Receives the URLs of all existing sites in the tree.
			using (var dlg = new SiteConnectionSettingsDialog(Icon, GetAllNodesUrls()))
			{
				if (dlg.ShowDialog() == DialogResult.OK)
				{
					// Username and password are stored only when logon information is enabled;
					// otherwise both are null.
					var site = new NodeSite(dlg.ConnectionName,
											dlg.Url,
											dlg.UseLogonInformation ? dlg.Username : null,
											dlg.UseLogonInformation ? dlg.Password : null);
					// A new site goes into the active folder, or for any other active node into
					// the folder returned by GetFirstParent<NodeFolder>().
					if (ActiveNode is NodeFolder)
					{
						(ActiveNode as NodeFolder).AddChildNode(site);
					}
					else
					{
						ActiveNode.GetFirstParent<NodeFolder>().AddChildNode(site);
					}

					site.Select();
				}
			}
		}

		private void buttonConnect_Click(object sender, EventArgs e)
		{
			if (ActiveNode == null) { return; }

			NodeSite site;
			if (ActiveNode is NodeSite)
			{
				site = ActiveNode as NodeSite;
			}
			else if (ActiveNode is NodeSiteChild)
			{
				// From a site child the action applies to its parent site.
				site = (ActiveNode as NodeSiteChild).Parent;
			}
			else { return; }

			var isChecked = (sender as RibbonButton).Checked;
			// Refresh stays usable only while the connect toggle is checked.
			ButtonSiteRefresh.Enabled = isChecked;

			if (isChecked)
			{
				site.Connect();
			}
			else
			{
				site.Disconnect();
			}
		}

		private void buttonRemove_Click(object sender, EventArgs e)
		{
			// Removes the active node without asking for confirmation.
			RemoveNode(ActiveNode);
		}

		private void buttonSiteProperties_Click(object sender, EventArgs e)
		{
			if (ActiveNode == null) { return; }

			var site = ActiveNode as NodeSite;
			// Site children are edited through their parent site.
			if (ActiveNode is NodeSiteChild)
			{
				site = (ActiveNode as NodeSiteChild).Parent;
			}

			using (var dlg = new SiteConnectionSettingsDialog(Icon, GetAllNodesUrls()))
			{
				dlg.ConnectionName = site.Title;
				dlg.Url = site.Url;
				dlg.UseLogonInformation = !string.IsNullOrEmpty(site.Username);
				dlg.Username = site.Username;
				// A stored password is shown as a dummy value instead of the real one.
				dlg.IsShowDummyPassword = !site.IsPasswordEmpty;
				// The URL can be changed only for sites that are not nested under another site.
				dlg.IsUrlModificationEnabled = site.Parent == null || !(site.Parent is NodeSite);

				if (dlg.ShowDialog() == DialogResult.OK)
				{
					site.Title = dlg.ConnectionName;
					site.Url = dlg.Url;
					if (dlg.UseLogonInformation)
					{
						site.Username = dlg.Username;

						// While the dummy is still shown, the password was not retyped, so the
						// stored one is kept.
						if (!dlg.IsShowDummyPassword)
						{
							site.Password = dlg.Password;
						}
					}
					else
					{
						// Turning off logon information clears both the username and the password.
						site.Username = null;
						site.Password = null;
					}
				}
			}
		}
		#endregion

	}
}
