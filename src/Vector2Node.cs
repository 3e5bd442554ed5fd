/*
 * Builds a graph node holding one Vector2, created new at Vector2.zero or rebuilt from a saved
 * node file entry. Both constructors set the variable mode and pass slot identities and connection
 * references to Initialize. Initialize adds a Vector2 input only when IsSetter holds, and a
 * literal Vector2Output with the stored vector only when IsGetter holds.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using WorldBuilder.Nodes.IO;
using Worldbuilder.Nodes.FileIO;

namespace WorldBuilder.Nodes
{
    public class Vector2Node : NodeBase
    {
        public override string NodeClassName => "Vector2";
        
        Vector2Output m_Vector2Output;
        InputBase m_Vector2Input;

        /// <summary>
        /// Constructor user for creating a new node
        /// </summary>
        /// <param name="nodeTree">The node tree</param>
        /// <param name="nodeInstanceGuid">The node instance guid</param>
        public Vector2Node(NodeTree nodeTree, Guid nodeInstanceGuid, VarMode varMode = VarMode.editable) : base(nodeTree, nodeInstanceGuid)
        {
            // Must come before Initialize, which reads IsSetter and IsGetter to pick the slots.
            VariableMode = varMode;
            // A new node starts at (0, 0) with fresh slot Guids and INVALID_GUID references, so it
            // is unconnected.
            Initialize(nodeInstanceGuid, Vector2.zero, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID);
        }

        /// <summary>
        /// Constructor used for loading a node from file
        /// </summary>
        /// <param name="nodeTree">The node tree</param>
        /// <param name="nodeFile">The node file</param>
        /// <param name="nodeFileEntry">The node file entry</param>
        public Vector2Node(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity)
        {
            VariableMode = nodeFileEntry.VarMode;
            // The vector is fetched from Vector2List by the output slot's identity; Inputs[0] and
            // Outputs[0] are indexed only when the matching slot is present.
            Initialize(nodeFileEntry.Identity,
                IsGetter ? nodeFile.Vector2List[nodeFileEntry.Outputs[0].Identity] : Vector2.zero,
                IsSetter ? nodeFileEntry.Inputs[0].Identity : NodeTree.INVALID_GUID,
                IsSetter ? nodeFileEntry.Inputs[0].ConnectionGuid : NodeTree.INVALID_GUID,
                IsGetter ? nodeFileEntry.Outputs[0].Identity : NodeTree.INVALID_GUID,
                IsGetter ? nodeFileEntry.Outputs[0].ConnectionGuid : NodeTree.INVALID_GUID
            );
        }
        
        void Initialize(Guid nodeInstanceGuid, Vector2 vector2, 
                    Guid inputId, Guid inputRef, 
                    Guid outputId, Guid outputRef)
        {
            if (IsSetter)
            {
                m_Vector2Input =  new InputBase(NodeTree, nodeInstanceGuid, inputId, "Vector2", NodeFactory.VarType.Vector2, SYMBOL_CIRCLE_FILLED);
                m_Vector2Input.OutputReference = inputRef;
                Inputs.Add(m_Vector2Input);           
            }            
            if (IsGetter)
            {
                // Flagged literal with no getter delegate, so the vector it carries is the
                // Vector2Value assigned next.
                m_Vector2Output = new Vector2Output(NodeTree, nodeInstanceGuid, outputId, null, isLiteral: true);
                m_Vector2Output.Vector2Value = vector2;
                m_Vector2Output.InputReference = outputRef;
            
                Outputs.Add(m_Vector2Output);
            }
            
        }
        
        
    }
}
