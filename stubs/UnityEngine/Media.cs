// Stand-in for the Unity engine (its 4.x API): animation, rendering, sound and the on-screen GUI,
// with no renderer and no sound device: they only keep the state that the scripts set.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length;
    }

    /// <summary>
    /// The state of one clip that an Animation holds.
    /// </summary>
    public class AnimationState
    {
        public AnimationClip clip;

        public float length { get { return clip.length; } }
    }

    public class Animation : Component
    {
        /// <summary>
        /// The name of the clip that CrossFade last made the one playing.
        /// </summary>
        public string playing { get; private set; }

        /// <summary>
        /// The clips it holds by name, which AddClip fills; a copy shares them with its original.
        /// </summary>
        public Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();

        /// <summary>
        /// The state of the clip of that name, or null where it holds none.
        /// </summary>
        public AnimationState this[string name]
        {
            get
            {
                AnimationClip held;
                return clips.TryGetValue(name, out held) ? new AnimationState { clip = held } : null;
            }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            clips[newName] = clip;
        }

        public void CrossFade(string animation)
        {
            playing = animation;
        }
    }

    public class SkinnedMeshRenderer : Component
    {
        public bool enabled = true;
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public enum AudioRolloffMode
    {
        Logarithmic,
        Linear
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1;
        public AudioRolloffMode rolloffMode;

        public bool isPlaying { get; private set; }

        /// <summary>
        /// Plays nothing, but marks the source playing.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
        }
    }

    public class Texture : Object
    {
    }

    public class GUIStyle
    {
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        internal bool Contains(float px, float py)
        {
            return px >= x && px < x + width && py >= y && py < y + height;
        }
    }

    /// <summary>
    /// Buttons read the stand-in's pointer, in GUI coordinates, which the start and the tests set.
    /// </summary>
    public static class GUI
    {
        public static float pointerX, pointerY;

        /// <summary>
        /// Held down.
        /// </summary>
        public static bool pointerHeld;

        /// <summary>
        /// A click for the next OnGUI pass; the frame loop clears it after that pass.
        /// </summary>
        public static bool clicked;

        public static bool Button(Rect position, Texture image, GUIStyle style)
        {
            return clicked && position.Contains(pointerX, pointerY);
        }

        public static bool RepeatButton(Rect position, Texture image, GUIStyle style)
        {
            return pointerHeld && position.Contains(pointerX, pointerY);
        }
    }
}
