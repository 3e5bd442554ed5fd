/*
 * Holds a graph's nodes keyed by instance guid, together with two lookup maps of all connectors.
 * CompileIO rebuilds those maps from scratch by asking each node to add its inputs and outputs.
 * Nodes follow links and run the next node through these maps, so the maps reflect the graph only
 * as of the last CompileIO call. The Find methods return null for an unknown guid instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WorldBuilder.Nodes.IO;
using WorldBuilder.Plugins;
using WorldBuilder.Signals;

namespace WorldBuilder.Nodes
{
  public class NodeTree
  {
    /// <summary>
    /// Used by connectors and group fields as the marker for no connection or no selection.
    /// </summary>
    static public Guid INVALID_GUID = new Guid("00000000-0000-0000-0000-000000000000");
    public const string INVALID_GUID_STRING = "00000000-0000-0000-0000-000000000000";

    Guid m_CurrentGroupGuid;

    private IReferenceProvider m_ReferenceProvider;

    //------------------ Node factories and instances
    Dictionary<Guid, NodeBase> m_NodeList = new Dictionary<Guid, NodeBase>();
    /// <summary>
    /// Also edited by NodeBase.RemoveNode, which deletes its own entry.
    /// </summary>
    public Dictionary<Guid, NodeBase> NodeList { get { return m_NodeList; } }

    Dictionary<Guid, InputBase> m_Inputs = new Dictionary<Guid, InputBase>();
    public Dictionary<Guid, InputBase> Inputs { get { return m_Inputs; } }

    Dictionary<Guid, OutputBase> m_Outputs = new Dictionary<Guid, OutputBase>();
    public Dictionary<Guid, OutputBase> Outputs { get { return m_Outputs; } }

    /// <summary>
    /// We keep all variables in vm so that they can be displayed and manipulated by the editor.
    /// </summary>
    Dictionary<Guid, VariableEntry> m_GlobalVariables = new Dictionary<Guid, VariableEntry>();

    private NodeFactory m_NodeFactory = new NodeFactory();
    public NodeFactory NodeFactory { get { return m_NodeFactory; } }

    public LogicRunner LogicRunner { get; set; }
    public Guid CurrentGroupGuid { set { m_CurrentGroupGuid = value; } }    // The one that is selected

    public IReferenceProvider ReferenceProvider { get { return m_ReferenceProvider; }  }

    public NodeTree(IReferenceProvider refProvider)
    {
      m_ReferenceProvider = refProvider;
    }

    public void CompileIO()
    {
      // Clearing first keeps connectors of removed nodes out; a duplicate connector guid among
      // nodes makes the Add in NodeBase.CompileIO throw.
      m_Inputs.Clear();
      m_Outputs.Clear();

      foreach(KeyValuePair<Guid, NodeBase> entry in m_NodeList)
      {
        entry.Value.CompileIO(m_Inputs, m_Outputs);
      }
    }

    public InputBase FindInput(Guid inputId)
    {
      InputBase inputBase;
      if (m_Inputs.TryGetValue(inputId, out inputBase))
      {
        return inputBase;
      }
      return null;
    }

    public OutputBase FindOutput(Guid outputGuid)
    {
      OutputBase output;
      if (m_Outputs.TryGetValue(outputGuid, out output))
      {
        return output;
      }
      return null;
    }

    public NodeBase FindNode(Guid nodeGuid)
    {
      NodeBase node;
      if (m_NodeList.TryGetValue(nodeGuid, out node))
      {
        return node;
      }
      return null;
    }

    public void AddNode(NodeBase node)
    {
      // Dictionary.Add throws ArgumentException when a node with the same instance guid is already
      // present.
      m_NodeList.Add(node.NodeInstanceGuid, node);
    }

    public class VariableEntry
    {
      public System.Action<VariableEntry> onValueChanged;
      public Type varType;
      object value;
    }
  }
}
