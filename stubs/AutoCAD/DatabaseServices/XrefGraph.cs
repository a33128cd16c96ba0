// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.XrefGraph: node 0 is the host drawing,
// the others its external references.
using System.Collections.Generic;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class XrefGraph
    {
        private readonly List<XrefGraphNode> nodes;

        internal XrefGraph(List<XrefGraphNode> nodes)
        {
            this.nodes = nodes;
        }

        public int NumNodes { get { return nodes.Count; } }

        public XrefGraphNode GetXrefNode(int index)
        {
            return nodes[index];
        }
    }
}
