/*
 * Uploads a set of content types as one page action, taken either from the array given or, at run
 * time, from a list item's content types. Each item is uploaded with a clone of the options. When
 * an item already exists and a Keeper is set, the user's choice decides what happens: retry with
 * Overwrite or Rename, end the action as a warning, or abort the whole run through
 * PageActionsAbortException, which Run passes on.
 */
using System;
using System.Windows.Forms;
using FenmeBex.WorkflowManagement;
using FenmeBex.WorkflowManagement.ContentTypes;
using FenmeBex.WorkflowManagement.Lists;
using FenmeBex.WorkflowMigrator.MigrateWorkflowWizard;
using FenmeBex.WorkflowMigrator.Properties;
using System.Resources;

namespace FenmeBex.WorkflowMigrator.MigrateContentTypeWizard
{
    internal class ActionMigrateContentType : PageActionBase
    {
        /// <summary>
        /// Items is fixed here and ListItem stays null, so RunInternal uploads this array as given.
        /// </summary>
        public ActionMigrateContentType(ContentTypeItem[] contentTypeItems, ContentTypeUploadOptions options, string title, bool isLicensed)
            : base(title, options.LogFile)
        {
            Items = contentTypeItems;
            Options = options;
            IsLicensed = isLicensed;
        }

        /// <summary>
        /// Items stays null until RunInternal reads the list's content types; the display name is
        /// the list title followed by a resource suffix.
        /// </summary>
        public ActionMigrateContentType(ListItem listItem, ContentTypeUploadOptions options, bool isLicensed)
            : base(listItem.Title + " " + Resources.StrActionMigrateContentTypeSuffix, options.LogFile)
        {
            ListItem = listItem;
            Options = options;
            IsLicensed = isLicensed;
        }

        /// <summary>
        /// When null, an already-exists error is rethrown and the action ends as Failed.
        /// </summary>
        public OverwriteOptionKeeper Keeper { get; set; }

        public ContentTypeItem[] Items { get; private set; }

        public ListItem ListItem { get; private set; }

        public ContentTypeUploadOptions Options { get; private set; }

        public bool IsLicensed { get; private set; }

        protected override void RunInternal()
        {
            if (ListItem != null)
            {
                // Read when the action runs, so the list's content types at that moment are used.
                Items = ListItem.ContentTypes.ToArray();
            }

            UploadContentTypes();
        }

        private void UploadContentTypes()
        {
            foreach (ContentTypeItem ctItem in Items)
            {
                try
                {
                    // Each item gets its own call to Options.Clone(); the retry below sets
                    // AlreadyExistsAction on a fresh clone rather than on Options.
                    ctItem.Upload(Options.Clone() as ContentTypeUploadOptions);
                }
                catch (MigrationItemAlreadyExistsException ex)
                {
                    if (Keeper != null)
                    {
                        WriteLog("Content type {0} (id={1}) already exists.", ex.Title, ctItem.ContentTypeId);

                        OverwriteDialog.Choice c = Keeper.GetOverwriteChoice(ex.Item, ex.Title);

                        switch (c)
                        {
                            case OverwriteDialog.Choice.Overwrite:
                                {
                                    ContentTypeUploadOptions opts = Options.Clone() as ContentTypeUploadOptions;
                                    opts.AlreadyExistsAction = MigrationItemAlreadyExists.Overwrite;
                                    // A second already-exists error or any other failure from this
                                    // retry is not caught here and ends the action through Run.
                                    ctItem.Upload(opts);
                                }
                                break;
                            case OverwriteDialog.Choice.Rename:
                                {
                                    ContentTypeUploadOptions opts = Options.Clone() as ContentTypeUploadOptions;
                                    opts.AlreadyExistsAction = MigrationItemAlreadyExists.Rename;
                                    ctItem.Upload(opts);
                                }
                                break;
                            case OverwriteDialog.Choice.Skip:
                                // Tagging Data with the ExceptionType pair makes Run record
                                // SuccessWithWarning instead of Failed; throwing also leaves the
                                // foreach, so items after this one are not uploaded.
                                Exception excSkip = new Exception(string.Format(global::FenmeBex.WorkflowMigrator.Properties.Resources.StrOverwriteQuestion, ctItem.Title));
                                excSkip.Data.Add(PageActionBase.ExceptionType, PageActionBase.ExceptionTypeValue);
                                throw excSkip;
                            case OverwriteDialog.Choice.Cancel:
                                // Run rethrows this type, so the caller sees the abort instead of
                                // a finished action.
                                throw new PageActionsAbortException();
                        }
                    }
                    else
                    {
                        throw;
                    }
                }
            }
        }

        public override string GetLockName()
        {
            // Every instance returns the same name, where the base class returns null.
            return "ActionMigrateContentType";
        }

        public override System.Drawing.Image GetImage()
        {
            return Resources.ImgContentType16;
        }
    }
}
