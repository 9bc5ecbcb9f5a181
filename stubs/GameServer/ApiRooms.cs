// Part of the stand-in for the game's server: rooms, seats, owners, ready states, AI seats and the deal.
public static partial class Api
{
    const int MaxSeats = 5, HandSize = 4, Lives = 3;

    static RoomObj FindRoom(string no) =>
        G.Rooms.FirstOrDefault(r => r.no == no) ?? throw new Oops("房间不存在");

    static PlayerVO PlayerOf(RoomObj r, Account a) =>
        r.playerList.FirstOrDefault(p => p.userVO.email == a.vo.email) ?? throw new Oops("你不在这个房间中");

    /// <summary>The caller's room (roomNo, or the room they sit in) and seat.</summary>
    static (RoomObj r, PlayerVO p, Account a) Seat(Req q)
    {
        var a = q.User;
        var no = q.S("roomNo");
        var r = no != null ? FindRoom(no) : G.RoomOf(a.vo.email) ?? throw new Oops("你不在房间中");
        return (r, PlayerOf(r, a), a);
    }

    static void OwnerOnly(RoomObj r, Account a)
    {
        if (r.owner?.email != a.vo.email) throw new Oops("只有房主可以这样做");
    }

    static void NotPlaying(RoomObj r)
    {
        if (r.status == 2) throw new Oops("房间已开始游戏");
    }

    static void Identity(string code)
    {
        if (!G.Identities.Any(d => d.code == code)) throw new Oops("没有这个身份：" + code);
    }

    /// <summary>Seat count, owner flags and, outside a game, status 1 once every non-owner present is ready, full or not.</summary>
    static void Recalc(RoomObj r)
    {
        r.cur = r.playerList.Count;
        foreach (var p in r.playerList) p.owner = p.userVO.email == r.owner?.email;
        if (r.status != 2)
            r.status = r.playerList.All(p => p.owner || p.status == 1) ? 1 : 0;
    }

    /// <summary>Takes a player out; the owner's role passes to the next human; a room with no human goes.</summary>
    static void Leave(RoomObj r, PlayerVO p)
    {
        int at = r.playerList.IndexOf(p);
        r.playerList.Remove(p);
        if (r.curPlayer == p) r.curPlayer = null;
        var humans = r.playerList.Skip(at).Concat(r.playerList.Take(at)).Where(x => !x.ai).ToList();
        if (humans.Count == 0)
        {
            G.Rooms.Remove(r);
            return;
        }
        if (p.owner)
        {
            r.owner = humans[0].userVO;
            humans[0].status = r.status == 2 ? humans[0].status : 0;
        }
        Recalc(r);
    }

    static PlayerVO NewAi()
    {
        var ids = G.Identities.ToList();
        int n = G.NextAi++;
        var id = ids[n % ids.Count];
        return new PlayerVO
        {
            ai = true,
            identity = id.code,
            status = 1,
            userVO = new UserVO
            {
                wsid = "ai" + Guid.NewGuid().ToString("N"),
                email = $"ai{n}@ai",
                name = $"电脑{n}号",
                avatar = "0",
                skin = id.code,
                declar = "我是电脑玩家",
            },
        };
    }

    public static void Rooms(Dictionary<string, Func<Req, object>> h)
    {
        h["/room/getRoomList"] = q => G.Rooms;

        h["/room/getRoomByNo"] = q => G.Rooms.FirstOrDefault(r => r.no == q.S("no"));

        h["/room/startAdventure"] = q => G.RoomOf(q.User.vo.email);

        h["/room/selectIdentity"] = q =>
        {
            var a = q.User;
            var identity = q.Need("identity");
            Identity(identity);
            var no = q.S("roomNo");
            var old = G.RoomOf(a.vo.email);
            RoomObj r = null;
            if (no != null)
            {
                r = FindRoom(no);
                if (r != old)
                {
                    NotPlaying(r);
                    if (r.playerList.Count >= r.limit) throw new Oops("房间已满");
                }
            }
            else if (old == null)
            {
                r = G.Rooms.FirstOrDefault(x => x.status != 2 && x.playerList.Count < x.limit);
            }
            else r = old;
            if (r == old && old != null)
            {
                PlayerOf(old, a).identity = identity;
                return old;
            }
            if (old != null) Leave(old, PlayerOf(old, a));
            if (r == null)
            {
                r = new RoomObj { no = (G.NextRoomNo++).ToString(), name = a.vo.name + "的房间", limit = MaxSeats, owner = a.vo };
                G.Rooms.Add(r);
            }
            r.playerList.Add(new PlayerVO { userVO = a.vo, identity = identity, offline = !G.Online(a) });
            Recalc(r);
            return r;
        };

        h["/room/leaveRoom"] = q =>
        {
            var (r, p, _) = Seat(q);
            Leave(r, p);
            return "ok";
        };

        h["/room/playerStatus"] = q =>
        {
            var (r, p, _) = Seat(q);
            NotPlaying(r);
            int status = q.I("playerStatus");
            if (status != 0 && status != 1) throw new Oops("状态只能是0或1");
            p.status = status;
            Recalc(r);
            return "ok";
        };

        h["/room/setLimit"] = q =>
        {
            var (r, _, a) = Seat(q);
            OwnerOnly(r, a);
            NotPlaying(r);
            int limit = r.limit + q.I("add");
            if (limit > MaxSeats) throw new Oops($"最多{MaxSeats}个座位");
            if (limit < r.playerList.Count || limit < 1) throw new Oops("座位不能少于房间里的人数");
            r.limit = limit;
            Recalc(r);
            return "ok";
        };

        h["/room/setAiNum"] = q =>
        {
            var (r, _, a) = Seat(q);
            OwnerOnly(r, a);
            NotPlaying(r);
            int n = q.I("aiNum");
            int humans = r.playerList.Count(p => !p.ai);
            if (n < 0 || humans + n > MaxSeats) throw new Oops("座位不够");
            while (r.playerList.Count(p => p.ai) > n) r.playerList.Remove(r.playerList.Last(p => p.ai));
            while (r.playerList.Count(p => p.ai) < n) r.playerList.Add(NewAi());
            r.limit = Math.Max(r.limit, r.playerList.Count);
            Recalc(r);
            return "ok";
        };

        h["/room/startGame"] = q =>
        {
            var (r, _, a) = Seat(q);
            OwnerOnly(r, a);
            NotPlaying(r);
            if (r.playerList.Count < r.limit) throw new Oops("房间还有空余座位");
            if (r.playerList.Any(p => !p.owner && p.status != 1)) throw new Oops("还有玩家没有准备");
            var deck = G.Cards
                .SelectMany(c => Enumerable.Range(0, Math.Max(1, c.count))
                    .Select(_ => new CardVO { code = c.code, name = c.name, desc = c.desc, color = c.color }))
                .OrderBy(_ => Random.Shared.Next()).ToList();
            foreach (var p in r.playerList)
            {
                p.cardList = deck.Take(HandSize).ToList();
                deck.RemoveRange(0, p.cardList.Count);
                p.status = 0;
                p.life = Lives;
                p.skill = 1;
                p.extraData = null;
            }
            r.cardList1 = deck;
            r.cardList2 = new();
            r.cardList3 = new();
            r.status = 2;
            r.degree = 1;
            r.seq = 1;
            r.bottom = 0;
            r.curPlayer = r.playerList[0];
            r.curPlayer.status = 201;
            Recalc(r);
            G.ToRoom(r, "START_GAME", r.no);
            return "ok";
        };

        h["/room/inviteUser"] = q =>
        {
            var (r, _, a) = Seat(q);
            var to = ByWsid(q.S("toWsid"));
            if (!G.Online(to)) throw new Oops("对方不在线");
            G.Send(to.vo.wsid, "INVITE_INFO", new { roomNo = r.no, roomName = r.name, from = a.vo });
            return "ok";
        };

        h["/room/kickPlayer"] = q =>
        {
            var (r, me, a) = Seat(q);
            OwnerOnly(r, a);
            NotPlaying(r);
            var kick = r.playerList.FirstOrDefault(p => p.userVO.wsid == q.S("kickWsid"))
                ?? throw new Oops("该玩家不在房间中");
            if (kick == me) throw new Oops("不能踢自己");
            Leave(r, kick);
            if (!kick.ai) G.Send(kick.userVO.wsid, "KICK_PLAYER", r.no);
            return "ok";
        };

        h["/room/test"] = q =>
        {
            var a = q.User;
            var no = q.S("roomNo");
            var text = $"测试成功：{a.vo.name}，房间{no ?? "无"}，在线{G.OnlineUsers.Count()}人，房间{G.Rooms.Count}个";
            G.Send(a.vo.wsid, "ROOMTEST", text);
            return text;
        };
    }
}
