// Stand-in for the app's server: answers the requests of src/ServerRequester.cs from a catalogue
// data file and a blacklist file (one device id a line), both read at each request. Registrations
// and premium devices are kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

public class CatalogServer
{
    public class Registration
    {
        public string email;
        public bool newsletter;
        public bool paid;
    }

    private readonly HttpListener listener = new HttpListener();
    private readonly string catalogPath;
    private readonly string blacklistPath;

    public readonly List<Registration> registrations = new List<Registration>();
    public readonly HashSet<string> premiumDevices = new HashSet<string>();

    public CatalogServer(int port, string catalogPath, string blacklistPath)
    {
        this.catalogPath = catalogPath;
        this.blacklistPath = blacklistPath;
        listener.Prefixes.Add("http://localhost:" + port + "/");
    }

    public void Start()
    {
        listener.Start();
        Task.Run(Listen);
    }

    public void Stop()
    {
        listener.Close();
    }

    private async Task Listen()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await listener.GetContextAsync();
            }
            catch (Exception)
            {
                return;
            }

            int status = 200;
            JsonNode reply;
            lock (this)
            {
                reply = Answer(context.Request.Url.AbsolutePath.Trim('/'), context.Request.QueryString.Get);
            }
            if (reply == null)
            {
                status = 404;
                reply = new JsonObject { ["error"] = "not found" };
            }

            byte[] body = Encoding.UTF8.GetBytes(reply.ToJsonString());
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            await context.Response.OutputStream.WriteAsync(body);
            context.Response.Close();
        }
    }

    private JsonNode Answer(string path, Func<string, string> query)
    {
        switch (path)
        {
            case "connectivity":
                return new JsonObject { ["connected"] = true };
            case "blacklist":
                bool blocked = File.ReadAllLines(blacklistPath).Select(line => line.Trim()).Contains(query("device"));
                return new JsonObject { ["blocked"] = blocked };
            case "register":
                Registration registration = new Registration { email = query("email"), newsletter = query("newsletter") == "True", paid = query("paid") == "True" };
                registrations.Add(registration);
                JsonObject registered = new JsonObject();
                if (!string.IsNullOrEmpty(registration.email))
                    registered["email"] = registration.email;
                return registered;
            case "updates":
                return Updates(int.Parse(query("version") ?? "0"), int.Parse(query("minorVersion") ?? "0"));
            case "premium":
                premiumDevices.Add(query("device"));
                return new JsonObject { ["premium"] = true };
            default:
                return null;
        }
    }

    // The diseases changed or removed after version.minorVersion, and the current version.
    private JsonNode Updates(int version, int minorVersion)
    {
        JsonNode catalog = JsonNode.Parse(File.ReadAllText(catalogPath));
        JsonArray removed = new JsonArray();
        JsonArray updated = new JsonArray();
        foreach (JsonNode disease in catalog["diseases"].AsArray())
        {
            int changedVersion = (int)disease["version"];
            int changedMinorVersion = (int)disease["minorVersion"];
            if (changedVersion < version || (changedVersion == version && changedMinorVersion <= minorVersion))
                continue;

            if (disease["removed"] != null && (bool)disease["removed"])
                removed.Add((int)disease["id"]);
            else
                updated.Add(new JsonObject { ["id"] = (int)disease["id"], ["name"] = (string)disease["name"], ["description"] = (string)disease["description"], ["isFree"] = (bool)disease["isFree"] });
        }

        JsonObject meta = new JsonObject { ["version"] = (int)catalog["version"], ["minorVersion"] = (int)catalog["minorVersion"], ["updateDate"] = (string)catalog["updateDate"] };
        return new JsonObject { ["removedDiseases"] = removed, ["updatedDiseases"] = updated, ["meta"] = meta };
    }
}
