/*
 * Drives an AudioData component on the object wired into the Object input from a node graph. Play,
 * Stop and Set Position flow pulses call into that component, and a bool output reports whether
 * the object's AudioSource is playing or still loading. Both constructors go through MakeIO, which
 * builds the pins in a fixed order and settles the asset guid that Play later hands to SetAsset.
 * Play and Stop share m_WasPlayed, which keeps repeated Play pulses from restarting the clip. Each
 * action looks the object up again through ObjectManager, so no component is cached between
 * pulses.
 */
using System;
using WorldBuilder.Core;
using WorldBuilder.Core.Components;
using WorldBuilder.Nodes.IO;
using Worldbuilder.Nodes.FileIO;

public class AudioPlayerNode : WorldBuilder.Nodes.NodeBase
{
    /// <summary>
    /// Pins are kept as fields when an action reads them or they need a RunAction; the Start flow
    /// output is only held in Outputs.
    /// </summary>
    private InputBase m_PlayFlowIn;
    private InputBase m_StopFlowIn;
    private InputBase m_SetPositionFlowIn;
    private InputBase m_PositionFloatIn;
    private InputBase m_GameObjectIn;
    private BoolOutput m_IsPlayingOutput;

    /// <summary>
    /// Asset guid as text, settled once in MakeIO and parsed by Play each time it starts the clip;
    /// new Guid throws FormatException on text that is not a guid.
    /// </summary>
    private string m_AssetGuidString;

    /// <summary>
    /// Set by the first Play that reaches an AudioData; later Play pulses only pass flow on and do
    /// not restart the clip, until Stop clears it.
    /// </summary>
    private bool m_WasPlayed;
    /// <summary>
    /// While set, IsPlaying reports true even though the source is not playing yet; IsPlaying
    /// clears it the first time it sees real playback.
    /// </summary>
    private bool m_DelayedPlay;

    public override string NodeClassName => "Audio Player";

    public AudioPlayerNode(WorldBuilder.Nodes.NodeTree nodeTree, Guid nodeInstanceGuid, Guid gameObjectId) : base(nodeTree, nodeInstanceGuid)
    {
        VariableMode = WorldBuilder.Nodes.NodeBase.VarMode.getter;

        // A fresh node gets new ids for all seven pins with no connections, and the asset of the
        // given object, or an empty guid so MakeIO can take the asset from the wired object.
        MakeIO(nodeInstanceGuid, Guid.NewGuid(), WorldBuilder.Nodes.NodeTree.INVALID_GUID,
            Guid.NewGuid(), WorldBuilder.Nodes.NodeTree.INVALID_GUID,
            Guid.NewGuid(), WorldBuilder.Nodes.NodeTree.INVALID_GUID,
            Guid.NewGuid(), WorldBuilder.Nodes.NodeTree.INVALID_GUID,
            Guid.NewGuid(), WorldBuilder.Nodes.NodeTree.INVALID_GUID,
            Guid.NewGuid(), WorldBuilder.Nodes.NodeTree.INVALID_GUID,
            Guid.NewGuid(), WorldBuilder.Nodes.NodeTree.INVALID_GUID,
            ObjectManager.Instance.GetObjectIdentifierData(gameObjectId)?.gameObject.GetComponent<AudioData>()?.AssetGuid ?? Guid.Empty.ToString());
    }

    public AudioPlayerNode(WorldBuilder.Nodes.NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity)
    {
        // The extra string saved with the node holds the asset guid; without one, INVALID_GUID's
        // text is passed so MakeIO still gets a string in guid format to parse.
        string str = (nodeFileEntry.ExtraDataStringId != WorldBuilder.Nodes.NodeTree.INVALID_GUID) ? nodeFile.StringList[nodeFileEntry.ExtraDataStringId] : WorldBuilder.Nodes.NodeTree.INVALID_GUID.ToString();
        VariableMode = WorldBuilder.Nodes.NodeBase.VarMode.getter;

        // Saved pins are read by position: inputs must be Play, Stop, Set Position, Position,
        // Object and outputs Start then the bool, the order MakeIO adds them in. Reordering MakeIO
        // breaks loading of saved graphs, and an entry with fewer than five inputs or two outputs
        // throws on indexing.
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

    /// <summary>
    /// Each pin gets its own id plus the id of the pin it links to; flow inputs get the action they
    /// run when pulsed, while value inputs are only read by those actions.
    /// </summary>
    private void MakeIO(Guid ownerId,
        Guid flowPlayInputId, Guid flowPlayInpufRef,
        Guid flowStopInputId, Guid flowStopInpufRef,
        Guid flowPosInputId, Guid flowPosInpufRef,
        Guid posInputId, Guid posInpufRef,
        Guid goInputId, Guid goInputRef,
        Guid flowOutId, Guid flowOutRef,
        Guid isPlayingOutId, Guid isPlayingOutRef,
        string assetGuidString)
    {
        //Flow
        m_PlayFlowIn = new InputBase(NodeTree, ownerId, flowPlayInputId, "Play", WorldBuilder.Nodes.NodeFactory.VarType.Flow, SYMBOL_FLOW);
        m_PlayFlowIn.OutputReference = flowPlayInpufRef;
        m_PlayFlowIn.RunAction = Play;
        Inputs.Add(m_PlayFlowIn);

        //Flow
        m_StopFlowIn = new InputBase(NodeTree, ownerId, flowStopInputId, "Stop", WorldBuilder.Nodes.NodeFactory.VarType.Flow, SYMBOL_FLOW);
        m_StopFlowIn.OutputReference = flowStopInpufRef;
        m_StopFlowIn.RunAction = Stop;
        Inputs.Add(m_StopFlowIn);

        //Flow
        m_SetPositionFlowIn = new InputBase(NodeTree, ownerId, flowPosInputId, "Set Position", WorldBuilder.Nodes.NodeFactory.VarType.Flow, SYMBOL_FLOW);
        m_SetPositionFlowIn.OutputReference = flowPosInpufRef;
        m_SetPositionFlowIn.RunAction = ChangePosition;
        Inputs.Add(m_SetPositionFlowIn);

        //Float
        m_PositionFloatIn = new InputBase(NodeTree, ownerId, posInputId, "Position", WorldBuilder.Nodes.NodeFactory.VarType.Float, SYMBOL_CIRCLE_FILLED);
        m_PositionFloatIn.OutputReference = posInpufRef;
        Inputs.Add(m_PositionFloatIn);

        //GameObject
        m_GameObjectIn = new InputBase(NodeTree, ownerId, goInputId, "Object", WorldBuilder.Nodes.NodeFactory.VarType.GameObject, SYMBOL_CIRCLE_FILLED);
        m_GameObjectIn.OutputReference = goInputRef;
        Inputs.Add(m_GameObjectIn);

        //Flow
        OutputBase outputBase = new OutputBase(NodeTree, ownerId, flowOutId, "Start", WorldBuilder.Nodes.NodeFactory.VarType.Flow, SYMBOL_FLOW);
        outputBase.InputReference = flowOutRef;
        Outputs.Add(outputBase);


        // The bool output calls IsPlaying whenever its value is read, so it reflects the wired
        // object at that moment.
        m_IsPlayingOutput = new BoolOutput(NodeTree, ownerId, isPlayingOutId, IsPlaying);
        m_IsPlayingOutput.InputReference = isPlayingOutRef;
        Outputs.Add(m_IsPlayingOutput);

        AudioData audioData;
        // Guid.Parse throws on text that is not a guid. An empty guid means no asset was given, so
        // the wired object's AudioData supplies its AssetGuid when found; otherwise the given text
        // is kept.
        if (Guid.Parse(assetGuidString) == Guid.Empty)
        {
            audioData = GetAudioData();
            if (audioData != null)
            {
                m_AssetGuidString = audioData.AssetGuid;
                return;
            }
            m_AssetGuidString = assetGuidString;
        }
        else
            m_AssetGuidString = assetGuidString;
    }

    private bool IsPlaying()
    {
        var audioSource = GetAudioSource();

        // No AudioSource or no clip reads as not playing.
        if (audioSource == null || audioSource.clip == null)
            return false;

        // A clip still loading counts as playing, so a graph polling right after Play sees true
        // before sound starts: isPlaying false with loadState Loading gives true.
        bool isPlayingState = audioSource.isPlaying || audioSource.clip.loadState == UnityEngine.AudioDataLoadState.Loading;

        // While m_DelayedPlay is set, a source that is not playing still reads true; once playback
        // is seen the flag is cleared below and later reads follow the source alone.
        if (!isPlayingState && m_DelayedPlay)
            return true;

        if (isPlayingState)
            m_DelayedPlay = false;


        return isPlayingState;

    }

    /// <summary>
    /// SetAsset is called before Play on the component, and Run fires the Start output on both
    /// branches, also when no object is wired.
    /// </summary>
    private void Play()
    {
        var audioData = GetAudioData();

        if (audioData == null || m_WasPlayed)
        {
            Run();
            return;
        }

        m_WasPlayed = true;
        audioData.SetAsset(new Guid(m_AssetGuidString));
        audioData.Play();



        Run();
    }

    /// <summary>
    /// Stop never calls Run, so nothing runs after the Stop pin; with no AudioData found it returns
    /// before clearing m_WasPlayed.
    /// </summary>
    private void Stop()
    {
        var audioData = GetAudioData();

        if (audioData == null)
            return;

        audioData.Stop();
        m_WasPlayed = false;

    }

    private void ChangePosition()
    {
        var audioData = GetAudioData();

        // ChangePosition never calls Run, so nothing after "Set Position" runs.
        if (audioData == null)
            return;

        // The position comes from the Position input, read at pulse time.
        audioData.ChangePosition(m_PositionFloatIn.GetFloat());
    }

    /// <summary>
    /// Both lookups resolve the object wired into Object on every call and give null when the
    /// object or the component is missing; every caller treats null as nothing to do.
    /// </summary>
    AudioData GetAudioData()
        => ObjectManager.Instance.GetObjectIdentifierData(m_GameObjectIn.GetGameObjectId())?.gameObject.GetComponent<AudioData>();

    UnityEngine.AudioSource GetAudioSource()
        => ObjectManager.Instance.GetObjectIdentifierData(m_GameObjectIn.GetGameObjectId())?.gameObject.GetComponent<UnityEngine.AudioSource>();
}
