using System;
using System.Collections.Generic;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.DefineModules;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.CustomerReportXmlGenerators
{
    /// <summary>
    /// Base of the Aquarius customer reports: the test types are <see cref="AquariusTest"/>, and the
    /// modules the report covers are the ones the define-modules step wrote to the report (the
    /// section <see cref="DefineModulesBaseActivity.DefinedModulesSectionId"/>: one table per module,
    /// its id the module type, its title the model name, its column labels serial number and
    /// software version). With several define-modules sections (a repeated step), the last counts.
    /// </summary>
    public abstract class AquariusBaseReport : AnaNewDevicesCertificateBaseReport
    {
        protected override Type TestTypeEnum => typeof(AquariusTest);

        protected AquariusBaseReport(ICustomerReport customerReport, string deviceName = "")
            : base(customerReport, deviceName)
        {
        }

        /// <summary>
        /// Builds the module object of a defined module; the report kind decides its behaviour.
        /// </summary>
        protected virtual IAquariusModule GetAquariusModule(ModuleType moduleType, string modelName, string serialNumber, string softwareVersion)
        {
            return new AquariusModule(moduleType, modelName, serialNumber, softwareVersion);
        }

        /// <summary>
        /// The defined modules by type, in the order they were defined; empty when the report has
        /// no define-modules section.
        /// </summary>
        protected Dictionary<ModuleType, List<IAquariusModule>> GetDefinedModulesSerialNumbers()
        {
            var result = new Dictionary<ModuleType, List<IAquariusModule>>();
            if (ContentItem == null)
            {
                return result;
            }

            ICustomerReportItem definedModulesSection = null;
            for (var index = 0; index < ContentItem.getNoOfChildren(); index++)
            {
                var child = ContentItem.getChild(index);
                if (child.getItemId() == DefineModulesBaseActivity.DefinedModulesSectionId)
                {
                    definedModulesSection = child;
                }
            }
            if (definedModulesSection == null)
            {
                return result;
            }

            for (var index = 0; index < definedModulesSection.getNoOfChildren(); index++)
            {
                var table = definedModulesSection.getChild(index);
                ModuleType moduleType;
                if (!Enum.TryParse(table.getItemId(), out moduleType))
                {
                    continue;
                }
                var header = table.getNoOfChildren() > 0 ? table.getChild(0) : null;
                var serialNumber = header != null && header.getNoOfChildren() > 0 ? header.getChild(0).getValue() : string.Empty;
                var softwareVersion = header != null && header.getNoOfChildren() > 1 ? header.getChild(1).getValue() : string.Empty;

                List<IAquariusModule> modules;
                if (!result.TryGetValue(moduleType, out modules))
                {
                    result[moduleType] = modules = new List<IAquariusModule>();
                }
                modules.Add(GetAquariusModule(moduleType, table.getTitle(), serialNumber, softwareVersion));
            }
            return result;
        }
            /// <summary>
        /// Whether the item is the column label row of its table: the first row of a table built by
        /// TableBuilder.createTable.
        /// </summary>
        protected static bool IsColumnLabelRow(ICustomerReportItem item)
        {
            var table = item?.getParent();
            return item is Row && table != null && table.getNoOfChildren() > 0 && ReferenceEquals(table.getChild(0), item);
        }

        /// <summary>
        /// The result a report section holds as its value (the name of an ExecutorResult); NoInfo
        /// for any other value.
        /// </summary>
        protected static ExecutorResult GetExecutorResult(string value)
        {
            ExecutorResult result;
            return Enum.TryParse(value, out result) ? result : ExecutorResult.NoInfo;
        }
    }
}
