using System.Linq;
using UnityEngine;
using Worldbuilder.Nodes.FileIO;

namespace WorldBuilder.Nodes
{
  /// <summary>
  /// Runs one graph: builds the tree's nodes from a saved file, then, while it runs, starts the
  /// flow of every Update node each frame.
  /// </summary>
  public class LogicRunner
  {
    NodeTree m_NodeTree;
    bool m_RunTree;

    public LogicRunner(NodeTree nodeTree, NodeFile nodeFile)
    {
      m_NodeTree = nodeTree;
      m_NodeTree.LogicRunner = this;

      foreach (NodeFileEntry entry in nodeFile.Entries)
      {
        // An entry the factory cannot build is left out; the rest of the graph still loads.
        if (m_NodeTree.NodeFactory.CreateNode(m_NodeTree, m_NodeTree.ReferenceProvider, nodeFile, entry) == null)
          Debug.LogError(string.Format("node {0} of class {1} was left out", entry.Identity, entry.ClassGuid));
      }
      m_NodeTree.CompileIO();
    }

    public void SetRunTree(bool runTree)
    {
      m_RunTree = runTree;
    }

    /// <summary>
    /// Called by the engine once a frame.
    /// </summary>
    public void Update()
    {
      foreach (UpdateNode updateNode in m_NodeTree.NodeList.Values.OfType<UpdateNode>().ToList())
      {
        // A node on this frame's flow may have stopped the runner.
        if (!m_RunTree)
          return;
        updateNode.Run();
      }
    }
  }
}
