/*
 * Exercises scene-facing nodes end to end: each test builds a node graph through the Graph helper,
 * wires literal or scene-object nodes into numbered inputs, loads it, usually runs frames, and
 * then checks the affected Unity components or node outputs. Scene objects come from
 * Graph.NewObject, and the test adds the data components each node reads, such as AudioData,
 * VisibilityData or TriggerZoneData. Each wire names a source output index and a target input
 * index, so the assertions depend on those positions staying fixed. Some tests run no frames and
 * instead drive components or run actions directly to check the reaction without the update loop.
 */
using System;
using UnityEngine.Video;
using WorldBuilder.Nodes.IO;
using UnityEngine;
using WorldBuilder.Core.Components;
using Xunit;

namespace WorldBuilder.Nodes.Tests
{
    public class SceneTests
    {
        [Fact]
        public void ChangeLocationStopsTheRunnerAndHandsItsPathToTheHopper()
        {
            var graph = new Graph();
            var change = graph.Add("Change Location", 1, 0, "rooms/hall.json");
            graph.Update(change);

            // Three frames pass, yet only one location is recorded, which shows the runner stops
            // after the first change instead of handing the path over again on every frame.
            graph.Load().Frames(3);

            Assert.Equal(new[] { "rooms/hall.json" }, graph.Locations);
        }

        [Fact]
        public void DisplayTextWritesTheTextIntoTheObject()
        {
            var graph = new Graph();
            var sign = Graph.NewObject("sign");
            var text = sign.AddComponent<TextObjectData>();
            var display = graph.Add("Display Text", 3, 1);
            graph.Update(display);
            graph.Wire(graph.SceneObject(sign), 1, display, 1);
            graph.Wire(graph.Float(2.5f), 0, display, 2);

            graph.Load().Frames(1);

            // The expected text is built with float.ToString in the current culture, so the test
            // still holds where the decimal separator is not a dot.
            Assert.Equal(2.5f.ToString(), text.Text);
        }

        [Fact]
        public void AudioSetPositionMovesThePlayingClip()
        {
            var graph = new Graph();
            var speaker = Graph.NewObject("speaker");
            var source = speaker.AddComponent<AudioSource>();
            // The audio data gets a fresh asset guid; this test checks only the playing state and
            // time, not which asset is used.
            speaker.AddComponent<AudioData>().SetAsset(Guid.NewGuid());
            var player = graph.Add("Audio Player", 5, 2);
            graph.Update(player, 0);
            graph.Update(player, 2);
            // The 12.5 wired into input 3 is expected back as the AudioSource's playback time
            // after a single frame.
            graph.Wire(graph.Float(12.5f), 0, player, 3);
            graph.Wire(graph.SceneObject(speaker), 1, player, 4);

            graph.Load().Frames(1);

            Assert.True(source.isPlaying);
            Assert.Equal(12.5f, source.time);
        }

        [Fact]
        public void AudioPlayerPlaysTheSavedAssetAndStops()
        {
            var graph = new Graph();
            var speaker = Graph.NewObject("speaker");
            speaker.AddComponent<AudioSource>();
            var audio = speaker.AddComponent<AudioData>();
            var asset = Guid.NewGuid();
            // The asset guid is saved on the node as a string, and after the first frame it is
            // expected on the speaker's AudioData.
            var player = graph.Add("Audio Player", 5, 2, asset.ToString());
            graph.Update(player, 0);
            var delay = graph.Add("Delay", 3, 1);
            graph.Update(delay);
            graph.Wire(graph.Float(0.5f), 0, delay, 1);
            graph.Wire(graph.Bool(true), 0, delay, 2);
            graph.Wire(delay, 0, player, 1);
            graph.Wire(graph.SceneObject(speaker), 1, player, 4);

            // With 0.5 wired into the delay and 0.25 passed per frame, the first frame sees the
            // player running, the second, at 0.5 in total, sees it stopped, and the third sees it
            // playing again.
            graph.Load().Frames(1, 0.25f);
            Assert.True(graph.BoolOf(player, 1));
            Assert.Equal(asset.ToString(), audio.AssetGuid);

            graph.Frames(1, 0.25f);
            Assert.False(graph.BoolOf(player, 1));

            // Stop lets the next Play start the clip again.
            graph.Frames(1, 0.25f);
            Assert.True(graph.BoolOf(player, 1));
        }

        [Fact]
        public void VideoPlayerPlaysAndSetsTheTime()
        {
            var graph = new Graph();
            var screen = Graph.NewObject("screen");
            var video = screen.AddComponent<VideoPlayer>();
            screen.AddComponent<VideoScreenData>().SetAsset(Guid.NewGuid());
            var player = graph.Add("Video Player", 5, 2);
            graph.Update(player, 0);
            graph.Update(player, 2);
            // The time of 3 wired into input 3 is read back unchanged from the VideoPlayer after
            // one frame.
            graph.Wire(graph.Float(3), 0, player, 3);
            graph.Wire(graph.SceneObject(screen), 1, player, 4);

            graph.Load().Frames(1);

            Assert.True(graph.BoolOf(player, 1));
            Assert.Equal(3, video.time);

            // Stop lets the next Play start the video again.
            graph.Tree.FindInput(player.Inputs[1].Identity).ExcuteRunAction();
            Assert.False(graph.BoolOf(player, 1));
            graph.Frames(1);
            Assert.True(graph.BoolOf(player, 1));
        }

        [Fact]
        public void TriggerZoneIsTrueWhileSomethingStandsInIt()
        {
            var graph = new Graph();
            var gate = Graph.NewObject("gate");
            var zone = gate.AddComponent<TriggerZoneData>();
            var visitor = new GameObject("visitor").AddComponent<Collider>();
            var trigger = graph.Add("Trigger Zone", 5, 2);
            graph.Wire(graph.SceneObject(gate), 1, trigger, 4);
            // No frames are run: the trigger callbacks are called by hand right after Load, and
            // the output is expected to follow each call at once.
            graph.Load();

            zone.OnTriggerEnter(visitor);
            Assert.True(graph.BoolOf(trigger, 1));
            zone.OnTriggerExit(visitor);
            Assert.False(graph.BoolOf(trigger, 1));
        }

        [Fact]
        public void IsIdenticalComparesTheObjectsTheInputsName()
        {
            var graph = new Graph();
            var first = graph.SceneObject(Graph.NewObject("first"));
            var second = graph.SceneObject(Graph.NewObject("second"));
            var same = graph.Add("Is Identical (objA, objB)", 3, 2);
            graph.Wire(first, 1, same, 1);
            // Both inputs of this node take the same output of first, which must yield true; the
            // other node compares first with second and must yield false.
            graph.Wire(first, 1, same, 2);
            var different = graph.Add("Is Identical (objA, objB)", 3, 2);
            graph.Wire(first, 1, different, 1);
            graph.Wire(second, 1, different, 2);

            // Only Load is called, so both comparison results are expected without running any
            // frame.
            graph.Load();

            Assert.True(graph.BoolOf(same, 1));
            Assert.False(graph.BoolOf(different, 1));
        }

        [Fact]
        public void RotateTurnsAboutTheObjectsOwnAxisOrAroundAnExternalPoint()
        {
            var graph = new Graph();
            var spinner = Graph.NewObject("spinner");
            var orbiter = Graph.NewObject("orbiter");
            orbiter.transform.position = new Vector3(1, 0, 0);
            var up = graph.Vector3(new Vector3(0, 1, 0));
            // The first node turns spinner in place about the axis wired into input 3; the second
            // takes the axis on input 4 and a pivot at the origin on input 5, so orbiter swings
            // around that point.
            var self = graph.Add("Rotate(scene object)", 6, 2);
            graph.Update(self);
            graph.Wire(graph.SceneObject(spinner), 1, self, 1);
            graph.Wire(graph.Float(90), 0, self, 2);
            graph.Wire(up, 0, self, 3);
            var around = graph.Add("Rotate(scene object)", 6, 2);
            graph.Update(around);
            graph.Wire(graph.SceneObject(orbiter), 1, around, 1);
            graph.Wire(graph.Float(90), 0, around, 2);
            graph.Wire(up, 0, around, 4);
            graph.Wire(graph.Vector3(new Vector3(0, 0, 0)), 0, around, 5);

            graph.Load().Frames(1);

            // A 90 degree turn about Y has a half-angle of 45 degrees, giving y and w both sin 45
            // = cos 45 = sqrt(0.5), about 0.7071.
            float half = (float)Math.Sqrt(0.5);
            var turn = spinner.transform.rotation;
            MathTests.Near(new Vector4(0, half, 0, half), new Vector4(turn.x, turn.y, turn.z, turn.w));
            // Turning in place must not move spinner off the origin.
            Assert.Equal(new Vector3(0, 0, 0), spinner.transform.position);
            var position = orbiter.transform.position;
            // Rotating (1, 0, 0) by 90 degrees about Y around the origin gives (0, 0, -1) in
            // Unity's left-handed axes.
            MathTests.Near(new Vector4(0, 0, -1, 0), new Vector4(position.x, position.y, position.z, 0));
        }

        [Fact]
        public void SceneObjectGivesItsObjectsStateAndItsSetterWritesIt()
        {
            var graph = new Graph();
            var source = Graph.NewObject("source");
            source.AddComponent<VisibilityData>();
            source.transform.position = new Vector3(1, 2, 3);
            var target = Graph.NewObject("target");
            var targetVisibility = target.AddComponent<VisibilityData>();
            var getter = graph.SceneObject(source);
            // This node is built in setter mode, so its inputs write to target, while getter only
            // reads source.
            var setter = graph.SceneObject(target, NodeBase.VarMode.setter);
            graph.Update(setter);
            // Getter's output 2 feeds setter input 2, so source's position (1, 2, 3) is expected
            // on target after the frame.
            graph.Wire(getter, 2, setter, 2);
            graph.Wire(graph.Bool(false), 0, setter, 7);
            // A setter switched to another object by its object input reads that object.
            var switched = graph.SceneObject(target, NodeBase.VarMode.setter);
            graph.Update(switched);
            graph.Wire(getter, 1, switched, 1);

            graph.Load().Frames(1);

            Assert.Equal(source.GetComponent<ObjectIdentifierData>().ObjectGuid, ((GameObjectOutput)graph.Output(getter, 1)).GameObjectValue);
            // A fresh object reports the identity rotation (0, 0, 0, 1) and unit scale, so outputs
            // 3 and 4 are expected to carry rotation and scale.
            Assert.Equal(new Vector4(0, 0, 0, 1), graph.Vector4Of(getter, 3));
            Assert.Equal(new Vector3(1, 1, 1), graph.Vector3Of(getter, 4));
            Assert.True(graph.BoolOf(getter, 7));
            Assert.Equal(new Vector3(1, 2, 3), target.transform.position);
            Assert.False(targetVisibility.IsVisible);
            // Target is hidden by the other setter in the same frame, so a true here can only come
            // from source's visibility.
            Assert.True(graph.BoolOf(switched, 7));
        }

        [Fact]
        public void SetMaterialPropertiesColoursTheMaterialsWhiteWithoutAColour()
        {
            var graph = new Graph();
            var red = Graph.NewObject("red");
            var white = Graph.NewObject("white");
            foreach (var gameObject in new[] { red, white })
            {
                // Both renderers start black, so a change to red or to white can be seen.
                gameObject.AddComponent<Renderer>().materials = new[] { new Material { color = new Color(0, 0, 0, 1) } };
                gameObject.AddComponent<VisualObjectData>();
            }
            var paint = graph.Add("Set Material Properties", 3, 1);
            graph.Update(paint);
            graph.Wire(graph.SceneObject(red), 1, paint, 1);
            graph.Wire(graph.Color(new Color(1, 0, 0, 1)), 0, paint, 2);
            var clear = graph.Add("Set Material Properties", 3, 1);
            graph.Update(clear);
            graph.Wire(graph.SceneObject(white), 1, clear, 1);

            graph.Load().Frames(1);

            Assert.Equal(new Color(1, 0, 0, 1), red.GetComponent<Renderer>().materials[0].color);
            // The white case starts from black too, so passing shows that an unwired colour input
            // writes white rather than leaving the material alone.
            Assert.Equal(Color.white, white.GetComponent<Renderer>().materials[0].color);
        }
    }
}
