/*
 * Keeps one instance of each TF component in a dictionary keyed by concrete type. Initialization
 * creates the four TFs, each on its own GameObject under the singleton's root; GetTF looks them
 * up, and Finalization destroys their GameObjects. It also runs a timed Time.timeScale change that
 * Update counts down and then restores to 1.
 */
using UnityEngine;
using System.Collections.Generic;

public class TFMng : Singleton<TFMng>
{
    private TFMng() { }

    private Dictionary<System.Type, object> dicTFs = new Dictionary<System.Type, object>();

    public override void Initialization()
    {
        base.Initialization();

        CreateTF<UserInfoTF>();
        CreateTF<MatchingTF>();
        CreateTF<WealthTF>();
        CreateTF<GlobalResourceTF>();
    }

    public override void Finalization()
    {
        foreach (KeyValuePair<System.Type, object> target in dicTFs)
        {
            if (target.Value == null)
                continue;

            Component component = target.Value as Component;
            if (component == null)
                continue;

            if (component.gameObject)
            {
                Object.DestroyImmediate(component.gameObject);
            }
        }

        base.Finalization();
    }

    #region TF Create & Remove
    public void CreateTF<T>() where T : class
    {
        GameObject go = new GameObject(typeof(T).ToString());
        // The as-cast yields null when the added component does not implement ITFBase<T>, and
        // CreateTF then logs and returns without registering.
        ITFBase<T> tf = go.AddComponent(typeof(T)) as ITFBase<T>;

        if (tf == null)
        {
            Debug.LogError(string.Format("Can not Declaration Generic TF. {0}", typeof(T).ToString()));
            return;
        }

        go.transform.parent = Singleton<TFMng>.rootHierarchy.transform;

        AddTF(tf);
    }

	public void RemoveTF<T>() where T : class
	{
		Component component = dicTFs[typeof(T)] as Component;
		Object.DestroyImmediate(component.gameObject);
		dicTFs.Remove(typeof(T));
	}

    private void AddTF<T>(ITFBase<T> tf) where T : class
    {
        try
        {
            // Keyed by tf.GetType(), the concrete component type, so GetTF<T> finds it only under
            // that exact type. A second add of the same type makes Dictionary.Add throw, which is
            // caught and logged.
            dicTFs.Add(tf.GetType(), tf);
        }
        catch
        {
            Debug.LogError(string.Format("Already exist TF. {0} Declaration Generic", typeof(T).ToString()));
        }
    }

    //T 는 영구성을 가지고 ITFBase<T>를 상속 받는 클래스이여야.
    private void RemoveTF<T>(ITFBase<T> tf) where T : class
    {
        dicTFs.Remove(tf.GetType());
    }

    //Templete Function Factory 패턴. TF 반환.
    public T GetTF<T>() where T : class
    {
        try
        {
            // A missing key throws KeyNotFoundException, caught here so an absent TF reads as
            // null.
            return dicTFs[typeof(T)] as T;
        }
        catch { return null; }
    }
    #endregion

    //시간 관리 및 시간 싱크를 해결하기위한 구간.
    private float timeScaleDelta = 0f;

    public void Update()
    {
        ProcessTimeScale();
    }

    public void ChangeTimeScale(float scale, float delta)
    {
        Time.timeScale = scale;
        // Time.deltaTime is scaled, so the countdown is kept in scaled time: scale 0.5 with delta
        // 2 gives 1, about 2 real seconds. A scale of 0 gives 0, which ProcessTimeScale treats as
        // no countdown.
        timeScaleDelta = delta * scale;
    }

    private void ProcessTimeScale()
    {
        if (timeScaleDelta == 0)
            return;

        timeScaleDelta -= Time.deltaTime;
        if (timeScaleDelta <= 0f)
        {
            Time.timeScale = 1f;
            timeScaleDelta = 0f;
        }
    }
}
