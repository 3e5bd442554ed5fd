using System;
using System.Collections.Generic;
using UnityEngine;
using WorldBuilder.Nodes;

namespace Worldbuilder.Nodes.FileIO
{
    /// <summary>
    /// One saved graph, read and written as JSON: its node entries and the value tables that nodes
    /// look up by Guid, usually the Guid of the connector or extra data that owns the value.
    /// </summary>
    public class NodeFile
    {
        public List<NodeFileEntry> Entries = new List<NodeFileEntry>();

        public Dictionary<Guid, string> StringList = new Dictionary<Guid, string>();
        public Dictionary<Guid, float> FloatList = new Dictionary<Guid, float>();
        public Dictionary<Guid, int> IntList = new Dictionary<Guid, int>();
        public Dictionary<Guid, bool> BoolList = new Dictionary<Guid, bool>();
        public Dictionary<Guid, Vector2> Vector2List = new Dictionary<Guid, Vector2>();
        public Dictionary<Guid, Vector3> Vector3List = new Dictionary<Guid, Vector3>();
        public Dictionary<Guid, Vector4> Vector4List = new Dictionary<Guid, Vector4>();
        /// <summary>
        /// The Guid of a scene object, as ObjectManager knows it.
        /// </summary>
        public Dictionary<Guid, Guid> GameObjectReferenceList = new Dictionary<Guid, Guid>();
    }

    /// <summary>
    /// One saved node. Its connectors are listed in the order the node's constructor adds them.
    /// </summary>
    public class NodeFileEntry
    {
        public Guid ClassGuid;
        public Guid Identity;
        public string Title;
        public NodeBase.VarMode VarMode;
        /// <summary>
        /// A key into StringList, or the all-zero Guid when the node keeps no settings.
        /// </summary>
        public Guid ExtraDataStringId;
        public List<NodeFileConnector> Inputs = new List<NodeFileConnector>();
        public List<NodeFileConnector> Outputs = new List<NodeFileConnector>();
    }

    public class NodeFileConnector
    {
        public Guid Identity;
        /// <summary>
        /// The connector at the other end, or the all-zero Guid.
        /// </summary>
        public Guid ConnectionGuid;
        public NodeFactory.VarType Type;
    }
}
