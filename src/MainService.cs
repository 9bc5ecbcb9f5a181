/*
 * Wraps the game's HTTP endpoints for rooms, notices, users and story chapters, sending requests
 * through HttpService. User and story replies are deserialised into UserVO or StoryVO before
 * reaching the caller. Most user and story calls share one busy flag per instance: while one is in
 * flight, any further guarded call on the same instance returns at once and its callback never
 * runs. Room list, room lookup, notice, idle count and the test call are not guarded and may
 * overlap. Each caller creates its own instance, so the guard does not span panels.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

public class MainService
{
    /// <summary>
    /// Set before a guarded request and cleared only in the last delegate passed to HttpService.
    /// </summary>
    private bool busy;

    public void getRoomList(HttpService.Success callback)
    {
        // Failures are shown in a confirm dialog; on success the raw response goes to the caller,
        // who parses it.
        HttpService.get("/room/getRoomList", null, callback, error => { ConfirmPanel.show("获取房间列表出错：" + error, null, null); });
    }
    
    public void getRoomByNo(string no, HttpService.Success callback)
    {
        HttpService.get("/room/getRoomByNo", MapUtil.create().add("no", no), callback, error => { ConfirmPanel.show("获取房间出错：" + error, null, null); });
    }

    public void getNotice(HttpService.Success callback)
    {
        // Notices are read as dictionary entries of type "notice".
        HttpService.get("/dict/getDictList", MapUtil.create().add("type", "notice"), callback, error =>
        {
            Debug.LogError("获取公告出错");
        });
    }

    internal void getUserIdleCount(HttpService.Success callback)
    {
        HttpService.get("/user/getUserIdleCount", null, callback, error =>
        {
            Debug.LogError("获取用户漫游个数出错");
        });
    }

    internal void startAdventure(HttpService.Success callback)
    {
        // Returns silently while another guarded call on this instance is pending.
        if (busy)
        {
            return;
        }

        busy = true;
        HttpService.post("/room/startAdventure",
            MapUtil.create().add("wsid", GlobalData.USERVO.wsid).add("email", GlobalData.USERVO.email), callback,
            error =>
            {
                Debug.LogError("修改昵称出错");
            }, () =>
            {
                busy = false;
            });
    }

    /// <summary>
    /// name is the field being changed and value its new value, sent as one key/value pair. Errors
    /// are shown as tips and also passed to errCallback when one is given.
    /// </summary>
    internal void changeUserInfo(string name, string value, HttpService.Success callback, HttpService.Error errCallback = null)
    {
        if (busy)
        {
            return;
        }

        busy = true;
        HttpService.post("/user/changeUserInfo",
            MapUtil.create().add("wsid", GlobalData.USERVO.wsid).add(name, value), callback,
            error =>
            {
                Debug.LogError("修改信息出错");
                TipsItem.Instance.show(error);
                if (errCallback != null)
                {
                    errCallback(error);
                }
            }, () =>
            {
                busy = false;
            });
    }

    internal void getUser(string wsid, Action<UserVO> callback)
    {
        if (busy)
        {
            return;
        }

        busy = true;
        HttpService.post("/user/getUser",
            MapUtil.create().add("wsid", wsid), res =>
            {
                // The reply is parsed into a UserVO before the callback runs; errors are only
                // logged.
                var userVo = JsonConvert.DeserializeObject<UserVO>(res.ToString());
                callback(userVo);
            },
            error =>
            {
                Debug.LogError("获取用户信息出错");
            }, () =>
            {
                busy = false;
            });
    }

    internal void getStory(int chapter, int section, Action<StoryVO> callback)
    {
        if (busy)
        {
            return;
        }

        busy = true;
        HttpService.get("/story/getStory",
            MapUtil.create().add("chapter", chapter).add("section", section), res =>
            {
                var storyVo = JsonConvert.DeserializeObject<StoryVO>(res.ToString());
                callback(storyVo);
            },
            error =>
            {
                Debug.LogError("获取据请信息出错");
            }, () =>
            {
                busy = false;
            });
    }
    internal void unlockStory(int chapter, int section, Action<StoryVO> callback)
    {
        if (busy)
        {
            return;
        }

        busy = true;
        // Unlike getStory, this sends the player's wsid and shows failures as tips.
        HttpService.get("/story/unlockStory",
            MapUtil.create().add("wsid", GlobalData.USERVO.wsid).add("chapter", chapter).add("section", section), res =>
            {
                var storyVo = JsonConvert.DeserializeObject<StoryVO>(res.ToString());
                callback(storyVo);
            },
            error =>
            {
                TipsItem.Instance.show(error);
            }, () =>
            {
                busy = false;
            });
    }

    internal void getMyStory(Action<System.Collections.Generic.List<StoryVO>> callback)
    {
        if (busy)
        {
            return;
        }

        busy = true;
        HttpService.get("/story/getMyStory",
            MapUtil.create().add("wsid", GlobalData.USERVO.wsid), res =>
            {
                // Parses the reply as a list of StoryVO for the current player.
                var storyVos = JsonConvert.DeserializeObject<System.Collections.Generic.List<StoryVO>>(res.ToString());
                callback(storyVos);
            },
            error =>
            {
                Debug.LogError("获取剧情列表出错");
            }, () =>
            {
                busy = false;
            });
    }
    
    internal void submitResponse(string memo, Action<string> callback)
    {
        if (busy)
        {
            return;
        }

        busy = true;
        HttpService.post("/user/submitResponse",
            MapUtil.create().add("wsid", GlobalData.USERVO.wsid).add("response", memo), res =>
            {
                // The callback receives the raw reply as a string.
                callback(res.ToString());
            },
            error =>
            {
                Debug.LogError("提交反馈出错");
            }, () =>
            {
                busy = false;
            });
    }

    internal void roomTest(Action<string> callback)
    {
        HttpService.post("/room/test",
            MapUtil.create().add("wsid", GlobalData.USERVO.wsid).add("roomNo", GlobalData.ROOMOBJ?.no), res =>
            {
                callback(res.ToString());
            },
            error =>
            {
                TipsItem.Instance.show(error);
            });
    }
}
