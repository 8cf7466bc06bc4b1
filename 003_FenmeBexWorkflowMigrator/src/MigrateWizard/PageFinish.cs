/*
 * Shows the outcome of the wizard's page actions as one of three messages, picked when the page is
 * entered, and offers to open the log file when the page is left. Activated reads the wizard's
 * action result. Deactivated launches the log only if the page was visited and the log checkbox is
 * set.
 */
using System;
using System.Windows.Forms;
using FenmeBex.WorkflowMigrator.Properties;
using System.Diagnostics;

namespace FenmeBex.WorkflowMigrator.MigrateWizard
{
    public partial class PageFinish : PageBase
    {
        public PageFinish()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The three messages are stored once here; the parameterless constructor leaves them null.
        /// </summary>
        public PageFinish(Wizard wizard, string messageSuccess, string messageSuccessWithWarnings, string messageError)
            : base(wizard)
        {
            InitializeComponent();

            MessageSuccess = messageSuccess;
            MessageSuccessWithWarnings = messageSuccessWithWarnings;
            MessageError = messageError;
        }

        protected string MessageSuccess { get; private set; }
        protected string MessageSuccessWithWarnings { get; private set; }
        protected string MessageError { get; private set; }

        private bool IsViewLogFile
        {
            get
            {
                return checkOpenLogFile.Checked;
            }
        }
        
        public override void Activated()
        {
            switch (this.Wizard.PageActions.Result)
            {
                case PageActions.ActionResult.Success:
                    labelFinishText.Text = MessageSuccess;
                    break;
                case PageActions.ActionResult.SuccessWithWarnings:
                    labelFinishText.Text = MessageSuccessWithWarnings;
                    break;
                // Any result other than the two success values lands here. The log checkbox is
                // pre-ticked so the log opens on leaving unless the user clears it.
                default:
                    labelFinishText.Text = MessageError;
                    checkOpenLogFile.Checked = true;
                    break;
            }

            base.Activated();
        }

        public override bool Deactivated()
        {
			if (Visited && IsViewLogFile)
			{
				OpenLogFile();
			}

            return base.Deactivated();
        }

        private void OpenLogFile()
        {
            try
            {
                // UseShellExecute hands the path to the shell, which opens it with the program
                // registered for its file type; any failure to start it is swallowed.
                ProcessStartInfo processInfo = new ProcessStartInfo(Wizard.LogFile.LogFilePath)
                {
                    UseShellExecute = true
                };
                Process.Start(processInfo);
            }
            catch (Exception)
            {
            }
        }
    }
}
