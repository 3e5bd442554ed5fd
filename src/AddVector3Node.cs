/*
 * Adds two Vector3 inputs component by component when flow arrives, stores the sum, and then
 * continues flow through the base class's Run. MakeIO builds flow in, x, y, flow out and result in
 * that order. It uses either fresh Guids with unconnected references or the identities and
 * connections from a saved entry. The result output reads the stored vector through a closure, so
 * it reports the last computed sum, or the zero vector before any run.
 */
using System;
using Worldbuilder.Nodes.FileIO;
using WorldBuilder.Nodes.IO;

namespace WorldBuilder.Nodes
{
    public class AddVector3Node : NodeBase
    {
        public override string NodeClassName
        {
            get { return "(x,y,z)+(x,y,z)"; }
        }

        private InputBase m_AVector3 = null;
        private InputBase m_BVector3 = null;
        /// <summary>
        /// Holds the Vector3 result output built in MakeIO.
        /// </summary>
        private Vector3Output m_FloatOutput = null;
        /// <summary>
        /// Shared between RunAction, which writes it, and the result output's getter, which reads
        /// it.
        /// </summary>
        private UnityEngine.Vector3 m_Result;

        public AddVector3Node(NodeTree nodeTree, Guid nodeInstanceGuid)
            : base(nodeTree, nodeInstanceGuid)
        {
            MakeIO(nodeInstanceGuid, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(),
                NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID,
                Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID);
        }

        /// <summary>
        /// Indices follow MakeIO's add order: inputs 0 to 2 are flow, x and y, and outputs 0 and 1
        /// are flow and result.
        /// </summary>
        public AddVector3Node(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry)
            : base(nodeTree, nodeFileEntry.Identity)
        {
            MakeIO(nodeFileEntry.Identity, nodeFileEntry.Inputs[0].Identity,
                nodeFileEntry.Inputs[0].ConnectionGuid, nodeFileEntry.Inputs[1].Identity,
                nodeFileEntry.Inputs[1].ConnectionGuid, nodeFileEntry.Inputs[2].Identity,
                nodeFileEntry.Inputs[2].ConnectionGuid, nodeFileEntry.Outputs[0].Identity,
                nodeFileEntry.Outputs[0].ConnectionGuid, nodeFileEntry.Outputs[1].Identity,
                nodeFileEntry.Outputs[1].ConnectionGuid);
        }

        private void MakeIO(Guid nodeInstanceGuid, Guid flowInputId, Guid flowInputRef, Guid aVectorId,
            Guid aVectorRef, Guid bVectorId, Guid bVectorRef, Guid flowOutputId, Guid flowOutputRef,
            Guid floatOutputId, Guid floatOutputRef)
        {
            InputBase flowInput = new InputBase(NodeTree, nodeInstanceGuid, flowInputId, "",
                                NodeFactory.VarType.Flow, NodeBase.SYMBOL_FLOW);
            flowInput.OutputReference = flowInputRef;
            // Binding RunAction here means the sum is computed only when flow enters this node.
            flowInput.RunAction = RunAction;
            Inputs.Add(flowInput);

            m_AVector3 = new InputBase(NodeTree, nodeInstanceGuid, aVectorId, "x", 
                NodeFactory.VarType.Vector3);
            m_AVector3.OutputReference = aVectorRef;
            Inputs.Add(m_AVector3);

            m_BVector3 = new InputBase(NodeTree, nodeInstanceGuid, bVectorId, "y", 
                NodeFactory.VarType.Vector3);
            m_BVector3.OutputReference = bVectorRef;
            Inputs.Add(m_BVector3);

            OutputBase flowOutput = new OutputBase(NodeTree, nodeInstanceGuid, flowOutputId, "",
                NodeFactory.VarType.Flow, NodeBase.SYMBOL_FLOW);
            flowOutput.InputReference = flowOutputRef;
            Outputs.Add(flowOutput);

            // The lambda reads m_Result at call time, not at construction.
            m_FloatOutput = new Vector3Output(NodeTree, nodeInstanceGuid, floatOutputId, () => { return m_Result; });
            m_FloatOutput.InputReference = floatOutputRef;
            m_FloatOutput.DisplayName = "result";
            Outputs.Add(m_FloatOutput);
        }
        public void RunAction()
        {
            UnityEngine.Vector3 vec1 = m_AVector3.GetVector3();
            UnityEngine.Vector3 vec2 = m_BVector3.GetVector3();
            // Example: (1,2,3) + (4,5,6) stores (5,7,9).
            m_Result = vec1 + vec2;

            // Called after the result is stored, so downstream nodes see the new value.
            Run();
        }
    }
}
