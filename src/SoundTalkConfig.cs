/*
 * Plays voice clips by name. play compares the name with each clip field and sends a matching clip
 * to playMusic, which plays it on a new child AudioSource. An unknown name plays nothing.
 */
using UnityEngine;

public class SoundTalkConfig : MonoBehaviour
{
    public static SoundTalkConfig Instance;
    public AudioClip CG_M;
    public AudioClip CG_F;
    public AudioClip skill_reimu;
    public AudioClip skill_marisa;
    public AudioClip skill_scientist;
    public AudioClip skill_businessman;
    public AudioClip skill_idol;
    private AudioSource music;
    public static float volume = 0.7f;

    private void Awake()
    {
        music = this.gameObject.AddComponent<AudioSource>();
        // Static play and playMusic go through Instance, so they need a SoundTalkConfig that has
        // already run Awake; the last one to wake is used.
        Instance = this;
    }

    public static void play(string sound)
    {
        // Each name check is a separate if, so the name is compared against every clip name.
        if ("CG_M".Equals(sound))
            playMusic(Instance.CG_M);
        if ("CG_F".Equals(sound))
            playMusic(Instance.CG_F);
        if ("skill_reimu".Equals(sound))
            playMusic(Instance.skill_reimu);
        if ("skill_marisa".Equals(sound))
            playMusic(Instance.skill_marisa);
        if ("skill_scientist".Equals(sound))
            playMusic(Instance.skill_scientist);
        if ("skill_businessman".Equals(sound))
            playMusic(Instance.skill_businessman);
        if ("skill_idol".Equals(sound))
            playMusic(Instance.skill_idol);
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
        // Uses this class's own static volume, which is separate from SoundConfig.volume.
        auc.volume = volume;
        auc.Play();

    }


}
