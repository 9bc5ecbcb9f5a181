/*
 * Tutorial screen that plays one video clip per tab button and closes with the exit button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class TutorialPanel : BasePanel
{
    public Button exitBtn;
    public Transform buttonGroup;
    public VideoPlayer videoPlayer;
    public VideoClip[] clips;
    public Color color1;
    public Color color2;

    private int index;
    private void Awake()
    {
        exitBtn.onClick.AddListener(() => { UIManager.Instance.PopPanel(); });
        // Starts on the first clip.
        setIndex(index);
    }

    public void setIndex(int idx)
    {
        index = idx;
        for (var i = 0; i < buttonGroup.childCount; i++)
        {
            var image = buttonGroup.GetChild(i).GetComponent<Image>();
            // Button i gets color1 when it is the chosen index and color2 otherwise; idx must be a
            // valid index into clips.
            image.color = idx == i ? color1 : color2;
        }
        videoPlayer.Stop();
        videoPlayer.clip = clips[idx];
        videoPlayer.Play();
    }
}
