/*
 * A lazily created singleton that owns panel prefabs and a stack of open panels. The constructor
 * maps a type key to each prefab path under Resources/panels. GetPanel instantiates a panel under
 * the canvas and caches it until Reset. PushPanel hides the top panel and shows the new one;
 * PopPanel hides the top and shows the one beneath again. It also loads sprites and prefabs from
 * Resources and clears child objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Newtonsoft.Json;
/// <summary>
/// UI管理器：
///     1. 提供访问UI元素的接口
///     2. 管理所有的面板
///     3. 管理整个UI层级关系     
/// </summary>
public class UIManager
{
    private Dictionary<string, string> panelPathDict;//存储所有面板路径
    /// <summary>
    /// Cached panel instances by type, reused on every push, so a panel keeps its state between
    /// visits.
    /// </summary>
    private Dictionary<string, BasePanel> panelDict;//保存实例化的面板GameObject身上的BasePanel组件
    /// <summary>
    /// Only the top panel is shown; the panels below it have had OnExit called.
    /// </summary>
    private Stack<BasePanel> panelStack;//当前所有的界面
    private static UIManager instance;
    private Transform canvasTransform;
    /// <summary>
    /// 获取UIManager实例
    /// </summary>
    public static UIManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new UIManager();

            }
            return instance;
        }
    }

    /// <summary>
    /// 获取canvas
    /// </summary>
    public Transform CanvasTransform
    {
        get
        {
            if (canvasTransform == null)
            {
                // Found by hierarchy path on first use and then cached, so an object at
                // Root/Canvas must exist.
                canvasTransform = GameObject.Find("Root/Canvas").GetComponent<Transform>();
            }
            return canvasTransform;
        }
    }

    public void Reset()
    {
        // Reset only forgets the stack and cache without destroying panel objects, so later pushes
        // instantiate new copies.
        panelStack = null;
        panelDict = null;
    }

    private UIManager()
    {
        panelPathDict = new Dictionary<string, string>();
        // Runs once, on first Instance access, and loads every prefab in the Resources folder
        // "panels".
        GameObject[] prefabs = Resources.LoadAll<GameObject>("panels");
        foreach (GameObject prefab in prefabs)
        {
            string name = prefab.name;
            // Each prefab name must contain "Panel" after at least one character; otherwise
            // Substring gets a negative length and throws.
            int index = name.IndexOf("Panel");
            // Example: "StartPanel" has index 5, giving "s" + "tart" = "start", mapped to
            // "panels/StartPanel".
            String type = name.Substring(0,1).ToLower() + name.Substring(1, index-1);
            String path = "panels/" + name;
            // Add throws if two prefabs yield the same key.
            panelPathDict.Add(type, path);
            Debug.Log(type+":"+ path);

        }
    }

    internal Sprite getAvatarSprite(string name)
    {
        // A blank name falls back to the avatar sprite named "0".
        return loadSprite("images/avatar/" + ( StrUtil.isBlank(name)? "0":name));
    }

    /// <summary>
    /// 返回当前活动的面板
    /// </summary>
    /// <returns></returns>
    public BasePanel getTopPanel()
    {
        // Expects at least one pushed panel; a null or empty stack throws.
        return this.panelStack.Peek();
    }

    /// <summary>
    /// 推入新窗体
    /// </summary>
    /// <param name="panel"></param>
    public BasePanel PushPanel(string panelType)
    {
        if (panelStack == null)
        {
            panelStack = new Stack<BasePanel>();
        }
        //隐藏之前显示的界面
        if (panelStack.Count > 0)
        {
            BasePanel topPanel = panelStack.Peek();
            topPanel.OnExit();
        }
        //显示当前的界面
        BasePanel panel = GetPanel(panelType);
        panelStack.Push(panel);
        // The sibling index equals stack depth, e.g. the third push gets index 3, so later pushes
        // are drawn above earlier ones.
        panel.transform.SetSiblingIndex(panelStack.Count);//设置显示的界面的层级，最后push的界面排最后层，位于最上层
        panel.OnEnter();
        Debug.Log("push panel " + panel);
        return panel;
    }

    /// <summary>
    /// 推出当前窗体
    /// </summary>
    public void PopPanel()
    {

        if (panelStack == null)
        {
            panelStack = new Stack<BasePanel>();
        }
        // Popping an empty stack does nothing.
        if (panelStack.Count <= 0) return;

        //关闭栈顶面板显示
        BasePanel topPanel = panelStack.Pop();
        topPanel.OnExit();

        //继续显示下一个面板
        if (panelStack.Count <= 0) return;
        BasePanel nextPanel = panelStack.Peek();
        // The revealed panel gets OnEnter again, so its show logic reruns on each return.
        nextPanel.OnEnter();
    }


    /// <summary>
    /// 关闭所有
    /// </summary>
    public void PopAllPanel()
    {
        // Pops one panel at a time so each OnExit runs; each reveal along the way briefly calls
        // OnEnter on the next panel.
        while (panelStack != null && panelStack.Count > 0)
        {
            this.PopPanel();
        }
    }

    /// <summary>
    /// 根据面板名字得到实例化的面板
    /// </summary>
    /// <param name="panelName"></param>
    /// <returns></returns>
    public BasePanel GetPanel(string panelType)
    {
        if (panelDict == null)
        {
            panelDict = new Dictionary<string, BasePanel>();

        }

        BasePanel panel = panelDict.NewTryGetValue(panelType);

        // Only the first request for a type instantiates the prefab; later requests return the
        // cached component.
        if (panel == null)
        {
            GameObject instPanel = GameObject.Instantiate(Resources.Load<GameObject>(panelPathDict.NewTryGetValue(panelType)));
            // Passing false keeps the prefab's local layout under the canvas.
            instPanel.transform.SetParent(CanvasTransform, false);
            panel = instPanel.GetComponent<BasePanel>();
            // IsPanel compares against the PanelType set here.
            panel.PanelType = panelType;
            panelDict.Add(panelType, panel);
        }
        return panel;
    }

    public GameObject instantiate(string path)
    {
        return GameObject.Instantiate(Resources.Load<GameObject>(path)) ;
    }

    public Sprite loadSprite(string path)
    {
        // Returns null when no Sprite exists at the path.
        return Resources.Load(path, typeof(Sprite)) as Sprite;
    }

    /// <summary>
    /// 简洁的牌图
    /// </summary>
    public Sprite loadCardSprite(string code)
    {
        return loadSprite("images/Card/Card2_1/"+code);
    }

    internal Sprite loadNumSprite(string num)
    {
        if (num == null)
        {
            return null;
        }
        // The number is the sprite name, e.g. "3" loads images/icons/numbers/3.
        return loadSprite("images/icons/numbers/" + num);
    }

    /// <summary>
    /// 清空所有子物体
    /// </summary>
    /// <param name="transform"></param>
    public void ClearAllChild(Transform transform)
    {
        if (transform == null)
        {
            return;
        }
        // Destroy is deferred to the end of the frame, so GetChild(i) stays valid during the loop;
        // DetachChildren then empties the child list at once.
        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject.Destroy(transform.GetChild(i).gameObject);
        }
        transform.DetachChildren();//取消父子关系
    }

    /// <summary>
    /// 判断正在运行的面板
    /// </summary>
    /// <param name="panelType"></param>
    /// <returns></returns>
    public bool IsPanel(string panelType)
    {
        // Returns false on a null or empty stack instead of throwing.
        return panelStack != null && panelStack.Count > 0 && panelStack.Peek().PanelType == panelType;
    }


    /// <summary>
    /// 禁用组件
    /// </summary>
    /// <param name="objs"></param>
    public void setActiveFalse(Component[] objs)
    {
        foreach (Component c in objs)
        {
            c.gameObject.SetActive(false);
        }
    }



}
