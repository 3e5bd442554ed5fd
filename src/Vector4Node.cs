/*
 * Builds a graph node holding one Vector4, made new at Vector4.zero or loaded from a saved node
 * file entry. The constructors first set the variable mode, then forward slot identities and
 * connection references to Initialize. Initialize adds a Vector4 input only for IsSetter, and a
 * literal Vector4Output with the stored vector only for IsGetter.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using WorldBuilder.Nodes.IO;
using Worldbuilder.Nodes.FileIO;

namespace WorldBuilder.Nodes
{
    public class Vector4Node : NodeBase
    {
        public override string NodeClassName => "Vector4";
        
        Vector4Output m_Vector4Output;
        InputBase m_Vector4Input;

        /// <summary>
        /// Constructor user for creating a new node
        /// </summary>
        /// <param name="nodeTree">The node tree</param>
        /// <param name="nodeInstanceGuid">The node instance guid</param>
        public Vector4Node(NodeTree nodeTree, Guid nodeInstanceGuid, VarMode varMode = VarMode.editable) : base(nodeTree, nodeInstanceGuid)
        {
            // Has to precede Initialize, since Initialize reads IsSetter and IsGetter to choose
            // which slots to add.
            VariableMode = varMode;
            // A fresh node holds (0, 0, 0, 0) and gets new Guids for its slots with INVALID_GUID
            // references, leaving it unconnected.
            Initialize(nodeInstanceGuid, Vector4.zero, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID);
        }

        /// <summary>
        /// Constructor used for loading a node from file
        /// </summary>
        /// <param name="nodeTree">The node tree</param>
        /// <param name="nodeFile">The node file</param>
        /// <param name="nodeFileEntry">The node file entry</param>
        public Vector4Node(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity)
        {
            VariableMode = nodeFileEntry.VarMode;
            // Vector4List is keyed by the output slot's identity; when a slot is absent, its
            // Inputs[0] or Outputs[0] entry is never indexed and INVALID_GUID is passed instead.
            Initialize(nodeFileEntry.Identity,
                IsGetter ? nodeFile.Vector4List[nodeFileEntry.Outputs[0].Identity] : Vector4.zero,
                IsSetter ? nodeFileEntry.Inputs[0].Identity : NodeTree.INVALID_GUID,
                IsSetter ? nodeFileEntry.Inputs[0].ConnectionGuid : NodeTree.INVALID_GUID,
                IsGetter ? nodeFileEntry.Outputs[0].Identity : NodeTree.INVALID_GUID,
                IsGetter ? nodeFileEntry.Outputs[0].ConnectionGuid : NodeTree.INVALID_GUID
            );
        }
        
        void Initialize(Guid nodeInstanceGuid, Vector4 vector4Value, 
            Guid inputId, Guid inputRef, 
            Guid outputId, Guid outputRef)
        {
            if (IsSetter)
            {
                m_Vector4Input =  new InputBase(NodeTree, nodeInstanceGuid, inputId, "Vector4", NodeFactory.VarType.Vector4, SYMBOL_CIRCLE_FILLED);
                m_Vector4Input.OutputReference = inputRef;
                Inputs.Add(m_Vector4Input);           
            }            
            if (IsGetter)
            {            
                // No getter delegate and a literal flag, so the output carries the Vector4Value
                // assigned right after.
                m_Vector4Output = new Vector4Output(NodeTree, nodeInstanceGuid, outputId, null, isLiteral: true);
                m_Vector4Output.Vector4Value = vector4Value;
                m_Vector4Output.InputReference = outputRef;
            
                Outputs.Add(m_Vector4Output);
            }
        }

        
    }
}
