/*
 * Category node read from a header cell, with the CSV columns it belongs to; its similarity
 * measure depends on the name only.
 */
using System;
using System.Collections.Generic;

namespace Assets.FactLib.Tree
{
    public class CategoryNode : CloneableTreeNode
    {
        public CategoryNode(String name)
        {
            this.name = name;
            this.correspondingCsvColumns = new List<int>();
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

        private List<int> correspondingCsvColumns;
        public List<int> CorrespondingCsvColumns
        {
            get { return correspondingCsvColumns; }
        }

        /// <summary>
        /// Climbs the parent links while they are category nodes, inserting each name at the front,
        /// so Men below Population gives ["Population", "Men"]; the root node ends the walk.
        /// </summary>
        public IEnumerable<String> GetCategoryHierarchy()
        {
            CategoryNode cur = this;
            List<String> hierarchy = new List<string>();
            while (cur != null)
            {
                hierarchy.Insert(0, cur.Name);
                cur = cur.Parent as CategoryNode;
            }

            return hierarchy;
        }

        /// <summary>
        /// The copy starts with an empty column list.
        /// </summary>
        public override CloneableTreeNode CloneNode()
        {
            return new CategoryNode(this.Name);
        }

        protected override int GetSimilarityMeasure()
        {
            return ("category;" + name).GetHashCode();
        }
    }
}
