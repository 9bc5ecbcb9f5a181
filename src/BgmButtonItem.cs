/*
 * Toggles the shared background track on SoundConfig.Instance.bgm from a UI button and tints the
 * button to match: color1 while paused or stopped, color2 while playing. startBgm and endBgm let
 * other code restart or stop the track and show or hide the button, reaching this object through
 * the static Instance set in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class BgmButtonItem : MonoBehaviour
{
    private Image bgmBtn;
    public Color color1 = new Color(0.8f, 0.8f, 0.8f);
    public Color color2 = new Color(0.953f, 0.718f, 0);
    void Awake()
    {
        bgmBtn = this.transform.GetComponent<Image>();
        bgmBtn.color = color1;
        bgmBtn.GetComponent<Button>().onClick.AddListener(() => { bgmBtnOnClick(); });
        Instance = this;
    }

    private void bgmBtnOnClick()
    {
        if (SoundConfig.Instance.bgm.isPlaying)
        {
            SoundConfig.Instance.bgm.Pause();
            bgmBtn.color = color1;
            Debug.Log(bgmBtn.color);
        }
        else {
            SoundConfig.Instance.bgm.Play();
            bgmBtn.color = color2;
            Debug.Log(bgmBtn.color);
        }
    }
    public void startBgm() {
        // Stop before Play makes the track start from the beginning instead of resuming where a
        // pause left it.
        SoundConfig.Instance.bgm.Stop();
        SoundConfig.Instance.bgm.Play();
        this.gameObject.SetActive(true);
        this.bgmBtn.color = color2;
    }
   public void endBgm() { 
        SoundConfig.Instance.bgm.Stop();
        this.bgmBtn.color = color1;
        this.gameObject.SetActive(false);
   }

    public static BgmButtonItem Instance;
}
