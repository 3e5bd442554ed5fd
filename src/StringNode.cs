/*
 * Builds a graph node holding one string, created new with an initial text or rebuilt from a saved
 * node file entry. Both constructors set the variable mode and pass slot identities and connection
 * references to MakeIO. MakeIO adds a String input only under IsSetter, and a StringOutput with
 * the stored text only under IsGetter.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using WorldBuilder.Nodes.IO;
using Worldbuilder.Nodes.FileIO;

namespace WorldBuilder.Nodes
{
    public class StringNode : NodeBase
    {
        public override string NodeClassName => "Text";
        
        StringOutput m_StringOutput;
        InputBase m_StringInput;

        /// <summary>
        /// Constructor user for creating a new node
        /// </summary>
        /// <param name="nodeTree">The node tree</param>
        /// <param name="nodeInstanceGuid">The node instance guid</param>
        /// <param name="s">The initial string</param>
        public StringNode(NodeTree nodeTree, Guid nodeInstanceGuid, string s = "", VarMode varMode = VarMode.editable) : base(nodeTree, nodeInstanceGuid)
        {
            // Set before MakeIO, which reads IsSetter and IsGetter to decide which slots exist.
            VariableMode = varMode;
            MakeIO(nodeInstanceGuid, s, Guid.NewGuid(), NodeTree.INVALID_GUID, Guid.NewGuid(), NodeTree.INVALID_GUID);
        }

        /// <summary>
        /// Constructor used for loading a node from file
        /// </summary>
        /// <param name="nodeTree">The node tree</param>
        /// <param name="nodeFile">The node file</param>
        /// <param name="nodeFileEntry">The node file entry</param>
        public StringNode(NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity)
        {
            VariableMode = nodeFileEntry.VarMode;
            // The text comes from StringList keyed by the output slot's identity; an entry without
            // a getter slot gets an empty string and never has Outputs[0] indexed.
            MakeIO(nodeFileEntry.Identity,
                IsGetter ? nodeFile.StringList[nodeFileEntry.Outputs[0].Identity] :"",
                IsSetter ?nodeFileEntry.Inputs[0].Identity : NodeTree.INVALID_GUID,
                IsSetter ?nodeFileEntry.Inputs[0].ConnectionGuid : NodeTree.INVALID_GUID,
                IsGetter ? nodeFileEntry.Outputs[0].Identity : NodeTree.INVALID_GUID,
                IsGetter ? nodeFileEntry.Outputs[0].ConnectionGuid : NodeTree.INVALID_GUID
            );
        }
        
        void MakeIO(Guid nodeInstanceGuid, string stringValue, 
                    Guid inputId, Guid inputRef,  
                    Guid outputId, Guid outputRef)
        {
            if (IsSetter)
            {
                m_StringInput =  new InputBase(NodeTree, nodeInstanceGuid, inputId, "", NodeFactory.VarType.String, SYMBOL_CIRCLE_FILLED );
                m_StringInput.OutputReference = inputRef;
                Inputs.Add(m_StringInput);
            }
            
            if (IsGetter)
            {
                // Unlike the int and vector nodes, the literal flag follows IsEditable instead of
                // being fixed at true; no getter delegate is passed, so the value carried is the
                // StringValue set next.
                m_StringOutput = new StringOutput(NodeTree, nodeInstanceGuid, outputId, null, isLiteral: IsEditable);
                m_StringOutput.StringValue = stringValue;
                m_StringOutput.InputReference = outputRef;

                Outputs.Add(m_StringOutput);
            }
        }
    }
}
