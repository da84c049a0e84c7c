// Stand-in for the CAD host's UI library: a tree view where several nodes can be selected.
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Autodesk.Windows
{
    /// <summary>
    /// A click selects one node, Ctrl+click adds or removes a node, Shift+click selects the nodes
    /// from the last clicked one. Setting SelectedNode in code makes it the only selected node.
    /// </summary>
    public class MultiSelectTreeView : TreeView
    {
        private ArrayList m_selectedNodes = new ArrayList();
        private TreeNode m_anchor;

        public ArrayList SelectedNodes
        {
            get { return m_selectedNodes; }
            set
            {
                Highlight(m_selectedNodes, false);
                m_selectedNodes = value ?? new ArrayList();
                Highlight(m_selectedNodes, true);
            }
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            base.OnAfterSelect(e);
            ArrayList nodes = new ArrayList();
            if (e.Action == TreeViewAction.ByMouse && (ModifierKeys & Keys.Control) != 0)
            {
                nodes.AddRange(m_selectedNodes);
                if (nodes.Contains(e.Node))
                {
                    nodes.Remove(e.Node);
                }
                else
                {
                    nodes.Add(e.Node);
                }
            }
            else if (e.Action == TreeViewAction.ByMouse && (ModifierKeys & Keys.Shift) != 0 && m_anchor != null && m_anchor.TreeView == this)
            {
                bool inside = false;
                for (TreeNode node = Nodes.Count > 0 ? Nodes[0] : null; node != null; node = node.NextVisibleNode)
                {
                    bool end = node == m_anchor || node == e.Node;
                    if (inside || end)
                    {
                        nodes.Add(node);
                    }
                    if (end && m_anchor != e.Node)
                    {
                        inside = !inside;
                    }
                }
            }
            else if (e.Node != null)
            {
                nodes.Add(e.Node);
            }
            if ((ModifierKeys & Keys.Shift) == 0)
            {
                m_anchor = e.Node;
            }
            SelectedNodes = nodes;
        }

        private void Highlight(ArrayList nodes, bool selected)
        {
            foreach (TreeNode node in nodes)
            {
                node.BackColor = selected ? SystemColors.Highlight : Color.Empty;
                node.ForeColor = selected ? SystemColors.HighlightText : Color.Empty;
            }
        }
    }
}
