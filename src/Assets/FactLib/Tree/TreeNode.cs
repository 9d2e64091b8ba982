/*
 * Base tree node holding a set of children, a parent link, and an index from similarity measure to
 * child, so FindChildSimilarTo finds a node with the same content without a scan. AddChild and the
 * Parent setter call each other to keep both ends of a link in step. RemoveChild updates the index
 * so it points only at current children.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.FactLib.Tree {
    public abstract class TreeNode {
        /// <summary>
        /// A hash set, so adding the same node object twice has no effect; distinct nodes with
        /// equal content are both kept.
        /// </summary>
        protected HashSet<TreeNode> children = new HashSet<TreeNode>();
        private TreeNode parent;
        /// <summary>
        /// Holds the first child seen for each measure; later children with the same measure are in
        /// children but not in this index.
        /// </summary>
        protected Dictionary<int, TreeNode> childSimilarityMeasures =
            new Dictionary<int, TreeNode>();

        protected abstract int GetSimilarityMeasure();

        protected TreeNode() {
        }

        public virtual TreeNode Parent {
            get { return parent; }
            set {
                // The field is set before AddChild runs, so the check in AddChild sees this parent
                // and the two setters stop calling each other; the old parent lets go of the node.
                var oldParent = parent;
                parent = value;
                if (oldParent != null && oldParent != value && oldParent.Contains(this)) {
                    oldParent.RemoveChild(this);
                }
                if (value != null) {
                    value.AddChild(this);
                }
            }
        }

        public bool IsRoot {
            get { return this.Parent == null; }
        }

        public bool IsLeaf {
            get { return children.Count == 0; }
        }

        /// <summary>
        /// Trace for a node that has another parent: it is added here, then its Parent is set to
        /// this. The setter removes it from the old parent and calls AddChild again, which now
        /// finds the node present with Parent already equal to this, and stops.
        /// </summary>
        public void AddChild(TreeNode child) {
            if (!children.Contains(child)) {
                children.Add(child);

                int childSimMeas = child.GetSimilarityMeasure();
                if (!childSimilarityMeasures.ContainsKey(childSimMeas)) {
                    childSimilarityMeasures.Add(childSimMeas, child);
                }
            }

            if (child.Parent != this) {
                child.Parent = this;
            }
        }

        public void RemoveChild(TreeNode child) {
            if (children.Contains(child)) {
                children.Remove(child);
            }

            // If another child shares the measure, the index is pointed at it, so
            // FindChildSimilarTo still returns a current child after the removal.
            int childSimMeas = child.GetSimilarityMeasure();
            if (childSimilarityMeasures.ContainsKey(childSimMeas)) {
                var similarChild = children.FirstOrDefault((c) =>
                    c != child && c.GetSimilarityMeasure() == childSimMeas);

                if (similarChild == null) {
                    childSimilarityMeasures.Remove(childSimMeas);
                } else {
                    childSimilarityMeasures[childSimMeas] = similarChild;
                }
            }

            // Clearing Parent does not recurse, because the setter sees the node already gone from
            // this set.
            if (child.Parent == this) {
                child.Parent = null;
            }
        }

        /// <summary>
        /// Returns a new list, so callers can add or remove children while going through it.
        /// </summary>
        public List<TreeNode> GetChildren() {
            var childrenClone = new List<TreeNode>();
            children.ToList().ForEach((c) => { childrenClone.Add(c); });
            return childrenClone;
        }

        public bool Contains(TreeNode t) {
            return children.Contains(t);
        }

        public TreeNode FindChildSimilarTo(TreeNode c) {
            int similarityMeasure = c.GetSimilarityMeasure();
            if (childSimilarityMeasures.ContainsKey(similarityMeasure)) {
                return childSimilarityMeasures[similarityMeasure];
            } else {
                return null;
            }
        }

        public TreeNode FindFirstChild(Func<TreeNode, bool> condition) {
            return this.children.FirstOrDefault((c) => condition(c));
        }

        public TreeNode[] FindChildren(Func<TreeNode, bool> condition) {
            return this.children.Where((c) => condition(c))
                .ToArray();
        }

        /// <summary>
        /// This node is tested first, so a node that meets the condition returns itself.
        /// </summary>
        public TreeNode FindClosestAncestor(Func<TreeNode, bool> condition) {
            if (condition(this)) {
                return this;
            } else {
                if (parent == null) {
                    return null;
                } else {
                    return parent.FindClosestAncestor(condition);
                }
            }
        }

        public TreeNode[] GetLeaves() {
            var result = new HashSet<TreeNode>();
            GetLeaves(result);
            return result.ToArray();
        }

        /// <summary>
        /// A node with no children counts as its own leaf.
        /// </summary>
        private void GetLeaves(HashSet<TreeNode> leaves) {
            if (children.Count == 0) {
                leaves.Add(this);
            } else {
                foreach (var child in children) {
                    child.GetLeaves(leaves);
                }
            }
        }

        /// <summary>
        /// Goes through RemoveChild and AddChild, so both parents' indexes stay in step.
        /// </summary>
        public void ReplaceParent(TreeNode newParent) {
            if (this.parent != null) {
                this.parent.RemoveChild(this);
            }
            newParent.AddChild(this);
        }

        /// <summary>
        /// Hash set order is not defined, so which match comes back is not defined either.
        /// </summary>
        public TreeNode FindChild(Func<TreeNode, bool> lambda) {
            TreeNode[] nodes = this.FindChildren(lambda);
            if (nodes.Length == 0) return null;
            return nodes[0];
        }

        public bool IsSimilarTo(TreeNode node) {
            return node == this || node.GetSimilarityMeasure() == this.GetSimilarityMeasure();
        }

    }
}
