/*
 * Fetches dictionary, story and version data over HTTP and stores the results in GlobalData.
 * getDictList is the shared fetch: it parses the response as a DictObj list and passes it to a
 * callback. loadDict issues three such requests, each filling a different GlobalData field.
 * loadStory sets the user's chapter and section from the last story entry.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using static HttpService;

public class CommonService
{

    /// <summary>
    /// 获取字典表数据
    /// </summary>
    public void getDictList(string type, Action<List<DictObj>> callback)
    {
        // On error only a log line is written and callback is never called, so callers must not
        // wait on it.
        HttpService.get("/dict/getDictList", MapUtil.create().add("type", type),
            delegate (object res) {
                List<DictObj> dicts = JsonConvert.DeserializeObject<List<DictObj>>(res.ToString());
                callback(dicts);
            }, delegate (string error) {
                Debug.LogError("后台请求出错");
            });
    }

    /// <summary>
    /// 加载字典 
    /// </summary>
    public void loadDict()
    {
        // The three requests are independent, so their callbacks may run in any order.
        getDictList("identity", (res) => {
            GlobalData.dictList = res;
            Debug.Log("dict size: " + GlobalData.dictList.Count);
            GlobalData.dictMap = new Dictionary<string, DictObj>();
            foreach (DictObj dict in GlobalData.dictList)
            {
                // Dictionary.Add throws on a repeated key, so identity codes must be unique.
                GlobalData.dictMap.Add(dict.code, dict);
            }
        });
        getDictList("talk_normal", (list) => {
            foreach (DictObj dict in list)
            {
                List<DictObj> dicts = null;
                // talk_normal entries that share a code are grouped, e.g. two entries with code
                // "a" give talkNormalMap["a"] a list of two.
                GlobalData.talkNormalMap.TryGetValue(dict.code, out dicts);
                if (dicts == null)
                {
                    dicts = new List<DictObj>();
                }
                dicts.Add(dict);
                GlobalData.talkNormalMap[dict.code] = dicts;
            }

        });
        getDictList("settings", (list => {
            foreach (DictObj dict in list)
            {
                if ("timer".Equals(dict.code))
                {
                    // int.Parse throws on a non-numeric value; if "timer" appears twice, the later
                    // entry wins.
                    GlobalData.TIMER = int.Parse(dict.value);
                }
            }
        }));

    }

    MainService mainService = new MainService();
    /// <summary>
    /// 加载玩家的剧情
    /// </summary>
    public void loadStory(Action callback)
    {
        mainService.getMyStory((res) => {
            GlobalData.setStory(res);
            // Expects MYSTORYIDX to hold at least one entry after setStory; the last entry gives
            // the current chapter and section.
            GlobalData.USERVO.chapter = GlobalData.MYSTORYIDX[GlobalData.MYSTORYIDX.Count - 1].chapter;
            GlobalData.USERVO.section = GlobalData.MYSTORYIDX[GlobalData.MYSTORYIDX.Count - 1].section;
            callback?.Invoke();
        });
    }

    /// <summary>
    /// 获取版本信息
    /// </summary>
    /// <param name="callback"></param>
    public void getVersion(string id, Action<VersionVO> callback)
    {
        HttpService.get("/version/getVersion", MapUtil.create().add("id", id),
                (res) => {
                    VersionVO version = JsonConvert.DeserializeObject<VersionVO>(res.ToString());
                    callback(version);
                }, (error) => {
                    // On error a tip is shown and the callback is skipped.
                    TipsItem.Instance.show( "获取版本信息出错: " + error);
                });
    }
}
