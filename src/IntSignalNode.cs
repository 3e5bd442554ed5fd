/*
 * Gives the graph a node that writes an integer into a shared IntSignal when flow reaches it, and
 * exposes that signal's current value as an output. The signal is found through SignalsManager by
 * m_VarGuid, which both constructors set before MakeIO reads it. MakeIO creates a flow input wired
 * to RunAction, an Int value input, a flow output and a non-literal IntOutput that calls GetValue
 * when read. A missing signal is logged at build time; later writes are then skipped and reads
 * return 0.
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
    public class IntSignalNode : NodeBase
    {
        public override string NodeClassName => "Int Signal";
        
        OutputBase m_FlowOutput;
        IntOutput m_IntOutput;
        InputBase m_IntInput;
        
        Guid m_VarGuid; // The Guid corresponding to the variable on the backside in data
        /// <summary>
        /// Stays null when the lookup finds nothing or the stored value is not an IntSignal;
        /// RunAction and GetValue both check for that.
        /// </summary>
        IntSignal m_IntSignal = null;

        /// <summary>
        /// Constructor user for creating a new node
        /// </summary>
        /// <param name="nodeTree">The node tree</param>
        /// <param name="varGuid">The Guid</param>
        public IntSignalNode(NodeTree nodeTree, Guid varGuid) : base(nodeTree, Guid.NewGuid())
        {
            m_VarGuid = varGuid;
            // New nodes get fresh Guids for all four slots and INVALID_GUID references, so they
            // start unconnected.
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
        public IntSignalNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity)
        {
            // With no extra-data string id, a fixed fallback string is parsed instead of indexing
            // StringList; Guid.Parse throws FormatException if a stored string is not a Guid.
            string sVarId = nodeFileEntry.ExtraDataStringId != NodeTree.INVALID_GUID?nodeFile.StringList[nodeFileEntry.ExtraDataStringId] : "00000000-0000-0000-0000-000000000000";
            m_VarGuid = Guid.Parse(sVarId);
            
            // Saved slots are read by position, so the file order must match the order MakeIO adds
            // them: Inputs[0] flow, Inputs[1] value, Outputs[0] flow, Outputs[1] value.
            MakeIO(nodeFileEntry.Identity,
                nodeFileEntry.Inputs[0].Identity, nodeFileEntry.Inputs[0].ConnectionGuid,
                nodeFileEntry.Inputs[1].Identity, nodeFileEntry.Inputs[1].ConnectionGuid,
                nodeFileEntry.Outputs[0].Identity, nodeFileEntry.Outputs[0].ConnectionGuid,
                nodeFileEntry.Outputs[1].Identity, nodeFileEntry.Outputs[1].ConnectionGuid
                );
        }
        
        void MakeIO(Guid nodeInstanceGuid,
                    Guid flowInputId, Guid flowInputRef,
                    Guid intInputId, Guid intInputRef, 
                    Guid flowOutputId, Guid flowOutputRef,
                    Guid intOutputId, Guid intOutputRef)
        {
            //Inputs
            {
                var flowInput = new InputBase(NodeTree, nodeInstanceGuid, flowInputId, "", NodeFactory.VarType.Flow, SYMBOL_FLOW);
                flowInput.OutputReference = flowInputRef;
                // Binding RunAction here makes flow arriving at this input write the signal and
                // then continue.
                flowInput.RunAction = RunAction;
                Inputs.Add(flowInput);
            }

            {
                m_IntInput = new InputBase(NodeTree, nodeInstanceGuid, intInputId, "Value", NodeFactory.VarType.Int, SYMBOL_CIRCLE_FILLED);
                m_IntInput.OutputReference = intInputRef;
                Inputs.Add(m_IntInput);
            }

            //Outputs
            {
                m_FlowOutput = new OutputBase(NodeTree, nodeInstanceGuid, flowOutputId, "", NodeFactory.VarType.Flow, SYMBOL_FLOW);
                m_FlowOutput.InputReference = flowOutputRef;
                
                Outputs.Add(m_FlowOutput);
            }
            
            {
                m_IntOutput = new IntOutput(NodeTree, nodeInstanceGuid, intOutputId, 
                    GetValue, isLiteral: false);
                m_IntOutput.InputReference = intOutputRef;
                m_IntOutput.DisplayName = "Value";
                Outputs.Add(m_IntOutput);
            }

            m_IntSignal = SignalsManager.Instance.GetValueByGuid(m_VarGuid) as IntSignal;
            if (m_IntSignal == null)
            {
                Debug.LogError($"SignalsManager.Instance.GetValueByGuid( {m_VarGuid} ) is null.");
            }

        }

        void RunAction()
        {
            // The write comes before Run, so nodes run next that pull GetValue read the signal
            // after ChangeValue; with no signal the write is skipped but flow still continues.
            m_IntSignal?.ChangeValue(m_IntInput.GetInt());
            
            Run();
        }
        

        int GetValue()
        {
            if(m_IntSignal == null)
            {
                Debug.LogError("m_IntValue is null.");
                return 0;
            }
            return m_IntSignal.Value;
        }
    }
}
