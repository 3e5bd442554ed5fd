/*
 * Sets the text of a TextObjectData on the object wired into Text Object when Set Text is pulsed,
 * then passes flow on through Start. The two constructors differ only in where pin ids come from,
 * new ones for a fresh node and saved ones for a loaded node, and both go through MakeIO, which
 * fixes the pin order.
 */
using System;
using WorldBuilder.Core;
using WorldBuilder.Core.Components;
using WorldBuilder.Nodes;
using WorldBuilder.Nodes.IO;
using Worldbuilder.Nodes.FileIO;

public class TextDispayNode : WorldBuilder.Nodes.NodeBase
{
    private InputBase m_FlowIn;

    private InputBase m_GameObjectIn;
    private InputBase m_TextInputIn;

    public override string NodeClassName => "Display Text";

    public TextDispayNode(WorldBuilder.Nodes.NodeTree nodeTree, Guid nodeInstanceGuid, Guid gameObjectId) : base(nodeTree, nodeInstanceGuid)
    {
        VariableMode = WorldBuilder.Nodes.NodeBase.VarMode.getter;

        // A fresh node gets a new id for each of its four pins and INVALID_GUID as every
        // connection.
        MakeIO(nodeInstanceGuid, 
            Guid.NewGuid(), WorldBuilder.Nodes.NodeTree.INVALID_GUID,
            Guid.NewGuid(), WorldBuilder.Nodes.NodeTree.INVALID_GUID,
            Guid.NewGuid(), WorldBuilder.Nodes.NodeTree.INVALID_GUID,
            Guid.NewGuid(), WorldBuilder.Nodes.NodeTree.INVALID_GUID);

    }

    public TextDispayNode(WorldBuilder.Nodes.NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity)
    {
        // Saved pins are read by position: inputs Set Text, Text Object, Text, then the Start
        // output, matching the order MakeIO adds them in; an entry with fewer than three inputs
        // throws on indexing.
        MakeIO(nodeFileEntry.Identity,
            nodeFileEntry.Inputs[0].Identity, nodeFileEntry.Inputs[0].ConnectionGuid,
            nodeFileEntry.Inputs[1].Identity, nodeFileEntry.Inputs[1].ConnectionGuid,
            nodeFileEntry.Inputs[2].Identity, nodeFileEntry.Inputs[2].ConnectionGuid,
            nodeFileEntry.Outputs[0].Identity, nodeFileEntry.Outputs[0].ConnectionGuid);
    }

    private void MakeIO(Guid ownerId,
        Guid flowInId, Guid flowInRef, 
        Guid goInputId, Guid goInputRef, 
        Guid textInputId, Guid textInputRef, 
        Guid flowOutId, Guid flowOutRef)
    {
        //Flow
        m_FlowIn = new InputBase(NodeTree, ownerId, flowInId, "Set Text", WorldBuilder.Nodes.NodeFactory.VarType.Flow, SYMBOL_FLOW);
        m_FlowIn.OutputReference = flowInRef;
        m_FlowIn.RunAction = SetText;
        Inputs.Add(m_FlowIn);

        //GameObject
        m_GameObjectIn = new InputBase(NodeTree, ownerId, goInputId, "Text Object", WorldBuilder.Nodes.NodeFactory.VarType.GameObject, SYMBOL_CIRCLE_FILLED);
        m_GameObjectIn.OutputReference = goInputRef;
        Inputs.Add(m_GameObjectIn);

        //String,Int,Float...
        m_TextInputIn = new InputBase(NodeTree, ownerId, textInputId, "Text", WorldBuilder.Nodes.NodeFactory.VarType.String, SYMBOL_CIRCLE_FILLED);
        m_TextInputIn.OutputReference = textInputRef;
        // Float and Int outputs may also be wired into Text; SetText reads whatever is wired
        // through GetString.
        m_TextInputIn.CompatibleTypes = new System.Collections.Generic.List<WorldBuilder.Nodes.NodeFactory.VarType>()
        {
            WorldBuilder.Nodes.NodeFactory.VarType.Float,
            WorldBuilder.Nodes.NodeFactory.VarType.Int,
        };
        Inputs.Add(m_TextInputIn);

        //Flow
        OutputBase outputBase = new OutputBase(NodeTree, ownerId, flowOutId, "Start", WorldBuilder.Nodes.NodeFactory.VarType.Flow, SYMBOL_FLOW);
        outputBase.InputReference = flowOutRef;
        Outputs.Add(outputBase);

    }

    /// <summary>
    /// Flow stops here without Run when no TextObjectData is found or the text reads as null; an
    /// empty string is still set and passes flow on.
    /// </summary>
    private void SetText()
    {
        var id = GetTextData();
        if (id == null)
            return;

        string txt = m_TextInputIn.GetString();

        if (txt == null)
            return;

        id.SetText(txt);

        Run();
    }

    /// <summary>
    /// Resolves the wired object on every call; null when the object or its TextObjectData is
    /// missing.
    /// </summary>
    TextObjectData GetTextData()
        => ObjectManager.Instance.GetObjectIdentifierData(m_GameObjectIn.GetGameObjectId())?.gameObject.GetComponent<TextObjectData>();

}
