using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class WordOutPut : MonoBehaviour
{
    private Text myText;
    string txt;

    // Start is called before the first frame update
    void Start()
    {
        myText = GetComponent<Text>();
        PrintWord(myText.text);
    }

    // Update is called once per frame
    void Update()
    {
       
    }
    /// <summary>
    /// Clears the text, then reveals txt over 40 seconds with rich text tags honoured.
    /// </summary>
    public void PrintWord(string txt)
    {
        myText.text = null;
        myText.DOText(txt, 40f, true);
    }
}
