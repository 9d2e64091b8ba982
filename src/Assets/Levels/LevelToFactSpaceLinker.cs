/*
 * Maps level header texts to preference values for each fact dimension. Each LevelToFactDimLink
 * holds, for one dimension, a list of values per header. The linker is filled either from a
 * semicolon-separated CSV asset or from a PreferenceProfile, and FindPreferencesForHeader turns
 * one header back into a PreferenceProfile of dimension and value pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LumenWorks.Framework.IO.Csv;
using UnityEngine;
using System.IO;
using Assets.FactLib;

namespace Assets.Levels
{
    public class LevelToFactSpaceLinker
    {
        private List<LevelToFactDimLink> dimLinks;

        public LevelToFactSpaceLinker(string asset)
        {
            var source = Resources.Load(asset) as TextAsset;
            if (source == null)
            {
                throw new Exception("The asset was not found or is not the correct format");
            }

            dimLinks = new List<LevelToFactDimLink>();

            using (TextReader textReader = new StringReader(source.text))
            using (CsvReader csvReader = new CsvReader(textReader, false, ';'))
            {

                //Read first line
                csvReader.ReadNextRecord();

                //Read dimension names from first line
                var headers = new string[csvReader.FieldCount];
                for (int i = 0; i < headers.Length; i++)
                {
                    headers[i] = csvReader[i];
                }

                // The first row needs a column named exactly Header; that column gives each row's
                // header text, and every other column is one dimension.
                var headerIndex = Array.IndexOf(headers, "Header");
                foreach (var dim in headers)
                {
                    if (dim == "Header") continue;
                    dimLinks.Add(new LevelToFactDimLink(dim));
                }

                //Read mappings
                while (csvReader.ReadNextRecord())
                {
                    for (int i = 0; i < headers.Length; i++)
                    {
                        if (i == headerIndex) continue;
                        // Example: a first row Header;Color;Size and a row "Sky";"Blue";"Big" add
                        // Sky→Blue to the Color link and Sky→Big to the Size link, with any
                        // remaining quote characters removed. A repeated column name feeds the
                        // first link of that name.
                        var d = dimLinks.FirstOrDefault(d1 => d1.DimName == headers[i]);
                        d.AddMapping(csvReader[headerIndex].Replace("\"", string.Empty), csvReader[i].Replace("\"", string.Empty));
                    }
                }
            }
        }

        /// <summary>
        /// Example: headers A and B with Color values red and blue give A→[red, blue] and B→[red,
        /// blue] in the Color link.
        /// </summary>
        public LevelToFactSpaceLinker(PreferenceProfile prefs, string[] headers)
        {
            dimLinks = new List<LevelToFactDimLink>();
            foreach (var dim in prefs.GetDimensions())
            {
                var linker = new LevelToFactDimLink(dim);
                var values = prefs.GetPreferences(dim);
                foreach (var header in headers)
                {
                    foreach (var value in values)
                    {
                        linker.AddMapping(header, value);
                    }
                }
                dimLinks.Add(linker);
            }
        }



        public PreferenceProfile FindPreferencesForHeader(string header)
        {
            // A header missing from every link gives an empty profile.
            var links = dimLinks.Where(d => d.ContainsHeader(header));
            var result = new PreferenceProfile();
            foreach (var link in links)
            {
                var dimValues = link.GetDimValues(header);
                foreach (var value in dimValues)
                {
                    result.AddPreference(link.DimName, value);
                }
            }
            return result;
        }
    }

    public class LevelToFactDimLink
    {
        /// <summary>
        /// Header text to the dimension values added for it, in the order added; duplicates are
        /// kept.
        /// </summary>
        private Dictionary<string, List<string>> headerToDim;
        private string dimName;

        public LevelToFactDimLink(string dimName)
        {
            this.dimName = dimName;
            headerToDim = new Dictionary<string, List<string>>();
        }

        public string DimName { get { return dimName; } }

        public void AddMapping(string header, string dimValue)
        {
            if (!headerToDim.ContainsKey(header))
            {
                headerToDim.Add(header, new List<string>());
            }
            if(headerToDim[header] == null)
            {
                headerToDim[header] = new List<string>();
            }
            headerToDim[header].Add(dimValue);
        }

        public bool ContainsHeader(string header)
        {
            return headerToDim.ContainsKey(header);
        }

        public string[] GetDimValues(string header)
        {
            if (!ContainsHeader(header))
            {
                // FindPreferencesForHeader avoids this by asking only links where ContainsHeader
                // is true.
                throw new Exception("The requested header was not found is this link");
            }
            if(headerToDim[header] == null)
            {
                return new string[]{};
            }
            else
            {
                // ToArray returns a copy, so callers cannot change the stored list through it.
                return headerToDim[header].ToArray();
            }
        }
    }
}
