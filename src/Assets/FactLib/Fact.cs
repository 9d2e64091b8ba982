/*
 * Packages one picked fact: the category path down to the chosen category, the dimensions held at
 * a single value, the name of the varying dimension, the unit, and one FactPart per selected fact
 * node. FactSpace.GetRandomFact builds it from tree nodes, and every field is set once in the
 * constructor. The getters for categories, dimensions and values return new arrays; dimensions and
 * values are also cloned element by element, so callers cannot change the stored state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.FactLib.Tree;

namespace Assets.FactLib
{
    public class Fact
    {
        protected String[] categories;
        protected Dimension[] setDimensions;
        protected String randomDimensionName;
        protected String unit;
        protected IEnumerable<FactPart> randomDimValues;
        protected bool factIsNumerical;

        /// <summary>
        /// The facts sequence must hold at least one node, since First throws on an empty one. Each
        /// node needs an ancestor dimension named randomDim. The unit of the first node stands for
        /// all of them.
        /// </summary>
        public Fact(CategoryNode rootNode, IEnumerable<FactNode> facts, IEnumerable<Dimension> setDimensions, String randomDim, bool randomDimIsNumerical)
        {
            this.factIsNumerical = randomDimIsNumerical;
            this.categories = readCategories(rootNode).ToArray<String>();
            this.randomDimValues = GetRandomDimValues(facts, randomDim, randomDimIsNumerical);
            this.setDimensions = setDimensions.ToArray<Dimension>();
            this.randomDimensionName = randomDim;
            this.unit = facts.First<FactNode>().Unit;
        }

        public String[] Categories
        {
            get { return this.categories.ToArray<String>(); }
        }

        public Dimension[] SetDimensions
        {
            //Clone the dimensions so nobody can edit the internal dimensions
            get { return this.setDimensions.Select<Dimension, Dimension>(d => d.Clone()).ToArray<Dimension>(); }
        }

        public String RandomDimensionName
        {
            get { return this.randomDimensionName; }
        }

        public String Unit
        {
            get { return this.unit; }
        }

        public IEnumerable<FactPart> RandomDimValues
        {
            //Clone the list so nobody can edit the internal values
            get { return this.randomDimValues.Select<FactPart, FactPart>(r => r.Clone()).ToArray(); }
        }

        public bool FactIsNumerical
        {
            get { return this.factIsNumerical; }
        }

        private static IEnumerable<String> readCategories(CategoryNode rootNode)
        {
            return rootNode.GetCategoryHierarchy();
        }

        /// <summary>
        /// Pairs each fact node with the value of its nearest ancestor dimension named randomDim,
        /// keeping the order of the facts. Example: a node of 250000 below Year=1992 gives
        /// FactPart("1992", 250000, flag).
        /// </summary>
        protected static IEnumerable<FactPart> GetRandomDimValues(IEnumerable<FactNode> facts, String randomDim, bool randomFactIsNumerical)
        {
            List<FactPart> randomDimValues = new List<FactPart>();
            foreach (FactNode f in facts)
            {
                var dim = f.GetDimension(randomDim);
                randomDimValues.Add(new FactPart(dim.Value, f.Value, randomFactIsNumerical));
            }

            return randomDimValues;
        }

        public override string ToString()
        {
            // Example output: "Population, Men (people). City: Amsterdam", a line break, then
            // "250000(1992), 450000(2003)".
            return String.Join(", ", categories) + " (" + Unit + "). " + String.Join(", ", setDimensions.Select<Dimension, String>(d => d.Name + ": " + d.Value).ToArray<String>()) + "\r\n" + String.Join(", ", randomDimValues.Select<FactPart, String>(v => v.ToString()).ToArray<String>());
        } 
    }
}
