/*
 * Shows a set of cards from the current player's extra data and confirms the viewing to the
 * server. init deserializes the data, sets the title and alreadyDone by its type, clears the list
 * and refills it through GameObjectUtil.doWait with 0.1. Confirm sends the static cardVO's code
 * only while alreadyDone is true.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

public class GamePlayYzPanel : MonoBehaviour
{
    public static GamePlayYzPanel Instance;
    public Text title;
    public Transform contentContainer;
    public Button confirmBtn;
    public static bool alreadyDone = false;
    GamePlayService gamePlayService = new GamePlayService();
    public static CardVO cardVO = new CardVO();
    public YzCardItem[] images;
    PlayerExtraData extraObj;
    // Use this for initialization
    void Awake()
    {
        confirmBtn.onClick.AddListener(()=> {
            ConfirmBtnOnClick();
        });
        Instance = this;
    }

    public void init()
    {
        gameObject.SetActive(true);
        JObject extra = GlobalData.getCurPlayer().extraData;
        // String concatenation turns the JObject into JSON text, which is then read back as
        // PlayerExtraData.
        extraObj = JsonConvert.DeserializeObject<PlayerExtraData>(extra + "");
        if (extraObj.type == "player") {
            title.text = "玩家["+extraObj.name+"]的卡牌";
            // For the "player" type the items are set up as a player's cards, and confirm only
            // logs until alreadyDone becomes true. Any other type allows confirming at once.
            alreadyDone = false;
        }else {
            title.text = "卡组顶部的3张卡牌";
            alreadyDone = true;
        }
        //移除已有卡牌
        UIManager.Instance.ClearAllChild(contentContainer);
        StartCoroutine(GameObjectUtil.doWait(()=> {
            initPlayerCardList();
        },0.1f));
    }
    void initPlayerCardList() {
        Debug.Log("卡牌数量："+ extraObj.cardList.Count);
        //显示卡牌
        foreach (CardVO vo in extraObj.cardList)
        {
            GameObject go = UIManager.Instance.instantiate("items/YzCardItem");
            go.GetComponent<YzCardItem>().setData(vo, extraObj.type == "player");
            go.transform.SetParent(contentContainer);
        }
    }
    private void ConfirmBtnOnClick() {
        if (alreadyDone) {
            gamePlayService.yzCard(extraObj.type, cardVO.code, () => {
                gameObject.SetActive(false);
            });
        }
        else {
            Debug.Log("还未查看卡牌");
        }
    }
}
