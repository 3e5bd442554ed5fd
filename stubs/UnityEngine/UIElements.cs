// Stand-in for the Unity engine's UI elements: only the members that the project calls. Nothing
// is drawn.
namespace UnityEngine.UIElements
{
  public class VisualElement
  {
    public VisualElement parent { get; private set; }

    public void Remove(VisualElement child)
    {
      if (child.parent == this)
        child.parent = null;
    }
  }

  public class TextField : VisualElement
  {
    public string label { get; set; }
    public string value { get; set; }
  }
}
