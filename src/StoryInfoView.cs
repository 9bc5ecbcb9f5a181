/*
 * Holds the story record and the popups around the story page. ResponseView collects one answer
 * and passes it to the callback given to init. StoryInfoView lists every entry of
 * GlobalData.ALLSTORYIDX, replays unlocked ones and unlocks locked ones. ChangeAvatarView and
 * ChangeSkinView build pick lists from their content children. StoryInfoView reaches GameUserPanel
 * only through its static LoadStoryAction and page fields; unlocking runs MainService.unlockStory,
 * then CommonService.loadStory, then loads the story and rebuilds the list.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;
public class StoryVO

{
    public int storyId;
    public int chapter;
    public int section;
    public string updateTime;
    public string title;
    public string content;
    public bool enable;

}

public class ResponseView : MonoBehaviour
{
    public InputField inputField;
    public Button submit;

    /// <summary>
    /// Replaced on each init, so only the latest caller receives the answer.
    /// </summary>
    public Action<string> ResponseAction;
    void Awake()
    {
        // The view hides itself after submit whether or not a callback is set.
        submit.onClick.AddListener(()=> {
            if (ResponseAction != null)
                ResponseAction(inputField.text);
            gameObject.SetActive(false);
        });
    }

    public void close() {
        gameObject.SetActive(false);
    }

    public void init(Action<string> responseAction)
    {
        inputField.text = "";
        ResponseAction = responseAction;
        gameObject.SetActive(true);
    }
}
public class StoryInfoView : MonoBehaviour
{
    /// <summary>
    /// Black marks playable entries, grey locked ones, and red the page currently on show.
    /// </summary>
    private Color red = new Color(0.5f, 0.2f, 0.3f, 1f);
    private Color black = new Color(0,0,0, 1f);
    private Color grey = new Color(0.5f, 0.5f, 0.5f, 1f);
    public Transform chapterTrans;
    public Text tips;
    public GameObject lockFrame;
    public Text example;
    MainService mainService = new MainService();
    CommonService commonService = new CommonService();
    /// <summary>
    /// The locked entry last clicked; unlockStory reads it.
    /// </summary>
    private StoryVO unlocking;


    public void close()
    {
        gameObject.SetActive(false);
    }

    public void open()
    {
        initChapters();
        gameObject.SetActive(true);
    }

    private void initChapters()
    {
        StoryVO maxStory = GlobalData.ALLSTORYIDX[GlobalData.ALLSTORYIDX.Count - 1];
        StoryVO myMaxStory = GlobalData.MYSTORYIDX[GlobalData.MYSTORYIDX.Count - 1];
        tips.text = "世界线最新" + maxStory.chapter+"-"+maxStory.section+"，我的进度"+ myMaxStory.chapter + "-" + myMaxStory.section + "，当前回放" + GameUserPanel.curPageChapter + "-" + GameUserPanel.curPageSection;
        // Clears old entries first, so opening again doesn't duplicate the list.
        UIManager.Instance.ClearAllChild(chapterTrans);
        for (int i = 0; i < GlobalData.ALLSTORYIDX.Count; i++) {
            StoryVO cur = GlobalData.ALLSTORYIDX[i];
            GameObject go = GameObject.Instantiate(example.gameObject);
            Text txt = go.GetComponent<Text>();
            txt.text = cur.chapter + "-" + cur.section;
            txt.color = black;
            // Unlocked is decided by position only: with 3 unlocked and 5 in total, entries 0–2
            // are playable and 3–4 locked.
            if(GlobalData.MYSTORYIDX.Count > i)
            {
                go.AddComponent<Button>().onClick.AddListener(()=> {
                    // cur is declared inside the loop, so each closure keeps its own entry.
                    OnClick(cur);
                });
            }
            else {
                txt.color = grey;
                // The template's first child is shown as the lock marker.
                go.transform.GetChild(0).gameObject.SetActive(true);
                go.AddComponent<Button>().onClick.AddListener(() => {
                    unlocking = cur;
                    lockFrame.SetActive(true);
                });
            }
            // The current-page check runs last, so red overrides black or grey.
            if (cur.chapter == GameUserPanel.curPageChapter && cur.section == GameUserPanel.curPageSection)
            {
                txt.color = red;
            }
            go.transform.SetParent(chapterTrans);
            go.SetActive(true);
            Debug.Log("增加列表："+i+" :"+ cur.chapter + "-" + cur.section);
        }
    }

    private void OnClick(StoryVO storyVO)
    {
        // The delegate is called directly, so a GameUserPanel must be alive and subscribed.
        GameUserPanel.LoadStoryAction(storyVO);
        gameObject.SetActive(false);
    }

    public void exitUnlock()
    {
        lockFrame.SetActive(false);
    }

    public void unlockStory()
    {
        Debug.Log(unlocking.chapter+"."+unlocking.section);
        // The callback keeps the entry unlocked here, even if another locked entry is clicked meanwhile.
        StoryVO story = unlocking;
        mainService.unlockStory(unlocking.chapter, unlocking.section, (s) =>
        {
            commonService.loadStory(() =>
            {
                GameUserPanel.LoadStoryAction(story);
                // Rebuilds the list after reloading, so the newly unlocked entry turns playable.
                initChapters();
            });
        });
        // The frame closes at once, before the server replies.
        lockFrame.SetActive(false);
    }
}
public class ChangeAvatarView : MonoBehaviour
{
    public Image select;
    public Transform content;
    public Button bg;

    public Action<Sprite> SpriteOnSelect;
    private void Awake()
    {
        bg.onClick.AddListener(()=> {
            gameObject.SetActive(false);
            // Closing through the background reports the current selection, so closing acts as
            // confirming.
            if (SpriteOnSelect != null)
                SpriteOnSelect(select.sprite);
        });
        for (int i = 0; i < content.childCount; i++)
        {
            // Read once here; the local sp gives each button its own sprite.
            Sprite sp = content.GetChild(i).GetComponent<Image>().sprite;
            Debug.Log("PIC NAME: "+sp.name);

            content.GetChild(i).GetComponent<Button>().onClick.AddListener(() => {
                itemOnclick(sp);
            });
        }
    }
    void itemOnclick(Sprite sprite) {
        select.sprite = sprite;
    }

    internal void show(Sprite sprite)
    {
        select.sprite = sprite;
        gameObject.SetActive(true);
    }
}
public class ChangeSkinView : MonoBehaviour
{
    public Transform content;
    public Button bg;
    
    public Action<string> SkinOnSelect;
    private void Awake()
    {
        bg.onClick.AddListener(()=> {
            gameObject.SetActive(false);
        });
        for (int i = 0; i < content.childCount; i++)
        {
            // The button's object name serves as the skin id passed to SkinOnSelect.
            string name = content.GetChild(i).GetComponent<Button>().name;
            content.GetChild(i).GetComponent<Button>().onClick.AddListener(() => {
                SkinOnSelect(name);
            });
        }
    }


    internal void show(string name)
    {
        Debug.Log("皮肤选择界面打开");
        gameObject.SetActive(true);
    }
}
