using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.FactLib.Tree
{
    public abstract class TreeNode
    {
        private TreeNode parent;
        private List<TreeNode> children;

        public TreeNode()
        {
            this.children = new List<TreeNode>();
        }

        /// <summary>
        /// Returns the parent of this node, or null if there is no parent.
        /// </summary>
        public TreeNode Parent
        {
            get { return this.parent; }
        }

        /// <summary>
        /// Returns a copy of the children list.
        /// </summary>
        public List<TreeNode> GetChildren()
        {
            // Changing the returned list leaves the tree unchanged.
            return new List<TreeNode>(this.children);
        }

        public void AddChild(TreeNode node)
        {
            // A node can have only one parent, so it must be detached before it is added again.
            if (node.Parent != null)
            {
                throw new Exception("This tree node (" + node.ToString() + ") is already a child of another node (" + node.Parent.ToString() + ")");
            }
            else
            {
                node.parent = this;
                this.children.Add(node);
            }
        }

        public void ReplaceParent(TreeNode newParent)
        {
            if (this.parent != null)
            {
                this.parent.RemoveChild(this);
            }
            newParent.AddChild(this);
        }

        public void RemoveChild(TreeNode node)
        {
            if (node.Parent == null || node.Parent != this)
            {
                throw new Exception("This tree node (" + node.ToString() + ") is not a child of this node!");
            }
            else
            {
                node.parent = null;
                this.children.Remove(node);
            }
        }

        /// <summary>
        /// The search is depth-first, and a node that matches is not searched further, so its
        /// matching descendants are skipped.
        /// </summary>
        public TreeNode[] FindChildren(Func<TreeNode, bool> lambda)
        {
            List<TreeNode> possibleNodes = new List<TreeNode>();
            foreach (TreeNode child in children)
            {
                if (lambda(child))
                {
                    possibleNodes.Add(child);
                }
                else
                {
                    possibleNodes.AddRange(child.FindChildren(lambda));
                }
            }

            return possibleNodes.ToArray<TreeNode>();
        }

        public TreeNode FindChild(Func<TreeNode, bool> lambda)
        {
            TreeNode[] nodes = this.FindChildren(lambda);
            if (nodes.Length == 0) return null;
            return nodes[0];
        }

        public TreeNode FindChildSimilarTo(TreeNode similarNode)
        {
            return FindChild(c => c.IsSimilarTo(similarNode));
        }

        /// <summary>
        /// Used to determine the degree of similarity between nodes
        /// </summary>
        protected abstract int GetSimilarityMeasure();

        public bool IsSimilarTo(TreeNode node)
        {
            // Equal hash codes are treated as equal nodes, and different node types differ only
            // through their prefixed strings.
            return node == this || node.GetSimilarityMeasure() == this.GetSimilarityMeasure();
        }
    }
}
