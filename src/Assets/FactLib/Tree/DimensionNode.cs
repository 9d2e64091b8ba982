using System;
using System.Linq;

namespace Assets.FactLib.Tree
{
    public class DimensionNode : CloneableTreeNode
    {
        public DimensionNode(String name, String value)
        {
            this.name = name;
            this.value = value;
        }

        private String name;
        public String Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        private String value;
        public String Value
        {
            get
            {
                return value;
            }
            set
            {
                this.value = value;
            }
        }

        /// <summary>
        /// The descent stops at a DimensionNode that passes the filter, so only the nearest
        /// matching dimension nodes are taken at each step; the node itself is returned when none
        /// match below it.
        /// </summary>
        public DimensionNode[] GetDimensionLeavesWithinPreferenceProfile(PreferenceProfile prefs)
        {
            var possibleChildDims = this.FindChildren(c => c is DimensionNode && prefs.ContainsPreference(((DimensionNode)c).Name, ((DimensionNode)c).Value)).Select<TreeNode, DimensionNode>(c => ((DimensionNode) c)).ToArray<DimensionNode>();
            if (!possibleChildDims.Any<DimensionNode>())
            {
                return new DimensionNode[] { this };
            }
            else
            {
                return possibleChildDims.SelectMany<DimensionNode, DimensionNode>(c => c.GetDimensionLeavesWithinPreferenceProfile(prefs)).ToArray<DimensionNode>();
            }
        }

        public override CloneableTreeNode CloneNode()
        {
            return new DimensionNode(this.Name, this.Value);
        }

        protected override int GetSimilarityMeasure()
        {
            // Two nodes count as alike when their name and value match, which is how rows with the
            // same values come to share nodes.
            return ("dimension;" + name + ";" + value).GetHashCode();
        }
    }
}
