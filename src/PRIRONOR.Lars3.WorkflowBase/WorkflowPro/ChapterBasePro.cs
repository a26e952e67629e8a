/*
 * Tracks progress through one chapter of a workflow: an ordered list of items where an IsNext
 * marker walks from one mandatory item to the next, optionally with one certificate item that,
 * once performed, counts a range of the items added after it as done. ActivateAndOpen moves the
 * chapter out of its upcoming state and marks the first mandatory item. Callers then call
 * UpdateIsNext after item results change to advance the marker, and the chapter finalizes itself
 * when no open item remains. CertificateItem_Completed reacts to the certificate's Completed event
 * and re-points the marker. Report sections go to the bin file through writeChapterStateInBinFile,
 * whose handler finalize reuses.
 */
using PRIRONOR.Lars3.Properties;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro;
using PRIRONOR.Lars3.WorkflowBase.WorkflowPro.Report;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRONOR.Lars3.WorkflowBase.WorkflowPro
{
    /// <summary>
    /// Base class for Chapters in a Workflow "Pro"! --> a part of Chapters with one or more "checking" work items 
    /// </summary>
    public abstract class ChapterBasePro : Chapter
    {
        /// <summary>
        /// Sentinel for "no item", used for the certificate indices before a certificate exists and
        /// as the not-found result of the index searches.
        /// </summary>
        public const int NO_ITEM_INDEX = -1;
        /// <summary>
        /// Request id passed to the workflow handle when fetching configuration right before
        /// activation; TriggerNotFinishedChapter passes caller-chosen ids instead.
        /// </summary>
        public const int REQ_ID_BEFORE_ACTIVATE = 0;

        /// <summary>
        /// The report id is simply the chapter Name.
        /// </summary>
        protected string _ReportId
        {
            get { return Name; }
        }

        public string ReportId
        {
            get { return _ReportId; }
        }

        protected IActivityFactory _activityFactory;

        /// <summary>
        /// Starts true and only ActivateAndOpen clears it; while it is set, open() refuses and
        /// CanStartItem rejects every item.
        /// </summary>
        private bool _isUpcomingChapter = true;
        public bool IsUpcomingChapter
        {
            get { return _isUpcomingChapter; }
        }

        /// <summary>
        /// Pairs start and end sections in the bin file: set when a non-closing state is written,
        /// cleared by Closed or Paused.
        /// </summary>
        private bool _isReportStarted;
        public bool IsReportStarted
        {
            get { return _isReportStarted; }
        }

        /// <summary>
        /// Set by finalize and never cleared in this class; CanStartItem and ActivateAndOpen refuse
        /// a finalized chapter and TriggerNotFinishedChapter skips it.
        /// </summary>
        private bool _isFinalized;
        public bool IsFinalized
        {
            get { return _isFinalized; }
        }

        public bool IsActiveChapter
        {
            get { return !_isFinalized && !_isUpcomingChapter; }
        }

        /// <summary>
        /// Supplies configuration objects and receives certificate update notifications.
        /// </summary>
        protected IWorkflowBaseProHandle _workflowHandle;

        /// <summary>
        /// Null until writeChapterStateInBinFile stores a handler; finalize writes its Closed
        /// section only when one was stored.
        /// </summary>
        protected IWorkflowProCustomerReportFileHandler _customerReportFileHandler;

        /// <summary>
        /// Null when no certificate was added or the slot holds an item of another type, since the
        /// cast uses as.
        /// </summary>
        protected CertificateWorkflowItem CertificateItem
        {
            get
            {
                if (NO_ITEM_INDEX != CertificateWorkflowItemIndex && (null != Items[CertificateWorkflowItemIndex]))
                {
                    return Items[CertificateWorkflowItemIndex] as CertificateWorkflowItem;
                }
                return null;
            }
        }

        /// <summary>
        /// Index of the certificate item and the last index it covers; the covered range runs from
        /// just after the certificate up to and including the last index. Example: certificate
        /// added at index 2, then three activities, gives 2 and 5, so items 3 to 5 are covered.
        /// </summary>
        private int CertificateWorkflowItemIndex = NO_ITEM_INDEX;
        private int CertificateLastActivityWorkflowIndex = NO_ITEM_INDEX;

        /// <summary>
        /// Recomputed only when UpdateIsNext or ActivateAndOpen runs out of mandatory items, or set
        /// true for an empty chapter; otherwise they keep their last value.
        /// </summary>
        private bool _allMandatoryTaskDone;
        private bool _allOpenTasksDone;

        public bool AllMandatoryTaskDone
        {
            get { return _allMandatoryTaskDone; }
        }

        public bool AllOpenTasksDone
        {
            get { return _allOpenTasksDone; }
        }

        #region Constructor

        /// <summary>
        /// Chapters start closed and upcoming; ActivateAndOpen is needed before any item can start.
        /// </summary>
        public ChapterBasePro(string chapterName, IActivityFactory activityFactory, IWorkflowBaseProHandle workflowHandle)
        {
            _activityFactory = activityFactory;
            _workflowHandle = workflowHandle;

            IsOpen = false;
            Name = chapterName;
        }

        #endregion //Constructor

        #region Methods
        /// <summary>
        /// Once a certificate exists, each new activity extends the covered range by one, so items
        /// added after AddCertificateWorkflowItem fall under the certificate by default;
        /// ExcludeActivityWorkflowItemFromTheCertificate trims the range afterwards.
        /// </summary>
        protected void AddActivityWorkflowItem(Type typeOfActivity, bool isMandatory, string newWorkflowItemName = null, object workflowItemConfiguration = null)
        {
            var textActivityWorkflowItem = new ActivityWorkflowItem(_activityFactory, typeOfActivity, this, newWorkflowItemName, workflowItemConfiguration)
            {
                IsMandatory = isMandatory,
            };
            AddItem(textActivityWorkflowItem);
            if (NO_ITEM_INDEX != CertificateWorkflowItemIndex)
            {
                CertificateLastActivityWorkflowIndex++;
            }

        }

        /// <summary>
        /// Appends the single certificate item, final at first, and hooks its Completed event; a
        /// second call throws. The covered range starts empty, with the last index equal to the
        /// certificate index.
        /// </summary>
        protected void AddCertificateWorkflowItem()
        {
            if (NO_ITEM_INDEX == CertificateWorkflowItemIndex)
            {
                #region Create CertificateWorkflowItem
                var certificateItem = new CertificateWorkflowItem(this);
                AddItem(certificateItem);
                certificateItem.IsFinal = true;
                certificateItem.Completed += CertificateItem_Completed;
                CertificateWorkflowItemIndex = Items.Count - 1;
                CertificateLastActivityWorkflowIndex = CertificateWorkflowItemIndex;
                #endregion //Create CertificateWorkflowItem
            }
            else
            {
                throw new Exception("Error: only one Certificate Workflow Item allowed in ine chapter");
            }
        }

        /// <summary>
        /// Shrinks the covered range so the last noOfItemsToExclude items fall outside it, counted
        /// from the current end of Items. Example: Items.Count 6, certificate at 2, excluding 1
        /// gives last index 4. If no covered item would remain, it throws.
        /// </summary>
        protected void ExcludeActivityWorkflowItemFromTheCertificate(int noOfItemsToExclude = 0)
        {
            var newCertificateLastActivityWorkflowIndex = (Items.Count - 1) - noOfItemsToExclude;
            if (CertificateWorkflowItemIndex < newCertificateLastActivityWorkflowIndex)
            {
                CertificateLastActivityWorkflowIndex = newCertificateLastActivityWorkflowIndex;
            }
            else
            {
                throw new Exception("Error: can't be more than Items below the CertificateWorkflowItem!");
            }
        }
        #endregion //Methods


        #region Methods -- Intern

        /// <summary>
        /// Runs when the certificate item raises Completed; the sender is matched by hash code. The
        /// chapter is reopened if needed, and a chapter that cannot open because it is still
        /// upcoming throws.
        /// </summary>
        protected virtual void CertificateItem_Completed(object sender, EventArgs e)
        {
            if (null != CertificateItem)
            {
                if (sender.GetHashCode().Equals(CertificateItem.GetHashCode()))
                {
                    //Ups... certificate button was pressed --> open this chapter again


                    if (!this.IsOpen)
                    {
                        if (!this.open())
                        {
                            throw new Exception("Ups! The Certificate button was pressed in a chapter which not can be open again!");
                        }
                    }

                    // CertificatePerformed is a nullable bool: false puts the marker on the
                    // certificate itself, true on the last covered item, and null leaves the
                    // markers untouched.
                    if (false == CertificateItem.CertificatePerformed)
                    {
                        #region Work items below the Certificate is not done, confirm and continue with the open tasks

                        // All markers are cleared first so that only one item ends up marked next.
                        foreach (IWorkflowItem item in Items)
                        {
                            item.IsNext = false;
                        }

                        CertificateItem.IsNext = true;
                        _workflowHandle.raiseCertificateItemUpdate(this, CertificateWorkflowItemIndex);

                        #endregion //Work items below the Certificate is not done, confirm and continue with the open tasks
                    }

                    if (CertificateItem.CertificatePerformed.GetValueOrDefault())
                    {
                        #region Work items below the Certificate not needed more setup for the Certificate

                        foreach (IWorkflowItem item in Items)
                        {
                            item.IsNext = false;
                        }

                        // Performed: the last covered item becomes next. It counts as completed,
                        // so the following UpdateIsNext moves on past the covered range.
                        Items[CertificateLastActivityWorkflowIndex].IsNext = true;
                        _workflowHandle.raiseCertificateItemUpdate(this, CertificateWorkflowItemIndex);

                        #endregion //Work items below the Certificate not needed more setup for the Certificate
                    }

                }
            }
        }

        /// <summary>
        /// Membership is decided by hash code, not by reference, whereas GetActivityConfiguration
        /// and WorkflowItemIsStarted use Items.Contains.
        /// </summary>
        public virtual bool HasItem(IWorkflowItem item)
        {
            bool isFound = Items.Any(ListItem => ListItem.GetHashCode() == item.GetHashCode());

            if (!isFound)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks run in order: a finalized or upcoming chapter, a foreign item, an item under a
        /// performed certificate, or the certificate-performed item while the certificate is final
        /// all refuse; then the marked item may start, and so may an optional item once every
        /// mandatory item before it is done.
        /// </summary>
        public virtual bool CanStartItem(IWorkflowItem item)
        {
            if (this.IsFinalized)
            {
                return false;
            }

            if (this.IsUpcomingChapter)
            {
                return false;
            }

            if (!HasItem(item))
            {
                return false;
            }

            if (ItemCoveredByCertificate(item))
            {
                return false;
            }

            if (item.Name.Equals(Text.CalibrationCertificatePerformed) && CertificateItem.IsFinal)
            {
                return false;
            }

            if (item.IsNext)
            {
                return true;
            }

            if (!item.IsMandatory && AllPreviousMandatoryItemsAreCompleted(item))
            {
                return true;
            }


            return false;
        }

        /// <summary>
        /// Walks from the start until it meets the item, failing on the first earlier mandatory
        /// item that is not completed; an item not found in Items yields true.
        /// </summary>
        protected bool AllPreviousMandatoryItemsAreCompleted(IWorkflowItem item)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].GetHashCode() == item.GetHashCode())
                {
                    return true;
                }

                if (Items[i].IsMandatory)
                {
                    if (!isActItemCompleted(i))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Advances the IsNext marker and returns true when no further mandatory item is left to
        /// mark. Without a marked item it marks the first mandatory item; with a marked but
        /// incomplete item nothing moves. An empty chapter finalizes at once. Every path returns
        /// through UpdateIsNext_Postprocess.
        /// </summary>
        public virtual bool UpdateIsNext()
        {
            if (0 >= Items.Count)
            {
                _allMandatoryTaskDone = true;
                _allOpenTasksDone = true;
                finalize();
                return UpdateIsNext_Postprocess(NO_ITEM_INDEX, true);
            }

            // IsNextSearch
            int actItemIsNextIndex = NO_ITEM_INDEX;
            // Only the first marked item counts if several are marked.
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].IsNext)
                {
                    actItemIsNextIndex = i;
                    break;
                }
            }

            if (NO_ITEM_INDEX == actItemIsNextIndex)
            {
                // there is no IsNext item, search the first IsMandatory item           

                actItemIsNextIndex = UpdateIsNext_getNextItemIndex(NO_ITEM_INDEX);

                // UpdateIsNext_getNextItemIndex ignores results, so this branch is taken only when
                // the chapter has no mandatory item at all.
                if (NO_ITEM_INDEX == actItemIsNextIndex)
                {
                    // there is no IsMandatory item 

                    update_allOpenTasksDone();
                    update_allMandatoryTaskDone();

                    // The chapter finalizes only when optional items are done too; with open
                    // optional items it stays unfinalized yet still reports complete.
                    if (_allOpenTasksDone)
                    {
                        finalize();
                    }
                    return UpdateIsNext_Postprocess(NO_ITEM_INDEX, true);
                }
                // there is a IsMandatory item
                Items[actItemIsNextIndex].IsNext = true;
                return UpdateIsNext_Postprocess(actItemIsNextIndex, false);
            }

            // Finishing a covered item while the certificate is explicitly not performed, or an
            // item past the range once it is performed, makes the certificate final again.
            if (isActItemCompleted(actItemIsNextIndex))
            {
                if (null != CertificateItem)
                {
                    if ((actItemIsNextIndex > CertificateWorkflowItemIndex) && (actItemIsNextIndex <= CertificateLastActivityWorkflowIndex))
                    {
                        if (false == CertificateItem.CertificatePerformed)
                        {
                            CertificateItem.IsFinal = true;
                        }
                    }
                    else
                    {
                        if (actItemIsNextIndex > CertificateLastActivityWorkflowIndex)
                        {
                            if (CertificateItem.CertificatePerformed.GetValueOrDefault())
                            {
                                CertificateItem.IsFinal = true;
                            }
                        }
                    }
                }

                Items[actItemIsNextIndex].IsNext = false;
                // The search starts after the current item, or past the whole covered range when
                // the current item is the performed certificate.
                actItemIsNextIndex = UpdateIsNext_getNextItemIndex(actItemIsNextIndex);
                if (actItemIsNextIndex < 0)
                {
                    #region There is no more Mandatory Item

                    update_allOpenTasksDone();
                    update_allMandatoryTaskDone();

                    if (_allOpenTasksDone)
                    {
                        finalize();
                    }

                    return UpdateIsNext_Postprocess(actItemIsNextIndex, true);

                    #endregion //There is no more Mandatory Item
                }

                Items[actItemIsNextIndex].IsNext = true;
                return UpdateIsNext_Postprocess(actItemIsNextIndex, false);
            }
            else
            {
                // An unfinished marked item keeps the marker and the chapter is not complete.
                return UpdateIsNext_Postprocess(actItemIsNextIndex, false);
            }
        }

        /// <summary>
        /// Hook receiving the index just marked, or NO_ITEM_INDEX, and whether the chapter is
        /// complete; the base returns the flag unchanged.
        /// </summary>
        protected virtual bool UpdateIsNext_Postprocess(int NextItemIndex, bool ChapterIsComplete)
        {
            return ChapterIsComplete;
        }

        /// <summary>
        /// An item counts as completed with a Passed, Failed, Attention or NotAvailable result, or
        /// when it lies in the covered range and the certificate is performed. Without a
        /// certificate both indices are NO_ITEM_INDEX, so the range test never holds and
        /// CertificateItem is not touched.
        /// </summary>
        protected virtual bool isActItemCompleted(int actItemIsNextIndex)
        {
            if ((Items[actItemIsNextIndex].Result == ExecutorResult.Passed) ||
                (Items[actItemIsNextIndex].Result == ExecutorResult.Failed) ||
                (Items[actItemIsNextIndex].Result == ExecutorResult.Attention) ||
                (Items[actItemIsNextIndex].Result == ExecutorResult.NotAvailable)
                )
            {
                return true;
            }

            if ((actItemIsNextIndex > CertificateWorkflowItemIndex) && (actItemIsNextIndex <= CertificateLastActivityWorkflowIndex))
            {
                if (true == CertificateItem.CertificatePerformed)
                {
                    return true;
                }
            }


            return false;
        }

        /// <summary>
        /// Returns the index of the next mandatory item after the given one, or from index 0 for
        /// NO_ITEM_INDEX, without checking whether it is completed. Example: certificate at 2
        /// covering 3 to 5 and performed, called with 2, the search starts at 6.
        /// </summary>
        protected virtual int UpdateIsNext_getNextItemIndex(int actItemIsNextIndex)
        {
            int NextItemIndex = 0;
            if (NO_ITEM_INDEX == actItemIsNextIndex)
            {
                NextItemIndex = 0;
            }
            else
            {
                if (actItemIsNextIndex == CertificateWorkflowItemIndex)
                {
                    if (null != CertificateItem)
                    {
                        if (CertificateItem.CertificatePerformed.GetValueOrDefault())
                        {
                            NextItemIndex = (CertificateLastActivityWorkflowIndex + 1);
                        }
                        else
                        {
                            NextItemIndex = (actItemIsNextIndex + 1);
                        }
                    }
                    else
                    {
                        NextItemIndex = (actItemIsNextIndex + 1);
                    }
                }
                else
                {
                    NextItemIndex = (actItemIsNextIndex + 1);
                }
            }


            // Reaching the certificate item while its CertificatePerformed is still null makes it
            // non-final, which lifts the IsFinal block CanStartItem applies to the item named
            // Text.CalibrationCertificatePerformed.
            while (NextItemIndex < Items.Count)
            {
                if (Items[NextItemIndex] == CertificateItem)
                {
                    if (null != CertificateItem)
                    {
                        if (!(CertificateItem.CertificatePerformed.HasValue))
                        {
                            CertificateItem.IsFinal = false;
                        }
                    }
                }

                if (Items[NextItemIndex].IsMandatory)
                {
                    break;
                }

                NextItemIndex++;
            }

            if (NextItemIndex >= Items.Count)
            {
                return NO_ITEM_INDEX;
            }

            return NextItemIndex;
        }


        /// <summary>
        /// True only for a performed certificate, and then for the certificate item itself as well
        /// as every covered item, since the loop starts at the certificate index.
        /// </summary>
        protected bool ItemCoveredByCertificate(IWorkflowItem item)
        {
            if (null == CertificateItem)
            {
                return false;
            }

            if (null == CertificateItem.CertificatePerformed)
            {
                return false;
            }
            if (false == CertificateItem.CertificatePerformed)
            {
                return false;
            }


            for (int i = CertificateWorkflowItemIndex; i <= CertificateLastActivityWorkflowIndex; i++)
            {
                if (Items[i].GetHashCode() == item.GetHashCode())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// All open tasks are done when no item, mandatory or not, is left uncompleted; the
        /// mandatory variant below ignores optional items.
        /// </summary>
        private void update_allOpenTasksDone()
        {
            if (NO_ITEM_INDEX == getNextItemIndex(NO_ITEM_INDEX, false, true))
            {
                _allOpenTasksDone = true;
            }
            else
            {
                _allOpenTasksDone = false;
            }
        }

        private void update_allMandatoryTaskDone()
        {
            if (NO_ITEM_INDEX == getNextItemIndex(NO_ITEM_INDEX, true, true))
            {
                _allMandatoryTaskDone = true;
            }
            else
            {
                _allMandatoryTaskDone = false;
            }
        }

        /// <summary>
        /// Scans after lastIndex for the first item passing the filters; with mustBeOpen it skips
        /// items completed by the isActItemCompleted rules, so covered items under a performed
        /// certificate count as done.
        /// </summary>
        protected int getNextItemIndex(int lastIndex = NO_ITEM_INDEX, bool mustBeMandatory = true, bool mustBeOpen = true)
        {
            for (int i = lastIndex + 1; i < Items.Count; i++)
            {
                bool condition = true;
                if (mustBeMandatory)
                {
                    condition = Items[i].IsMandatory;
                }
                if (condition)
                {
                    if (mustBeOpen)
                    {
                        if (!isActItemCompleted(i))
                        {
                            return i;
                        }
                    }
                    else
                    {
                        return i;
                    }
                }
            }
            return NO_ITEM_INDEX;
        }


        /// <summary>
        /// Clears every marker and closes the chapter without touching its upcoming or finalized
        /// state, so open() can reopen it.
        /// </summary>
        public virtual void close()
        {
            foreach (IWorkflowItem item in Items)
            {
                item.IsNext = false;
            }

            IsOpen = false;
        }

        /// <summary>
        /// Makes the certificate final and, when it was performed, drops IsMandatory from covered
        /// activities so they no longer gate the chapter. Calling it again writes nothing new
        /// unless a report was restarted, because writeChapterStateInBinFile writes Closed only
        /// while _isReportStarted is set.
        /// </summary>
        public void finalize()
        {
            if (NO_ITEM_INDEX != CertificateWorkflowItemIndex)
            {
                if (null != CertificateItem)
                {
                    CertificateItem.IsFinal = true;

                    if (CertificateItem.CertificatePerformed.GetValueOrDefault())
                    {
                        removeIsMandatoryFromItemsWhichAreCoveredByCertificate();
                    }
                }
            }

            _isFinalized = true;
            if (null != _customerReportFileHandler)
            {
                writeChapterStateInBinFile(_customerReportFileHandler, BinSectionState.Closed);
            }
        }

        /// <summary>
        /// Only ActivityWorkflowItem entries in the covered range change; the certificate item is
        /// skipped by starting one past its index.
        /// </summary>
        private void removeIsMandatoryFromItemsWhichAreCoveredByCertificate()
        {
            if (null != CertificateItem)
            {
                for (int i = CertificateWorkflowItemIndex + 1; i <= CertificateLastActivityWorkflowIndex; i++)
                {
                    if (Items[i] is ActivityWorkflowItem item)
                    {
                        item.IsMandatory = false;
                    }
                }
            }
        }

        /// <summary>
        /// A chapter opens only after activation; being finalized does not prevent opening.
        /// </summary>
        public virtual bool open()
        {
            if (!_isUpcomingChapter)
            {
                IsOpen = true;
            }
            else
            {
                IsOpen = false;
            }

            return IsOpen;
        }

        /// <summary>
        /// Activates once: returns false without changes if already activated or finalized.
        /// Configuration for REQ_ID_BEFORE_ACTIVATE is applied before items are marked. The result
        /// is true only when a mandatory item was found and marked next; with no mandatory item or
        /// no items it is false and the task flags are recomputed or set.
        /// </summary>
        public virtual bool ActivateAndOpen()
        {
            if ((!_isUpcomingChapter) || _isFinalized)
            {
                return false;
            }

            if (_isUpcomingChapter)
            {
                UpdateBeforeActivate();
            }

            _isUpcomingChapter = false;
            IsOpen = true;

            bool ChapterIsComplete;

            if (0 < Items.Count)
            {
                foreach (IWorkflowItem item in Items)
                {
                    item.IsNext = false;
                }
                var nextItemIndex = UpdateIsNext_getNextItemIndex(NO_ITEM_INDEX);

                if (NO_ITEM_INDEX == nextItemIndex)
                {
                    ChapterIsComplete = false;
                    update_allMandatoryTaskDone();
                    update_allOpenTasksDone();
                }
                else
                {
                    Items[nextItemIndex].IsNext = true;
                    ChapterIsComplete = true;
                }
            }
            else
            {
                _allMandatoryTaskDone = true;
                _allOpenTasksDone = true;
                ChapterIsComplete = false;
            }
            return ChapterIsComplete;
        }

        #region PublicTemplateMethods
        /// <summary>
        /// Feeds configuration fetched for requestID to UpdateChapter, but only while the chapter
        /// is not finalized.
        /// </summary>
        public void TriggerNotFinishedChapter(int requestID)
        {
            if (!IsFinalized)
            {
                UpdateChapter(_workflowHandle.GetWorkflowConfigurationObject(this, requestID), requestID);
            }
        }

        protected void UpdateBeforeActivate()
        {
            UpdateChapter(_workflowHandle.GetWorkflowConfigurationObject(this, REQ_ID_BEFORE_ACTIVATE), REQ_ID_BEFORE_ACTIVATE);
        }

        /// <summary>
        /// Empty hook for subclasses to reshape the chapter from a configuration object; called
        /// before activation and from TriggerNotFinishedChapter.
        /// </summary>
        protected virtual void UpdateChapter(object workflowConfiguration, int requestID)
        {
        }
        #endregion //PublicTemplateMethods

        /// <summary>
        /// Configuration set on the workflow item wins over the one passed in; an item outside the
        /// chapter throws.
        /// </summary>
        public virtual object GetActivityConfiguration(IWorkflowItem workflowItem, Type activityType, object activityConfiguration)
        {
            if (!Items.Contains(workflowItem))
            {
                throw new Exception("Error: WorkflowItem not a part of the chapter " + Name);
            }

            if (workflowItem.WorkflowItemConfiguration is null)
            {
                return activityConfiguration;
            }
            else
            {
                return workflowItem.WorkflowItemConfiguration;
            }


        }

        /// <summary>
        /// The base only rejects items outside the chapter.
        /// </summary>
        public virtual void WorkflowItemIsStarted(IWorkflowItem item, ICustomerReportFileHandler customerReportFileHandler)
        {
            if (!Items.Contains(item))
            {
                throw new Exception("Error: WorkflowItem not a part of the chapter " + Name);
            }
        }

        /// <summary>
        /// Stores the handler for finalize, then writes at most one section per transition: a
        /// non-closing state writes only if no report is running, and Closed or Paused writes only
        /// if one is. The started flag flips even when the handler is null.
        /// </summary>
        public virtual void writeChapterStateInBinFile(IWorkflowProCustomerReportFileHandler customerReportFileHandler, BinSectionState state)
        {
            _customerReportFileHandler = customerReportFileHandler;


            if ((BinSectionState.Closed == state) || (BinSectionState.Paused == state))
            {
                if ((null != customerReportFileHandler) && _isReportStarted)
                {
                    customerReportFileHandler.AddDataToBinFile(new BinSection(this, state));
                }
                _isReportStarted = false;
            }
            else
            {
                if ((null != customerReportFileHandler) && (false == _isReportStarted))
                {
                    customerReportFileHandler.AddDataToBinFile(new BinSection(this, state));
                }
                _isReportStarted = true;

            }
        }

        public void InitializeAfterRestart(IWorkflowProCustomerReportFileHandler CustomerReportFileHandler)
        {
        }

        #endregion //Methods -- Intern

    }
}
