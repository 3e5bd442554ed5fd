/*
 * Adds up frame time each time flow reaches it and lets flow through once the total reaches the
 * delay input. m_Result is the elapsed-seconds counter. It starts at 0 and is cleared only when
 * the reset input is connected and true at the moment the delay is reached. The node does no
 * timing of its own, so it has to be driven once per frame by whatever sends it flow.
 */
using System;
using Worldbuilder.Nodes.FileIO;
using WorldBuilder.Nodes.IO;

namespace WorldBuilder.Nodes
{
    public class DelayNode : NodeBase
    {
        /// <summary>
        /// Seconds accumulated across calls to RunAction.
        /// </summary>
        float m_Result;

        public override string NodeClassName
        {
            get { return "Delay"; }
        }

        private InputBase m_DelayInput = null;
        private InputBase m_ResetInput = null;

        public DelayNode(NodeTree nodeTree, Guid nodeInstanceGuid)
            : base(nodeTree, nodeInstanceGuid)
        {
            AddIO(nodeInstanceGuid, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, 
                Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID);
        }

        /// <summary>
        /// Saved entries list the inputs as flow, delay and reset, followed by the single flow
        /// output.
        /// </summary>
        public DelayNode(NodeTree nodeTree, NodeFileEntry nodeFileEntry)
            : base(nodeTree, nodeFileEntry.Identity)
        {
            AddIO(nodeFileEntry.Identity, nodeFileEntry.Inputs[0].Identity, nodeFileEntry.Inputs[0].ConnectionGuid,
                nodeFileEntry.Inputs[1].Identity, nodeFileEntry.Inputs[1].ConnectionGuid, 
                nodeFileEntry.Inputs[2].Identity, nodeFileEntry.Inputs[2].ConnectionGuid, 
                nodeFileEntry.Outputs[0].Identity, nodeFileEntry.Outputs[0].ConnectionGuid); 
        }
        
        private void AddIO(Guid owner, Guid flowInId, Guid flowInConnectId, Guid delayInId, Guid delayInRef, 
            Guid resetInId, Guid resetInRef, Guid flowOutId, Guid flowOutConnectId)
        {
            InputBase flowIn = new InputBase(NodeTree, owner, flowInId, "", NodeFactory.VarType.Flow, NodeBase.SYMBOL_FLOW);
            flowIn.OutputReference = flowInConnectId;
            flowIn.RunAction = RunAction;
            Inputs.Add(flowIn);

            m_DelayInput = new InputBase(NodeTree, owner, delayInId, "delay in secs", NodeFactory.VarType.Float);
            m_DelayInput.OutputReference = delayInRef;
            Inputs.Add(m_DelayInput);

            m_ResetInput = new InputBase(NodeTree, owner, resetInId, "reset", NodeFactory.VarType.Bool);
            m_ResetInput.OutputReference = resetInRef;
            Inputs.Add(m_ResetInput);

            OutputBase flowOut = new OutputBase(NodeTree, owner, flowOutId, "Start", NodeFactory.VarType.Flow,
                NodeBase.SYMBOL_FLOW);
            flowOut.InputReference = flowOutConnectId;
            this.Outputs.Add(flowOut);
        }

        public void RunAction()
        {
            // Time.deltaTime is the duration of the last frame, so repeated per-frame calls add up
            // to elapsed time.
            m_Result += UnityEngine.Time.deltaTime;
            // Example: with a delay of 0.5 and frames of 0.2 s, the third call reaches 0.6 and
            // fires. Without a reset the counter stays above the delay, so every later call fires
            // as well.
            if ( m_Result >= m_DelayInput.GetFloat() )
            { 
                Run();

                // Reset is checked after Run, so the counter clears only once flow has gone out;
                // an unconnected reset input counts as false.
                if ( m_ResetInput.HasValidConnection() && m_ResetInput.GetBool() )
                    m_Result = 0;
            }
        }
    }
}
