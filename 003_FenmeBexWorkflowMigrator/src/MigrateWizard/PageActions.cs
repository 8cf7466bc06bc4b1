using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ComponentOwl.BetterListView;
using FenmeBex.WorkflowMigrator.Common;
using FenmeBex.WorkflowMigrator.Properties;

namespace FenmeBex.WorkflowMigrator.MigrateWizard
{
    /// <summary>
    /// Runs the actions that the settings pages queued on worker threads and shows their state
    /// and progress. Actions with the same lock name run one at a time, in order; follow-up
    /// actions (NextActions) run after their action; an abort stops every action not yet started.
    /// </summary>
    public class PageActions : PageBase
    {
        public enum ActionResult
        {
            Success,
            SuccessWithWarnings,
            Failed,
            Cancelled,
        }

        private readonly List<PageActionBase> _initialActions = new List<PageActionBase>();
        private readonly List<PageActionBase> _actions = new List<PageActionBase>();
        private readonly Dictionary<string, Queue<PageActionBase>> _groups = new Dictionary<string, Queue<PageActionBase>>();
        private int _pending;
        private volatile bool _aborted;
        private bool _started;
        private bool _completed;
        private LogFile _logFile;

        public PageActions()
        {
            InitializeComponent();
        }

        public PageActions(Wizard wizard, string title, string description, LogFile logFile)
            : base(wizard)
        {
            InitializeComponent();
            Title = title;
            Description = description;
            _logFile = logFile;
        }

        /// <summary>
        /// Raised on the UI thread once every action has ended, before Next is enabled.
        /// </summary>
        public event EventHandler ActionsCompleted;

        public ActionResult Result { get; private set; }

        /// <summary>
        /// Every action run by the page, follow-ups included, in the order they were queued.
        /// </summary>
        public IEnumerable<PageActionBase> Actions
        {
            get
            {
                lock (_actions)
                {
                    return _actions.ToArray();
                }
            }
        }

        public override bool IsDataValid
        {
            get
            {
                return _completed && base.IsDataValid;
            }
        }

        public void ClearInitialActions()
        {
            _initialActions.Clear();
        }

        public void AddInitialAction(PageActionBase action)
        {
            _initialActions.Add(action);
        }

        /// <summary>
        /// The actions start on the first visit; later visits only show their outcome.
        /// </summary>
        public override void Activated()
        {
            base.Activated();

            if (_started)
                return;

            _started = true;
            _logFile.Write(LogLevel.Detailed, "Running {0} action(s)", _initialActions.Count);
            labelStatus.Text = Resources.TaskProcessing;
            pictureStatus.Image = Resources.ImgBusy;
            foreach (PageActionBase action in _initialActions)
            {
                Queue(action);
            }
            timerUpdate.Start();
        }

        /// <summary>
        /// An action with a lock name waits behind the running actions of that name; any other
        /// action starts at once on its own thread.
        /// </summary>
        private void Queue(PageActionBase action)
        {
            lock (_actions)
            {
                _actions.Add(action);
            }
            Interlocked.Increment(ref _pending);

            string lockName = action.GetLockName();
            if (lockName != null)
            {
                lock (_groups)
                {
                    Queue<PageActionBase> group;
                    if (_groups.TryGetValue(lockName, out group))
                    {
                        group.Enqueue(action);
                        return;
                    }
                    _groups.Add(lockName, new Queue<PageActionBase>());
                }
            }
            new Thread(() => RunGroup(action, lockName)) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Runs on a worker thread: the action, then the actions queued meanwhile under the same
        /// lock name, one after the other in the order they were queued.
        /// </summary>
        private void RunGroup(PageActionBase action, string lockName)
        {
            while (action != null)
            {
                RunAction(action);
                action = null;
                if (lockName != null)
                {
                    lock (_groups)
                    {
                        Queue<PageActionBase> group = _groups[lockName];
                        if (group.Count > 0)
                            action = group.Dequeue();
                        else
                            _groups.Remove(lockName);
                    }
                }
            }
        }

        /// <summary>
        /// Run rethrows only an abort; every action that has not started by then ends as
        /// Cancelled, and the follow-ups of a cancelled action are not queued.
        /// </summary>
        private void RunAction(PageActionBase action)
        {
            if (_aborted || IsDisposed)
            {
                action.State = PageActionState.Cancelled;
            }
            else
            {
                try
                {
                    action.Run();
                    action.State = action.RunResult;
                }
                catch (Exception)
                {
                    _aborted = true;
                    action.State = PageActionState.Cancelled;
                }
            }

            // NextActions may have been set while the action ran, so it is read afterwards.
            if (action.State != PageActionState.Cancelled && action.NextActions != null)
            {
                foreach (PageActionBase next in action.NextActions)
                {
                    Queue(next);
                }
            }
            Interlocked.Decrement(ref _pending);
        }

        private void timerUpdate_Tick(object sender, EventArgs e)
        {
            // Read before the rows are updated, so the rows show every action's final state.
            bool done = _pending == 0;

            foreach (PageActionBase action in Actions)
            {
                UpdateItem(action);
            }

            if (done)
                Complete();
        }

        private void UpdateItem(PageActionBase action)
        {
            BetterListViewItem item = action.ListViewItem;
            if (item == null)
            {
                item = new BetterListViewItem(new[] { action.Name, string.Empty, string.Empty }) { Tag = action };
                System.Drawing.Image image = action.GetImage();
                if (image != null)
                {
                    imageListActions.Images.Add(image);
                    item.ImageIndex = imageListActions.Images.Count - 1;
                }
                action.ListViewItem = item;
                listActions.Items.Add(item);
            }

            SetText(item.SubItems[1], GetStateText(action.State));
            SetText(item.SubItems[2], action.State == PageActionState.Running ? action.PercentDone + "%" : string.Empty);
        }

        private static void SetText(ListViewItem.ListViewSubItem subItem, string text)
        {
            if (subItem.Text != text)
                subItem.Text = text;
        }

        private static string GetStateText(PageActionState state)
        {
            switch (state)
            {
                case PageActionState.Running:
                    return Resources.ActionProcessing;
                case PageActionState.Success:
                    return Resources.ActionSuccess;
                case PageActionState.SuccessWithWarning:
                    return Resources.ActionSuccessWithWarning;
                case PageActionState.Failed:
                    return Resources.ActionFailed;
                case PageActionState.Cancelled:
                    return Resources.ActionCancelled;
                default:
                    return Resources.ActionWaiting;
            }
        }

        private void Complete()
        {
            timerUpdate.Stop();
            _completed = true;

            PageActionBase[] actions = Actions.ToArray();
            if (_aborted)
            {
                Result = ActionResult.Cancelled;
                labelStatus.Text = Resources.TaskCancelled;
                pictureStatus.Image = Resources.ImgCriticalError32;
            }
            else if (actions.Any(a => a.State == PageActionState.Failed))
            {
                Result = ActionResult.Failed;
                labelStatus.Text = Resources.TaskFinishedSuccessWithErrors;
                pictureStatus.Image = Resources.ImgCriticalError32;
            }
            else if (actions.Any(a => a.State == PageActionState.SuccessWithWarning))
            {
                Result = ActionResult.SuccessWithWarnings;
                labelStatus.Text = Resources.TaskFinishedSuccessWithWarnings;
                pictureStatus.Image = Resources.ImgWarning32;
            }
            else
            {
                Result = ActionResult.Success;
                labelStatus.Text = Resources.TaskFinishedSuccess;
                pictureStatus.Image = Resources.ImgComplete32;
            }
            _logFile.Write(LogLevel.Detailed, "Actions completed: {0}", Result);

            if (ActionsCompleted != null)
                ActionsCompleted(this, EventArgs.Empty);

            Wizard.ValidatePage(this);
        }

        #region Details

        private PageActionBase SelectedAction
        {
            get
            {
                return listActions.SelectedItems.Count == 0 ? null : listActions.SelectedItems[0].Tag as PageActionBase;
            }
        }

        /// <summary>
        /// The outcome of the action followed by its migration messages.
        /// </summary>
        private static string GetDetails(PageActionBase action)
        {
            string message = action.Error != null ? action.Error.Message : GetStateText(action.State);
            string details = action.GetDetailedMessage(message);
            if (string.IsNullOrEmpty(details))
                details = action.DetailedMessage;

            return (message + Environment.NewLine + Environment.NewLine + details).Trim();
        }

        private void listActions_SelectedIndexChanged(object sender, EventArgs e)
        {
            PageActionBase action = SelectedAction;
            buttonDetails.Enabled = buttonCopy.Enabled = action != null && action.State != PageActionState.Waiting && action.State != PageActionState.Running;
        }

        private void buttonDetails_Click(object sender, EventArgs e)
        {
            if (!buttonDetails.Enabled)
                return;

            PageActionBase action = SelectedAction;
            MessageBox.Show(this, GetDetails(action), action.Name, MessageBoxButtons.OK,
                action.State == PageActionState.Success ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
        }

        private void buttonCopy_Click(object sender, EventArgs e)
        {
            PageActionBase action = SelectedAction;
            Clipboard.SetText(action.Name + Environment.NewLine + GetDetails(action));
            MessageBox.Show(this, Resources.StrClipboardCopyOk, action.Name, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        #endregion

        #region Designer

        private System.ComponentModel.IContainer components = null;
        private Panel panelStatus;
        private PictureBox pictureStatus;
        private Label labelStatus;
        private BetterListView listActions;
        private ColumnHeader columnName;
        private ColumnHeader columnState;
        private ColumnHeader columnProgress;
        private ImageList imageListActions;
        private Panel panelButtons;
        private Button buttonDetails;
        private Button buttonCopy;
        private System.Windows.Forms.Timer timerUpdate;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panelStatus = new Panel();
            this.pictureStatus = new PictureBox();
            this.labelStatus = new Label();
            this.listActions = new BetterListView();
            this.columnName = new ColumnHeader();
            this.columnState = new ColumnHeader();
            this.columnProgress = new ColumnHeader();
            this.imageListActions = new ImageList(this.components);
            this.panelButtons = new Panel();
            this.buttonDetails = new Button();
            this.buttonCopy = new Button();
            this.timerUpdate = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // panelStatus
            // 
            this.panelStatus.Controls.Add(this.labelStatus);
            this.panelStatus.Controls.Add(this.pictureStatus);
            this.panelStatus.Dock = DockStyle.Top;
            this.panelStatus.Height = 40;
            this.pictureStatus.Location = new System.Drawing.Point(3, 3);
            this.pictureStatus.Size = new System.Drawing.Size(32, 32);
            this.pictureStatus.SizeMode = PictureBoxSizeMode.CenterImage;
            this.labelStatus.Location = new System.Drawing.Point(41, 3);
            this.labelStatus.Size = new System.Drawing.Size(400, 32);
            this.labelStatus.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.labelStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelStatus.Name = "labelStatus";
            // 
            // listActions
            // 
            this.listActions.Columns.AddRange(new ColumnHeader[] { this.columnName, this.columnState, this.columnProgress });
            this.listActions.Dock = DockStyle.Fill;
            this.listActions.MultiSelect = false;
            this.listActions.SmallImageList = this.imageListActions;
            this.listActions.Name = "listActions";
            this.listActions.SelectedIndexChanged += new EventHandler(this.listActions_SelectedIndexChanged);
            this.listActions.DoubleClick += new EventHandler(this.buttonDetails_Click);
            this.columnName.Text = "Action";
            this.columnName.Width = 250;
            this.columnState.Text = "State";
            this.columnState.Width = 120;
            this.columnProgress.Text = "Progress";
            this.columnProgress.Width = 60;
            this.imageListActions.ColorDepth = ColorDepth.Depth32Bit;
            this.imageListActions.ImageSize = new System.Drawing.Size(16, 16);
            // 
            // panelButtons
            // 
            this.panelButtons.Controls.Add(this.buttonDetails);
            this.panelButtons.Controls.Add(this.buttonCopy);
            this.panelButtons.Dock = DockStyle.Bottom;
            this.panelButtons.Height = 32;
            this.buttonDetails.Enabled = false;
            this.buttonDetails.Location = new System.Drawing.Point(0, 6);
            this.buttonDetails.Size = new System.Drawing.Size(90, 23);
            this.buttonDetails.Text = Resources.StrDetails;
            this.buttonDetails.Name = "buttonDetails";
            this.buttonDetails.Click += new EventHandler(this.buttonDetails_Click);
            this.buttonCopy.Enabled = false;
            this.buttonCopy.Image = Resources.ImgCopyClipboard16;
            this.buttonCopy.Location = new System.Drawing.Point(96, 6);
            this.buttonCopy.Size = new System.Drawing.Size(28, 23);
            this.buttonCopy.Name = "buttonCopy";
            this.buttonCopy.Click += new EventHandler(this.buttonCopy_Click);
            // 
            // timerUpdate
            // 
            this.timerUpdate.Interval = 200;
            this.timerUpdate.Tick += new EventHandler(this.timerUpdate_Tick);
            // 
            // PageActions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.listActions);
            this.Controls.Add(this.panelButtons);
            this.Controls.Add(this.panelStatus);
            this.Name = "PageActions";
            this.Size = new System.Drawing.Size(450, 372);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
