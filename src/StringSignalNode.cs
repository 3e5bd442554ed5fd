/*
 * Gives the graph a node that writes a string into a shared StringSignal when flow reaches it, and
 * exposes the signal's current text as an output. The signal is looked up through SignalsManager
 * with m_VarGuid, which both constructors assign before MakeIO reads it. MakeIO builds a flow
 * input bound to RunAction, a String value input, a flow output and a non-literal StringOutput
 * that calls GetValue when read. If the lookup fails, an error is logged at build time, later
 * writes are skipped and reads yield an empty string.
 */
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
    public class StringSignalNode : NodeBase
    {
        public override string NodeClassName => "String Signal";
        
        OutputBase m_FlowOutput;
        StringOutput m_StringOutput;
        InputBase m_StringInput;
        
        
        Guid m_VarGuid; // The Guid corresponding to the variable on the backside in data
        /// <summary>
        /// Null when no signal exists for m_VarGuid or the stored value is another signal type;
        /// RunAction and GetValue guard against that.
        /// </summary>
        StringSignal m_StringSignal = null;

        /// <summary>
        /// Constructor user for creating a new node
        /// </summary>
        /// <param name="nodeTree">The node tree</param>
        /// <param name="varGuid">The Guid</param>
        public StringSignalNode(NodeTree nodeTree, Guid varGuid) : base(nodeTree, Guid.NewGuid())
        {
            m_VarGuid = varGuid;
            // Fresh Guids and INVALID_GUID references leave every slot of a new node unconnected.
            MakeIO(NodeInstanceGuid,
                Guid.NewGuid(), NodeTree.INVALID_GUID,
                Guid.NewGuid(), NodeTree.INVALID_GUID,
                Guid.NewGuid(), NodeTree.INVALID_GUID,
                Guid.NewGuid(), NodeTree.INVALID_GUID);

        }

        //Constructor user for loading a node from file
        public StringSignalNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity)
        {
            // Without an extra-data string id, a fixed fallback string is parsed rather than
            // indexing StringList; Guid.Parse throws FormatException on a stored string that is
            // not a Guid.
            string sVarId = nodeFileEntry.ExtraDataStringId != NodeTree.INVALID_GUID?nodeFile.StringList[nodeFileEntry.ExtraDataStringId] : "00000000-0000-0000-0000-000000000000";
            m_VarGuid = Guid.Parse(sVarId);
            
            // Saved slots are read by position, so Inputs[0] and [1] and Outputs[0] and [1] must
            // stay in the flow-then-value order in which MakeIO adds them.
            MakeIO(nodeFileEntry.Identity,
                nodeFileEntry.Inputs[0].Identity, nodeFileEntry.Inputs[0].ConnectionGuid,
                nodeFileEntry.Inputs[1].Identity, nodeFileEntry.Inputs[1].ConnectionGuid,
                nodeFileEntry.Outputs[0].Identity, nodeFileEntry.Outputs[0].ConnectionGuid,
                nodeFileEntry.Outputs[1].Identity, nodeFileEntry.Outputs[1].ConnectionGuid
                );
        }
        
        void MakeIO(Guid nodeInstanceGuid,
                    Guid flowInputId, Guid flowInputRef,
                    Guid stringInputId, Guid stringInputRef, 
                    Guid flowOutputId, Guid flowOutputRef,
                    Guid stringOutputId, Guid stringOutputRef)
        {
            //Inputs
            {
                var flowInput = new InputBase(NodeTree, nodeInstanceGuid, flowInputId, "", NodeFactory.VarType.Flow, SYMBOL_FLOW);
                flowInput.OutputReference = flowInputRef;
                // Binding RunAction here is what makes incoming flow write the signal before
                // continuing.
                flowInput.RunAction = RunAction;
                Inputs.Add(flowInput);
            }

            {
                m_StringInput = new InputBase(NodeTree, nodeInstanceGuid, stringInputId, "Value", NodeFactory.VarType.String, SYMBOL_CIRCLE_FILLED);
                m_StringInput.OutputReference = stringInputRef;
                Inputs.Add(m_StringInput);
            }

            //Outputs
            {
                m_FlowOutput = new OutputBase(NodeTree, nodeInstanceGuid, flowOutputId, "", NodeFactory.VarType.Flow, SYMBOL_FLOW);
                m_FlowOutput.InputReference = flowOutputRef;
                Outputs.Add(m_FlowOutput);
            }
            
            {
                m_StringOutput = new StringOutput(NodeTree, nodeInstanceGuid, stringOutputId, 
                    GetValue, isLiteral: false);
                m_StringOutput.InputReference = stringOutputRef;
                m_StringOutput.DisplayName = "Value";
                Outputs.Add(m_StringOutput);
            }

            m_StringSignal = SignalsManager.Instance.GetValueByGuid(m_VarGuid) as StringSignal;
            if (m_StringSignal == null)
            {
                Debug.LogError($"SignalsManager.Instance.GetValueByGuid( {m_VarGuid} ) is null.");
            }
        }

        void RunAction()
        {
            // Writing before Run means nodes triggered next that read GetValue see the signal
            // after ChangeValue; a null signal skips the write but flow still proceeds.
            m_StringSignal?.ChangeValue(m_StringInput.GetString());
            
            Run();
        }
        
        string GetValue()
        {
            if(m_StringSignal == null)
            {
                Debug.LogError("m_StringValue is null.");
                return "";
            }
            return m_StringSignal.Value;
        }
        
    }
}
