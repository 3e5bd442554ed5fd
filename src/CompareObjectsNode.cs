/*
 * Tests whether two game-object inputs refer to the same object by comparing their ids, and
 * exposes the answer as a bool output. MakeIO builds the flow in, a, b, flow out and result pins,
 * in the order the loading constructor indexes them. Nothing is cached: the bool output calls
 * IsEqual each time it is read, and RunAction only passes flow on.
 */
using System;
using UnityEngine;
using WorldBuilder.Nodes.IO;
using Worldbuilder.Nodes.FileIO;

namespace WorldBuilder.Nodes{
    public class CompareObjectsNode : NodeBase
    {
        private InputBase? m_AInput = null;
        private InputBase? m_BInput = null;
        private OutputBase? m_BoolOutput = null;

        public override string NodeClassName => "Is Identical (objA, objB)";

        public CompareObjectsNode(NodeTree nodeTree, Guid nodeInstanceGuid) : base(nodeTree, nodeInstanceGuid)
        {
            MakeIO(nodeInstanceGuid, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID);
        }
        /// <summary>
        /// Pins are restored by position: Inputs[0] flow, [1] a, [2] b, and Outputs[0] flow, [1]
        /// result, matching the order MakeIO adds them.
        /// </summary>
        public CompareObjectsNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity)
        {
            MakeIO(nodeFileEntry.Identity, nodeFileEntry.Inputs[0].Identity, nodeFileEntry.Inputs[0].ConnectionGuid, nodeFileEntry.Inputs[1].Identity, nodeFileEntry.Inputs[1].ConnectionGuid, nodeFileEntry.Inputs[2].Identity, nodeFileEntry.Inputs[2].ConnectionGuid, nodeFileEntry.Outputs[0].Identity, nodeFileEntry.Outputs[0].ConnectionGuid, nodeFileEntry.Outputs[1].Identity, nodeFileEntry.Outputs[1].ConnectionGuid);
        }

        private void MakeIO(Guid nodeInstanceGuid, Guid flowInputId, Guid flowInputRef, Guid aInputId, Guid aInputRef, Guid bInputId, Guid bInputRef, Guid flowOutputId, Guid flowOutputRef, Guid boolOutputId, Guid boolOutputRef)
        {
            // Flow
            {
                InputBase input = new InputBase(NodeTree, nodeInstanceGuid, flowInputId, "", NodeFactory.VarType.Flow, SYMBOL_FLOW);
                input.OutputReference = flowInputRef;
                // Flow arriving here only continues through Run. The comparison itself waits until
                // the output is read.
                input.RunAction = RunAction;
                Inputs.Add(input);
            }
            // input A
            {
                m_AInput = new InputBase(NodeTree, nodeInstanceGuid, aInputId, "a", NodeFactory.VarType.GameObject, SYMBOL_CIRCLE_FILLED);
                m_AInput.OutputReference = aInputRef;
                Inputs.Add(m_AInput);
            }

            // input B
            {
                m_BInput = new InputBase(NodeTree, nodeInstanceGuid, bInputId, "b", NodeFactory.VarType.GameObject, SYMBOL_CIRCLE_FILLED);
                m_BInput.OutputReference = bInputRef;
                Inputs.Add(m_BInput);
            }
            
            // output flow
            {
                OutputBase output = new OutputBase(NodeTree, nodeInstanceGuid, flowOutputId, "", NodeFactory.VarType.Flow, SYMBOL_FLOW);
                output.InputReference = flowOutputRef;
                Outputs.Add(output);
            }

            // Output bool
            {
                // Passing IsEqual as the value source means the result reflects the inputs at read
                // time, not at the moment flow passed through.
                m_BoolOutput = new BoolOutput(NodeTree, nodeInstanceGuid, boolOutputId, IsEqual);
                m_BoolOutput.DisplayName = "result";
                m_BoolOutput.InputReference = boolOutputRef;
                Outputs.Add(m_BoolOutput);
            }
        }


        public void RunAction()
        {
            Run();
        }

        /// <summary>
        /// Equality is by the Guid each input reports, not by object reference. Two inputs that
        /// resolve to the same id give true.
        /// </summary>
        private bool IsEqual()
        {
            Guid aGuid = m_AInput!.GetGameObjectId();
            Guid bGuid = m_BInput!.GetGameObjectId();
            return  aGuid == bGuid;
        }

    }
}
