/*
 * Builds the functional tests report for a single Aquarius module by overriding parts of
 * AquariusFunctionalTestsBaseReport. It names the generator electrode tests and table ids for the
 * single-module variant and collects module serial numbers. It also maps the Eva terminal table to
 * its module type, creates SingleModuleFunctionalTestModule instances and keeps the row order of
 * Eva terminal tables unchanged.
 */
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.SingleModule.DefineModules.Data;
using System;
using System.Collections.Generic;
using PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.CustomerReportXmlGenerators;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Workflow.DefineModules.Data;
using PRIRONOR.Lars3.AnaNewDevices.Aquarius.BaseClasses.Data;
using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;
using PRIRONOR.Lars3.CustomerReportFunctions.ReportHelper;

namespace PRIRONOR.Lars3.AnaNewDevices.Aquarius.CustomerReportXmlGenerators
{
    public class AquariusSingleModuleFunctionalTestsReport : AquariusFunctionalTestsBaseReport
    {
        /// <summary>
        /// A new list is built on each access, so a caller that changes the list does not affect
        /// later reads.
        /// </summary>
        protected override List<AquariusTest> GeneratorElectrodeTestList
        {
            get
            {
                return new List<AquariusTest> { AquariusTest.GeneratorElectrodeInterfaceSingleModule, AquariusTest.GeneratorElectrodeFunctional };
            }
        }

        protected override List<string> GeneratorElectrodeTableIds
        {
            get
            {
                return new List<string> { "GeneratorElectrodeInterfaceTest", "GeneratorElectrodeFunctionalTest" };
            }
        }

        public AquariusSingleModuleFunctionalTestsReport(ICustomerReport customerReport, string deviceName = "")
            : base(customerReport, deviceName)
        {
        }

        /// <summary>
        /// Serial numbers are taken one per module in the order of moduleList, and null or
        /// duplicate values are kept as they are. An empty list gives an empty result.
        /// </summary>
        protected override List<string> GetSerialNumbersOfModules(List<IAquariusModule> moduleList)
        {
            List<string> result = new List<string>();
            foreach (IAquariusModule module in moduleList)
            {
                string moduleSerialNumber = module.SerialNumber;
                result.Add(moduleSerialNumber);
            }
            return result;
        }

        protected override ModuleType GetModuleTypeFromTableId(string tableId)
        {
            // Only the exact id maps to Eva. Ids that merely start with EvaTerminalTests go to the
            // base mapping, even though AddMissingRows skips them too.
            if (tableId == "EvaTerminalTests")
            {
                return ModuleType.Eva;
            }
            return base.GetModuleTypeFromTableId(tableId);
        }

        protected override IAquariusModule GetAquariusModule(ModuleType moduleType, string modelName, string serialNumber, string softwareVersion)
        {
            return new SingleModuleFunctionalTestModule(moduleType, modelName, serialNumber, softwareVersion);
        }

        protected override void AddMissingRows(string tableId, List<ICustomerReportItem> rowList)
        {
            if (tableId.StartsWith("EvaTerminalTests"))
            {
                // Do not add missing rows because the order of the result tables should not be changed
                return;
            }
            base.AddMissingRows(tableId, rowList);
        }
    }
}
