using System;
using System.Collections.Generic;

namespace CustomAvatarAnimation
{
    /// <summary>
    /// An avatar animation as the content manager loads it: its keyframes are in time order.
    /// </summary>
    public class CustomAvatarAnimationData
    {
        public string Name { get; set; }
        public TimeSpan Length { get; set; }
        public List<Keyframe> Keyframes { get; set; }
    }
}
