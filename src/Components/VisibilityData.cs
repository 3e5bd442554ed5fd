using UnityEngine;

namespace WorldBuilder.Core.Components
{
    /// <summary>
    /// Whether the scene object is shown.
    /// </summary>
    public class VisibilityData : MonoBehaviour
    {
        public bool IsVisible { get; private set; } = true;

        public void ChangeVisibility(bool isVisible)
        {
            IsVisible = isVisible;
        }
    }
}
