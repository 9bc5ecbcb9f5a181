/*
 * Lets the player pick an identity from GlobalData.dictList and posts it, with the chosen room
 * number, to join that room. OnEnter builds one button per entry the first time and preselects the
 * first entry. A click updates select and types the entry's description. selectIdentity then sends
 * the choice.
 */
using System;
using DG.Tweening;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class GameSelectStatusPanel : BasePanel
{
    public Text selectName;
    public Transform container;
    public Text descText;
    private string select;

    public override void OnEnter()
    {
        base.OnEnter();
        // id默认选第一个
        if (container.childCount == 0)
        {
            setIdenList();
        }

        setSelectItem(GlobalData.dictList[0]);
        container.GetChild(0).GetComponent<Button>().Select();
        // Cleared on every entry; RoomListView assigns it only after PushPanel returns. A null
        // roomNo is posted as it is.
        roomNo = null;
    }

    private void setIdenList()
    {
        foreach (var item in GlobalData.dictList)
        {
            GameObject go = UIManager.Instance.instantiate("items/IdentityItem");
            for (int i = 0; i < go.transform.childCount; i++)
            {
                // Only the child named after the entry's code is switched on, which gives each
                // button its own icon.
                if (go.transform.GetChild(i).gameObject.name.Equals(item.code))
                {
                    go.transform.GetChild(i).gameObject.SetActive(true);
                }
            }

            go.GetComponent<Button>().onClick.AddListener(() => { setSelectItem(item); });
            go.transform.SetParent(container);
        }
    }

    private void setSelectItem(DictObj item)
    {
        select = item.code;
        selectName.text = item.value;
        // Kills every running DOTween tween, not only this panel's, so an unfinished description
        // typing stops before the new one starts.
        DOTween.KillAll();
        descText.text = null;
        // For desc "A" and extra "B", this types "A:B" over 0.2 seconds.
        descText.DOText(item.desc + ":" +item.extra, 0.2f);
    }

    public void selectIdentity()
    {
        Debug.Log(select + " " + selectName.text);
        HttpService.post("/room/selectIdentity",
            MapUtil.create().add("wsid", GlobalData.USERVO.wsid)
                .add("identity", select).add("roomNo", roomNo), (res) =>
            {
                Debug.Log("选择身份并进入房间：" + res);
                GlobalData.ROOMOBJ = JsonConvert.DeserializeObject<RoomObj>(res.ToString());
                UIManager.Instance.PushPanel("gamePlay");
                UIManager.Instance.getTopPanel().init();
            }, (error) =>
            {
                TipsItem.Instance.show("进入房间出错：" + error);
            }, () =>
            {
                // The last delegate pops the top panel.
                UIManager.Instance.PopPanel();
            });
    }

    public string roomNo;
}
