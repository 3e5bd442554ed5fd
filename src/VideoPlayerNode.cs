/*
 * Drives a VideoScreenData component on the object wired into Object: Play, Stop and Set Time
 * pulses call into it, and a bool output reads the object's VideoPlayer to report playback. MakeIO
 * builds the pins and settles the asset guid, taking it from the wired screen when the given one
 * is empty. Play and Stop share m_WasPlayed, so only the first Play after construction or after a
 * Stop sets the asset and starts the video. Actions go through VideoScreenData while IsPlaying
 * reads the VideoPlayer directly, and both are looked up afresh on each call.
 */
using System;
using UnityEngine;
using WorldBuilder.Core;
using WorldBuilder.Core.Components;
using WorldBuilder.Nodes.IO;
using Worldbuilder.Nodes.FileIO;
using UnityEngine.Video;

public class VideoPlayerNode : WorldBuilder.Nodes.NodeBase
{
    private InputBase m_PlayFlowIn;
    private InputBase m_StopFlowIn;
    private InputBase m_SetTimeFlowIn;
    private InputBase m_TimeFloatIn;
    private InputBase m_GameObjectIn;
    private BoolOutput m_IsPlayingOutput;

    /// <summary>
    /// Asset guid as text; Play parses it with new Guid, which throws FormatException on text that
    /// is not a guid.
    /// </summary>
    private string m_AssetGuidString;

    private bool m_WasPlayed;
    /// <summary>
    /// While set, IsPlaying reports true although the player is not playing yet; IsPlaying clears
    /// it once it sees real playback.
    /// </summary>
    private bool m_DelayedPlay;

    public override string NodeClassName => "Video Player";

    public VideoPlayerNode(WorldBuilder.Nodes.NodeTree nodeTree, Guid nodeInstanceGuid, Guid gameObjectId) : base(nodeTree, nodeInstanceGuid)
    {
        VariableMode = WorldBuilder.Nodes.NodeBase.VarMode.getter;

        MakeIO(nodeInstanceGuid, Guid.NewGuid(), WorldBuilder.Nodes.NodeTree.INVALID_GUID,
            Guid.NewGuid(), WorldBuilder.Nodes.NodeTree.INVALID_GUID,
            Guid.NewGuid(), WorldBuilder.Nodes.NodeTree.INVALID_GUID,
            Guid.NewGuid(), WorldBuilder.Nodes.NodeTree.INVALID_GUID,
            Guid.NewGuid(), WorldBuilder.Nodes.NodeTree.INVALID_GUID,
            Guid.NewGuid(), WorldBuilder.Nodes.NodeTree.INVALID_GUID,
            Guid.NewGuid(), WorldBuilder.Nodes.NodeTree.INVALID_GUID,
            ObjectManager.Instance.GetObjectIdentifierData(gameObjectId)?.gameObject.GetComponent<VideoScreenData>()?.AssetGuid ?? Guid.Empty.ToString());
    }

    public VideoPlayerNode(WorldBuilder.Nodes.NodeTree nodeTree, NodeFile nodeFile, NodeFileEntry nodeFileEntry) : base(nodeTree, nodeFileEntry.Identity)
    {
        // The extra string saved with the node holds the asset guid; without one, INVALID_GUID's
        // text is passed so MakeIO still gets a string in guid format.
        string str = (nodeFileEntry.ExtraDataStringId != WorldBuilder.Nodes.NodeTree.INVALID_GUID) ? nodeFile.StringList[nodeFileEntry.ExtraDataStringId] : WorldBuilder.Nodes.NodeTree.INVALID_GUID.ToString();
        VariableMode = WorldBuilder.Nodes.NodeBase.VarMode.getter;

        // Saved pins are read by position: inputs Play, Stop, Set Time, Time, Object and outputs
        // Start then the bool, the order MakeIO adds them in; reordering MakeIO breaks saved
        // graphs.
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
        m_SetTimeFlowIn = new InputBase(NodeTree, ownerId, flowPosInputId, "Set Time", WorldBuilder.Nodes.NodeFactory.VarType.Flow, SYMBOL_FLOW);
        m_SetTimeFlowIn.OutputReference = flowTimeInpufRef;
        m_SetTimeFlowIn.RunAction = ChangeTime;
        // "Set Time" seeks using the "Time" input.
        Inputs.Add(m_SetTimeFlowIn);

        //Float
        m_TimeFloatIn = new InputBase(NodeTree, ownerId, posInputId, "Time", WorldBuilder.Nodes.NodeFactory.VarType.Float, SYMBOL_CIRCLE_FILLED);
        m_TimeFloatIn.OutputReference = timeInpufRef;
        Inputs.Add(m_TimeFloatIn);

        //GameObject
        m_GameObjectIn = new InputBase(NodeTree, ownerId, goInputId, "Object", WorldBuilder.Nodes.NodeFactory.VarType.GameObject, SYMBOL_CIRCLE_FILLED);
        m_GameObjectIn.OutputReference = goInputRef;
        Inputs.Add(m_GameObjectIn);

        //Flow
        OutputBase outputBase = new OutputBase(NodeTree, ownerId, flowOutId, "Start", WorldBuilder.Nodes.NodeFactory.VarType.Flow, SYMBOL_FLOW);
        outputBase.InputReference = flowOutRef;
        Outputs.Add(outputBase);


        m_IsPlayingOutput = new BoolOutput(NodeTree, ownerId, isPlayingOutId, IsPlaying);
        m_IsPlayingOutput.InputReference = isPlayingOutRef;
        Outputs.Add(m_IsPlayingOutput);

        VideoScreenData audioData;
        // Guid.Parse throws on text that is not a guid; an empty guid is replaced by the wired
        // screen's AssetGuid when one is found, otherwise the given text is kept.
        if (Guid.Parse(assetGuidString) == Guid.Empty)
        {
            audioData = GetVideoData();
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
        var videoPlayer = GetVideoPlayer();

        // A player with neither a clip nor a URL reads as not playing; a URL alone counts as a
        // source.
        if (videoPlayer == null || (videoPlayer.clip == null && string.IsNullOrEmpty(videoPlayer.url)))
            return false;

        // Only VideoPlayer.isPlaying counts here; no loading state is added as in the audio node.
        bool isPlayingState = videoPlayer.isPlaying;

        // While m_DelayedPlay is set, a player that is not playing still reads true; once playback
        // is seen the flag is cleared below.
        if (!isPlayingState && m_DelayedPlay)
            return true;

        if (isPlayingState)
            m_DelayedPlay = false;


        return isPlayingState;

    }

    private void Play()
    {
        var videoPlayer = GetVideoData();

        // Flow passes on even when there is no object or the video has already started once; only
        // the first Play, and the first after a Stop, sets the asset and starts it.
        if (videoPlayer == null || m_WasPlayed)
        {
            Run();
            return;
        }

        m_WasPlayed = true;
        // SetAsset is called before Play on the component, and Start fires after it.
        videoPlayer.SetAsset(new Guid(m_AssetGuidString));
        videoPlayer.Play();



        Run();
    }

    /// <summary>
    /// Stop never calls Run, so nothing runs after the Stop pin; with no VideoScreenData found it
    /// returns before clearing m_WasPlayed.
    /// </summary>
    private void Stop()
    {
        var videoPlayer = GetVideoData();

        if (videoPlayer == null)
            return;

        videoPlayer.Stop();
        m_WasPlayed = false;

    }

    private void ChangeTime()
    {
        // Logs on every Set Time pulse, also when no object is wired.
        Debug.Log("ChangeTime");
        var videoPlayer = GetVideoData();

        if (videoPlayer == null)
            return;

        // The time is read from the Time input at pulse time; no Run follows, so nothing after Set
        // Time runs.
        videoPlayer.ChangeTime(m_TimeFloatIn.GetFloat());
    }

    /// <summary>
    /// Both lookups resolve the wired object on every call and give null when the object or the
    /// component is missing.
    /// </summary>
    VideoScreenData GetVideoData()
        => ObjectManager.Instance.GetObjectIdentifierData(m_GameObjectIn.GetGameObjectId())?.gameObject.GetComponent<VideoScreenData>();

    UnityEngine.Video.VideoPlayer GetVideoPlayer()
        => ObjectManager.Instance.GetObjectIdentifierData(m_GameObjectIn.GetGameObjectId())?.gameObject.GetComponent<UnityEngine.Video.VideoPlayer>();
}
