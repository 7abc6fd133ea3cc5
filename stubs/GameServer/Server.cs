// Stand-in for the game's server: answers the commands of src/manager/HttpClientManager.cs from the players' state kept in memory, and serves the resource files the client downloads (Resources.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
	public partial class Server
	{
		HttpListener listener;
		int serving; // requests taken and not yet answered
		long lastAnswered; // Environment.TickCount64 when the last was answered
		readonly string saveFile;
		readonly Random random = new Random();
		long lastStamp;
		static readonly JsonSerializerOptions Plain = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		/// <summary>http://127.0.0.1:port/ once started. Commands go to any path with t=command (Constants.SERVER_URL = BaseAddress + "?"),
		/// a POST without t is a crash log, resources are under BaseAddress + "res/", and any *.png or *.jpg is a blank image.</summary>
		public string BaseAddress { get; private set; }
		/// <summary>players (by id), clans (by id), next_id, purchases, mails, crash_logs. Lock it while reading it from another thread.</summary>
		public JsonObject State { get; private set; }
		/// <summary>The game content: every data/*.json by file name (species, items, elixirs, config, goals, news, offers, world).</summary>
		public JsonObject Content { get; } = new JsonObject();
		JsonObject Config => Content["config"].AsObject();
		string ResUrl => BaseAddress + "res/";

		/// <summary>Loads the content beside the assembly; the state comes from saveFile when it exists, else from data/world.json.</summary>
		public Server(string saveFile = null)
		{
			this.saveFile = saveFile;
			string dir = Path.Combine(AppContext.BaseDirectory, "data");
			foreach (string file in Directory.GetFiles(dir, "*.json"))
				Content[Path.GetFileNameWithoutExtension(file)] = JsonNode.Parse(File.ReadAllText(file));
			if (saveFile != null && File.Exists(saveFile)) State = JsonNode.Parse(File.ReadAllText(saveFile)).AsObject();
			else Seed();
		}

		/// <summary>Command line: [port (0 = a free one)] [state file].</summary>
		public static void Main(string[] args)
		{
			Server server = new Server(args.Length > 1 ? args[1] : null);
			Console.WriteLine("Game server stand-in listening on " + server.Start(args.Length > 0 ? int.Parse(args[0]) : 0));
			Thread.Sleep(Timeout.Infinite);
		}

		public string Start(int port)
		{
			if (port == 0)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			BaseAddress = "http://127.0.0.1:" + port + "/";
			listener = new HttpListener();
			listener.Prefixes.Add(BaseAddress);
			listener.Start();
			HttpListener l = listener;
			new Thread(() => { while (l.IsListening) { try { HttpListenerContext c = l.GetContext(); Interlocked.Increment(ref serving); ThreadPool.QueueUserWorkItem(_ => Serve(c)); } catch (Exception) { } } }) { IsBackground = true }.Start();
			return BaseAddress;
		}

		/// <summary>Stops once the requests taken are answered and none has come for a moment (5 s at most): a game's last
		/// requests, sent just before, are answered rather than refused.</summary>
		public void Stop()
		{
			WaitQuiet();
			listener?.Close();
			listener = null;
		}

		/// <summary>Returns once the requests taken are answered and none has come for 300 ms (5 s at most).</summary>
		public void WaitQuiet()
		{
			for (long end = Environment.TickCount64 + 5000; Environment.TickCount64 < end && (serving > 0 || Environment.TickCount64 - lastAnswered < 300);)
				Thread.Sleep(20);
		}

		void Serve(HttpListenerContext ctx)
		{
			byte[] body;
			int code = 200;
			string path = ctx.Request.Url.AbsolutePath;
			try
			{
				Dictionary<string, string> p = Parse(ctx.Request.Url.Query.TrimStart('?'));
				if (ctx.Request.HasEntityBody)
					foreach (var kv in Parse(new StreamReader(ctx.Request.InputStream).ReadToEnd())) p[kv.Key] = kv.Value;
				lock (State)
				{
					if (p.ContainsKey("t")) body = Encoding.UTF8.GetBytes(Dispatch(p["t"], new Req(p, Player(p.GetValueOrDefault("user_id")))).ToJsonString(Plain));
					else if (p.ContainsKey("app_name")) body = Encoding.UTF8.GetBytes(Ads().ToJsonString(Plain));
					else if (ctx.Request.HttpMethod == "POST")
					{
						State["crash_logs"].AsArray().Add(p.GetValueOrDefault("APPLICATION_STACKTRACE", ""));
						body = Encoding.UTF8.GetBytes("ok");
					}
					else body = path.StartsWith("/res/") || path.EndsWith(".png") || path.EndsWith(".jpg") ? Resource(path.StartsWith("/res/") ? path.Substring(5) : path) : null;
					if (saveFile != null) File.WriteAllText(saveFile, State.ToJsonString(Plain));
				}
				if (body == null) { code = 404; body = Encoding.UTF8.GetBytes("not found"); }
			}
			catch (Exception e)
			{
				code = 500;
				body = Encoding.UTF8.GetBytes(Error(e.Message).ToJsonString());
			}
			try
			{
				ctx.Response.StatusCode = code;
				ctx.Response.OutputStream.Write(body, 0, body.Length);
				ctx.Response.Close();
			}
			catch (Exception e) when (e is ObjectDisposedException || e is HttpListenerException) { } // stopped or hung up meanwhile: nobody to answer
			lastAnswered = Environment.TickCount64;
			Interlocked.Decrement(ref serving);
		}

		/// <summary>The ad rotator's answer (AdManager): its cross-promotion ads, their pictures served here.</summary>
		JsonArray Ads() => new JsonArray(Content["ads"].AsArray().Select(a =>
		{
			JsonNode o = a.DeepClone();
			o["icon_url"] = BaseAddress + "ads/" + Str(a["ad_id"]) + "/icon.png";
			o["image_url"] = BaseAddress + "ads/" + Str(a["ad_id"]) + "/image.png";
			return o;
		}).ToArray());

				static Dictionary<string, string> Parse(string s)
		{
			Dictionary<string, string> p = new Dictionary<string, string>();
			foreach (string pair in s.Split('&'))
			{
				int i = pair.IndexOf('=');
				if (i > 0) p[pair.Substring(0, i)] = WebUtility.UrlDecode(pair.Substring(i + 1));
			}
			return p;
		}

		/// <summary>The request's parameters ("" when absent) and its player (user_id).</summary>
		public class Req
		{
			readonly Dictionary<string, string> p;
			public readonly JsonObject Me;
			public Req(Dictionary<string, string> p, JsonObject me) { this.p = p; Me = me; }
			public string this[string key] => p.GetValueOrDefault(key, "");
			public long Num(string key) => long.TryParse(this[key], out long v) ? v : 0;
		}

		JsonNode Dispatch(string t, Req r)
		{
			if (r.Me == null && t != "check_new_user" && t != "check_google_connect" && t != "get_user_info")
				return Error("unknown user");
			switch (t)
			{
				case "check_new_user": return CheckUser("device", r["jexp"]);
				case "check_google_connect": return CheckUser("google_id", r["google_connect_id"]);
				case "get_user_info": return GetUserInfo(r);
				case "get_resources_spine1": return GetResources(r);
				case "get_inventory_items": return GetInventory(r);
				case "get_shop_items": return new JsonObject { ["parrots"] = Content["species"].DeepClone(), ["items"] = Content["items"].DeepClone() };
				case "get_cage_info": return GetCageInfo(r);
				case "get_bird_resources": return new JsonObject { ["resources"] = new JsonObject { ["url"] = ResUrl, ["bird"] = BirdRes(r["specie"]) } };
				case "get_goals": return Content["goals"].DeepClone();
				case "get_news": return new JsonArray(Content["news"].AsArray().Select(n => { JsonNode o = n.DeepClone(); o["img_url"] = BaseAddress + "news/" + Str(n["id"]) + ".png"; return o; }).ToArray());
				case "get_messages_log": return Ok(("message_log", r.Me["messages"].DeepClone()));
				case "get_cross_breeded_parrots": return GetBreedLog(r);
				case "buy_parrot": return BuyParrot(r);
				case "buy_item": return BuyItem(r);
				case "buy_theme": return BuyTheme(r);
				case "set_theme": return SetTheme(r);
				case "sell_parrot": return Sell(r, "parrots", r["user_parrot_id"]);
				case "sell_item": return Sell(r, "items", r["user_item_id"]);
				case "add_cage": return AddCage(r);
				case "change_cage_order": return ChangeCageOrder(r);
				case "change_parrot_cage": return Move(r, "parrots", r["user_parrot_id"], Cage(r.Me, r["user_cage_id"]));
				case "change_item_cage": return Move(r, "items", r["user_item_id"], Cage(r.Me, r["user_cage_id"]));
				case "set_inventory_flag": return InventoryFlag(r);
				case "clean_cage": return SetCage(r, "cleaned_at", Now(), true);
				case "set_open_chest": return SetCage(r, "chest_opened_at", Now(), true);
				case "set_cage_name": return SetCage(r, "name", r["name"]);
				case "set_parrot_name": return Rename(Find(r.Me, "parrots", r["user_parrot_id"]).obj, r["name"]);
				case "set_items_position": return SetItemsPosition(r);
				case "claim_pearl": return ClaimPearl(r);
				case "sync_cage": return SyncCage(r);
				case "sync": return SyncCage(new Req(JsonNode.Parse(r["sync"]).AsObject().ToDictionary(kv => kv.Key, kv => kv.Value is JsonValue ? Str(kv.Value) : kv.Value?.ToJsonString()), r.Me));
				case "get_achievements": return new JsonArray(Content["goals"].AsArray().Select(g => { JsonNode o = g.DeepClone(); o["claimed"] = r.Me["claimed_goals"].AsArray().Any(c => Num(c) == Num(g["id"])) ? 1 : 0; return o; }).ToArray());
				case "breeding_new": return Breed(r);
				case "update_user_elixir": return UpdateElixirs(r);
				case "rename_user_name": return RenameUser(r);
				case "get_random_users": return new JsonObject { ["users"] = new JsonArray(Others(r.Me).OrderBy(_ => random.Next()).Take((int)Num(Config["random_users"])).Select(Friend).ToArray()) };
				case "search_user_by_name": return new JsonObject { ["users"] = new JsonArray(Others(r.Me).Where(o => Str(o["name"]).Contains(r["search_text"], StringComparison.OrdinalIgnoreCase)).Select(Friend).ToArray()) };
				case "add_neighbor": return AddNeighbor(r);
				case "remove_neighbor": r.Me["neighbors"].AsArray().Remove(r.Me["neighbors"].AsArray().FirstOrDefault(n => Str(n) == r["neighbor_id"])); return Ok();
				case "add_gift_for_friend": return AddGift(r);
				case "sell_gift": return SellGift(r);
				case "open_easter_gift": return OpenGift(r);
				case "unlock_good": return UnlockGood(r);
				case "windows_checkout_callback": return new JsonObject { ["exists"] = Purchase(r, r["txnid"], r["good_sku"]) };
				case "offer_purchase": return new JsonObject { ["exists"] = Purchase(r, r["transaction_id"], r["sku"]) };
				case "set_offer_end_date": return SetOfferEnd(r);
				case "connect_google_plus": return Connect(r, "google_id", r["google_plus_id"]);
				case "connect_fb": return Connect(r, "fb_id", r["fbId"]);
				case "update_google_plus_or_fb_map": return MapSocial(r);
				case "check_app_review_state": r.Me["app_rate_state"] = r.Num("state"); return Ok();
				case "send_mail": State["mails"].AsArray().Add(new JsonObject { ["user_id"] = Str(r.Me["id"]), ["email"] = r["email"], ["title"] = r["title"], ["message"] = r["message"], ["rating"] = r.Num("rating") }); return Ok();
				case "save_gcm_registration": r.Me["registration"] = new JsonObject { ["provider_name"] = r["provider_name"], ["registration_id"] = r["registration_id"] }; return Ok();
				case "get_clan_list": return Ok(("clans", new JsonArray(Clans().Select(ClanOut).ToArray())));
				case "search_clan": return Ok(("clans", new JsonArray(Clans().Where(c => Str(c["name"]).Contains(r["search_text"], StringComparison.OrdinalIgnoreCase)).Select(ClanOut).ToArray())));
				case "add_clan": return AddClan(r);
				case "edit_clan": return EditClan(r);
				case "add_clan_exp": return AddClanExp(r);
				case "join_clan": return JoinClan(r);
				case "leave_clan": return LeaveClan(r);
				case "set_role_in_clan": return SetRole(r);
				case "send_message": return SendChat(r);
				case "pull_message": return Ok(("messages", ChatSince(Clan(r["clan_id"]), r["timestamp"])));
				case "send_inbox_message": return SendInbox(r);
				case "delete_inbox_message": r.Me["messages"].AsArray().Remove(r.Me["messages"].AsArray().FirstOrDefault(m => Str(m["id"]) == r["message_id"])); return Ok();
				default: return Error("unknown command: " + t);
			}
		}

		// ---- JSON helpers ----

		static string Str(JsonNode n) => n == null ? "" : n is JsonValue v && v.TryGetValue(out string s) ? s : n.ToJsonString();
		static long Num(JsonNode n) => double.TryParse(Str(n), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double d) ? (long)d : 0;
		static JsonObject Ok(params (string key, JsonNode value)[] more)
		{
			JsonObject o = new JsonObject { ["status"] = "ok" };
			foreach (var kv in more) o[kv.key] = kv.value;
			return o;
		}
		static JsonObject Error(string message) => new JsonObject { ["status"] = "error", ["error"] = message };
		static JsonArray Copy(IEnumerable<JsonNode> nodes) => new JsonArray(nodes.Select(n => n?.DeepClone()).ToArray());

		/// <summary>Milliseconds since 1970, strictly increasing so chat and message stamps order.</summary>
		long Now() => lastStamp = Math.Max(lastStamp + 1, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
		string NextId()
		{
			long id = Num(State["next_id"]) + 1;
			State["next_id"] = id;
			return id.ToString();
		}

		// ---- players, tanks, fish, items ----

		JsonObject Player(string id) => id == null ? null : State["players"][id] as JsonObject;
		IEnumerable<JsonObject> Players() => State["players"].AsObject().Select(kv => kv.Value.AsObject());
		IEnumerable<JsonObject> Others(JsonObject me) => Players().Where(o => o != me);
		JsonObject Species(string parrotId) => Content["species"].AsArray().FirstOrDefault(s => Str(s["parrot_id"]) == parrotId)?.AsObject();
		JsonObject ItemDef(string itemId) => Content["items"].AsArray().FirstOrDefault(s => Str(s["item_id"]) == itemId)?.AsObject();
		static JsonArray Cages(JsonObject pl) => pl["cages"].AsArray();
		static JsonObject Cage(JsonObject pl, string id) => Cages(pl).FirstOrDefault(c => Str(c["user_cage_id"]) == id)?.AsObject();
		/// <summary>The tank the client shows (sync_user_cage_id) when it is the player's, else the first one.</summary>
		static JsonObject CurCage(Req r) => Cage(r.Me, r["sync_user_cage_id"]) ?? Cages(r.Me)[0].AsObject();

		/// <summary>The lists that hold the player's fish ("parrots") or items: each tank's and the inventory's.</summary>
		static IEnumerable<JsonArray> Lists(JsonObject pl, string kind) => Cages(pl).Select(c => c[kind].AsArray()).Append(pl["inventory_" + kind].AsArray());
		static (JsonArray list, JsonObject obj) Find(JsonObject pl, string kind, string userId)
		{
			string key = kind == "parrots" ? "user_parrot_id" : "user_item_id";
			foreach (JsonArray list in Lists(pl, kind))
				foreach (JsonNode o in list)
					if (Str(o[key]) == userId) return (list, o.AsObject());
			return (null, null);
		}

		JsonObject NewPlayer(string id, string name)
		{
			JsonObject start = Config["new_player"].AsObject();
			JsonObject pl = new JsonObject
			{
				["id"] = id, ["name"] = name, ["level"] = Num(start["level"]), ["coin"] = Num(start["coin"]), ["feather"] = Num(start["feather"]),
				["experience"] = Num(start["experience"]), ["device"] = "", ["google_id"] = "", ["fb_id"] = "", ["clan_id"] = "", ["clan_role"] = "",
				["app_rate_state"] = 0, ["cages"] = new JsonArray(), ["inventory_parrots"] = new JsonArray(), ["inventory_items"] = new JsonArray(),
				["themes"] = new JsonArray(Str(start["theme"])), ["neighbors"] = new JsonArray(), ["gifts"] = new JsonArray(), ["messages"] = new JsonArray(),
				["elixirs"] = start["elixirs"].DeepClone(), ["claimed_goals"] = new JsonArray(), ["breed_log"] = new JsonArray(), ["unlocked"] = new JsonArray(),
				["offers"] = new JsonArray(Content["offers"].AsArray().Select(o => (JsonNode)new JsonObject { ["user_offer_id"] = NextId(), ["offer_id"] = Str(o["offer_id"]), ["end_date"] = Now() + Num(o["duration_seconds"]) * 1000 }).ToArray())
			};
			JsonObject cage = NewCage(pl, Str(start["theme"]));
			Cages(pl).Add(cage);
			foreach (JsonNode f in start["parrots"].AsArray()) cage["parrots"].AsArray().Add(NewFish(Species(Str(f["parrot_id"])), Str(f["name"]), (int)Num(f["gender"]), "adult"));
			foreach (JsonNode i in start["items"].AsArray()) cage["items"].AsArray().Add(NewItem(ItemDef(Str(i)), Str(cage["user_cage_id"]), null));
			State["players"][id] = pl;
			return pl;
		}

		JsonObject NewCage(JsonObject pl, string theme) => new JsonObject
		{
			["user_cage_id"] = NextId(), ["user_id"] = Str(pl["id"]), ["name"] = "", ["current_theme"] = theme, ["dirty"] = "0", ["cageChestMoneyIsUsed"] = "0",
			["cleaned_at"] = Now(), ["chest_opened_at"] = 0, ["screen_width"] = Num(Config["screen_width"]), ["screen_height"] = Num(Config["screen_height"]),
			["cage_order"] = Cages(pl).Count.ToString(), ["max_parrot"] = Num(Config["max_parrot"]), ["exp"] = 0, ["level"] = 1,
			["items"] = new JsonArray(), ["parrots"] = new JsonArray()
		};

		/// <summary>A fish of the species sp (the shop entry) with the BirdData keys; colours default to the species' own.</summary>
		JsonObject NewFish(JsonObject sp, string name, int gender, string stage, JsonArray colours = null)
		{
			JsonObject props = sp["properties"].DeepClone().AsObject();
			if (colours != null) props["colours"] = colours;
			JsonObject f = new JsonObject
			{
				["user_parrot_id"] = NextId(), ["name"] = name, ["gender"] = gender, ["stage"] = stage, ["stage_at"] = Now(), ["birthdate"] = Now().ToString(),
				["happiness"] = 3, ["hunger"] = 3, ["cleanness"] = 2, ["can_breed"] = 1, ["capacity"] = 1, ["age"] = 0,
				["colors"] = string.Join("_", props["colours"].AsArray().Select(Str)), ["properties"] = props
			};
			foreach (string k in new[] { "parrot_id", "specie", "level", "price", "buy_price_feather", "sell_price_coins", "max_value", "scale", "spine", "breed_category", "breed_price_coins", "egg_period", "teen_period", "breed_period" })
				if (sp[k] != null) f[k] = sp[k].DeepClone();
			Age(f);
			return f;
		}

		JsonObject NewItem(JsonObject def, string cageId, string position)
		{
			JsonObject it = new JsonObject
			{
				["user_item_id"] = NextId(), ["user_cage_id"] = cageId, ["position"] = string.IsNullOrEmpty(position) ? "dir:1,x:-1,y:-1,onOff:false,flip:1,zoom:0" : position,
				["fullness"] = Num(def["max_fullness"]), ["claim_time"] = Num(def["claim_time"]), ["expire_time"] = Num(def["expire_time"]), ["claimed_at"] = Now(), ["created_at"] = Now()
			};
			foreach (string k in new[] { "item_id", "name", "type", "item_type", "category", "pack_id", "frames", "level", "price", "buy_price_feather", "sell_price_coins", "max_fullness" })
				if (def[k] != null) it[k] = def[k].DeepClone();
			return it;
		}

		/// <summary>Moves an egg or teen on when its period (minutes) is over; "age" is the seconds left in the stage.</summary>
		void Age(JsonObject f)
		{
			long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			while (true)
			{
				string stage = Str(f["stage"]), period = stage == "egg" ? "egg_period" : stage == "teenage" ? "teen_period" : null;
				if (period == null) { f["age"] = 0; return; }
				long end = Num(f["stage_at"]) + Num(f[period]) * 60000;
				if (now < end) { f["age"] = (end - now) / 1000; return; }
				f["stage"] = stage == "egg" ? "teenage" : "adult";
				f["stage_at"] = end;
			}
		}

		/// <summary>A copy of the tank as the client reads it (CageData keys), dirt and chest from their clocks.</summary>
		JsonObject CageOut(JsonObject c)
		{
			long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			c["dirty"] = now - Num(c["cleaned_at"]) > Num(Config["dirty_after_seconds"]) * 1000 ? "1" : "0";
			c["cageChestMoneyIsUsed"] = now - Num(c["chest_opened_at"]) < Num(Config["chest_refill_seconds"]) * 1000 ? "1" : "0";
			foreach (JsonNode f in c["parrots"].AsArray()) Age(f.AsObject());
			foreach (JsonNode it in c["items"].AsArray())
			{
				// A magic box makes a pearl claim_time seconds after the last claim and lasts expire_time seconds.
				JsonObject def = ItemDef(Str(it["item_id"]));
				if (Num(def?["claim_time"]) > 0) it["claim_time"] = Math.Max(0, Num(it["claimed_at"]) + Num(def["claim_time"]) * 1000 - now) / 1000;
				if (Num(def?["expire_time"]) > 0) it["expire_time"] = Math.Max(0, Num(it["created_at"]) + Num(def["expire_time"]) * 1000 - now) / 1000;
			}
			return c.DeepClone().AsObject();
		}

		/// <summary>Takes the price (coins, or feathers when it has no coin price); the reply's "events" tell the client what it paid
		/// (DataManager.HandleEvents applies them without sending them back). Null when the player can't pay.</summary>
		static JsonObject Pay(JsonObject pl, JsonObject good)
		{
			long coin = Num(good["price"]), feather = coin > 0 ? 0 : Num(good["buy_price_feather"]);
			if (Num(pl["coin"]) < coin || Num(pl["feather"]) < feather) return null;
			return Give(pl, -coin, -feather);
		}

		static JsonObject Give(JsonObject pl, long coin, long feather)
		{
			pl["coin"] = Num(pl["coin"]) + coin;
			pl["feather"] = Num(pl["feather"]) + feather;
			return new JsonObject { ["coin"] = coin, ["feather"] = feather };
		}

		// ---- start-up ----

		void Seed()
		{
			State = new JsonObject { ["next_id"] = 1000, ["players"] = new JsonObject(), ["clans"] = new JsonObject(), ["purchases"] = new JsonArray(), ["mails"] = new JsonArray(), ["crash_logs"] = new JsonArray() };
			JsonObject world = Content["world"].AsObject();
			foreach (JsonNode c in world["clans"].AsArray())
			{
				JsonObject clan = c.DeepClone().AsObject();
				clan["banned_users"] = new JsonArray();
				clan["chat"] = new JsonArray();
				State["clans"][Str(c["id"])] = clan;
			}
			foreach (JsonNode s in world["players"].AsArray())
			{
				JsonObject pl = NewPlayer(Str(s["id"]), Str(s["name"]));
				foreach (string k in new[] { "level", "coin", "feather", "experience" }) pl[k] = Num(s[k]);
				pl["clan_id"] = Str(s["clan"]);
				pl["clan_role"] = Str(s["role"]);
				pl["neighbors"] = s["neighbors"].DeepClone();
				pl["themes"].AsArray().Add(Str(s["theme"]));
				JsonObject cage = Cages(pl)[0].AsObject();
				cage["current_theme"] = Str(s["theme"]);
				cage["parrots"] = new JsonArray(s["parrots"].AsArray().Select(f => (JsonNode)NewFish(Species(Str(f["parrot_id"])), Str(f["name"]), (int)Num(f["gender"]), "adult")).ToArray());
				cage["items"] = new JsonArray(s["items"].AsArray().Select(i => (JsonNode)NewItem(ItemDef(Str(i)), Str(cage["user_cage_id"]), null)).ToArray());
			}
			foreach (JsonNode c in world["clans"].AsArray())
				foreach (JsonNode m in c["chat"].AsArray()) Chat(Clan(Str(c["id"])), Player(Str(m["sender_user_id"])), Str(m["type"]), Str(m["message"]));
		}
	}
}
