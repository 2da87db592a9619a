// Stand-in for the Unity engine's state-only parts (not Unity itself): meshes, sprites, particles,
// animations, audio and the camera keep what the scripts set on them; nothing is drawn or heard.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector2[] uv = new Vector2[0];

        public void SetVertices(List<Vector3> list) { vertices = list.ToArray(); }
        /// <summary>
        /// The submesh argument is ignored and the whole triangle array is replaced, unlike Unity,
        /// which keeps one index list per submesh.
        /// </summary>
        public void SetTriangles(List<int> list, int submesh) { triangles = list.ToArray(); }
        public void SetUVs(int channel, List<Vector2> list) { uv = list.ToArray(); }
        public void RecalculateNormals() { }
        public void RecalculateBounds() { }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Sprite : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public int sortingOrder;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying;
        bool emitting = true;

        public void Play() { isPlaying = true; }

        public EmissionModule emission { get { return new EmissionModule(this); } }

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public bool enabled { get { return system.emitting; } set { system.emitting = value; } }
        }
    }

    public class AnimationClip : Object { }

    public class AnimationState
    {
        public string name;
        public float speed = 1f;
    }

    /// <summary>Keeps its clips' states and the last clip played.</summary>
    public class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> states = new List<AnimationState>();
        string playing;

        public void AddClip(AnimationClip clip, string newName) { states.Add(new AnimationState { name = newName }); }
        /// <summary>
        /// Returns true and records the name even when no clip of that name was added, unlike
        /// Unity, which returns false then.
        /// </summary>
        public bool Play(string animation) { playing = animation; return true; }
        public void CrossFade(string animation, float fadeLength) { playing = animation; }
        public bool IsPlaying(string name) { return playing == name; }
        public void Stop() { playing = null; }
        public IEnumerator GetEnumerator() { return states.GetEnumerator(); }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
    }

    /// <summary>A perspective camera looking along +z.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        public static Camera main
        {
            get
            {
                // Gives the first live camera, tagged or not, unlike Unity, which looks for the
                // camera tagged MainCamera.
                foreach (Component c in Engine.components)
                    if (c is Camera camera && camera.Live) return camera;
                return null;
            }
        }

        float HalfHeight { get { return (float)Math.Tan(fieldOfView * Math.PI / 360.0); } }

        public Ray ScreenPointToRay(Vector3 position)
        {
            float aspect = Screen.width / (float)Screen.height;
            float dx = (position.x / Screen.width * 2f - 1f) * HalfHeight * aspect;
            float dy = (position.y / Screen.height * 2f - 1f) * HalfHeight;
            return new Ray(transform.position, new Vector3(dx, dy, 1f));
        }

        /// <summary>Screen pixels, and in z the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 d = position - transform.position;
            float aspect = Screen.width / (float)Screen.height;
            return new Vector3(
                (d.x / d.z / (HalfHeight * aspect) + 1f) / 2f * Screen.width,
                (d.y / d.z / HalfHeight + 1f) / 2f * Screen.height,
                d.z);
        }
    }
}
