// The game's server stand-in: an HttpListener at ServicesURL that answers each request the game sends (see Program.cs).
// The game's own server (all PUT, a JSON envelope): users found by their attributes and registered, session ids,
// network time, avatar attribute collections (kept and given back), a message queue for each user, and saved content.
// The two LIVE REST calls (GET users/me/id, users/xuid(N)/people/friends) read the sign-in stand-in's partner token.
// Everything is kept in memory for as long as the server runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;

namespace GameServer
{
    public sealed class Server
    {
        sealed class User
        {
            public int Id;
            public string Gamertag;
            public readonly Dictionary<string, string> Attributes = new Dictionary<string, string>();
            public readonly List<JsonObject> AvatarAttributes = new List<JsonObject>();
            public readonly List<JsonObject> Inbox = new List<JsonObject>();
        }

        readonly HttpListener listener = new HttpListener();
        readonly List<User> users = new List<User>();
        readonly Dictionary<string, long> xuids = new Dictionary<string, long>();
        readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
        long lastMessageId;
        public readonly string Url;
        // Where each request is written, if set.
        public TextWriter Log;
        // How far the server's clock (its network time) runs ahead of this machine's: a test's later day.
        public TimeSpan ClockOffset;
        // The game version the server holds: a game older than it gets the invalid-version error (1008) on every request,
        // as a server answers a game that must be updated. By default the game's own (DRADARIA_Player.GAME_VERSION 130).
        public Version GameVersion = new Version(1, 3, 0);

        public Server(string url)
        {
            Url = url.EndsWith("/") ? url : url + "/";
            listener.Prefixes.Add(Url);
        }

        public void Start()
        {
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        // Stops answering; Start answers again with what was kept.
        public void Stop()
        {
            listener.Stop();
        }

        void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                try
                {
                    lock (users) Answer(context);
                }
                catch (Exception e)
                {
                    Log?.WriteLine(e);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath.TrimStart('/');
            string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            Log?.WriteLine(request.HttpMethod + " /" + path + " " + body);
            byte[] reply;
            if (path.StartsWith("users/"))
                reply = Live(path, request.Headers["Authorization"]);
            else if (path == "resources/content/get")
                reply = Content(JsonNode.Parse(body)["payload"][0]["message"].AsObject());
            else if (path.StartsWith("award/"))
                reply = Award(path.Substring("award/".Length), body);
            else
                reply = Encoding.UTF8.GetBytes(Envelope(path, JsonNode.Parse(body).AsObject()));
            if (reply == null)
            {
                context.Response.StatusCode = 404;
                return;
            }
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(reply, 0, reply.Length);
        }

        // Each message of the request's payload answered in turn, with its sequence id.
        string Envelope(string path, JsonObject request)
        {
            JsonArray payload = new JsonArray();
            foreach (JsonNode item in request["payload"].AsArray())
            {
                JsonObject message = Reply(path.TrimEnd('/'), item["message"].AsObject());
                payload.Add(new JsonObject { ["version"] = 1, ["sequenceId"] = item["sequenceId"].GetValue<long>(), ["message"] = message });
            }
            // Quotes in strings (a message's text is JSON itself) are escaped as \", which the game's parser reads.
            return new JsonObject { ["payload"] = payload }.ToJsonString(new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
        }

        static JsonObject Error(int code)
        {
            return new JsonObject { ["errorcode"] = code.ToString() };
        }

        JsonObject Reply(string path, JsonObject message)
        {
            if (Version.TryParse((string)message["header"]?["game"]?["version"], out Version version) && version < GameVersion)
                return Error(1008);
            User user = UserOf(message);
            switch (path)
            {
                case "resources/user/getnettime2":
                    return new JsonObject { ["list"] = (DateTimeOffset.UtcNow + ClockOffset).ToUnixTimeMilliseconds() };
                case "resources/user/validateuser":
                    {
                        user = FindByAttribute(message["userattribute"]);
                        if (user == null)
                            return Error(1001);
                        return new JsonObject { ["sessionid"] = Guid.NewGuid().ToString("N"), ["list"] = new JsonArray(UserObject(user)) };
                    }
                case "resources/user/registeruser":
                    {
                        user = new User { Id = users.Count + 1, Gamertag = (string)message["user"]["gamertag"] };
                        users.Add(user);
                        SetAttribute(user, message["userattribute"]);
                        return UserObject(user);
                    }
                case "resources/user/modifyuserinfo":
                    user.Gamertag = (string)message["user"]["gamertag"] ?? user.Gamertag;
                    return UserObject(user);
                case "resources/user/attributes":
                    foreach (JsonNode attribute in List(message["userattributes"] ?? message["userattribute"]))
                        SetAttribute(user, attribute);
                    return UserObject(user);
                case "resources/user/search":
                    return new JsonObject { ["list"] = new JsonArray(List(message["userattributes"] ?? message["userattribute"]).Select(FindByAttribute).Where(u => u != null).Select(u => (JsonNode)UserObject(u)).ToArray()) };
                case "resources/avatar/avatarattributes":
                    foreach (JsonObject attribute in message["avatarattributes"].AsArray().Select(a => a.AsObject()))
                    {
                        user.AvatarAttributes.RemoveAll(a => (string)a["name"] == (string)attribute["name"] && (long)a["collectiontype"] == (long)attribute["collectiontype"]);
                        user.AvatarAttributes.Add(attribute.DeepClone().AsObject());
                    }
                    return new JsonObject();
                case "resources/avatar/queryattributes":
                    {
                        HashSet<long> types = message["avatarattributes"].AsArray().Select(a => (long)a["collectiontype"]).ToHashSet();
                        return new JsonObject { ["list"] = new JsonArray(user.AvatarAttributes.Where(a => types.Contains((long)a["collectiontype"])).Select(a => a.DeepClone()).ToArray()) };
                    }
                case "resources/message/poll":
                    return new JsonObject { ["list"] = new JsonArray(user.Inbox.Select(m => m.DeepClone()).ToArray()) };
                case "resources/message/post":
                    foreach (JsonObject envelope in message["messages"].AsArray().Select(m => m.AsObject()))
                    {
                        User recipient = users.Find(u => u.Id == (long)envelope["recipientid"]);
                        if (recipient != null)
                            Queue(recipient, user, envelope);
                    }
                    return new JsonObject();
                case "resources/message/ack":
                    {
                        HashSet<long> ids = message["messages"].AsArray().Select(m => (long)m["id"]).ToHashSet();
                        user.Inbox.RemoveAll(m => ids.Contains((long)m["id"]));
                        return new JsonObject();
                    }
                case "resources/content/upload":
                    files[(string)message["content"]["filename"]] = Convert.FromBase64String((string)message["content"]["data"]);
                    return new JsonObject();
            }
            return Error(404);
        }

        // The user named by the message's user id, if known.
        User UserOf(JsonObject message)
        {
            JsonNode id = message["user"]?["id"];
            return id == null ? null : users.Find(u => u.Id == (long)id);
        }

        User FindByAttribute(JsonNode attribute)
        {
            return users.Find(u => u.Attributes.TryGetValue((string)attribute["attributeName"], out string value) && value == (string)attribute["stringValue"]);
        }

        static void SetAttribute(User user, JsonNode attribute)
        {
            user.Attributes[(string)attribute["attributeName"]] = (string)attribute["stringValue"];
        }

        static IEnumerable<JsonNode> List(JsonNode node)
        {
            return node is JsonArray array ? array : new[] { node };
        }

        // The user as the game reads it back: its id, avatar id and gamertag, and its LIVE id if it has one.
        static JsonObject UserObject(User user)
        {
            JsonObject o = new JsonObject { ["id"] = user.Id, ["avatarid"] = user.Id, ["gamertag"] = user.Gamertag };
            if (user.Attributes.TryGetValue("XBOXLIVEID", out string xuid))
            {
                o["socialnetworkname"] = "XBOXLIVEID";
                o["socialnetworkid"] = xuid;
            }
            return o;
        }

        void Queue(User recipient, User sender, JsonObject envelope)
        {
            JsonObject queued = envelope.DeepClone().AsObject();
            queued["id"] = ++lastMessageId;
            queued["senderid"] = sender == null ? 0 : sender.Id;
            queued["senderGamertag"] = sender == null ? "" : sender.Gamertag;
            recipient.Inbox.Add(queued);
        }

        // The operator's award for a gamer (PUT award/<gamertag>, the body the award's JSON text, such as
        // {"Award":{"CurrencyCommon":100}}): queued as a server award message (type 41) from no sender.
        byte[] Award(string gamertag, string text)
        {
            User user = users.Find(u => u.Gamertag == Uri.UnescapeDataString(gamertag));
            if (user == null)
                return null;
            Queue(user, null, new JsonObject { ["type"] = 41, ["recipientid"] = user.Id, ["message"] = text });
            return Encoding.UTF8.GetBytes("{}");
        }

        // A saved file's bytes as they were uploaded; nothing (a failed download) for a file never uploaded.
        byte[] Content(JsonObject message)
        {
            return files.TryGetValue((string)message["content"]["filename"], out byte[] data) ? data : new byte[0];
        }

        // LIVE's REST calls: the gamer is the one whose gamertag the partner token carries.
        byte[] Live(string path, string authorization)
        {
            Match token = Regex.Match(authorization ?? "", "<EncryptedData>([^<]*)</EncryptedData>");
            if (!token.Success)
                return null;
            string gamertag = Encoding.UTF8.GetString(Convert.FromBase64String(token.Groups[1].Value));
            if (!xuids.ContainsKey(gamertag))
                xuids[gamertag] = 2533274800000000 + xuids.Count + 1;
            JsonNode reply;
            if (path == "users/me/id")
                reply = Gamer(gamertag);
            else if (path == "users/xuid(" + xuids[gamertag] + ")/people/friends")
                reply = new JsonObject { ["friends"] = new JsonArray(xuids.Keys.Where(g => g != gamertag).Select(g => (JsonNode)Gamer(g)).ToArray()) };
            else
                return null;
            return Encoding.UTF8.GetBytes(reply.ToJsonString());
        }

        JsonObject Gamer(string gamertag)
        {
            return new JsonObject { ["xuid"] = xuids[gamertag], ["gamertag"] = gamertag };
        }
    }
}
