/*
 * CloneTree copies a subtree: CloneNode copies this node, then clones of each child are attached
 * recursively, so every child must itself be cloneable.
 */
namespace Assets.FactLib.Tree
{
    public abstract class CloneableTreeNode : TreeNode
    {
        public abstract CloneableTreeNode CloneNode();

        public CloneableTreeNode CloneTree()
        {
            var curClone = CloneNode();
            GetChildren().ForEach(c => curClone.AddChild(((CloneableTreeNode)c).CloneTree()));
            return curClone;
        }
    }
}
