using System;
using UnityEngine;

/// <summary>
/// 매니저 싱글톤. Instance 는 처음 쓰일 때 비공개 생성자로 만들어진다.
/// rootHierarchy 는 매니저가 가진 오브젝트들의 부모로, 씬이 바뀌어도 남는다.
/// </summary>
public class Singleton<T> where T : class
{
    private static T instance = null;
    private static GameObject root = null;
    private static bool initialized = false;

    public static T Instance
    {
        get
        {
            if (instance == null)
                instance = (T)Activator.CreateInstance(typeof(T), true);
            return instance;
        }
    }

    public static bool isInitialized
    {
        get { return initialized; }
    }

    public static GameObject rootHierarchy
    {
        get
        {
            if (root == null)
            {
                root = new GameObject(typeof(T).Name);
                UnityEngine.Object.DontDestroyOnLoad(root);
            }
            return root;
        }
    }

    public virtual void Initialization()
    {
        initialized = true;
    }

    public virtual void Finalization()
    {
        initialized = false;
    }
}
