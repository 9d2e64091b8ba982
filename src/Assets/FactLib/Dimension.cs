/*
 * Holds one dimension name together with the value it is fixed to. Clone returns a separate
 * instance, so Fact can hand out copies while its own array stays untouched.
 */
using System;

namespace Assets.FactLib
{
    public class Dimension
    {
        public Dimension(String name, String value)
        {
            this.name = name;
            this.value = value;
        }
        private String name;
        public String Name
        {
            get { return name; }
            set { this.name = value; }
        }

        private String value;
        public String Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        public Dimension Clone()
        {
            return new Dimension(name, value);
        }
    }
}
