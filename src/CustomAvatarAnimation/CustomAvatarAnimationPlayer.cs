using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace CustomAvatarAnimation
{
    /// <summary>
    /// Plays an animation on the avatar's bones: every keyframe up to the current position has
    /// set its bone's transform; bones no keyframe has reached yet stay at identity.
    /// </summary>
    public class CustomAvatarAnimationPlayer
    {
        /// <summary>
        /// The number of bones of an avatar skeleton.
        /// </summary>
        public const int BoneCount = 71;

        private TimeSpan length;
        private List<Keyframe> keyframes;
        private Matrix[] boneTransforms = new Matrix[BoneCount];
        private TimeSpan currentPosition;
        private int nextKeyframe;

        public CustomAvatarAnimationPlayer(string name, TimeSpan length, List<Keyframe> keyframes)
        {
            this.length = length;
            this.keyframes = keyframes;
            Rewind();
        }

        public IList<Matrix> BoneTransforms
        {
            get { return boneTransforms; }
        }

        /// <summary>
        /// Setting the position back starts again from the first keyframe.
        /// </summary>
        public TimeSpan CurrentPosition
        {
            get { return currentPosition; }
            set
            {
                if (value < currentPosition)
                    Rewind();
                currentPosition = value;
                while (nextKeyframe < keyframes.Count && keyframes[nextKeyframe].Time <= value)
                {
                    Keyframe keyframe = keyframes[nextKeyframe++];
                    boneTransforms[keyframe.Bone] = keyframe.Transform;
                }
            }
        }

        /// <summary>
        /// Moves the position on by elapsed. At the end a looping animation wraps round to its
        /// start; one that does not loop stays on its last frame.
        /// </summary>
        public void Update(TimeSpan elapsed, bool loop)
        {
            TimeSpan position = currentPosition + elapsed;
            if (position >= length)
                position = loop ? TimeSpan.FromTicks(position.Ticks % length.Ticks) : length;
            CurrentPosition = position;
        }

        private void Rewind()
        {
            for (int i = 0; i < boneTransforms.Length; i++)
                boneTransforms[i] = Matrix.Identity;
            nextKeyframe = 0;
            currentPosition = TimeSpan.Zero;
        }
    }
}
