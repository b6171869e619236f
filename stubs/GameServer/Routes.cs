// Game server stand-in: the route table, one handler per route the game calls under /api/.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        static JObject Obj(string key, JToken value)
        {
            JObject o = new JObject();
            o[key] = value;
            return o;
        }

        static JToken Json(object o) { return JToken.FromObject(o); }

        static int Page(Request r) { int p; return int.TryParse(r["page"], out p) ? p : 0; }

        static JArray Paged(IEnumerable<JObject> items, Request r) { return new JArray(items.Skip(Page(r) * 10).Take(10)); }

        JObject UserConfig(Request r, Account a)
        {
            r.Acc = a;
            JObject d = new JObject();
            d["auth_token"] = a.Token;
            d["email"] = a.Email;
            d["account_id"] = a.Id;
            d["fast_mode"] = a.FastMode;
            d["push_enabled"] = a.PushEnabled;
            return d;
        }

        JObject Leaderboard(Request r, string key)
        {
            List<Account> sorted = Accounts.Values.OrderByDescending(a => a[key]).ThenBy(a => a.Id).ToList();
            return Obj("user_list", Paged(sorted.Select((a, i) =>
            {
                JObject e = new JObject();
                e["id"] = a.Id;
                e["username"] = a.Username;
                e["amount"] = a[key];
                e["rank"] = i + 1;
                return e;
            }), r));
        }

        static string LeaderboardKey(string kind) { return kind == "soft_currency" ? "soft" : kind == "achievement" ? "achievement_count" : kind; }

        JObject Processes(Account a, Building b) { return Obj(b.id.ToString(), Json(a.Processes.Where(p => p.placed_object_id == b.id))); }

        JObject AutomatedProcess(Account a)
        {
            Process p = a.AutomatedProcess;
            JObject d = new JObject();
            d["id"] = p.id;
            d["asset_id"] = p.asset_id;
            d["placed_object_id"] = p.placed_object_id;
            d["ending_at"] = Time(p.production_ending_at);
            return d;
        }

        void CollectAutomated(Request r, bool boost)
        {
            Account a = r.Acc;
            if (a.AutomatedProcess == null || a.AutomatedProcess.id != r.Int("id")) throw new Refused("not_found");
            if (boost) Add(a, "hard", -BoostCost((int)(a.AutomatedProcess.production_ending_at - Now).TotalSeconds));
            Earn(a, GoodData(a.AutomatedProcess.asset_id)["actions"]["EARN"]);
            Add(a, a.AutomatedProcess.asset_id, 1);
            a.AutomatedProcess = null;
        }

        /// <summary>Collects what has ended on a building; a boost first ends the construction or the head of the queue.</summary>
        void Collect(Request r, bool boost)
        {
            Account owner = r.Target, a = r.Acc;
            Building b = FindBuilding(owner, r.Int("building_id"));
            DateTime limit = Now.AddSeconds(2);
            Process construction = owner.Processes.FirstOrDefault(p => p.placed_object_id == b.id && IsConstruction(p));
            if (b.is_constructing)
            {
                if (boost && construction != null) Add(a, "hard", -BoostCost((int)(construction.production_ending_at - Now).TotalSeconds));
                if (boost || construction == null || construction.production_ending_at <= limit) FinishConstruction(owner, b);
                return;
            }
            List<Process> queue = owner.Processes.Where(p => p.placed_object_id == b.id).OrderBy(p => p.production_ending_at).ToList();
            if (boost && queue.Count > 0)
            {
                TimeSpan saved = queue[0].production_ending_at - Now;
                Add(a, "hard", -BoostCost((int)saved.TotalSeconds));
                foreach (Process p in queue.Where(p => p.asset_id != "idle")) p.production_ending_at -= saved;
                queue[0].production_ending_at = Now;
            }
            foreach (Process p in queue.Where(p => p.production_ending_at <= limit))
            {
                if (owner != a)
                {
                    if (a.GiftPickupsLeft <= 0) break;
                    a.GiftPickupsLeft--;
                }
                CollectProcess(owner, a, b, p);
            }
        }

        Dictionary<string, Func<Request, JToken>> Routes()
        {
            return new Dictionary<string, Func<Request, JToken>>
            {
                // start-up
                { "serverstatus", r => Obj("api_version", Obj("min", ApiVersionMin)) },
                // a language the server does not hold gets en_GB's texts
                { "localisation/*", r => Obj("localisation", Localisations.ContainsKey(r.Args[0]) ? Localisations[r.Args[0]] : Localisation) },
                { "balancing/all", r => Balancing },
                { "cdn/assets/platform/*", r => new JArray(new JObject { ["url"] = "cdn/bundles/main", ["version"] = 1, ["hash"] = "" }) },
                { "cdn/bundles/*", r => new JObject() },

                // accounts
                { "accounts/create", r =>
                    {
                        string uuid = r["user[uuid]"];
                        Account a = uuid == null ? null : Accounts.Values.FirstOrDefault(x => x.Uuid == uuid);
                        if (a == null) a = NewAccount(uuid);
                        if (r["user[locale]"] != null) a.Locale = r["user[locale]"];
                        return UserConfig(r, a);
                    } },
                { "accounts/login", r => UserConfig(r, r.Acc) },
                // Refused logins and claims are answered as the client reads them: status false with
                // the errors, in a successful HTTP reply.
                { "accounts/login/email", r =>
                    {
                        Account a = Accounts.Values.FirstOrDefault(x => x.Email != null && x.Email == r.Str("email") && x.Password == r.Str("password"));
                        if (a == null) throw new Refused("invalid_credentials", 200);
                        return UserConfig(r, a);
                    } },
                { "accounts/claim/email", r =>
                    {
                        string email = r.Str("email");
                        if (Accounts.Values.Any(x => x != r.Acc && x.Email == email)) throw new Refused("email_taken", 200);
                        r.Acc.Email = email;
                        r.Acc.Password = r.Str("password");
                        return UserConfig(r, r.Acc);
                    } },
                { "accounts/login/facebook", r =>
                    {
                        string fb = r.Str("user_id");
                        Account a = Accounts.Values.FirstOrDefault(x => x.FacebookId == fb);
                        if (a == null)
                        {
                            a = NewAccount(null);
                            a.FacebookId = fb;
                        }
                        return UserConfig(r, a);
                    } },
                { "accounts/claim/facebook", r =>
                    {
                        string fb = r.Str("user_id");
                        if (Accounts.Values.Any(x => x != r.Acc && x.FacebookId == fb)) throw new Refused("facebook_taken", 200);
                        r.Acc.FacebookId = fb;
                        return UserConfig(r, r.Acc);
                    } },
                { "accounts/update", r =>
                    {
                        if (r["user[push_enabled]"] != null) r.Acc.PushEnabled = r["user[push_enabled]"] == "true";
                        if (r["user[locale]"] != null) r.Acc.Locale = r["user[locale]"];
                        return UserConfig(r, r.Acc);
                    } },
                { "accounts/push_register", r => { r.Acc.PushPlayerId = r["player_id"]; return null; } },
                { "accounts/delete", r => { Accounts.Remove(r.Acc.Id); return null; } },
                { "accounts/info/*", r =>
                    {
                        Account a;
                        if (!Accounts.TryGetValue(int.Parse(r.Args[0]), out a)) throw new Refused("not_found");
                        return Obj("user", PlayerInfo(a));
                    } },
                { "accounts/list", r => Obj("users", Paged(Accounts.Values.Where(a => a != r.Acc).Select(PlayerInfo), r)) },
                { "accounts/god", r => { Add(r.Acc, "soft", 100000); Add(r.Acc, "hard", 10000); return null; } },
                { "accounts/fast_mode", r => { r.Acc.FastMode = !r.Acc.FastMode; return UserConfig(r, r.Acc); } },
                { "accounts/reset", r => { ResetAccount(r.Acc); return null; } },

                // inventory and village
                { "gamestate/inventory", r =>
                    {
                        JObject inv = new JObject();
                        foreach (KeyValuePair<string, int> kv in r.Target.Inventory)
                        {
                            JToken asset = Balancing["asset_ids"][kv.Key];
                            JObject item = new JObject();
                            item["asset_id"] = kv.Key;
                            item["amount"] = kv.Value;
                            item["is_visible_ingame"] = asset != null && (bool)asset["visible_in_inventory"];
                            inv[kv.Key] = item;
                        }
                        r.Extra["lottery_costs"] = Lotteries["cost"];
                        return Obj("inventory", inv);
                    } },
                { "gamestate/buildings", r => Obj("placed_objects", Json(r.Target.Buildings)) },
                { "gamestate/buildings/*", r => Obj("placed_object", Json(FindBuilding(r.Target, int.Parse(r.Args[0])))) },
                { "gamestate/buildings/processes", r =>
                    {
                        JObject all = new JObject();
                        foreach (Building b in r.Target.Buildings) all[b.id.ToString()] = Json(r.Target.Processes.Where(p => p.placed_object_id == b.id));
                        return Obj("placed_processes", all);
                    } },
                { "gamestate/buildings/*/process", r => Processes(r.Target, FindBuilding(r.Target, int.Parse(r.Args[0]))) },
                { "gamestate/buildings/place", r =>
                    {
                        Account a = r.Acc;
                        JObject data = BuildingData(r.Str("placed_object[asset_id]"));
                        Building b = new Building { id = NewId(), asset_id = r.Str("placed_object[asset_id]"), grid_pos_x = r.Int("placed_object[grid_pos_x]"), grid_pos_z = r.Int("placed_object[grid_pos_z]"), is_constructing = true };
                        JObject build = Action(data, 1, "build");
                        if (build == null) throw new Refused("unknown_asset");
                        Pay(a, build["req"]["GIVE"]);
                        Add(a, b.asset_id, 1);
                        a.Buildings.Add(b);
                        AddProcess(a, b, "constructing", (int)build["time"], Now);
                        return Obj("building", Json(b));
                    } },
                { "gamestate/buildings/move", r =>
                    {
                        Building b = FindBuilding(r.Acc, r.Int("move_object[building_id]"));
                        b.grid_pos_x = r.Int("move_object[grid_pos_x]");
                        b.grid_pos_z = r.Int("move_object[grid_pos_z]");
                        return Obj("building", Json(b));
                    } },
                { "gamestate/buildings/deconstruct", r =>
                    {
                        Account a = r.Acc;
                        Building b = FindBuilding(a, r.Int("building_id"));
                        JObject data = BuildingData(b.asset_id);
                        Pay(a, Reqs(data, b.upgrade_level, "destroy", "GIVE"));
                        Earn(a, Reqs(data, b.upgrade_level, "destroy", "EARN"));
                        a.Buildings.Remove(b);
                        a.Processes.RemoveAll(p => p.placed_object_id == b.id);
                        return null;
                    } },
                { "gamestate/buildings/upgrade", r =>
                    {
                        Account a = r.Acc;
                        Building b = FindBuilding(a, r.Int("building_id"));
                        JObject build = Action(BuildingData(b.asset_id), b.upgrade_level + 1, "build");
                        if (build == null) throw new Refused("max_level");
                        Pay(a, build["req"]["GIVE"]);
                        Add(a, b.asset_id, 1);
                        b.is_constructing = true;
                        a.Processes.RemoveAll(p => p.placed_object_id == b.id && p.asset_id == "idle");
                        AddProcess(a, b, "upgrading", (int)build["time"], Now);
                        return Obj("building", Json(b));
                    } },
                { "gamestate/buildings/produce", r =>
                    {
                        Account a = r.Acc;
                        Building b = FindBuilding(a, r.Int("building_id"));
                        JObject good = GoodData(r.Str("asset_id"));
                        Pay(a, good["actions"]["GIVE"]);
                        DateTime start = a.Processes.Where(p => p.placed_object_id == b.id).Select(p => p.production_ending_at).Concat(new[] { Now }).Max();
                        Process added = AddProcess(a, b, (string)good["asset_id"], (int)good["time"], start);
                        int slot;
                        if (int.TryParse(r["slot_id"], out slot)) added.slot_id = slot;
                        return Obj("process", Json(added));
                    } },
                { "gamestate/buildings/collect", r => { Collect(r, false); return null; } },
                { "gamestate/buildings/boost", r => { Collect(r, true); return null; } },
                { "gamestate/buildings/auto_process", r => Obj("automated_processes", r.Acc.AutomatedProcess == null ? new JArray() : new JArray(AutomatedProcess(r.Acc))) },
                { "gamestate/buildings/auto_produce", r =>
                    {
                        Account a = r.Acc;
                        Building b = FindBuilding(a, r.Int("building_id"));
                        JObject good = GoodData(r.Str("asset_id"));
                        a.AutomatedProcess = new Process { id = NewId(), placed_object_id = b.id, slot_id = 1, asset_id = (string)good["asset_id"], production_ending_at = Now.AddSeconds(Seconds(a, RecursiveTime(good))) };
                        return Obj("automated_production_process", AutomatedProcess(a));
                    } },
                { "gamestate/buildings/auto_collect", r => { CollectAutomated(r, false); return null; } },
                { "gamestate/buildings/auto_boost", r => { CollectAutomated(r, true); return null; } },
                { "gamestate/salvage", r =>
                    {
                        Account a = r.Acc;
                        JObject good = GoodData(r.Str("asset_id"));
                        int amount = r.Int("amount");
                        Add(a, (string)good["asset_id"], -amount);
                        Add(a, "soft", amount * (int)Math.Ceiling(HardCost(good) * Global("hard_to_soft_multiplier") * Global("salvage_cost_multiplier")));
                        return null;
                    } },
                { "gamestate/collect_flowers", r => { Add(r.Acc, r.Str("asset_id"), 1); return null; } },
                { "gamestate/video", r =>
                    {
                        Add(r.Acc, "hard", (int)Global("ad_reward_hard"));
                        r.Acc.NextAdAt = Now + AdCooldown;
                        r.Extra["show_ads"] = false;
                        r.Extra["next_ad_at"] = Time(r.Acc.NextAdAt);
                        return null;
                    } },
                { "gamestate/daily_rewards", r =>
                    {
                        Account a = r.Acc;
                        JObject d = new JObject();
                        if (a.DailyDay == Now.Date)
                        {
                            d["rewards"] = new JArray();
                            d["current_reward_index"] = a.DailyIndex;
                            return d;
                        }
                        a.DailyIndex = a.DailyDay == Now.Date.AddDays(-1) ? (a.DailyIndex + 1) % DailyRewards.Count : 0;
                        a.DailyDay = Now.Date;
                        Earn(a, new JArray(DailyRewards[a.DailyIndex].DeepClone()));
                        d["rewards"] = DailyRewards.DeepClone();
                        d["current_reward_index"] = a.DailyIndex;
                        return d;
                    } },

                // quests and achievements
                { "gamestate/quests", r =>
                    {
                        Account a = r.Acc;
                        foreach (JObject q in a.Quests.Where(q => (string)q["category"] != "seasonal_quest" && (string)q["ending_at"] != "").ToList())
                        {
                            if (DateTime.Parse((string)q["ending_at"]).ToUniversalTime() >= Now) continue;
                            a.Quests.Remove(q);
                            NextQuest(a, (string)q["category"]);
                        }
                        foreach (string cat in new[] { "village_quest", "seasonal_quest" })
                        {
                            JToken t = QuestData[cat].FirstOrDefault(x => Eligible(a, x));
                            if (t != null && !a.Quests.Any(q => (string)q["category"] == cat)) a.Quests.Add(NewQuest(a, cat, (JObject)t));
                        }
                        RefreshQuests(r, a);
                        JObject list = new JObject();
                        foreach (string cat in QuestCategories) list[cat] = new JArray(a.Quests.Where(q => (string)q["category"] == cat));
                        Guild g;
                        list["neighbourhood_quest"] = a.GuildStatus == "active" && Guilds.TryGetValue(a.GuildId, out g) ? new JArray(g.Quest) : new JArray();
                        return Obj("quest_list", list);
                    } },
                { "gamestate/quests/start", r =>
                    {
                        JObject q = FindQuest(r.Acc, r.Int("quest[id]"));
                        if ((string)q["status"] == "fresh" || (string)q["status"] == "changed") q["status"] = "none";
                        return null;
                    } },
                { "gamestate/quests/complete", r =>
                    {
                        Account a = r.Acc;
                        JObject q = FindQuest(a, r.Int("quest[id]"));
                        string cat = (string)q["category"];
                        foreach (JToken g in q["actions"]["GIVE"])
                            if (Balancing["goods"][(string)g["r"]] != null) Add(a, (string)g["r"], -(int)g["a"]);
                        Earn(a, q["actions"]["EARN"]);
                        Earn(a, q["actions"]["INSTANT_EARN"]);
                        // a village or seasonal quest counts only when it repeats, as the client counts it
                        if ((cat != "village_quest" && cat != "seasonal_quest") || (bool)q["is_repeatable"]) Add(a, cat + "_count", 1);
                        if (cat == "neighbourhood_quest")
                        {
                            Guild g = OwnGuild(a);
                            g.Xp += q["actions"]["EARN"].Where(e => (string)e["r"] == "neighbourhood_xp").Sum(e => (int)e["a"]);
                            g.Quest = NewQuest(a, cat, (JObject)QuestData[cat][0]);
                        }
                        else if (!(bool)q["is_repeatable"])
                        {
                            a.Quests.Remove(q);
                            NextQuest(a, cat);
                        }
                        return null;
                    } },
                { "gamestate/quests/contribute", r =>
                    {
                        Account a = r.Acc;
                        JObject q = FindQuest(a, r.Int("quest[id]"));
                        string asset = r.Str("quest[asset_id]");
                        int amount = r.Int("quest[amount]");
                        Add(a, asset, -amount);
                        JObject have = q["actions"]["IS"].Cast<JObject>().FirstOrDefault(i => (string)i["r"] == asset);
                        if (have == null) ((JArray)q["actions"]["IS"]).Add(have = Requirement(asset, 0));
                        have["a"] = (int)have["a"] + amount;
                        r.ChangedQuests.Add(q);
                        if (!Done(q)) return null;
                        JArray steps = (JArray)(QuestData["seasonal_quest"].FirstOrDefault(t => (string)t["key"] == (string)q["key"]) ?? new JObject())["steps"];
                        int stage = (int)q["current_stage"];
                        if (steps != null && stage < steps.Count)
                        {
                            JObject actions = (JObject)steps[stage]["actions"].DeepClone();
                            actions["IS"] = new JArray(actions["GIVE"].Select(g => Requirement((string)g["r"], 0)));
                            q["actions"] = actions;
                            q["current_stage"] = stage + 1;
                            q["status"] = "changed";
                        }
                        else if (steps != null)
                        {
                            q["info"] = "endless";
                            q["current_stage"] = steps.Count + 1;
                            q["status"] = "changed";
                        }
                        else q["status"] = "completed";
                        return null;
                    } },
                { "gamestate/quests/seasonal/complete", r =>
                    {
                        Account a = r.Acc;
                        JObject q = a.Quests.FirstOrDefault(x => (string)x["category"] == "seasonal_quest");
                        if (q == null) throw new Refused("not_found");
                        JArray steps = (JArray)QuestData["seasonal_quest"].First(t => (string)t["key"] == (string)q["key"])["steps"];
                        for (int i = 0; i < Math.Min((int)q["current_stage"] - 1, steps.Count); i++) Earn(a, steps[i]["actions"]["EARN"]);
                        a.Quests.Remove(q);
                        NextQuest(a, "seasonal_quest");
                        return null;
                    } },
                { "gamestate/quests/seasonal/*", r =>
                    {
                        JObject q = r.Acc.Quests.FirstOrDefault(x => (string)x["key"] == r.Args[0]);
                        JToken template = QuestData["seasonal_quest"].FirstOrDefault(t => (string)t["key"] == r.Args[0]);
                        if (template == null) throw new Refused("not_found");
                        int stage = q == null ? 1 : (int)q["current_stage"];
                        JArray list = new JArray();
                        int i = 0;
                        foreach (JToken step in template["steps"])
                        {
                            i++;
                            JObject s = new JObject();
                            s["id"] = (q == null ? 0 : (int)q["id"]) * 100 + i;
                            s["key"] = step["key"];
                            s["status"] = i < stage ? "completed" : "none";
                            s["title"] = Loca("seasonal_quest", (string)template["key"]);
                            s["description"] = Loca("seasonal_quest", (string)template["key"] + "_description");
                            s["info"] = "contribute";
                            s["category"] = "seasonal_quest";
                            s["current_stage"] = i;
                            s["placed_asset_id"] = template["placed_asset_id"];
                            s["is_repeatable"] = false;
                            s["ending_at"] = q == null ? "" : q["ending_at"];
                            JObject actions = (JObject)step["actions"].DeepClone();
                            actions["IS"] = i == stage && q != null ? q["actions"]["IS"].DeepClone()
                                : new JArray(actions["GIVE"].Select(g => Requirement((string)g["r"], i < stage ? (int)g["a"] : 0)));
                            s["actions"] = actions;
                            list.Add(s);
                        }
                        return Obj("quest_list", list);
                    } },
                { "gamestate/achievements", r =>
                    {
                        Account a = r.Acc;
                        return Obj("achievement_list", new JArray(Achievements.Cast<JObject>().Select(ach =>
                        {
                            int stage;
                            a.AchievementStages.TryGetValue((string)ach["key"], out stage);
                            return AchievementData(a, ach, stage, stage);
                        })));
                    } },
                { "gamestate/lotteries", r =>
                    {
                        Account a = r.Acc;
                        Add(a, "hard", -(int)Lotteries["cost"]);
                        a.Lottery = Lotteries["prizes"].Select(p => Obj("actions", p.DeepClone())).OrderBy(p => Guid.NewGuid()).ToList();
                        a.LotteryDraws = 0;
                        r.Extra["lottery_costs"] = Lotteries["cost"];
                        return Obj("lotteries_list", new JArray(a.Lottery));
                    } },
                { "gamestate/lotteries/draw", r =>
                    {
                        Account a = r.Acc;
                        if (a.Lottery.Count == 0) throw new Refused("not_found");
                        JObject prize = a.Lottery[0];
                        if (a.LotteryDraws > 0) Pay(a, prize["actions"]["GIVE"]);
                        Earn(a, prize["actions"]["EARN"]);
                        a.Lottery.RemoveAt(0);
                        a.LotteryDraws++;
                        r.Extra["lottery_costs"] = Lotteries["cost"];
                        return Obj("lotteries_list", new JArray(a.Lottery));
                    } },

                // store
                { "store/get_ads_status", r =>
                    {
                        r.Extra["show_ads"] = Now >= r.Acc.NextAdAt;
                        r.Extra["next_ad_at"] = Time(r.Acc.NextAdAt < Now ? Now : r.Acc.NextAdAt);
                        return null;
                    } },
                { "store/purchase_hard", r =>
                    {
                        string reference = r.Str("reference");
                        JToken item = ((JObject)Balancing["shopitems"]).Properties().Select(c => c.Value[reference]).FirstOrDefault(i => i != null);
                        if (item == null) throw new Refused("unknown_product");
                        Earn(r.Acc, item["req"]["EARN"]);
                        return Obj("actions", Obj("EARN", item["req"]["EARN"].DeepClone()));
                    } },
                { "store/buy_soft", r =>
                    {
                        int hard = r.Int("amount_hard");
                        Add(r.Acc, "hard", -hard);
                        Add(r.Acc, "soft", (int)Math.Ceiling(hard * Global("hard_to_soft_multiplier")));
                        return null;
                    } },
                { "store/unlocks", r => Obj("unlocks", Obj("automated_production", Time(r.Acc.AutomatedUnlock))) },
                { "store/unlock_automated_production", r =>
                    {
                        Account a = r.Acc;
                        if (a.AutomatedUnlock.Year != 1970)
                            Add(a, "hard", -(int)Math.Ceiling(Global("automated_production_unlock_costs") * (1f + Global("automated_production_unlock_costs_multiplier") * a["lvl"])));
                        a.AutomatedUnlock = (a.AutomatedUnlock > Now ? a.AutomatedUnlock : Now).AddDays(1);
                        return Obj("unlocks", Obj("automated_production", Time(a.AutomatedUnlock)));
                    } },

                // social
                { "social/friends", r => Obj("friend_list", new JArray(Accounts.Values.Where(a => a != r.Acc).Select(PlayerInfo))) },
                { "social/leaderboards/ranks", r =>
                    {
                        JObject ranks = new JObject();
                        foreach (string kind in new[] { "soft_currency", "xp", "achievement" })
                            ranks[kind] = Accounts.Values.Count(a => a[LeaderboardKey(kind)] > r.Acc[LeaderboardKey(kind)]) + 1;
                        return Obj("ranks", ranks);
                    } },
                { "social/leaderboards/guilds", r => Obj("guild_list", Paged(Guilds.Values.OrderByDescending(g => g.Xp).ThenBy(g => g.Id).Select((g, i) =>
                    {
                        JObject d = GuildInfo(g);
                        d["rank"] = i + 1;
                        return d;
                    }), r)) },
                { "social/leaderboards/*", r => Leaderboard(r, LeaderboardKey(r.Args[0])) },
                { "social/leaderboards/*/friends", r => Leaderboard(r, LeaderboardKey(r.Args[0])) },
                { "social/guilds/own", r => Obj("guild", GuildInfo(OwnGuild(r.Acc))) },
                { "social/guilds/list", r => Obj("guilds", Paged(Guilds.Values.Select(GuildInfo), r)) },
                { "social/guilds/create", r =>
                    {
                        LeaveGuild(r.Acc);
                        return Obj("guild", GuildInfo(NewGuild(r.Str("name"), r.Acc)));
                    } },
                { "social/guilds/join", r =>
                    {
                        Guild g;
                        if (!Guilds.TryGetValue(r.Int("guild_id"), out g)) throw new Refused("not_found");
                        if (Accounts.Values.Count(a => a.GuildId == g.Id && a.GuildStatus == "active") >= g.Capacity) throw new Refused("guild_full");
                        LeaveGuild(r.Acc);
                        r.Acc.GuildId = g.Id;
                        r.Acc.GuildStatus = "active";
                        return Obj("guild", GuildInfo(g));
                    } },
                { "social/guilds/accept", r =>
                    {
                        Guild g = OwnGuild(r.Acc);
                        r.Acc.GuildStatus = "active";
                        return Obj("guild", GuildInfo(g));
                    } },
                { "social/guilds/leave", r => { LeaveGuild(r.Acc); return null; } },
                { "social/guilds/invite", r =>
                    {
                        Account a = Member(r, "none");
                        a.GuildId = OwnGuild(r.Acc).Id;
                        a.GuildStatus = "invited";
                        return null;
                    } },
                { "social/guilds/approve", r => { Member(r, "pending").GuildStatus = "active"; return null; } },
                { "social/guilds/appoint", r => { Member(r, "active").IsAdmin = true; return null; } },
                { "social/guilds/dismiss", r => { Member(r, "active").IsAdmin = false; return null; } },
                { "social/guilds/kick", r => { LeaveGuild(Member(r, null)); return null; } },
            };
        }

        /// <summary>The account named by user_id: for "none" any player outside a guild, else a member of the caller's guild (in the given status).</summary>
        Account Member(Request r, string status)
        {
            Account a;
            if (!Accounts.TryGetValue(r.Int("user_id"), out a)) throw new Refused("not_found");
            if (status == "none") return a;
            if (a.GuildId != OwnGuild(r.Acc).Id || (status != null && a.GuildStatus != status)) throw new Refused("not_in_guild");
            return a;
        }
    }
}
