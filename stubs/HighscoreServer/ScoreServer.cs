// Stand-in for the game's online score server, on loopback only. GET /highscores/add?name=&score=
// &date=&difficulty=&magic= keeps a score when every field is there (else 400) and magic is the MD5,
// in lower-case hex, of name + score + date + difficulty + the key (else 403); GET /highscores/get
// answers every kept score as a JSON array of {name, points, date}. Scores are kept in memory.
// Run: dotnet run --project stubs/HighscoreServer -- PORT [KEY]
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace HighscoreServer
{
    public sealed class ScoreServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly List<object> scores = new List<object>();
        readonly string key;

        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            using (new ScoreServer(port, args.Length > 1 ? args[1] : "YOUR_MAGIC_KEY"))
            {
                Console.WriteLine("Score server on http://127.0.0.1:" + port + "/highscores/");
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public ScoreServer(int port, string key = "YOUR_MAGIC_KEY")
        {
            this.key = key;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/highscores/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (HttpListenerException) { return; }
                catch (ObjectDisposedException) { return; }
                var (status, body) = Answer(context.Request);
                var bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = status;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        (int, string) Answer(HttpListenerRequest request)
        {
            var query = request.QueryString;
            switch (request.Url.AbsolutePath)
            {
                case "/highscores/get":
                    lock (scores) return (200, JsonSerializer.Serialize(scores));
                case "/highscores/add":
                    var fields = new[] { "name", "score", "date", "difficulty" }.Select(f => query[f]).ToArray();
                    if (fields.Any(string.IsNullOrEmpty) || string.IsNullOrEmpty(query["magic"]) || !int.TryParse(fields[1], out var points))
                        return (400, "missing field");
                    var hash = MD5.HashData(Encoding.UTF8.GetBytes(string.Concat(fields) + key));
                    if (query["magic"] != Convert.ToHexString(hash).ToLowerInvariant())
                        return (403, "bad magic");
                    lock (scores) scores.Add(new { name = fields[0], points, date = fields[2] });
                    return (200, "OK");
            }
            return (404, "not found");
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
