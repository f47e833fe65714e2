// Stub web services: a small working replacement of the round-trip API and the Ellevex API,
// for runs and tests on this machine. Usage: ApiServer.exe http://127.0.0.1:PORT/ DATA_FOLDER
// It binds to 127.0.0.1 only, accepts any non-empty key under the x-api-key scheme, and runs
// until it is killed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace ApiServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var prefix = args[0].EndsWith("/") ? args[0] : args[0] + "/";
            if (!new Uri(prefix).Host.Equals("127.0.0.1"))
                throw new ArgumentException("The stub binds to 127.0.0.1 only.");
            var roundTrip = new RoundTripService();
            var ellevex = new EllevexService(args.Length > 1 ? args[1] : ".");
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("Listening on " + prefix);
            while (true)
            {
                var context = listener.GetContext();
                try
                {
                    Handle(context, roundTrip, ellevex);
                }
                catch (Exception e)
                {
                    Reply(context, 500, Error(e.Message));
                }
            }
        }

        private static void Handle(HttpListenerContext context, RoundTripService roundTrip, EllevexService ellevex)
        {
            var auth = context.Request.Headers["Authorization"] ?? "";
            if (!auth.StartsWith("x-api-key ") || auth.Substring("x-api-key ".Length).Trim().Length == 0)
            {
                Reply(context, 401, Error("A key under the x-api-key scheme is required."));
                return;
            }
            var segments = context.Request.Url.AbsolutePath.Trim('/').Split('/');
            Response response;
            if (segments.Length == 4 && segments[0] == "api" && segments[1] == "XmlCompare")
                response = roundTrip.Handle(segments[2], Uri.UnescapeDataString(segments[3]), context.Request);
            else if (segments.Length >= 2 && segments[0] == "api")
                response = ellevex.Handle(segments, context.Request.QueryString);
            else
                response = null;
            if (response == null)
                response = Error("No such route.", 404);
            Reply(context, response.Status, response);
        }

        public static Response Json(object value) => new Response { Status = 200, Body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value)) };

        public static Response Error(string message, int status = 404)
        {
            var response = Json(new { Message = message });
            response.Status = status;
            return response;
        }

        private static void Reply(HttpListenerContext context, int status, Response response)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = response.ContentType;
            context.Response.ContentLength64 = response.Body.Length;
            context.Response.OutputStream.Write(response.Body, 0, response.Body.Length);
            context.Response.Close();
        }
    }

    public class Response
    {
        public int Status;
        public string ContentType = "application/json";
        public byte[] Body;
    }

    /// <summary>
    /// The Ellevex API: building members, schedule assemblies and design files, read from the
    /// data folder: buildings/{id}.json, assemblies/{id}.dll and designs/{software}/{drawing}_V{n}.spd.
    /// </summary>
    public class EllevexService
    {
        private readonly string _dataFolder;

        public EllevexService(string dataFolder)
        {
            _dataFolder = dataFolder;
        }

        public Response Handle(string[] segments, System.Collections.Specialized.NameValueCollection query)
        {
            if (segments.Length == 4 && segments[1] == "Buildings" && segments[3] == "Members")
            {
                var path = Path.Combine(_dataFolder, "buildings", int.Parse(segments[2]) + ".json");
                return File.Exists(path) ? new Response { Status = 200, Body = File.ReadAllBytes(path) } : Program.Error($"Building {segments[2]} was not found.");
            }
            if (segments.Length == 3 && segments[1] == "Assemblies")
            {
                var path = Path.Combine(_dataFolder, "assemblies", int.Parse(segments[2]) + ".dll");
                return File.Exists(path) ? new Response { Status = 200, ContentType = "application/octet-stream", Body = File.ReadAllBytes(path) } : Program.Error($"Assembly {segments[2]} was not found.");
            }
            if (segments.Length >= 2 && segments[1] == "DesignFiles")
            {
                var newest = NewestDesignFile(query["software"], query["drawingVersion"], out int version);
                if (segments.Length == 3 && segments[2] == "Info")
                    return Program.Json(new { Exists = newest != null, FileVersion = version.ToString(), FileName = Path.GetFileName(newest) });
                if (segments.Length == 2)
                    return newest == null ? Program.Error($"No design file for drawing version {query["drawingVersion"]}.")
                        : Program.Json(new { FileInfo = new { Exists = true, FileVersion = version.ToString(), FileName = Path.GetFileName(newest) }, Content = File.ReadAllBytes(newest) });
            }
            return null;
        }

        private string NewestDesignFile(string software, string drawingVersion, out int version)
        {
            string newest = null;
            version = 0;
            var folder = Path.Combine(_dataFolder, "designs", Path.GetFileName(software ?? ""));
            if (!Directory.Exists(folder) || string.IsNullOrEmpty(drawingVersion)) return null;
            foreach (var file in Directory.GetFiles(folder, Path.GetFileName(drawingVersion) + "_V*.spd"))
            {
                var name = Path.GetFileNameWithoutExtension(file);
                if (int.TryParse(name.Substring(name.LastIndexOf("_V") + 2), out int fileVersion) && fileVersion >= version)
                {
                    version = fileVersion;
                    newest = file;
                }
            }
            return newest;
        }
    }
}
