/*
 * A numbered tab button that shows a one-based number, reports its zero-based index through
 * OnClick when pressed, and switches between a dark selected look and a faded light look.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CardIndexItem : MonoBehaviour
{
    Color color1 = new Color(1, 1, 1, 0.7f);
    Color color2 = new Color(0, 0, 0, 1);

    Color txtColor1 = new Color(0.2f, 0.2f, 0.2f, 1);
    Color txtColor2 = new Color(1, 1, 1, 0.8f);


    public Image image;
    public Text num;

    Button btn;
    public int index;
    public Action<int> OnClick;
    void Awake()
    {
        image = transform.GetComponent<Image>();
        num = transform.GetChild(0).GetComponent<Text>();
        btn = transform.GetComponent<Button>();
        btn.onClick.AddListener(() =>
        {
            // OnClick has no null check, so it must be assigned before the first click.
            OnClick(index);
        });
    }

    internal void setIndex(int i)
    {
        this.index = i;
        // The stored index stays zero-based while the label is one-based: setIndex(0) shows "1".
        num.text = "" + (i + 1);
    }

    public void setActive(bool flag)
    {
        image.color = flag ? color2 : color1;
        num.color = flag ? txtColor2 : txtColor1;
    }
}
