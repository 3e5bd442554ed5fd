/*
 * Builds a graph node holding one Vector3, either new at Vector3.zero or restored from a saved
 * node file entry. Each constructor sets the variable mode, then gives Initialize the slot
 * identities and connection references. Initialize creates a Vector3 input only if IsSetter holds,
 * and a literal Vector3Output holding the vector only if IsGetter holds.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using WorldBuilder.Nodes.IO;
using Worldbuilder.Nodes.FileIO;

namespace WorldBuilder.Nodes
{
    public class Vector3Node : NodeBase
    {
        public override string NodeClassName => "Vector3";
        
        Vector3Output m_Vector3Output;
        InputBase m_Vector3Input;

        /// <summary>
        /// Constructor user for creating a new node
        /// </summary>
        /// <param name="nodeTree">The node tree</param>
        /// <param name="nodeInstanceGuid">The node instance guid</param>
        public Vector3Node(NodeTree nodeTree, Guid nodeInstanceGuid, VarMode varMode = VarMode.editable) : base(nodeTree, nodeInstanceGuid)
        {
            // Assigned ahead of Initialize, whose IsSetter and IsGetter checks decide which slots
            // are built.
            VariableMode = varMode;
            // New nodes begin at (0, 0, 0), with fresh Guids for slot ids and INVALID_GUID for
            // their references, so nothing is connected.
            Initialize(nodeInstanceGuid, Vector3.zero, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID);
        }

        /// <summary>
        /// Constructor used for loading a node from file
        /// </summary>
        /// <param name="nodeTree">The node tree</param>
        /// <param name="nodeFile">The node file</param>
        /// <param name="nodeFileEntry">The node file entry</param>
        public Vector3Node(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity)
        {
            VariableMode = nodeFileEntry.VarMode;
            // The saved vector is read from Vector3List using the output slot's identity;
            // Inputs[0] and Outputs[0] are touched only when that slot exists.
            Initialize(nodeFileEntry.Identity,
                IsGetter ? nodeFile.Vector3List[nodeFileEntry.Outputs[0].Identity] : Vector3.zero,
                IsSetter ? nodeFileEntry.Inputs[0].Identity : NodeTree.INVALID_GUID,
                IsSetter ? nodeFileEntry.Inputs[0].ConnectionGuid : NodeTree.INVALID_GUID,
                IsGetter ? nodeFileEntry.Outputs[0].Identity : NodeTree.INVALID_GUID,
                IsGetter ? nodeFileEntry.Outputs[0].ConnectionGuid : NodeTree.INVALID_GUID
            );
        }
        
        void Initialize(Guid nodeInstanceGuid, Vector3 vector3, 
            Guid inputId, Guid inputRef, 
            Guid outputId, Guid outputRef)
        {
            if (IsSetter)
            {
                m_Vector3Input =  new InputBase(NodeTree, nodeInstanceGuid, inputId, "Vector3", NodeFactory.VarType.Vector3, SYMBOL_CIRCLE_FILLED);
                m_Vector3Input.OutputReference = inputRef;
                Inputs.Add(m_Vector3Input);           
            }            
            if (IsGetter)
            {
                // Literal and given no getter delegate, so its value is the Vector3Value stored on
                // the following line.
                m_Vector3Output = new Vector3Output(NodeTree, nodeInstanceGuid, outputId, null, isLiteral: true);
                m_Vector3Output.Vector3Value = vector3;
                m_Vector3Output.InputReference = outputRef;
            
                Outputs.Add(m_Vector3Output);
            }
        }
        
        
    }
}
