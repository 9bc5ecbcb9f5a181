/*
 * Hidden debug console that collects log lines while GlobalData.ISTEST is set. showBtn toggles it,
 * and testBtn calls the room test endpoint. Awake hides the panel and makes it Instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class TestPanel : MonoBehaviour
{
    public static TestPanel Instance = new TestPanel();
    public InputField info;
    public Button showBtn;
    public Button testBtn;
    void Awake()
    {
        info.text = "";
        showBtn.onClick.AddListener(() => { gameObject.SetActive(!gameObject.activeInHierarchy); });
        testBtn.onClick.AddListener(() => { Test(); });
        gameObject.SetActive(false);
        Instance = this;
    }

    private MainService mainService = new MainService();
    public void Test()
    {
        Instance.append("正在测试通道...");
        mainService.roomTest((res) =>
        {

        });
    }

    public void append(string txt)
    {
        if (GlobalData.ISTEST)
        {
            // Once the log passes 10000 characters, it is wiped before the new line is added.
            if (info.text.Length > 10000)
            {
                info.text = "";
            }
            info.text = info.text + "\r\n" + txt;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
