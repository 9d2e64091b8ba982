namespace Assets.FactLib.Tree
{
    /// <summary>
    /// Manages the root of the tree
    /// </summary>
    public class RootNode : TreeNode
    {
        public RootNode()
        {
        }

        protected override int GetSimilarityMeasure()
        {
            // All root nodes compare as similar to one another.
            return "root".GetHashCode();
        }
    }
}
