/*
 * Blends two four-component inputs by a clamped factor t and exposes the result as a Vector4
 * output. MakeIO builds the flow in, V4a, V4b, t, flow out and V4 pins, in the order the loading
 * constructor indexes them. When flow arrives, RunAction reads all three values, caches the blend
 * in m_Result and calls Run, and the output lambda hands out the cached value. Unlike the Vector3
 * node, this one does no type check between the two vector inputs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Worldbuilder.Nodes.FileIO;
using WorldBuilder.Nodes.IO;
namespace WorldBuilder.Nodes
{
    public class LerpVector4 : NodeBase
    {
        private InputBase? m_AVector4 = null;
        private InputBase? m_BVector4 = null;
        private InputBase? m_Scalar = null;
        private Vector4Output? m_ScaledOutput4 = null;

        /// <summary>
        /// Last blend; every component is zero until the first run.
        /// </summary>
        private Vector4 m_Result = new Vector4(0,0,0,0);
        public override string NodeClassName => "Lerp(V4a,V4b,t)";

        public LerpVector4(NodeTree nodeTree, Guid nodeInstanceGuid) : base(nodeTree, nodeInstanceGuid)
        {
            MakeIO(nodeInstanceGuid, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID);
        }
        /// <summary>
        /// Saved pins are matched by position: Inputs[0] flow, [1] V4a, [2] V4b, [3] t, and
        /// Outputs[0] flow, [1] V4.
        /// </summary>
        public LerpVector4(NodeTree nodeTree, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity)
        {
            MakeIO(nodeFileEntry.Identity, nodeFileEntry.Inputs[0].Identity, nodeFileEntry.Inputs[0].ConnectionGuid, nodeFileEntry.Inputs[1].Identity, nodeFileEntry.Inputs[1].ConnectionGuid, nodeFileEntry.Inputs[2].Identity, nodeFileEntry.Inputs[2].ConnectionGuid, nodeFileEntry.Inputs[3].Identity, nodeFileEntry.Inputs[3].ConnectionGuid, nodeFileEntry.Outputs[0].Identity, nodeFileEntry.Outputs[0].ConnectionGuid, nodeFileEntry.Outputs[1].Identity, nodeFileEntry.Outputs[1].ConnectionGuid);
        }
        private void MakeIO(Guid nodeInstanceGuid, Guid flowInputId, Guid flowInputRef, Guid aVectorId, Guid aVectorRef, Guid bVectorId, Guid bVectorRef, Guid scalarId, Guid scalarRef, Guid flowOutputId, Guid flowOutputRef, Guid resultOutput4Id, Guid resultOutput4Ref){
            // Flow input
            {
                InputBase input = new InputBase(NodeTree, nodeInstanceGuid, flowInputId, "", NodeFactory.VarType.Flow, SYMBOL_FLOW);
                input.OutputReference = flowInputRef;
                // Attaching RunAction to the flow input makes incoming flow drive the blend.
                input.RunAction = RunAction;
                Inputs.Add(input);
            }

            // input vector4 a
            {
                m_AVector4 = new InputBase(NodeTree, nodeInstanceGuid, aVectorId, "V4a", NodeFactory.VarType.Vector4, SYMBOL_CIRCLE_FILLED);
                m_AVector4.OutputReference = aVectorRef;
                // Adds Color to the types this input lists as compatible besides its own Vector4
                // type. V4b gets the same list below.
                m_AVector4.CompatibleTypes = new List<NodeFactory.VarType>(){
                    NodeFactory.VarType.Color,
                };

                Inputs.Add(m_AVector4);
            }

            // input vector4 b
            {
                m_BVector4 = new InputBase(NodeTree, nodeInstanceGuid, bVectorId, "V4b", NodeFactory.VarType.Vector4, SYMBOL_CIRCLE_FILLED);
                m_BVector4.OutputReference = bVectorRef;
                m_BVector4.CompatibleTypes = new List<NodeFactory.VarType>(){
                    NodeFactory.VarType.Color,
                };
                Inputs.Add(m_BVector4);
            }

            // input scalar
            {
                m_Scalar = new InputBase(NodeTree, nodeInstanceGuid, scalarId, "t", NodeFactory.VarType.Float, SYMBOL_CIRCLE_FILLED);
                m_Scalar.OutputReference = scalarRef;

                Inputs.Add(m_Scalar);
            }


            // output flow
            {
                OutputBase output = new OutputBase(NodeTree, nodeInstanceGuid, flowOutputId, "", NodeFactory.VarType.Flow, SYMBOL_FLOW);
                output.InputReference = flowOutputRef;
                Outputs.Add(output);
            }

            
            // output vector4
            {
                // The lambda reads the field each time it is called, so every read returns the
                // value from the latest run.
                m_ScaledOutput4 = new Vector4Output(NodeTree, nodeInstanceGuid, resultOutput4Id, () => m_Result);
                m_ScaledOutput4.InputReference = resultOutput4Ref;
                m_ScaledOutput4.DisplayName = "V4";
                Outputs.Add(m_ScaledOutput4);
            }
        }


        public void RunAction()
        {
            float scalarTmp = m_Scalar!.GetFloat();
            // Clamping keeps t in [0, 1]; t = 2 acts as 1 and returns V4b unchanged.
            float scalar = Math.Clamp(scalarTmp, 0, 1);
            
            Vector4 AVector = m_AVector4!.GetVector4();
            Vector4 BVector = m_BVector4!.GetVector4();

            // Each component is blended separately: a = (0,0,0,1), b = (1,1,1,1) and t = 0.5 give
            // (0.5,0.5,0.5,1).
            m_Result = Vector4.Lerp(AVector, BVector, scalar);
            Run();
        }

    }
}
