/*
 * Declares AdjustmentHelper with one logger shared by every instance and per-instance references
 * to the core, method execution, records, procedures, reports, notifications, user settings,
 * certificates, configuration archives, after-measurement alarms, menus, workspace navigation, two
 * XML helpers and two view models. Among these fields, only _xmlContainer is not readonly, so it
 * alone can be reassigned after construction.
 */
using System.Windows;

using Microsoft.Win32;

using PRIRONOR.Lars3.AnaNewDevices.Aquarius.Alarm.Command;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Certificate;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.DeviceSettings;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Notifications;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Settings;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Views;
using PRIRONOR.Lars3.AnaNewDevices.MicroFluidics.Settings;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Adjustments.ViewModel;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Table;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Configuration;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Configuration.Viewmodels;
using PRIRONOR.Lars3.Logging;
using PRIRONOR.Lars3.Record;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Adjustments
{
    public class AdjustmentHelper
    {
        /// <summary>
        /// Static, so all AdjustmentHelper instances write through the same logger.
        /// </summary>
        private static readonly ILogger Logger = new Logger();

        private readonly ICore _core;
        private readonly IMethodExecutor _methodExecutor;
        private readonly IRecordService _recordService;
        private readonly IProcedureManager _procedureManager;
        private readonly IProcedureReportController _procedureReportController;
        private readonly INotifications _notifications;
        private readonly IUserSettingsManager _userSettingsManager;
        private readonly ICertificateNotificationController _certificateNotificationController;
        private readonly IDeviceConfigurationArchiveController _deviceConfigurationArchiveController;
        private readonly IAfterMeasurementAlarmController _afterMeasurementAlarmController;
        private readonly IMenuManager _menuManager;
        private readonly IWorkspaceFileSystemNavigation _workspaceFileSystemNavigation;
        private readonly XmlHelper _xmlHelper;
        private readonly AdjustmentXmlHelper _adjustmentXmlHelper;
        private readonly SensorConfigurationViewModel _sensorConfigurationViewModel;
        private readonly AdjustmentViewModel _adjustmentViewModel;
        /// <summary>
        /// Not readonly, unlike the collaborators above, so the container can be replaced during
        /// the helper's lifetime.
        /// </summary>
        private XmlContainer _xmlContainer;
    }
}
