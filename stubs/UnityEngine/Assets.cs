// Stand-in for Unity's assets and renderers (UnityEngine): blank placeholders. AnimationCurve
// evaluates a straight line between its keys; AudioSource is the speaker: it prints what it plays.
using System;

namespace UnityEngine
{
    public class AnimationCurve
    {
        private readonly float timeStart, valueStart, timeEnd, valueEnd;

        private AnimationCurve(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            this.timeStart = timeStart;
            this.valueStart = valueStart;
            this.timeEnd = timeEnd;
            this.valueEnd = valueEnd;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(timeStart, valueStart, timeEnd, valueEnd);
        }

        public float Evaluate(float time)
        {
            return valueStart + (valueEnd - valueStart) * Mathf.Clamp((time - timeStart) / (timeEnd - timeStart), 0, 1);
        }
    }

    public class Material : Object { }

    public class Texture : Object
    {
        protected Texture() { }
    }

    public class Texture2D : Texture
    {
        /// <summary>
        /// The width and height are ignored here; Unity's Texture2D keeps its size and pixels.
        /// </summary>
        public Texture2D(int width, int height) { }
    }

    public class TrailRenderer : Component
    {
        public float time;
    }

    public class SkinnedMeshRenderer : Component { }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Prints the clip's name where Unity would play the sound.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { Console.WriteLine("sound: " + clip.name); }
    }
}
