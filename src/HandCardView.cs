/*
 * Lays out and drives a hand of cards: each card object is a child of this transform, placed by
 * calcPos and re-indexed after removals. The view also owns the multi-select buttons, a disable
 * mask and a hover preview. Clicks, status changes and game over are passed on through the public
 * Action fields, which the listeners call directly, so those fields need assigning before any
 * click. PlayerStatusOnChange toggles buttons per status code and, for many codes, opens a
 * selection panel whose result leaves through EventCardOnSelect with a short key.
 */
using DG.Tweening;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 手牌容器
/// </summary>
public class HandCardView : MonoBehaviour
{

    /// <summary>
    /// 绑定脚本的对象
    /// </summary>
    public HandCardController ctrl;

    /// <summary>
    /// 大图展示
    /// </summary>
    public Image group2;
    public Image hoverImage;

    public Button cancelMultiBtn;
    public Button cancelSkill;

    public Button noJudge;

    public Button playerQt1Btn;
    public Button playerNoQt1Btn;

    public Button robBtn;
    public Button transAttackBtn;
    public Button recycleBtn;

    public Button qyBtn;
    public Button fqBtn;

    public Image mask;
    public GameObject group1Br;
    public GameObject group2Br;

    /// <summary>
    /// 单张卡牌宽度
    /// </summary>
    private float iWidth = 170;
    /// <summary>
    /// 容器宽度
    /// </summary>
    private float cWidth;

    /// <summary>
    /// 箭头点击事件
    /// </summary>
    public Action CancelOnClick;
    /// <summary>
    /// 不判定点击事件
    /// </summary>
    public Action NoJudgeOnClick;
    /// <summary>
    /// 求情点击事件
    /// </summary>
    public Action PlayerQt1BtnOnClick;
    /// <summary>
    /// 无需求情点击事件
    /// </summary>
    public Action PlayerNoQt1BtnOnClick;
    /// <summary>
    /// 事件卡牌选中
    /// </summary>
    public Action<string, List<int>> EventCardOnSelect;
    /// <summary>
    /// 卡牌选中
    /// </summary>
    public Action<string> CardOnSelect;

    bool inMultiMode = false;
    /// <summary>
    /// Setting this always reruns setMultiMode, so button visibility follows every change, even a
    /// change to the same value.
    /// </summary>
    public bool IN_MULTI_MODE
    {
        get
        {
            return inMultiMode;
        }
        set
        {
            inMultiMode = value;

            setMultiMode();
        }
    }

    bool inDisableMode = false;
    public bool IN_DISABLE_MODE
    {
        get
        {
            return inDisableMode;
        }
        set
        {
            inDisableMode = value;

            mask.gameObject.SetActive(value);
        }
    }

    /// <summary>
    /// The listeners read the Action fields at click time, so those fields may be assigned after
    /// Awake. cWidth is read only once here, so calcPos keeps this width even if the RectTransform
    /// is resized later.
    /// </summary>
    void Awake()
    {
        // 绑定脚本
        ctrl = this.GetComponent<HandCardController>();

        //获取容器宽度
        cWidth = transform.GetComponent<RectTransform>().sizeDelta.x;

        //处理箭头
        cancelMultiBtn.onClick.AddListener(() =>
        {
            CancelOnClick();
        });
        noJudge.onClick.AddListener(() =>
        {
            NoJudgeOnClick();
        });
        playerQt1Btn.onClick.AddListener(() =>
        {
            PlayerQt1BtnOnClick();
        });
        playerNoQt1Btn.onClick.AddListener(() =>
        {
            PlayerNoQt1BtnOnClick();
        });

        // These five buttons share the one CardOnSelect callback and tell themselves apart by
        // passing their own field name as the key.
        robBtn.onClick.AddListener(() =>
        {
            CardOnSelect("robBtn");
        });
        transAttackBtn.onClick.AddListener(() =>
        {
            CardOnSelect("transAttackBtn");
        });
        recycleBtn.onClick.AddListener(() =>
        {
            CardOnSelect("recycleBtn");
        });

        qyBtn.onClick.AddListener(() =>
        {
            CardOnSelect("qyBtn");
        });
        fqBtn.onClick.AddListener(() =>
        {
            CardOnSelect("fqBtn");
        });

        mask.gameObject.SetActive(false);

        Debug.Log("容器宽度为：" + cWidth);

        BorderSubUtil.group1Border = group1Br;
        BorderSubUtil.group2Border = group2Br;

        // Game over closes multi-select the same way the cancel arrow does.
        DoWsMsgService.dealWithGameOverMsg += dealWithGameOverMsg;


    }

    private void dealWithGameOverMsg(List<GameOverVO> res)
    {
        CancelOnClick();
    }

    /// <summary>
    /// DoWsMsgService's event is static and holds this handler, so without unsubscribing here a
    /// destroyed view would still receive game-over messages.
    /// </summary>
    void OnDestroy()
    {
        DoWsMsgService.dealWithGameOverMsg -= dealWithGameOverMsg;
    }

    /// <summary>
    /// 显示隐藏多选功能按钮
    /// </summary>
    void setMultiMode()
    {
        // Visibility is recomputed from the flag and the current status. The cancel arrow shows in
        // any multi mode, the Qt1 pair only at 231, and the rob, transfer and recycle buttons only
        // at 201. Leaving multi mode hides all six.
        cancelMultiBtn.gameObject.SetActive(IN_MULTI_MODE);
        playerQt1Btn.gameObject.SetActive(IN_MULTI_MODE && ctrl.gameModel.PlayerStatus == 231);
        playerNoQt1Btn.gameObject.SetActive(IN_MULTI_MODE && ctrl.gameModel.PlayerStatus == 231);

        robBtn.gameObject.SetActive(IN_MULTI_MODE && ctrl.gameModel.PlayerStatus == 201);
        transAttackBtn.gameObject.SetActive(IN_MULTI_MODE && ctrl.gameModel.PlayerStatus == 201);
        recycleBtn.gameObject.SetActive(IN_MULTI_MODE && ctrl.gameModel.PlayerStatus == 201);
    }
    /// <summary>
    /// 游戏状态变更 230-所有玩家回合 231-多选 232-索要 233-求情 234-抢劫 235-状态233+234通用 236-状态234+202+203通用 210-判定 220-卡牌修正 221-事件修正
    /// 判定状态 281-凭依阶段
    /// </summary>
    /// <param name="obj"></param>
    internal void PlayerStatusOnChange(GamePlayModel obj)
    {
        // Disable mode is cleared on every status change, and only the 235/252 branch at the end
        // turns it back on, so the mask does not outlive those two statuses.
        IN_DISABLE_MODE = false;

        // noJudge, qyBtn and fqBtn show only for statuses 211, 281 and 241. fqBtn also needs the
        // logged-in user's email to match the room's current player's.
        noJudge.gameObject.SetActive(obj.PlayerStatus == 211);
        qyBtn.gameObject.SetActive(obj.PlayerStatus == 281);
        fqBtn.gameObject.SetActive(obj.PlayerStatus == 241 && GlobalData.USERVO.email.Equals(GlobalData.ROOMOBJ.curPlayer.userVO.email));

        BorderCardUtil.showByStatus(transform);

        // Each panel below opens inside GameObjectUtil.doWait with a 0.1 argument. The casts
        // assume getAvailableCard returns the card list at res[0] and the matching index list at
        // res[1].
        if (obj.PlayerStatus == 220)
        {
            this.StartCoroutine(GameObjectUtil.doWait(() =>
            {
                GamePlayYzPanel.Instance.init();
            }, 0.1f));
        }
        else if (obj.PlayerStatus == 221)
        {
            this.StartCoroutine(GameObjectUtil.doWait(() =>
            {
                var res = GlobalData.getAvailableCard();
                var resDisplay = (List<CardVO>)res[0];
                var resIndex = (List<int>)res[1];

                SelectCardPanel.Instance.setup("选择1张卡牌", 1, 0, 0, resDisplay, resIndex, (resList) =>
                {
                    EventCardOnSelect("JZ", resList);
                });
            }, 0.1f));
        }
        else if (obj.PlayerStatus == 231)
        {
            // Going through the property rather than the field runs setMultiMode, which shows the
            // Qt1 buttons for status 231; the cancel arrow it has just shown is then hidden again.
            IN_MULTI_MODE = true;
            cancelMultiBtn.gameObject.SetActive(false);// 第一次点击取消不生效,暂时解决

        }
        else if (obj.PlayerStatus == 234)   // 抢劫状态
        {
            Debug.Log("准备弹出抢劫弹框");
            this.StartCoroutine(GameObjectUtil.doWait(() =>
            {
                // Cards are filtered from the current player's cardList, but the panel receives
                // the ModelUtil.getBack list, built from the count alone, while the real positions
                // stay in resIndex.
                var res = GlobalData.getAvailableCard(ModelUtil.getFromPlayerVO(GlobalData.getCurPlayer()).cardList);
                var resDisplay = (List<CardVO>)res[0];
                var resIndex = (List<int>)res[1];

                SelectCardPanel.Instance.setup("选择1张卡牌", 1, 0, 0, ModelUtil.getBack(resDisplay.Count), resIndex, (resList) =>
                {
                    EventCardOnSelect("QJ", resList);
                });
            }, 0.1f));
        }
        else if (obj.PlayerStatus == 223)   // 无效
        {
            Debug.Log("准备废卡回收");
            this.StartCoroutine(GameObjectUtil.doWait(() =>
            {
                // Lists the room's cardList2 with a null index list, unlike the branches that use
                // getAvailableCard.
                SelectCardPanel.Instance.setup("选择1张卡牌进行回收", 1, 0, 0, GlobalData.ROOMOBJ.cardList2, null, (resList) =>
                {
                    EventCardOnSelect("HS", resList);
                });
            }, 0.1f));
        }
        else if (obj.PlayerStatus == 224)   // 提莫
        {
            Debug.Log("准备宣言1张卡牌");
            this.StartCoroutine(GameObjectUtil.doWait(() =>
            {
                SelectCardPanel.Instance.setup("宣言1张卡牌", 1, 0, 0, CardTypeConfig.cardList, null, (resList) =>
                {
                    EventCardOnSelect("XY", resList);
                });
            }, 0.1f));
        }
        else if (obj.PlayerStatus == 251)   // 封印
        {
            Debug.Log("封印选牌阶段");
            this.StartCoroutine(GameObjectUtil.doWait(() =>
            {
                // The current player's extraData is turned into a string and parsed as
                // PlayerExtraData. Its cardList, not the hand, is what getAvailableCard filters.
                PlayerExtraData peData = JsonConvert.DeserializeObject<PlayerExtraData>(GlobalData.getCurPlayer().extraData.ToString());
                var res = GlobalData.getAvailableCard(peData.cardList);
                var resDisplay = (List<CardVO>)res[0];
                var resIndex = (List<int>)res[1];

                // Asks for two cards when more than one index is available, otherwise one: 3
                // available indices give 2, and a single index gives 1.
                var selectNum = resIndex.Count > 1 ? 2 : 1;
                SelectCardPanel.Instance.setup("选择" + selectNum + "张卡牌进行封印", selectNum, 0, 0, ModelUtil.getBack(resDisplay.Count), resIndex, (resList) =>
                {
                    EventCardOnSelect("FY", resList);
                });
            }, 0.1f));
        }
        else if (obj.PlayerStatus == 261)   // 言灵
        {
            Debug.Log("言灵选牌阶段");
            this.StartCoroutine(GameObjectUtil.doWait(() =>
            {
                SelectCardPanel.Instance.setup("言灵阶段选择1张卡牌", 1, 0, 0, ModelUtil.getBack(GlobalData.ROOMOBJ.cardList1.Count), null, (resList) =>
                {
                    EventCardOnSelect("YL", resList);
                });
            }, 0.1f));
        }
        else if (obj.PlayerStatus == 262)   // 言灵交换
        {
            Debug.Log("言灵换牌阶段");
            this.StartCoroutine(GameObjectUtil.doWait(() =>
            {
                // This branch uses GamePlayYlPanel instead of SelectCardPanel and reports the
                // chosen index to ctrl.yl262 rather than through EventCardOnSelect.
                PlayerExtraData peData = JsonConvert.DeserializeObject<PlayerExtraData>(GlobalData.getCurPlayer().extraData.ToString());
                GamePlayYlPanel.Instance.setData(peData, (int newIndex) => {
                    ctrl.yl262(newIndex);
                });
            }, 0.1f));
        }
        else if (obj.PlayerStatus == 271) // 交易1阶段
        {
            Debug.Log("交易阶段");
            this.StartCoroutine(GameObjectUtil.doWait(() =>
            {

                var peData = JsonConvert.DeserializeObject<PlayerExtraData>(GlobalData.getCurPlayer().extraData.ToString());
                SelectCardPanel.Instance.setup("选择" + peData.size + "张进行交易", peData.size, 0, 0, (resList) =>
                {
                    EventCardOnSelect("JY", resList);
                });
            }, 0.1f));
        }
        else if (obj.PlayerStatus == 226) // 研究1阶段
        {
            Debug.Log("研究1阶段");
            this.StartCoroutine(GameObjectUtil.doWait(() =>
            {
                SelectCardPanel.Instance.setup("请选择1张蓝卡牌", 1, 0, 0, (resList) =>
                {
                    EventCardOnSelect("YJ", resList);
                });
                // The check is assigned after setup. It reads resList[0] as an index into the
                // current player's cardList and throws if that card's color is not "blue".
                SelectCardPanel.Instance.beforeCallback = (resList) =>
                {
                    if (!"blue".Equals(GlobalData.getCurPlayer().cardList[resList[0]].color))
                    {
                        throw new Exception("请选择蓝色卡牌");
                    }
                };
            }, 0.1f));
        }
        else if (obj.PlayerStatus == 228)   // 资本1阶段
        {
            Debug.Log("资本1阶段");
            this.StartCoroutine(GameObjectUtil.doWait(() =>
            {
                var peData = JsonConvert.DeserializeObject<PlayerExtraData>(GlobalData.getCurPlayer().extraData.ToString());
                var res = GlobalData.getAvailableCard();
                var resDisplay = (List<CardVO>)res[0];
                var resIndex = (List<int>)res[1];

                SelectCardPanel.Instance.setup("请选择要丢弃的卡牌", 0, 1, peData.size, resDisplay, resIndex, (resList) =>
                {
                    EventCardOnSelect("ZB", resList);
                });
            }, 0.1f));
        }
        else if (obj.PlayerStatus == 273)   // 挥霍阶段
        {
            Debug.Log("挥霍阶段");
            this.StartCoroutine(GameObjectUtil.doWait(() =>
            {
                var res = GlobalData.getAvailableCard();
                var resDisplay = (List<CardVO>)res[0];
                var resIndex = (List<int>)res[1];

                // Asks for all but three of the available cards: with 7 available, both the prompt
                // and the count are 4.
                SelectCardPanel.Instance.setup("请选择要挥霍的" + (resDisplay.Count - 3) + "张卡牌", (resDisplay.Count - 3), 0, 0,
                    resDisplay, resIndex, (resList) =>
                {
                    EventCardOnSelect("HH", resList);
                });
            }, 0.1f));
        }
        else if (obj.PlayerStatus == 235 || obj.PlayerStatus == 252)
        {
            IN_DISABLE_MODE = true;
        }
    }

    /// <summary>
    /// 计算卡牌相对位置
    /// </summary>
    public Vector2 calcPos(int N, int i)
    {
        // Up to six cards use a gap of 10, a step of 180. Beyond six, the gap makes the last card
        // end exactly at cWidth and turns negative, so the cards overlap. For a width of 1000 and
        // N = 8: the gap is (1000 − 1360) / 7 ≈ −51.4, the step ≈ 118.6, and card 7 starts at ≈
        // 830 and ends at 1000. N = 1 takes the first branch, so there is no division by zero.
        float dValue = N > 6 ? (cWidth - iWidth * N) / (N - 1) : 10;
        return new Vector2(i * (iWidth + dValue), 0);
    }

    internal void refreshChildren()
    {
        // Unity does not start coroutines on an inactive object, so the relayout is skipped while
        // the container is hidden.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(doWait());
        }
    }

    private IEnumerator doWait()
    {
        // Destroy takes effect only after the current Update loop. Waiting for the frame's end
        // lets childCount drop the card just removed by RemoveHandCard before the positions are
        // recomputed.
        yield return new WaitForEndOfFrame();
        for (int i = 0; i < transform.childCount; i++)
        {
            // Positions and indices follow sibling order, so each card gets the Index matching its
            // place among the remaining children.
            transform.GetChild(i).GetComponent<CardItemController>().model.StayPos = calcPos(transform.childCount, i);
            transform.GetChild(i).GetComponent<CardItemController>().model.Index = i;
        }
    }

    /// <summary>
    /// Wired to each card's SelectedOnChange in AddCardVO. Outside status 201 it does nothing.
    /// </summary>
    internal void SelectedOnChange(CardItemModel obj)
    {
        // 如果是资金结算阶段, 自动选中,获取框选卡牌
        if (ctrl.gameModel.PlayerStatus == 201)
        {

            ctrl.getSelectedCard();
            var cardVOs = ctrl.getSelectedCardVO();

            robBtn.gameObject.SetActive(IN_MULTI_MODE && ModelUtil.isBlueCard(cardVOs, 2));
            transAttackBtn.gameObject.SetActive(IN_MULTI_MODE && ModelUtil.isBlueCard(cardVOs, 4));
            recycleBtn.gameObject.SetActive(IN_MULTI_MODE && ModelUtil.isDiffCard(cardVOs, 5));
        }

    }

    internal void AddCardVO(string from, CardVO cardVO)
    {
        // The new card is parented last, so childCount − 1 is its index.
        GameObject cardGo = UIManager.Instance.instantiate("items/CardItem");
        cardGo.transform.SetParent(transform);
        int index = transform.childCount - 1;

        CardItemController cardCtrl = cardGo.GetComponent<CardItemController>();
        cardCtrl.model.CardVO = cardVO;
        cardCtrl.model.From = from;
        cardCtrl.model.Index = index;
        cardCtrl.model.SelectedOnChange += SelectedOnChange;
        //绑定容器提供位置
        cardCtrl.view.parent = this;

        // Alpha is set to 0 at once and then tweened to 1 over 0.2 s, so the card fades in.
        cardGo.transform.GetComponent<Image>().DOFade(0, 0f);
        cardGo.transform.GetComponent<Image>().DOFade(1, 0.2f);
    }

    internal void RemoveHandCard(int index)
    {
        Debug.Log("共卡牌: " + transform.childCount + "，销毁卡牌：" + index);
        Destroy(transform.GetChild(index).gameObject);
        this.refreshChildren();
    }

    internal void ModHandCard(int index, CardVO cardVO)
    {
        transform.GetChild(index).GetComponent<CardItemController>().model.CardVO = cardVO;

    }



    /// <summary>
    /// 大图显示
    /// </summary>
    /// <param name="sprite"></param>
    internal void showBigPicture(Sprite sprite)
    {
        // A pending hide of the last preview is dropped, so it can't fade out or switch off this one.
        if (hideCoroutine != null)
        {
            StopCoroutine(hideCoroutine);
        }
        // DOKill stops a running fade-out from hideBigPicture, so it cannot pull the alpha back
        // toward 0 after this fade-in starts.
        hoverImage.DOKill();
        hoverImage.gameObject.SetActive(true);
        hoverImage.sprite = sprite;
        hoverImage.DOFade(1, 0.2f);//过渡
    }
    private Coroutine hideCoroutine;
    /// <summary>
    /// 隐藏大图片
    /// </summary>
    internal void hideBigPicture()
    {
        // The fade and the deactivation both take 0.8 s, so the image switches off as it turns
        // fully transparent. When the image is already inactive, nothing is scheduled.
        hoverImage.DOFade(0, 0.8f);//过渡
        if (hoverImage.gameObject.activeInHierarchy)
        {
            hideCoroutine = StartCoroutine(GameObjectUtil.doWait(() =>
            {
                hoverImage.gameObject.SetActive(false);
            }, 0.8f));
        }
    }


}
