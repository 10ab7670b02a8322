// Stand-in for the game's server and its level server: a small HTTP server on 127.0.0.1 that keeps what the game sends in memory and answers the commands the game reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

public class GameServer
{
	public class Player
	{
		public int Gold;
		public string LifeLostTime;
		public string GateTime;
		public SortedDictionary<int, int> Scores = new SortedDictionary<int, int>();
		public SortedDictionary<int, int> Stars = new SortedDictionary<int, int>();
	}

	public class Request
	{
		public string PlayerUID;
		public string FriendUID;
		public int Type;
		public string Reserved;
	}

	// Players by uid, the requests between them, and what came in: the fields of every sync POST and
	// the query of every level check.
	public readonly Dictionary<string, Player> Players = new Dictionary<string, Player>();
	public readonly List<Request> Requests = new List<Request>();
	public readonly List<Dictionary<string, string>> Posts = new List<Dictionary<string, string>>();
	public readonly List<string> LevelChecks = new List<string>();
	// The newest level version the level server offers; 0 offers none.
	public int LevelVersion;
	// The levels its bundle holds, by asset name, each in the prefab form of Resources.
	public readonly Dictionary<string, string> BundleLevels = new Dictionary<string, string>();

	readonly TcpListener listener;

	public int Port
	{
		get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
	}

	// The addresses to give the game: GAME_SERVER_URL and LEVEL_SERVER_URL.
	public string SyncUrl
	{
		get { return "http://127.0.0.1:" + Port + "/Insert"; }
	}

	public string LevelUrl
	{
		get { return "http://127.0.0.1:" + Port + "/script.php"; }
	}

	// Port 0 takes a free one.
	public GameServer(int port)
	{
		listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Thread thread = new Thread(Accept);
		thread.IsBackground = true;
		thread.Start();
	}

	public void Clear()
	{
		lock (this)
		{
			Players.Clear();
			Requests.Clear();
			Posts.Clear();
			LevelChecks.Clear();
			LevelVersion = 0;
			BundleLevels.Clear();
		}
	}

	public Player GetPlayer(string uid)
	{
		Player player;
		if (!Players.TryGetValue(uid, out player))
		{
			player = new Player();
			Players[uid] = player;
		}
		return player;
	}

	void Accept()
	{
		while (true)
		{
			TcpClient client;
			try
			{
				client = listener.AcceptTcpClient();
			}
			catch (Exception)
			{
				return;
			}
			ThreadPool.QueueUserWorkItem(delegate
			{
				// A connection dropped by the game ends its request only.
				try
				{
					Serve(client);
				}
				catch (IOException)
				{
				}
			});
		}
	}

	// One request a connection: the request line, the headers, a form body; the answer closes it.
	void Serve(TcpClient client)
	{
		using (client)
		using (NetworkStream stream = client.GetStream())
		{
			StreamReader reader = new StreamReader(stream, Encoding.ASCII);
			string request = reader.ReadLine();
			if (request == null)
				return;
			string[] first = request.Split(' ');
			int length = 0;
			string line;
			while ((line = reader.ReadLine()) != null && line.Length > 0)
			{
				if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
					length = int.Parse(line.Substring(15).Trim());
			}
			char[] body = new char[length];
			reader.ReadBlock(body, 0, length);
			string answer;
			lock (this)
			{
				answer = first[0] == "POST" ? Sync(Fields(new string(body))) : Get(first[1]);
			}
			byte[] data = Encoding.UTF8.GetBytes(answer);
			byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: " + data.Length + "\r\nConnection: close\r\n\r\n");
			stream.Write(head, 0, head.Length);
			stream.Write(data, 0, data.Length);
		}
	}

	static Dictionary<string, string> Fields(string text)
	{
		Dictionary<string, string> fields = new Dictionary<string, string>();
		foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
		{
			string[] kv = pair.Split('=');
			fields[Uri.UnescapeDataString(kv[0].Replace('+', ' '))] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1].Replace('+', ' ')) : "";
		}
		return fields;
	}

	// The level server: "null" when the game has the newest levels, else where the newer bundle is;
	// any other address is the bundle itself: its levels as one JSON object, nothing when it has none.
	string Get(string target)
	{
		int q = target.IndexOf('?');
		if (q < 0 || !target.Substring(0, q).EndsWith("/script.php"))
		{
			List<string> levels = new List<string>();
			foreach (KeyValuePair<string, string> level in BundleLevels)
				levels.Add(JsonSerializer.Serialize(level.Key) + ":" + level.Value);
			return levels.Count == 0 ? "" : "{" + string.Join(",", levels) + "}";
		}
		Dictionary<string, string> query = Fields(target.Substring(q + 1));
		LevelChecks.Add(target.Substring(q + 1));
		string have;
		if (LevelVersion == 0 || query.TryGetValue("lvl_ver", out have) && int.Parse(have) >= LevelVersion)
			return "null";
		return JsonSerializer.Serialize(new Dictionary<string, object> { { "data", "http://127.0.0.1:" + Port + "/levels/" + LevelVersion + ".unity3d" } });
	}

	// The commands c<i>c with parameters c<i>p1..p4, in order; the answer has one entry per command.
	string Sync(Dictionary<string, string> form)
	{
		Posts.Add(form);
		Dictionary<string, object> reply = new Dictionary<string, object>();
		for (int i = 0; form.ContainsKey("c" + i + "c"); i++)
		{
			string p1, p2, p3, p4;
			form.TryGetValue("c" + i + "p1", out p1);
			form.TryGetValue("c" + i + "p2", out p2);
			form.TryGetValue("c" + i + "p3", out p3);
			form.TryGetValue("c" + i + "p4", out p4);
			p1 = p1 ?? "";
			p2 = p2 ?? "";
			p4 = p4 ?? "";
			switch (form["c" + i + "c"])
			{
				case "UPG":
					GetPlayer(p1).Gold = int.Parse(p2);
					reply["UPG"] = new Dictionary<string, object> { { "uid", p1 }, { "gold", GetPlayer(p1).Gold } };
					break;
				case "RP":
					Players.Remove(p1);
					reply["RP"] = new Dictionary<string, object> { { "uid", p1 } };
					break;
				case "USW":
					reply["USW"] = new Dictionary<string, object> { { "uid", p1 } };
					break;
				case "UB":
					Ack(reply, "UB", "uid", p1, "blade", p2);
					break;
				case "UD":
					Ack(reply, "UD", "uid", p1, "daily", p2);
					break;
				case "UA":
					Ack(reply, "UA", "uid", p1, "analytics", p2);
					break;
				case "UGT":
					GetPlayer(p1).GateTime = p2;
					Ack(reply, "UGT", "uid", p1, "gatetime", p2);
					break;
				case "LD":
					int level = int.Parse(p2);
					Player player = GetPlayer(p1);
					player.Scores[level] = Math.Max(player.Scores.GetValueOrDefault(level), int.Parse(p3));
					player.Stars[level] = Math.Max(player.Stars.GetValueOrDefault(level), int.Parse(p4));
					Ack(reply, "LD", "uid", p1, "level", level, "score", int.Parse(p3));
					break;
				case "LF":
					GetPlayer(p1).LifeLostTime = p3;
					Ack(reply, "LF", "uid", p1, "level", int.Parse(p2));
					break;
				case "SR":
					if (!Requests.Exists(q => Match(q, p1, p2, int.Parse(p3), p4)))
						Requests.Add(new Request { PlayerUID = p1, FriendUID = p2, Type = int.Parse(p3), Reserved = p4 });
					Ack(reply, "SR", "player_uid", p1, "friend_uid", p2, "type", int.Parse(p3));
					break;
				case "DR":
					Requests.RemoveAll(q => Match(q, p1, p2, int.Parse(p3), p4));
					Ack(reply, "DR", "player_uid", p1, "friend_uid", p2, "type", int.Parse(p3));
					break;
				case "GP":
					Player me = GetPlayer(p1);
					Dictionary<string, object> gp = new Dictionary<string, object> { { "uid", p1 }, { "gold", me.Gold } };
					if (me.LifeLostTime != null)
						gp["lifelosttime"] = me.LifeLostTime;
					if (me.GateTime != null)
						gp["gatetime"] = me.GateTime;
					reply["GP"] = gp;
					break;
				case "GSS":
					List<object> scores = new List<object>();
					foreach (string id in p1.Split(','))
					{
						string uid = id.Trim('\'', ' ');
						Player p = GetPlayer(uid);
						Dictionary<string, object> s = new Dictionary<string, object>();
						Dictionary<string, object> st = new Dictionary<string, object>();
						foreach (KeyValuePair<int, int> kv in p.Scores)
						{
							s[kv.Key.ToString()] = kv.Value;
							st[kv.Key.ToString()] = p.Stars.GetValueOrDefault(kv.Key);
						}
						scores.Add(new Dictionary<string, object> { { "uid", uid }, { "scores", s }, { "stars", st } });
					}
					reply["GSS"] = scores;
					break;
				case "GRS":
					List<object> requests = new List<object>();
					foreach (Request r in Requests)
					{
						if (r.PlayerUID == p1 || r.FriendUID == p1)
							requests.Add(new Dictionary<string, object> { { "player_uid", r.PlayerUID }, { "friend_uid", r.FriendUID }, { "type", r.Type }, { "reserved", r.Reserved } });
					}
					reply["GRS"] = requests;
					break;
			}
		}
		return JsonSerializer.Serialize(reply);
	}

	// An empty reserved value matches any, as in the game.
	static bool Match(Request r, string player, string friend, int type, string reserved)
	{
		return r.PlayerUID == player && r.FriendUID == friend && r.Type == type && (reserved.Length == 0 || r.Reserved == reserved);
	}

	// Adds { name: value, ... } to the list under key.
	static void Ack(Dictionary<string, object> reply, string key, params object[] pairs)
	{
		object list;
		if (!reply.TryGetValue(key, out list))
		{
			list = new List<object>();
			reply[key] = list;
		}
		Dictionary<string, object> entry = new Dictionary<string, object>();
		for (int i = 0; i < pairs.Length; i += 2)
			entry[(string)pairs[i]] = pairs[i + 1];
		((List<object>)list).Add(entry);
	}
}
