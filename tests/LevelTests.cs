/*
 * Tests level generation from CSV resources, which are a region map, a fact file and a linker from
 * region names to preferences. The checks cover generated levels placing three region facts and
 * some diamonds, removal freeing only the cells no other object covers, diamond size odds, spacing
 * between facts, random choice among candidates, and reading the level list. OpenLevel builds
 * small levels in code so placement can be tested without a map. Regions and Province read back
 * the map's header names and a fact's province, so the expected regions are worked out apart from
 * the generator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.FactLib;
using Assets.Levels;
using Xunit;

public class LevelTests {
    /// <summary>
    /// The first entry of the level list must name these same three resource paths.
    /// </summary>
    const string Map = "csv/Levels/nederlandlvl_60_25";
    const string Facts = "csv/Gemeentes";
    const string Linker = "csv/LevelMappings/Provincies_nederland";

    /// <summary>
    /// A single region, index 1, which OpenLevel gives to every cell that isn't border.
    /// </summary>
    static readonly Dictionary<int, string> Provinces = new Dictionary<int, string> { { 1, "Utrecht" } };

    /// <summary>
    /// A level of one region, so every object fits wherever the others leave room; framed, its
    /// outer cells are region 0, the border.
    /// </summary>
    static Level OpenLevel(int width, int height, FactSpace fs = null, LevelToFactSpaceLinker linker = null, bool framed = false) {
        var layout = new int[width, height];
        for (int x = 0; x < width; x++) {
            for (int y = 0; y < height; y++) {
                // The layout is indexed [x, y]. Framed, a 12 by 9 level has region 0 in rows y 0
                // and 8 and in columns x 0 and 11.
                layout[x, y] = framed && (x == 0 || y == 0 || x == width - 1 || y == height - 1) ? 0 : 1;
            }
        }
        return new Level(width, height, Provinces, layout, fs, linker);
    }

    /// <summary>
    /// The region names of the map's header lines, by index.
    /// </summary>
    static Dictionary<int, string> Regions() {
        var map = (UnityEngine.TextAsset)UnityEngine.Resources.Load(Map);
        // Field 1 is the region index and field 2 its quoted name. The '\r' is trimmed because
        // splitting on '\n' leaves it behind on CRLF files, and a repeated index would make
        // ToDictionary throw.
        return map.text.Split('\n').Where(l => l.StartsWith("\"h\"")).Select(l => l.Split(','))
            .ToDictionary(w => int.Parse(w[1]), w => w[2].Trim('"', '\r'));
    }

    /// <summary>
    /// The province a fact is about: the pinned one, or the middle value of a min/me/max.
    /// </summary>
    internal static string Province(Fact f) {
        Dimension pinned = f.SetDimensions.FirstOrDefault(d => d.Name == "Provincie");
        // Last() throws for a fact that has neither a pinned Provincie nor any random dimension
        // values.
        return pinned != null ? pinned.Value : f.RandomDimValues.Last().DimValue;
    }

    [Fact]
    public void GeneratedLevelPlacesRegionFactsAndDiamonds() {
        Level lvl = LevelHelper.GenerateLevel(Map, Facts, Linker);
        var linker = new LevelToFactSpaceLinker(Linker);
        Dictionary<int, string> regions = Regions();
        FactLevelObject[] facts = lvl.Objects.OfType<FactLevelObject>().ToArray();
        // There are exactly three facts, each on a different header.
        Assert.Equal(3, facts.Length);
        Assert.Equal(3, facts.Select(f => f.Header).Distinct().Count());
        foreach (FactLevelObject f in facts) {
            // Single() also asserts that each header maps to exactly one Provincie preference.
            string region = linker.FindPreferencesForHeader(regions[f.Header]).GetPreferences("Provincie").Single();
            Assert.Equal(region, Province(f.Fact));
            // PastFacts must list the facts in the same order they appear in Objects.
            Assert.Equal(f.Fact, lvl.PastFacts[Array.IndexOf(facts, f)]);
        }
        Assert.Contains(lvl.Objects, o => o is DiamondLevelObject);
        Assert.Contains("#", lvl.NiceBlockMap());
        Assert.Contains("FactLevelObject", lvl.ToString());

        // The profile overload links every region to the same preferences.
        var prefs = new PreferenceProfile();
        prefs.AddPreference("Provincie", "Limburg");
        Level limburg = LevelHelper.GenerateLevel(Map, Facts, prefs);
        Assert.All(limburg.Objects.OfType<FactLevelObject>(), f => Assert.Equal("Limburg", Province(f.Fact)));

        // A map file that ends with a newline has no extra row.
        Assert.Equal(5, LevelHelper.GenerateLevel("csv/Levels/newline", Facts, Linker).Height);

        // Assert.Throws matches the exact type, so the loader must throw a plain Exception, not a
        // subclass.
        var missing = Assert.Throws<Exception>(() => LevelHelper.GenerateLevel("csv/Levels/missing", Facts, Linker));
        Assert.Equal("The asset was not found or is not the correct format", missing.Message);
    }

    [Fact]
    public void RemoveObjectFreesOnlyTheCellsNoOtherObjectCovers() {
        Level lvl = OpenLevel(12, 9);
        double empty = lvl.EmptySpace();
        var left = new DiamondLevelObject(4, 4, 1, 1, 1);
        var right = new DiamondLevelObject(6, 4, 1, 1, 1);
        lvl.AddObject(left);
        lvl.AddObject(right);
        // The expected drop of 5.5 is for both diamonds together, with the edge cell between them
        // shared. A third diamond at x 5 would overlap both, so it throws.
        Assert.Equal(empty - 5.5, lvl.EmptySpace());
        Assert.Throws<Exception>(() => lvl.AddObject(new DiamondLevelObject(5, 4, 1, 1, 1)));

        lvl.RemoveObject(left);
        // Comparing with a level that only ever held the right diamond shows that removal restored
        // the left diamond's cells but left the shared edge alone.
        Level onlyRight = OpenLevel(12, 9);
        onlyRight.AddObject(right);
        // The edge cell the two diamonds share stays an edge.
        Assert.Equal(onlyRight.NiceBlockMap(), lvl.NiceBlockMap());
        // The removed diamond's own position becomes a valid place again.
        Assert.Contains(lvl.GetValidCoordinates(left), c => c.X == 4 && c.Y == 4);
        Assert.Equal(right, lvl.Objects.Single());

        // The border cells under a removed object's square stay edges.
        Level framed = OpenLevel(12, 9, framed: true);
        string border = framed.NiceBlockMap();
        var atBorder = new DiamondLevelObject(4, 1, 1, 1, 1);
        framed.AddObject(atBorder);
        framed.RemoveObject(atBorder);
        Assert.Equal(border, framed.NiceBlockMap());
    }

    [Fact]
    public void DiamondSizesFollowTheirWeights() {
        // Sizes 1 and 2 weigh 0.98 together, so larger diamonds are rare; with the weights read the
        // other way round, about one diamond in ten is size 3 or 4.
        var sizes = new List<int>();
        for (int i = 0; i < 2; i++) {
            sizes.AddRange(LevelHelper.GenerateLevel(Map, Facts, Linker).Objects.OfType<DiamondLevelObject>().Select(d => d.Size));
        }
        // Fewer than one size in thirty may be 3 or more, and on failure the message lists every
        // size drawn.
        Assert.True(sizes.Count(s => s >= 3) * 30 < sizes.Count, string.Join(",", sizes));
        // Size 2 must occur, so sizes aren't all 1.
        Assert.Contains(2, sizes);
    }

    [Fact]
    public void NewFactKeepsAwayFromEveryPlacedFact() {
        var fs = new FactSpace(Facts);
        var linker = new LevelToFactSpaceLinker(Linker);
        Level lvl = OpenLevel(60, 25, fs, linker);
        var layout = FactLevelObject.GetObjectLayout(3);
        List<DetailedCoordinate> all = lvl.GetValidCoordinates(layout).ToList();
        FactLevelObject first = lvl.AddFact(3, all.Where(c => c.X == 5 && c.Y == 12));
        // Facts sit at x 5 and x 50 on row 12; only this and later calls pass true.
        FactLevelObject last = lvl.AddFact(3, all.Where(c => c.X == 50 && c.Y == 12), true);
        Assert.NotNull(first);
        Assert.NotNull(last);

        // Free places right beside the first fact, far from the last one.
        var besideFirst = lvl.GetValidCoordinates(layout).Where(c => c.X > 5 && c.X <= 12).ToList();
        Assert.NotEmpty(besideFirst);
        // Every candidate between x 6 and x 12 is too close to the first fact, so AddFact returns
        // null instead of throwing.
        Assert.Null(lvl.AddFact(3, besideFirst, true));
        // x 28 is 23 cells from one fact and 22 from the other, far enough from both.
        Assert.NotNull(lvl.AddFact(3, lvl.GetValidCoordinates(layout).Where(c => c.X == 28), true));
    }

    [Fact]
    public void FactsAndDiamondsGoToAnyOfTheirCandidates() {
        var fs = new FactSpace(Facts);
        var linker = new LevelToFactSpaceLinker(Linker);
        var factXs = new HashSet<int>();
        var diamondXs = new HashSet<int>();
        // Across 30 fresh levels, each with two candidates, both must be chosen at least once.
        // With a fair choice, picking the same one every time has a chance of about 2 in 2^30.
        for (int i = 0; i < 30; i++) {
            Level lvl = OpenLevel(60, 25, fs, linker);
            factXs.Add(lvl.AddFact(3, lvl.GetValidCoordinates(FactLevelObject.GetObjectLayout(3))
                .Where(c => c.Y == 12 && (c.X == 10 || c.X == 40))).XCoord);
            diamondXs.Add(lvl.AddDiamond(1, lvl.GetValidCoordinates(DiamondLevelObject.GetObjectLayout(1))
                .Where(c => c.Y == 3 && (c.X == 4 || c.X == 8))).XCoord);
        }
        Assert.Equal(2, factXs.Count);
        Assert.Equal(2, diamondXs.Count);
    }

    [Fact]
    public void LevelListReadsEveryLevel() {
        LevelResources levels = LevelResourceHelper.ReadLevels("levels");
        LevelResource first = levels.GetLevel(1);
        Assert.Equal(Facts, first.FactFile);
        Assert.Equal(Map, first.LevelMap);
        Assert.Equal(Linker, first.LevelLinker);
        Assert.Equal(levels.Levels.Count, levels.Levels.Select(l => l.Id).Distinct().Count());
        // An unknown level id gives null, not an exception.
        Assert.Null(levels.GetLevel(99));

        // Both a file with the wrong root and a missing resource must throw, and the first with
        // this exact message.
        var wrongRoot = Assert.Throws<Exception>(() => LevelResourceHelper.ReadLevels("notlevels"));
        Assert.Equal("This is not a Levels resources file!", wrongRoot.Message);
        Assert.Throws<Exception>(() => LevelResourceHelper.ReadLevels("missing"));
    }
}
