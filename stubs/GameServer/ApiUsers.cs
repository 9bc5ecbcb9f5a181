// Part of the stand-in for the game's server: accounts, dictionaries, version, stories and chat.
public static partial class Api
{
    static readonly string[] profileKeys = { "name", "declar", "skin", "avatar" };

    static Account ByWsid(string wsid) =>
        G.ByWsid.TryGetValue(wsid ?? "", out var a) ? a : throw new Oops("用户不存在");

    static object Chat(Account from, string message, string scope) => new
    {
        time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
        fromWsid = from.vo.wsid,
        fromName = from.vo.name,
        fromAvatar = from.vo.avatar,
        message,
        scope,
    };

    public static void Users(Dictionary<string, Func<Req, object>> h)
    {
        h["/user/login"] = q =>
        {
            var email = q.S("email");
            var a = G.Accounts.FirstOrDefault(x => x.vo.email == email);
            if (a == null || !string.Equals(a.password, q.S("password"), StringComparison.OrdinalIgnoreCase))
                throw new Oops("用户名或密码错误");
            a.vo.wsid = Guid.NewGuid().ToString("N"); // seats share a.vo, so they follow the new wsid
            G.ByWsid[a.vo.wsid] = a;
            return a.vo;
        };

        h["/user/register"] = q => throw new Oops("激活码无效");

        h["/user/skip"] = q =>
        {
            var a = q.User;
            a.vo.chapter = Math.Max(1, a.vo.chapter);
            return a.vo;
        };

        h["/user/changeUserInfo"] = q =>
        {
            var a = q.User;
            var key = profileKeys.FirstOrDefault(k => q.Body != null && q.Body.ContainsKey(k))
                ?? throw new Oops("没有要修改的信息");
            var value = q.S(key) ?? "";
            if (key == "name" && value.Trim().Length == 0) throw new Oops("昵称不能为空");
            if (key == "name") a.vo.name = value.Trim();
            if (key == "declar") a.vo.declar = value;
            if (key == "skin") a.vo.skin = value;
            if (key == "avatar") a.vo.avatar = value;
            return a.vo;
        };

        h["/user/getUser"] = q => ByWsid(q.S("wsid")).vo;

        h["/user/submitResponse"] = q =>
        {
            var a = q.User;
            G.Responses.Add(new { email = a.vo.email, response = q.S("response"), time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") });
            return "ok";
        };

        h["/user/getIdleUser"] = q => G.Idle();
        h["/user/getUserIdleCount"] = q => G.Idle().Count;

        h["/dict/getDictList"] = q =>
        {
            var type = q.S("type");
            return G.Dicts.Where(d => d.type == type).OrderBy(d => d.sort).ToList();
        };

        h["/version/getVersion"] = q =>
        {
            var v = G.Version;
            var over = G.VersionOverride ?? Environment.GetEnvironmentVariable("GAME_SERVER_VERSION");
            int[] n = string.IsNullOrWhiteSpace(over) ? new[] { v.major, v.minor, v.revision }
                : over.Split('.').Select(int.Parse).Concat(new[] { 0, 0, 0 }).Take(3).ToArray();
            var file = Path.Combine(G.DataDir, v.packageFile);
            var url = $"http://{q.Ctx.Request.Host}/gtl/download/{v.packageFile}";
            return new
            {
                v.id, major = n[0], minor = n[1], revision = n[2],
                packagePath = url, v.packageType,
                hashCode = Md5(file), v.createTime,
                packageLength = (int)new FileInfo(file).Length,
            };
        };

        h["/story/getMyStory"] = q =>
        {
            var a = q.User;
            return G.Stories.Select((s, i) => s with { enable = i < a.unlocked }).ToList();
        };

        h["/story/getStory"] = q =>
        {
            int chapter = q.I("chapter"), section = q.I("section");
            return G.Stories.FirstOrDefault(s => s.chapter == chapter && s.section == section)
                ?? throw new Oops("剧情不存在");
        };

        h["/story/unlockStory"] = q =>
        {
            var a = q.User;
            int chapter = q.I("chapter"), section = q.I("section");
            int i = G.Stories.FindIndex(s => s.chapter == chapter && s.section == section);
            if (i < 0) throw new Oops("剧情不存在");
            if (i > a.unlocked) throw new Oops("请先解锁前面的剧情");
            if (i == a.unlocked) a.unlocked++;
            a.vo.chapter = Math.Max(a.vo.chapter, chapter);
            return G.Stories[i] with { enable = true };
        };

        h["/chat/sendMessage"] = q =>
        {
            var a = q.UserBy("from");
            var message = q.Need("message");
            var to = q.Need("to");
            if (to == "world")
            {
                G.ToAll("CHAT_MESSAGE", Chat(a, message, "world"));
                return "ok";
            }
            var target = ByWsid(to);
            if (!G.Online(target)) throw new Oops("对方不在线");
            var msg = Chat(a, message, "private");
            G.Send(target.vo.wsid, "CHAT_MESSAGE", msg);
            if (target != a) G.Send(a.vo.wsid, "CHAT_MESSAGE", msg);
            return "ok";
        };

        h["/chat/sendMessage2Room"] = q =>
        {
            var a = q.UserBy("from");
            var message = q.Need("message");
            var r = G.Rooms.FirstOrDefault(x => x.no == q.S("to")) ?? throw new Oops("房间不存在");
            if (!r.playerList.Any(p => p.userVO.email == a.vo.email)) throw new Oops("你不在这个房间中");
            G.ToRoom(r, "CHAT_MESSAGE", Chat(a, message, "room"));
            return "ok";
        };
    }
}
