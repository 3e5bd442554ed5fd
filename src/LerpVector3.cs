/*
 * Linearly interpolates between two Vector3 inputs by a factor t and exposes the blend as a
 * Vector3 output. MakeIO builds the flow in, V3a, V3b, t, flow out and V3 pins, and the loading
 * constructor reads saved pins by those positions. RunAction computes and caches m_Result when
 * flow arrives, then calls Run. The output lambda returns whatever was cached last.
 */
using System;
using UnityEngine;
using Worldbuilder.Nodes.FileIO;
using WorldBuilder.Nodes.IO;
namespace WorldBuilder.Nodes
{
    public class LerpVector3 : NodeBase
    {
        private InputBase? m_AVector3 = null;
        private InputBase? m_BVector3 = null;
        private InputBase? m_Scalar = null;
        private Vector3Output? m_ScaledOutput3 = null;

        /// <summary>
        /// Cached blend returned by the output. It stays at zero until a run gets past the type
        /// check.
        /// </summary>
        private Vector3 m_Result = new Vector3(0,0,0);
        public override string NodeClassName => "Lerp(V3a,V3b,t)";

        public LerpVector3(NodeTree nodeTree, Guid nodeInstanceGuid) : base(nodeTree, nodeInstanceGuid)
        {
            MakeIO(nodeInstanceGuid, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID);
        }
        /// <summary>
        /// Inputs[0..3] map to flow, V3a, V3b and t, and Outputs[0..1] map to flow and V3. The pin
        /// order in MakeIO must stay fixed for saved graphs to reconnect.
        /// </summary>
        public LerpVector3(NodeTree nodeTree, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity)
        {
            MakeIO(nodeFileEntry.Identity, nodeFileEntry.Inputs[0].Identity, nodeFileEntry.Inputs[0].ConnectionGuid, nodeFileEntry.Inputs[1].Identity, nodeFileEntry.Inputs[1].ConnectionGuid, nodeFileEntry.Inputs[2].Identity, nodeFileEntry.Inputs[2].ConnectionGuid, nodeFileEntry.Inputs[3].Identity, nodeFileEntry.Inputs[3].ConnectionGuid, nodeFileEntry.Outputs[0].Identity, nodeFileEntry.Outputs[0].ConnectionGuid, nodeFileEntry.Outputs[1].Identity, nodeFileEntry.Outputs[1].ConnectionGuid);
        }
        private void MakeIO(Guid nodeInstanceGuid, Guid flowInputId, Guid flowInputRef, Guid aVectorId, Guid aVectorRef, Guid bVectorId, Guid bVectorRef, Guid scalarId, Guid scalarRef, Guid flowOutputId, Guid flowOutputRef, Guid resultOutput3Id, Guid resultOutput3Ref){
            // Flow input
            {
                InputBase input = new InputBase(NodeTree, nodeInstanceGuid, flowInputId, "", NodeFactory.VarType.Flow, SYMBOL_FLOW);
                input.OutputReference = flowInputRef;
                // Wiring RunAction to the flow input is what makes the interpolation run when flow
                // arrives.
                input.RunAction = RunAction;
                Inputs.Add(input);
            }

            // input vector3 a
            {
                m_AVector3 = new InputBase(NodeTree, nodeInstanceGuid, aVectorId, "V3a", NodeFactory.VarType.Vector3, SYMBOL_CIRCLE_FILLED);
                m_AVector3.OutputReference = aVectorRef;

                Inputs.Add(m_AVector3);
            }

            // input vector3 b
            {
                m_BVector3 = new InputBase(NodeTree, nodeInstanceGuid, bVectorId, "V3b", NodeFactory.VarType.Vector3, SYMBOL_CIRCLE_FILLED);
                m_BVector3.OutputReference = bVectorRef;
                Inputs.Add(m_BVector3);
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

            
            // output vector3
            {
                m_ScaledOutput3 = new Vector3Output(NodeTree, nodeInstanceGuid, resultOutput3Id, () => m_Result);
                m_ScaledOutput3.InputReference = resultOutput3Ref;
                m_ScaledOutput3.DisplayName = "V3";
                Outputs.Add(m_ScaledOutput3);
            }
        }


        public void RunAction()
        {

            // When the two vector inputs report different types, the blend is skipped and m_Result
            // keeps its previous value. Flow still continues through Run.
            if(m_AVector3!.Type != m_BVector3!.Type){
                Run();
                return;
            }

            float scalarTmp = m_Scalar!.GetFloat();
            // t is held to [0, 1], so t = 1.5 behaves as 1 and gives exactly V3b, and t = -0.2
            // gives V3a.
            float scalar = Math.Clamp(scalarTmp, 0, 1);
            
            Vector3 AVector = m_AVector3.GetVector3();
            Vector3 BVector = m_BVector3.GetVector3();

            // Lerp returns a + (b - a) * t. With a = (0,0,0), b = (10,0,0) and t = 0.25, the
            // result is (2.5,0,0).
            m_Result = Vector3.Lerp(AVector, BVector, scalar);
            Run();
        }

    }
}
