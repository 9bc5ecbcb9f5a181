/*
 * Sends the play screen's room and card actions to the server over HttpService. Every method
 * except getIdleUser posts the current user's wsid and GlobalData.ROOMOBJ.no plus its own
 * arguments to a fixed path. One busy flag gates them: a call made while a request is pending
 * returns at once, with no request, callback or message, and the flag is cleared in the last
 * callback given to HttpService. Failures show a tip or a confirm dialog; only getIdleUser reads a
 * response body here, while leaveRoom, removeTX and getDrawCard hand theirs to the caller.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

public class GamePlayService {

    /// <summary>
    /// Per instance, not static, so two GamePlayService objects can each have a request in flight;
    /// within one object only one request runs at a time.
    /// </summary>
    private bool busy;

    public void leaveRoom(HttpService.Success callback) {
        if ( busy ) {
            return;
        }
        busy = true;
        // The caller's callback is handed straight to HttpService as the success handler; on
        // failure the error is shown in a ConfirmPanel with both remaining arguments null.
        HttpService.post("/room/leaveRoom",MapUtil.create()
            .add("wsid",GlobalData.USERVO.wsid)
            .add("roomNo",GlobalData.ROOMOBJ.no),callback,(error) => {
                ConfirmPanel.show("离开房间出错："+error,null, null);
            },()=> {
                busy = false;
            });

    }

    internal void removeTX(int group1Index, HttpService.Success callback) {
        if ( busy ) {
            return;
        }
        busy = true;
        // group1Index is sent as an int; the caller's callback receives the success response and
        // errors appear as a tip.
        HttpService.post("/card/removeTX",MapUtil.create()
            .add("wsid",GlobalData.USERVO.wsid)
            .add("roomNo",GlobalData.ROOMOBJ.no)
            .add("group1Index",group1Index),callback,(error) => {
                TipsItem.Instance.show( error );
            },() => {
                busy = false;
            } );
    }

    /// <summary>
    /// 玩家状态变更
    /// </summary>
    /// <param name="status"></param>
    public void playerStatus(int status) {
        if ( busy ) {
            return;
        }
        busy = true;
        // The response is ignored, so the only feedback here is the error tip when the change
        // fails.
        HttpService.post("/room/playerStatus",MapUtil.create()
            .add("wsid",GlobalData.USERVO.wsid)
            .add("roomNo",GlobalData.ROOMOBJ.no)
            .add("playerStatus",status),(res) => {

            },(error) => {
                TipsItem.Instance.show("状态变更出错："+error);
            },() => {
                busy = false;
            });

    }

    /// <summary>
    /// 房主增减房间限制
    /// </summary>
    /// <param name="add"></param>
    public void addRoomLimit(int add) {
        if ( busy ) {
            return;
        }
        // Both guards return before busy is set, so a refused call holds no lock and sends
        // nothing: status 2 is rejected, and so is any user whose wsid differs from the room
        // owner's.
        if(GlobalData.ROOMOBJ.status == 2) {
            return;
        }
        if ( !GlobalData.ROOMOBJ.owner.wsid.Equals(GlobalData.USERVO.wsid ) ) {
            return;
        }
        busy = true;
        // add is sent as given; no range check happens on this side.
        HttpService.post("/room/setLimit",MapUtil.create().add("wsid",GlobalData.USERVO.wsid)
            .add("roomNo",GlobalData.ROOMOBJ.no).add("add",add),(res) => { },(error) => {
                TipsItem.Instance.show(error);
            },() => {
                busy = false;
            });
    }

    /// <summary>
    /// 设置AI人数
    /// </summary>
    /// <param name="index"></param>
    internal void setAiNum(int index) {
        if ( busy ) {
            return;
        }
        // Same guards as addRoomLimit: nothing is sent while status is 2 or from a non-owner.
        if ( GlobalData.ROOMOBJ.status == 2 ) {
            return;
        }
        if ( !GlobalData.ROOMOBJ.owner.wsid.Equals( GlobalData.USERVO.wsid ) ) {
            return;
        }
        busy = true;
        HttpService.post("/room/setAiNum", MapUtil.create().add("wsid", GlobalData.USERVO.wsid)
          .add("roomNo", GlobalData.ROOMOBJ.no).add("aiNum", index ), (res) => { }, (error) => {
              TipsItem.Instance.show(error );
          },() => {
              busy = false;
          } );
    }

    /// <summary>
    /// 开始游戏
    /// </summary>
    public void startGame() {
        // The seat check runs before the busy check, so the tip appears even while another request
        // is pending. Example: cur 3 with limit 4 shows the tip and sends nothing; cur 4 with
        // limit 4 goes on to the request.
        if(GlobalData.ROOMOBJ.cur < GlobalData.ROOMOBJ.limit) {
            TipsItem.Instance.show("房间还有空余座位");
            return;
        }
        if ( busy ) {
            return;
        }
        busy = true;
        HttpService.post("/room/startGame",MapUtil.create()
            .add("wsid",GlobalData.USERVO.wsid)
            .add("roomNo",GlobalData.ROOMOBJ.no),(res) => {

            },(error) => {
                TipsItem.Instance.show(error);
            },()=> {
                busy = false;
            });
    }

    /// <summary>
    /// 获取我的牌堆
    /// </summary>
    public void getDrawCard(HttpService.Success res=null, HttpService.Error error = null) {
        // Both handlers default to null and are passed through unchanged; this method itself only
        // manages the busy flag.
        if ( busy ) {
            return;
        }
        busy = true;
        HttpService.post("/card/getDrawCard",MapUtil.create()
            .add("wsid",GlobalData.USERVO.wsid)
            .add("roomNo",GlobalData.ROOMOBJ.no),res,error,() => {
                busy = false;
            });
    }

    /// <summary>
    /// 抽牌
    /// </summary>
    /// <param name="index"></param>
    public void drawCard(int index) {
        if ( busy ) {
            return;
        }
        busy = true;
        // index is sent as an int here, while playCard, judge and removeCard send theirs as
        // strings.
        HttpService.post("/card/drawCard",MapUtil.create()
            .add("wsid",GlobalData.USERVO.wsid)
            .add("roomNo",GlobalData.ROOMOBJ.no).add("index", index),(res) => {
            },(error) => {
                TipsItem.Instance.show( error );
            },() => {
                busy = false;
            });

    }

    /// <summary>
    /// 去出牌
    /// </summary>
    /// <param name="index"></param>
    internal void playCard(int index, string toPlayer, Action success,Action e) {
        if ( busy ) {
            return;
        }
        // index is turned into text before sending, so 3 goes out as "3".
        string strIndex = "" + index;
        busy = true;
        HttpService.post("/card/playCard",MapUtil.create()
            .add("wsid",GlobalData.USERVO.wsid)
            .add("roomNo",GlobalData.ROOMOBJ.no).add("index", strIndex).add("toPlayer",toPlayer),(res) => {
                // success and e are invoked without a null check, so callers must pass both; on
                // failure e runs before the tip is shown.
                success();
            },(error) => {
                e();
                TipsItem.Instance.show( error );
            },() => {
                busy = false;
            });
    }

    /// <summary>
    /// 判定
    /// </summary>
    internal void judge(int index,Action success,Action e) {
        if ( busy ) {
            return;
        }
        // Same shape as playCard without a target player: a string index, then success, or e
        // followed by the tip.
        string strIndex = "" + index;
        busy = true;
        HttpService.post("/card/judge",MapUtil.create()
            .add("wsid",GlobalData.USERVO.wsid)
            .add("roomNo",GlobalData.ROOMOBJ.no).add("index", strIndex ),(res) => {
                success();
            },(error) => {
                e();
                TipsItem.Instance.show( error );
            },() => {
                busy = false;
            });
    }

    internal void removeCard(int index,Action success,Action e) {
        if ( busy ) {
            return;
        }
        // Same string index and callback order as judge.
        string strIndex = "" + index;
        busy = true;
        HttpService.post("/card/removeCard",MapUtil.create()
            .add("wsid",GlobalData.USERVO.wsid)
            .add("roomNo",GlobalData.ROOMOBJ.no).add("index", strIndex ),(res) => {
                success();
            },(error) => {
                e();
                TipsItem.Instance.show( error );
            },() => {
                busy = false;
            });
    }

    internal void changeOrder( string newOrder) {
        if ( busy ) {
            return;
        }
        // busy is checked but not set here, so this request can run alongside another; its final
        // callback still sets busy to false.
        HttpService.post("/card/changeOrder",MapUtil.create()
            .add("wsid",GlobalData.USERVO.wsid)
            .add("roomNo",GlobalData.ROOMOBJ.no).add("newOrder", newOrder ),(res) => { },(error) => {
                TipsItem.Instance.show( error );
            },() => {
                busy = false;
            });
    }

    internal void noJudge() {
        if ( busy ) {
            return;
        }
        busy = true;
        // Sends only wsid and room number; the response is ignored.
        HttpService.post("/card/noJudge",MapUtil.create()
            .add("wsid",GlobalData.USERVO.wsid)
            .add("roomNo",GlobalData.ROOMOBJ.no),(res) => { },(error) => {
                TipsItem.Instance.show( error );
            },() => {
                busy = false;
            });
    }

    internal void yzCard(string type, string code,Action success) {
        if ( busy ) {
            return;
        }
        busy = true;
        // type and code are sent as given; success runs only after a successful response, and a
        // failure only shows the tip.
        HttpService.post("/card/yzCard",MapUtil.create()
            .add("wsid",GlobalData.USERVO.wsid)
            .add("roomNo",GlobalData.ROOMOBJ.no).add("type", type ).add("code", code ),(res) => {
                success();
            },(error) => {
                TipsItem.Instance.show( error );
            },() => {
                busy = false;
            } );
    }

    internal void jzCard(int index,Action success) {
        if ( busy ) {
            return;
        }
        busy = true;
        HttpService.post("/card/jzCard",MapUtil.create()
            .add("wsid",GlobalData.USERVO.wsid)
            .add("roomNo",GlobalData.ROOMOBJ.no).add("index", index ),(res) => {
                success();
            },(error) => {
                // Errors from this endpoint open a ConfirmPanel instead of a tip, as in qt233 and
                // leaveRoom.
                ConfirmPanel.show( error,null,null );
            },() => {
                busy = false;
            } );
    }

    internal void qt231(string indexStr,Action success) {
        if ( busy ) {
            return;
        }
        busy = true;
        // indexStr is built by the caller and sent as index without parsing or checking.
        HttpService.post("/card/qt231",MapUtil.create()
            .add("wsid",GlobalData.USERVO.wsid)
            .add("roomNo",GlobalData.ROOMOBJ.no).add("index", indexStr ),(res) => {
                success();
            },(error) => {
                TipsItem.Instance.show( error );
            },() => {
                busy = false;
            } );
    }

    internal void qt233(string wsid ) {
        if ( busy ) {
            return;
        }
        busy = true;
        // The chosen player's wsid goes out as selectPlayer, while the sender's own wsid stays
        // under wsid.
        HttpService.post("/card/qt233",MapUtil.create()
            .add("wsid",GlobalData.USERVO.wsid)
            .add("roomNo",GlobalData.ROOMOBJ.no).add("selectPlayer",  wsid),(res) => {
               
            },(error) => {
                ConfirmPanel.show( error,null,null );
            },() => {
                busy = false;
            } );
    }

    internal void qt234(int index,Action success) {
        if ( busy ) {
            return;
        }
        busy = true;
        // The int index is sent under the name selectIndex.
        HttpService.post("/card/qt234",MapUtil.create()
            .add("wsid",GlobalData.USERVO.wsid)
            .add("roomNo",GlobalData.ROOMOBJ.no).add("selectIndex", index ),(res) => {
                success();
            },(error) => {
                TipsItem.Instance.show( error );
            },() => {
                busy = false;
            } );
    }

    internal void skill() {
        if ( busy ) {
            return;
        }
        busy = true;
        // No arguments beyond the sender and room; the response is ignored.
        HttpService.post("/card/skill",MapUtil.create()
            .add("wsid",GlobalData.USERVO.wsid)
            .add("roomNo",GlobalData.ROOMOBJ.no),(res) => { },(error) => {
                TipsItem.Instance.show( error );
            },() => {
                busy = false;
            } );
    }

    internal void multiCard(string type,List<int> indexList, Action success) {
        if ( busy ) {
            return;
        }
        busy = true;
        // indexList is sent as the string StrUtil.joinInt builds with a comma separator, alongside
        // type; success runs only on a successful response.
        HttpService.post("/card/multiCard",MapUtil.create()
            .add("wsid",GlobalData.USERVO.wsid)
            .add("roomNo",GlobalData.ROOMOBJ.no).add("indexList", StrUtil.joinInt(",", indexList)).add("type",type ),(res) => {
                success();
            },(error) => {
                TipsItem.Instance.show( error );
            },() => {
                busy = false;
            } );
    }

    internal void recycle(int index,Action success) {
        if ( busy ) {
            return;
        }
        busy = true;
        // success is called without a null check, so a caller must pass one.
        HttpService.post("/card/recycle",MapUtil.create()
            .add("wsid",GlobalData.USERVO.wsid)
            .add("roomNo",GlobalData.ROOMOBJ.no).add("index", index ),(res) => {
                success(); 
            },(error) => {
                TipsItem.Instance.show( error );
            },() => {
                busy = false;
            } );
    }

    internal void xy222(string wsid) {
        if ( busy ) {
            return;
        }
        busy = true;
        // Sends the chosen player's wsid as selectPlayer, like qt233, but failures show a tip
        // instead of a dialog.
        HttpService.post("/card/xy222",MapUtil.create()
            .add("wsid",GlobalData.USERVO.wsid)
            .add("roomNo",GlobalData.ROOMOBJ.no).add("selectPlayer", wsid ),(res) => { },(error) => {
                TipsItem.Instance.show( error );
            },() => {
                busy = false;
            } );
    }
    internal void xy224(string code) {
        if ( busy ) {
            return;
        }
        busy = true;
        // code is sent as given under the name code.
        HttpService.post("/card/xy224",MapUtil.create()
            .add("wsid",GlobalData.USERVO.wsid)
            .add("roomNo",GlobalData.ROOMOBJ.no).add("code", code ),(res) => { },(error) => {
                TipsItem.Instance.show( error );
            },() => {
                busy = false;
            } );
    }

    internal void fy251(string indexStr) {
        if ( busy ) {
            return;
        }
        busy = true;
        // Like qt231, the caller passes an already built string, sent here as indexList.
        HttpService.post("/card/fy251",MapUtil.create()
            .add("wsid",GlobalData.USERVO.wsid)
            .add("roomNo",GlobalData.ROOMOBJ.no).add("indexList", indexStr ),(res) => { },(error) => {
                TipsItem.Instance.show( error );
            },() => {
                busy = false;
            } );
    }

    internal void yl261(int index) {
        if ( busy ) {
            return;
        }
        busy = true;
        // yl261 sends an int index; yl262 below sends an int newIndex.
        HttpService.post("/card/yl261",MapUtil.create()
            .add("wsid",GlobalData.USERVO.wsid)
            .add("roomNo",GlobalData.ROOMOBJ.no).add("index", index ),(res) => { },(error) => {
                TipsItem.Instance.show( error );
            },() => {
                busy = false;
            } );
    }
    internal void yl262(int newIndex) {
        if ( busy ) {
            return;
        }
        busy = true;
        HttpService.post("/card/yl262",MapUtil.create()
            .add("wsid",GlobalData.USERVO.wsid)
            .add("roomNo",GlobalData.ROOMOBJ.no).add("newIndex", newIndex ),(res) => { },(error) => {
                TipsItem.Instance.show( error );
            },() => {
                busy = false;
            } );
    }

    internal void jy271(List<int> indexList) {
        // The list is joined before the busy check, so the join runs even when the call is then
        // dropped; yj226, zb228 and hh273 below do the same.
        string indexStr = StrUtil.joinInt( ",", indexList );
        if ( busy ) {
            return;
        }
        busy = true;
        HttpService.post("/card/jy271",MapUtil.create()
            .add("wsid",GlobalData.USERVO.wsid)
            .add("roomNo",GlobalData.ROOMOBJ.no).add("indexList", indexStr ),(res) => { },(error) => {
                TipsItem.Instance.show( error );
            },() => {
                busy = false;
            } );
    }

    internal void yj226(List<int> indexList) {
        string indexStr = StrUtil.joinInt( ",", indexList );
        if ( busy ) {
            return;
        }
        busy = true;
        HttpService.post("/card/yj226",MapUtil.create()
            .add("wsid",GlobalData.USERVO.wsid)
            .add("roomNo",GlobalData.ROOMOBJ.no).add("indexList", indexStr ),(res) => { },(error) => {
                TipsItem.Instance.show( error );
            },() => {
                busy = false;
            } );
    }

    internal void yj227(string selectP) {
        if ( busy ) {
            return;
        }
        busy = true;
        // selectP is sent as given; my253 uses the same parameter name.
        HttpService.post("/card/yj227",MapUtil.create()
            .add("wsid",GlobalData.USERVO.wsid)
            .add("roomNo",GlobalData.ROOMOBJ.no).add("selectP", selectP ),(res) => { },(error) => {
                TipsItem.Instance.show( error );
            },() => {
                busy = false;
            } );
    }

    internal void zb228(List<int>indexList) {
        string indexStr = StrUtil.joinInt( ",", indexList );
        if ( busy ) {
            return;
        }
        busy = true;
        HttpService.post("/card/zb228",MapUtil.create()
            .add("wsid",GlobalData.USERVO.wsid)
            .add("roomNo",GlobalData.ROOMOBJ.no).add("indexList", indexStr ),(res) => { },(error) => {
                TipsItem.Instance.show( error );
            },() => {
                busy = false;
            } );
    }

    internal void hh273(List<int> indexList) {
        string indexStr = StrUtil.joinInt( ",", indexList );
        if ( busy ) {
            return;
        }
        busy = true;
        HttpService.post("/card/hh273",MapUtil.create()
            .add("wsid",GlobalData.USERVO.wsid)
            .add("roomNo",GlobalData.ROOMOBJ.no).add("indexList", indexStr ),(res) => { },(error) => {
                TipsItem.Instance.show( error );
            },() => {
                busy = false;
            } );
    }

    internal void qy281(string draw = null) {

        if ( busy ) {
            return;
        }
        busy = true;
        // draw defaults to null and is still added to the parameter map.
        HttpService.post("/card/qy281",MapUtil.create()
            .add("wsid",GlobalData.USERVO.wsid)
            .add("roomNo",GlobalData.ROOMOBJ.no).add("draw", draw ),(res) => { },(error) => {
                TipsItem.Instance.show( error );
            },() => {
                busy = false;
            } );
    }

    internal void lifeMinus() {
        if ( busy ) {
            return;
        }
        busy = true;
        // Takes no arguments; the response is ignored and only failures are reported.
        HttpService.post("/card/lifeMinus",MapUtil.create()
            .add("wsid",GlobalData.USERVO.wsid)
            .add("roomNo",GlobalData.ROOMOBJ.no),(res) => { },(error) => {
                TipsItem.Instance.show( error );
            },() => {
                busy = false;
            } );
    }

    internal void my253(string selectP) {
        if ( busy ) {
            return;
        }
        busy = true;
        HttpService.post("/card/my253",MapUtil.create()
            .add("wsid",GlobalData.USERVO.wsid)
            .add("roomNo",GlobalData.ROOMOBJ.no).add("selectP", selectP ),(res) => { },(error) => {
                TipsItem.Instance.show( error );
            },() => {
                busy = false;
            } );
    }

    internal void fqDt() {
        if ( busy ) {
            return;
        }
        busy = true;
        HttpService.post("/card/fqDt",MapUtil.create()
            .add("wsid",GlobalData.USERVO.wsid)
            .add("roomNo",GlobalData.ROOMOBJ.no),(res) => { },(error) => {
                TipsItem.Instance.show( error );
            },() => {
                busy = false;
            } );
    }

    internal void inviteUser( string toWsid) {
        if ( busy ) {
            return;
        }
        busy = true;
        // toWsid names the invited user; the success tip is shown here, not by the caller.
        HttpService.post("/room/inviteUser",MapUtil.create()
            .add("wsid",GlobalData.USERVO.wsid)
            .add("roomNo",GlobalData.ROOMOBJ.no).add("toWsid",  toWsid ),(res) => {
                TipsItem.Instance.show( "发送邀请成功" );
            },(error) => {
                TipsItem.Instance.show( error );
            },() => {
                busy = false;
            } );
    }

    internal void getIdleUser(Action<List<UserVO>> callback) {
        if ( busy ) {
            return;
        }
        busy = true;
        // A GET with no parameters, so unlike the other methods no wsid or room number is sent.
        // The body is deserialized into GlobalData.IDLE_USER before the optional callback runs, so
        // the callback and any later reader see the same list.
        HttpService.get("/user/getIdleUser",null,(res) => {
            GlobalData.IDLE_USER = JsonConvert.DeserializeObject<List<UserVO>>(res.ToString() );
            if (callback != null) {
                callback( GlobalData.IDLE_USER );
            }
        },(error) => {
            TipsItem.Instance.show( "获取空闲玩家失败："+error );
        },() => {
            busy = false;
        });
    }

    internal void kickPlayer(string wsid) {
        if ( busy ) {
            return;
        }
        busy = true;
        // The target goes under kickWsid; errors show a tip with a failure prefix.
        HttpService.post("/room/kickPlayer",MapUtil.create()
            .add("wsid",GlobalData.USERVO.wsid).add("roomNo",GlobalData.ROOMOBJ.no)
            .add("kickWsid", wsid ),(res) => { },(error) => {
                TipsItem.Instance.show( "踢人失败："+error );
            },() => {
                busy = false;
            });
    }
}
