/*
 * Adds two float inputs when flow reaches the node, stores the sum, and then passes flow to the
 * next connected run input. Both constructors build the same five connectors through MakeIO. One
 * gives a newly placed node fresh Guids and unconnected references; the other uses identities and
 * connections read from a saved entry. The result output reads the stored sum through a closure,
 * so downstream readers see the value from the last run, or 0 before any run.
 */
using System;
using Worldbuilder.Nodes.FileIO;
using WorldBuilder.Nodes.IO;

namespace WorldBuilder.Nodes
{
    public class AddFloatNode : NodeBase
    {
        public override string NodeClassName
        {
            get { return "x+y"; }
        }

        /// <summary>
        /// Kept in fields so RunAction can read the two operands; the flow connectors are reached
        /// only through Inputs and Outputs.
        /// </summary>
        private InputBase m_AFloat = null;
        private InputBase m_BFloat = null;
        private FloatOutput m_FloatOutput = null;
        /// <summary>
        /// Written only by RunAction and read on demand by the result output's getter.
        /// </summary>
        private float m_Result;

        public AddFloatNode(NodeTree nodeTree, Guid nodeInstanceGuid)
            : base(nodeTree, nodeInstanceGuid)
        {
            MakeIO(nodeInstanceGuid, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), 
                NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID,
                Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID);
        }

        /// <summary>
        /// Saved entries are read by position: inputs 0 to 2 are flow, x and y, and outputs 0 and 1
        /// are flow and result, matching the order in which MakeIO adds them.
        /// </summary>
        public AddFloatNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry)
            : base(nodeTree, nodeFileEntry.Identity)
        {
            MakeIO(nodeFileEntry.Identity, nodeFileEntry.Inputs[0].Identity,
                nodeFileEntry.Inputs[0].ConnectionGuid, nodeFileEntry.Inputs[1].Identity,
                nodeFileEntry.Inputs[1].ConnectionGuid, nodeFileEntry.Inputs[2].Identity, 
                nodeFileEntry.Inputs[2].ConnectionGuid, nodeFileEntry.Outputs[0].Identity,
                nodeFileEntry.Outputs[0].ConnectionGuid, nodeFileEntry.Outputs[1].Identity,
                nodeFileEntry.Outputs[1].ConnectionGuid);
        }

        /// <summary>
        /// The order in which connectors are added here fixes the indices that the loading
        /// constructor relies on.
        /// </summary>
        private void MakeIO(Guid nodeInstanceGuid, Guid flowInputId, Guid flowInputRef, Guid aVectorId, 
            Guid aVectorRef,  Guid bVectorId, Guid bVectorRef, Guid flowOutputId, Guid flowOutputRef,
            Guid floatOutputId, Guid floatOutputRef)
        {
            InputBase flowInput = new InputBase(NodeTree, nodeInstanceGuid, flowInputId, "",
                NodeFactory.VarType.Flow, NodeBase.SYMBOL_FLOW);
            flowInput.OutputReference = flowInputRef;
            // Flow arriving at this input is what triggers the addition.
            flowInput.RunAction = RunAction;
            Inputs.Add(flowInput);

            m_AFloat = new InputBase(NodeTree, nodeInstanceGuid, aVectorId, "x", NodeFactory.VarType.Float);
            m_AFloat.OutputReference = aVectorRef;
            Inputs.Add(m_AFloat);

            m_BFloat = new InputBase(NodeTree, nodeInstanceGuid, bVectorId, "y", NodeFactory.VarType.Float);
            m_BFloat.OutputReference = bVectorRef;
            Inputs.Add(m_BFloat);

            OutputBase flowOutput = new OutputBase(NodeTree, nodeInstanceGuid, flowOutputId, "", 
                NodeFactory.VarType.Flow, NodeBase.SYMBOL_FLOW);
            flowOutput.InputReference = flowOutputRef;
            Outputs.Add(flowOutput);

            // The lambda captures the node, so each read returns the current m_Result rather than
            // the value at construction.
            m_FloatOutput = new FloatOutput(NodeTree, nodeInstanceGuid, floatOutputId, () => {return m_Result;});
            m_FloatOutput.InputReference = floatOutputRef;
            m_FloatOutput.DisplayName = "result";
            Outputs.Add(m_FloatOutput);
        }

        public void RunAction()
        {
            float vec1 = m_AFloat.GetFloat();
            float vec2 = m_BFloat.GetFloat();
            // Example: x = 1.5 and y = 2.25 leave 3.75 here before flow continues.
            m_Result = vec1 + vec2;

            // The sum is stored before control moves on, so nodes run next can read the new value.
            InputBase nextInput = FindNextRunInput();
            if ( nextInput != null )
                nextInput.ExcuteRunAction();
        }
    }
}
