/*
 * Multiplies a 3D vector input by a float input each time the flow input runs, keeping the product
 * in m_Result for the result output, which reads it through a lambda. Both constructors go through
 * MakeIO. It creates the flow input, scalar input and vector input, then the flow output and
 * result output, and a saved entry is read back in that same order.
 */
using System;
using UnityEngine;
using WorldBuilder.Nodes.IO;
using static WorldBuilder.Nodes.NodeFactory;
using static WorldBuilder.Nodes.IO.IOBase;

namespace WorldBuilder.Nodes
{
    public class ScalarMultiplyV3Node : NodeBase
    {
        private InputBase m_ScalarFloat;
        private InputBase m_Vector3;
        private Vector3Output m_Vector3Output;

        /// <summary>
        /// Holds (0,0,0) until the first run, so the result output reads zero before then.
        /// </summary>
        private Vector3 m_Result = new Vector3();

        public override string NodeClassName => "x*(x,y,z)";

        public ScalarMultiplyV3Node(NodeTree nodeTree, Guid nodeInstanceGuid) : base(nodeTree, nodeInstanceGuid)
        {
            MakeIO(
                nodeInstanceGuid,
                Guid.NewGuid(), NodeTree.INVALID_GUID, // flow input id & ref
                Guid.NewGuid(), NodeTree.INVALID_GUID, // scalar in01 id & ref
                Guid.NewGuid(), NodeTree.INVALID_GUID, // vector3 in02 id & ref
                Guid.NewGuid(), NodeTree.INVALID_GUID, // flow out id & ref
                Guid.NewGuid(), NodeTree.INVALID_GUID // vector3 out id & ref
            );
        }

        /// <summary>
        /// Reads Inputs 0 to 2 and Outputs 0 and 1 by position; the entry must list at least that
        /// many slots or the indexing throws.
        /// </summary>
        public ScalarMultiplyV3Node(NodeTree nodeTree, Worldbuilder.Nodes.FileIO.NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity)
        {
            MakeIO(
                nodeFileEntry.Identity,
                nodeFileEntry.Inputs[0].Identity, nodeFileEntry.Inputs[0].ConnectionGuid, // flow input id & ref
                nodeFileEntry.Inputs[1].Identity, nodeFileEntry.Inputs[1].ConnectionGuid, // scalar in01 id & ref
                nodeFileEntry.Inputs[2].Identity, nodeFileEntry.Inputs[2].ConnectionGuid, // vector3 in02 id & ref
                nodeFileEntry.Outputs[0].Identity, nodeFileEntry.Outputs[0].ConnectionGuid, // flow out id & ref
                nodeFileEntry.Outputs[1].Identity, nodeFileEntry.Outputs[1].ConnectionGuid // vector3 out id & ref
            );
        }

        private void MakeIO(Guid nodeInstanceGuid,
            Guid flowInputId, Guid flowInputRef,
            Guid ScalarInId, Guid ScalerInRef,
            Guid Vector3InId, Guid Vector3InRef,
            Guid flowOutId, Guid flowOutRef,
            Guid Vector3OutId, Guid Vector3OutRef
            )
        {
            var flowInput = new InputBase(
                NodeTree,
                nodeInstanceGuid,
                flowInputId,
                "",
                VarType.Flow,
                SYMBOL_FLOW);
            flowInput.OutputReference = flowInputRef;
            // In this file RunAction is handed only to this flow input, so the product is
            // recomputed through it.
            flowInput.RunAction = RunAction;
            Inputs.Add(flowInput);

            m_ScalarFloat = new InputBase(
                NodeTree,
                nodeInstanceGuid,
                ScalarInId,
                "x",
                VarType.Float,
                SYMBOL_CIRCLE_FILLED);
            m_ScalarFloat.OutputReference = ScalerInRef;
            // Int outputs may feed the scalar too, and the value is read back through GetFloat.
            m_ScalarFloat.CompatibleTypes = new() { VarType.Int };
            Inputs.Add(m_ScalarFloat);

            m_Vector3 = new InputBase(
                NodeTree,
                nodeInstanceGuid,
                Vector3InId,
                "(x,y,z)",
                VarType.Vector3,
                SYMBOL_CIRCLE_FILLED);
            m_Vector3.OutputReference = Vector3InRef;
            m_ScalarFloat.CompatibleTypes = new() { VarType.Int };
            Inputs.Add(m_Vector3);

            var flowOutput = new OutputBase(
                NodeTree,
                nodeInstanceGuid,
                flowOutId,
                "",
                VarType.Flow,
                SYMBOL_FLOW);
            flowOutput.InputReference = flowOutRef;
            Outputs.Add(flowOutput);

            m_Vector3Output = new Vector3Output(
                NodeTree,
                nodeInstanceGuid,
                Vector3OutId,
                () => m_Result,
                false);
            m_Vector3Output.InputReference = Vector3OutRef;
            m_Vector3Output.DisplayName = "result";
            Outputs.Add(m_Vector3Output);
        }

        public void RunAction()
        {
            float scalar = m_ScalarFloat.GetFloat();
            // A negative scalar flips the direction as well as scaling it, so -1 and (1,2,3) give
            // (-1,-2,-3).
            var vector = m_Vector3.GetVector3();
            // For example, x = 2 and (1,2,3) give (2,4,6).
            m_Result = scalar * vector;

            // Assigning m_Result before Run() means any read of the output from then on sees this
            // run's product.
            Run();
        }
    }
}
