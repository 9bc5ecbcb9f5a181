// Part of the stand-in for the game's server: piles and hands, the card actions, and the test endpoints.
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

public static partial class Api
{
    /// <summary>Card actions whose rules are not rebuilt: answered with success and recorded.</summary>
    static readonly string[] recorded =
    {
        "noJudge", "yzCard", "qt231", "qt233", "qt234", "skill", "multiCard", "recycle", "xy222", "xy224",
        "fy251", "yl261", "yl262", "jy271", "yj226", "zb228", "hh273", "yj227", "qy281", "lifeMinus",
        "my253", "fqDt",
    };

    static int HandIndex(PlayerVO p, string index) =>
        int.TryParse(index, out var i) && i >= 0 && i < p.cardList.Count ? i : throw new Oops("没有这张手牌");

    /// <summary>A hand card onto pile 2 (its top is [0]); the animation flies to toPlayer or pile 2.</summary>
    static object ToPile2(Req q, string index, string toPlayer)
    {
        var (r, p, a) = Seat(q);
        int i = HandIndex(p, index);
        if (string.IsNullOrEmpty(toPlayer)) toPlayer = null;
        if (toPlayer != null && !r.playerList.Any(x => x.userVO.wsid == toPlayer)) throw new Oops("目标玩家不在房间中");
        var card = p.cardList[i];
        p.cardList.RemoveAt(i);
        r.cardList2.Insert(0, card);
        G.ToRoom(r, "ANIM_MOVE_CARD", new { from = a.vo.wsid, to = toPlayer ?? "2", fromStatus = p.status, cardList = new[] { card } });
        G.Record(a, q.Path, q.Raw);
        return "ok";
    }

    public static void Cards(Dictionary<string, Func<Req, object>> h)
    {
        h["/card/playCard"] = q => ToPile2(q, q.S("index"), q.S("toPlayer"));
        h["/card/judge"] = q => ToPile2(q, q.S("index"), null);
        h["/card/removeCard"] = q => ToPile2(q, q.S("index"), null);
        h["/card/jzCard"] = q => ToPile2(q, q.S("index"), null); // the client drops the card from its hand too

        h["/card/getDrawCard"] = q =>
        {
            var (r, _, a) = Seat(q);
            if (r.cardList1.Count == 0) throw new Oops("牌堆已经没有牌了");
            return new { wsid = a.vo.wsid, cardVO = r.cardList1[0], index = 0 };
        };

        h["/card/drawCard"] = q =>
        {
            var (r, p, a) = Seat(q);
            int i = q.I("index");
            if (i < 0 || i >= r.cardList1.Count) throw new Oops("牌堆里没有这张牌");
            var card = r.cardList1[i];
            r.cardList1.RemoveAt(i);
            p.cardList.Add(card);
            G.ToRoom(r, "ANIM_MOVE_CARD", new { from = "1", to = a.vo.wsid, fromStatus = 0, cardList = new[] { card } });
            G.Send(a.vo.wsid, "ANIM_EDIT_CARD", new { type = "1", from = "1", indexList = new[] { p.cardList.Count - 1 }, cardList = new[] { card } });
            return "ok";
        };

        h["/card/changeOrder"] = q =>
        {
            var (_, p, _) = Seat(q);
            var order = (q.Need("newOrder")).Split(',').Select(s => int.TryParse(s, out var i) ? i : -1).ToList();
            if (order.Count != p.cardList.Count || !order.OrderBy(i => i).SequenceEqual(Enumerable.Range(0, order.Count)))
                throw new Oops("手牌顺序不对");
            p.cardList = order.Select(i => p.cardList[i]).ToList();
            return "ok";
        };

        h["/card/removeTX"] = q =>
        {
            var (r, p, a) = Seat(q);
            int i = p.cardList.FindIndex(c => c.code == "TX");
            if (i < 0) throw new Oops("手里没有通行卡");
            var card = p.cardList[i];
            p.cardList.RemoveAt(i);
            int at = Math.Clamp(q.I("group1Index"), 0, r.cardList1.Count);
            r.cardList1.Insert(at, card);
            G.ToRoom(r, "TXPOSITION", at + 1);
            G.Record(a, q.Path, q.Raw);
            return i;
        };

        foreach (var name in recorded)
            h["/card/" + name] = q =>
            {
                var (_, _, a) = Seat(q);
                G.Record(a, q.Path, q.Raw);
                return "ok";
            };
    }

    /// <summary>Sets the given fields of an object from JSON (names as the client's, any case).</summary>
    static void Merge(object target, JsonObject src, params string[] skip)
    {
        foreach (var (key, value) in src)
        {
            if (skip.Contains(key, StringComparer.OrdinalIgnoreCase)) continue;
            var f = target.GetType().GetField(key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)
                ?? throw new Oops("没有这个字段：" + key);
            f.SetValue(target, f.FieldType == typeof(JsonNode) ? value?.DeepClone() : value?.Deserialize(f.FieldType, G.J));
        }
    }

    /// <summary>A player of the room named by a wsid string, or by an object with userVO.wsid/email (or wsid/email).</summary>
    static PlayerVO Named(RoomObj r, JsonNode n)
    {
        if (n == null) return null;
        string key = n is JsonValue v ? v.ToString()
            : (string)(n["userVO"]?["wsid"] ?? n["userVO"]?["email"] ?? n["wsid"] ?? n["email"]);
        return r.playerList.FirstOrDefault(p => p.userVO.wsid == key || p.userVO.email == key)
            ?? throw new Oops("房间里没有这个玩家：" + key);
    }

    public static void Tests(Dictionary<string, Func<Req, object>> h)
    {
        // Any MsgInfo {type, data} (the body, or "msg" of {wsid, msg}) verbatim to one socket,
        // chosen by wsid, email, or roomNo (every human in the room).
        h["/test/push"] = q =>
        {
            var text = q.Body?["msg"]?.ToJsonString() ?? q.Raw;
            if (string.IsNullOrWhiteSpace(text)) throw new Oops("没有消息");
            var wsid = q.S("wsid") ?? G.Accounts.FirstOrDefault(a => a.vo.email == q.S("email"))?.vo.wsid;
            var targets = q.S("roomNo") is string no ? FindRoom(no).playerList.Where(p => !p.ai).Select(p => p.userVO.wsid).ToList()
                : new List<string> { wsid ?? throw new Oops("缺少参数：wsid") };
            int sent = targets.Count(w => G.SendRaw(w, text, "(test) " + text[..Math.Min(60, text.Length)]));
            if (sent == 0) throw new Oops("用户不在线");
            return sent;
        };

        // Sets the given fields of a room; playerList entries merge into the matching players,
        // curPlayer and owner name a player (wsid string or object). ROOM_OBJ follows.
        h["/test/room"] = q =>
        {
            var r = FindRoom(q.S("no") ?? q.S("roomNo"));
            var b = q.Body ?? throw new Oops("请求格式错误");
            Merge(r, b, "no", "roomNo", "playerList", "curPlayer", "owner");
            if (b["playerList"] is JsonArray list)
                foreach (var e in list.OfType<JsonObject>()) Merge(Named(r, e), e, "userVO", "wsid", "email");
            if (b.ContainsKey("curPlayer")) r.curPlayer = Named(r, b["curPlayer"]);
            if (b["owner"] != null)
            {
                var o = Named(r, b["owner"]);
                r.owner = o.userVO;
                foreach (var p in r.playerList) p.owner = p == o;
            }
            return r;
        };

        h["/test/state"] = q => new
        {
            rooms = G.Rooms,
            users = G.Accounts.Select(a => new
            {
                user = a.vo, online = G.Online(a), room = G.RoomOf(a.vo.email)?.no, a.unlocked, a.heartbeats,
            }),
            idle = G.Idle().Select(u => u.email),
            heartbeats = G.Heartbeats,
            actions = G.Actions,
            responses = G.Responses,
            version = G.VersionOverride ?? Environment.GetEnvironmentVariable("GAME_SERVER_VERSION"),
        };

        // Closes a user's socket (normally, or abort=1 to drop the connection).
        h["/test/close"] = q =>
        {
            var wsid = q.S("wsid") ?? G.Accounts.FirstOrDefault(a => a.vo.email == q.S("email"))?.vo.wsid;
            if (wsid == null || !G.Conns.TryGetValue(wsid, out var c)) throw new Oops("用户不在线");
            if (q.S("abort") == "1") c.Ctx.Abort();
            else c.Close();
            return "ok";
        };

        // Serves another version (v=0.1.14), or the one of version.json again (v empty).
        h["/test/version"] = q =>
        {
            var v = q.S("v");
            if (!string.IsNullOrWhiteSpace(v) && !v.Split('.').All(x => int.TryParse(x, out _)))
                throw new Oops("版本号格式应为 0.1.14");
            G.VersionOverride = string.IsNullOrWhiteSpace(v) ? null : v;
            return v ?? "";
        };
    }
}
