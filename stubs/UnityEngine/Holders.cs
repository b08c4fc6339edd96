// Stand-in for Unity's rendering, audio, animation and physics-body components: plain holders
// that keep what is set and draw, play or simulate nothing.
using System;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    /// <summary>A curve through its keys, linear between them and flat outside.</summary>
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve() : this(new Keyframe[0]) { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
        /// <summary>
        /// Keys are joined by straight lines here. Unity interpolates between keys along each key's
        /// tangents, so curves with curved keys give other values in Unity.
        /// </summary>
        public float Evaluate(float t)
        {
            if (keys.Length == 0) return 0f;
            if (t <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (t <= keys[i].time)
                {
                    var a = keys[i - 1]; var b = keys[i];
                    return b.time == a.time ? b.value : a.value + (b.value - a.value) * (t - a.time) / (b.time - a.time);
                }
            return keys[keys.Length - 1].value;
        }
    }

    public class AnimationState { public float normalizedTime { get; set; } }

    public class Animation : Behaviour
    {
        readonly System.Collections.Generic.Dictionary<string, AnimationState> states = new System.Collections.Generic.Dictionary<string, AnimationState>();
        public AnimationState this[string name] => states.TryGetValue(name, out var s) ? s : states[name] = new AnimationState();
        public void Play() { }
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        public bool IsName(string name) => stateName == name;
    }

    public class Animator : Behaviour
    {
        string state = "";
        public float speed { get; set; } = 1f;
        /// <summary>
        /// Only the state name is kept, and layer and normalizedTime are ignored. The Set methods
        /// below store nothing, so triggers and parameters never change the state as they would
        /// through a Unity Animator controller.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) => state = stateName;
        public void CrossFade(string stateName, float duration) => state = stateName;
        public void SetTrigger(string name) { }
        public void SetBool(string name, bool value) { }
        public void SetFloat(string name, float value) { }
        public void SetInteger(string name, int value) { }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo { stateName = state };
    }

    public class StateMachineBehaviour
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class AudioClip : Object { }

    public enum AudioRolloffMode { Logarithmic }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public float dopplerLevel { get; set; }
        public float minDistance { get; set; }
        public float maxDistance { get; set; }
        public float spatialBlend { get; set; }
        public AudioRolloffMode rolloffMode { get; set; }
        public void Play() { }
        public void Stop() { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public class Texture : Object { }
    public class Texture2D : Texture
    {
        byte[] data = new byte[0];
        public Texture2D(int width, int height) { }
        /// <summary>
        /// Any bytes are kept and true is returned. Unity decodes the image and returns false for
        /// data it cannot read. EncodeToJPG then hands back these same bytes without encoding
        /// anything.
        /// </summary>
        public bool LoadImage(byte[] bytes) { data = bytes; return true; }
        public byte[] EncodeToJPG() => data;
    }
    public class RenderTexture : Texture { public RenderTexture(int width, int height, int depth) { } }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public void SetFloat(string name, float value) { }
    }

    public static class Graphics { public static void Blit(Texture source, RenderTexture dest, Material mat) { } }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; } = new Material();
    }
    public class MeshRenderer : Renderer { }

    public class Light : Behaviour { public float intensity { get; set; } = 1f; }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public class TrailRenderer : Renderer { }

    public static class GUI { public static void Label(Rect position, string text, GUIStyle style) { } }

    public class TextMesh : Component { public string text { get; set; } }
    public class GUIStyle { }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
    }

    public class Collider : Component { public bool enabled { get; set; } = true; }
    public class BoxCollider : Collider { public Vector3 center; public Vector3 size = Vector3.one; }

    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float v) => new MinMaxCurve(v);
        }
        public class EmissionModule { public MinMaxCurve rateOverTime { get; set; } public float rateOverTimeMultiplier { get; set; } = 1f; }
        public class MainModule { public MinMaxCurve startLifetime { get; set; } public MinMaxGradient startColor { get; set; } }
        public struct MinMaxGradient
        {
            public static implicit operator MinMaxGradient(Color c) => new MinMaxGradient();
        }
        public EmissionModule emission { get; } = new EmissionModule();
        public MainModule main { get; } = new MainModule();
    }
}
