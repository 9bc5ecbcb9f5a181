/*
 * Shows the player's story page and profile header. On entering, it loads the last entry of
 * GlobalData.MYSTORYIDX through MainService.getStory, prints it with StoryComponent, and only then
 * sets the prev/next buttons. The static curPageChapter and curPageSection hold the page on show,
 * and other views read them. The static LoadStoryAction and InitUserInfo let other code reload the
 * story or the header; they are subscribed in Awake and removed in OnDestroy. Paging walks
 * MYSTORYIDX by index and clamps at both ends.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GameUserPanel : BasePanel
{
    /// <summary>
    /// Both stay at -1 until a story is first loaded; calling initStoryPanel with null reloads
    /// whatever these two values hold.
    /// </summary>
    public static int curPageChapter = -1;
    public static int curPageSection = -1;
    public StoryComponent storyPanel;

    public Button prevBtn;
    public Button nextBtn;

    public Text nickName;
    public Text point;
    /// <summary>
    /// 头像
    /// </summary>
    public Button btnFace;
    public UserInfoView userInfoView;
    public ResponseView responseView;
    public static Action<StoryVO> LoadStoryAction;
    public static Action InitUserInfo;

    private MainService mainService = new MainService();
    private CommonService commonService = new CommonService();
    private void Awake() {
        btnFace.onClick.AddListener(() => {
            userInfoView.initData(GlobalData.USERVO, true);
        });

        // These subscribe to static events in Awake; OnDestroy removes them.
        UserInfoView.ChangeAvatarAction += ChangeAvatarAction;
        LoadStoryAction += initStoryPanel;
        InitUserInfo += initUserPanel;
    }

    private void OnDestroy() {
        UserInfoView.ChangeAvatarAction -= ChangeAvatarAction;
        LoadStoryAction -= initStoryPanel;
        InitUserInfo -= initUserPanel;
    }


    public override void OnEnter()
    {
        base.OnEnter();
        init();
    }

    private void init()
    {
        //story
        initStoryPanel(GlobalData.MYSTORYIDX[GlobalData.MYSTORYIDX.Count-1]);
        initUserPanel();
    }
    /// <summary>
    /// user基础数据
    /// </summary>
    private void initUserPanel() {
        nickName.text = "主角:"+GlobalData.USERVO.name;
        point.text = "积分："+GlobalData.USERVO.point;
        btnFace.transform.GetChild(0).GetComponent<Image>().sprite = UIManager.Instance.getAvatarSprite(GlobalData.USERVO.avatar);
    }

    private void ChangeAvatarAction(UnityEngine.Sprite obj)
    {
        btnFace.transform.GetChild(0).GetComponent<Image>().sprite = obj;

    }

    /// <summary>
    /// 剧情基础数据
    /// </summary>
    private void initStoryPanel(StoryVO storyVO = null)
    {
        if (storyVO != null) {
            curPageChapter = storyVO.chapter;
            curPageSection = storyVO.section;
        }
        // Buttons are set only in the callback, so they change after the story text has arrived.
        mainService.getStory(curPageChapter,curPageSection,(s)=> {
            //初始化打印
            storyPanel.PrintWord(s);
            setStoryPage();
        });
        
    }
    private void setStoryPage()
    {
        prevBtn.gameObject.SetActive(false);
        nextBtn.gameObject.SetActive(false);
        int curChapter = GlobalData.MYSTORYIDX[0].chapter;
        int curSection = GlobalData.MYSTORYIDX[0].section;
        // Next shows while the user's own progress is beyond the page, e.g. user at 2-3 and page
        // 2-1 shows it, user at 2-1 hides it.
        if(GlobalData.USERVO.chapter > curPageChapter || (GlobalData.USERVO.chapter == curPageChapter && GlobalData.USERVO.section > curPageSection))
        {
            nextBtn.gameObject.SetActive(true);
        }
        // Prev shows while the page is beyond the first entry of MYSTORYIDX, e.g. first entry 1-1
        // and page 1-2.
        if (curPageChapter > curChapter || (curPageChapter == curChapter && curPageSection > curSection))
        {
            prevBtn.gameObject.SetActive(true);
        }
    }

    public void storyPageAdd(int step)
    {
        int idx = -1;
        int len = GlobalData.MYSTORYIDX.Count;
        for (int i = 0; i < len; i++)
        {
            if (curPageChapter == GlobalData.MYSTORYIDX[i].chapter && curPageSection == GlobalData.MYSTORYIDX[i].section)
            {
                idx = i;
                break;
            }
        }
        // If the page isn't found, idx stays -1, so step +1 lands on index 0 and step -1 gives -2,
        // which is clamped to 0.
        idx += step;

        if (idx < 0)
        {
            idx = 0;
        }
        if(idx > len - 1)
        {
            idx = len - 1;
        }

        initStoryPanel(GlobalData.MYSTORYIDX[idx]);

    }

    public void openResponse()
    {
        responseView.init((res) =>
        {
            UnityEngine.Debug.Log(res);
            // Blank answers and answers of five characters or fewer are only logged and never
            // submitted.
            if (StrUtil.isNotBlank(res) && res.Length > 5)
            {
                mainService.submitResponse(res, (d) =>
                {
                    UnityEngine.Debug.Log(d);

                });
            }
            else
            {
                UnityEngine.Debug.Log("长度不够");
            }
        });
    }
}
public class StoryComponent : MonoBehaviour
{
    public Text title;
    public Text chapter;
    public ScrollRect scrollRect;
    private Text myText;

    void Start()
    {
        myText = GetComponent<Text>();
    }

    public void PrintWord(StoryVO storyVO)
    {
        // Stops any DOTween tween on the text without completing it, so an old tween can't keep
        // writing over the new content.
        if (myText.text.Length > 0) {
            myText.DOKill(false);
            myText.text = "";
        }
        string src = storyVO.content;
        // An empty title falls back to a default heading.
        string tit = storyVO.title == ""?"剧情简述":storyVO.title;
        chapter.text = storyVO.chapter+"-"+ storyVO.section;
        title.text = tit;
        myText.text = src;
    }


    // Update is called once per frame
    void Update()
    {
    }

}
