/*
 * Lists cards for the player to choose from and checks the choice before handing it on. setup
 * stores the title, count limits, cards and callback, clears the container and calls init, which
 * creates one JzCardItem per card tagged with its entry from the index list. On confirm, the
 * selected indexes are checked against the limits and passed to beforeCallback. Only if that does
 * not throw is the panel hidden and callback called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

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
            // A limit of zero or less turns its check off. The exact count is checked first, then
            // the maximum, then the minimum.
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
            go.GetComponent<JzCardItem>().setData(cardList[i],indexList[i]);
        }
        scrollbar.value = 0;

        // Cleared on every init, so a caller must assign beforeCallback after setup for it to take
        // part in the next confirm.
        beforeCallback = null;
    }
    private List<int> getSelectIndex()
    {
        List<int> res = new List<int>();
        for (int i = 0; i < contentContainer.childCount; i++)
        {
            JzCardItem item = contentContainer.GetChild(i).GetComponent<JzCardItem>();
            // Also pushes the current onlyRead flag to each item while collecting.
            item.onlyRead = onlyRead;
            if (item.selected)
            {
                res.Add(item.index);
            }
        }
        return res;
    }
    public void openCardGroup(string type) {
        // Type "3" opens cardList3 and any other value opens cardList2. All limits are -1, there
        // is no callback and the view is read-only.
        List<CardVO> cardList = type == "3" ? GlobalData.ROOMOBJ.cardList3 : GlobalData.ROOMOBJ.cardList2;
        int size = cardList.Count;
        string title = "当前" + (type == "3" ? "场外区" : "废牌区")+"共有" + size + "张卡牌";
        setup(title,-1,-1,-1, cardList,null,null,true);
    }
    public void setup(string title, int selectLimit, int minSize,int maxSize,Action<List<int>> callback)
    {
        // getAvailableCard returns an array whose first entry is the card list and whose second is
        // the matching index list.
        object[] objs = GlobalData.getAvailableCard();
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
        // Without an index list each card reports its own position: 4 cards give indexes 0, 1, 2
        // and 3.
        if(indexList == null) {
            indexList = new List<int>();
            for(int i = 0; i < cardList.Count; i++) {
                indexList.Add(i);
            }
        }
        this.indexList = indexList;
        UIManager.Instance.ClearAllChild(contentContainer);
        init();
    }
}
