using System;
using UnityEngine;

namespace WorldBuilder.Core.Components
{
    /// <summary>
    /// Identifies its scene object by a Guid that stays the same across saves.
    /// </summary>
    public class ObjectIdentifierData : MonoBehaviour
    {
        public Guid ObjectGuid { get; set; }
    }
}
