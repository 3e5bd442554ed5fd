using UnityEngine;

namespace WorldBuilder.Core.Components
{
    /// <summary>
    /// A zone of a scene object that knows whether something stands in it. The engine reports
    /// every entry and exit.
    /// </summary>
    public class TriggerZoneData : MonoBehaviour
    {
        int m_Inside;

        public bool IsTriggered()
        {
            return m_Inside > 0;
        }

        public void OnTriggerEnter(Collider other)
        {
            m_Inside++;
        }

        public void OnTriggerExit(Collider other)
        {
            m_Inside--;
        }
    }
}
