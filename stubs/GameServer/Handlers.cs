// Stand-in for the game's server: the command handlers, each answering from the players' state and the request in the shape the client code reads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public partial class Server
	{
		// ---- account and start-up ----

		JsonObject CheckUser(string key, string value)
		{
			JsonObject pl = value == "" ? null : Players().FirstOrDefault(p => Str(p[key]) == value);
			return pl == null ? new JsonObject { ["status"] = 0 } : new JsonObject { ["status"] = 1, ["user_id"] = Str(pl["id"]) };
		}

		/// <summary>An unknown or "-1" user_id makes a new player (with that id when one is given).</summary>
		JsonObject GetUserInfo(Req r)
		{
			JsonObject pl = r.Me;
			if (pl == null)
			{
				string id = r["user_id"] == "" || r["user_id"] == "-1" ? NextId() : r["user_id"];
				pl = NewPlayer(id, Str(Config["new_player"]["name"]) + " " + id);
			}
			if (r["armando"] != "") pl["device"] = r["armando"];
			JsonObject clan = Clan(Str(pl["clan_id"]));
			JsonObject config = Config["client"].DeepClone().AsObject();
			config["elixirs"] = Content["elixirs"].DeepClone();
			return new JsonObject
			{
				["user_id"] = Str(pl["id"]), ["first_name"] = Str(pl["name"]), ["last_name"] = "", ["level"] = Num(pl["level"]), ["coin"] = Num(pl["coin"]),
				["feather"] = Num(pl["feather"]), ["experience"] = Num(pl["experience"]), ["fb_id"] = Str(pl["fb_id"]), ["app_rate_state"] = Num(pl["app_rate_state"]),
				["server_time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), ["cur_cage"] = 0,
				["cages"] = new JsonArray(Cages(pl).Select(c => (JsonNode)CageOut(c.AsObject())).ToArray()),
				["themes"] = new JsonArray(pl["themes"].AsArray().Select(t => (JsonNode)new JsonObject { ["id"] = Str(t), ["spine"] = Num(ItemDef(Str(t))?["spine"]) }).ToArray()),
				["neighbors"] = new JsonArray(pl["neighbors"].AsArray().Select(n => Player(Str(n))).Where(f => f != null).Append(pl).Select(f => (JsonNode)Friend(f)).ToArray()),
				["gifts"] = GiftsOut(pl), ["has_gift_box"] = GiftBox(pl, false) != null ? 1 : 0, ["elixirs"] = pl["elixirs"].DeepClone(), ["claimed_goals"] = pl["claimed_goals"].DeepClone(),
				["clan"] = clan == null ? null : ClanOut(clan), ["clan_role"] = Str(pl["clan_role"]), ["clan_levels"] = Config["clan_levels"].DeepClone(),
				["inventory_birds_limit"] = Num(Config["inventory_birds_limit"]), ["inventory_items_limit"] = Num(Config["inventory_items_limit"]),
				["offers"] = new JsonArray(pl["offers"].AsArray().Select(o => (JsonNode)OfferOut(o.AsObject())).ToArray()),
				["unlocked_goods"] = pl["unlocked"].DeepClone(), ["config"] = config
			};
		}

		JsonObject OfferOut(JsonObject userOffer)
		{
			JsonObject o = Content["offers"].AsArray().First(x => Str(x["offer_id"]) == Str(userOffer["offer_id"])).DeepClone().AsObject();
			o["user_offer_id"] = Str(userOffer["user_offer_id"]);
			o["end_date"] = Num(userOffer["end_date"]);
			o["remaining_seconds"] = Math.Max(0, Num(userOffer["end_date"]) - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()) / 1000;
			return o;
		}

		JsonObject SetOfferEnd(Req r)
		{
			JsonNode offer = r.Me["offers"].AsArray().FirstOrDefault(o => Str(o["user_offer_id"]) == r["user_offer_id"]);
			if (offer == null) return Error("no such offer");
			offer["end_date"] = Now();
			return Ok();
		}

		/// <summary>1 when the transaction was seen before (nothing to grant), else records it and answers 0.</summary>
		int Purchase(Req r, string txn, string sku)
		{
			JsonArray purchases = State["purchases"].AsArray();
			if (purchases.Any(p => Str(p["txn"]) == txn)) return 1;
			purchases.Add(new JsonObject { ["txn"] = txn, ["sku"] = sku, ["user_id"] = Str(r.Me["id"]) });
			return 0;
		}

		/// <summary>Another player already tied to this account: offer to restore it; else tie it to this one.</summary>
		JsonObject Connect(Req r, string key, string socialId)
		{
			JsonObject other = socialId == "" ? null : Others(r.Me).FirstOrDefault(p => Str(p[key]) == socialId);
			if (other != null) return new JsonObject { ["status"] = "replace", ["restoringUserId"] = Str(other["id"]), ["restoringUserLvl"] = Num(other["level"]) };
			r.Me[key] = socialId;
			return new JsonObject { ["status"] = "add" };
		}

		JsonObject MapSocial(Req r)
		{
			string key = r["connect_param"] == "gplus" ? "google_id" : "fb_id";
			foreach (JsonObject p in Others(r.Me).Where(p => Str(p[key]) == r["google_plus_or_fb_id"])) p[key] = "";
			r.Me[key] = r["google_plus_or_fb_id"];
			return new JsonObject { ["status"] = "done" };
		}

		JsonObject RenameUser(Req r)
		{
			string name = r["update_name"].Trim();
			if (name == "" || Others(r.Me).Any(p => Str(p["name"]).Equals(name, StringComparison.OrdinalIgnoreCase)))
				return new JsonObject { ["status"] = "taken", ["name"] = Str(r.Me["name"]) };
			r.Me["name"] = name;
			return Ok(("name", name));
		}

		// ---- resources ----

		JsonObject BirdRes(string specie) => new JsonObject
		{
			["specie"] = specie,
			["images"] = new JsonArray(new[] { "skeleton.json", "skeleton.atlas.txt", "skeleton.png", "shop.json", "pack", specie + ".png" }.Select(n => (JsonNode)("birds/" + specie + "/" + n)).ToArray())
		};
		static JsonObject ItemRes(string pack) => new JsonObject { ["name"] = pack, ["images"] = new JsonArray("items/" + pack + "/pack", "items/" + pack + "/" + pack + ".png") };
		JsonObject BackRes(string theme)
		{
			bool spine = Num(ItemDef(theme)?["spine"]) == 1;
			string dir = "backgrounds/" + theme + "/";
			return new JsonObject
			{
				["name"] = theme, ["spine"] = spine ? 1 : 0,
				["images"] = spine ? new JsonArray(dir + "skeleton.json", dir + "skeleton.atlas.txt", dir + "skeleton.png") : new JsonArray(dir + theme + ".png")
			};
		}

		/// <summary>What the client downloads to show these fish, items and theme.</summary>
		JsonObject Res(IEnumerable<JsonNode> fish, IEnumerable<JsonNode> items, string theme)
		{
			JsonObject o = new JsonObject
			{
				["url"] = ResUrl,
				["birds"] = new JsonArray(fish.Select(f => Str(f["specie"])).Distinct().Select(s => (JsonNode)BirdRes(s)).ToArray()),
				// Every species' layout: the client fetches them at start only (LoadingScene), not on a tank switch or a visit.
				["birds_xmls"] = new JsonArray(Content["species"].AsArray().Select(s => (JsonNode)("birds_xmls/" + Str(s["parrot_id"]) + ".xml")).ToArray()),
				["items_xmls"] = "items/items_data.xml",
				["items"] = new JsonArray(items.Select(i => Str(i["pack_id"])).Distinct().Select(p => (JsonNode)ItemRes(p)).ToArray())
			};
			if (theme != null) o["back"] = BackRes(theme);
			return o;
		}

		/// <summary>The tank shown: the player's own (sync_user_cage_id) or, with cage_owner_id, another player's.</summary>
		JsonObject ShownCage(Req r, out JsonObject owner)
		{
			// A tank id names one tank of one player; without one, the owner's first tank.
			owner = Players().FirstOrDefault(p => Cage(p, r["sync_user_cage_id"]) != null) ?? Player(r["cage_owner_id"]) ?? r.Me;
			return Cage(owner, r["sync_user_cage_id"]) ?? Cages(owner)[0].AsObject();
		}

		JsonObject GetResources(Req r)
		{
			JsonObject cage = ShownCage(r, out _);
			return Res(cage["parrots"].AsArray(), cage["items"].AsArray(), Str(cage["current_theme"]));
		}

		JsonObject GetInventory(Req r) => new JsonObject
		{
			["parrots"] = r.Me["inventory_parrots"].DeepClone(), ["items"] = r.Me["inventory_items"].DeepClone(),
			["resources"] = Res(r.Me["inventory_parrots"].AsArray(), r.Me["inventory_items"].AsArray(), null)
		};

		/// <summary>The tank's CageData keys, plus "cages": all the owner's tanks.</summary>
		JsonObject GetCageInfo(Req r)
		{
			JsonObject o = CageOut(ShownCage(r, out JsonObject owner));
			o["cages"] = new JsonArray(Cages(owner).Select(c => (JsonNode)CageOut(c.AsObject())).ToArray());
			return o;
		}

		JsonObject GetBreedLog(Req r)
		{
			JsonArray log = r.Me["breed_log"].AsArray();
			return Ok(("cross_breed_log", log.DeepClone()), ("resources", Res(log, new JsonNode[0], null)));
		}

		// ---- shop and tanks ----

		JsonObject BuyParrot(Req r)
		{
			JsonObject sp = Species(r["parrot_id"]);
			if (sp == null) return Error("no such fish");
			// The only inventory buy is a special offer's reward creature: it comes with the offer, unpaid, once. The client
			// sends it beside set_offer_end_date, which may be answered first.
			JsonNode offer = r["inventory"] != "1" ? null : r.Me["offers"].AsArray().FirstOrDefault(o => o["creature_given"] == null && Str(OfferOut(o.AsObject())["creature_id"]) == r["parrot_id"]);
			if (offer != null) offer["creature_given"] = true;
			JsonObject paid = offer != null ? Give(r.Me, 0, 0) : Pay(r.Me, sp);
			if (paid == null) return Error("not enough money");
			JsonObject f = NewFish(sp, r["name"], (int)r.Num("gender"), r["stage"] == "" ? "adult" : r["stage"]);
			(r["inventory"] == "1" ? r.Me["inventory_parrots"] : CurCage(r)["parrots"]).AsArray().Add(f);
			return Ok(("parrot", f.DeepClone()), ("resources", new JsonObject { ["url"] = ResUrl, ["bird"] = BirdRes(Str(sp["specie"])) }), ("events", paid));
		}

		JsonObject BuyItem(Req r)
		{
			JsonObject def = ItemDef(r["item_id"]);
			if (def == null) return Error("no such item");
			JsonObject paid = r["free"] == "1" ? Give(r.Me, 0, 0) : Pay(r.Me, def);
			if (paid == null) return Error("not enough money");
			JsonObject cage = CurCage(r), it = NewItem(def, Str(cage["user_cage_id"]), r["position"]);
			cage["items"].AsArray().Add(it);
			return Ok(("item", it.DeepClone()), ("resources", new JsonObject { ["url"] = ResUrl, ["item"] = ItemRes(Str(def["pack_id"])) }), ("events", paid));
		}

		JsonObject BuyTheme(Req r)
		{
			JsonObject def = ItemDef(r["item_id"]);
			if (def == null) return Error("no such theme");
			JsonArray themes = r.Me["themes"].AsArray();
			JsonObject paid = r["free"] == "1" || themes.Any(t => Str(t) == r["item_id"]) ? Give(r.Me, 0, 0) : Pay(r.Me, def);
			if (paid == null) return Error("not enough money");
			if (themes.All(t => Str(t) != r["item_id"])) themes.Add(r["item_id"]);
			return Ok(("events", paid));
		}

		JsonObject SetTheme(Req r)
		{
			JsonObject def = ItemDef(r["theme_id"]);
			JsonArray themes = r.Me["themes"].AsArray();
			if (def == null) return Error("no such theme");
			if (themes.All(t => Str(t) != r["theme_id"]))
			{
				if (Num(def["price"]) + Num(def["buy_price_feather"]) > 0) return Error("theme not owned");
				themes.Add(r["theme_id"]);
			}
			CurCage(r)["current_theme"] = r["theme_id"];
			return Ok(("background_resources", new JsonObject { ["url"] = ResUrl, ["back"] = BackRes(r["theme_id"]) }));
		}

		/// <summary>The fish or item leaves the player. Its sell price (in the reply) reaches the coins through the client:
		/// ActionManager adds it and sends it with the next sync_cage (sending_money).</summary>
		JsonObject Sell(Req r, string kind, string id)
		{
			var (list, obj) = Find(r.Me, kind, id);
			if (obj == null) return Error("not found");
			list.Remove(obj);
			return Ok(("sell_price_coins", Num(obj["sell_price_coins"])));
		}

		JsonObject AddCage(Req r)
		{
			JsonArray prices = Config["client"]["cages"].AsArray();
			JsonNode cfg = prices[(int)Math.Min(r.Num("cage_index"), prices.Count - 1)];
			bool feather = Str(cfg["type"]) == "feather";
			JsonObject paid = Pay(r.Me, new JsonObject { ["price"] = feather ? 0 : Num(cfg["price"]), ["buy_price_feather"] = feather ? Num(cfg["price"]) : 0 });
			if (paid == null) return Error("not enough money");
			JsonObject cage = NewCage(r.Me, Str(Config["new_player"]["theme"]));
			Cages(r.Me).Add(cage);
			return Ok(("user_cage", CageOut(cage)), ("events", paid));
		}

		/// <summary>The two tanks swap their places (cage_order; the client sends the first tank and the one to put first).</summary>
		JsonObject ChangeCageOrder(Req r)
		{
			JsonObject a = Cage(r.Me, r["old_first_cage_id"]), b = Cage(r.Me, r["new_first_cage_id"]);
			if (a == null || b == null) return Error("no such tank");
			string order = Str(a["cage_order"]);
			a["cage_order"] = Str(b["cage_order"]);
			b["cage_order"] = order;
			List<JsonNode> sorted = Cages(r.Me).OrderBy(c => Num(c["cage_order"])).ToList();
			Cages(r.Me).Clear();
			foreach (JsonNode c in sorted) Cages(r.Me).Add(c);
			// The gift box stands in the first tank: it moves along.
			JsonNode box = a["items"].AsArray().FirstOrDefault(i => Str(i["item_id"]) == "419");
			if (box == null) return Ok();
			a["items"].AsArray().Remove(box);
			box["user_cage_id"] = Str(b["user_cage_id"]);
			b["items"].AsArray().Add(box);
			return Ok(("gift_box", box.DeepClone()));
		}

		JsonObject Move(Req r, string kind, string id, JsonObject toCage)
		{
			var (list, obj) = Find(r.Me, kind, id);
			if (obj == null || toCage == null) return Error("not found");
			list.Remove(obj);
			if (kind == "items") obj["user_cage_id"] = Str(toCage["user_cage_id"]);
			toCage[kind].AsArray().Add(obj);
			return Ok();
		}

		/// <summary>flag_value 1 puts the fish ("creature") or item into the inventory, 0 takes it out into inventory_cage_id.</summary>
		JsonObject InventoryFlag(Req r)
		{
			string kind = r["type"] == "creature" ? "parrots" : "items";
			var (list, obj) = Find(r.Me, kind, r["id"]);
			if (obj == null) return Error("not found");
			list.Remove(obj);
			if (r["flag_value"] == "1") r.Me["inventory_" + kind].AsArray().Add(obj);
			else
			{
				JsonObject cage = Cage(r.Me, r["inventory_cage_id"]) ?? CurCage(r);
				if (kind == "items") obj["user_cage_id"] = Str(cage["user_cage_id"]);
				cage[kind].AsArray().Add(obj);
			}
			JsonObject res = new JsonObject { ["url"] = ResUrl };
			if (kind == "parrots") res["bird"] = BirdRes(Str(obj["specie"]));
			else res["item"] = ItemRes(Str(obj["pack_id"]));
			return Ok(("resources", res));
		}

		/// <summary>Sets a tank's key: the player's own tank, or (anyOwner: cleaning, opening the chest) a visited one.</summary>
		JsonObject SetCage(Req r, string key, JsonNode value, bool anyOwner = false)
		{
			JsonObject cage = anyOwner ? Players().Select(p => Cage(p, r["user_cage_id"])).FirstOrDefault(c => c != null) : Cage(r.Me, r["user_cage_id"]);
			if (cage == null) return Error("no such tank");
			cage[key] = value;
			return Ok();
		}

		static JsonObject Rename(JsonObject obj, string name)
		{
			if (obj == null) return Error("not found");
			obj["name"] = name;
			return Ok();
		}

		JsonObject SetItemsPosition(Req r)
		{
			foreach (JsonNode p in JsonNode.Parse(r["json"]).AsArray())
			{
				JsonObject it = Find(r.Me, "items", Str(p["user_item_id"])).obj;
				if (it != null) it["position"] = Str(p["position"]);
			}
			return Ok();
		}

		/// <summary>The magic box's pearl is taken: its production starts over.</summary>
		JsonObject ClaimPearl(Req r)
		{
			JsonObject it = Find(r.Me, "items", r["user_item_id"]).obj;
			if (it == null) return Error("not found");
			it["claimed_at"] = Now();
			return Ok();
		}

		/// <summary>The client's deltas (money, experience, feathers), feeders' fullness (the sender's or the visited tank's), fish state, opened gifts and claimed goals.</summary>
		JsonObject SyncCage(Req r)
		{
			JsonObject me = r.Me;
			me["coin"] = Num(me["coin"]) + r.Num("sending_money");
			me["feather"] = Num(me["feather"]) + r.Num("sending_feather");
			me["experience"] = Num(me["experience"]) + r.Num("sending_exp");
			JsonArray levels = Config["client"]["leveling"].AsArray();
			int level = 1;
			while (level < levels.Count - 1 && Num(me["experience"]) >= Num(levels[level])) level++;
			me["level"] = level;
			// A visitor refills the feeders of the tank named (sync_user_cage_id, cage_owner_id): they are its owner's.
			ShownCage(r, out JsonObject owner);
			foreach (JsonNode i in ParseList(r["items"]))
			{
				JsonObject it = Find(me, "items", Str(i["user_item_id"])).obj ?? Find(owner, "items", Str(i["user_item_id"])).obj;
				if (it != null) it["fullness"] = Num(i["value"]);
			}
			foreach (JsonNode p in ParseList(r["parrots"]))
			{
				JsonObject f = Find(me, "parrots", Str(p["user_parrot_id"])).obj;
				if (f == null) continue;
				f["happiness"] = p["happiness"]?.DeepClone() ?? f["happiness"]?.DeepClone();
				f["hunger"] = Num(p["hunger"]);
				f["can_breed"] = Num(p["can_breed"]);
				if (Str(p["stage"]) != "" && Str(p["stage"]) != Str(f["stage"])) { f["stage"] = Str(p["stage"]); f["stage_at"] = Now(); }
			}
			// expired_gifts: the gifts whose wait is over; they stay in the box until opened or sold.
			JsonArray claimed = me["claimed_goals"].AsArray();
			List<JsonNode> goals = ParseList(r["claimed_goals"]);
			foreach (JsonNode g in goals) if (claimed.All(c => Num(c) != Num(g))) claimed.Add(Num(g));
			return Ok(("claimed_goals", goals.Count > 0 ? 1 : 0));
		}

		static List<JsonNode> ParseList(string json) => json == "" ? new List<JsonNode>() : JsonNode.Parse(json).AsArray().ToList();

		/// <summary>An egg of the parents' species in the tank shown, its colours and egg type by the roulette's breed_type
		/// (BreedManager.BREED_TYPE_*, as EggTypesDialog tells them): 1 one parent's colours (egg 1); 2, 3 each colour from
		/// one parent (egg 2); 4 each colour mixed from both (egg 3); 6 colours unrelated to the parents (egg 3); 5, an elixir's:
		/// mixed, the first colour the elixir's hue, glowing (the "1" after the colour code). The elixir used is spent,
		/// the tank gains breed_exp (and cage_level). The coins are the client's (BreedLabDialog, sent by sync_cage).</summary>
		JsonObject Breed(Req r)
		{
			JsonObject mother = Find(r.Me, "parrots", r["mother_id"]).obj, father = Find(r.Me, "parrots", r["father_id"]).obj;
			if (mother == null || father == null) return Error("parents not found");
			JsonArray mc = mother["properties"]["colours"].AsArray(), fc = father["properties"]["colours"].AsArray();
			long type = r.Num("breed_type");
			JsonNode elixir = Content["elixirs"].AsArray().FirstOrDefault(e => Num(e["id"]) == r.Num("elixir_id"));
			bool fatherOnly = random.Next(2) == 1;
			string Colour(string m, string f, int i)
			{
				if (type == 1) return fatherOnly ? f : m;
				if (type == 2 || type == 3) return random.Next(2) == 1 ? f : m;
				if (type == 6) return random.Next(0x1000000).ToString("X6") + "FF";
				return type == 5 && i == 0 && elixir != null ? Hue(Num(elixir["hue"])) + "1" : Mix(m, f);
			}
			JsonArray colours = new JsonArray(mc.Select((c, i) => (JsonNode)Colour(Str(c), i < fc.Count ? Str(fc[i]) : Str(c), i)).ToArray());
			JsonObject egg = NewFish(Species(Str(mother["parrot_id"])), r["name"], (int)r.Num("gender"), "egg", colours), cage = CurCage(r);
			egg["properties"]["egg_type"] = type == 1 ? 1 : type <= 3 ? 2 : 3;
			cage["parrots"].AsArray().Add(egg);
			cage["exp"] = Num(cage["exp"]) + r.Num("breed_exp");
			if (r["cage_level"] != "") cage["level"] = r.Num("cage_level");
			if (r.Num("elixir_id") > 0) AddElixir(r.Me, r.Num("elixir_id"), -1);
			JsonObject entry = new JsonObject
			{
				["parrot_id_mother"] = Str(mother["user_parrot_id"]), ["parrot_id_father"] = Str(father["user_parrot_id"]), ["parrot_id"] = Str(egg["parrot_id"]),
				["user_parrot_id"] = Str(egg["user_parrot_id"]), ["user_cage_id"] = Str(cage["user_cage_id"]), ["name"] = Str(egg["name"]), ["elixir_id"] = r.Num("elixir_id"),
				["mother_properties"] = mother["properties"].DeepClone(), ["father_properties"] = father["properties"].DeepClone(), ["properties"] = egg["properties"].DeepClone(),
				["specie"] = Str(egg["specie"]), ["father_name"] = Str(father["name"]), ["mother_name"] = Str(mother["name"])
			};
			if (elixir != null) entry["elixir_data"] = elixir.DeepClone();
			r.Me["breed_log"].AsArray().Add(entry);
			return Ok(("parrot", egg.DeepClone()), ("resources", new JsonObject { ["url"] = ResUrl, ["bird"] = BirdRes(Str(egg["specie"])) }));
		}

		/// <summary>The colour code (RRGGBBAA) halfway between two (their glow mark left off).</summary>
		static string Mix(string a, string b) =>
			string.Concat(Enumerable.Range(0, 4).Select(k => ((Convert.ToInt32(a.Substring(k * 2, 2), 16) + Convert.ToInt32(b.Substring(k * 2, 2), 16)) / 2).ToString("X2")));

		/// <summary>A hue (degrees) at full saturation and brightness, as a colour code (Util.GetElixirColor's colour).</summary>
		static string Hue(long degrees)
		{
			double h = (degrees % 360 + 360) % 360 / 60.0, x = 1 - Math.Abs(h % 2 - 1);
			double[] rgb = h < 1 ? new[] { 1, x, 0 } : h < 2 ? new[] { x, 1, 0 } : h < 3 ? new[] { 0, 1, x } : h < 4 ? new[] { 0, x, 1 } : h < 5 ? new[] { x, 0, 1 } : new[] { 1, 0, x };
			return string.Concat(rgb.Select(c => ((int)Math.Round(c * 255)).ToString("X2"))) + "FF";
		}

		/// <summary>elixir_id "[1,2]" and count "[1,3]" are added; used_elixirs {"id": count} are taken away.</summary>
		JsonObject UpdateElixirs(Req r)
		{
			// Both are JSON lists, as used_elixirs is an object: a list left open is refused.
			var ids = JsonNode.Parse(r["elixir_id"]).AsArray().Select(Num).ToList();
			var counts = JsonNode.Parse(r["count"]).AsArray().Select(Num).ToList();
			for (int i = 0; i < ids.Count && i < counts.Count; i++) AddElixir(r.Me, ids[i], counts[i]);
			if (r["used_elixirs"] != "")
				foreach (var kv in JsonNode.Parse(r["used_elixirs"]).AsObject()) AddElixir(r.Me, long.Parse(kv.Key), -Num(kv.Value));
			return Ok(("elixirs", r.Me["elixirs"].DeepClone()));
		}

		static void AddElixir(JsonObject pl, long id, long n)
		{
			JsonArray mine = pl["elixirs"].AsArray();
			JsonNode e = mine.FirstOrDefault(x => Num(x["id"]) == id);
			if (e == null) mine.Add(e = new JsonObject { ["id"] = id, ["count"] = 0 });
			e["count"] = Math.Max(0, Num(e["count"]) + n);
		}

		// ---- neighbours and gifts ----

		JsonObject Friend(JsonObject pl) => new JsonObject
		{
			["user_id"] = Str(pl["id"]), ["name"] = Str(pl["name"]), ["level"] = Num(pl["level"]), ["experience"] = Num(pl["experience"]),
			["fb_id"] = Str(pl["fb_id"]), ["clan_id"] = Str(pl["clan_id"])
		};

		JsonObject AddNeighbor(Req r)
		{
			JsonObject other = Player(r["neighbor_id"]);
			if (other == null || other == r.Me) return Error("no such player");
			JsonArray mine = r.Me["neighbors"].AsArray();
			if (mine.All(n => Str(n) != r["neighbor_id"])) mine.Add(r["neighbor_id"]);
			return Ok(("neighbor", Friend(other)));
		}

		/// <summary>The gift box (item 419) in the player's first tank, made when create is set and there is none.</summary>
		JsonObject GiftBox(JsonObject pl, bool create)
		{
			JsonArray items = Cages(pl)[0]["items"].AsArray();
			JsonObject box = items.FirstOrDefault(i => Str(i["item_id"]) == "419")?.AsObject();
			if (box == null && create) items.Add(box = NewItem(ItemDef("419"), Str(Cages(pl)[0]["user_cage_id"]), null));
			return box;
		}

		/// <summary>GiftData keys; expire_time: seconds left before the gift opens for free (gift_lifetime_seconds after it was put; earlier costs seastars).</summary>
		JsonArray GiftsOut(JsonObject pl)
		{
			return new JsonArray(pl["gifts"].AsArray().Select(g =>
			{
				JsonObject o = g.DeepClone().AsObject();
				o["expire_time"] = SecondsLeft(g);
				return (JsonNode)o;
			}).ToArray());
		}

		long SecondsLeft(JsonNode gift) =>
			Math.Max(0, Num(gift["sent_at"]) + Num(Config["gift_lifetime_seconds"]) * 1000 - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()) / 1000;

		static bool IsFish(string goodType) => goodType == "bird" || goodType == "creature";

		/// <summary>The good (type item|bird|coin|feather|elixir; a fish or item named by referenced_item_id leaves the sender, the fish
		/// kept as it is) goes into the receiver's gift box.</summary>
		JsonObject AddGift(Req r)
		{
			JsonObject to = Player(r["receiver_id"]);
			if (to == null) return Error("no such player");
			var (list, obj) = Find(r.Me, IsFish(r["good_type"]) ? "parrots" : "items", r["referenced_item_id"]);
			list?.Remove(obj);
			JsonObject gift = new JsonObject
			{
				["id"] = long.Parse(NextId()), ["user_item_id"] = Num(GiftBox(to, true)["user_item_id"]), ["type"] = r["good_type"], ["good_id"] = r.Num("good_id"),
				["sender_id"] = Str(r.Me["id"]), ["sender_name"] = Str(r.Me["name"]), ["message"] = r["message"], ["sent_at"] = Now()
			};
			if (obj != null && IsFish(r["good_type"])) gift["parrot"] = obj;
			to["gifts"].AsArray().Add(gift);
			return Ok();
		}

		JsonObject Gift(Req r) => r.Me["gifts"].AsArray().FirstOrDefault(x => Str(x["id"]) == r["gift_id"])?.AsObject();

		/// <summary>Coins, feathers or an elixir are given as they are; a fish or item is sold for its price. claim_early=1 pays a feather for each 5 minutes left.</summary>
		JsonObject SellGift(Req r)
		{
			JsonObject g = Gift(r);
			if (g == null) return Error("no such gift");
			long early = r["claim_early"] == "1" ? SecondsLeft(g) / 300 : 0;
			if (Num(r.Me["feather"]) < early) return Error("not enough feathers");
			r.Me["gifts"].AsArray().Remove(g);
			string type = Str(g["type"]), good = Str(g["good_id"]);
			long coins = type == "coin" ? Num(good) : type == "feather" || type == "elixir" ? 0 : Num((IsFish(type) ? Species(good) : ItemDef(good))?["sell_price_coins"]);
			if (type == "elixir") AddElixir(r.Me, Num(good), 1);
			return Ok(("sell_price_coins", coins), ("events", Give(r.Me, coins, (type == "feather" ? Num(good) : 0) - early)));
		}

		/// <summary>The gift's good is given: a fish (the one sent, else a new one of the species) or item into the tank shown (or the inventory), a theme, or as SellGift.</summary>
		JsonObject OpenGift(Req r)
		{
			JsonObject g = Gift(r);
			if (g == null) return Error("no such gift");
			string type = Str(g["type"]), good = Str(g["good_id"]);
			JsonObject def = ItemDef(good), res = new JsonObject { ["url"] = ResUrl };
			if (!IsFish(type) && (type != "item" || def == null)) return SellGift(r);
			r.Me["gifts"].AsArray().Remove(g);
			JsonObject paid = Give(r.Me, 0, -Math.Min(Num(r.Me["feather"]), r.Num("instant_claim_feather")));
			if (IsFish(type))
			{
				JsonObject sp = Species(good), f = g["parrot"]?.DeepClone().AsObject() ?? NewFish(sp, Str(sp["title"]), random.Next(2), "adult");
				(r["inventory"] == "1" ? r.Me["inventory_parrots"] : CurCage(r)["parrots"]).AsArray().Add(f);
				res["bird"] = BirdRes(Str(sp["specie"]));
				return Ok(("parrot", f.DeepClone()), ("resources", res), ("events", paid));
			}
			if (Str(def["category"]) == "background")
			{
				if (r.Me["themes"].AsArray().All(t => Str(t) != good)) r.Me["themes"].AsArray().Add(good);
				return Ok(("events", paid));
			}
			JsonObject cage = CurCage(r), it = NewItem(def, Str(cage["user_cage_id"]), r["position"]);
			(r["inventory"] == "1" ? r.Me["inventory_items"] : cage["items"]).AsArray().Add(it);
			res["item"] = ItemRes(Str(def["pack_id"]));
			return Ok(("item", it.DeepClone()), ("resources", res), ("events", paid));
		}

		/// <summary>A locked good opened early for feathers (config unlock_feather by good type).</summary>
		JsonObject UnlockGood(Req r)
		{
			string type = r["good_type"];
			long price = Num(Config["client"][type.Contains("theme") ? "theme_unlock_feather" : type.Contains("item") ? "item_unlock_feather" : "fish_unlock_feather"]);
			if (Num(r.Me["feather"]) < price) return Error("not enough feathers");
			long id = long.Parse(NextId());
			r.Me["unlocked"].AsArray().Add(new JsonObject { ["unlock_id"] = id, ["good_id"] = r["good_id"], ["good_type"] = r["good_type"] });
			return Ok(("unlock_id", id), ("events", Give(r.Me, 0, -price)));
		}

		// ---- clans, chat and inbox ----

		IEnumerable<JsonObject> Clans() => State["clans"].AsObject().Select(kv => kv.Value.AsObject());
		JsonObject Clan(string id) => id == "" ? null : State["clans"][id] as JsonObject;
		IEnumerable<JsonObject> Members(JsonObject clan) => Players().Where(p => Str(p["clan_id"]) == Str(clan["id"]));

		/// <summary>The ClanData keys; members and the owner come from the players' clan_id and clan_role.</summary>
		JsonObject ClanOut(JsonObject c)
		{
			long exp = Num(c["exp"]);
			return new JsonObject
			{
				["id"] = Num(c["id"]), ["name"] = Str(c["name"]), ["icon"] = Str(c["icon"]), ["description"] = Str(c["description"]),
				["clan_type_id"] = Num(c["clan_type_id"]), ["required_rating"] = Num(c["required_rating"]), ["exp"] = exp,
				["level"] = Config["clan_levels"].AsArray().Where(l => Num(l["min_exp"]) <= exp).Select(l => Num(l["level"])).DefaultIfEmpty(1).Max(),
				["owner_id"] = Num(Members(c).FirstOrDefault(m => Str(m["clan_role"]) == "owner")?["id"]),
				["members"] = new JsonArray(Members(c).OrderByDescending(m => Num(m["level"])).Select(m => (JsonNode)new JsonObject
				{
					["user_id"] = Str(m["id"]), ["name"] = Str(m["name"]), ["level"] = Num(m["level"]), ["rating"] = Num(m["level"]), ["role"] = Str(m["clan_role"])
				}).ToArray()),
				["banned_users"] = c["banned_users"].DeepClone()
			};
		}

		JsonObject Chat(JsonObject clan, JsonObject from, string type, string message, JsonObject target = null, JsonNode extra = null)
		{
			JsonObject m = new JsonObject
			{
				["message_id"] = NextId(), ["timestamp"] = Seconds(Now()), ["type"] = type, ["sender_user_id"] = Str(from["id"]), ["sender_name"] = Str(from["name"]),
				["role"] = Str(from["clan_role"]), ["message"] = message, ["target_user_id"] = Str(target?["id"]), ["target_name"] = Str(target?["name"]), ["extra_object"] = extra
			};
			clan["chat"].AsArray().Add(m);
			return m;
		}

		/// <summary>Chat stamps are seconds (as the client's server_time), with the milliseconds as decimals so they still order.</summary>
		static string Seconds(long ms) => (ms / 1000.0).ToString("0.000", System.Globalization.CultureInfo.InvariantCulture);
		static double Dbl(string s) => double.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double d) ? d : 0;

		JsonArray ChatSince(JsonObject clan, string timestamp) =>
			clan == null ? new JsonArray() : Copy(clan["chat"].AsArray().Where(m => Dbl(Str(m["timestamp"])) > Dbl(timestamp)));

		JsonObject AddClan(Req r)
		{
			if (Clan(Str(r.Me["clan_id"])) != null) Leave(r.Me);
			string id = NextId();
			JsonObject clan = new JsonObject
			{
				["id"] = id, ["name"] = r["name"], ["icon"] = r["icon"], ["description"] = r["description"], ["clan_type_id"] = r.Num("clan_type_id"),
				["required_rating"] = r.Num("required_rating"), ["exp"] = 0, ["banned_users"] = new JsonArray(), ["chat"] = new JsonArray()
			};
			State["clans"][id] = clan;
			r.Me["clan_id"] = id;
			r.Me["clan_role"] = "owner";
			return Ok(("clan", ClanOut(clan)));
		}

		/// <summary>The clan of an owner or co-owner who asks, else null.</summary>
		JsonObject LeadClan(Req r)
		{
			JsonObject clan = Clan(r["clan_id"]);
			return clan != null && Str(r.Me["clan_id"]) == r["clan_id"] && (Str(r.Me["clan_role"]) == "owner" || Str(r.Me["clan_role"]) == "co_owner") ? clan : null;
		}

		JsonObject EditClan(Req r)
		{
			JsonObject clan = LeadClan(r);
			if (clan == null) return Error("not allowed");
			clan["icon"] = r["icon"];
			clan["description"] = r["description"];
			clan["clan_type_id"] = r.Num("clan_type_id");
			clan["required_rating"] = r.Num("required_rating");
			return Ok(("clan", ClanOut(clan)));
		}

		JsonObject AddClanExp(Req r)
		{
			JsonObject clan = Clan(r["clan_id"]);
			if (clan == null) return Error("no_clan");
			clan["exp"] = Num(clan["exp"]) + r.Num("club_exp");
			return Ok(("clan", ClanOut(clan)));
		}

		JsonObject JoinClan(Req r)
		{
			JsonObject clan = Clan(r["clan_id"]);
			if (clan == null) return new JsonObject { ["status"] = "no_clan" };
			if (clan["banned_users"].AsArray().Any(b => Str(b) == Str(r.Me["id"]))) return new JsonObject { ["status"] = "banned_user" };
			if (Members(clan).Count() >= Num(Config["max_members_in_clan"])) return new JsonObject { ["status"] = "full_clan" };
			if (Num(r.Me["level"]) < Num(clan["required_rating"])) return new JsonObject { ["status"] = "low_rating", ["required_rating"] = Num(clan["required_rating"]).ToString() };
			if (Str(r.Me["clan_id"]) == Str(clan["id"])) return Ok(("clan", ClanOut(clan)), ("messages", clan["chat"].DeepClone()));
			if (Clan(Str(r.Me["clan_id"])) != null) Leave(r.Me);
			r.Me["clan_id"] = Str(clan["id"]);
			r.Me["clan_role"] = "member";
			Chat(clan, r.Me, "join", "");
			return Ok(("clan", ClanOut(clan)), ("messages", clan["chat"].DeepClone()));
		}

		/// <summary>The player leaves; an owner hands the clan to the highest member, an empty clan is gone.</summary>
		void Leave(JsonObject pl)
		{
			JsonObject clan = Clan(Str(pl["clan_id"]));
			bool owner = Str(pl["clan_role"]) == "owner";
			Chat(clan, pl, "leave", "");
			pl["clan_id"] = "";
			pl["clan_role"] = "";
			JsonObject heir = Members(clan).OrderByDescending(m => Str(m["clan_role"]) == "co_owner").ThenByDescending(m => Num(m["level"])).FirstOrDefault();
			if (heir == null) State["clans"].AsObject().Remove(Str(clan["id"]));
			else if (owner) heir["clan_role"] = "owner";
		}

		JsonObject LeaveClan(Req r)
		{
			if (Clan(Str(r.Me["clan_id"])) == null) return new JsonObject { ["status"] = "no_clan" };
			Leave(r.Me);
			return Ok();
		}

		/// <summary>role: member, co_owner, owner (the asker steps down to co_owner), kick or ban.</summary>
		JsonObject SetRole(Req r)
		{
			JsonObject clan = LeadClan(r), target = Player(r["choosen_user_id"]);
			if (clan == null || target == null || Str(target["clan_id"]) != Str(clan["id"])) return Error("not allowed");
			string role = r["role"];
			Chat(clan, r.Me, r["message_type"] == "" ? role : r["message_type"], "", target);
			if (role == "kick" || role == "ban")
			{
				target["clan_id"] = "";
				target["clan_role"] = "";
				if (role == "ban") clan["banned_users"].AsArray().Add(Str(target["id"]));
			}
			else
			{
				if (role == "owner") r.Me["clan_role"] = "co_owner";
				target["clan_role"] = role;
			}
			return Ok(("clan", ClanOut(clan)), ("messages", ChatSince(clan, r["last_timestamp"])));
		}

		JsonObject SendChat(Req r)
		{
			JsonObject clan = Clan(r["clan_id"]);
			if (clan == null || Str(r.Me["clan_id"]) != r["clan_id"]) return new JsonObject { ["status"] = "no_clan" };
			JsonNode extra = null;
			try { extra = r["extra"] == "" ? null : JsonNode.Parse(r["extra"]) as JsonObject; } catch (Exception) { }
			Chat(clan, r.Me, r["message_type"], r["message"], null, extra);
			return Ok(("messages", ChatSince(clan, r["last_timestamp"])));
		}

		JsonObject SendInbox(Req r)
		{
			JsonObject to = Player(r["receiver_id"]);
			if (to == null) return Error("no such player");
			to["messages"].AsArray().Add(new JsonObject
			{
				["id"] = NextId(), ["sender_id"] = Str(r.Me["id"]), ["sender_name"] = r["sender_name"], ["type"] = r["type"],
				["extra"] = r["extra"], ["actions"] = r["actions"], ["date_sent"] = Now()
			});
			return Ok();
		}
	}
}
