using System;


namespace Assets.FactLib.Tree {
    /// <summary>
    /// Manages the root of the tree.
    /// Tree root: it takes no parent and has a constant similarity measure of 0.
    /// </summary>
    public class RootNode : CloneableTreeNode {

        public override TreeNode Parent {
            get {
                return base.Parent;
            }
            set {
                // A root must stay parentless so that IsRoot holds for it.
                throw new Exception("It's not possible to set the parent of a root node.");
            }
        }

        public override CloneableTreeNode CloneNode() {
            return new RootNode();
        }

        protected override int GetSimilarityMeasure() {
            return 0;
        }

    }
}
