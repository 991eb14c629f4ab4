/*
 * Checks the contract between the web client and the server. WebApi builders must produce relative
 * paths with dates written as shown and query values escaped, and the date extensions must
 * round-trip. The JSON reply envelope must yield entities under its lower-case object key.
 * IdentityServerClient must read discovery before posting a password grant. A fake IWebClient
 * stands in for HTTP, answering by request path and recording the latest request so its header and
 * body can be asserted.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Simplex.Common.Entities;
using Simplex.Common.Interfaces.Services.Web.Staff;
using Simplex.Common.Web.Infrastructure.API;
using Simplex.Common.Web.Infrastructure.API.Controllers;
using Simplex.Common.Web.Infrastructure.Extensions;
using Xunit;

namespace Simplex.Tests
{
    /// <summary>
    /// 008: the request paths and dates the web client sends, and the reply envelope it reads.
    /// </summary>
    public class WebInfrastructureTests
    {
        [Fact]
        public void Paths_AreRelative_WithDatesAndQueryValuesAsTheServerReadsThem()
        {
            // The date is written day.month.year without leading zeros, so 5 March becomes
            // 5.3.2024, and it sits in the path, not the query.
            Assert.Equal("/sensors/api/SensorSourceApi/GetNewIds/5.3.2024 14:07:09",
                WebApi.SensorSourceApiController.GetNewIds(new DateTime(2024, 3, 5, 14, 7, 9)));
            // Space, slash and ampersand are percent-escaped so they stay inside the signalName
            // value; a null excludeSensorId still emits the key with an empty value.
            Assert.Equal("/sensors/api/AddSensorSourceApi/CheckUniqueSignalName?signalName=S%201%2Fa%26b&excludeSensorId=",
                WebApi.AddSensorSourceApiController.CheckUniqueSignalName("S 1/a&b", null));
            var id = Guid.NewGuid();
            Assert.Equal($"/sensors/api/AddSensorSourceApi/GetSensorPictureMobile?sensorId={id}",
                WebApi.AddSensorSourceApiController.GetSensorPictureMobile(id.ToString()));
            // Only the path of the absolute endpoint is kept, prefixed with /identity, so the host
            // given by the server is dropped.
            Assert.Equal("/identity/connect/token", WebApi.AuthenticateApiController.Token("http://localhost:5000/connect/token"));
        }

        [Fact]
        public void RequestDates_RoundTrip_AndFallBackToMonthFirst()
        {
            var date = new DateTime(2024, 11, 25, 9, 5, 0);
            // Writing then parsing must give back the same value, to the second.
            Assert.Equal(date, date.ToHttpRequestString().FromHttpRequestString());
            // Month 31 fails day-first parsing, so the fixed month-first format is read instead.
            Assert.Equal(new DateTime(2024, 12, 31, 10, 0, 0), "12.31.2024 10:00:00".FromHttpRequestString());
            // Text that matches neither format raises FormatException rather than yielding a
            // default date.
            Assert.Throws<FormatException>(() => "yesterday".FromHttpRequestString());
        }

        [Fact]
        public void ReplyEnvelope_GivesTheEntities_TheServerSends()
        {
            var sensorId = Guid.NewGuid();
            // The timestamp carries Z, so the assertion below converts the parsed value back to
            // UTC before comparing, whatever the local time zone.
            var sensors = ($"{{\"object\":[{{\"id\":\"{sensorId}\",\"sensorType\":\"Strain gauge\",\"isObsolete\":true," +
                "\"parameters\":[\"KFactor|2.0|k-factor\"],\"tags\":\"A,B\",\"updateDate\":\"2024-03-05T13:07:09Z\",\"removedDate\":null}]}")
                .ToObjectResultFromJsonString<List<Sensor>>();
            var sensor = Assert.Single(sensors.Object);
            Assert.Equal((sensorId, "Strain gauge", true, "A,B"), (sensor.Id, sensor.SensorType, sensor.IsObsolete, sensor.Tags));
            // Parameters stay as raw pipe-separated strings; reading does not split them.
            Assert.Equal("KFactor|2.0|k-factor", Assert.Single(sensor.Parameters));
            Assert.Equal(new DateTime(2024, 3, 5, 13, 7, 9, DateTimeKind.Utc), sensor.UpdateDate.ToUniversalTime());
            // A JSON null for removedDate leaves the nullable date empty.
            Assert.False(sensor.RemovedDate.HasValue);

            // Byte arrays travel as base64 text and arrive decoded in Picture.
            var picture = $"{{\"object\":{{\"sensorId\":\"{sensorId}\",\"picture\":\"AQID\",\"name\":\"Mobile\"}}}}".ToObjectResultFromJsonString<SensorPicture>().Object;
            Assert.Equal(new byte[] { 1, 2, 3 }, picture.Picture);
            var modules = $"{{\"object\":[{{\"sensorId\":\"{sensorId}\",\"modulesAndSystems\":[{{\"name\":\"CX23\"}}]}}]}}"
                .ToObjectResultFromJsonString<List<CompatibleModulesAndSystems>>().Object;
            Assert.Equal("CX23", Assert.Single(Assert.Single(modules).ModulesAndSystems).Name);
            // A plain value type works as the payload too.
            Assert.True("{\"object\":true}".ToObjectResultFromJsonString<bool>().Object);

            // The envelope's property name is lower case.
            Assert.Throws<NullReferenceException>(() => "{\"Object\":true}".ToObjectResultFromJsonString<bool>());
        }

        [Fact]
        public async Task IdentityServerClient_ReadsDiscovery_ThenGrantsTheToken()
        {
            // Any other path gets null and so a 401, which means the client must turn discovery's
            // absolute token_endpoint into the relative token path, or the grant fails.
            var web = new FakeWebClient(req => req.RequestUri.OriginalString switch
            {
                "/identity/.well-known/openid-configuration" => "{\"token_endpoint\":\"http://localhost:5000/connect/token\",\"scopes\":[\"a\"]}",
                "/identity/connect/token" => "{\"token_type\":\"Bearer\",\"access_token\":\"t0k\",\"expires_in\":3600}",
                _ => null
            });

            var token = await new IdentityServerClient(web, "app", "c2VjcmV0").GetAccessTokenAsync("ann@example.org", "p&ss", CancellationToken.None);

            // The result is the token type and access token; expires_in is not part of it.
            Assert.Equal(("Bearer", "t0k"), token);
            // Last is the final request sent, the token grant; the third constructor argument
            // appears in the Basic header exactly as given.
            Assert.Equal("Basic c2VjcmV0", web.Last.Headers.Authorization.ToString());
            // The grant is form-encoded, so the @ and & in the credentials are escaped.
            Assert.Equal("grant_type=password&client_id=app&username=ann%40example.org&password=p%26ss", web.LastBody);

            var refused = new IdentityServerClient(new FakeWebClient(_ => null), "app", "s");
            // Every request gets 401 here, and the failure surfaces as a plain Exception naming
            // the status code.
            var error = await Assert.ThrowsAsync<Exception>(() => refused.GetAccessTokenAsync("ann", "x", CancellationToken.None));
            Assert.Equal("Web authenticate error: code 401", error.Message);
        }

        /// <summary>Answers a request with the given JSON, or 401 when there is none.</summary>
        private class FakeWebClient : IWebClient
        {
            /// <summary>
            /// Maps a request to its JSON reply; null means refuse with 401.
            /// </summary>
            private readonly Func<HttpRequestMessage, string> _answer;

            public FakeWebClient(Func<HttpRequestMessage, string> answer) => _answer = answer;

            public HttpRequestMessage Last { get; private set; }

            public string LastBody { get; private set; }

            public void Dispose()
            {
            }

            public async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                Last = request;
                // The body is read before answering, so LastBody keeps the form content; a request
                // without content records null.
                LastBody = request.Content == null ? null : await request.Content.ReadAsStringAsync();
                var json = _answer(request);
                return json == null ? new HttpResponseMessage(HttpStatusCode.Unauthorized) : new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(json) };
            }

            /// <summary>
            /// The completion option is ignored, so both overloads answer and record requests the
            /// same way.
            /// </summary>
            public Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, HttpCompletionOption completionOption, CancellationToken cancellationToken) =>
                SendAsync(request, cancellationToken);
        }
    }
}
