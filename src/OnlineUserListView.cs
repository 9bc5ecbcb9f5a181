/*
 * Rebuilds a list of user items under content and shows their count. It does this at Start from
 * GlobalData.IDLE_USER and whenever DoWsMsgService raises its idle-user change.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OnlineUserListView : MonoBehaviour
{

    GamePlayService gamePlayService = new GamePlayService();

    /// 用户挂载的元素
    public Transform content;

    public Text userNumText;

    public static bool isRendering;

    void Awake()
    {
        DoWsMsgService.dealWithIdleUserChange += refreshList;
    }

    void OnDestroy()
    {
        DoWsMsgService.dealWithIdleUserChange -= refreshList;
    }

    // Use this for initialization
    void Start()
    {
        refreshList(null);
    }

    /// <summary>
    /// 用户列表重构
    /// </summary>
    /// <param name="list"></param>
    public void refreshList(List<UserVO> list)
    {

        // isRendering is static, so while any instance is rebuilding, every other call returns at
        // once and that update is not drawn. A null list falls back to GlobalData.IDLE_USER.
        if (isRendering)
        {
            return;
        }
        isRendering = true;
        if (list == null)
        {
            list = GlobalData.IDLE_USER;
        }
        UIManager.Instance.ClearAllChild(content);
        Debug.Log(">>>>" + list.Count);
        for (int i = 0; i < list.Count; i++)
        {
            GameObject userGo = UIManager.Instance.instantiate("items/UserItem");
            userGo.transform.SetParent(content);
            userGo.GetComponent<UserItem>().setUserVO(list[i]);
        }


        userNumText.text = "" + list.Count;
        isRendering = false;

    }


}
