using System;
using System.Collections.Generic;
using DG.Tweening;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RoomStatusView : XView
{
    public Transform sequence;
    public Transform degree;
    public Button btnReady;
    public Button btnReadyCancel;
    public Button btnStartGame;
    public Button btnExitGame;

    public Text modeText;
    public Dropdown aiDropdown;

    public Action<int> SetAiNum;
    private void Awake() {
    }

    internal override void ViewInit()
    {

    }

    public void setAiNum() {
        Debug.Log(aiDropdown.value);
        SetAiNum(aiDropdown.value);
    }

    internal void RoomStatusOnChange(GamePlayModel model)
    {
        // The start button is shown only to the owner while RoomStatus is 1. Ready is shown to
        // other players at PlayerStatus 0, and cancel-ready at PlayerStatus 1.
        btnStartGame.gameObject.SetActive(model.IsOwner && model.RoomStatus == 1); 
        btnReady.gameObject.SetActive(!model.IsOwner && model.PlayerStatus == 0); 
        btnReadyCancel.gameObject.SetActive(!model.IsOwner && 1 == model.PlayerStatus); 
        // RoomStatus 2 shows the degree and turn-order widgets and stops the exit button's tween.
        // Any other status restarts that tween.
        degree.gameObject.SetActive(model.RoomStatus == 2);
        sequence.gameObject.SetActive(model.RoomStatus == 2);
        if (model.RoomStatus == 2) {
            btnExitGame.GetComponent<DOTweenAnimation>().DOKill();
        }else {
            btnExitGame.GetComponent<DOTweenAnimation>().DOPlay();
        }
    }

    internal void RoomSeqOnChange(GamePlayModel model)
    {
        Debug.Log("游戏顺序："+ model.Seq);
        // Seq 0 turns the order indicator 180° about Y, and any other value turns it back to face
        // front. Both turns take 0.2 s.
        if (model.Seq == 0) {           
            sequence.DORotateQuaternion(Quaternion.Euler(0,180,0), 0.2f);           
        }else {
            sequence.DORotateQuaternion(Quaternion.Euler(0, 0, 0), 0.2f);
        }
    }

    internal void RoomDegreeOnChange(GamePlayModel model)
    {
        Color col = Color.green;
        // Every integer falls into one of these branches: 1 is white, anything else up to 3
        // (including 0 and negatives) is yellow, and above 3 is red.
        if(model.Degree == 1) {
            col = Color.white;
        }else if (model.Degree <= 3) {
            col = Color.yellow;
        }else if (model.Degree > 3) {
            col = Color.red;
        }
        string k = model.Degree + "";
        
        if (k.Length < 1)
            return;
        // Only the first two characters are drawn, so 7 shows "7", 42 shows "4" and "2", and 123
        // shows "12". A negative value puts "-" in the first slot, so -5 shows "-" and "5".
        k = k.Length == 1 ? k : k.Substring(0, 2);
        string first = k;
        string second = null;
        if (k.Length == 2) {
            first = k.Substring(0, 1);
            second = k.Substring(1, 1);
        }
        // This expects the first child of degree to hold two digit images, in order.
        Transform firstGo = degree.GetChild(0).GetChild(0);
        Component secondGo = degree.GetChild(0).GetChild(1);
        firstGo.gameObject.SetActive(first != null);
        // For a single digit, second is null, so the second slot is hidden even though it still
        // gets a sprite and a colour.
        secondGo.gameObject.SetActive(second != null);
        firstGo.GetComponent<Image>().sprite = UIManager.Instance.loadNumSprite(first);
        secondGo.GetComponent<Image>().sprite = UIManager.Instance.loadNumSprite(second);
        firstGo.GetComponent<Image>().color = col;
        secondGo.GetComponent<Image>().color = col;
        Debug.Log("degree count :"+ first+","+ second);
    }

    internal void RoomBottomOnChange(GamePlayModel model)
    {
        Debug.Log("房间抽底："+model.Bottom);
        modeText.gameObject.SetActive(model.Bottom == 1);
    }
}
public class GameOverPanel : MonoBehaviour
{
    public static GameOverPanel Instance;

    public Image anim;
    public Image vicAnim;
    public Image losAnim;

    public Image bg;
    private Color colorVic = new Color(153/255f, 0, 0);
    private Color colorLose = new Color(51 / 255f, 51 / 255f, 51 / 255f);
    public GameObject victoryTitle;
    public GameObject loseTitle;

    public Transform sortPanel;
    public Button backToRoom;
    public GameObject item;
    private bool victory;
    List<GameOverVO> playerList;

    private void Awake()
    {
        backToRoom.onClick.AddListener(()=> {
            gameObject.SetActive(false);
            PlayerListController.CloseAllTimer();
        });
        Instance = this;
    }

    public void show(List<GameOverVO> gameOverList)
    {
        gameObject.SetActive(true);
        playerList = gameOverList;
        // This treats the first entry as the winner, so the list must be ranked with the winner
        // first. An empty list throws here.
        victory = GlobalData.USERVO.email.Equals(playerList[0].email);
        showAnim();
        // The win or lose animation plays for 3 seconds before the ranking replaces it.
        StartCoroutine(GameObjectUtil.doWait(()=> {
            showPhb();
        },3));
        BgmButtonItem.Instance.endBgm();
    }

    private void showAnim()
    {
        bg.gameObject.SetActive(false);
        anim.gameObject.SetActive(true);
        vicAnim.gameObject.SetActive(victory);
        losAnim.gameObject.SetActive(!victory);
        if (victory)
        {
            SoundConfig.playMusic(SoundConfig.Instance.success);
        }
        else
        {
            SoundConfig.playMusic(SoundConfig.Instance.lose);
        }
    }

    private void showPhb()
    {
        bg.gameObject.SetActive(true);
        anim.gameObject.SetActive(false);
        victoryTitle.SetActive(victory);
        loseTitle.SetActive(!victory);
        bg.color = victory ? colorVic : colorLose;
        UIManager.Instance.ClearAllChild(sortPanel);
        // The first clone is left unfilled and serves as the header row above the players.
        GameObject titleGo = GameObject.Instantiate(item);
        titleGo.SetActive(true);
        titleGo.transform.SetParent(sortPanel);
        for (int i = 0; i < playerList.Count; i++)
        {
            GameObject it = GameObject.Instantiate(item);
            it.SetActive(true);
            Color rowColor = Color.white;
            // Only the local player's row gets a faint white tint (alpha 0.1). Other rows are
            // transparent.
            rowColor.a = GlobalData.USERVO.email.Equals(playerList[i].email) ? 0.1f : 0;
            it.GetComponent<Image>().color = rowColor;
            it.transform.GetChild(0).GetComponent<Text>().text = playerList[i].name;
            // The identity must be a key in dictMap, or this throws.
            it.transform.GetChild(1).GetComponent<Text>().text = GlobalData.dictMap[playerList[i].identity].value;
            // Non-negative changes get an explicit sign: 5 gives "+5", 0 gives "+0", and -3 gives
            // "-3".
            it.transform.GetChild(2).GetComponent<Text>().text = playerList[i].add >= 0? "+" + playerList[i].add:playerList[i].add+"";
            it.transform.GetChild(3).GetComponent<Text>().text = playerList[i].point+"";
            it.transform.SetParent(sortPanel);
        }
    }

}
public class GamePlayYlPanel : MonoBehaviour {
    public static GamePlayYlPanel Instance;
    public Button yesBtn;
    public Image cardImg;
    public Transform container;
    /// <summary>
    /// This is static, so every instance shares it, and it keeps the last choice after the panel
    /// closes.
    /// </summary>
    public static int selectIndex = -1;
    int size;
	// Use this for initialization
	void Awake () {
        yesBtn.onClick.AddListener(()=> {
            YesBtnOnClick();
        });
        Instance = this;
    }
    public Action<int> Callback;

    public void setData(PlayerExtraData extra,Action<int> callback) {
        gameObject.SetActive(true);
        // The server-supplied index is preselected, and confirming without a click returns it
        // unchanged.
        selectIndex = extra.index;
        size = extra.size;
        cardImg.sprite = UIManager.Instance.loadCardSprite(extra.code);
        UIManager.Instance.ClearAllChild(container);
        for (int i = 0; i < size; i++) {
            GameObject itemGo = UIManager.Instance.instantiate("items/CardIndexItem");
            CardIndexItem cardIndexItem = itemGo.GetComponent<CardIndexItem>();
            cardIndexItem.setIndex(i);
            cardIndexItem.setActive(selectIndex == i);
            cardIndexItem.OnClick += cardItemOnClick;
            itemGo.transform.SetParent(container);
        }
        Callback = callback;
    }
    void cardItemOnClick(int index) {
        selectIndex = index;
        for (int i = 0; i < size; i++) {
            // This assumes the container holds at least size children, all built by setData.
            CardIndexItem item =  container.GetChild(i).GetComponent<CardIndexItem>();
            item.setActive(selectIndex == item.index);
        }
    }
    private void YesBtnOnClick() {
        gameObject.SetActive(false);
        // Callback is replaced on each setData, so only the latest caller receives the choice.
        Callback(selectIndex);
    }
}
public class GamePlayYzPanel : MonoBehaviour
{
    public static GamePlayYzPanel Instance;
    public Text title;
    public Transform contentContainer;
    public Button confirmBtn;
    /// <summary>
    /// This is static. Deck-top views start as done; a player's cards start as not done, and
    /// confirm sends nothing until this flag turns true.
    /// </summary>
    public static bool alreadyDone = false;
    GamePlayService gamePlayService = new GamePlayService();
    /// <summary>
    /// This is static, and confirm sends whatever code it holds at that moment.
    /// </summary>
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
        extraObj = JsonConvert.DeserializeObject<PlayerExtraData>(extra + "");
        if (extraObj.type == "player") {
            title.text = "玩家["+extraObj.name+"]的卡牌";
            alreadyDone = false;
        }else {
            title.text = "卡组顶部的3张卡牌";
            alreadyDone = true;
        }
        //移除已有卡牌
        UIManager.Instance.ClearAllChild(contentContainer);
        // Items are built 0.1 s after the old children are cleared, rather than in the same frame.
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
public class PlayerInfoView : MonoBehaviour {

    public static PlayerInfoView Instance;
    public Image photo;
    public Text playerName;
    public Text playerHonor;
    public Text pointText;
    public Text declarText;
    public Text skillText;
    /// <summary>
    /// These are offsets from the player's seat position. The popup sits on opposite sides
    /// depending on whether the seat is the local player's.
    /// </summary>
    private Vector2 other = new Vector2(-358.3f, -81.1f);
    private Vector2 mine = new Vector2(392.0f , 81.3f);
    void Awake () {
        gameObject.SetActive(false);
        Instance = this;
    }
    public void show(PlayerItemModel model,bool isMine)
    {
        photo.sprite = UIManager.Instance.getAvatarSprite(model.Identity);
        playerName.text = model.PlayerName;
        playerHonor.text = "荣誉: 外乡人";
        pointText.text = "积分: "+model.UserVO.point;
        declarText.text = StrUtil.isBlank(model.UserVO.declar) ? UserInfoAbsView.t : model.UserVO.declar;
        skillText.text = GlobalData.dictMap[model.Identity].value + "技能：" + GlobalData.dictMap[model.Identity].desc + "\r\n" + GlobalData.dictMap[model.Identity].extra;
        gameObject.SetActive(true);

        Vector2 pos = PositionGlobalData.getPos(model.Wsid);
        transform.GetComponent<RectTransform>().anchoredPosition = pos + (isMine ? mine : other);
        // Moving the popup to the last sibling draws it above the other seat widgets.
        transform.SetAsLastSibling();
    }

    void Update () {
		if(Input.GetMouseButtonDown(0) && EventSystem.current.GetInstanceID() != gameObject.GetInstanceID())
        {
            gameObject.SetActive(false);
        }
    }

}
public class PutTxPanelView : MonoBehaviour {

    public Button btn1;
    public Button btn2;
    public Button btn3;
    public Button btn4;
    public Button btn5;
    public Button btn6;
    public Button btn7;

    public Action<int> putTxTo;
    GamePlayService gamePlayService = new GamePlayService();
    public void BtnOnClick(int num) {
        Debug.Log(num);
        int size = GlobalData.ROOMOBJ.cardList1.Count;
        int idx = -1;
        // 999 picks a random slot. Positive numbers count from 1 at the front, and negative
        // numbers count from the back. With 5 cards, 2 gives index 1 and -2 gives index 3.
        if (num == 999) {
            idx = UnityEngine.Random.Range(0, size);
        }else if (num > 0) {
            idx = num - 1;
        }else if (num < 0) {
            idx = size +num;
        }
        // 0, or any out-of-range number, is rejected with a tip, and so is everything when the
        // list is empty.
        if(idx < 0 || idx > size - 1) {
            TipsItem.Instance.show("请根据当前底牌个数选择正确的序号");
            return;
        }
        
        gamePlayService.removeTX(idx,(res) => {
            // The server returns the index of the removed card, and that value, not idx, is used
            // for the local removal.
            int index = Int32.Parse(res.ToString());
            //从id列表中移除
            HandCardModel.Instance.removeCardVO(index);
        });
    }

    internal void PlayerStatusOnChange(GamePlayModel obj)
    {
        // The panel is visible only while PlayerStatus is 298.
        gameObject.SetActive(298 == obj.PlayerStatus);
    }
}
public class SelectCardPanel : BasePanel
{
    public static SelectCardPanel Instance;
    public Text title;
    public Transform contentContainer;
    public Button confirmBtn;
    public Scrollbar scrollbar;

    int selectLimit;//选择卡牌限制数量
    int minSize;//至少选择几张卡牌
    int maxSize;//最多选择几张卡牌
    List<CardVO> cardList;
    List<int> indexList;
    public Action<List<int>> beforeCallback;
    Action<List<int>> callback;
    //是否只读
    bool onlyRead = false;
    // Use this for initialization
    void Awake()
    {
        confirmBtn.onClick.AddListener(()=> {
            List<int> selected = getSelectIndex();
            // Checks run in a fixed order: exact count, then maximum, then minimum. A limit of
            // zero or less turns its check off.
            if (selectLimit > 0 && selected.Count != selectLimit) {
                TipsItem.Instance.show("只能选择" + selectLimit + "张卡牌!");
                return;
            }
            if (maxSize > 0 && selected.Count > maxSize) {
                TipsItem.Instance.show("最多选择" + maxSize + "张卡牌!");
                return;
            }
            if (minSize > 0 && selected.Count < minSize) {
                TipsItem.Instance.show("至少选择" + minSize + "张卡牌!");
                return;
            }
            //判断生效后立即生效的卡牌判定
            try {
                // beforeCallback can veto the confirm by throwing. Its message is shown and the
                // panel stays open without calling callback.
                if (beforeCallback != null)
                    beforeCallback(selected);
            }
            catch(Exception ex) {
                TipsItem.Instance.show(ex.Message);
                return;
            }
            gameObject.SetActive(false);

            if (callback != null) 
                callback(selected);
        });
        Instance = this;
    }

    public override void init()
    {
        gameObject.SetActive(true);
        for (int i = 0; i < cardList.Count; i++)
        {
            GameObject go = UIManager.Instance.instantiate("items/JzCardItem");
            go.transform.SetParent(contentContainer);
            // indexList must be at least as long as cardList. Each item keeps its index from
            // indexList, not its position on screen.
            go.GetComponent<JzCardItem>().setData(cardList[i],indexList[i]);
        }
        scrollbar.value = 0;

        // This is cleared on every open, so a caller must set beforeCallback after setup returns.
        beforeCallback = null;
    }
    private List<int> getSelectIndex()
    {
        List<int> res = new List<int>();
        for (int i = 0; i < contentContainer.childCount; i++)
        {
            JzCardItem item = contentContainer.GetChild(i).GetComponent<JzCardItem>();
            item.onlyRead = onlyRead;
            if (item.selected)
            {
                // This returns the stored index of each selected item, which can differ from its
                // child position.
                res.Add(item.index);
            }
        }
        return res;
    }
    public void openCardGroup(string type) {
        // Type "3" shows list 3, and any other type shows list 2. The view is read-only, with no
        // limits and no callback.
        List<CardVO> cardList = type == "3" ? GlobalData.ROOMOBJ.cardList3 : GlobalData.ROOMOBJ.cardList2;
        int size = cardList.Count;
        string title = "当前" + (type == "3" ? "场外区" : "废牌区")+"共有" + size + "张卡牌";
        setup(title,-1,-1,-1, cardList,null,null,true);
    }
    public void setup(string title, int selectLimit, int minSize,int maxSize,Action<List<int>> callback)
    {
        object[] objs = GlobalData.getAvalibleCard();
        List<CardVO> cardList = (List<CardVO>)objs[0];
        List<int> indexList = (List<int>)objs[1];
        setup(title, selectLimit, minSize, maxSize, cardList, indexList, callback);

    }
    public void setup(string title,int selectLimit, int minSize, int maxSize, List<CardVO> cardList,List<int> indexList, Action<List<int>> callback,bool onlyRead = false)
    {
        this.onlyRead = onlyRead;
        this.title.text = title;
        this.selectLimit = selectLimit;
        this.cardList = cardList;
        this.callback = callback;
        this.minSize = minSize;
        this.maxSize = maxSize;
        // With no index list, indexes are simply 0 to count-1.
        if(indexList == null) {
            indexList = new List<int>();
            for(int i = 0; i < cardList.Count; i++) {
                indexList.Add(i);
            }
        }
        this.indexList = indexList;
        // Old items are removed before init, so items from an earlier open never mix with new
        // ones.
        UIManager.Instance.ClearAllChild(contentContainer);
        init();
    }
}
