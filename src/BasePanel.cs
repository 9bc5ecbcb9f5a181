/*
 * Base for UI panels. OnEnter makes the object active and its CanvasGroup visible and clickable,
 * and OnExit reverses that. The helper methods forward to UIManager's panel stack or toggle a
 * given object.
 */
using UnityEngine;
/// <summary>
/// 所有的面板的基类，用于定义生命周期函数
/// </summary>
public class BasePanel : MonoBehaviour
{
    string type;
    /// <summary>
    /// Set by UIManager.GetPanel to the key the panel was created under; IsPanel compares against
    /// it.
    /// </summary>
    public string PanelType { get; set; }

    CanvasGroup canvasGroup;
    /// <summary>
    /// 显示
    /// </summary>
    public virtual void OnEnter()
    {
        this.transform.gameObject.SetActive(true);
        if (canvasGroup == null)
        {
            // The CanvasGroup is fetched on the first OnEnter and cached, so OnExit expects
            // OnEnter to have run first.
            canvasGroup = this.GetComponent<CanvasGroup>();
        }
        canvasGroup.alpha = 1;
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
    }
    /// <summary>
    /// 隐藏
    /// </summary>
    public virtual void OnExit()
    {
        canvasGroup.alpha = 0;
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
        this.transform.gameObject.SetActive(false);
    }


    public void showPanel(string panelType)
    {
        UIManager.Instance.PushPanel(panelType);
    }
    public void closePanel()
    {
        UIManager.Instance.PopPanel();
    }
    public void setActive(GameObject gameObject)
    {
        gameObject.SetActive(true);
    }
    public void setNotActive(GameObject gameObject)
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Empty hook that subclasses override.
    /// </summary>
    public virtual void init()
    {

    }

}
