using System;

namespace Assets.FactLib.Tree
{
    public class FactNode : CloneableTreeNode
    {
        public FactNode(decimal value, String unit)
        {
            this.value = value;
            this.unit = unit;
        }

        private decimal value;
        public decimal Value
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

        private String unit;
        public String Unit
        {
            get
            {
                return unit;
            }
            set
            {
                this.unit = value;
            }
        }

        /// <summary>
        /// Walks upward from the direct parent and returns the nearest ancestor with this name, or
        /// null if there is none.
        /// </summary>
        public Dimension GetDimension(String dimName)
        {
            if(Parent == null)
            {
                throw new Exception("The FactNode does not have access to its parent!");
            }
            TreeNode cur = Parent;
            while (cur != null)
            {
                DimensionNode dimNode = cur as DimensionNode;
                if (dimNode != null && dimNode.Name == dimName)
                {
                    return new Dimension(dimNode.Name, dimNode.Value);
                }
                cur = cur.Parent;
            }
            return null;
        }

        public override CloneableTreeNode CloneNode()
        {
            return new FactNode(Value, Unit);
        }

        protected override int GetSimilarityMeasure()
        {
            // Facts with the same value and unit count as similar even when they sit under
            // different dimensions.
            return ("fact;" + value.ToString() + ";" + unit).GetHashCode();
        }
    }
}
