/*
 * Declares shared helpers for NineFocus checklist activities. It covers writing and reading a
 * per-test result on checklist items, keyed by a test identifier string, and appending the
 * checklist to a formatted record. It also covers querying connected modules and tool files and
 * creating a module record for the selected module index.
 */
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.ModuleManager;
using PRIRONOR.Lars3.Record;
using System.Collections.Generic;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses
{
    public interface INineFocusActivityHelper : IUniqueExtension
    {
        void SetResult(ExecutorResult result, string testIdentifier, IEnumerable<IChecklistItem> Checklist);
        ExecutorResult GetResult(string testIdentifier, IEnumerable<IChecklistItem> Checklist);
        void AppendChecklistTable(FormattedResult formattedResult, IEnumerable<IChecklistItem> Checklist);
        List<INineFocusModuleDefinition> GetSystemInfo();
        bool IsEasyMixConnected(int channel);
        List<string> ToolFileList(string path, string containsString);
        void CreateXlst();
        void CreateModuleRecord(string activityName, IEnumerable<IChecklistItem> Checklist, List<INineFocusModuleDefinition> foundModules, List<string> serialNumbers,
            int selectedModuleIndex, string remark, string name);
    }
}
