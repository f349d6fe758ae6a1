/*
 * Persistent sound player with one looping BGM source and one effect source as children; mute
 * flags are read from PlayerPrefs and applied again after each toggle, clip change or reset.
 */
using UnityEngine;

/// <summary>
/// 배경음과 효과음. 음소거 여부는 PlayerPrefs 에 isMuteBGM / isMuteEffect 키로 남는다 (0 = 소리 켬).
/// </summary>
public class SoundManager : MonoBehaviour
{
    public enum AudioBGM
    {
        scene_BGM_forest,
        my_little_angry_finger,
    }

    private static SoundManager instance = null;

    /// <summary>
    /// These strings are the PlayerPrefs key names, not flag values; PlayAudioSound also reads
    /// isMuteEffect through Instance.
    /// </summary>
    public string isMuteBGM = "isMuteBGM";
    public string isMuteEffect = "isMuteEffect";

    public AudioSource BGM;
    public AudioSource Effect;

    public static SoundManager Instance
    {
        get
        {
            // Lazily creates a persistent object; Awake runs inside AddComponent, so both audio
            // sources exist before the instance is returned.
            if (instance == null)
            {
                GameObject go = new GameObject("SoundManager");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<SoundManager>();
            }
            return instance;
        }
    }

    void Awake()
    {
        BGM = new GameObject("BGM").AddComponent<AudioSource>();
        BGM.transform.SetParent(transform);
        BGM.loop = true;
        Effect = new GameObject("Effect").AddComponent<AudioSource>();
        Effect.transform.SetParent(transform);
        ApplyMute();
    }

    void ApplyMute()
    {
        BGM.mute = PlayerPrefs.GetInt(isMuteBGM, 0) != 0;
        Effect.mute = PlayerPrefs.GetInt(isMuteEffect, 0) != 0;
    }

    public void SetMuteBGM()
    {
        // Flips the stored flag: 0 becomes 1 and any nonzero value becomes 0, e.g. a missing key
        // reads 0 and is written as 1, muted.
        PlayerPrefs.SetInt(isMuteBGM, PlayerPrefs.GetInt(isMuteBGM, 0) == 0 ? 1 : 0);
        ApplyMute();
    }

    public void SetMuteEffect()
    {
        PlayerPrefs.SetInt(isMuteEffect, PlayerPrefs.GetInt(isMuteEffect, 0) == 0 ? 1 : 0);
        ApplyMute();
    }

    public void ShowAudioBGM(AudioBGM bgm)
    {
        // The clip path is "Sound/" plus the enum member name, e.g. Sound/scene_BGM_forest.
        BGM.clip = SundriesFunc.LoadResource<AudioClip>("Sound/" + bgm.ToString());
        ApplyMute();
        BGM.Play();
    }

    public void ResetSound()
    {
        BGM.Stop();
        Effect.Stop();
        Effect.gameObject.SetActive(true);
        ApplyMute();
    }
}
