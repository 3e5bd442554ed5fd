using System;
using System.Collections.Generic;

namespace WorldBuilder.Core.Components
{
    /// <summary>
    /// Knows the world's scene objects by their Guid.
    /// </summary>
    public class ObjectManager
    {
        public static ObjectManager Instance { get; } = new ObjectManager();

        Dictionary<Guid, ObjectIdentifierData> m_Objects = new Dictionary<Guid, ObjectIdentifierData>();

        public void Register(ObjectIdentifierData objectIdentifierData)
        {
            m_Objects[objectIdentifierData.ObjectGuid] = objectIdentifierData;
        }

        /// <summary>
        /// The identifier of the scene object with this Guid, or null when no object has it.
        /// </summary>
        public ObjectIdentifierData GetObjectIdentifierData(Guid objectGuid)
        {
            m_Objects.TryGetValue(objectGuid, out ObjectIdentifierData objectIdentifierData);
            return objectIdentifierData;
        }
    }
}
