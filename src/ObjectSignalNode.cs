using System;
using UnityEngine;
using WorldBuilder.Nodes.IO;
using WorldBuilder.Signals;
using Worldbuilder.Nodes.FileIO;

namespace WorldBuilder.Nodes
{
    /// <summary>
    /// Node that writes its Value input, a scene object, into an object signal when its flow input
    /// runs, then continues the flow; its output reads the signal's current object.
    /// </summary>
    public class ObjectSignalNode : NodeBase
    {
        public override string NodeClassName => "Object Signal";

        OutputBase m_FlowOutput;
        GameObjectOutput m_ObjectOutput;
        InputBase m_ObjectInput;

        Guid m_VarGuid; // The Guid corresponding to the variable on the backside in data
        ObjectSignal m_ObjectSignal = null;

        /// <summary>
        /// Constructor user for creating a new node
        /// </summary>
        /// <param name="nodeTree">The node tree</param>
        /// <param name="varGuid">The Guid</param>
        public ObjectSignalNode(NodeTree nodeTree, Guid varGuid) : base(nodeTree, Guid.NewGuid())
        {
            m_VarGuid = varGuid;
            MakeIO(NodeInstanceGuid,
                Guid.NewGuid(), NodeTree.INVALID_GUID,
                Guid.NewGuid(), NodeTree.INVALID_GUID,
                Guid.NewGuid(), NodeTree.INVALID_GUID,
                Guid.NewGuid(), NodeTree.INVALID_GUID);
        }

        /// <summary>
        /// Constructor used for loading a node from file
        /// </summary>
        /// <param name="nodeTree">The node tree</param>
        /// <param name="nodeFile">The node file</param>
        /// <param name="nodeFileEntry">The node file entry</param>
        public ObjectSignalNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity)
        {
            string sVarId = nodeFileEntry.ExtraDataStringId != NodeTree.INVALID_GUID ? nodeFile.StringList[nodeFileEntry.ExtraDataStringId] : NodeTree.INVALID_GUID_STRING;
            m_VarGuid = Guid.Parse(sVarId);

            // Inputs are stored as flow then value, and outputs as flow then value.
            MakeIO(nodeFileEntry.Identity,
                nodeFileEntry.Inputs[0].Identity, nodeFileEntry.Inputs[0].ConnectionGuid,
                nodeFileEntry.Inputs[1].Identity, nodeFileEntry.Inputs[1].ConnectionGuid,
                nodeFileEntry.Outputs[0].Identity, nodeFileEntry.Outputs[0].ConnectionGuid,
                nodeFileEntry.Outputs[1].Identity, nodeFileEntry.Outputs[1].ConnectionGuid
                );
        }

        void MakeIO(Guid nodeInstanceGuid,
                    Guid flowInputId, Guid flowInputRef,
                    Guid objectInputId, Guid objectInputRef,
                    Guid flowOutputId, Guid flowOutputRef,
                    Guid objectOutputId, Guid objectOutputRef)
        {
            //Inputs
            {
                var flowInput = new InputBase(NodeTree, nodeInstanceGuid, flowInputId, "", NodeFactory.VarType.Flow, SYMBOL_FLOW);
                flowInput.OutputReference = flowInputRef;
                flowInput.RunAction = RunAction;
                Inputs.Add(flowInput);
            }

            {
                m_ObjectInput = new InputBase(NodeTree, nodeInstanceGuid, objectInputId, "Value", NodeFactory.VarType.GameObject, SYMBOL_CIRCLE_FILLED);
                m_ObjectInput.OutputReference = objectInputRef;
                Inputs.Add(m_ObjectInput);
            }

            //Outputs
            {
                m_FlowOutput = new OutputBase(NodeTree, nodeInstanceGuid, flowOutputId, "", NodeFactory.VarType.Flow, SYMBOL_FLOW);
                m_FlowOutput.InputReference = flowOutputRef;
                Outputs.Add(m_FlowOutput);
            }

            {
                m_ObjectOutput = new GameObjectOutput(NodeTree, nodeInstanceGuid, objectOutputId, GetValue);
                m_ObjectOutput.InputReference = objectOutputRef;
                m_ObjectOutput.DisplayName = "Value";
                Outputs.Add(m_ObjectOutput);
            }

            // Resolved once here; a signal registered later is not seen.
            m_ObjectSignal = SignalsManager.Instance.GetValueByGuid(m_VarGuid) as ObjectSignal;
            if (m_ObjectSignal == null)
            {
                Debug.LogError($"SignalsManager.Instance.GetValueByGuid( {m_VarGuid} ) is null.");
            }
        }

        void RunAction()
        {
            m_ObjectSignal?.ChangeValue(m_ObjectInput.GetGameObjectId());

            Run();
        }

        Guid GetValue()
        {
            if (m_ObjectSignal == null)
            {
                Debug.LogError("m_ObjectSignal is null.");
                return NodeTree.INVALID_GUID;
            }
            return m_ObjectSignal.Value;
        }
    }
}
