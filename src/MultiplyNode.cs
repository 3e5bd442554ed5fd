/*
 * Multiplies two numeric inputs and exposes the product as a float output. MakeIO builds the flow
 * in, x, y, flow out and result pins, and the loading constructor restores them by those
 * positions. When flow arrives, RunAction reads both values as floats, caches the product in
 * m_Result and calls Run. The output lambda returns that cached product.
 */
using System;
using System.Collections.Generic;
using WorldBuilder.Nodes.IO;
using Worldbuilder.Nodes.FileIO;
namespace WorldBuilder.Nodes
{
    public class MultiplyNode : NodeBase
    {
        private InputBase? m_AFloat = null;
        private InputBase? m_BFloat = null;
        private FloatOutput? m_FloatOutput = null;

        /// <summary>
        /// Product from the latest run; 0 until the first run.
        /// </summary>
        private float m_Result = 0;
        public override string NodeClassName => "x*y";
        public MultiplyNode(NodeTree nodeTree, Guid nodeInstanceGuid) : base(nodeTree, nodeInstanceGuid)
        {
            MakeIO(nodeInstanceGuid, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID);
        }
        /// <summary>
        /// Inputs[0] is flow, [1] x, [2] y, and Outputs[0] is flow, [1] result. The pin order in
        /// MakeIO must not change for saved graphs to reconnect.
        /// </summary>
        public MultiplyNode(NodeTree nodeTree, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity)
        {
            MakeIO(nodeFileEntry.Identity, nodeFileEntry.Inputs[0].Identity, nodeFileEntry.Inputs[0].ConnectionGuid, nodeFileEntry.Inputs[1].Identity, nodeFileEntry.Inputs[1].ConnectionGuid, nodeFileEntry.Inputs[2].Identity, nodeFileEntry.Inputs[2].ConnectionGuid, nodeFileEntry.Outputs[0].Identity, nodeFileEntry.Outputs[0].ConnectionGuid, nodeFileEntry.Outputs[1].Identity, nodeFileEntry.Outputs[1].ConnectionGuid);
        }
        private void MakeIO(Guid nodeInstanceGuid, Guid flowInputid, Guid flowInputRef, Guid aInputId, Guid aInputRef, Guid bInputId, Guid bInputRef, Guid flowOutputId, Guid flowOutputRef, Guid resultOutputId, Guid resultOutputRef){
            // Flow input
            {
                InputBase input = new InputBase(NodeTree, nodeInstanceGuid, flowInputid, "", NodeFactory.VarType.Flow, SYMBOL_FLOW);
                input.OutputReference = flowInputRef;
                // Flow arriving on this input triggers RunAction.
                input.RunAction = RunAction;
                Inputs.Add(input);
            }

            // input node
            {
                m_AFloat = new InputBase(NodeTree, nodeInstanceGuid, aInputId, "x", NodeFactory.VarType.Float, SYMBOL_CIRCLE_FILLED);
                m_AFloat.OutputReference = aInputRef;
                
                // Int is listed as compatible alongside Float, and y gets the same list; RunAction
                // reads both through GetFloat either way.
                m_AFloat.CompatibleTypes = new List<NodeFactory.VarType>(){
                    NodeFactory.VarType.Int,
                };
                
                Inputs.Add(m_AFloat);
            }

            // input node
            {
                m_BFloat = new InputBase(NodeTree, nodeInstanceGuid, bInputId, "y", NodeFactory.VarType.Float, SYMBOL_CIRCLE_FILLED);
                m_BFloat.OutputReference = bInputRef;
                m_BFloat.CompatibleTypes = new List<NodeFactory.VarType>(){
                    NodeFactory.VarType.Int,
                };
                Inputs.Add(m_BFloat);
            }
            
            // output flow
            {
                OutputBase output = new OutputBase(NodeTree, nodeInstanceGuid, flowOutputId, "", NodeFactory.VarType.Flow, SYMBOL_FLOW);
                output.InputReference = flowOutputRef;
                Outputs.Add(output);
            }

            
            // output result float
            {
                // The lambda reads the field at call time, so the output always reflects the
                // latest stored product.
                m_FloatOutput = new FloatOutput(NodeTree, nodeInstanceGuid, resultOutputId, () => m_Result);
                m_FloatOutput.InputReference = resultOutputRef;
                m_FloatOutput.DisplayName = "result";
                Outputs.Add(m_FloatOutput);
            }
        }


        public void RunAction()
        {
            float floatA = m_AFloat!.GetFloat();
            float floatB = m_BFloat!.GetFloat();

            // x = 3 and y = 2.5 give 7.5. Float overflow gives infinity, for example 3e38 * 10.
            m_Result = floatA * floatB ;
            
            // The product is stored before Run, so downstream reads see this run's value.
            Run();
        }
    }
}
