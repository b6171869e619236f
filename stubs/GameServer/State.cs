// Game server stand-in: the account state and how the routes change it (no cost checks, no game rules).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public partial class Server
    {
        static readonly string[] QuestCategories = { "standard_quest", "daily_quest", "village_quest", "seasonal_quest" };

        int NewId() { return nextId++; }

        void Seed()
        {
            foreach (JToken p in StartState["players"])
            {
                Account a = NewAccount(null);
                a.Username = (string)p["username"];
                a["lvl"] = (int)p["level"];
                a["soft"] = (int)p["soft"];
                a["xp"] = (int)p["xp"];
            }
            foreach (JToken g in StartState["guilds"])
            {
                Guild guild = NewGuild((string)g["name"], Accounts.Values.First(a => a.Username == (string)g["founder"]));
                foreach (JToken m in g["members"])
                {
                    Account member = Accounts.Values.First(a => a.Username == (string)m);
                    member.GuildId = guild.Id;
                    member.GuildStatus = "active";
                }
            }
        }

        public Account NewAccount(string uuid)
        {
            Account a = new Account();
            a.Id = NewId();
            a.Token = Guid.NewGuid().ToString("N");
            a.Uuid = uuid;
            a.Username = "Player" + a.Id;
            Accounts[a.Id] = a;
            ResetAccount(a);
            return a;
        }

        /// <summary>Gives the account the starting inventory, village and quests again.</summary>
        public void ResetAccount(Account a)
        {
            a.Inventory = StartState["inventory"].ToObject<Dictionary<string, int>>();
            a.Buildings.Clear();
            a.Processes.Clear();
            a.Quests.Clear();
            a.QuestCursor.Clear();
            a.AchievementStages.Clear();
            a.AutomatedProcess = null;
            a.AutomatedUnlock = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            a.DailyIndex = -1;
            a.DailyDay = DateTime.MinValue;
            a.Lottery.Clear();
            foreach (JToken b in StartState["buildings"])
            {
                Building building = new Building { id = NewId(), asset_id = (string)b["asset_id"], grid_pos_x = (int)b["grid_pos_x"], grid_pos_z = (int)b["grid_pos_z"] };
                a.Buildings.Add(building);
                StartIdle(a, building);
            }
            foreach (string cat in QuestCategories)
                foreach (JToken t in QuestData[cat])
                    if (Eligible(a, t)) a.Quests.Add(NewQuest(a, cat, (JObject)t));
        }

        /// <summary>A quest tied to a building (placed_asset_id) is handed out only while the account has that building.</summary>
        static bool Eligible(Account a, JToken template)
        {
            string building = (string)template["placed_asset_id"];
            return string.IsNullOrEmpty(building) || a.Buildings.Any(b => b.asset_id == building);
        }

        Guild NewGuild(string name, Account founder)
        {
            Guild g = new Guild { Id = NewId(), Name = name, CreatedAt = Now, FounderId = founder.Id };
            g.Quest = NewQuest(founder, "neighbourhood_quest", (JObject)QuestData["neighbourhood_quest"][0]);
            Guilds[g.Id] = g;
            founder.GuildId = g.Id;
            founder.GuildStatus = "active";
            founder.IsAdmin = true;
            return g;
        }

        #region balancing lookups

        public JObject BuildingData(string assetId)
        {
            JObject b = (JObject)Balancing["buildings"]["all_buildings"][assetId];
            if (b == null) throw new Refused("unknown_asset");
            return b;
        }

        public JObject GoodData(string assetId)
        {
            JObject g = (JObject)Balancing["all_events_and_goods"][assetId];
            if (g == null) throw new Refused("unknown_asset");
            return g;
        }

        static JObject Action(JObject building, int level, string action)
        {
            JToken a = building["levels"][level.ToString()];
            return a == null ? null : (JObject)a["actions"][action];
        }

        static JToken Reqs(JObject building, int level, string action, string type)
        {
            JObject a = Action(building, level, action);
            return a == null || a["req"] == null ? null : a["req"][type];
        }

        float Global(string key, string field = "min") { return (float)Balancing["global"][key][field]; }

        int Seconds(Account a, int seconds) { return a.FastMode ? seconds / 10 : seconds; }

        /// <summary>Hard price of a boost for the remaining seconds, as the client computes it.</summary>
        public int BoostCost(int seconds)
        {
            int hard = (int)Math.Ceiling(Math.Pow(Math.Max(0, seconds) / 60f, Global("hard_cost_per_min")));
            return Math.Min(Math.Max(hard, (int)Global("hard_cost_range")), (int)Global("hard_cost_range", "max"));
        }

        int HardCost(JObject good)
        {
            int hard = BoostCost((int)good["time"]);
            foreach (JToken ingredient in good["actions"]["GIVE"] ?? new JArray())
            {
                if (hard > (int)Global("hard_cost_range", "max")) return (int)Global("hard_cost_range", "max");
                JObject g = (JObject)Balancing["all_events_and_goods"][(string)ingredient["r"]];
                if (g != null) hard += HardCost(g) * (int)ingredient["a"];
            }
            return hard;
        }

        int RecursiveTime(JObject good)
        {
            int t = (int)good["time"];
            foreach (JToken ingredient in good["actions"]["GIVE"] ?? new JArray())
            {
                JObject g = (JObject)Balancing["goods"][(string)ingredient["r"]];
                if (g != null) t += (int)ingredient["a"] * RecursiveTime(g);
            }
            return t;
        }

        string Loca(string category, string key)
        {
            JToken t = Localisation[category] == null ? null : Localisation[category][key];
            return t == null ? key : (string)t;
        }

        #endregion

        #region inventory

        public void Add(Account a, string key, int amount)
        {
            a[key] = a[key] + amount;
            if (key == "xp") LevelUp(a);
        }

        void Earn(Account a, JToken reqs, bool currencies = true)
        {
            foreach (JToken r in reqs ?? new JArray())
                if (currencies || !IsCurrency((string)r["r"]))
                    Add(a, (string)r["r"], (int)r["a"]);
        }

        void Pay(Account a, JToken reqs)
        {
            foreach (JToken r in reqs ?? new JArray())
                Add(a, (string)r["r"], -(int)r["a"]);
        }

        static bool IsCurrency(string key) { return key == "soft" || key == "hard" || key == "xp"; }

        /// <summary>Raises lvl while xp reaches the current level's xp_sum, crediting the new level's items and tokens.</summary>
        void LevelUp(Account a)
        {
            JObject levels = (JObject)Balancing["levels"];
            JToken cur;
            while ((cur = levels[a["lvl"].ToString()]) != null && a["xp"] >= (int)cur["xp_sum"] && levels[(a["lvl"] + 1).ToString()] != null)
            {
                a["lvl"] = a["lvl"] + 1;
                JToken earn = levels[a["lvl"].ToString()]["earn"];
                Earn(a, earn["item"]);
                Earn(a, earn["token"]);
            }
        }

        #endregion

        #region buildings and processes

        public Building FindBuilding(Account a, int id)
        {
            Building b = a.Buildings.FirstOrDefault(x => x.id == id);
            if (b == null) throw new Refused("not_found");
            return b;
        }

        Process AddProcess(Account a, Building b, string assetId, int seconds, DateTime start)
        {
            Process p = new Process { id = NewId(), placed_object_id = b.id, slot_id = 1, asset_id = assetId, production_ending_at = start.AddSeconds(Seconds(a, seconds)) };
            a.Processes.Add(p);
            return p;
        }

        void StartIdle(Account a, Building b)
        {
            JObject idle = Action(BuildingData(b.asset_id), b.upgrade_level, "idle");
            if (idle != null && !b.is_constructing && !a.Processes.Any(p => p.placed_object_id == b.id && p.asset_id == "idle"))
                AddProcess(a, b, "idle", (int)idle["time"], Now);
        }

        static bool IsConstruction(Process p) { return p.asset_id == "constructing" || p.asset_id == "upgrading"; }

        /// <summary>Ends a construction or upgrade: raises the level on upgrade and credits the level's build EARN.</summary>
        void FinishConstruction(Account a, Building b)
        {
            Process p = a.Processes.FirstOrDefault(x => x.placed_object_id == b.id && IsConstruction(x));
            if (p != null)
            {
                a.Processes.Remove(p);
                if (p.asset_id == "upgrading") b.upgrade_level++;
            }
            b.is_constructing = false;
            Earn(a, Reqs(BuildingData(b.asset_id), b.upgrade_level, "build", "EARN"));
            StartIdle(a, b);
        }

        /// <summary>Removes a finished production and credits its EARN plus one of its own asset, as a collectable does.</summary>
        void CollectProcess(Account owner, Account collector, Building b, Process p)
        {
            owner.Processes.Remove(p);
            JToken earn = p.asset_id == "idle" ? Reqs(BuildingData(b.asset_id), b.upgrade_level, "idle", "EARN") : GoodData(p.asset_id)["actions"]["EARN"];
            bool own = owner == collector;
            Earn(collector, earn, own);
            Add(collector, p.asset_id, 1);
            if (p.asset_id == "idle") StartIdle(owner, b);
        }

        #endregion

        #region quests and achievements

        JObject NewQuest(Account a, string cat, JObject t)
        {
            JObject q = new JObject();
            q["id"] = NewId();
            q["key"] = t["key"];
            q["status"] = "fresh";
            q["title"] = Loca(cat, (string)t["key"]);
            q["description"] = Loca(cat, (string)t["key"] + "_description");
            q["info"] = t["info"] ?? "";
            q["category"] = cat;
            q["current_stage"] = 1;
            q["placed_asset_id"] = t["placed_asset_id"] ?? "";
            q["is_repeatable"] = t["is_repeatable"] ?? false;
            q["ending_at"] = t["hours"] == null ? "" : Time(Now.AddHours((int)t["hours"]));
            JObject actions = (JObject)(t["steps"] == null ? t["actions"] : t["steps"][0]["actions"]).DeepClone();
            actions["IS"] = new JArray(actions["GIVE"].Select(g => Requirement((string)g["r"], 0)));
            q["actions"] = actions;
            return q;
        }

        static JObject Requirement(string reference, int amount)
        {
            JObject r = new JObject();
            r["r"] = reference;
            r["a"] = amount;
            return r;
        }

        /// <summary>The account's quests and its guild's quest, found by id.</summary>
        JObject FindQuest(Account a, int id)
        {
            JObject q = a.Quests.FirstOrDefault(x => (int)x["id"] == id);
            Guild g;
            if (q == null && a.GuildStatus == "active" && Guilds.TryGetValue(a.GuildId, out g) && (int)g.Quest["id"] == id) q = g.Quest;
            if (q == null) throw new Refused("not_found");
            return q;
        }

        /// <summary>Replaces a finished quest of a category with the next one from the data, in turn.</summary>
        void NextQuest(Account a, string cat)
        {
            JArray templates = (JArray)QuestData[cat];
            int cursor;
            a.QuestCursor.TryGetValue(cat, out cursor);
            cursor++;
            a.QuestCursor[cat] = cursor;
            JObject t = (JObject)templates[cursor % templates.Count];
            if (Eligible(a, t)) a.Quests.Add(NewQuest(a, cat, t));
        }

        static bool Done(JObject q)
        {
            JArray give = (JArray)q["actions"]["GIVE"], have = (JArray)q["actions"]["IS"];
            return give.All(g => have.Any(i => (string)i["r"] == (string)g["r"] && (int)i["a"] >= (int)g["a"]));
        }

        /// <summary>Counts inventory toward hand-in quests and marks them completed; expired seasonal quests fail.</summary>
        void RefreshQuests(Request r, Account a)
        {
            foreach (JObject q in a.Quests)
            {
                string cat = (string)q["category"], status = (string)q["status"];
                if (cat == "seasonal_quest")
                {
                    if (status != "failed" && DateTime.Parse((string)q["ending_at"]).ToUniversalTime() < Now)
                    {
                        q["status"] = "failed";
                        r.ChangedQuests.Add(q);
                    }
                    continue;
                }
                foreach (JObject i in q["actions"]["IS"]) i["a"] = a[(string)i["r"]];
                if (status != "completed" && Done(q))
                {
                    q["status"] = "completed";
                    r.ChangedQuests.Add(q);
                }
            }
        }

        JObject AchievementData(Account a, JObject ach, int stage, int index)
        {
            JArray stages = (JArray)ach["stages"];
            JObject s = (JObject)stages[Math.Min(index, stages.Count - 1)];
            string reference = (string)ach["ref"];
            JObject actions = new JObject();
            actions["IS"] = new JArray(Requirement(reference, a[reference]));
            actions["HAVE"] = new JArray(Requirement(reference, (int)s["HAVE"]));
            if (s["EARN"] != null) actions["EARN"] = s["EARN"].DeepClone();
            JObject d = new JObject();
            d["id"] = Achievements.IndexOf(ach) + 1;
            d["key"] = ach["key"];
            d["stage"] = stage;
            d["actions"] = actions;
            return d;
        }

        /// <summary>The quest and achievement changes a gamestate POST brings: completed stages are credited here.</summary>
        JObject Changes(Request r)
        {
            Account a = r.Acc;
            RefreshQuests(r, a);
            JArray reached = new JArray();
            foreach (JObject ach in Achievements)
            {
                string key = (string)ach["key"];
                int stage;
                a.AchievementStages.TryGetValue(key, out stage);
                JArray stages = (JArray)ach["stages"];
                if (stage < stages.Count && a[(string)ach["ref"]] >= (int)stages[stage]["HAVE"])
                {
                    a.AchievementStages[key] = stage + 1;
                    Earn(a, stages[stage]["EARN"]);
                    Add(a, "achievement_count", 1);
                    reached.Add(AchievementData(a, ach, stage + 1, stage));
                }
            }
            if (r.ChangedQuests.Count == 0 && reached.Count == 0) return null;
            JObject changes = new JObject();
            if (r.ChangedQuests.Count > 0)
            {
                JObject list = new JObject();
                foreach (JObject q in r.ChangedQuests.Distinct())
                {
                    string cat = (string)q["category"];
                    if (list[cat] == null) list[cat] = new JArray();
                    ((JArray)list[cat]).Add(q);
                }
                changes["quest_list"] = list;
            }
            if (reached.Count > 0) changes["achievement_list"] = reached;
            return changes;
        }

        #endregion

        #region players and guilds

        public JObject PlayerInfo(Account a)
        {
            JObject p = new JObject();
            p["avatar_url"] = a.AvatarUrl;
            p["id"] = a.Id;
            p["level"] = a["lvl"];
            p["username"] = a.Username;
            p["gift_pickups_left"] = a.GiftPickupsLeft;
            p["guild_status"] = a.GuildStatus;
            p["status"] = a.GuildStatus;
            p["is_admin"] = a.IsAdmin;
            return p;
        }

        public JObject GuildInfo(Guild g)
        {
            Account founder;
            List<Account> members = Accounts.Values.Where(a => a.GuildId == g.Id && a.GuildStatus != "none").ToList();
            JObject d = new JObject();
            d["id"] = g.Id;
            d["name"] = g.Name;
            d["level"] = g.Level;
            d["created_at"] = Time(g.CreatedAt);
            d["xp"] = g.Xp;
            d["founder"] = Accounts.TryGetValue(g.FounderId, out founder) ? PlayerInfo(founder) : null;
            d["member_count"] = members.Count(a => a.GuildStatus == "active");
            d["members_counter"] = g.Capacity;
            d["member_list"] = new JArray(members.Select(PlayerInfo));
            return d;
        }

        Guild OwnGuild(Account a)
        {
            Guild g;
            if (a.GuildStatus == "none" || !Guilds.TryGetValue(a.GuildId, out g)) throw new Refused("not_in_guild");
            return g;
        }

        static void LeaveGuild(Account a)
        {
            a.GuildId = 0;
            a.GuildStatus = "none";
            a.IsAdmin = false;
        }

        #endregion
    }
}
