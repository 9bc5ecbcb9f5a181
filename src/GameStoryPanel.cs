/*
 * Skipping the story posts the user's wsid. On success the local user moves to chapter 1 and the
 * panel closes.
 */
using UnityEngine;

public class GameStoryPanel : BasePanel
{
    public void skip()
    {
        HttpService.post("/user/skip", MapUtil.create().add("wsid", GlobalData.USERVO.wsid),
                        (res) =>
                        {
                            GlobalData.USERVO.chapter = 1;
                            closePanel();
                        });
    }
}
