using System;
using UnityEngine;
using WorldBuilder.Nodes.IO;
using WorldBuilder.Signals;
using Worldbuilder.Nodes.FileIO;

namespace WorldBuilder.Nodes
{
    /// <summary>
    /// Event node that fires its flow output whenever the object signal named by m_VarGuid changes,
    /// exposing the old and the new object.
    /// </summary>
    public class ObjectSignalEventNode : NodeBase
    {
        public override string NodeClassName => "Object Signal Event";

        OutputBase m_FlowOutput;
        GameObjectOutput m_OldValueOutput;
        GameObjectOutput m_NewValueOutput;

        Guid m_VarGuid; // The Guid corresponding to the variable on the backside in data
        ObjectSignal m_ObjectSignal; // Kept so DestroyNode takes the handler off the same signal.

        Guid m_OldValue = NodeTree.INVALID_GUID;
        Guid m_NewValue = NodeTree.INVALID_GUID;

        /// <summary>
        /// Constructor user for creating a new node
        /// </summary>
        /// <param name="nodeTree">The node tree</param>
        /// <param name="varGuid">The Guid</param>
        public ObjectSignalEventNode(NodeTree nodeTree, Guid varGuid) : base(nodeTree, Guid.NewGuid())
        {
            m_VarGuid = varGuid;
            MakeIO(NodeInstanceGuid, varGuid,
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
        public ObjectSignalEventNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity)
        {
            string sVarId = nodeFileEntry.ExtraDataStringId != NodeTree.INVALID_GUID ? nodeFile.StringList[nodeFileEntry.ExtraDataStringId] : NodeTree.INVALID_GUID_STRING;
            m_VarGuid = Guid.Parse(sVarId);
            // The file's outputs are ordered flow, old value, new value.
            MakeIO(nodeFileEntry.Identity,
                m_VarGuid,
                nodeFileEntry.Outputs[0].Identity, nodeFileEntry.Outputs[0].ConnectionGuid,
                nodeFileEntry.Outputs[1].Identity, nodeFileEntry.Outputs[1].ConnectionGuid,
                nodeFileEntry.Outputs[2].Identity, nodeFileEntry.Outputs[2].ConnectionGuid
            );
        }

        void MakeIO(Guid nodeInstanceGuid,
            Guid varGuid,
            Guid flowOutputId, Guid flowOutputRef,
            Guid oldValueOutputId, Guid oldValueOutputRef,
            Guid newValueOutputId, Guid newValueOutputRef)
        {
            m_FlowOutput = new OutputBase(NodeTree, nodeInstanceGuid, flowOutputId, "On Value Changed", NodeFactory.VarType.Flow, SYMBOL_FLOW);
            m_FlowOutput.InputReference = flowOutputRef;
            Outputs.Add(m_FlowOutput);

            m_OldValueOutput = new GameObjectOutput(NodeTree, nodeInstanceGuid, oldValueOutputId, GetOldValue);
            m_OldValueOutput.InputReference = oldValueOutputRef;
            m_OldValueOutput.DisplayName = "Old Value";
            Outputs.Add(m_OldValueOutput);

            m_NewValueOutput = new GameObjectOutput(NodeTree, nodeInstanceGuid, newValueOutputId, GetNewValue);
            m_NewValueOutput.InputReference = newValueOutputRef;
            m_NewValueOutput.DisplayName = "New Value";
            Outputs.Add(m_NewValueOutput);

            m_ObjectSignal = SignalsManager.Instance.GetValueByGuid(varGuid) as ObjectSignal;
            if (m_ObjectSignal != null)
            {
                m_ObjectSignal.OnValueChanged += OnValueChanged;
            }
            else
            {
                // Without the signal the node exists but never fires.
                Debug.LogError($"SignalsManager.Instance.GetValueByGuid( {m_VarGuid} ) is null.");
            }
        }

        public void RunAction()
        {
            Run();
        }

        Guid GetOldValue()
        {
            return m_OldValue;
        }

        Guid GetNewValue()
        {
            return m_NewValue;
        }

        /// <summary>
        /// Store both values before running so downstream reads within this run see the change.
        /// </summary>
        void OnValueChanged(Guid oldValue, Guid newValue)
        {
            m_OldValue = oldValue;
            m_NewValue = newValue;

            RunAction();
        }

        /// <summary>
        /// The handler comes off the signal too, so a deleted node no longer runs its flow.
        /// </summary>
        public override void DestroyNode()
        {
            if (m_ObjectSignal != null)
                m_ObjectSignal.OnValueChanged -= OnValueChanged;
            base.DestroyNode();
        }
    }
}
