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
    /// Event node that fires its flow output whenever the string signal named by m_VarGuid changes,
    /// exposing old and new text.
    /// </summary>
    public class StringSignalEventNode : NodeBase
    {
        public override string NodeClassName => "String Signal Event";
        
        OutputBase m_FlowOutput;
        StringOutput m_OldValueOutput;
        StringOutput m_NewValueOutput;


        Guid m_VarGuid; // The Guid corresponding to the variable on the backside in data
        StringSignal m_StringSignal; // Kept so DestroyNode takes the handler off the same signal.
        
        /// <summary>
        /// Both are empty until the first change, so outputs read before any event return an empty
        /// string.
        /// </summary>
        string m_OldValue = "";
        string m_NewValue = "";

        /// <summary>
        /// Constructor user for creating a new node
        /// </summary>
        /// <param name="nodeTree">The node tree</param>
        /// <param name="varGuid">The Guid</param>
        public StringSignalEventNode(NodeTree nodeTree, Guid varGuid) : base(nodeTree, Guid.NewGuid())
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
        public StringSignalEventNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity)
        {
            // With no extra string the all-zero Guid is used and the signal lookup fails with only
            // a logged error; an unparsable string makes Guid.Parse throw.
            string sVarId = nodeFileEntry.ExtraDataStringId != NodeTree.INVALID_GUID?nodeFile.StringList[nodeFileEntry.ExtraDataStringId] : "00000000-0000-0000-0000-000000000000";
            m_VarGuid = Guid.Parse(sVarId);
            // The file's outputs must be ordered flow, old value, new value.
            MakeIO(nodeFileEntry.Identity,
                m_VarGuid,
                nodeFileEntry.Outputs[0].Identity, nodeFileEntry.Outputs[0].ConnectionGuid,
                nodeFileEntry.Outputs[1].Identity, nodeFileEntry.Outputs[1].ConnectionGuid,
                nodeFileEntry.Outputs[2].Identity, nodeFileEntry.Outputs[2].ConnectionGuid
            );
        }
        
        /// <summary>
        /// The add order here defines the output indices the load constructor relies on.
        /// </summary>
        void MakeIO(Guid nodeInstanceGuid,
            Guid varGuid,
            Guid flowOutputId, Guid flowOutputRef,
            Guid oldValueOutputId, Guid oldValueOutputRef, 
            Guid newValueOutputId, Guid newValueOutputRef)
        {
            //no input
            
            //Outputs

            
            m_FlowOutput = new OutputBase(NodeTree, nodeInstanceGuid, flowOutputId, "On Value Changed", NodeFactory.VarType.Flow, SYMBOL_FLOW);
            m_FlowOutput.InputReference = flowOutputRef;
            Outputs.Add(m_FlowOutput);
            
            // The output is computed through the delegate on each read, not stored as a literal.
            m_OldValueOutput = new StringOutput(NodeTree, nodeInstanceGuid, oldValueOutputId, 
                GetOldValue, isLiteral: false);
            m_OldValueOutput.InputReference = oldValueOutputRef;
            m_OldValueOutput.DisplayName = "Old Value";
            Outputs.Add(m_OldValueOutput);
            
            m_NewValueOutput = new StringOutput(NodeTree, nodeInstanceGuid, newValueOutputId, 
                GetNewValue, isLiteral: false);
            m_NewValueOutput.InputReference = newValueOutputRef;
            m_NewValueOutput.DisplayName = "New Value";
            Outputs.Add(m_NewValueOutput);
            
            // Each built node adds its own handler to the signal; DestroyNode removes it.
            m_StringSignal = SignalsManager.Instance.GetValueByGuid(varGuid) as StringSignal;
            if (m_StringSignal != null)
            {
                m_StringSignal.OnValueChanged += OnValueChanged;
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
        string GetOldValue()
        {
            return m_OldValue;
        }
        
        string GetNewValue()
        {
            return m_NewValue;
        }
        
        /// <summary>
        /// Store both values before running so downstream reads within this run see the change.
        /// </summary>
        void OnValueChanged(string oldValue, string newValue)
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
            if (m_StringSignal != null)
                m_StringSignal.OnValueChanged -= OnValueChanged;
            base.DestroyNode();
        }
    }
}
