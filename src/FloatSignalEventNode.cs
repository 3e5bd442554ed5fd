/*
 * Turns changes of a float signal into graph flow. The node subscribes to the signal found by a
 * variable GUID, and each change stores the old and new values and then runs the node's flow. Its
 * three outputs are always flow, old value and new value in that order, and the load constructor
 * reads them back by index. The two value outputs read the stored fields through lambdas, so they
 * report the latest change.
 */
using UnityEngine;
using Worldbuilder.Nodes.FileIO;
using WorldBuilder.Nodes.IO;
using WorldBuilder.Signals;

namespace WorldBuilder.Nodes
{
    public class FloatSignalEventNode : NodeBase
    {
        // Fields
        private OutputBase m_FlowOutput;
        private FloatOutput m_OldValueOutput;
        private FloatOutput m_NewValueOutput;

        private System.Guid m_VarGuid;
        private FloatSignal m_FloatSignal; // Kept so DestroyNode takes the handler off the same signal.

        private float m_OldValue;
        private float m_NewValue;

        // Properties
        public override string NodeClassName => "Float Signal Event";

        // Methods
        public FloatSignalEventNode(NodeTree nodeTree, System.Guid varGuid)
            : base(nodeTree, System.Guid.NewGuid())
        {
            m_VarGuid = varGuid;
            // The base was given a fresh GUID because this constructor takes none, so
            // NodeInstanceGuid is read back from it.
            MakeIO( NodeInstanceGuid, varGuid,
                    System.Guid.NewGuid(), NodeTree.INVALID_GUID,
                    System.Guid.NewGuid(), NodeTree.INVALID_GUID,
                    System.Guid.NewGuid(), NodeTree.INVALID_GUID);
        }

        public FloatSignalEventNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry)
            : base(nodeTree, nodeFileEntry.Identity)
        {
            // The variable GUID is kept as text in the file's string list, and Guid.Parse throws
            // FormatException if that text is malformed.
            string varGuidText = ( nodeFileEntry.ExtraDataStringId != NodeTree.INVALID_GUID ) ? nodeFile.StringList[nodeFileEntry.ExtraDataStringId] : "00000000-0000-0000-0000-000000000000";
            m_VarGuid = System.Guid.Parse(varGuidText);

            // Outputs[0], [1] and [2] must match the order MakeIO creates them: flow, old value,
            // new value.
            MakeIO( nodeFileEntry.Identity, m_VarGuid,
                    nodeFileEntry.Outputs[0].Identity, nodeFileEntry.Outputs[0].ConnectionGuid,
                    nodeFileEntry.Outputs[1].Identity, nodeFileEntry.Outputs[1].ConnectionGuid,
                    nodeFileEntry.Outputs[2].Identity, nodeFileEntry.Outputs[2].ConnectionGuid
         );
        }

        private void MakeIO(System.Guid nodeInstanceGuid, System.Guid varGuid,
                            System.Guid flowOutputId, System.Guid flowOutputRef,
                            System.Guid oldValueOutputId, System.Guid oldValueOutputRef,
                            System.Guid newValueOutputId,System.Guid newValueOutputRef )
        {
            m_FlowOutput = new OutputBase(NodeTree, nodeInstanceGuid, flowOutputId, "On Value Changed", NodeFactory.VarType.Flow, SYMBOL_FLOW);
            m_FlowOutput.InputReference = flowOutputRef;
            Outputs.Add(m_FlowOutput);

            // The lambda reads the field at call time, so the output shows whatever the last
            // OnValueChanged stored; before the first change both fields are 0.
            m_OldValueOutput = new FloatOutput(NodeTree, nodeInstanceGuid, oldValueOutputId, ()=>{ return m_OldValue; }, false);
            m_OldValueOutput.InputReference = oldValueOutputRef;
            m_OldValueOutput.DisplayName = "Old Value";
            Outputs.Add(m_OldValueOutput);

            m_NewValueOutput = new FloatOutput(NodeTree, nodeInstanceGuid, newValueOutputId, ()=>{ return m_NewValue; }, false);
            m_NewValueOutput.InputReference = newValueOutputRef;
            m_NewValueOutput.DisplayName = "New Value";
            Outputs.Add(m_NewValueOutput);

            // A GUID that does not resolve to a FloatSignal, whether absent or of another type,
            // leaves the node unsubscribed, so a change never fires its flow; the failure is only
            // logged.
            m_FloatSignal = SignalsManager.Instance.GetValueByGuid(varGuid) as FloatSignal;
            if (m_FloatSignal != null)
            {
                // The signal keeps a reference to this node until DestroyNode unsubscribes.
                m_FloatSignal.OnValueChanged += OnValueChanged;
            }
            else
            {
                Debug.LogError(string.Format("SignalsManager.Instance.GetValueByGuid( {0} ) is null.", m_VarGuid));
            }
        }

        public void RunAction()
        {
            Run();
        }

        private float GetOldValue()
        {
            return m_OldValue;
        }

        private float GetNewValue()
        {
            return m_NewValue;
        }
        private void OnValueChanged(float oldValue, float newValue)
        {
            // Both values are stored before the flow runs, so nodes downstream that read Old Value
            // and New Value during Run see this change's pair.
            m_OldValue = oldValue;
            m_NewValue = newValue;
            RunAction();
        }

        /// <summary>
        /// The handler comes off the signal too, so a deleted node no longer runs its flow.
        /// </summary>
        public override void DestroyNode()
        {
            if (m_FloatSignal != null)
                m_FloatSignal.OnValueChanged -= OnValueChanged;
            base.DestroyNode();
        }
    }
}
