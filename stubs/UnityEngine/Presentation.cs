// Stand-in for Unity's presentation parts: plain components that keep their state; nothing is drawn or heard.
namespace UnityEngine
{
    /// <summary>
    /// Of these components only Animation changes by itself, on each Engine.Tick; the rest change
    /// only when called.
    /// </summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float orthographicSize = 5f;
        public bool orthographic;
        public int cullingMask = -1;
        public float depth;
        public Color backgroundColor = Color.black;

        /// <summary>
        /// Returns whichever Camera FindObjectOfType finds, with no check of the MainCamera tag
        /// that Unity requires.
        /// </summary>
        public static Camera main { get { return Object.FindObjectOfType<Camera>(); } }

        // Perspective projection on the screen: x, y in pixels, z the distance in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float half = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * local.z;
            if (half == 0f) half = 1f;
            float aspect = (float)Screen.width / Screen.height;
            return new Vector3((local.x / (half * aspect) + 1f) * 0.5f * Screen.width, (local.y / half + 1f) * 0.5f * Screen.height, local.z);
        }
    }

    public class AudioListener : Behaviour { }

    public static class RenderSettings
    {
        public static Material skybox;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        [System.NonSerialized] bool playing;

        public bool isPlaying { get { return playing; } }

        public void Play() { playing = clip != null; }

        public void Stop() { playing = false; }

        /// <summary>
        /// Does nothing here; Unity plays the clip once over whatever is already playing.
        /// </summary>
        public void PlayOneShot(AudioClip oneShot) { }
    }

    public class ParticleSystem : Component
    {
        [System.NonSerialized] bool alive;

        /// <summary>
        /// Stays true from Play until Stop, whereas Unity's turns false once the system has
        /// finished and no particles remain.
        /// </summary>
        public bool IsAlive() { return alive; }

        public bool IsAlive(bool withChildren) { return alive; }

        public bool playOnAwake = true;
        public float duration = 1f;
        public float startLifetime = 1f;

        public void Play() { alive = true; }

        public void Stop() { alive = false; }

        public void Stop(bool withChildren) { alive = false; }
    }
}

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material();
        public Material sharedMaterial;
        public Material[] materials = new Material[0];
    }

    public class MeshRenderer : Renderer { }

    // The collider a walking character moves with: Move changes the position.
    public class CharacterController : Behaviour
    {
        public Vector3 center;

        /// <summary>
        /// Moves by the whole motion with no collision, slope or step handling and returns nothing;
        /// Unity's stops at colliders and returns CollisionFlags.
        /// </summary>
        public void Move(Vector3 motion) { transform.position += motion; }
    }

    public class SkinnedMeshRenderer : Renderer { }

    public enum WrapMode { Default, Once, Loop, PingPong, ClampForever }

    public enum AnimationBlendMode { Blend, Additive }

    public enum AnimationCullingType { AlwaysAnimate, BasedOnRenderers }

    public class AnimationClip : Object
    {
        public float length = 1f;
        public WrapMode wrapMode;
    }

    public class AnimationState
    {
        public string name;
        public AnimationClip clip;
        public float time;
        public float speed = 1f;
        public float length { get { return clip != null ? clip.length : 1f; } }
        public float normalizedTime { get { return length > 0f ? time / length : 1f; } set { time = value * length; } }
        public WrapMode wrapMode;
        public bool enabled;
        public int layer;
        public AnimationBlendMode blendMode;
        [System.NonSerialized] public readonly System.Collections.Generic.List<Transform> mixingTransforms = new System.Collections.Generic.List<Transform>();

        public void AddMixingTransform(Transform mix, bool recursive = true) { mixingTransforms.Add(mix); }
    }

    // Plays named states over time; a state ends after its clip's length unless it loops.
    public class Animation : Behaviour, System.Collections.IEnumerable
    {
        [System.NonSerialized] readonly System.Collections.Generic.Dictionary<string, AnimationState> states = new System.Collections.Generic.Dictionary<string, AnimationState>();
        [System.NonSerialized] AnimationState playing;
        public AnimationClip clip;
        public WrapMode wrapMode;
        public bool playAutomatically = true;
        public AnimationCullingType cullingType;

        public System.Collections.IEnumerator GetEnumerator() { return new System.Collections.Generic.List<AnimationState>(states.Values).GetEnumerator(); }

        /// <summary>
        /// An unknown name makes and stores a new state with a blank clip of length 1; Unity
        /// returns null for it.
        /// </summary>
        public AnimationState this[string name]
        {
            get
            {
                AnimationState s;
                if (!states.TryGetValue(name, out s))
                {
                    s = new AnimationState();
                    s.name = name;
                    s.clip = new AnimationClip();
                    s.clip.name = name;
                    states[name] = s;
                }
                return s;
            }
        }

        public void AddClip(AnimationClip c, string newName) { this[newName].clip = c; }

        public AnimationClip GetClip(string name) { return this[name].clip; }

        public bool Play() { return clip != null && Play(clip.name); }

        public bool Play(string animation)
        {
            playing = this[animation];
            playing.time = 0f;
            playing.enabled = true;
            Engine.Tick -= Advance;
            Engine.Tick += Advance;
            return true;
        }

        public bool CrossFade(string animation) { return Play(animation); }

        public bool CrossFade(string animation, float fadeLength) { return Play(animation); }

        public void Stop()
        {
            if (playing != null) playing.enabled = false;
            playing = null;
        }

        public void Stop(string name)
        {
            if (playing != null && playing.name == name) Stop();
        }

        public bool IsPlaying(string name) { return playing != null && playing.name == name && playing.enabled; }

        public bool isPlaying { get { return playing != null && playing.enabled; } }

        // The clip on screen, for the screen dump.
        internal string playingName { get { return isPlaying ? playing.name : null; } }

        void Advance()
        {
            if (destroyed) { Engine.Tick -= Advance; return; }
            if (playing == null || !playing.enabled || !isActiveAndEnabled) return;
            playing.time += Time.deltaTime * playing.speed;
            WrapMode mode = playing.wrapMode != WrapMode.Default ? playing.wrapMode : wrapMode;
            if (playing.time >= playing.length && mode != WrapMode.Loop && mode != WrapMode.PingPong && mode != WrapMode.ClampForever)
                playing.enabled = false;
        }
    }

    public class Animator : Behaviour
    {
        [System.NonSerialized] public readonly System.Collections.Generic.List<string> triggers = new System.Collections.Generic.List<string>();
        [System.NonSerialized] readonly System.Collections.Generic.Dictionary<string, object> parameters = new System.Collections.Generic.Dictionary<string, object>();
        public float speed = 1f;

        public void SetTrigger(string name) { triggers.Add(name); }

        public void ResetTrigger(string name) { triggers.Remove(name); }

        public void SetBool(string name, bool value) { parameters[name] = value; }

        public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && (bool)v; }

        public void SetFloat(string name, float value) { parameters[name] = value; }

        public void SetInteger(string name, int value) { parameters[name] = value; }

        public void Play(string stateName) { triggers.Add(stateName); Play(Animator.StringToHash(stateName)); }

        [System.NonSerialized] int stateHash;

        public void Play(int stateNameHash) { stateHash = stateNameHash; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { fullPathHash = stateHash }; }

        /// <summary>
        /// Uses string.GetHashCode, which .NET randomizes per process, so hashes differ between
        /// runs, unlike Unity's fixed hash.
        /// </summary>
        public static int StringToHash(string name) { return name.GetHashCode(); }
    }

    public struct AnimatorStateInfo
    {
        public int fullPathHash;
    }

    public static class QualitySettings
    {
        static int level = 2;

        public static int GetQualityLevel() { return level; }

        public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            level = index;
            Debug.Log("QualitySettings level " + index);
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// System.Text.Json with IncludeFields also writes public properties and skips private
        /// [SerializeField] fields, whereas Unity's JsonUtility takes public and [SerializeField]
        /// fields only.
        /// </summary>
        static readonly System.Text.Json.JsonSerializerOptions options = new System.Text.Json.JsonSerializerOptions { IncludeFields = true };

        public static string ToJson(object obj) { return System.Text.Json.JsonSerializer.Serialize(obj, obj.GetType(), options); }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, System.Type type) { return System.Text.Json.JsonSerializer.Deserialize(json, type, options); }
    }
}
