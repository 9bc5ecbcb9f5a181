using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MoveAB : MonoBehaviour
{


    /// <summary>
    /// Static, so every MoveAB shares this state, and each Start resets it to true.
    /// </summary>
    public static bool isOpen;
    // Start is called before the first frame update
    void Start()
    {
        isOpen = true;
    }

    // Update is called once per frame
    void Update()
    {
       
    }
    /// <summary>
    /// Opening moves to z = -a in 0.5 s; closing returns to 0 in 1 s and hides TalkTips.
    /// </summary>
    public void MoveToA(float a)
    {
        if (isOpen)
        {
            transform.DOMoveZ(-a, 0.5f).SetEase(Ease.OutQuart);
            isOpen = false;

        }
        else if (!isOpen)
        {
           transform.DOMoveZ(0f, 1).SetEase(Ease.OutQuad);
            isOpen = true;
            ChatSubPanel.TalkTips.SetActive(false);


        }
    }
}
