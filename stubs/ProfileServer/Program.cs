// Stand-in for the game's profile web server: takes POST /updateplayer form fields, keeps the players in memory, lists them at GET /players.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

public static class Program
{
    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 8181;
        Dictionary<string, Dictionary<string, string>> players = new Dictionary<string, Dictionary<string, string>>();
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Console.WriteLine("profile server listening on http://127.0.0.1:" + port + "/");
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath.TrimEnd('/');
            int status = 200;
            string answer = "OK";
            if (request.HttpMethod == "POST" && path == "/updateplayer")
            {
                string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
                Dictionary<string, string> fields = new Dictionary<string, string>();
                foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] kv = pair.Split('=', 2);
                    fields[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "";
                }
                Console.WriteLine("updateplayer " + string.Join(" ", fields.Select(kv => kv.Key + "=" + kv.Value)));
                string username;
                if (!fields.TryGetValue("username", out username))
                {
                    status = 400;
                    answer = "username missing";
                }
                else
                {
                    if (!players.ContainsKey(username)) players[username] = new Dictionary<string, string>();
                    foreach (KeyValuePair<string, string> kv in fields) players[username][kv.Key] = kv.Value;
                }
            }
            else if (request.HttpMethod == "GET" && path == "/players")
            {
                answer = string.Concat(players.Values.Select(p => string.Join(" ", p.Select(kv => kv.Key + "=" + kv.Value)) + "\n"));
            }
            else
            {
                status = 404;
                answer = "Not Found";
            }
            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/plain; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
