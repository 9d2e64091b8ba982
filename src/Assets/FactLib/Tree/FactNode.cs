/*
 * Leaf node holding one numeric value with its unit; its similarity measure hashes both.
 */
namespace Assets.FactLib.Tree {
    public class FactNode : CloneableTreeNode {
        private int similarityMeasure;
        
        private string unit;
        public FactNode(decimal value, string unit) {
            this.unit = unit;
            this.value = value;
            
            UpdateSimilarityMeasure();
        }

        public string Unit {
            get { return unit; }
            set {
                unit = value;
                UpdateSimilarityMeasure();
            }
        }
        private decimal value;

        public decimal Value {
            get { return value; }
            set {
                this.value = value;
                UpdateSimilarityMeasure();
            }
        }

        public override CloneableTreeNode CloneNode() {
            return new FactNode(Value, Unit);
        }

        /// <summary>
        /// The value is turned into text with default decimal formatting before hashing.
        /// </summary>
        private void UpdateSimilarityMeasure() {
            similarityMeasure = ("fact;" + Value + ";" + Unit).GetHashCode();
        }

        protected override int GetSimilarityMeasure() {
            return similarityMeasure;
        }

        /// <summary>
        /// Searches from this node upward, so the nearest dimension with that name wins, and
        /// returns a new Dimension rather than the node. Some node on that path must carry the
        /// name, because the search result is used without a null check.
        /// </summary>
        public Dimension GetDimension(string dimensionName) {
            var closestDim = FindClosestAncestor((c) => {
                return c is DimensionNode && ((DimensionNode)c).Name == dimensionName;
            }) as DimensionNode;
            return new Dimension(closestDim.Name, closestDim.Value);
        }
    }
}
