using System;
using UnityEngine;
using UnityEngine.Video;

namespace WorldBuilder.Core.Components
{
    /// <summary>
    /// The video screen of a scene object. It drives the object's VideoPlayer; an asset is known by
    /// its Guid.
    /// </summary>
    public class VideoScreenData : MonoBehaviour
    {
        public string AssetGuid { get; private set; } = Guid.Empty.ToString();

        VideoPlayer Player => GetComponent<VideoPlayer>();

        /// <summary>
        /// Gives the player a clip for the asset. The empty Guid keeps the clip the player has.
        /// </summary>
        public void SetAsset(Guid assetGuid)
        {
            if (assetGuid == Guid.Empty)
                return;
            AssetGuid = assetGuid.ToString();
            Player.clip = new VideoClip { name = AssetGuid };
        }

        public void Play()
        {
            Player.Play();
        }

        public void Stop()
        {
            Player.Stop();
        }

        public void ChangeTime(float seconds)
        {
            Player.time = seconds;
        }
    }
}
