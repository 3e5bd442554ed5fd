/*
 * Builds a graph node holding one integer, either new or rebuilt from a saved node file entry.
 * Both constructors set the variable mode and then pass slot identities and connection references
 * to MakeIO. MakeIO adds an Int input only when IsSetter holds, and a literal IntOutput carrying
 * the value only when IsGetter holds.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using WorldBuilder.Nodes.IO;
using WorldBuilder.Signals;
using Worldbuilder.Nodes.FileIO;

namespace WorldBuilder.Nodes
{
    public class IntNode : NodeBase
    {
        public override string NodeClassName => "Number";
        
        IntOutput m_IntOutput;
        InputBase m_IntInput;

        /// <summary>
        /// Constructor user for creating a new node
        /// </summary>
        /// <param name="nodeTree">The node tree</param>
        /// <param name="nodeInstanceGuid">The node instance guid</param>
        /// <param name="v">The initial value</param>
        public IntNode(NodeTree nodeTree, Guid nodeInstanceGuid, int v=0, VarMode varMode = VarMode.editable) : base(nodeTree, nodeInstanceGuid)
        {
            // Assigned before MakeIO runs, because MakeIO reads IsSetter and IsGetter to choose
            // which slots to create.
            VariableMode = varMode;
            // A new node gets fresh Guids for both slot ids and INVALID_GUID for both connection
            // references, so it starts unconnected with the value defaulting to 0.
            MakeIO(nodeInstanceGuid, v, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID);
        }

        /// <summary>
        /// Constructor used for loading a node from file
        /// </summary>
        /// <param name="nodeTree">The node tree</param>
        /// <param name="nodeFile">The node file</param>
        /// <param name="nodeFileEntry">The node file entry</param>
        public IntNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity)
        {
            VariableMode = nodeFileEntry.VarMode;
            // The stored value is looked up in IntList by the output slot's own identity, and
            // Inputs[0] or Outputs[0] are indexed only when the matching slot exists, so an entry
            // without that slot is never indexed.
            MakeIO(nodeFileEntry.Identity,
                IsGetter ? nodeFile.IntList[nodeFileEntry.Outputs[0].Identity] : 0,
                IsSetter ?nodeFileEntry.Inputs[0].Identity : NodeTree.INVALID_GUID,
                IsSetter ?nodeFileEntry.Inputs[0].ConnectionGuid : NodeTree.INVALID_GUID,
                IsGetter ? nodeFileEntry.Outputs[0].Identity : NodeTree.INVALID_GUID,
                IsGetter ? nodeFileEntry.Outputs[0].ConnectionGuid : NodeTree.INVALID_GUID
            );
        }
        
        void MakeIO(Guid nodeInstanceGuid, int intValue, 
                Guid intInputId, Guid intInputRef, Guid intOutputId, Guid intOutputRef)
        {
            //Inputs
            if (IsSetter)
            {
                m_IntInput = new InputBase(NodeTree, nodeInstanceGuid, intInputId, "Integer", NodeFactory.VarType.Int, SYMBOL_CIRCLE_FILLED);
                m_IntInput.OutputReference = intInputRef;
                
                Inputs.Add(m_IntInput);
            }
            
            //Outputs
            if (IsGetter)
            {
                // No getter delegate is passed and the output is flagged literal, so what it
                // carries is the IntValue assigned on the next line.
                m_IntOutput = new IntOutput(NodeTree, nodeInstanceGuid, intOutputId, null, isLiteral: true);
                m_IntOutput.IntValue = intValue;
                m_IntOutput.InputReference = intOutputRef;

                Outputs.Add(m_IntOutput);
            }
        }
    }
}
