using System;
using UnityEngine;

namespace WorldBuilder.Core.Components
{
    /// <summary>
    /// The sound of a scene object. It drives the object's AudioSource; an asset is known by its
    /// Guid.
    /// </summary>
    public class AudioData : MonoBehaviour
    {
        public string AssetGuid { get; private set; } = Guid.Empty.ToString();

        AudioSource Source => GetComponent<AudioSource>();

        /// <summary>
        /// Gives the source a clip for the asset. The empty Guid keeps the clip the source has.
        /// </summary>
        public void SetAsset(Guid assetGuid)
        {
            if (assetGuid == Guid.Empty)
                return;
            AssetGuid = assetGuid.ToString();
            Source.clip = new AudioClip { name = AssetGuid };
        }

        public void Play()
        {
            Source.Play();
        }

        public void Stop()
        {
            Source.Stop();
        }

        /// <summary>
        /// Moves the clip to this many seconds from its start.
        /// </summary>
        public void ChangePosition(float seconds)
        {
            Source.time = seconds;
        }
    }
}
