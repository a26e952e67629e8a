/*
 * Contract for one checklist entry tied to a method name and test type. It carries the module data
 * it runs against, whether it is mandatory, and a result and error text that are set from outside,
 * plus a ResetTest call.
 */
using System.ComponentModel;
using PRIRONOR.Lars3.Activity.Checklist;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.ModuleManager;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.ChecklistTest
{
    public interface IChecklistTestItem : IChecklistItem, INotifyPropertyChanged
    {
        string MethodName { get; }
        string TestName { get; }
        bool IsMandatory { get; }
        AquariusTest TestType { get; }
        IModuleData ModuleData { get; }
        string ErrorText { get; }

        void SetResult(ExecutorResult result);

        void SetErrorText(string text);

        void ResetTest();

        ExecutorResult Result { get; }
    }
}
