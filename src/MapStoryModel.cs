/*
 * Panel whose close button pops it off the UI stack.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapStoryModel : BasePanel
{
    public Button closeBtn;

    private void Awake()
    {
        closeBtn.onClick.AddListener(() =>
        {
            UIManager.Instance.PopPanel();
        });
    }
}
