/*
 * Binds a flow step to a bool signal found through SignalsManager by guid. When flow arrives, the
 * value on the bool input is written into the signal, and flow then passes to the next node. The
 * bool output reads the signal's current value each time it is asked. The signal is looked up once
 * in MakeIO and kept in m_BoolSignal; if that lookup fails, an error is logged, writes are skipped
 * and the output yields false.
 */
using System;
using UnityEngine;
using Worldbuilder.Nodes.FileIO;
using WorldBuilder.Nodes.IO;
using WorldBuilder.Signals;

namespace WorldBuilder.Nodes
{
  public class BoolSignalNode : NodeBase
  {
    OutputBase m_FlowOutput;
    BoolOutput m_BoolOutput;
    InputBase m_BoolInput;

    System.Guid m_VarGuid;
    BoolSignal m_BoolSignal;

    public override string NodeClassName { get { return "Bool Signal"; } }

    public BoolSignalNode( NodeTree nodeTree, Guid varGuid) : base(nodeTree, System.Guid.NewGuid())
	  {
      // Must be set before MakeIO, which looks up the signal with this field rather than a
      // parameter.
      m_VarGuid = varGuid;
      MakeIO(NodeInstanceGuid, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID);
    }

    public BoolSignalNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity)
	  {
      // A missing string id falls back to INVALID_GUID_STRING; Guid.Parse throws FormatException
      // if the stored string is not a guid.
      string varGuid = nodeFileEntry.ExtraDataStringId != NodeTree.INVALID_GUID ? nodeFile.StringList[nodeFileEntry.ExtraDataStringId] : NodeTree.INVALID_GUID_STRING;
      m_VarGuid = System.Guid.Parse( varGuid );
      // Slots are matched by position: Inputs[0] flow, Inputs[1] value, Outputs[0] flow,
      // Outputs[1] value, the same order in which MakeIO adds them.
      MakeIO(nodeFileEntry.Identity,
        nodeFileEntry.Inputs[0].Identity, nodeFileEntry.Inputs[0].ConnectionGuid,
        nodeFileEntry.Inputs[1].Identity, nodeFileEntry.Inputs[1].ConnectionGuid,
        nodeFileEntry.Outputs[0].Identity, nodeFileEntry.Outputs[0].ConnectionGuid,
        nodeFileEntry.Outputs[1].Identity, nodeFileEntry.Outputs[1].ConnectionGuid);
    }

    void MakeIO(Guid nodeInstanceGuid,
        Guid flowInputId, Guid flowInputRef,
        Guid boolInputId, Guid boolInputRef,
        Guid flowOutputId, Guid flowOutputRef, 
        Guid boolOutputId, Guid boolOutputRef)
    {
      //inputs
      var flowInput = new InputBase(NodeTree, nodeInstanceGuid, flowInputId, "", NodeFactory.VarType.Flow, NodeBase.SYMBOL_FLOW);
      flowInput.OutputReference = flowInputRef;
      flowInput.RunAction = RunAction;
      Inputs.Add(flowInput);

      m_BoolInput = new InputBase(NodeTree, nodeInstanceGuid, boolInputId, "Value", NodeFactory.VarType.Bool, NodeBase.SYMBOL_CIRCLE_FILLED);
      m_BoolInput.OutputReference = boolInputRef;
      Inputs.Add(m_BoolInput);

      //outputs
      m_FlowOutput = new OutputBase(NodeTree, nodeInstanceGuid, flowOutputId, "", NodeFactory.VarType.Flow, NodeBase.SYMBOL_FLOW);
      m_FlowOutput.InputReference = flowOutputRef;
      Outputs.Add(m_FlowOutput);

      m_BoolOutput = new BoolOutput(NodeTree, nodeInstanceGuid, boolOutputId, GetValue, false);
      m_BoolOutput.InputReference = boolOutputRef;
      m_BoolOutput.DisplayName = "Value";
      Outputs.Add(m_BoolOutput);

      m_BoolSignal = SignalsManager.Instance.GetValueByGuid( m_VarGuid ) as BoolSignal;
      if ( m_BoolSignal == null)
      {
        Debug.LogError(string.Format("SignalsManager.Instance.GetValueByGuid( {0} ) is null.", m_VarGuid));
      }
    }

    void RunAction()
    {
      // The write happens before Run, so nodes reached by the flow see the new value through
      // GetValue.
      m_BoolSignal?.ChangeValue(m_BoolInput.GetBool());
      Run();
    }

    bool GetValue()
    {
      if (m_BoolSignal == null)
      {
        Debug.LogError("m_BoolSignal is null.");
        return false;
      }

      return m_BoolSignal.Value;
    }
  }
}
