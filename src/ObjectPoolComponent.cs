/*
 * Tracks one pooled instance for ObjectPoolMng. PoolDestroy hands it back to the manager at once
 * or after a delay, and Update destroys the GameObject once its particle systems or audio finish.
 * OnDestroy reports the loss to the manager unless destroyCallPoolManager is set.
 */
using UnityEngine;
using System.Collections;

public class ObjectPoolComponent : MonoBehaviour
{
    public ObjectPoolMng.PoolInfo poolInfo;
    /// <summary>
    /// While true, which is its initial value, PoolDestroy does nothing.
    /// </summary>
    public bool destroyed = true;
    private bool doCoroutine = false;

    public bool destroyCallPoolManager = false;

    //EffectObj에 사용
    private ParticleSystem particleSystem;
    private ParticleSystem[] particleSystems;
    private AudioSource audio;
    private PlayAudioSound sound;

    public void Initialize(ObjectPoolMng.PoolInfo pool)
    {
        poolInfo = pool;
    }

    private void Start()
    {
        particleSystem = GetComponentInChildren<ParticleSystem>();
        particleSystems = GetComponentsInChildren<ParticleSystem>();
        // Objects carrying UISingleBase skip the AudioSource lookup, so the audio check below
        // never destroys them.
        if (GetComponent<UISingleBase>() == null)
        {
            audio = GetComponentInChildren<AudioSource>();
        }
        if (GetComponent<PlayAudioSound>() != null)
        {
            sound = GetComponent<PlayAudioSound>();
        }
    }

    #region Update Function
    private void Update()
    {
        // The first particle system only gates the check; any live one among the children returns
        // early, which also skips the audio checks this frame.
        if (particleSystem)
        {
            foreach (var ps in particleSystems)
            {
                if (ps.IsAlive())
                    return;
            }
            Destroy(gameObject);
        }
        if (audio && !audio.isPlaying)
        {
            Destroy(gameObject);
        }
        if (sound && sound.isPlay == true && sound.audioBGM == PlayAudioSound.enumType.Play3DSound)
        {
            Destroy(gameObject);
        }
    }
    #endregion

    #region Public Func
    /// <summary>
    /// Pool 관련 PoolDestroy 후 SAR Action이 들어가있어 삭제하는 문제로 인해 예외 처리
    /// </summary>
    public void PoolDestroy(float destroyTimer = 0f)
    {
        if (destroyed)
            return;

        // A pending delayed return is stopped first, so only the latest request takes effect;
        // StopCoroutine by name stops only coroutines started by name.
        if (doCoroutine)
        {
            StopCoroutine("DelayedPoolDestroy");
            doCoroutine = false;
        }

        if (destroyTimer == 0f)
            Singleton<ObjectPoolMng>.Instance.Destroy(this);
        else
            StartCoroutine("DelayedPoolDestroy", destroyTimer);
    }
    
    IEnumerator DelayedPoolDestroy(float destroyTimer)
    {
        doCoroutine = true;
        yield return new WaitForSeconds(destroyTimer);
        doCoroutine = false;
        Singleton<ObjectPoolMng>.Instance.Destroy(this);
    }
    #endregion

    #region Private Func
    private void OnDestroy()
    {
        if (destroyCallPoolManager == false)
            Singleton<ObjectPoolMng>.Instance.MarkLossPool(poolInfo);
    }
    #endregion
}
