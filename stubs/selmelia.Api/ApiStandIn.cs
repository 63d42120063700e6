// Stand-in for the selmelia web API and its sign-in service: serves on 127.0.0.1, in memory, the routes and JSON that selmelia.Core's SelmeliaApiService uses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace selmelia.Api
{
    public sealed class ApiStandIn : IDisposable
    {
        const string NotDeleted = "1970-01-01T00:00:00Z";

        readonly HttpListener _listener = new HttpListener();
        readonly object _lock = new object();
        readonly HashSet<string> _tokens = new HashSet<string>();
        readonly SortedDictionary<string, JsonObject> _devices = new SortedDictionary<string, JsonObject>();
        readonly SortedDictionary<int, JsonObject> _vehicles = new SortedDictionary<int, JsonObject>();
        readonly Dictionary<int, SortedDictionary<int, JsonObject>> _limits = new Dictionary<int, SortedDictionary<int, JsonObject>>();
        readonly HashSet<string> _pushTokens = new HashSet<string>();
        readonly SortedDictionary<int, JsonObject> _alarms = new SortedDictionary<int, JsonObject>();
        int _nextVehicleId = 1, _nextAlarmId = 1;

        // The one account the sign-in stand-in knows, and the data the update checks answer with.
        public string Email = Env("SELMELIA_API_USER") ?? "test@example.com";
        public string Password = Env("SELMELIA_API_PASSWORD") ?? "test1234";
        public int AppBuild = int.Parse(Env("SELMELIA_API_APP_BUILD") ?? "0");
        public string FirmwareVersion = Env("SELMELIA_API_FIRMWARE_VERSION");
        public byte[] Firmware = Env("SELMELIA_API_FIRMWARE") is { } path ? File.ReadAllBytes(path) : null;

        public Uri Url { get; }
        public IReadOnlyCollection<string> PushTokens => _pushTokens;

        ApiStandIn(int port)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Url = new Uri($"http://127.0.0.1:{port}/");
            _listener.Prefixes.Add(Url.ToString());
            _listener.Start();
            Task.Run(Loop);
        }

        /// <summary>Starts the server on the port (0 = a free one).</summary>
        public static ApiStandIn Start(int port = 0) => new ApiStandIn(port);

        /// <summary>A theft alarm as the box would raise it on the server; returns its id.</summary>
        public int RaiseAlarm(int deviceId)
        {
            lock (_lock)
            {
                var id = _nextAlarmId++;
                _alarms[id] = new JsonObject { ["id"] = id, ["device_id"] = deviceId, ["triggered_at"] = Now() };
                return id;
            }
        }

        public void Dispose() => _listener.Close();

        static string Env(string name) => Environment.GetEnvironmentVariable(name);
        static string Now() => DateTime.UtcNow.ToString("o");

        async Task Loop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Serve(ctx));
            }
        }

        void Serve(HttpListenerContext ctx)
        {
            int status = 200;
            object result;
            try
            {
                var text = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                var input = text.Length > 0 ? JsonNode.Parse(text) as JsonObject : null;
                lock (_lock)
                    result = Route(ctx.Request, input ?? new JsonObject(), ref status);
            }
            catch (Exception e)
            {
                status = 400;
                result = new JsonObject { ["error"] = e.Message };
            }

            ctx.Response.StatusCode = status;
            var bytes = result as byte[] ?? Encoding.UTF8.GetBytes(((JsonNode)result).ToJsonString());
            ctx.Response.ContentType = result is byte[] ? "application/zip" : "application/json; charset=utf-8";
            ctx.Response.OutputStream.Write(bytes);
            ctx.Response.Close();
        }

        object Route(HttpListenerRequest request, JsonObject input, ref int status)
        {
            var method = request.HttpMethod;
            var parts = request.Url.AbsolutePath.Trim('/').Split('/');
            int? id = parts.Length > 1 && int.TryParse(parts[^1], out var n) ? n : null;
            var path = string.Join("/", id.HasValue ? parts[..^1] : parts);

            // Sign-in service and update checks need no token; everything else does.
            switch (method + " " + path)
            {
                case "POST login":
                    if (string.IsNullOrEmpty((string)input["password"]) || (string)input["password"] != Password
                        || !string.Equals((string)input["email"], Email, StringComparison.OrdinalIgnoreCase))
                        return Fail(ref status, 401, "wrong email or password");
                    var token = Guid.NewGuid().ToString("N");
                    _tokens.Add(token);
                    return new JsonObject { ["id"] = "1", ["token"] = token };
                case "POST logout":
                    _tokens.Remove((string)input["token"] ?? "");
                    return new JsonObject();
                case "GET update/app/check":
                    return new JsonArray(new JsonObject { ["os"] = 0, ["build"] = AppBuild }, new JsonObject { ["os"] = 1, ["build"] = AppBuild });
                case "GET update/firmware/check":
                    return FirmwareVersion == null ? new JsonObject() : new JsonObject { ["version"] = FirmwareVersion };
                case "GET update/firmware/download":
                    return (object)Firmware ?? Fail(ref status, 404, "no firmware");
            }

            var auth = request.Headers["Authorization"];
            if (auth == null || !auth.StartsWith("Bearer ") || !_tokens.Contains(auth.Substring(7)))
                return Fail(ref status, 401, "not authenticated");

            switch (method + " " + path)
            {
                case "GET device":
                    return new JsonObject { ["devices"] = new JsonArray(_devices.Values.Select(d => d.DeepClone()).ToArray()) };
                case "PUT device":
                    var serial = (string)input["id"] ?? throw new ArgumentException("id missing");
                    input["updated_at"] ??= Now();
                    input["registered_at"] ??= _devices.TryGetValue(serial, out var old) ? old["registered_at"]?.DeepClone() : Now();
                    _devices[serial] = input;
                    return input.DeepClone();
                case "GET vehicles":
                    return new JsonObject { ["vehicles"] = new JsonArray(_vehicles.Values.Select(v => v.DeepClone()).ToArray()) };
                case "POST vehicle":
                    var vehicleId = _nextVehicleId++;
                    StoreVehicle(vehicleId, input);
                    return new JsonObject { ["id"] = vehicleId };
                case "PUT vehicle":
                    var putId = (int?)input["id"];
                    if (putId == null || !_vehicles.ContainsKey(putId.Value))
                        return Fail(ref status, 404, "no such vehicle");
                    StoreVehicle(putId.Value, input);
                    return input.DeepClone();
                case "DELETE vehicle" when id.HasValue:
                    if (!_vehicles.TryGetValue(id.Value, out var deleted) || (string)deleted["deleted_at"] != NotDeleted)
                        return Fail(ref status, 404, "no such vehicle");
                    deleted["deleted_at"] = Now();
                    deleted["updated_at"] = Now();
                    return new JsonObject();
                case "GET sensor" when id.HasValue:
                    var vehicle = LiveVehicles().FirstOrDefault(v => ((JsonArray)v["sensor_map"] ?? new JsonArray()).Any(s => (int?)s?["id"] == id));
                    if (vehicle == null && !_limits.ContainsKey(id.Value))
                        return Fail(ref status, 404, "no such sensor");
                    var limits = _limits.TryGetValue(id.Value, out var l) ? l.Values.ToList() : new List<JsonObject>();
                    // Limits (ids 1-9) never put are listed as set at the earliest time, so the app's own values win.
                    var unset = Enumerable.Range(1, 9).Where(i => l == null || !l.ContainsKey(i)).Select(i => new JsonObject
                        { ["id"] = i, ["default"] = new JsonObject { ["min"] = 0, ["max"] = 0 }, ["updated_at"] = "0001-01-01T00:00:00Z" });
                    return new JsonObject
                    {
                        ["id"] = id.Value,
                        ["limits"] = new JsonArray(limits.Select(x => x.DeepClone()).Concat<JsonNode>(unset).ToArray()),
                        ["vehicle_id"] = (int?)vehicle?["id"] ?? 0,
                        ["updated_at"] = limits.Select(x => (string)x["updated_at"]).DefaultIfEmpty(NotDeleted).Max()
                    };
                case "PUT sensor" when id.HasValue:
                    var limitId = (int)input["limit_id"];
                    var values = new JsonObject { ["min"] = (double)input["min"], ["max"] = (double)input["max"] };
                    if (!_limits.TryGetValue(id.Value, out var sensorLimits))
                        _limits[id.Value] = sensorLimits = new SortedDictionary<int, JsonObject>();
                    // The first values put become the default; later ones are the user's.
                    var defaults = sensorLimits.TryGetValue(limitId, out var limit) ? limit["default"].DeepClone() : values.DeepClone();
                    sensorLimits[limitId] = new JsonObject { ["id"] = limitId, ["default"] = defaults, ["user"] = values, ["updated_at"] = Now() };
                    return input.DeepClone();
                case "POST gta/register":
                    var pushToken = (string)input["token"] ?? throw new ArgumentException("token missing");
                    return _pushTokens.Add(pushToken) ? new JsonObject() : Fail(ref status, 409, "already registered");
                case "POST gta/unregister":
                    _pushTokens.Remove((string)input["token"] ?? "");
                    return new JsonObject();
                case "GET gta/check":
                    return new JsonObject { ["alarms"] = new JsonArray(_alarms.Values.Select(a => a.DeepClone()).ToArray()) };
                case "POST gta/ack":
                    var ids = ((JsonArray)input["by_ids"] ?? new JsonArray()).Select(x => (int)x).ToList();
                    return ids.Count(_alarms.Remove) > 0 ? new JsonObject() : Fail(ref status, 409, "already acknowledged");
            }
            return Fail(ref status, 404, "no such route");
        }

        void StoreVehicle(int id, JsonObject vehicle)
        {
            vehicle["id"] = id;
            vehicle["created_at"] ??= _vehicles.TryGetValue(id, out var old) ? old["created_at"]?.DeepClone() : Now();
            vehicle["updated_at"] ??= Now();
            vehicle["deleted_at"] = NotDeleted;
            _vehicles[id] = vehicle;
        }

        IEnumerable<JsonObject> LiveVehicles() => _vehicles.Values.Where(v => (string)v["deleted_at"] == NotDeleted);

        static JsonObject Fail(ref int status, int code, string error)
        {
            status = code;
            return new JsonObject { ["error"] = error };
        }
    }
}
