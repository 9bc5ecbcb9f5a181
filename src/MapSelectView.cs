/*
 * Opens the map story panel on top when the select button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapSelectView : MonoBehaviour
{
    public Button selectBtn;
    private void Awake()
    {
        selectBtn.onClick.AddListener((() =>
        {
            // 打开关卡玩法解释
            UIManager.Instance.PushPanel("mapStory");
        }));
    }
}
