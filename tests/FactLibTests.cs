/*
 * Exercises the fact library against the "csv/Gemeentes" asset: a FactSpace is built from it,
 * queried for dimensions and options, and steered by preferences before facts are drawn.
 * Preferences come either from the space's own set (AddPreference, ForceDimension,
 * ApplyPreferences) or from a PreferenceProfile passed with a draw. A numerical draw yields a
 * series, a non-numerical one a minimum, a chosen value and a maximum. Draws are random, so
 * FactOfKind repeats them until the wanted kind turns up. The last test builds a small fact tree
 * by hand to check parent links, similar-child lookup, leaves and cloning.
 */
using System;
using System.Linq;
using Assets.FactLib;
using Assets.FactLib.Tree;
using Xunit;

public class FactLibTests {
    /// <summary>
    /// Each test builds its own FactSpace from this asset, so preferences from one test do not
    /// reach the next.
    /// </summary>
    const string Facts = "csv/Gemeentes";

    /// <summary>
    /// Draws with the space's own preferences when prefs is null.
    /// </summary>
    static Fact FactOfKind(FactSpace fs, bool numerical, PreferenceProfile prefs) {
        // Up to 500 random draws; past that the exception fails the test instead of looping
        // without end.
        for (int i = 0; i < 500; i++) {
            Fact f = prefs == null ? fs.GetRandomFact() : fs.GetRandomFact(prefs);
            if (f.FactIsNumerical == numerical) {
                return f;
            }
        }
        throw new Exception("no fact of that kind drawn");
    }

    [Fact]
    public void FactTableLoadsDimensionsAndOptions() {
        var fs = new FactSpace(Facts);
        string[] provinces = fs.GetOptions("Provincie");
        // The 12 provinces come back already sorted; only Jaar and Provincie carry options, and
        // Gemeente has neither options nor the numerical flag.
        Assert.Equal(12, provinces.Length);
        Assert.Equal(provinces.OrderBy(p => p).ToArray(), provinces);
        Assert.Equal(new[] { "Jaar", "Provincie" }, fs.GetAllOptions().Keys.OrderBy(k => k).ToArray());
        Assert.Equal(fs.GetOptions("Jaar").Length, FactSpace.GetDimensionsAndValues(Facts)["Jaar"].Count);
        Assert.Empty(fs.GetOptions("Gemeente"));
        Assert.True(fs.IsNumericalDimension("Jaar"));
        Assert.False(fs.IsNumericalDimension("Provincie"));
        Assert.False(fs.IsNumericalDimension("Gemeente"));

        // A missing asset throws a plain Exception with this exact message.
        var missing = Assert.Throws<Exception>(() => new FactSpace("csv/Missing"));
        Assert.Equal("The asset was not found or is not the correct format", missing.Message);
    }

    [Fact]
    public void PreferencesSteerTheFactsDrawn() {
        var fs = new FactSpace(Facts);
        var invalid = Assert.Throws<Exception>(() => fs.AddPreference("Provincie", "Bayern"));
        Assert.Equal("The selected preference is not valid!", invalid.Message);

        // The forced province never varies, also when a draw is retried, and the fact stays with it.
        fs.AddPreference("Provincie", "Zeeland");
        fs.ForceDimension("Provincie", true);
        for (int i = 0; i < 60; i++) {
            Fact f = fs.GetRandomFact();
            // With the province forced, Jaar is the only dimension left to vary.
            Assert.Equal("Jaar", f.RandomDimensionName);
            Assert.Equal("Zeeland", LevelTests.Province(f));
        }

        // Removing the last value drops the dimension, and with it the force.
        fs.RemovePreference("Provincie", "Zeeland");
        Assert.Equal("Provincie", FactOfKind(fs, false, null).RandomDimensionName);

        var prefs = new PreferenceProfile();
        prefs.AddPreferences("Provincie", new[] { "Utrecht", "Limburg" });
        prefs.AddPreference("Jaar", "2012");
        Assert.True(prefs.ContainsPreference("Provincie", "Utrecht"));
        Assert.False(prefs.ContainsPreference("Provincie", "Zeeland"));
        // A dimension with no preferences set accepts any value.
        Assert.True(prefs.ContainsPreference("Bestuur", "anything"));
        // The copy keeps only the listed dimensions; trimming it to one value with a seeded Random
        // leaves the original's two untouched.
        PreferenceProfile copy = prefs.CopyPreferenceProfileFor(new[] { "Provincie" });
        Assert.Equal(new[] { "Provincie" }, copy.GetDimensions());
        copy.TrimPreferenceProfile(1, new Random(1));
        Assert.Single(copy.GetPreferences("Provincie"));
        Assert.Equal(2, prefs.GetPreferences("Provincie").Length);
        var three = new PreferenceProfile();
        three.AddPreferences("Provincie", new[] { "Utrecht", "Limburg", "Zeeland" });
        three.TrimPreferenceProfile(2, new Random(1));
        Assert.Equal(2, three.GetPreferences("Provincie").Length);
        Assert.True(new Preference("Jaar", true).ForcePreference);

        // With the trimmed copy applied, a min-max fact includes its one kept province among its
        // parts.
        fs.ApplyPreferences(copy);
        string kept = copy.GetPreferences("Provincie")[0];
        Fact minMax = FactOfKind(fs, false, null);
        Assert.Contains(minMax.RandomDimValues, p => p.DimValue == kept);
        fs.ResetPreferences();
    }

    [Fact]
    public void RandomFactIsASeriesOrAMinMeMax() {
        var fs = new FactSpace(Facts);
        // An empty profile means the draw uses no preferences.
        Fact series = FactOfKind(fs, true, new PreferenceProfile());
        // The series holds one value per year of one province, not the years of every province.
        Assert.Equal(fs.GetOptions("Jaar").Length, series.RandomDimValues.Count());
        Assert.Single(series.SetDimensions);

        var prefs = new PreferenceProfile();
        prefs.AddPreference("Provincie", "Drenthe");
        Fact minMax = FactOfKind(fs, false, prefs);
        FactPart[] parts = minMax.RandomDimValues.ToArray();
        // The minimum comes first, the maximum second and the preferred Drenthe third, its value
        // between them.
        Assert.Equal(3, parts.Length);
        Assert.True(parts[0].Value <= parts[2].Value && parts[2].Value <= parts[1].Value);
        Assert.Equal("Drenthe", parts[2].DimValue);
        // The text starts with the categories joined by ", " and contains the unit.
        Assert.Contains(minMax.Unit, minMax.ToString());
        Assert.StartsWith(string.Join(", ", minMax.Categories), minMax.ToString());
    }

    [Fact]
    public void FactTreeLinksParentsAndFindsSimilarChildren() {
        var root = new RootNode();
        var utrecht = new DimensionNode("Provincie", "Utrecht");
        var twin = new DimensionNode("Provincie", "Utrecht");
        var year = new DimensionNode("Jaar", "2012");
        var fact = new FactNode(12, "aantal");
        root.AddChild(utrecht);
        root.AddChild(utrecht);
        root.AddChild(twin);
        year.Parent = utrecht;
        fact.Parent = year;

        // The repeated add of the same node is kept once while the equal-valued twin is a second
        // child, giving 2; setting Parent also adds the node to its parent.
        Assert.Equal(2, root.GetChildren().Count);
        Assert.True(utrecht.Contains(year));
        // Lookup by dimension and value returns the first matching child, not the instance asked
        // with.
        Assert.Same(utrecht, root.FindChildSimilarTo(new DimensionNode("Provincie", "Utrecht")));
        // Removing the indexed child points the lookup at its similar sibling.
        root.RemoveChild(utrecht);
        Assert.Same(twin, root.FindChildSimilarTo(utrecht));
        // RemoveChild clears the node's Parent, and a node with no match gives null.
        Assert.Null(utrecht.Parent);
        Assert.Null(root.FindChildSimilarTo(year));

        // The search starts at the parent, so year is found before utrecht.
        Assert.Same(year, fact.FindClosestAncestor(n => n is DimensionNode));
        Assert.Equal("Utrecht", fact.GetDimension("Provincie").Value);
        Assert.Equal(new TreeNode[] { fact }, utrecht.GetLeaves());

        // The clone copies the whole subtree: its fact is a new node with value 12 that still
        // finds Jaar = 2012 among cloned ancestors.
        var clone = (DimensionNode)utrecht.CloneTree();
        var clonedFact = (FactNode)clone.GetLeaves().Single();
        Assert.NotSame(fact, clonedFact);
        Assert.Equal(12m, clonedFact.Value);
        Assert.Equal("2012", clonedFact.GetDimension("Jaar").Value);

        // A node given another parent leaves the old one.
        var limburg = new DimensionNode("Provincie", "Limburg");
        year.Parent = limburg;
        Assert.False(utrecht.Contains(year));
        Assert.Null(utrecht.FindChildSimilarTo(year));
        Assert.True(limburg.Contains(year));

        Assert.True(root.IsRoot);
        // Giving the root a parent or adding it as a child throws, and it stays a root.
        Assert.Throws<Exception>(() => root.Parent = utrecht);
        Assert.Throws<Exception>(() => utrecht.AddChild(root));
        Assert.True(root.IsRoot);
    }
}
