// Stand-in for the web back end the app talks to: a plain sign-in part (OpenID discovery, password
// grant, the caller's name and role) and the sensor service, on the address given with --urls.
// Routes come from the project's own path helpers (008); bodies are the project's entities (011),
// written with Newtonsoft as the client reads them. Refusals are 401, which the client does not retry.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Server;
using Simplex.Common.Entities;
using Simplex.Common.Web.Infrastructure.API;
using static Simplex.Common.Web.Infrastructure.API.WebApi;

const string TokenPath = "/connect/token";
var data = Path.Combine(AppContext.BaseDirectory, "Data");
var store = SensorStore.Load(data);
var users = JsonConvert.DeserializeObject<List<User>>(File.ReadAllText(Path.Combine(data, "users.json")));
var texts = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(Path.Combine(data, "localizations.json")));
var tokens = new ConcurrentDictionary<string, User>();
var editors = new[] { "Admin", "Editor", "Organization admin" };

var builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var app = builder.Build();
// Requests are served one at a time, so the in-memory changes need no further locks.
var gate = new SemaphoreSlim(1);
app.Use(async (context, next) => { await gate.WaitAsync(); try { await next(); } finally { gate.Release(); } });

// The user a "Bearer <token>" header names, or null.
User UserOf(HttpRequest r)
{
    var parts = r.Headers.Authorization.ToString().Split(' ', 2, StringSplitOptions.TrimEntries);
    return parts.Length == 2 && parts[0].Equals("Bearer", StringComparison.OrdinalIgnoreCase) && tokens.TryGetValue(parts[1], out var user) ? user : null;
}
IResult Signed(HttpRequest r, Func<User, IResult> reply) => UserOf(r) is User u ? reply(u) : Results.Unauthorized();
IResult Editing(HttpRequest r, Func<User, IResult> reply) =>
    UserOf(r) is User u && editors.Contains(u.Role, StringComparer.OrdinalIgnoreCase) ? reply(u) : Results.Unauthorized();
static IResult Obj(object value) => Json(new { @object = value });
static IResult Json(object value, int status = 200) => Results.Content(JsonConvert.SerializeObject(value), "application/json", Encoding.UTF8, status);
static string Route(string path) => path.Split('?')[0];
static async Task<T> Body<T>(HttpRequest r) => JsonConvert.DeserializeObject<T>(await new StreamReader(r.Body).ReadToEndAsync());
// The text for the language, else for its parent (de-DE -> de), else English.
static string Text(Dictionary<string, string> byLanguage, string language)
{
    for (var l = language; l.Length > 0; l = l.Contains('-') ? l[..l.LastIndexOf('-')] : "")
        if (byLanguage.TryGetValue(l, out var text)) return text;
    return byLanguage.GetValueOrDefault("en");
}

// Sign-in. The client posts to "/identity" + the path of the advertised token endpoint.
app.MapGet(AuthenticateApiController.OpenIdConfig(), (HttpRequest r) =>
{
    var issuer = $"{r.Scheme}://{r.Host}";
    return Json(new { issuer, token_endpoint = issuer + TokenPath, userinfo_endpoint = issuer + "/connect/userinfo", grant_types_supported = new[] { "password" } });
});
app.MapPost(AuthenticateApiController.Token("http://localhost" + TokenPath), async (HttpRequest r) =>
{
    var form = await r.ReadFormAsync();
    if (form["grant_type"] != "password") return Json(new { error = "unsupported_grant_type" }, 400);
    var user = users.FirstOrDefault(u => string.Equals(u.Login, form["username"], StringComparison.OrdinalIgnoreCase) && u.Password == form["password"]);
    if (user == null) return Json(new { error = "invalid_grant" }, 401);
    var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
    tokens[token] = user;
    return Json(new { access_token = token, token_type = "Bearer", expires_in = 3600 });
});
app.MapGet("/identity/connect/userInfo", (HttpRequest r) => Signed(r, u => Json(new { sub = u.Login, name = u.Name, role = u.Role })));
app.MapGet(AuthenticateApiController.GetMyRole(), (HttpRequest r) => Signed(r, u => Obj(u.Role)));
app.MapGet(AuthenticateApiController.GetMyName(), (HttpRequest r) => Signed(r, u => Obj(u.Name)));

// Sensor service. The database name is open: the app probes it to see whether the server is up.
app.MapGet(DatabaseInformationApiController.GetDatabaseName(), () => Obj(store.DatabaseName));
app.MapGet(SensorSourceApiController.GetAll(), (HttpRequest r) => Signed(r, _ => Obj(store.Sensors)));
app.MapGet(AddSensorSourceApiController.GetAllSensorTypes(), (HttpRequest r) => Signed(r, _ => Obj(store.SensorTypes)));
app.MapGet("/sensors/api/ModulesAndSystemApi/GetCompatibleModulesAndSystems", (HttpRequest r, Guid[] sensorIds) =>
    Signed(r, _ => Obj(store.Compatible(sensorIds))));
app.MapPut(SensorSourceApiController.UpdateSensor(), async (HttpRequest r) =>
{
    var sensor = await Body<Sensor>(r);
    return Editing(r, _ => store.Update(sensor) ? Results.NoContent() : Results.NotFound());
});
app.MapGet(Route(AddSensorSourceApiController.CheckUniqueSignalName(null, null)), (HttpRequest r, string signalName, string excludeSensorId) =>
    Signed(r, _ => Obj(store.IsUnique(signalName, Guid.TryParse(excludeSensorId, out var id) ? id : Guid.Empty))));
app.MapGet(Route(AddSensorSourceApiController.GetSensorPicture(null)), (HttpRequest r, Guid sensorId) => Signed(r, _ => Obj(store.Picture(sensorId))));
app.MapGet(Route(AddSensorSourceApiController.GetSensorPictureMobile(null)), (HttpRequest r, Guid sensorId) => Signed(r, _ => Obj(store.Picture(sensorId))));
app.MapPost(AddSensorSourceApiController.UploadSensorPictureMobile(), async (HttpRequest r) =>
{
    var picture = await Body<SensorPicture>(r);
    return Editing(r, _ => store.SetPicture(picture, DateTime.UtcNow) ? Results.NoContent() : Results.NotFound());
});
app.MapDelete(Route(AddSensorSourceApiController.DeleteSensorPicture(null)), (HttpRequest r, Guid sensorId) =>
    Editing(r, _ => { store.DeletePicture(sensorId, DateTime.UtcNow); return Results.NoContent(); }));
// Translations: no envelope; every entry keyed with the exact language asked for.
app.MapGet(LocalizationsApiController.GetByLanguage("{language}"), (HttpRequest r, string language) =>
    Signed(r, _ => Json(texts.ToDictionary(t => t.Key, t => new Dictionary<string, string> { [language] = Text(t.Value, language) }))));

// Events the app publishes (scanned codes): logged.
app.MapPost(EventsApi.Events, async (HttpRequest r) =>
{
    var e = await Body<JObject>(r);
    Console.WriteLine($"event {e["eventName"]}: {e["data"]} (from {UserOf(r)?.Login ?? "anonymous"})");
    return Results.Accepted();
});

app.Run();

/// <summary>A user of the sign-in stand-in, from Data/users.json.</summary>
internal record User(string Login, string Password, string Name, string Role);
