/*
 * Loads a semicolon-separated text asset into a tree of category, dimension and fact nodes,
 * records every value seen per dimension, and then draws random facts from that tree under a
 * preference profile. LoadData runs once in the constructor and fills dimensions,
 * dimensionsAndValues, rootCategories and the returned root, which every other method reads.
 * GetRandomFact picks one dimension to vary, one category, and one value for each other dimension.
 * It then collects the matching fact nodes and wraps them in a Fact, starting again from a copy of
 * the preferences whenever nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.FactLib.Tree;
using UnityEngine;

namespace Assets.FactLib
{
    public class FactSpace
    {
        /// <summary>
        /// Dimension names in column order, read from the dimension row and assigned only at the
        /// end of LoadData.
        /// </summary>
        private String[] dimensions;
        /// <summary>
        /// Maps each dimension name to every distinct value found in its column across all data
        /// rows; it is used both to check preferences and as the pool for random choices.
        /// </summary>
        private Dictionary<String, HashSet<String>> dimensionsAndValues;
        private RootNode root;
        /// <summary>
        /// Maps a column index to the deepest category read for that column, so each data cell's
        /// fact can be hung below it without walking the header tree again.
        /// </summary>
        private Dictionary<int, CategoryNode> rootCategories;
        /// <summary>
        /// One generator, seeded from the current clock ticks, serves every random choice in this
        /// class.
        /// </summary>
        private System.Random rnd = new System.Random((int) DateTime.Now.Ticks);
        private PreferenceProfile preferences;

        /// <summary>
        /// LoadData throws if the asset cannot be loaded as text. The preference profile starts
        /// empty, which leaves every dimension unconstrained.
        /// </summary>
        public FactSpace(String assetName)
        {
            this.root = LoadData(assetName);
            this.preferences = new PreferenceProfile();
        }

        /// <summary>
        /// Parses the whole asset into a new FactSpace just to return its value map; the dictionary
        /// returned is that instance's own, not a copy.
        /// </summary>
        public static Dictionary<String, HashSet<String>> GetDimensionsAndValues(String assetName)
        {
            FactSpace f = new FactSpace(assetName);

            return f.dimensionsAndValues;
        }

        /// <summary>
        /// Returns the known values of one dimension, sorted by the default string order, or an
        /// empty array for an unknown name.
        /// </summary>
        public String[] GetOptions(String dimension)
        {
            if (dimensionsAndValues.ContainsKey(dimension))
            {
                return dimensionsAndValues[dimension].OrderBy<String, String>(c => c).ToArray<String>();
            }
            else
            {
                return new String[0];
            }
        }

        /// <summary>
        /// Unlike GetOptions, the value arrays here are not sorted; they are new arrays, so
        /// changing them does not touch the stored sets.
        /// </summary>
        public Dictionary<String, String[]> GetAllOptions()
        {
            Dictionary<String, String[]> options = new Dictionary<string, string[]>();
            foreach (KeyValuePair<String, HashSet<String>> pair in this.dimensionsAndValues)
            {
                options.Add(pair.Key, pair.Value.ToArray<String>());
            }

            return options;
        }

        /// <summary>
        /// Accepts only a value that occurs in the data for that dimension, so preferences added
        /// here always name values that exist in the tree.
        /// </summary>
        public void AddPreference(String dimName, String dimValue)
        {
            if (!dimensionsAndValues.ContainsKey(dimName) || !dimensionsAndValues[dimName].Contains(dimValue))
            {
                throw new Exception("The selected preference is not valid!");
            }

            preferences.AddPreference(dimName, dimValue);
        }

        public void RemovePreference(String dimName, String dimValue)
        {
            preferences.RemovePreference(dimName, dimValue);
        }

        /// <summary>
        /// Replacing the profile also clears every forced flag.
        /// </summary>
        public void ResetPreferences()
        {
            this.preferences = new PreferenceProfile();
        }

        /// <summary>
        /// Stores the caller's profile object itself, so later AddPreference, RemovePreference and
        /// ForceDimension calls here change that same object.
        /// </summary>
        public void ApplyPreferences(PreferenceProfile prefs)
        {
            this.preferences = prefs;
        }

        /// <summary>
        /// Has an effect only for a dimension that already holds a preference, since
        /// PreferenceProfile.ForcePreference ignores unknown names. A forced dimension is never
        /// picked as the varying one.
        /// </summary>
        public void ForceDimension(String dimName, bool force)
        {
            this.preferences.ForcePreference(dimName, force);
        }

        public Fact GetRandomFact()
        {
            return GetRandomFact(this.preferences);
        }

        /// <summary>
        /// Worked case: preferences City={Amsterdam, Rotterdam}, none for Year. If Year is drawn to
        /// vary, City is trimmed to one random value, say Rotterdam, and that category's facts for
        /// Rotterdam over all years are collected. If City is drawn instead, one random Year is
        /// fixed and the facts for all cities in that year are collected.
        /// </summary>
        public Fact GetRandomFact(PreferenceProfile prefs)
        {
            // A copy limited to the loaded dimensions; each retry below starts from it, so
            // preferences for names not found in the data are dropped.
            PreferenceProfile origPreferences = prefs.CopyPreferenceProfileFor(this.dimensions);
            //Select dimension to use for numbers
            string randomDim = SelectRandomDimension(prefs);

            // SelectRandomDimension needs at least one unforced dimension, because it indexes into
            // the filtered array.
            bool randomDimIsNumerical = IsNumericalDimension(randomDim);

            //Select a category hierarchy
            CategoryNode root = SelectRandomRootCategory();

            //Select values for all non-selected dimensions
            String[] selectedDims = dimensions.Where<String>(d => d != randomDim).ToArray<String>();
            // The varying dimension is left out of this copy, so ContainsPreference treats it as
            // unconstrained and all of its values pass the tree filter below.
            PreferenceProfile randomPrefs = prefs.CopyPreferenceProfileFor(selectedDims);
            // A dimension without a preference gets one value drawn from all the values seen in
            // the data.
            foreach (String dim in selectedDims.Where<String>(d => !randomPrefs.ContainsPreference(d)))
            {
                String[] options = dimensionsAndValues[dim].ToArray<String>();
                randomPrefs.AddPreference(dim, options[rnd.Next(0, options.Length)]);
            }
            // Leaves one value per fixed dimension, picked at random from the preferred ones, so
            // each fixed dimension reaches the Fact with a single value.
            randomPrefs.TrimPreferenceProfile(1, rnd);

            //Find all possible facts based on these dimensions
            var possibleFactDims = root.FindChildren(c => c is DimensionNode).Select<TreeNode, DimensionNode>(d => ((DimensionNode)d));
            
            // Starts from the first level of dimension nodes under the chosen category. Each
            // branch is followed down only through nodes whose name and value pass randomPrefs,
            // which yields the deepest matching dimension nodes.
            var possibleDimensions = possibleFactDims.Select<DimensionNode, DimensionNode[]>(d => d.GetDimensionLeavesWithinPreferenceProfile(randomPrefs));
            // A set, so a fact node reached through more than one leaf is counted once.
            HashSet<FactNode> possibleFacts = new HashSet<FactNode>();
            foreach (DimensionNode[] possibleNodes in possibleDimensions)
            {
                Array.ForEach<DimensionNode>(possibleNodes, d => Array.ForEach<TreeNode>(d.FindChildren(c => c is FactNode), c => possibleFacts.Add(((FactNode)c))));
            }

            // No fact matches this category and value combination, so the whole draw starts again
            // from the saved copy with a new dimension, category and values.
            if (!possibleFacts.Any<FactNode>())
            {
                return GetRandomFact(origPreferences);
            }

            List<FactNode> selectedFacts = null;
            // For a numerical varying dimension every matching fact node is kept; otherwise only
            // three are kept.
            if (IsNumericalDimension(randomDim))
            {
                selectedFacts = possibleFacts.ToList<FactNode>();
            }
            else
            {
                // The order is ascending, so First is the smallest value and Last the largest.
                var ascendingOrderedFacts = possibleFacts.OrderBy<FactNode, decimal>(f => f.Value);
                FactNode minVal = ascendingOrderedFacts.First<FactNode>();
                FactNode maxVal = ascendingOrderedFacts.Last<FactNode>();
                // The middle pick must carry a varying-dimension value the caller preferred. With
                // no preference on that dimension, ContainsPreference returns true, so any fact
                // qualifies.
                FactNode[] possibleMedVals = ascendingOrderedFacts.Where<FactNode>(c => prefs.ContainsPreference(randomDim, c.GetDimension(randomDim).Value)).ToArray<FactNode>();
                if (!possibleMedVals.Any<FactNode>())
                {
                    return GetRandomFact(origPreferences);
                }

                FactNode medVal = possibleMedVals[rnd.Next(0, possibleMedVals.Count())];
                // The list can hold the same node twice, for example when the random pick is also
                // the smallest value; the Fact then gets a repeated part.
                selectedFacts = new List<FactNode>() { minVal, maxVal, medVal };
            }

            
            // Each fixed dimension is reported with the single value left for it in randomPrefs.
            List<Dimension> setDims = selectedDims.Select<String, Dimension>(d => new Dimension(d, randomPrefs.GetPreferences(d).FirstOrDefault<String>())).ToList<Dimension>();

            return new Fact(root, selectedFacts, setDims, randomDim, randomDimIsNumerical);
        }

        /// <summary>
        /// Returns false for an unknown name. It returns true only when every recorded value parses
        /// as a decimal with invariant culture, so one text value such as "Amsterdam" makes the
        /// whole dimension non-numerical.
        /// </summary>
        public bool IsNumericalDimension(String dimName)
        {
            decimal parseRes;
            if (!dimensionsAndValues.ContainsKey(dimName))
            {
                return false;
            }
            return dimensionsAndValues[dimName].All<String>(c => Decimal.TryParse(c, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out parseRes));
        }

        private String SelectRandomDimension(PreferenceProfile prefs)
        {
            // Forced dimensions are excluded, so they always stay at a preferred value;
            // rnd.Next(n) returns an index from 0 to n-1.
            String[] dimensions = this.dimensions.Where<String>(d => !prefs.ForcedDimensions().Contains(d)).ToArray<String>();
            return dimensions[rnd.Next(dimensions.Length)];
        }

        private CategoryNode SelectRandomRootCategory()
        {
            // Draws one column index uniformly from the keys and returns that column's deepest
            // category.
            int randomKey = this.rootCategories.Keys.ToArray<int>()[rnd.Next(0, rootCategories.Keys.Count)];
            return rootCategories[randomKey];
        }

        /// <summary>
        /// Expected layout: the first row has empty cells for the dimension columns, then the top
        /// category of each value column. Later rows with an empty first cell add subcategories.
        /// The first row with a filled first cell holds the dimension names followed by each value
        /// column's unit, and every row after it is data. Example: ";;Population", ";;Men",
        /// "Year;City;people", "1992;Amsterdam;250000" give dimensions Year and City, the
        /// categories Population &gt; Men for column 2, and a fact 250000 under Year=1992 &gt;
        /// City=Amsterdam.
        /// </summary>
        private RootNode LoadData(String assetName)
        {
            //0. Initialize dimensionsAndValues
            dimensionsAndValues = new Dictionary<string, HashSet<string>>();
            // Resources.Load returns null for a missing asset, and the as-cast gives null for one
            // that is not text; both cases end in the exception below.
            TextAsset facts = Resources.Load(assetName) as TextAsset;
            if(facts == null)
            {
                throw new Exception("The asset was not found or is not the correct format");
            }
            RootNode root = new RootNode();
            //1. Read in all csv files
            using (LumenWorks.Framework.IO.Csv.CsvReader csv = new LumenWorks.Framework.IO.Csv.CsvReader(new System.IO.StringReader(facts.text), false, ';'))
            {
                //Indicates if we're currently reading the dimensions, units, or data
                State state = State.ReadingHeaders;

                //Indicates if the current line is the first line in the file
                bool firstLine = true;

                //Indicates the amount of dimension columns, which come before the data columns
                int dimensionCount = 0;

                //Dimensions found in the csv file
                String[] dimensions = null;

                //Units for each data column, used for printing.
                String[] units = null;

                // Rebuilt on every load; each key is a column index.
                rootCategories = new Dictionary<int, CategoryNode>();

                //2. For every line:
                while (csv.ReadNextRecord())
                {
                    //Create a node for every dimension node
                    String[] dims = new String[dimensionCount];
                    // Cells are handled left to right, so all dimension values of a data row are
                    // already in dims before any value cell of that row needs them.
                    for (int i = 0; i < csv.FieldCount; i++)
                    {
                        bool cellFilled = false;
                        //Categories
                        string curString = csv[i];
                        if (state == State.ReadingHeaders)
                        {
                            // A filled first cell on a later header row ends the header block.
                            cellFilled |= !curString.IsNullOrEmpty();
                            //Check if we can read the dimensions for the next section
                            if (cellFilled && i == 0)
                            {
                                // The state changes partway through this row, so the dimension
                                // check further down already handles this same first cell.
                                state = State.ReadingDimensions;
                            }

                            // On the first row, every empty cell counts as a dimension column.
                            // Later code treats columns 0 to dimensionCount-1 as dimensions, so
                            // these empty cells must come first.
                            if (!cellFilled && firstLine)
                            {
                                dimensionCount += 1;
                            }
                            else
                            {
                                //Add the category in the tree.
                                CategoryNode curRoot = AddCategory(curString, i, root);
                                //Save it as a root for faster adding later.
                                if (this.rootCategories.ContainsKey(i))
                                {
                                    // A later header row replaces the column's entry with the
                                    // deeper category, so after the headers each column points at
                                    // its lowest category.
                                    rootCategories[i] = curRoot;
                                }
                                else
                                {
                                    rootCategories.Add(i, curRoot);
                                }
                            }
                        }
                        //Dimensions
                        if (state == State.ReadingDimensions)
                        {
                            // At the first non-dimension column the state switches to units, so
                            // the rest of the row is read as units; with two dimensions, cell 2
                            // goes to units[0].
                            if (i == dimensionCount)
                            {
                                state = State.ReadingUnits;
                            }
                            else
                            {
                                // dimensionsAndValues.Add throws on a repeated key, so each name
                                // in the dimension row must be unique.
                                dimensions[i] = curString;
                                dimensionsAndValues.Add(curString, new HashSet<string>());
                            }
                        }
                        if (state == State.ReadingUnits)
                        {
                            units[i - dimensionCount] = curString;
                        }
                        if (state == State.ReadingData)
                        {
                            // A dimension cell fills dims and adds its value to that dimension's
                            // set; the HashSet absorbs repeated values.
                            if (i < dimensionCount)
                            {
                                dims[i] = curString;
                                dimensionsAndValues[dimensions[i]].Add(curString);
                            }
                            else
                            {
                                //Add the fact to the tree
                                decimal value;
                                if (decimal.TryParse(curString, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out value)) //Ignores empty cells or fields with no numbers
                                {
                                    // A value column with no category in the header rows is only
                                    // logged, and its number is dropped.
                                    if (rootCategories.ContainsKey(i))
                                    {
                                        CategoryNode rootCat = rootCategories[i];
                                        AddFact(value, units[i - dimensionCount], dimensions, dims, rootCat);
                                    }
                                    else
                                    {
                                        Debug.LogError("Category not found for column " + i + " Dimensions: " + String.Join(", ", dims));
                                    }
                                }
                            }
                        }
                    }
                    //after first line
                    switch (state)
                    {
                        // After the first row both arrays can be sized: dimensions gets one slot
                        // per counted empty cell, and units one slot per remaining column.
                        case State.ReadingHeaders:
                            if (firstLine)
                            {
                                dimensions = new String[dimensionCount];
                                units = new String[csv.FieldCount - dimensionCount];
                            }
                            break;
                        // The dimension names and the units share one row, so the row after it is
                        // always read as data.
                        case State.ReadingDimensions:
                        case State.ReadingUnits:
                            state = State.ReadingData;
                            break;
                    }
                    firstLine = false;
                }
                // The field is set only here, after the whole file has been parsed.
                this.dimensions = dimensions;
            }
            //3. Done
            return root;
        }

        /// <summary>
        /// Descends from root through the category already linked to this column until it finds one
        /// with the same name; otherwise it adds a new child and records the column on it. Example
        /// for column 2, with Population already present: "Population" returns that node, while
        /// "Men" moves into Population, finds no column-2 child there, and creates Men below it.
        /// </summary>
        private CategoryNode AddCategory(String name, int column, TreeNode root)
        {
            var child = root.GetChildren().FirstOrDefault<TreeNode>(c => c is CategoryNode && ((CategoryNode)c).CorrespondingCsvColumns.Contains(column)) as CategoryNode;
            if (child == null)
            {
                CategoryNode curNode = new CategoryNode(name);
                curNode.CorrespondingCsvColumns.Add(column);
                root.AddChild(curNode);
                return curNode;
            }
            else
            {
                if (child.Name == name)
                {
                    return child;
                }
                else
                {
                    return AddCategory(name, column, child);
                }
            }
        }

        /// <summary>
        /// Walks or builds a chain of dimension nodes below the category, one level per dimension
        /// in column order, and then hangs a new fact node at the bottom. Rows that share leading
        /// values share nodes: rows for 1992;Amsterdam and 1992;Rotterdam reuse one Year=1992 node,
        /// which gets two City children.
        /// </summary>
        private FactNode AddFact(decimal fact, string unit, string[] dimensionNames, string[] dimensionValues, CategoryNode root)
        {
            //Add the dimension names and their values to the tree
            TreeNode curDim = root;//start at the root, which is the last category child
            for (int i = 0; i < dimensionNames.Length; i++)
            {
                //Create a node with name mockNode
                DimensionNode mockNode = new DimensionNode(dimensionNames[i], dimensionValues[i]);

                //Find a child with similar name and value
                TreeNode realNode = curDim.FindChildSimilarTo(mockNode);

                //If that child did not exist
                if (realNode == null)
                {
                    //Make this node the new child for the current dimension
                    realNode = mockNode;
                    // A new dimension node is attached only when no child has the same
                    // name-and-value measure.
                    curDim.AddChild(realNode);
                }

                //Or, the child may have existed
                //In both cases move the pointer right
                curDim = realNode;
            }

            //Add the fact to the current dimension child (which may have been the last dimension, or another existing node)
            FactNode factNode = new FactNode(fact, unit);
            // Fact nodes are never merged, so two rows with identical dimension values give two
            // facts under the same leaf.
            curDim.AddChild(factNode);
            return factNode;
        }

        /// <summary>
        /// ReadingUnits lasts only for the rest of the dimension row; the switch after each row
        /// moves it on to ReadingData.
        /// </summary>
        private enum State { ReadingHeaders, ReadingDimensions, ReadingUnits, ReadingData };
    }
}
