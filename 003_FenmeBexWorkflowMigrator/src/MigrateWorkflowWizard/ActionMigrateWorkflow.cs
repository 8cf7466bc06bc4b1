/*
 * Uploads a single workflow to the target site as one queued page action, and settles the
 * already-exists case through the shared overwrite keeper. RunInternal first uploads with the
 * options as given. On WorkflowAlreadyExistsException it asks the keeper for a choice and either
 * retries with the matching AlreadyExistsAction or throws. After an upload completes, any
 * unavailable lists or fields recorded in the options raise an exception tagged with
 * ExceptionType, as publish failures do. Progress follows the options' UpdateProgress events and
 * ends at 100.
 */
using System.Collections.Generic;
using System;
using System.Drawing;
using System.Text;
using FenmeBex.WorkflowManagement;
using FenmeBex.WorkflowManagement.ContentTypes;
using FenmeBex.WorkflowManagement.Workflows;
using FenmeBex.WorkflowMigrator.MigrateWizard;
using Microsoft.SharePoint.Client;
using System.Windows.Forms;
using FenmeBex.WorkflowMigrator.Properties;
using System.Linq;

namespace FenmeBex.WorkflowMigrator.MigrateWorkflowWizard
{
    class ActionMigrateWorkflow : PageActionBase
    {
        OverwriteOptionKeeper _keeper;
        WorkflowItem _workflowItem;
        bool _isLicensed;
        WorkflowItemUploadOptions _options;

        public ActionMigrateWorkflow(WorkflowItem workflowItem, WorkflowItemUploadOptions options, OverwriteOptionKeeper keeper, bool isLicensed)
            : base(workflowItem.Title, options.LogFile)
        {
            // A list workflow must name its associated list, so an empty id is rejected before any
            // state is stored.
            if (workflowItem.WorkflowType == WorkflowTemplateType.List && options.AssociatedListId == Guid.Empty)
            {
                throw new ArgumentException("AssociatedListId cannot be empty for the list worklow.");
            }

            this._workflowItem = workflowItem;
            this._keeper = keeper;
            this._isLicensed = isLicensed;
            this._options = options;
        }

        public IEnumerable<WorkflowItemUploadOptions.UnavailableField> UnavailableFields
        {
            get
            {
                return _options.UnavailableFields;
            }
        }

        public IEnumerable<WorkflowItemUploadOptions.UnavailableList> UnavailableLists
        {
            get
            {
                return _options.UnavailableLists;
            }
        }

        public string Url { get; private set; }

        public WorkflowItem WorkflowItem
        {
            get
            {
                return _workflowItem;
            }
        }

        public string WorkflowTitle
        {
            get
            {
                return _workflowItem.Title;
            }
        }

        protected override void RunInternal()
        {
            try
            {
                Url = _options.TargetSiteContext.Url;

                // Progress reported by the upload is forwarded to this action's PercentDone.
                _options.UpdateProgress += (e, a) => this.PercentDone = a.PercentDone;
                try
                {
                    UploadWorkflow();
                }
                catch (WorkflowAlreadyExistsException e)
                {
                    WriteLog("Workflow already exists on target site: {0}, asking user to overwrite...", e.Title);

                    // If no common option can be used than ask the user.
                    OverwriteDialog.Choice choice = _keeper.GetOverwriteChoice(e.Item, e.Title);

                    this.WriteLog("Workflow already exists on target site: {0}, action={1}", _workflowItem.Title, choice);

                    switch (choice)
                    {
                        // The retry is not wrapped, so a second failure of any kind propagates out
                        // of RunInternal.
                        case OverwriteDialog.Choice.Overwrite:
                        case OverwriteDialog.Choice.Rename:
                            {
                                // Upload again with the force overwrite option chosen.
                                UploadWorkflow(choice);
                            }
                            break;
                        case OverwriteDialog.Choice.Skip:
                            // Skipping is reported as a tagged exception rather than returning
                            // normally.
                            var ex = new Exception(String.Format(Resources.StrOverwriteQuestion, _workflowItem.Title));
                            ex.Data.Add(PageActionBase.ExceptionType, PageActionBase.ExceptionTypeValue);
                            throw ex;
                        case OverwriteDialog.Choice.Cancel:
                            // Cancel throws PageActionsAbortException instead of a tagged
                            // exception.
                            throw new PageActionsAbortException();
                        default:
                            throw new InvalidOperationException();
                    }
                }

                // This check runs only after an upload has completed, whether first try or retry.
                if (this.UnavailableLists.Count() > 0 || this.UnavailableFields.Count() > 0)
                {
                    var ex = new Exception(Resources.StrInvalidField);
                    ex.Data.Add(PageActionBase.ExceptionType, PageActionBase.ExceptionTypeValue);
                    throw ex;
                }
            }
            catch (WorkflowPublishException e)
            {
                // Publish failures carry the same ExceptionType tag as the skip and
                // unavailable-item cases.
                e.Data.Add(PageActionBase.ExceptionType, PageActionBase.ExceptionTypeValue);
                throw e;
            }
            catch(Exception)
            {
                throw;
            }
            finally
            {
                // Runs on success and on every exception path.
                this.PercentDone = 100;
            }
        }

        private void UploadWorkflow()
        {
            UploadWorkflow(null);
        }

        private void UploadWorkflow(OverwriteDialog.Choice? choice)
        {
            // With no choice, the first attempt keeps whatever AlreadyExistsAction the options
            // already had.
            if (choice != null)
            {
                switch (choice)
                {
                    // RunInternal only passes Overwrite or Rename here; Skip and Cancel are still
                    // mapped to Skip.
                    case OverwriteDialog.Choice.Skip:
                    case OverwriteDialog.Choice.Cancel:
                        _options.AlreadyExistsAction = MigrationItemAlreadyExists.Skip;
                        break;
                    case OverwriteDialog.Choice.Overwrite:
                        _options.AlreadyExistsAction = MigrationItemAlreadyExists.Overwrite;
                        break;
                    case OverwriteDialog.Choice.Rename:
                        _options.AlreadyExistsAction = MigrationItemAlreadyExists.Rename;
                        break;
                    default:
                        throw new InvalidOperationException();
                }
            }

            try
            {
                this._workflowItem.Upload(this._options);
			}
			finally
			{
				// Messages are written in finally, so they are logged even when Upload throws.
				foreach (String msg in this._options.Messages)
					WriteDetailedMessage(msg);
			}

		}

        public override string GetDetailedMessage(string msg)
        {
            StringBuilder sb = new StringBuilder();

            // Format arguments in order: newline, title, source URL, target URL, workflow type,
            // then msg.
            sb.AppendFormat(Resources.StrWorkflowDetailedMessageTitle, Environment.NewLine, WorkflowTitle, this.WorkflowItem.SourceUrl, this.Url, this.WorkflowItem.WorkflowType, msg);
            // Leading and trailing newline characters are trimmed from the accumulated details.
            sb.Append(this.DetailedMessage.Trim(Environment.NewLine.ToCharArray()));

            return sb.ToString();
        }

        public override Image GetImage()
        {
            // Globalized and SharePointHostedGlobal share the reusable workflow icon; unlisted
            // types get no image.
            switch (this.WorkflowItem.WorkflowType)
            {
                case WorkflowTemplateType.List:
                    return Resources.ImgListWorkflow16;
                case WorkflowTemplateType.Globalized:
                case WorkflowTemplateType.SharePointHostedGlobal:
                    return Resources.ImgReusableWorkflow16;
                case WorkflowTemplateType.Site:    
                    return Resources.ImgSiteWorkflow16;
                default:
                    return null;
            }

        }
    }
}
