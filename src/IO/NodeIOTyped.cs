/*
 * Typed outputs, each read through a value delegate chosen at construction. The delegate is either
 * a getter supplied by the owning node or an internal fallback. The fallback returns the value of
 * the linked input named by LinkedInputReference when that input has a valid connection, and
 * otherwise the stored field. Setting a value property writes only that stored field, so it is
 * ignored whenever a getter was supplied. Most classes derive from StringOutput and override the
 * Type it assigns; ColorOutput and BoolOutput derive from OutputBase directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;
using WorldBuilder.Core.Components;
using WorldBuilder.Nodes;
using WorldBuilder.Runtime.Data;

namespace WorldBuilder.Nodes.IO
{

    /// <summary>
    /// Base of most typed outputs; InputBase.GetString relies on the derived classes being tested
    /// before this one.
    /// </summary>
    public class StringOutput : OutputBase
    {
        /// <summary>
        /// When non-null, the vector setters copy each new value into this field as text.
        /// </summary>
        protected TextField m_TextField;
        string m_StringValue;
        Func<string> GetStringValue;
        protected bool m_CanEditValue = false;
        /// <summary>
        /// Reads always go through the delegate. With a supplied getter, assigning "a" and then
        /// reading returns whatever the getter yields, not "a".
        /// </summary>
        public string StringValue { get => GetStringValue(); set => m_StringValue = value; }

        public StringOutput(NodeTree nodeTree, Guid ownerGuid, Guid outputGuid, Func<string> getValue, bool isLiteral = false) : base(nodeTree, ownerGuid, outputGuid, "String", NodeFactory.VarType.String)
        {
            if (getValue != null) GetStringValue = getValue;
            else GetStringValue = InternalGetStringValue;
            m_CanEditValue = isLiteral;
        }

        /// <summary>
        /// A linked input with a valid connection takes precedence over the stored string.
        /// </summary>
        string InternalGetStringValue()
        {
            if (LinkedInputReference != NodeTree.INVALID_GUID)
            {
                var linkedInput = m_NodeTree.FindInput(LinkedInputReference);
                if (linkedInput.HasValidConnection())
                {
                    return linkedInput.GetString();
                }
            }
            return m_StringValue;
        }

    }

    /// <summary>
    /// Its base call passes null as the string getter, so StringValue on an IntOutput comes from
    /// the string fallback and never from IntValue.
    /// </summary>
    public class IntOutput : StringOutput
    {
        int m_IntValue;

        Func<int> GetIntValue;
        public int IntValue { get => GetIntValue(); set => m_IntValue = value; }

        /// <summary>
        /// The linked value is read with GetInt, so a linked float of 3.7 is forwarded as 3.
        /// </summary>
        int InternalGetIntValue()
        {
            if (LinkedInputReference != NodeTree.INVALID_GUID)
            {
                var linkedInput = NodeTree.FindInput(LinkedInputReference);
                if (linkedInput.HasValidConnection())
                {
                    return linkedInput.GetInt();
                }
            }
            return m_IntValue;
        }

        public IntOutput(NodeTree nodeTree, Guid ownerGuid, Guid outputGuid, Func<int> getValue, bool isLiteral = false) : base(nodeTree, ownerGuid, outputGuid, null, isLiteral)
        {
            if (getValue != null) GetIntValue = getValue;
            else GetIntValue = InternalGetIntValue;
            // The StringOutput constructor always assigns VarType.String, so the real type has to
            // be set afterwards.
            Type = NodeFactory.VarType.Int;
        }
    }

    public class FloatOutput : StringOutput
    {
        float m_FloatValue;
        Func<float> GetFloatValue;

        public float FloatValue { get => GetFloatValue(); set => m_FloatValue = value; }

        /// <summary>
        /// The linked value comes through GetFloat, which accepts both float and int sources.
        /// </summary>
        float InternalGetFloatValue()
        {
            if (LinkedInputReference != NodeTree.INVALID_GUID)
            {
                var linkedInput = NodeTree.FindInput(LinkedInputReference);
                if (linkedInput.HasValidConnection())
                {
                    return linkedInput.GetFloat();
                }
            }
            return m_FloatValue;
        }

        public FloatOutput(NodeTree nodeTree, Guid ownerGuid, Guid outputGuid, Func<float> getValue = null, bool canEdit = false) : base(nodeTree, ownerGuid, outputGuid, null, canEdit)
        {
            if (getValue != null) GetFloatValue = getValue;
            else GetFloatValue = InternalGetFloatValue;
            Type = NodeFactory.VarType.Float;
        }
    }

    public class Vector2Output : StringOutput
    {
        Vector2 m_Vector2Value;
        Func<Vector2> GetVector2Value;
        /// <summary>
        /// The setter also mirrors the vector into the text field as text, when that field exists.
        /// </summary>
        public Vector2 Vector2Value { get => GetVector2Value(); set { m_Vector2Value = value; if (m_TextField != null) m_TextField.value = m_Vector2Value.ToString(); } }

        Vector2 InternalGetVector2Value()
        {
            if (LinkedInputReference != NodeTree.INVALID_GUID)
            {
                var linkedInput = m_NodeTree.FindInput(LinkedInputReference);
                if (linkedInput.HasValidConnection())
                {
                    return linkedInput.GetVector2();
                }
            }
            return m_Vector2Value;
        }

        public Vector2Output(NodeTree nodeTree, Guid ownerGuid, Guid outputGuid, Func<Vector2> getValue, bool isLiteral = false) : base(nodeTree, ownerGuid, outputGuid, null, isLiteral)
        {
            if (getValue != null) GetVector2Value = getValue;
            else GetVector2Value = InternalGetVector2Value;
            Type = NodeFactory.VarType.Vector2;
        }
    }

    public class Vector3Output : StringOutput
    {
        Vector3 m_Vector3Value;
        Func<Vector3> GetVector3Value;
        public Vector3 Vector3Value { get => GetVector3Value(); set { m_Vector3Value = value; if (m_TextField != null) m_TextField.value = m_Vector3Value.ToString(); } }

        Vector3 InternalGetVector3Value()
        {
            if (LinkedInputReference != NodeTree.INVALID_GUID)
            {
                var linkedInput = m_NodeTree.FindInput(LinkedInputReference);
                if (linkedInput.HasValidConnection())
                {
                    return linkedInput.GetVector3();
                }
            }
            return m_Vector3Value;
        }

        public Vector3Output(NodeTree nodeTree, Guid ownerGuid, Guid outputGuid, Func<Vector3> getValue = null, bool isLiteral = false) : base(nodeTree, ownerGuid, outputGuid, null, isLiteral)
        {
            if (getValue != null) GetVector3Value = getValue;
            else GetVector3Value = InternalGetVector3Value;
            // Calls the getter once during construction to seed the stored value. A supplied
            // getter therefore runs before the owning node finishes wiring. With the fallback,
            // LinkedInputReference is still invalid at this point, so the seed is the stored zero
            // vector.
            m_Vector3Value = GetVector3Value();
            Type = NodeFactory.VarType.Vector3;
        }
    }

    public class Vector4Output : StringOutput
    {
        Vector4 m_Vector4Value;
        Func<Vector4> GetVector4Value;
        public Vector4 Vector4Value { get => GetVector4Value(); set { m_Vector4Value = value; if (m_TextField != null) m_TextField.value = m_Vector4Value.ToString(); } }

        Vector4 InternalGetVector4Value()
        {
            if (LinkedInputReference != NodeTree.INVALID_GUID)
            {
                var linkedInput = m_NodeTree.FindInput(LinkedInputReference);
                if (linkedInput.HasValidConnection())
                {
                    return linkedInput.GetVector4();
                }
            }
            return m_Vector4Value;
        }

        public Vector4Output(NodeTree nodeTree, Guid ownerGuid, Guid outputGuid, Func<Vector4> getValue = null, bool isLiteral = false) : base(nodeTree, ownerGuid, outputGuid, null, isLiteral)
        {
            if (getValue != null) GetVector4Value = getValue;
            else GetVector4Value = InternalGetVector4Value;
            // Seeds the stored value the same way as Vector3Output, so a supplied getter is
            // invoked once inside the constructor.
            m_Vector4Value = GetVector4Value();
            Type = NodeFactory.VarType.Vector4;
        }
    }

    /// <summary>
    /// Holds a plain stored colour with no delegate or link forwarding. Because it is not a
    /// StringOutput, InputBase.GetString returns an empty string for it.
    /// </summary>
    public class ColorOutput : OutputBase
    {
        Color m_ColorValue;
        public Color ColorValue { get => m_ColorValue; set => m_ColorValue = value; }

        public ColorOutput(NodeTree nodeTree, Guid ownerGuid, Guid outputGuid) : base(nodeTree, ownerGuid, outputGuid, "Color", NodeFactory.VarType.Color)
        {
        }
    }

    /// <summary>
    /// Derives from OutputBase directly, so InputBase.GetString reaches it only through its
    /// explicit BoolOutput check.
    /// </summary>
    public class BoolOutput : OutputBase
    {
        bool m_CanEditValue;
        bool m_BoolValue;
        public bool BoolValue { get => GetBoolValue(); set => m_BoolValue = value; }
        List<string> m_Labels = new List<string> { "False", "True" };
        Func<bool> GetBoolValue;

        bool InternalGetBoolValue()
        {
            if (LinkedInputReference != NodeTree.INVALID_GUID)
            {
                var linkedInput = m_NodeTree.FindInput(LinkedInputReference);
                if (linkedInput.HasValidConnection())
                {
                    // The linked input's GetBool yields a value only for Bool and Int inputs, so
                    // other linked types forward false.
                    return linkedInput.GetBool();
                }
            }
            return m_BoolValue;
        }

        public BoolOutput(NodeTree nodeTree, Guid ownerGuid, Guid outputGuid, Func<bool> getValue, bool candEditValue = false) : base(nodeTree, ownerGuid, outputGuid, "Boolean", NodeFactory.VarType.Bool)
        {
            if (getValue != null) GetBoolValue = getValue;
            else GetBoolValue = InternalGetBoolValue;
            m_CanEditValue = candEditValue;
        }
    }

    /// <summary>
    /// The value is an object guid; InputBase.GetString resolves it through ObjectManager to the
    /// object's name.
    /// </summary>
    public class GameObjectOutput : StringOutput
    {
        /// <summary>
        /// Read-only: the value can come only from the getter or the linked input.
        /// </summary>
        public Guid GameObjectValue => GetGameObject();
        Guid m_GameObjectId;
        Func<Guid> GetGameObject;

        Guid InternalGetGameObjectValue()
        {
            if (LinkedInputReference != NodeTree.INVALID_GUID)
            {
                var linkedInput = NodeTree.FindInput(LinkedInputReference);
                if (linkedInput.HasValidConnection())
                {
                    // An unconnected linked input returns NodeTree.INVALID_GUID from
                    // GetGameObjectId, but that case never reaches here because the connection is
                    // checked first.
                    return linkedInput.GetGameObjectId();
                }
            }
            return m_GameObjectId;
        }

        public GameObjectOutput(NodeTree nodeTree, Guid ownerGuid, Guid outputGuid, Func<Guid> getValue) : base(nodeTree, ownerGuid, outputGuid, null, false)
        {
            if (getValue != null) GetGameObject = getValue;
            else GetGameObject = InternalGetGameObjectValue;
            Type = NodeFactory.VarType.GameObject;
        }
    }

    public class TaskDescriptionOutput : StringOutput
    {
        TaskNode.TaskDescription m_TaskDescription;
        /// <summary>
        /// Can be null, which is also what InputBase.GetTaskDescription returns when a source is
        /// missing.
        /// </summary>
        public TaskNode.TaskDescription TaskDescriptionValue => GetTaskDescription();
        Func<TaskNode.TaskDescription> GetTaskDescription;

        TaskNode.TaskDescription InternalGetTaskDescription()
        {
            if (LinkedInputReference != NodeTree.INVALID_GUID)
            {
                var linkedInput = NodeTree.FindInput(LinkedInputReference);
                if (linkedInput.HasValidConnection())
                {
                    return linkedInput.GetTaskDescription();
                }
            }
            return m_TaskDescription;
        }

        public TaskDescriptionOutput(NodeTree nodeTree, Guid ownerGuid, Guid outputGuid, Func<TaskNode.TaskDescription> getValue) : base(nodeTree, ownerGuid, outputGuid, null, false)
        {
            if (getValue != null) GetTaskDescription = getValue;
            else GetTaskDescription = InternalGetTaskDescription;
            Type = NodeFactory.VarType.TaskDescription;
        }
    }

    /// <summary>
    /// Adds nothing to OutputBase; the caller chooses the display name and type directly.
    /// </summary>
    public class ExportOutput : OutputBase
    {
        public ExportOutput(NodeTree nodeTree, Guid ownerGuid, Guid outputGuid, string displayName, NodeFactory.VarType varType, string symbolClass = "connector_symbol_filled_circle") : base(nodeTree, ownerGuid, outputGuid, displayName, varType, symbolClass)
        {
        }
    }
}
