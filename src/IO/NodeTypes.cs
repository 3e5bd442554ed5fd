using UnityEngine;
using UnityEngine.UIElements;
using WorldBuilder.Core.Components;
using WorldBuilder.Nodes;
using WorldBuilder.Nodes.IO;
namespace WorldBuilder.Nodes.IO
{
}
