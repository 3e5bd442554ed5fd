using System;
using UnityEngine;
using Worldbuilder.Nodes.FileIO;
using WorldBuilder.Nodes.IO;
using WorldBuilder.Signals;

namespace WorldBuilder.Nodes
{
  public class BoolSignalEventNode : NodeBase
  {
    OutputBase m_FlowOutput;
    BoolOutput m_OldValueOutput;
    BoolOutput m_NewValueOutput;

    System.Guid m_VarGuid;
    BoolSignal m_BoolSignal; // Kept so DestroyNode takes the handler off the same signal.
    bool m_OldValue;  // Grabbed from callback.
    bool m_NewValue;  // Grabbed from callback.

    public override string NodeClassName { get { return "Bool Signal Event"; } }

    public BoolSignalEventNode(NodeTree nodeTree, Guid varGuid) : base(nodeTree, System.Guid.NewGuid())
    {
      m_VarGuid = varGuid;
      MakeIO(NodeInstanceGuid, varGuid, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID);
    }

    public BoolSignalEventNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity)
	  {

      // With no extra string id, the signal guid becomes the all-zero guid, and the lookup in
      // MakeIO then logs an error.
      string varGuid = nodeFileEntry.ExtraDataStringId != NodeTree.INVALID_GUID ? nodeFile.StringList[nodeFileEntry.ExtraDataStringId] : NodeTree.INVALID_GUID_STRING;
      // Guid.Parse throws if the stored string is not a valid guid.
      m_VarGuid = System.Guid.Parse( varGuid );
      // The saved outputs must be in the order flow, old value, new value.
      MakeIO(nodeFileEntry.Identity, m_VarGuid,
          nodeFileEntry.Outputs[0].Identity, nodeFileEntry.Outputs[0].ConnectionGuid,
          nodeFileEntry.Outputs[1].Identity, nodeFileEntry.Outputs[1].ConnectionGuid,
          nodeFileEntry.Outputs[2].Identity, nodeFileEntry.Outputs[2].ConnectionGuid );
    }

    void MakeIO( Guid nodeInstanceGuid, Guid varGuid,
        Guid flowOutputId, Guid flowOutputRef, 
        Guid oldValueOutputId, Guid oldValueOutputRef,
        Guid newValueOutputId, Guid newValueOutputRef)
    {
      // The flow out for 'next'.
      m_FlowOutput = new OutputBase(NodeTree, nodeInstanceGuid, flowOutputId, "On Value Changed", NodeFactory.VarType.Flow, NodeBase.SYMBOL_FLOW);
      m_FlowOutput.InputReference = flowOutputRef;
      Outputs.Add(m_FlowOutput);

      // The old value of the variable
      m_OldValueOutput = new BoolOutput(NodeTree, nodeInstanceGuid, oldValueOutputId, GetOldValue, false);
      m_OldValueOutput.InputReference = oldValueOutputRef;
      m_OldValueOutput.DisplayName = "Old Value";
      Outputs.Add(m_OldValueOutput);

      // The new value of the variable.
      m_NewValueOutput = new BoolOutput(NodeTree, nodeInstanceGuid, newValueOutputId, GetNewValue, false);
      m_NewValueOutput.InputReference = newValueOutputRef;
      m_NewValueOutput.DisplayName = "New Value";
      Outputs.Add(m_NewValueOutput);

      // Grab the varables guid. Add callback to be informed of changes.
      m_BoolSignal = SignalsManager.Instance.GetValueByGuid(varGuid) as BoolSignal;
      if (m_BoolSignal != null)
      {
        // The handler stays on the signal until DestroyNode takes it off.
        m_BoolSignal.OnValueChanged += OnValueChanged;
      }
      else
      {
        // When the signal is missing, the node is still built but will never fire.
        Debug.LogError(string.Format("SignalsManager.Instance.GetValueByGuid( {0} ) is null.", m_VarGuid));
      }
    }

    void OnValueChanged( bool oldValue, bool newValue )
    {
      // Both values are stored before flow continues, so downstream nodes that read the Old Value
      // and New Value outputs during this run see this change.
      m_OldValue = oldValue;
      m_NewValue = newValue;
      RunAction();
    }

    public void RunAction()
    {
      Run();
    }

    bool GetOldValue()
    {
      return m_OldValue;
    }

    bool GetNewValue()
    {
      return m_NewValue;
    }

    /// <summary>
    /// The handler comes off the signal too, so a deleted node no longer runs its flow.
    /// </summary>
    public override void DestroyNode()
    {
      if (m_BoolSignal != null)
        m_BoolSignal.OnValueChanged -= OnValueChanged;
      base.DestroyNode();
    }
  }
}
