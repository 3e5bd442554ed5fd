/*
 * Exposes a TriggerZoneData component to the graph: the object is found through its Object input,
 * and a bool output asks that component on each read whether the zone is triggered. It also adds a
 * Start flow output. The constructors pass seven id pairs and an extra string, and MakeIO builds
 * its pins from the object, flow-out and bool pairs.
 */
using System;
using WorldBuilder.Core;
using WorldBuilder.Core.Components;
using WorldBuilder.Nodes.IO;
using Worldbuilder.Nodes.FileIO;

public class TriggerZoneNode : WorldBuilder.Nodes.NodeBase
{
    
    private InputBase m_GameObjectIn;

    private OutputBase m_FlowOutput;
    private BoolOutput m_IsPlayingOutput;

    public override string NodeClassName => "Trigger Zone";

    public TriggerZoneNode(WorldBuilder.Nodes.NodeTree nodeTree, Guid nodeInstanceGuid, Guid gameObjectId) : base(nodeTree, nodeInstanceGuid)
    {
        VariableMode = WorldBuilder.Nodes.NodeBase.VarMode.getter;

        // A fresh node gets a new id for each pin pair and INVALID_GUID as every connection.
        MakeIO(nodeInstanceGuid,
            Guid.NewGuid(), WorldBuilder.Nodes.NodeTree.INVALID_GUID,
            Guid.NewGuid(), WorldBuilder.Nodes.NodeTree.INVALID_GUID,
            Guid.NewGuid(), WorldBuilder.Nodes.NodeTree.INVALID_GUID,
            Guid.NewGuid(), WorldBuilder.Nodes.NodeTree.INVALID_GUID,
            Guid.NewGuid(), WorldBuilder.Nodes.NodeTree.INVALID_GUID,
            Guid.NewGuid(), WorldBuilder.Nodes.NodeTree.INVALID_GUID,
            Guid.NewGuid(), WorldBuilder.Nodes.NodeTree.INVALID_GUID,
            Guid.Empty.ToString());
    }

    public TriggerZoneNode(WorldBuilder.Nodes.NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity)
    {
        // Reads the extra string saved with the node, or INVALID_GUID's text when there is none,
        // and passes it on to MakeIO.
        string str = (nodeFileEntry.ExtraDataStringId != WorldBuilder.Nodes.NodeTree.INVALID_GUID) ? nodeFile.StringList[nodeFileEntry.ExtraDataStringId] : WorldBuilder.Nodes.NodeTree.INVALID_GUID.ToString();
        VariableMode = WorldBuilder.Nodes.NodeBase.VarMode.getter;

        // By their place in MakeIO's parameters, the object pin takes its ids from the fifth saved
        // input, the flow output from the first saved output and the bool from the second.
        MakeIO(nodeFileEntry.Identity,
            nodeFileEntry.Inputs[0].Identity, nodeFileEntry.Inputs[0].ConnectionGuid,
            nodeFileEntry.Inputs[1].Identity, nodeFileEntry.Inputs[1].ConnectionGuid,
            nodeFileEntry.Inputs[2].Identity, nodeFileEntry.Inputs[2].ConnectionGuid,
            nodeFileEntry.Inputs[3].Identity, nodeFileEntry.Inputs[3].ConnectionGuid,
            nodeFileEntry.Inputs[4].Identity, nodeFileEntry.Inputs[4].ConnectionGuid,
            nodeFileEntry.Outputs[0].Identity, nodeFileEntry.Outputs[0].ConnectionGuid,
            nodeFileEntry.Outputs[1].Identity, nodeFileEntry.Outputs[1].ConnectionGuid,
            str);
    }

    private void MakeIO(Guid ownerId,
        Guid flowPlayInputId, Guid flowPlayInpufRef,
        Guid flowStopInputId, Guid flowStopInpufRef,
        Guid flowPosInputId, Guid flowTimeInpufRef,
        Guid posInputId, Guid timeInpufRef,
        Guid goInputId, Guid goInputRef,
        Guid flowOutId, Guid flowOutRef,
        Guid isPlayingOutId, Guid isPlayingOutRef,
        string assetGuidString)
    {
        //GameObject
        m_GameObjectIn = new InputBase(NodeTree, ownerId, goInputId, "Object", WorldBuilder.Nodes.NodeFactory.VarType.GameObject, SYMBOL_CIRCLE_FILLED);
        m_GameObjectIn.OutputReference = goInputRef;
        Inputs.Add(m_GameObjectIn);

        //Flow
        m_FlowOutput = new OutputBase(NodeTree, ownerId, flowOutId, "Start", WorldBuilder.Nodes.NodeFactory.VarType.Flow, SYMBOL_FLOW);
        m_FlowOutput.InputReference = flowOutRef;
        Outputs.Add(m_FlowOutput);

        //Bool
        m_IsPlayingOutput = new BoolOutput(NodeTree, ownerId, isPlayingOutId, IsTriggerd);
        m_IsPlayingOutput.InputReference = isPlayingOutRef;
        Outputs.Add(m_IsPlayingOutput);

    }

    /// <summary>
    /// No object or no TriggerZoneData reads as false; otherwise the component's own IsTriggered
    /// result is returned.
    /// </summary>
    private bool IsTriggerd()
    {
        var triggerZoneData = GetTriggerZoneData();
        if (triggerZoneData == null)
            return false;

        return triggerZoneData.IsTriggered();

    }

    /// <summary>
    /// Resolves the wired object on every call; null when the object or its TriggerZoneData is
    /// missing.
    /// </summary>
    TriggerZoneData GetTriggerZoneData()
        => ObjectManager.Instance.GetObjectIdentifierData(m_GameObjectIn.GetGameObjectId())?.gameObject.GetComponent<TriggerZoneData>();
}
