/*
 * Lets the player pick one position out of extra.size slots. setData shows the panel and builds
 * one CardIndexItem per slot, with extra.index preselected. Clicks on an item move the highlight,
 * and the yes button hides the panel and passes the chosen index to the stored callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GamePlayYlPanel : MonoBehaviour {
    public static GamePlayYlPanel Instance;
    public Button yesBtn;
    public Image cardImg;
    public Transform container;
    /// <summary>
    /// Static, and set from extra.index in setData, so confirming without clicking returns the
    /// index the data came with.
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
        // Re-highlights by comparing each item's own index, over the first size children of the
        // container.
        for (int i = 0; i < size; i++) {
            CardIndexItem item =  container.GetChild(i).GetComponent<CardIndexItem>();
            item.setActive(selectIndex == item.index);
        }
    }
    private void YesBtnOnClick() {
        gameObject.SetActive(false);
        Callback(selectIndex);
    }
}
