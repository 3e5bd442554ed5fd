/*
 * Accumulates elapsed frame time each time flow enters, offers the running total on a float
 * output, and passes flow on. The reset input, when connected and true, sets the total to zero
 * after that run's increment, so the output then reads 0. Connectors are created as flow in,
 * reset, flow out, total seconds, which is the order the loading constructor reads by index.
 */
using System;
using UnityEngine;
using Worldbuilder.Nodes.FileIO;
using WorldBuilder.Nodes.IO;

namespace WorldBuilder.Nodes
{
  public class TimerNode : NodeBase
  {
    /// <summary>
    /// Starts at 0 and grows only when flow runs, not every frame; the output lambda reads it at
    /// the moment it is asked.
    /// </summary>
    float m_Result;
    InputBase m_ResetInput;

    public override string NodeClassName { get { return "Timer"; } }

    public TimerNode(NodeTree nodeTree, Guid nodeInstanceGuid) : base(nodeTree, nodeInstanceGuid)
    {
      AddIO(
        nodeInstanceGuid,
        Guid.NewGuid(), NodeTree.INVALID_GUID,
        Guid.NewGuid(), NodeTree.INVALID_GUID,
        Guid.NewGuid(), NodeTree.INVALID_GUID,
        Guid.NewGuid(), NodeTree.INVALID_GUID
        );
    }

    public TimerNode(NodeTree nodeTree, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity)
    {
      AddIO(
        nodeFileEntry.Identity,
        nodeFileEntry.Inputs[0].Identity, nodeFileEntry.Inputs[0].ConnectionGuid,
        nodeFileEntry.Inputs[1].Identity, nodeFileEntry.Inputs[1].ConnectionGuid,
        nodeFileEntry.Outputs[0].Identity, nodeFileEntry.Outputs[0].ConnectionGuid,
        nodeFileEntry.Outputs[1].Identity, nodeFileEntry.Outputs[1].ConnectionGuid
        );
    }

    void AddIO(
      Guid owner,
      Guid flowInId, Guid flowInConnectId,
      Guid resetInId, Guid ResetInConnectId,
      Guid flowOutId, Guid flowOutConnectId,
      Guid timeTotalOutId, Guid timeTotalConnectionId
      )
    {
      //inputs
      var flowInput = new InputBase(NodeTree, owner, flowInId, "", NodeFactory.VarType.Flow, SYMBOL_FLOW);
      flowInput.OutputReference = flowInConnectId;
      flowInput.RunAction = RunAction;
      Inputs.Add(flowInput);

      m_ResetInput = new InputBase(NodeTree, owner, resetInId ,"reset", NodeFactory.VarType.Bool, SYMBOL_CIRCLE_FILLED);
      m_ResetInput.OutputReference = ResetInConnectId;
      Inputs.Add(m_ResetInput);

      //outputs
      var flowOutput = new OutputBase(NodeTree, owner, flowOutId, "Start", NodeFactory.VarType.Flow, SYMBOL_FLOW);
      flowOutput.InputReference = flowOutConnectId;
      Outputs.Add(flowOutput);

      var totalSeconds = new FloatOutput(NodeTree, owner, timeTotalOutId,
        ()=>{
            return m_Result;
            }, false );
      totalSeconds.InputReference = timeTotalConnectionId;
      totalSeconds.DisplayName = "total Seconds";
      Outputs.Add(totalSeconds);
    }

    public void RunAction()
    {
      // Example: three runs with Time.deltaTime 0.02 give 0.06; a true reset on the fourth run
      // gives 0.
      m_Result += Time.deltaTime;

      // An unconnected reset input is never read, so the total keeps growing.
      if (m_ResetInput.HasValidConnection())
      {
        if (m_ResetInput.GetBool())
        {
          m_Result = 0.0f;
        }
      }
      Run();
    }
  }
}
