using System;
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

            Assert.Equal(2.5f.ToString(), text.Text);
        }

        [Fact]
        public void AudioSetPositionMovesThePlayingClip()
        {
            var graph = new Graph();
            var speaker = Graph.NewObject("speaker");
            var source = speaker.AddComponent<AudioSource>();
            speaker.AddComponent<AudioData>().SetAsset(Guid.NewGuid());
            var player = graph.Add("Audio Player", 5, 2);
            graph.Update(player, 0);
            graph.Update(player, 2);
            graph.Wire(graph.Float(12.5f), 0, player, 3);
            graph.Wire(graph.SceneObject(speaker), 1, player, 4);

            graph.Load().Frames(1);

            Assert.True(source.isPlaying);
            Assert.Equal(12.5f, source.time);
        }
    }
}
