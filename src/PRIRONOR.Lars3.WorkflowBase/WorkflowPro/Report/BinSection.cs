/*
 * Builds report sections that are identified by a string ID of the form
 * SectionType::ObjectType::Name and that hold key/value child items. The static GetBinSectionID
 * overloads map a workflow object to its section type and ID. Each constructor calls the matching
 * overload, stamps the local creation time and records a state and a result. AddKeyValue, GetValue
 * and ReplaceValue all replace angle brackets in keys the same way, so a lookup matches what was
 * stored. The typed GetValueAs helpers read through GetValue.
 */
using System;
using System.Xml.Linq;
using PRIRONOR.Lars3.Activity;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.Localization;
using PRIRONOR.Lars3.Record;
using PRIRONOR.Lars3.Workflow;
using PRIRONOR.Lars3.WorkflowBase.StdWfActivities.StdChecklistReportActivity;

namespace PRIRONOR.Lars3.WorkflowBase.WorkflowPro.Report
{
    /// <summary>
    /// The public fields are readonly and are set only in the constructors, so a section's type,
    /// time, state and result are fixed once it is built.
    /// </summary>
    [Serializable]
    public class BinSection : Section
    {
        #region ######################## Public Methods######################

        public static string replaceUnallowedNameChar(string name)
        {
            // Turns null into an empty string and each '<' or '>' into '_', so "a<b>" becomes
            // "a_b_".
            return name == null ? "" : name.Replace('<', '_').Replace('>', '_');
        }

        public string GetValueAsString(string Key, string KeyPostFix = "")
        {
            // The postfix is appended before the lookup: Key "Temp" with postfix "_2" reads the
            // item "Temp_2". A null Key returns null without a lookup.
            if (Key == null)
            {
                return null;
            }
            if (GetValue(Key + KeyPostFix, out var value, out var valueType))
            {
                // Only LOCALIZED_STRING values are translated; every other type is returned as
                // stored.
                if (valueType == EValueType.LOCALIZED_STRING)
                {
                    return LocalizationManager.Translate(value);
                }

                return value;
            }

            return null;
        }

        public int GetValueAsInt(string Key, string KeyPostFix = "")
        {
            if (Key == null)
            {
                // int.MinValue means both "key missing" and "not an integer": "12" gives 12, while
                // "abc" or an absent key gives int.MinValue.
                return int.MinValue;
            }
            if (GetValue(Key + KeyPostFix, out var value, out _) && int.TryParse(value, out var uint32Value))
            {
                return uint32Value;
            }

            return int.MinValue;
        }

        public bool GetValueAsBool(string Key, string KeyPostFix = "")
        {
            if (Key == null)
            {
                return false;
            }
            // bool.TryParse accepts "True" or "false" in any case; a missing key and an unparsable
            // value both give false, the same as a stored "false".
            if (GetValue(Key + KeyPostFix, out var value, out _) && bool.TryParse(value, out var uint32Value))
            {
                return uint32Value;
            }

            return false;
        }

        public static string GetBinSectionID(BinSectionType binSectionType, Type ObjectType, string name)
        {
            // Type.ToString gives the full type name, and only the name is sanitized here. For
            // example, IActivity, a type Foo.Bar and the name "a<b>" give
            // "IActivity::Foo.Bar::a_b_".
            return binSectionType + "::" + ObjectType + "::" + replaceUnallowedNameChar(name);
        }

        public static string GetBinSectionID(BinSectionType binSectionType, string ObjectTypeAsString, string name)
        {
            return binSectionType + "::" + replaceUnallowedNameChar(ObjectTypeAsString) + "::" +
                   replaceUnallowedNameChar(name);
        }

        public static string GetBinSectionID(IActivity activity)
        {
            var binSectionType = BinSectionType.IActivity;
            // ChecklistReportActivity is tested only inside the IReportActivity branch, so it gets
            // its own type only when it also implements IReportActivity.
            if (activity is IReportActivity)
            {
                if (activity is ChecklistReportActivity)
                {
                    binSectionType = BinSectionType.ChecklistReportActivity;
                }
                else
                {
                    binSectionType = BinSectionType.IReportActivity;
                }
            }

            return GetBinSectionID(binSectionType, activity.GetType(), activity.Name);
        }

        public static string GetBinSectionID(IWorkflowItem iWorkflowItem)
        {
            return GetBinSectionID(BinSectionType.IWorkflowItem, iWorkflowItem.GetType(), iWorkflowItem.Name);
        }

        public static string GetBinSectionID(CertificateWorkflowItem iCertificateWorkflowItem)
        {
            return GetBinSectionID(BinSectionType.ICertificateWorkflowItem, iCertificateWorkflowItem.GetType(),
                iCertificateWorkflowItem.Name);
        }

        public static string GetBinSectionID(ChapterBasePro chapterBasePro)
        {
            // Chapter and workflow IDs use ReportId rather than Name, while the constructors still
            // pass Name to the base.
            return GetBinSectionID(BinSectionType.ChapterBasePro, chapterBasePro.GetType(), chapterBasePro.ReportId);
        }

        public static string GetBinSectionID(WorkflowBasePro workflowBasePro)
        {
            return GetBinSectionID(BinSectionType.WorkflowBasePro, workflowBasePro.GetType(),
                workflowBasePro.ReportId);
        }

        public static string GetBinSectionID(WorkflowBaseProExecutable workflowBaseProExecutable)
        {
            return GetBinSectionID(BinSectionType.WorkflowBaseProExecutable, workflowBaseProExecutable.GetType(),
                workflowBaseProExecutable.ReportId);
        }

        public static string GetBinSectionIDStartString(BinSectionType binSectionType, string ObjectTypeAsString,
            string nameStartString)
        {
            // Builds only an ID prefix, so IDs that begin with it can be matched. Unlike
            // GetBinSectionID, these overloads do not replace angle brackets in their inputs.
            return binSectionType + "::" + ObjectTypeAsString + "::" + nameStartString;
        }

        public static string GetBinSectionIDStartString(BinSectionType binSectionType, string ObjectTypeAsStartString)
        {
            return binSectionType + "::" + ObjectTypeAsStartString;
        }

        public readonly BinSectionType SectionType;
        public readonly DateTime CreationTime;
        public readonly BinSectionState State;
        public readonly ExecutorResult Result;
        public readonly Type BinSectionCreatorType;
        public readonly string AdditionalContent;

        /// <summary>
        /// Workflow-level constructors take the state from the caller. The item and activity
        /// constructors always record Closed.
        /// </summary>
        public BinSection(WorkflowBaseProExecutable workflowBaseProExecutable, BinSectionState state) : base(
            GetBinSectionID(workflowBaseProExecutable), workflowBaseProExecutable.Name)
        {
            SectionType = BinSectionType.WorkflowBaseProExecutable;
            BinSectionCreatorType = workflowBaseProExecutable.GetType();
            // DateTime.Now is local time, not UTC.
            CreationTime = DateTime.Now;
            State = state;
            Result = workflowBaseProExecutable.Result;
        }

        /// <summary>
        /// A WorkflowBasePro section always records NoInfo. The executable and chapter sections
        /// copy the current Result.
        /// </summary>
        public BinSection(WorkflowBasePro workflowBasePro, BinSectionState state) : base(
            GetBinSectionID(workflowBasePro), workflowBasePro.Name)
        {
            SectionType = BinSectionType.WorkflowBasePro;
            BinSectionCreatorType = workflowBasePro.GetType();
            CreationTime = DateTime.Now;
            State = state;
            Result = ExecutorResult.NoInfo;
        }

        public BinSection(ChapterBasePro chapterBasePro, BinSectionState state) : base(
            GetBinSectionID(chapterBasePro), chapterBasePro.Name)
        {
            SectionType = BinSectionType.ChapterBasePro;
            BinSectionCreatorType = chapterBasePro.GetType();
            CreationTime = DateTime.Now;
            State = state;
            Result = chapterBasePro.Result;
        }

        public BinSection(CertificateWorkflowItem iCertificateWorkflowItem) : base(
            GetBinSectionID(iCertificateWorkflowItem), iCertificateWorkflowItem.Name)
        {
            SectionType = BinSectionType.ICertificateWorkflowItem;
            BinSectionCreatorType = iCertificateWorkflowItem.GetType();
            CreationTime = DateTime.Now;
            State = BinSectionState.Closed;
            Result = iCertificateWorkflowItem.Result;
        }

        public BinSection(IWorkflowItem workflowItem) : base(
            GetBinSectionID(workflowItem), workflowItem.Name)
        {
            SectionType = BinSectionType.IWorkflowItem;
            BinSectionCreatorType = workflowItem.GetType();
            CreationTime = DateTime.Now;
            State = BinSectionState.Closed;
            Result = workflowItem.Result;
        }

        public BinSection(IActivity activity) : base(
            GetBinSectionID(activity), activity.Name)
        {
            // Repeats the classification in GetBinSectionID(IActivity), so the SectionType always
            // agrees with the prefix of the ID.
            if (activity is IReportActivity)
            {
                if (activity is ChecklistReportActivity)
                {
                    SectionType = BinSectionType.ChecklistReportActivity;
                }
                else
                {
                    SectionType = BinSectionType.IReportActivity;
                }
            }
            else
            {
                SectionType = BinSectionType.IActivity;
            }

            BinSectionCreatorType = activity.GetType();
            CreationTime = DateTime.Now;
            State = BinSectionState.Closed;
            Result = activity.Result;
        }

        public BinSection(IActivity activity, string childName) : base(
            GetBinSectionID(activity) + "::" + childName, activity.Name)
        {
            if (activity is IReportActivity)
            {
                if (activity is ChecklistReportActivity)
                {
                    SectionType = BinSectionType.ChecklistReportActivity;
                }
                else
                {
                    SectionType = BinSectionType.IReportActivity;
                }
            }
            else
            {
                SectionType = BinSectionType.IActivity;
            }

            BinSectionCreatorType = activity.GetType();
            CreationTime = DateTime.Now;
            State = BinSectionState.Closed;
            Result = activity.Result;
        }

        public BinSection(IActivity activity, XDocument xDoc, string childName) : base(
            GetBinSectionID(activity) + "::XDocument::" + childName, activity.Name)
        {
            // These sections are typed XMLStream whatever the activity is. The ID inserts
            // "::XDocument::" before the child name.
            SectionType = BinSectionType.XMLStream;
            BinSectionCreatorType = activity.GetType();
            CreationTime = DateTime.Now;
            State = BinSectionState.Closed;
            Result = activity.Result;

            if (xDoc != null)
            {
                // XDocument.ToString gives the XML without its declaration. AdditionalContent
                // stays null when no document is given.
                AdditionalContent = xDoc.ToString();
            }
        }

        public void AddKeyValue(string key, string value, EValueType valuetype)
        {
            // Key and value are both sanitized before they are stored as a Text child, which is
            // why GetValue and ReplaceValue sanitize the key they look up.
            ICustomerReportItem child = new Text(replaceUnallowedNameChar(key), "", replaceUnallowedNameChar(value));
            child.setValueType(valuetype);
            addChild(ref child);
        }

        public void AddKeyValue(string key, int value)
        {
            // The int is stored as its string form and tagged INT32, so GetValueAsInt can parse it
            // back.
            AddKeyValue(key, value.ToString(), EValueType.INT32);
        }


        public void addChild(ref BinSection child)
        {
            // A ref argument must be a variable of the parameter's exact type, so the section is
            // copied into an ICustomerReportItem local first.
            ICustomerReportItem ichild = child;
            addChild(ref ichild);
        }

        public bool GetValue(string key, out string value, out EValueType valuetype)
        {
            var ItemFound = getChildById(replaceUnallowedNameChar(key));
            if (ItemFound != null)
            {
                value = ItemFound.getValue();
                valuetype = ItemFound.getValueType();
                return true;
            }

            // On a miss the out values are set to "" and STRING, and the false return is what
            // tells the caller that nothing was found.
            value = "";
            valuetype = EValueType.STRING;
            return false;
        }

        /// <summary>
        /// Changes only an existing item and returns false for an unknown key without adding it.
        /// The new value is sanitized just as AddKeyValue does.
        /// </summary>
        public bool ReplaceValue(string key, string value, EValueType valuetype)
        {
            var ItemFound = getChildById(replaceUnallowedNameChar(key));
            if (ItemFound != null)
            {
                ItemFound.setValue(replaceUnallowedNameChar(value));
                ItemFound.setValueType(valuetype);
                return true;
            }

            return false;
        }


        public void AddICustomerReportItem(ICustomerReportItem item)
        {
            addChild(ref item);
        }

        public ICustomerReportItem GetICustomerReportItem(string ItemId)
        {
            // The ID is passed through unchanged, so callers must use the already sanitized form.
            return getChildById(ItemId);
        }

        public int getParentChildIndex()
        {
            // Starts at -1 and is internal, so only code in this assembly can change it.
            return ReadingChildIndex;
        }

        public string GetPostfixOfFirstKeyValue(string key, string value)
        {
            var Index = 0;
            var item = getChild(Index);
            // Walks the children from index 0 until getChild returns null. The first item whose
            // value matches and whose ID starts with key gives the rest of the ID: key "Temp", ID
            // "Temp_3" and value "42" return "_3". If nothing matches, the result is null.
            while (item != null)
            {
                if (item.getValue().Equals(value))
                {
                    var ID = item.getItemId();
                    if (ID.StartsWith(key))
                    {
                        key = ID.Substring(key.Length);
                        return key;
                    }
                }

                Index++;
                item = getChild(Index);
            }

            return null;
        }

        internal int ReadingChildIndex = -1;
        #endregion
    }
}
