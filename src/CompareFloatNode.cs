/*
 * Compares two float inputs with a chosen operator and exposes the outcome as a bool output. Both
 * constructors go through MakeIO, which builds the flow input, the x and y float inputs, the flow
 * output and the bool output, in the order the loading constructor relies on by index. When the
 * flow input fires, RunAction reads x and y, stores the comparison in m_Result and then calls Run.
 * The bool output reads m_Result through a lambda, so it reports the last computed value rather
 * than recomputing.
 */
using System;
using System.Collections.Generic;
using WorldBuilder.Nodes.IO;
using Worldbuilder.Nodes.FileIO;


namespace WorldBuilder.Nodes
{
    public class CompareFloatNode : NodeBase
    {
        private InputBase? m_AInput = null;
        private InputBase? m_BInput = null;
        private OutputBase? m_BoolOutput = null;

        /// <summary>
        /// Operator symbol for this node. RunAction matches it against its five case labels, and
        /// any other string leaves m_Result unchanged.
        /// </summary>
        private string m_Operation;

        /// <summary>
        /// Last comparison result, read by the bool output. It stays false until RunAction first
        /// matches an operator.
        /// </summary>
        private bool m_Result = false;

        /// <summary>
        /// Holds the same five symbols that RunAction's switch accepts.
        /// </summary>
        private List<string> m_ComparisonList = new List<string>{
            "<",
            ">",
            "<=",
            ">=",
            "==",
        };
        public override string NodeClassName => "Compare(x,y)";

        public CompareFloatNode(NodeTree nodeTree, Guid nodeInstanceGuid) : base(nodeTree, nodeInstanceGuid)
        {
            // A new node starts with ">" and a fresh id for every pin, each with INVALID_GUID as
            // its connection, so it begins unconnected.
            MakeIO(nodeInstanceGuid, ">", Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID);
        }

        /// <summary>
        /// Rebuild from a saved entry; the operator symbol is the entry's extra-data string.
        /// </summary>
        public CompareFloatNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity)
        {
            // Inputs[0..2] and Outputs[0..1] must line up with the order MakeIO adds pins: flow,
            // x, y, then flow, result. Reordering MakeIO would attach saved connections to the
            // wrong pins.
            MakeIO(nodeFileEntry.Identity, nodeFile.StringList[nodeFileEntry.ExtraDataStringId], nodeFileEntry.Inputs[0].Identity, nodeFileEntry.Inputs[0].ConnectionGuid, nodeFileEntry.Inputs[1].Identity, nodeFileEntry.Inputs[1].ConnectionGuid, nodeFileEntry.Inputs[2].Identity, nodeFileEntry.Inputs[2].ConnectionGuid, nodeFileEntry.Outputs[0].Identity, nodeFileEntry.Outputs[0].ConnectionGuid, nodeFileEntry.Outputs[1].Identity, nodeFileEntry.Outputs[1].ConnectionGuid);
        }

        private void MakeIO(Guid nodeInstanceGuid, string operation, Guid flowInputId, Guid flowInputRef, Guid aInputId, Guid aInputRef, Guid bInputId, Guid bInputRef, Guid flowOutputId, Guid flowOutputRef, Guid boolOutputId, Guid boolOutputRef){
            m_Operation = operation;
            // Flow
            {
                InputBase input = new InputBase(NodeTree, nodeInstanceGuid, flowInputId, "", NodeFactory.VarType.Flow, SYMBOL_FLOW);
                input.OutputReference = flowInputRef;
                // Hooking RunAction here makes an incoming flow signal trigger the comparison.
                input.RunAction = RunAction;
                Inputs.Add(input);
            }
            // input A
            {
                m_AInput = new InputBase(NodeTree, nodeInstanceGuid, aInputId, "x", NodeFactory.VarType.Float, SYMBOL_CIRCLE_FILLED);
                m_AInput.OutputReference = aInputRef;
                Inputs.Add(m_AInput);
            }

            // input B
            {
                m_BInput = new InputBase(NodeTree, nodeInstanceGuid, bInputId, "y", NodeFactory.VarType.Float, SYMBOL_CIRCLE_FILLED);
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
                m_BoolOutput = new BoolOutput(NodeTree, nodeInstanceGuid, boolOutputId, () => m_Result);
                m_BoolOutput.DisplayName = "result";
                m_BoolOutput.InputReference = boolOutputRef;
                Outputs.Add(m_BoolOutput);
            }
        }

        public void RunAction()
        {
            float aVal = m_AInput!.GetFloat();
            float bVal = m_BInput!.GetFloat();
            switch(m_Operation)
            {
                case "<":
                    m_Result = aVal < bVal;
                    break;
                case "<=":
                    m_Result = aVal <= bVal;
                    break;
                case "==":
                    m_Result = aVal == bVal;
                    break;
                case ">=":
                    m_Result = aVal >= bVal;
                    break;
                case ">":
                    m_Result = aVal > bVal;
                    break;
            }
            // m_Result is set before Run, so anything reading the result afterwards sees this
            // pass's value; for example, x = 2 and y = 3 with "<=" stores true.
            Run();
        }

    }
}
