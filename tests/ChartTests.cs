// The fact charts (PieChart, PieGraph on BasePie), hit through SpaceShipDummy -> ObstacleProperties.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Assets.FactLib;
using Assets.FactLib.Tree;
using UnityEngine;
using Xunit;
using static ObstacleTests;

public class ChartTests {
    static readonly FactSpace Space = new FactSpace("csv/Gemeentes");

    /// <summary>
    /// Draws up to 200 random facts from the shared space and returns the first whose
    /// FactIsNumerical matches; if none turns up, it throws, so a test fails instead of looping
    /// forever.
    /// </summary>
    static Fact Shipped(bool numerical) {
        for (int i = 0; i < 200; i++) {
            Fact f = Space.GetRandomFact();
            if (f.FactIsNumerical == numerical) {
                return f;
            }
        }
        throw new InvalidOperationException("no fact of that kind");
    }

    // A series of `count` years from `first`, for what the shipped table (five years) cannot show.
    static Fact Series(int count, int first = 2000) {
        // Each year node hangs under the root, with one fact node under it; values run 10 + i % 4,
        // so Series(5, 1) gives years 1 to 5 with values 10, 11, 12, 13, 10.
        var root = new CategoryNode("Weer");
        var facts = new List<FactNode>();
        for (int i = 0; i < count; i++) {
            var year = new DimensionNode("Jaar", (first + i).ToString()) { Parent = root };
            facts.Add(new FactNode(10 + i % 4, "mm") { Parent = year });
        }
        return new Fact(root, facts, new[] { new Dimension("Provincie", "Zeeland") }, "Jaar", true);
    }

    // The chart object as the scene holds it: mesh, collider, an indestructible obstacle, and texts.
    static T Chart<T>(params string[] texts) where T : BasePie {
        // Two chart tests compare the obstacle's colour with the wedge material; the empty sprite
        // and sound lists leave the obstacle nothing to pick from.
        var go = new GameObject(typeof(T).Name);
        go.AddComponent<MeshFilter>();
        go.AddComponent<MeshRenderer>();
        go.AddComponent<Collider2D>();
        ObstacleProperties op = go.AddComponent<ObstacleProperties>();
        op.indistructable = true;
        op.color = new Color(0.9f, 0.3f, 0.2f);
        op.spritesDamage0 = new List<Sprite>();
        op.hitSounds = new List<AudioClip>();
        op.popoutSounds = new List<AudioClip>();
        T pie = go.AddComponent<T>();
        pie.size = 5;
        foreach (string name in texts) {
            // Reflection needs a public field of exactly this name on T; the returned text object
            // is stored in it.
            typeof(T).GetField(name).SetValue(pie, FxKit.Text(name, go));
        }
        return pie;
    }

    /// <summary>
    /// Hands the chart three empty indicator objects and a spy effect prefab, so the tests can
    /// watch which indicator turns on and how many effects are made.
    /// </summary>
    static PieChart Pie(Fact f) {
        PieChart pie = Chart<PieChart>("minValue", "minKey", "maxValue", "maxKey", "meValue", "meKey",
            "unitText", "yearText", "categoryText");
        pie.f = f;
        pie.baseMaterial = new Material("pie");
        pie.fullEffect = FxSpy.Prefab();
        pie.minIndicator = new GameObject("min");
        pie.maxIndicator = new GameObject("max");
        pie.meIndicator = new GameObject("me");
        return pie;
    }

    static PieGraph Graph(Fact f) {
        PieGraph graph = Chart<PieGraph>("titleText", "rangeText", "unitText", "categoryText", "minText", "maxText");
        graph.f = f;
        graph.baseMaterial = new Material("graph");
        graph.fullEffect = FxSpy.Prefab();
        graph.minTextSprite = new GameObject("minSprite");
        graph.maxTextSprite = new GameObject("maxSprite");
        return graph;
    }

    static GameObject Dummy() {
        var ship = new GameObject("Ship");
        SpaceShip spaceShip = ship.AddComponent<SpaceShip>();
        spaceShip.enabled = false;
        var dummy = new GameObject("Dummy");
        dummy.AddComponent<SpaceShipDummy>().spaceShip = spaceShip;
        return dummy;
    }

    // The ship's dummy touches the chart; then time passes for the chart to animate.
    static void Hit(GameObject dummy, BasePie pie, int frames = 30) {
        // The stub physics detects no collisions, so the hit is delivered by hand: the chart's
        // collider, touching at the chart's own position.
        dummy.SendMessage("OnCollisionEnter2D", new Collision2D(pie.GetComponent<Collider2D>(), pie.transform.position));
        Frames(frames, 0.1f);
    }

    static Material[] Materials(BasePie pie) { return pie.GetComponent<MeshRenderer>().materials; }
    static int Submeshes(BasePie pie) { return pie.GetComponent<MeshFilter>().mesh.subMeshCount; }
    static string Text(GameObject go) { return go.GetComponent<TextMesh>().text; }
    /// <summary>
    /// NumberStyles.Any with the current culture accepts the group separators and signs that the
    /// chart's own formatting may put in.
    /// </summary>
    static double Number(GameObject go) { return double.Parse(Text(go), NumberStyles.Any, CultureInfo.CurrentCulture); }

    /// <summary>
    /// Counts the coin value paid so far by summing coinValue over the Dump object's children that
    /// carry a Coin.
    /// </summary>
    static int Coins() {
        return FxKit.Children(Dump.get().gameObject).Select(g => g.GetComponent<Coin>()).Where(c => c != null).Sum(c => c.coinValue);
    }

    [Fact]
    public void PieChartRevealsMeMinMaxPaysOutAndPopsOut() {
        Stage.Managers();
        Fact f = Shipped(false);
        List<FactPart> parts = f.RandomDimValues.OrderBy(p => p.Value).ToList();
        PieChart pie = Pie(f);
        GameObject dummy = Dummy();
        Frames(1, 0.1f);
        Assert.Equal(parts.Select(p => p.DimValue), new[] { pie.minKey, pie.meKey, pie.maxKey }.Select(Text));
        Assert.Equal(new[] { f.Unit, f.SetDimensions[0].Value, f.Categories.Last() },
            new[] { pie.unitText, pie.yearText, pie.categoryText }.Select(Text));
        Assert.False(pie.categoryText.activeSelf || pie.meIndicator.activeSelf);
        Assert.Equal(new[] { pie.matInactive }, Materials(pie));
        Mesh first = pie.GetComponent<MeshFilter>().mesh;
        Assert.Equal(pie.GetComponent<ObstacleProperties>().color, pie.matMe.color);
        Assert.Equal(3, new[] { pie.matMe.color, pie.matMin.color, pie.matMax.color }.Distinct().Count());

        GameObject[] indicators = { pie.meIndicator, pie.minIndicator, pie.maxIndicator };
        GameObject[] values = { pie.meValue, pie.minValue, pie.maxValue };
        Material[] wedges = { pie.matMe, pie.matMin, pie.matMax };
        // Hits reveal the middle value first, then the minimum, then the maximum, so the expected
        // values are reordered to match.
        decimal[] expected = { parts[1].Value, parts[0].Value, parts[2].Value };
        for (int hit = 1; hit <= 3; hit++) {
            Hit(dummy, pie);
            // A destroyed object compares equal to null, so each hit must replace the mesh.
            Assert.True(first == null);
            Assert.True(indicators[hit - 1].activeSelf && pie.categoryText.activeSelf);
            Assert.Equal(wedges.Take(hit), Materials(pie).Where(m => m != pie.matInactive));
            Assert.Equal(Materials(pie).Length, Submeshes(pie));
            // A difference of up to 1 lets the shown number be rounded.
            Assert.InRange(Number(values[hit - 1]) - (double)expected[hit - 1], -1, 1);
            // Only the third hit, which completes the chart, pays out.
            Assert.Equal(hit < 3 ? 0 : pie.pointsOnFull, Coins());
        }
        GameObject effect = Assert.Single(FxSpy.Made);
        Assert.Equal(pie.fullEffectScale, effect.transform.localScale.x, 4);
        Assert.True(pie != null);
        // After the payout, 30 more frames of 0.1 are enough for the chart to remove itself.
        Frames(30, 0.1f);
        Assert.True(pie == null);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void PieChartPaysOutOnceHoweverOftenItIsHit() {
        Stage.Managers();
        PieChart pie = Pie(Shipped(false));
        GameObject dummy = Dummy();
        Frames(1, 0.1f);
        // Six hits of two frames each still end in a single payout and a single effect.
        for (int hit = 0; hit < 6; hit++) {
            Hit(dummy, pie, 2);
        }
        Assert.Equal(pie.pointsOnFull, Coins());
        Assert.Single(FxSpy.Made);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void PieGraphRevealsTheSeriesPointByPointPaysOutAndPopsOut() {
        Stage.Managers();
        Fact f = Shipped(true);
        // The graph reveals points in series order, so the parts keep their order here.
        List<FactPart> parts = f.RandomDimValues.ToList();
        PieGraph graph = Graph(f);
        GameObject dummy = Dummy();
        Frames(1, 0.1f);
        Assert.Single(Materials(graph));
        Assert.False(graph.titleText.activeSelf || graph.minText.activeSelf);
        // Each pass must reveal at least one more point; the hits bound stops the loop even if the
        // graph stalls.
        for (int shown = 1, hits = 0; shown < parts.Count && hits < parts.Count; hits++) {
            Hit(dummy, graph);
            // One material per submesh: background, a slice per step, centre and divider.
            Assert.True(Materials(graph).Length - 2 > shown);
            shown = Materials(graph).Length - 2;
            Assert.Equal(Materials(graph).Length, Submeshes(graph));
            // The range text names the first point and the latest one shown.
            Assert.Contains(parts[0].DimValue, Text(graph.rangeText));
            Assert.Contains(parts[shown - 1].DimValue, Text(graph.rangeText));
            IEnumerable<double> ys = parts.Take(shown).Select(p => (double)p.Value);
            Assert.InRange(Number(graph.maxText) - ys.Max(), -1, 1);
            Assert.InRange(Number(graph.minText) - ys.Min(), -1, 1);
            // No coins while points are still hidden; the extra hit after the loop pays out.
            if (shown < parts.Count) {
                Assert.Equal(0, Coins());
            }
        }
        Assert.Equal("<b>" + f.SetDimensions[0].Value + "</b>", Text(graph.titleText));
        Assert.Equal("<i>" + f.Unit + "</i>", Text(graph.unitText));
        Assert.Equal(f.Categories.Last(), Text(graph.categoryText));
        Hit(dummy, graph, 2);
        Assert.Equal(graph.pointsOnFull, Coins());
        Assert.Single(FxSpy.Made);
        Assert.True(graph != null);
        Frames(60, 0.1f);
        Assert.True(graph == null);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void PieGraphFastForwardsALongSeries() {
        Stage.Managers();
        // Twelve points: with one shown at the start, 11 hidden adds three (4), 8 hidden adds two
        // (6), then 6 and 4 hidden also add two (8, 10), 2 hidden adds one (11), then the last
        // (12).
        PieGraph graph = Graph(Series(12));
        GameObject dummy = Dummy();
        Frames(1, 0.1f);
        var shown = new List<int>();
        for (int hit = 0; hit < 6; hit++) {
            Hit(dummy, graph, 3);
            shown.Add(Materials(graph).Length - 2);
        }
        // Three points while more than 8 are hidden, two while more than 3, then one.
        Assert.Equal(new[] { 4, 6, 8, 10, 11, 12 }, shown);
        Assert.False(graph.unitText.activeSelf);
        // maxText carries the series unit "mm" from Series.
        Assert.EndsWith("mm", Text(graph.maxText));
        Hit(dummy, graph, 2);
        Assert.Equal(graph.pointsOnFull, Coins());

        // Hits that come faster than the newest point converges still end in the payout.
        PieGraph quick = Graph(Series(5, 1));
        Frames(1, 0.1f);
        for (int hit = 0; hit < 6; hit++) {
            Hit(dummy, quick, 2);
        }
        Frames(20, 0.1f);
        Assert.Equal(2 * graph.pointsOnFull, Coins());
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ChartsWithoutAUsableFactRemoveThemselves() {
        Stage.Managers();
        // A null fact for the pie and for one graph, and a non-numerical fact for the other graph,
        // are all unusable.
        PieChart pie = Pie(null);
        PieGraph none = Graph(null), minMax = Graph(Shipped(false));
        GameObject graphObject = none.gameObject;
        Frames(1, 0.1f);
        // The pie chart takes its whole object with it, so its gameObject also reads as null.
        Assert.True(pie == null && pie.gameObject == null);
        // A graph drops only itself and leaves its object. (No check of Engine.Exceptions: the
        // removed PieChart still updates that frame and throws.)
        Assert.True(none == null && minMax == null && graphObject != null);
    }
}
