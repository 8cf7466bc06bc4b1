/*
 * Provides the base form for migration wizards. It holds the items, the target-site connection
 * data, a log file, and the shared target-site, credentials and actions pages that subclasses add
 * to their page order. The constructor sets the title, lays out the form, opens a verbose log
 * rotated by day and builds the shared pages. The Next button caption is changed through
 * reflection on a non-public field of WizardForm. Its starting value is saved at construction so
 * that RestoreNextButtonText can put it back after SetNextButtonText.
 */
using System;
using System.Windows.Forms;
using FenmeBex.WorkflowManagement;
using PelriRia.ExchangeSearch.Controls;
using FenmeBex.WorkflowMigrator.Properties;
using FenmeBex.WorkflowMigrator.Common.ClaimsAuth;
using FenmeBex.WorkflowMigrator.Common;
using System.Net;
using System.Reflection;

namespace FenmeBex.WorkflowMigrator.MigrateWizard
{
	public class Wizard : WizardForm
    {
        public WizardPage PageWelcome
        { get; protected set; }

        public PageTargetSite PageTargetSite
        { get; protected set; }

        public PageTargetSiteCredentials PageTargetSiteCredentials
        { get; protected set; }

        public PageActions PageActions
        { get; protected set; }

        public WizardPage PageFinish
        { get; protected set; }

        #region private fields
        private string _initialNextButtonText = string.Empty;
        /// <summary>
        /// Names a non-public instance field of WizardForm; if no such field exists, the three
        /// reflection methods below do nothing.
        /// </summary>
        private static readonly string _nextButtonTextFieldName = "nextButtonText";
        #endregion
        
        /// <summary>
        /// SaveInitialNextButtonText must run before any SetNextButtonText call, or the restore
        /// would write back the changed caption. If the field is missing, the saved value stays the
        /// empty string.
        /// </summary>
        public Wizard(string title, MigratorConsole console, MigrationItem[] items, NodeSite targetSite)
        {
            SetWizardTitle(title);
            InitializeComponent();

            LogFile = new LogFile(Globals.CommonAppDataFolder, Globals.MigratorWizardLogFileName,
                Common.LogLevel.Verbose, LogRotation.ByDay);
            LogFile.Write(Common.LogLevel.Verbose, "===== Wizard started: {0} ======", title);
            IsLicensed = console.IsLicensed;
            SaveInitialNextButtonText();

            Items = items;
            PageTargetSite = new PageTargetSite(this, console.Nodes, console.ImageList, targetSite);
            PageTargetSiteCredentials = new PageTargetSiteCredentials(this);
            // The back button is turned off on the actions page.
            PageActions = new PageActions(this, title, Resources.StrPageMigrateDesc,LogFile)
            {
                EnableBackButton = false
            };
        }

        #region InitializeComponent
        private void InitializeComponent()
        {
            SuspendLayout();
            // 
            // Wizard
            // 
            CancelMessage = "Are you sure you want to cancel this Wizard?";
            ClientSize = new System.Drawing.Size(637, 556);
            FinishButtonText = "&Finish";
            Name = "Wizard";
            ShowCancelMessage = true;
            ResumeLayout(false);
        }
        #endregion

        #region Public properties

        public MigrationItem[] Items
        { get; private set; }

        public string TargetSiteUrl
        { get; set; }

        public string Username
        { get; set; }

        public string Password
        { get; set; }

        public CookieCollection Cookies
        { get; set; }

        /// <summary>
        /// The content-type options pages compare this context's Url to decide whether to rebuild
        /// options, and call Clone() on it for each options object.
        /// </summary>
        public ClientContextEx TargetClientContext
        { get; set; }

        public LogFile LogFile
        { get; private set; }

        public bool IsLicensed
        { get; private set; }

        #endregion


        #region public methods
        /// <summary>
        /// Looks the field up on every call and writes the text straight into it.
        /// </summary>
        public void SetNextButtonText(string text)
        {
            if (string.IsNullOrEmpty(_nextButtonTextFieldName))
                return;

            Type type = typeof(WizardForm);
            FieldInfo field = type.GetField(_nextButtonTextFieldName, BindingFlags.Instance | BindingFlags.NonPublic);
            if (field != null)
            {
                field.SetValue(this, text);
            }
        }

        /// <summary>
        /// Writes back the caption captured by SaveInitialNextButtonText in the constructor.
        /// </summary>
        public void RestoreNextButtonText()
        {
            if (string.IsNullOrEmpty(_nextButtonTextFieldName))
                return;

            Type type = typeof(WizardForm);
            FieldInfo field = type.GetField(_nextButtonTextFieldName, BindingFlags.Instance | BindingFlags.NonPublic);
            if (field != null)
            {
                field.SetValue(this, _initialNextButtonText);
            }
        }

        private void SaveInitialNextButtonText()
        {
            Type type = typeof(WizardForm);
            FieldInfo field = type.GetField(_nextButtonTextFieldName, BindingFlags.Instance | BindingFlags.NonPublic);
            if (field != null)
            {
                _initialNextButtonText = (string)field.GetValue(this);
            }
        }

        /// <summary>
        /// Appends a space and the wizard suffix resource to the given title; subclasses may
        /// overwrite Text afterwards.
        /// </summary>
        protected void SetWizardTitle(string title)
        {
            Text = title + " " + Resources.StrWizard;
        }
        #endregion
        
    }

}
