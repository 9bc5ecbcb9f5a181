/*
 * Holds sound effect clips set on the component and plays each clip through a new child object
 * with its own AudioSource. Because every call gets its own source, overlapping sounds do not cut
 * each other off.
 */
using UnityEngine;

public class SoundConfig : MonoBehaviour
{
    public static SoundConfig Instance;
    public AudioClip LoginBg;
    public AudioClip Button;
    public AudioClip PlayCard;
    public AudioClip UseSkill;
    public AudioClip FY;
    public AudioClip ShuffleCard;
    public AudioClip Attacking;
    public AudioClip RobCard;
    public AudioClip DrawCard;
    public AudioClip StartGame;
    public AudioClip DrawTX;
    public AudioClip lose;
    public AudioClip success;
    public AudioClip lifeMinus;
    private AudioSource music;
    public AudioSource bgm;
    public static float volume = 0.7f;

    private void Awake()
    {
        music = this.gameObject.AddComponent<AudioSource>();
        // playMusic goes through Instance, so a SoundConfig must have run Awake before any sound
        // plays; the last one to wake is used.
        Instance = this;
    }

    public static void playMusic(AudioClip clip)
    {
        GameObject obj = new GameObject();
        obj.transform.SetParent(Instance.transform);
        DelayDestroyItem ddi = obj.AddComponent<DelayDestroyItem>();
        // The child gets a DelayDestroyItem whose delay equals the clip length.
        ddi.delaySeconds = clip.length;

        AudioSource auc = obj.AddComponent<AudioSource>();
        auc.clip = clip;
        // The static volume is read at play time, so a change affects later sounds only.
        auc.volume = volume;
        auc.Play();

    }
}
