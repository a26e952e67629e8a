using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using PRIRONOR.Lars3;
using PRIRONOR.Lars3.Core;
using PRIRONOR.Lars3.Core.Record;
using PRIRONOR.Lars3.DSM;
using PRIRONOR.Lars3.DSM.Arm.V1;
using PRIRONOR.Lars3.History;
using PRIRONOR.Lars3.Record;
using Stubs.Dsm;
using Xunit;

namespace PRIRONOR.Lars3.Tests.Record
{
    /// <summary>
    /// A record written by the record service is listed in the device history through the DSM
    /// stand-in and read back with its header and formatted result.
    /// </summary>
    public class RecordServiceTests
    {
        [Fact]
        public async Task FinishedRecordIsStoredAndReadBackByTheDeviceHistory()
        {
            // On Linux the application data folder is "" until it exists; creating it keeps the
            // records out of the working directory.
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create);

            var database = new DsmDatabase { User = new DsmUserRecord("T-100", "Ann", "Smith") };
            var customer = database.AddCustomer("C-1", "Laboratory");
            var device = database.AddDevice(customer, "SN-" + Guid.NewGuid().ToString("N"), "Titrator", "T7");
            var armService = new ArmServiceStandIn(database);
            var session = await new DsmServiceStandIn(database).GetDsmSessionAsync();

            var context = Fake<IContext>.Create((method, args) => method.Name == "get_DsmDevice" ? device : null);
            var core = Fake<ICore>.Create((method, args) =>
                method.Name == "get_Context" ? context :
                method.Name == "get_Session" ? session :
                method.Name == "GetActivityDisplayName" ? "Display " + args[0] : null);
            var executor = Fake<IExecutor>.Create((method, args) => null);
            var fileStore = new FileStore();
            var recordService = new RecordService(core, executor, fileStore, armService);

            recordService.StartRecord("Tests.SomeActivity");
            var result = new FormattedResult();
            result.AppendTitle(new Title { Key = "Base:Results" });
            result.AppendParameter(new TranslatableParameterKeyOnly { Key = "Base:Value", Value = "12.5" });
            result.AppendTableHeader(new TableHeader { Keys = new[] { "A", "B" } });
            result.AppendTableRow(new TableRow { Values = new[] { "1", "2" } });
            recordService.AppendPart(result);
            recordService.FinishRecord("Task of the test");
            await recordService.Shutdown();

            try
            {
                var events = await armService.GetAllServiceEventsAsync(customer.Id, device.SerialNumber);
                Assert.Single(events);
                Assert.Equal("LARS", events[0].EventName);

                var historyProvider = new DeviceHistoryProvider(core, fileStore, armService);
                await historyProvider.ReadHistoryAsync(CancellationToken.None);

                var item = Assert.IsType<DeviceHistoryItem>(Assert.Single(historyProvider.HistoryItems));
                Assert.True(item.HasDetails);
                Assert.Equal("Task of the test", item.Activity);
                Assert.Equal("T7", item.Model);
                Assert.Equal(device.SerialNumber, item.SerialNumber);
                Assert.Equal(new[] { "Title", "TranslatableParameterKeyOnly", "TableHeader", "TableRow" },
                    item.FormattedResult.Items.Select(i => i.GetType().Name));
                Assert.Equal(new[] { "1", "2" }, ((TableRow)item.FormattedResult.Items[3]).Values);

                // Without the local file the record is downloaded from the stand-in again.
                File.Delete(recordService.LastRecordFile);
                Assert.False(historyProvider.HasDetails(item));
                await historyProvider.DownloadDetails(item);
                Assert.True(File.Exists(recordService.LastRecordFile));
            }
            finally
            {
                File.Delete(recordService.LastRecordFile);
            }
        }

        [Fact]
        public void ArmStandInDecryptsOnlyWhatItEncrypted()
        {
            var armService = new ArmServiceStandIn(new DsmDatabase());

            Assert.Equal("cell data", armService.Decrypt(armService.Encrypt("cell data")));
            Assert.Throws<FormatException>(() => armService.Decrypt("plain text"));
        }

        /// <summary>
        /// An interface implementation whose members answer through a handler; members the
        /// handler leaves out return their type's default.
        /// </summary>
        public class Fake<T> : DispatchProxy
        {
            private Func<MethodInfo, object[], object> _handler;

            public static T Create(Func<MethodInfo, object[], object> handler)
            {
                var proxy = Create<T, Fake<T>>();
                ((Fake<T>)(object)proxy)._handler = handler;
                return proxy;
            }

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                var result = _handler(targetMethod, args);
                if (result != null || targetMethod.ReturnType == typeof(void) || !targetMethod.ReturnType.IsValueType)
                    return result;
                return Activator.CreateInstance(targetMethod.ReturnType);
            }
        }
    }
}
