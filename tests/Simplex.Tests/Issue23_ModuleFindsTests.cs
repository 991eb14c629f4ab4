/*
 * Three separate checks: the mobile database module giving a second user's file its tables, the
 * folding of ModelStateDictionary errors into an AggregateException, and the event bus closing its
 * HTTP connection after a publish. The database test builds its own UnityContainer with a file
 * helper over a fresh temporary folder. The event test points the app's web address at a raw
 * TcpListener and plays the server by hand.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Simplex.Common.Database.Infrastructure.Interfaces;
using Simplex.Common.Entities;
using Simplex.Common.Interfaces.Models;
using Simplex.Common.Interfaces.Services.Core;
using Simplex.Common.Interfaces.Services.Data;
using Simplex.Common.Interfaces.Services.Web.Staff;
using Simplex.Common.Web.Infrastructure.Extensions;
using Simplex.Mobile.Database;
using Simplex.Mobile.WebClientModule.Services;
using Unity;
using Xunit;

namespace Simplex.Tests
{
    /// <summary>
    /// The local database's per-user files, the model state's aggregated errors and the event bus's connections.
    /// </summary>
    public class Issue23_ModuleFindsTests
    {
        [Fact]
        public async Task LocalDatabase_ASecondUsersFile_GetsItsTablesToo()
        {
            // A new temporary folder, so no earlier database file already holds tables.
            var dir = Directory.CreateTempSubdirectory("simplex-db").FullName;
            var container = new UnityContainer().RegisterInstance<IFileHelper>(new DatabaseServicesTests.TempFileHelper(dir));
            MobileDataBaseModuleInitializer.Instance.Initialize(container);
            var service = container.Resolve<IGuidIdDataBaseService<DatabaseInformation>>();
            Assert.True((await service.SaveAsync(new DatabaseInformation { DatabaseName = "A" })).IsSuccessful);

            // SetUser switches the connection to another user's file, so the second save goes to a
            // new file; a single "B" on read-back shows the files are kept apart and that the new
            // file got its table.
            container.Resolve<IConnectionStringFactory>().SetUser(new DatabaseServicesTests.User { Id = Guid.NewGuid() });
            Assert.True((await service.SaveAsync(new DatabaseInformation { DatabaseName = "B" })).IsSuccessful);
            Assert.Equal("B", Assert.Single((await service.GetAsync()).Object).DatabaseName);
        }

        [Fact]
        public void ModelState_AnErrorWithoutException_IsAggregatedWithItsMessage()
        {
            var state = new ModelStateDictionary();
            // The string overload records an error that has a message but no exception.
            state.AddModelError("Name", "The Name field is required.");
            Assert.Equal("The Name field is required.", Assert.Single(state.ToAggregateException().InnerExceptions).Message);
        }

        [Fact]
        public async Task PublishedEvent_ClosesItsConnection()
        {
            PhoneApp.Start();
            // Port 0 lets the system pick a free port, and LocalEndpoint then gives the address
            // and port to connect to.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            PhoneApp.Resolve<IWebClientSettings>().WebServiceAddressString = "http://" + listener.LocalEndpoint;
            // Not awaited yet: the request has to be accepted and answered before the publish can
            // finish.
            var publish = PhoneApp.Resolve<EventBusService>().PublishAsync("sensors.qrcoderecognized.notify", "QR-0002", CancellationToken.None);
            using var socket = await listener.AcceptSocketAsync();
            var buffer = new byte[4096];
            // One receive of up to 4096 bytes is expected to hold the request line.
            Assert.Contains("POST /api/events", Encoding.ASCII.GetString(buffer, 0, await socket.ReceiveAsync(buffer)));
            // A minimal 200 reply with an empty body lets the publish complete.
            await socket.SendAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\n\r\n"));
            await publish;

            // The app's end is closed once the event is sent: reading comes to the end of the stream.
            var closed = Task.Run(async () => { while (await socket.ReceiveAsync(buffer) > 0) { } });
            // WhenAny returns the read task only if the app closes its end within 5000 ms.
            Assert.Same(closed, await Task.WhenAny(closed, Task.Delay(5000)));
            listener.Stop();
        }
    }
}
