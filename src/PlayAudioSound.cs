using UnityEngine;

/// <summary>
/// UI 나 이펙트에 붙어 효과음을 낸다. 효과음이 꺼져 있으면 내지 않는다.
/// </summary>
public class PlayAudioSound : MonoBehaviour
{
    public enum enumType
    {
        PlayOnce,
        Play3DSound,
    }

    public enumType audioBGM = enumType.PlayOnce;
    public AudioClip clip;
    public bool isPlay = false;

    public void ShowEffect()
    {
        if (PlayerPrefs.GetInt(SoundManager.Instance.isMuteEffect, 0) != 0)
            return;

        AudioSource source = GetComponent<AudioSource>();
        if (source == null)
            source = gameObject.AddComponent<AudioSource>();
        source.clip = clip;
        source.Play();
        isPlay = true;
    }
}
