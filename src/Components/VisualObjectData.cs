using UnityEngine;

namespace WorldBuilder.Core.Components
{
    /// <summary>
    /// The visible part of a scene object: the renderer that draws it.
    /// </summary>
    public class VisualObjectData : MonoBehaviour
    {
        public Renderer Renderer => GetComponent<Renderer>();
    }
}
