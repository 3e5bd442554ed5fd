/*
 * Declares an empty static IOBase class and empty namespaces named by the other files' using
 * directives.
 */
using UnityEngine;
using UnityEngine.UIElements;
using WorldBuilder.Core.Components;
using WorldBuilder.Nodes;
using WorldBuilder.Nodes.IO;
namespace WorldBuilder.Nodes.IO
{
    public static class IOBase { }
}
namespace WorldBuilder.Logging { }
namespace WorldBuilder.Runtime.Data { }
