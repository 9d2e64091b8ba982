/*
 * Tree node for one dimension name with one of its values. Its similarity measure hashes both, so
 * a parent can find an existing child for the same pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.FactLib.Tree {
    public class DimensionNode : CloneableTreeNode {
        /// <summary>
        /// Cached and refreshed by the Name and Value setters. The parent keys its lookup by the
        /// measure read in AddChild, so set these before the node is attached.
        /// </summary>
        private int similarityMeasure;
        
        private string name;
        public DimensionNode(string name, string value) {
            this.name = name;
            this.value = value;
            
            UpdateSimilarityMeasure();
        }

        public string Name {
            get { return name; }
            set {
                name = value;
                UpdateSimilarityMeasure();
            }
        }
        private string value;

        public string Value {
            get { return value; }
            set {
                this.value = value;
                UpdateSimilarityMeasure();
            }
        }

        public override CloneableTreeNode CloneNode() {
            return new DimensionNode(name, value);
        }

        public void UpdateSimilarityMeasure() {
            similarityMeasure = ("dimension;" + name + ";" + value).GetHashCode();
        }

        protected override int GetSimilarityMeasure() {
            return similarityMeasure;
        }

        /// <summary>
        /// Returns this node when it passes the profile and has no dimension children; fact
        /// children do not count. Otherwise it returns the union of the matching leaves below it,
        /// and a failing node prunes its whole branch. Example: Year=1992 with City=Amsterdam and
        /// City=Rotterdam below it, under profile City={Amsterdam}, returns only the Amsterdam
        /// node.
        /// </summary>
        public DimensionNode[] GetDimensionLeavesWithinPreferenceProfile(PreferenceProfile prefs) {
            var result = new HashSet<DimensionNode>();
            if (WithinPreferenceProfile(prefs)) {
                var nextDims = FindChildren(c => c is DimensionNode)
                    .Select(d => d as DimensionNode);

                if (nextDims.Count() == 0) {
                    result.Add(this);
                } else {
                    foreach (var dim in nextDims) {
                        foreach (var node in dim.GetDimensionLeavesWithinPreferenceProfile(prefs)) {
                            result.Add(node);
                        }
                    }
                }
            }

            return result.ToArray();
        }

        public bool WithinPreferenceProfile(PreferenceProfile prefs) {
            return prefs.ContainsPreference(name, value);
        }
    }
}
