using UnityEngine;

namespace WorldBuilder.Core.Components
{
    /// <summary>
    /// The text that a scene object shows.
    /// </summary>
    public class TextObjectData : MonoBehaviour
    {
        public string Text { get; private set; } = "";

        public void SetText(string text)
        {
            Text = text;
        }
    }
}
