// Stand-in for the Facebook SDK for Unity (v5): a local test user and an in-memory Graph API answering from stubs/facebook-friends.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using UnityEngine;
using Facebook;
using Facebook.MiniJSON;

public delegate void InitDelegate();
public delegate void HideUnityDelegate(bool isUnityShown);

public class FBResult
{
    public FBResult(string text, string error = null)
    {
        Text = text;
        Error = error;
    }

    public string Text { get; private set; }
    public string Error { get; private set; }
}

namespace Facebook
{
    public delegate void FacebookDelegate(FBResult result);

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }
}

namespace Facebook.MiniJSON
{
    // Same value shapes as MiniJSON: Dictionary<string,object>, List<object>, string, long, double, bool, null.
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json)) return Convert(doc.RootElement);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public static string Serialize(object obj)
        {
            return JsonSerializer.Serialize(obj);
        }

        private static object Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject()) dict[p.Name] = Convert(p.Value);
                    return dict;
                case JsonValueKind.Array:
                    return e.EnumerateArray().Select(Convert).ToList();
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    long l;
                    return e.TryGetInt64(out l) ? l : (object)e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}

public static class FB
{
    private class Person
    {
        public string Id, Name, FirstName, Picture;
        public long? Score;
    }

    private class Request
    {
        public string Id, From, Message, Data, Created;
    }

    private static string loadedFile;
    private static string appId;
    private static Person me;
    private static List<Person> friends;
    private static List<Request> requests;
    private static string contestEndTime;
    private static bool loggedIn;
    private static HashSet<string> granted = new HashSet<string>();
    private static int nextId;

    public static bool IsInitialized { get; private set; }
    public static bool IsLoggedIn { get { return loggedIn; } }
    public static string UserId { get { return loggedIn ? me.Id : ""; } }
    /// <summary>
    /// Comes from the friends file's appId entry rather than the SDK settings, and is empty when no
    /// file is found.
    /// </summary>
    public static string AppId { get { return Load() ? appId : ""; } }

    public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
    {
        // With no friends file, onInitComplete is never called and IsInitialized stays false,
        // while the SDK itself calls it once it is set up.
        if (!Load()) return;
        IsInitialized = true;
        Engine.Post(() => onInitComplete?.Invoke());
    }

    public static void Login(string scope, FacebookDelegate callback = null)
    {
        // Login here does not need Init and shows no dialog: every permission in scope is granted
        // at once, none declined, with public_profile always added.
        if (!Load()) return;
        loggedIn = true;
        granted = new HashSet<string>((scope ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()));
        granted.Add("public_profile");
        Debug.Log("FB Login " + me.Id + " (" + me.Name + ") scope=" + scope);
        Reply(callback, new FBResult(Json.Serialize(new Dictionary<string, object> { { "is_logged_in", true }, { "user_id", me.Id } })));
    }

    public static void Logout()
    {
        loggedIn = false;
        granted.Clear();
    }

    public static void API(string query, HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null)
    {
        Debug.Log("FB API " + method + " " + query + (formData == null ? "" : " " + string.Join("&", formData.Select(kv => kv.Key + "=" + kv.Value))));
        Reply(callback, Answer(query, method, formData ?? new Dictionary<string, string>()));
    }

    public static void API(string query, HttpMethod method, FacebookDelegate callback, WWWForm formData)
    {
        Dictionary<string, string> fields = new Dictionary<string, string>();
        if (formData != null)
        {
            foreach (string pair in Encoding.UTF8.GetString(formData.data).Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split('=', 2);
                fields[Uri.UnescapeDataString(kv[0].Replace('+', ' '))] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1].Replace('+', ' ')) : "";
            }
        }
        API(query, method, callback, fields);
    }

    public static void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null,
        int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null)
    {
        FBResult result;
        if (!loggedIn)
        {
            result = new FBResult(null, "400 Bad Request: an active access token must be used");
        }
        else if (to == null || to.Length == 0)
        {
            // The friend picker would open; the local test user picks nobody.
            result = new FBResult(Json.Serialize(new Dictionary<string, object> { { "cancelled", true } }));
        }
        else
        {
            // filters, excludeIds, maxRecipients and title are ignored, as no request dialog is
            // shown.
            string id = NewId();
            Debug.Log("FB AppRequest " + id + " to=" + string.Join(",", to) + " data=" + data + " message=" + message);
            result = new FBResult(Json.Serialize(new Dictionary<string, object> { { "request", id }, { "to", to.ToList() } }));
        }
        Reply(callback, result);
    }

    private static void Reply(FacebookDelegate callback, FBResult result)
    {
        if (callback != null) Engine.Post(() => callback(result));
    }

    private static string NewId()
    {
        // Ids count up from 900001 and app requests and feed posts share this counter: the first
        // of either gets 900001, the next 900002, which Graph's own ids do not follow.
        return (++nextId + 900000).ToString();
    }

    private static FBResult Ok(object answer)
    {
        return new FBResult(Json.Serialize(answer));
    }

    private static FBResult Answer(string query, HttpMethod method, Dictionary<string, string> form)
    {
        if (!loggedIn) return new FBResult(null, "400 Bad Request: an active access token must be used");
        int q = query.IndexOf('?');
        string path = Uri.UnescapeDataString(q < 0 ? query : query.Substring(0, q)).Trim('/');
        string fields = null;
        if (q >= 0)
        {
            foreach (string pair in query.Substring(q + 1).Split('&'))
            {
                if (pair.StartsWith("fields=")) fields = Uri.UnescapeDataString(pair.Substring(7));
            }
        }
        string key = method + " " + path;
        if (key == "GET me")
        {
            Dictionary<string, object> user = User(me);
            return Ok(fields == null ? user : user.Where(kv => kv.Key == "id" || fields.Split(',').Contains(kv.Key)).ToDictionary(kv => kv.Key, kv => kv.Value));
        }
        if (key == "GET me/permissions")
        {
            return Ok(Data(granted.Select(p => (object)new Dictionary<string, object> { { "permission", p }, { "status", "granted" } })));
        }
        if (key == "GET me/scores")
        {
            return Ok(Data(new[] { me }.Where(p => p.Score != null).Select(ScoreEntry)));
        }
        if (key == "POST me/scores")
        {
            // The score is kept in memory only and is lost when the process ends, while Graph
            // keeps it on its servers.
            me.Score = long.Parse(form["score"]);
            return Ok(new Dictionary<string, object> { { "success", true } });
        }
        if (key == "GET " + appId + "/scores")
        {
            return Ok(Data(friends.Prepend(me).Where(p => p.Score != null).OrderByDescending(p => p.Score).Select(ScoreEntry)));
        }
        if (key == "POST me/feed")
        {
            return Ok(new Dictionary<string, object> { { "id", me.Id + "_" + NewId() } });
        }
        if (key == "GET me/apprequests")
        {
            return Ok(Data(requests.Select(RequestEntry)));
        }
        if (method == HttpMethod.DELETE && requests.RemoveAll(r => r.Id == path) > 0)
        {
            return Ok(new Dictionary<string, object> { { "success", true } });
        }
        if (method == HttpMethod.GET && path.Length > 0 && !path.Contains('/'))
        {
            // Any other object id is read as the weekly contest object.
            Dictionary<string, object> contest = new Dictionary<string, object> { { "id", path } };
            if (contestEndTime != null) contest["data"] = new Dictionary<string, object> { { "end_time", contestEndTime } };
            return Ok(contest);
        }
        return new FBResult(null, "404 Not Found");
    }

    private static Dictionary<string, object> Data(IEnumerable<object> items)
    {
        return new Dictionary<string, object> { { "data", items.ToList() } };
    }

    private static Dictionary<string, object> User(Person p)
    {
        Dictionary<string, object> picture = new Dictionary<string, object> { { "url", p.Picture ?? "" }, { "is_silhouette", p.Picture == null } };
        return new Dictionary<string, object>
        {
            { "id", p.Id }, { "name", p.Name }, { "first_name", p.FirstName },
            { "picture", new Dictionary<string, object> { { "data", picture } } }
        };
    }

    private static object ScoreEntry(Person p)
    {
        return new Dictionary<string, object>
        {
            { "user", User(p) }, { "score", p.Score }, { "application", new Dictionary<string, object> { { "id", appId } } }
        };
    }

    private static object RequestEntry(Request r)
    {
        Dictionary<string, object> entry = new Dictionary<string, object>
        {
            { "id", r.Id }, { "application", new Dictionary<string, object> { { "id", appId } } },
            { "to", new Dictionary<string, object> { { "id", me.Id }, { "name", me.Name } } },
            { "message", r.Message }, { "created_time", r.Created }
        };
        Person from = friends.Prepend(me).FirstOrDefault(p => p.Id == r.From);
        if (from != null) entry["from"] = new Dictionary<string, object> { { "id", from.Id }, { "name", from.Name } };
        if (r.Data != null) entry["data"] = r.Data;
        return entry;
    }

    // Reads the friends file once, and again when FB_FRIENDS_FILE names another file.
    private static bool Load()
    {
        string file = FriendsFile();
        if (file != null && file == loadedFile) return true;
        if (file == null || !File.Exists(file))
        {
            Debug.LogError("FB stand-in: friends file not found (set FB_FRIENDS_FILE): " + file);
            return false;
        }
        Dictionary<string, object> root = (Dictionary<string, object>)Json.Deserialize(File.ReadAllText(file));
        appId = Str(root, "appId");
        me = ToPerson(root["me"]);
        friends = root.ContainsKey("friends") ? ((List<object>)root["friends"]).Select(ToPerson).ToList() : new List<Person>();
        requests = new List<Request>();
        if (root.ContainsKey("requests"))
        {
            foreach (Dictionary<string, object> r in (List<object>)root["requests"])
            {
                requests.Add(new Request
                {
                    Id = Str(r, "id"), From = Str(r, "from"), Message = Str(r, "message") ?? "", Data = Str(r, "data"),
                    Created = Str(r, "created_time") ?? DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss+0000")
                });
            }
        }
        contestEndTime = Str(root, "contestEndTime");
        // Loading another file logs the user out, so Login is needed again before Graph calls
        // answer.
        loggedIn = false;
        loadedFile = file;
        return true;
    }

    private static Person ToPerson(object o)
    {
        Dictionary<string, object> d = (Dictionary<string, object>)o;
        return new Person
        {
            Id = Str(d, "id"), Name = Str(d, "name"), FirstName = Str(d, "first_name") ?? Str(d, "name"), Picture = Str(d, "picture"),
            Score = d.ContainsKey("score") && d["score"] != null ? System.Convert.ToInt64(d["score"]) : (long?)null
        };
    }

    private static string Str(Dictionary<string, object> d, string key)
    {
        object v;
        return d.TryGetValue(key, out v) && v != null ? v.ToString() : null;
    }

    private static string FriendsFile()
    {
        string env = Environment.GetEnvironmentVariable("FB_FRIENDS_FILE");
        if (!string.IsNullOrEmpty(env)) return Path.GetFullPath(env);
        string local = Path.Combine(AppContext.BaseDirectory, "facebook-friends.json");
        if (File.Exists(local)) return local;
        for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
        {
            string p = Path.Combine(d.FullName, "stubs", "facebook-friends.json");
            if (File.Exists(p)) return p;
        }
        return null;
    }
}
