/*
 * Maps dimension names to Preference sets and serves as the filter that FactSpace and
 * DimensionNode consult. A missing entry means the dimension is unconstrained, and
 * ContainsPreference(name, value) returns true for it. An entry lasts only while it holds a value:
 * RemovePreference deletes it together with its forced flag once the last value goes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.FactLib
{
    public class PreferenceProfile
    {
        private Dictionary<String, Preference> preferencesPerDim = new Dictionary<string, Preference>();

        public PreferenceProfile()
        {

        }

        /// <summary>
        /// This creates the entry unforced; ForcePreference turns forcing on.
        /// </summary>
        public void AddPreference(String dimName, String value)
        {
            if (!preferencesPerDim.ContainsKey(dimName))
            {
                preferencesPerDim.Add(dimName, new Preference(dimName, false));
            }
            if (!preferencesPerDim[dimName].Contains(value))
            {
                preferencesPerDim[dimName].Add(value);
            }
        }

        public void AddPreferences(String dimName, String[] values)
        {
            foreach (String value in values)
            {
                AddPreference(dimName, value);
            }
        }

        /// <summary>
        /// Ignored for a dimension without an entry, so forcing must follow at least one
        /// AddPreference for that name.
        /// </summary>
        public void ForcePreference(String dimName, bool force)
        {
            if (preferencesPerDim.ContainsKey(dimName))
            {
                preferencesPerDim[dimName].ForcePreference = force;
            }
        }

        public bool IsForced(String dimName)
        {
            return preferencesPerDim.ContainsKey(dimName) && preferencesPerDim[dimName].ForcePreference;
        }

        /// <summary>
        /// A dimension without an entry is never reported here, even if ForcePreference was called
        /// for it earlier.
        /// </summary>
        public String[] ForcedDimensions()
        {
            return preferencesPerDim.Where<KeyValuePair<String, Preference>>(p => p.Value.ForcePreference).Select<KeyValuePair<String, Preference>, String>(p => p.Key).ToArray<String>();
        }

        public String[] GetDimensions()
        {
            return preferencesPerDim.Select<KeyValuePair<String, Preference>, String>(p => p.Key).ToArray<String>();
        }

        /// <summary>
        /// Removing the last value deletes the entry, so a later AddPreference for that dimension
        /// starts unforced again.
        /// </summary>
        public void RemovePreference(String dimName, String value)
        {
            if (preferencesPerDim.ContainsKey(dimName) && preferencesPerDim[dimName].Contains(value))
            {
                preferencesPerDim[dimName].Remove(value);
                if (preferencesPerDim[dimName].IsEmpty)
                {
                    preferencesPerDim.Remove(dimName);
                }
            }
        }

        public String[] GetPreferences(String dimName)
        {
            if (preferencesPerDim.ContainsKey(dimName))
            {
                return preferencesPerDim[dimName].GetValues();
            }
            else
            {
                return new String[0];
            }
        }

        /// <summary>
        /// With City={Amsterdam}, ("City", "Rotterdam") is false, while ("Year", "1992") is true
        /// when Year has no entry.
        /// </summary>
        public bool ContainsPreference(String dimName, String value)
        {
            if (!preferencesPerDim.ContainsKey(dimName))
            {
                return true;
            }
            else
            {
                return preferencesPerDim[dimName].Contains(value);
            }
        }

        public bool ContainsPreference(String dimName)
        {
            return preferencesPerDim.ContainsKey(dimName);
        }

        /// <param name="dimNames">The dimension names to take from the PreferenceProfile and put in the new one</param>
        /// <returns>A new PreferenceProfile with preference only for the indicated dimensions</returns>
        public PreferenceProfile CopyPreferenceProfileFor(String[] dimNames)
        {
            // Each copied dimension keeps its forced flag, so a retry from a copy still never
            // varies a forced dimension.
            PreferenceProfile prof = new PreferenceProfile();
            // Names without an entry are skipped, so they stay unconstrained in the copy as well.
            foreach (String dimName in dimNames)
            {
                if (this.preferencesPerDim.ContainsKey(dimName))
                {
                    prof.AddPreferences(dimName, this.GetPreferences(dimName));
                    prof.ForcePreference(dimName, this.IsForced(dimName));
                }
            }

            return prof;
        }

        //For performance, we can specify to store only a maximum number of preferences.
        public void TrimPreferenceProfile(int maxPreferencesPerDimension, Random randomizer)
        {
            // Only the contents of each Preference change, not the dictionary, so the enumeration
            // stays valid.
            foreach (KeyValuePair<String, Preference> pair in this.preferencesPerDim)
            {
                Preference curPref = pair.Value;

                // Example with a maximum of 1 and Year={1992,2003,2010}: the set is emptied, then
                // values are drawn from the saved array until one is in. A repeated draw adds
                // nothing, so the loop simply draws again. With a maximum of 0, any non-empty set
                // is emptied and stays empty.
                if (curPref.Count > maxPreferencesPerDimension)
                {
                    String[] prefs = curPref.GetValues();
                    curPref.ResetPreference();
                    // Random values are kept until the maximum is reached.
                    while (curPref.Count < maxPreferencesPerDimension)
                    {
                        String randomVal = prefs[randomizer.Next(0, prefs.Length)];
                        curPref.Add(randomVal);
                    }
                }
            }
        }

        public override string ToString()
        {
            return "PreferenceProfile:\r\n" + String.Join("\r\n", this.preferencesPerDim.Select(p => p.Key + ": " + String.Join(", ", p.Value.GetValues())).ToArray<String>());
        }
    }
}
