/*
 * Lets node inputs read values from the outputs they are wired to, and defines the fields every
 * output carries. An input stores only the guid of its source output. Each typed getter checks
 * HasValidConnection, looks the output up again in the shared NodeTree, tests its concrete class
 * and converts the value. When any step fails it falls back to a default such as zero, false,
 * empty text, white or null. Both ends expose a reference guid whose setter raises a change
 * callback only when the guid differs, and Flow inputs trigger the owning node's Run instead of
 * returning data.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UIElements;
using WorldBuilder.Core.Components;
using WorldBuilder.Logging;
using WorldBuilder.Nodes;
using WorldBuilder.Runtime.Data;

namespace WorldBuilder.Nodes.IO
{
    /// <summary>
    /// One receiving end of a connection, owned by the node whose guid is OwnerGuid. It keeps the
    /// source output as a guid rather than an object reference, so every read resolves it through
    /// m_NodeTree and sees the output's current value.
    /// </summary>
    public class InputBase
    {
        public const string CLASS_INPUTCONNECTOR = "inputconnector";
        public const string CLASS_INPUTCONNECTOR_LABEL = "inputconnector_label";
        public const string CLASS_INPUTCONNECTOR_SYMBOL = "inputconnector_symbol";

        protected NodeTree m_NodeTree;
        /// <summary>
        /// Holds NodeTree.INVALID_GUID while the input is unconnected.
        /// </summary>
        Guid m_OutputReference;
        /// <summary>
        /// Raised from the OutputReference setter with the new guid, and only when that guid
        /// differs from the stored one; assigning the same guid again is silent.
        /// </summary>
        public Action<Guid> OnOutputRefChanged { get; set; }
        protected string m_DisplayName;
        public Guid OwnerGuid { get; protected set; }
        public Guid InputGuid { get; protected set; }
        public Guid OutputReference { get => m_OutputReference; set
            {
                if (value != m_OutputReference)
                {
                    m_OutputReference = value;
                    OnOutputRefChanged?.Invoke(value);
                }
            }
        }
        public NodeFactory.VarType Type { get; protected set; }
        public Action RunAction { get; set; }
        public virtual List<NodeFactory.VarType> CompatibleTypes { set => m_CompatibleTypes = value; }
        List<NodeFactory.VarType> m_CompatibleTypes;

        public InputBase(NodeTree nodeTree, Guid ownerGuid, Guid inputGuid, string displayName, NodeFactory.VarType varType, string symbolClass = "connector_symbol_filled_circle")
        {
            OwnerGuid = ownerGuid;
            InputGuid = inputGuid;
            // No handler can be attached while the constructor runs, so this assignment never
            // raises OnOutputRefChanged.
            OutputReference = NodeTree.INVALID_GUID;
            Type = varType;
            m_NodeTree = nodeTree;
            m_DisplayName = displayName;
            // Flow inputs cache the owner's Run method. If the owning node is not yet in the tree,
            // RunAction stays null and is resolved later in ExcuteRunAction.
            if (varType == NodeFactory.VarType.Flow)
            {
                var node = nodeTree.FindNode(ownerGuid);
                if (node != null)
                    RunAction = node.Run;
            }
        }

        /// <summary>
        /// A guid alone is not enough: the output must still be found in the tree. A reference left
        /// pointing at an output that FindOutput no longer returns therefore reports false, and
        /// every getter falls back to its default.
        /// </summary>
        public bool HasValidConnection()
        {
            if (OutputReference == NodeTree.INVALID_GUID)
            {
                return false;
            }

            if (m_NodeTree.FindOutput(OutputReference) != null)
                return true;

            return false;
        }

        /// <summary>
        /// Switches on this input's own declared Type, not on the class of the connected output.
        /// Only Bool and Int inputs can yield true. An Int input reads an IntOutput as true when it
        /// is nonzero, so 3 gives true and 0 gives false, while any other input type returns false.
        /// </summary>
        public virtual bool GetBool()
        {
            if (HasValidConnection())
            {
                switch (Type)
                {
                    case NodeFactory.VarType.Bool:
                        if (HasValidConnection())
                        {
                            var output = m_NodeTree.FindOutput(OutputReference);
                            if (output != null && output is BoolOutput boolOutput)
                            {
                                return boolOutput.BoolValue;
                            }
                        }
                        // A Bool input connected to something other than a BoolOutput reads as
                        // false.
                        break;
                    case NodeFactory.VarType.Int:
                        if (HasValidConnection())
                        {
                            var output = m_NodeTree.FindOutput(OutputReference);
                            if (output != null && output is IntOutput intOutput)
                            {
                                return intOutput.IntValue != 0;
                            }
                        }
                        break;
                }
            }
            return false;
        }

        /// <summary>
        /// Float and Int inputs accept both FloatOutput and IntOutput, widening an int so that 7
        /// becomes 7f. Every other input type, or any other output class, yields 0.
        /// </summary>
        public virtual float GetFloat()
        {
            if (HasValidConnection())
            {
                var output = m_NodeTree.FindOutput(OutputReference);
                switch (Type)
                {
                    case NodeFactory.VarType.Float:
                    case NodeFactory.VarType.Int:
                        if (output != null)
                        {
                            if (output is FloatOutput)
                                return ((FloatOutput)output).FloatValue;
                            else if (output is IntOutput)
                                return ((IntOutput)output).IntValue;
                        }
                        return 0;
                    default:
                        break;
                }
            }
            return 0;
        }

        /// <summary>
        /// A float source is converted with a cast, which truncates toward zero: 2.9 gives 2 and
        /// -2.9 gives -2.
        /// </summary>
        public virtual int GetInt()
        {
            if (HasValidConnection())
            {
                var output = m_NodeTree.FindOutput(OutputReference);
                switch (Type)
                {
                    case NodeFactory.VarType.Float:
                    case NodeFactory.VarType.Int:
                        if (output != null)
                        {
                            if (output is FloatOutput)
                                return (int)((FloatOutput)output).FloatValue;
                            else if (output is IntOutput)
                                return ((IntOutput)output).IntValue;
                        }
                        return 0;
                    default:
                        break;
                }
            }
            return 0;
        }

        public virtual string GetString() // Returns the connected output's value as text, or empty string on failure
        {
            if (HasValidConnection())
            {
                var output = m_NodeTree.FindOutput(OutputReference);
                if (output != null)
                {
                    // The more specific output classes are tested before StringOutput because most
                    // of them derive from it. If StringOutput were checked first, an IntOutput
                    // would be read through its StringValue rather than its IntValue.
                    if (output is IntOutput intOutput)
                        return intOutput.IntValue.ToString();
                    if (output is BoolOutput boolOutput)
                        return boolOutput.BoolValue.ToString();
                    if (output is FloatOutput floatOutput)
                        return floatOutput.FloatValue.ToString();
                    if (output is Vector2Output vector2Output)
                        return vector2Output.Vector2Value.ToString();
                    if (output is Vector3Output vector3Output)
                        return vector3Output.Vector3Value.ToString();
                    if (output is Vector4Output vector4Output)
                        return vector4Output.Vector4Value.ToString();
                    if (output is GameObjectOutput gameObjectOutput)
                        return ObjectManager.Instance.GetObjectIdentifierData(gameObjectOutput.GameObjectValue).gameObject.name;

                    if (output is StringOutput stringOutput)
                        return stringOutput.StringValue;
                }
            }
            return "";
        }

        /// <summary>
        /// Only a Vector2Output is accepted; every other source yields the zero vector.
        /// </summary>
        public virtual Vector2 GetVector2()
        {
            if (HasValidConnection())
            {
                var output = m_NodeTree.FindOutput(OutputReference);
                if (output != null && output is Vector2Output vector2Output)
                {
                    return vector2Output.Vector2Value;
                }
            }
            return new Vector2(0, 0);
        }

        public virtual Vector3 GetVector3()
        {
            if (HasValidConnection())
            {
                var output = m_NodeTree.FindOutput(OutputReference);
                if (output != null)
                {
                    if (output is Vector3Output vector3Output)
                        return vector3Output.Vector3Value;
                    // A colour maps its r, g, b channels to x, y, z and drops alpha, so (1, 0.5,
                    // 0, 0.2) becomes (1, 0.5, 0).
                    if (output is ColorOutput colorOutput)
                    {
                        var color = colorOutput.ColorValue;
                        return new Vector3(color.r, color.g, color.b);
                    }
                }
            }
            return new Vector3(0, 0, 0);
        }

        public virtual Vector4 GetVector4()
        {
            if (HasValidConnection())
            {
                var output = m_NodeTree.FindOutput(OutputReference);
                if (output != null)
                {
                    if (output is Vector4Output vector4Output)
                        return vector4Output.Vector4Value;
                    // Unity converts Color implicitly to Vector4 as (r, g, b, a).
                    if (output is ColorOutput colorOutput)
                        return colorOutput.ColorValue;
                }
            }
            // The two-argument constructor leaves z and w at 0, so this is the zero vector.
            return new Vector4(0, 0);
        }

        public virtual Guid GetGameObjectId()
        {
            if (HasValidConnection())
            {
                var output = m_NodeTree.FindOutput(OutputReference);
                if (output != null)
                {
                    if (output is GameObjectOutput gameObjectOutput)
                    {
                        return gameObjectOutput.GameObjectValue;
                    }
                }
            }
            return NodeTree.INVALID_GUID;
        }

        /// <summary>
        /// Returns opaque white when nothing usable is connected. Vector components are treated as
        /// 0..1 channels and scaled to bytes, and a Vector3 source always gets full alpha 255.
        /// Color32 then converts implicitly back to a 0..1 Color, so (1, 0.5, 0) comes back as
        /// roughly (1, 0.498, 0, 1).
        /// </summary>
        public virtual Color GetColor()
        {
            if (HasValidConnection())
            {
                var output = m_NodeTree.FindOutput(OutputReference);
                if (output != null)
                {
                    if (output is ColorOutput colorOutput)
                        return colorOutput.ColorValue;
                    if (output is Vector4Output vector4Output)
                    {
                        var value = vector4Output.Vector4Value;
                        return new Color32(ScaleToByte(value.x), ScaleToByte(value.y), ScaleToByte(value.z), ScaleToByte(value.w));
                    }
                    if (output is Vector3Output vector3Output)
                    {
                        var value = vector3Output.Vector3Value;
                        return new Color32(ScaleToByte(value.x), ScaleToByte(value.y), ScaleToByte(value.z), 255);
                    }
                }
            }
            return new Color(1, 1, 1, 1);
        }

        /// <summary>
        /// Truncates rather than rounds: 0.5 gives 127.5, which is stored as 127.
        /// </summary>
        byte ScaleToByte(float colorValue)
        {
            return (byte)(colorValue * 255);
        }

        /// <summary>
        /// Returns null unless the source is a TaskDescriptionOutput.
        /// </summary>
        public virtual TaskNode.TaskDescription GetTaskDescription()
        {
            if (HasValidConnection())
            {
                var output = m_NodeTree.FindOutput(OutputReference);
                if (output != null && output is TaskDescriptionOutput taskDescriptionOutput)
                {
                    return taskDescriptionOutput.TaskDescriptionValue;
                }
            }
            return null;
        }

        /// <summary>
        /// Prefers the delegate cached by the constructor. Without one, it looks the owner node up
        /// on every call and does nothing when no node is found; the node found here is not cached.
        /// </summary>
        public void ExcuteRunAction()
        {
            if (RunAction != null)
            {
                RunAction();
            }
            else
            {
                var node = m_NodeTree.FindNode(OwnerGuid);
                node?.Run();
            }
        }

    }

    /// <summary>
    /// Handles some sort of output from a node
    /// </summary>
    public class OutputBase
    {
        public const string CLASS_OUTPUTCONNECTOR = "outputconnector";
        public const string CLASS_OUTPUTCONNECTOR_LABEL = "outputconnector_label";
        public const string CLASS_OUTPUTCONNECTOR_SYMBOL = "outputconnector_symbol";

        protected string m_DisplayName;
        protected NodeTree m_NodeTree;
        protected Action<Guid> m_ConnectAction;
        VisualElement m_VisualElement;
        VisualElement m_PortElement;
        public Guid OutputGuid { get; protected set; }
        public Guid OwnerGuid { get; protected set; }
        /// <summary>
        /// Raised from the InputReference setter only when the stored guid actually changes.
        /// </summary>
        public Action<Guid> OnInputRefChanged { get; set; }
        Guid m_InputReference;
        public Guid InputReference { get => m_InputReference; set
            {
                if (value != m_InputReference)
                {
                    m_InputReference = value;
                    OnInputRefChanged?.Invoke(value);
                }
            } 
        }
        /// <summary>
        /// When valid, the typed outputs' default getters return the value read by this input
        /// instead of their own stored value, which lets an output pass another connection's value
        /// through.
        /// </summary>
        public Guid LinkedInputReference { get; set; }
        public NodeFactory.VarType Type { get; protected set; }
        public NodeTree NodeTree { get => m_NodeTree; }
        public virtual string DisplayName { set => m_DisplayName = value; }

        public OutputBase(NodeTree nodeTree, Guid ownerGuid, Guid outputGuid, string displayName, NodeFactory.VarType varType, string symbolClass = "connector_symbol_filled_circle")
        {
            OwnerGuid = ownerGuid;
            OutputGuid = outputGuid;
            // No handler exists yet, so neither reference assignment here raises a callback.
            InputReference = NodeTree.INVALID_GUID;
            Type = varType;
            LinkedInputReference = NodeTree.INVALID_GUID;
            m_NodeTree = nodeTree;
            m_DisplayName= displayName;
        }

    }
}
