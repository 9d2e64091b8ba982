/*
 * Keeps the set of preferred values for one dimension together with a forced flag.
 * PreferenceProfile stores one per dimension name and deletes it once the set becomes empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.FactLib
{
    public class Preference
    {
        private String dimension;
        private HashSet<String> values;
        private bool forcePreference;

        /// <summary>
        /// The loop walks the new empty set and adds nothing; forcePreference sets whether the
        /// preference begins forced.
        /// </summary>
        public Preference(String dimension, bool forcePreference)
        {
            this.dimension = dimension;
            values = new HashSet<String>();
            foreach(String value in values)
            {
                values.Add(value);
            }
            this.forcePreference = forcePreference;
        }

        
        /// <summary>
        /// True once every value has been removed, or after ResetPreference; PreferenceProfile
        /// checks this to drop the entry.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return this.values.Count == 0;
            }
        }

        /// <summary>
        /// When set, FactSpace never picks this dimension as the varying one.
        /// </summary>
        public bool ForcePreference
        {
            set
            {
                this.forcePreference = value;
            }
            get
            {
                return this.forcePreference;
            }
        }

        public bool Contains(String value)
        {
            return this.values.Contains(value);
        }

        /// <summary>
        /// Returns false for a value already in the set.
        /// </summary>
        public bool Add(String value)
        {
            return this.values.Add(value);
        }

        public bool Remove(String value)
        {
            return this.values.Remove(value);
        }

        /// <summary>
        /// Swaps in a fresh empty set; arrays from earlier GetValues calls keep the old values.
        /// </summary>
        public void ResetPreference()
        {
            this.values = new HashSet<String>();
        }

        public String[] GetValues()
        {
            return this.values.ToArray<String>();
        }

        public int Count
        {
            get
            {
                return this.values.Count;
            }
        }
    }
}
