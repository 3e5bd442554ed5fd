using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UIElements;
using WorldBuilder.Nodes.IO;
using WorldBuilder.Signals;
using Worldbuilder.Nodes.FileIO;
using Object = UnityEngine.Object;

namespace WorldBuilder.Nodes
{
    /// <summary>
    /// Event node that fires its flow output each time the int signal named by m_VarGuid changes,
    /// exposing the old and new values.
    /// </summary>
    public class IntSignalEventNode : NodeBase
    {
        public override string NodeClassName => "Int Signal Event";
        
        OutputBase m_FlowOutput;
        IntOutput m_OldValueOutput;
        IntOutput m_NewValueOutput;

        Guid m_VarGuid; // The Guid corresponding to the variable on the backside in data
        IntSignal m_IntSignal; // Kept so DestroyNode takes the handler off the same signal.
        /// <summary>
        /// Both stay 0 until the first change arrives, so reading the outputs earlier yields 0.
        /// </summary>
        int m_OldValue = 0;
        int m_NewValue = 0;

        /// <summary>
        /// Constructor user for creating a new node
        /// </summary>
        /// <param name="nodeTree">The node tree</param>
        /// <param name="varGuid">The Guid</param>
        public IntSignalEventNode(NodeTree nodeTree, Guid varGuid) : base(nodeTree, Guid.NewGuid())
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
        public IntSignalEventNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity)
        {
            // A missing extra string falls back to the all-zero Guid, which then fails the signal
            // lookup in MakeIO and only logs an error. A present string that is not a Guid makes
            // Guid.Parse throw.
            string sVarId = nodeFileEntry.ExtraDataStringId != NodeTree.INVALID_GUID?nodeFile.StringList[nodeFileEntry.ExtraDataStringId] : "00000000-0000-0000-0000-000000000000";
            m_VarGuid = Guid.Parse(sVarId);
            
            // Output order in the file must match creation order: flow, old value, new value.
            MakeIO(nodeFileEntry.Identity, m_VarGuid, 
                nodeFileEntry.Outputs[0].Identity, nodeFileEntry.Outputs[0].ConnectionGuid,
                nodeFileEntry.Outputs[1].Identity, nodeFileEntry.Outputs[1].ConnectionGuid,
                nodeFileEntry.Outputs[2].Identity, nodeFileEntry.Outputs[2].ConnectionGuid
                );
        }
        
        /// <summary>
        /// Outputs are added in a fixed order that the load constructor indexes by position;
        /// reordering breaks saved graphs.
        /// </summary>
        void MakeIO(Guid nodeInstanceGuid,
                Guid varGuid,
                Guid flowOutputId, Guid flowOutputRef,
                Guid oldValueOutputId, Guid oldValueOutputRef, 
                Guid newValueOutputId, Guid newValueOutputRef)
        {
            //no inputs
            
            //Outputs
            m_FlowOutput = new OutputBase(NodeTree, nodeInstanceGuid, flowOutputId, "On Value Changed", NodeFactory.VarType.Flow, SYMBOL_FLOW);
            m_FlowOutput.InputReference = flowOutputRef;
            Outputs.Add(m_FlowOutput);
            
            // The output is not literal, so its value comes from the delegate at read time and
            // reflects the last change.
            m_OldValueOutput = new IntOutput(NodeTree, nodeInstanceGuid, oldValueOutputId, 
                GetOldValue, isLiteral: false);
            m_OldValueOutput.InputReference = oldValueOutputRef;
            m_OldValueOutput.DisplayName = "Old Value";
            Outputs.Add(m_OldValueOutput);
            
            m_NewValueOutput = new IntOutput(NodeTree, nodeInstanceGuid, newValueOutputId, 
                GetNewValue, isLiteral: false);
            m_NewValueOutput.InputReference = newValueOutputRef;
            m_NewValueOutput.DisplayName = "New Value";
            Outputs.Add(m_NewValueOutput);
            
            // Subscribing here means every node built, including on each load, adds a handler;
            // DestroyNode removes it.
            m_IntSignal = SignalsManager.Instance.GetValueByGuid(varGuid) as IntSignal;
            if (m_IntSignal != null)
            {
                m_IntSignal.OnValueChanged += OnValueChanged;
            }
            else
            {
                // Without the signal the node is built but never fires.
                Debug.LogError($"SignalsManager.Instance.GetValueByGuid( {m_VarGuid} ) is null.");
            }
            

        }
        public void RunAction()
        {
            Run();
        }
        int GetOldValue()
        {
            return m_OldValue;
        }
        
        int GetNewValue()
        {
            return m_NewValue;
        }
        
        /// <summary>
        /// Values are stored before Run so downstream nodes reading Old/New Value during the run
        /// see this change.
        /// </summary>
        void OnValueChanged(int oldValue, int newValue)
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
            if (m_IntSignal != null)
                m_IntSignal.OnValueChanged -= OnValueChanged;
            base.DestroyNode();
        }
    }
}
