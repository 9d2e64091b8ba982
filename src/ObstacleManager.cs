/*
 * Keeps the obstacles of one level. LoadLevel builds a grid level from three text sources, and
 * BuildSparseLevel instantiates a prefab for each level object and subscribes to its events. Their
 * Spawned and Destroyed events then drive Built, Clear and PercentComplete. obstacles and
 * obstaclesInLevel pair each spawned component with its level object, so a destroyed one also
 * leaves the level. A single instance registers itself in Awake and is reached through get(), and
 * winning or losing the game pops every obstacle out.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using Levels = Assets.Levels;

public class ObstacleManager : MonoBehaviour {
  private static ObstacleManager myself;

  public event EventHandler Clear;
  public event EventHandler Built;

  private Assets.Levels.Level lvl;
  private List<ObstacleProperties> obstacles = new List<ObstacleProperties>();
  /// <summary>
  /// Maps each spawned component to the level object it came from, so OnDestroyed can remove that
  /// object from lvl.
  /// </summary>
  private Dictionary<ObstacleProperties, Assets.Levels.LevelObject> obstaclesInLevel = new Dictionary<ObstacleProperties, Assets.Levels.LevelObject>();
  private int spawnedCount = 0;
  public Bounds levelBounds;

  public GameObject numFactObject;
  public GameObject minMaxFactObject;
  public GameObject normalObstacle;

  public Transform objectsParent;

  public int colors = 4;
  public float minColorDistance = .1f;
  private List<Color> generatedColors = new List<Color>();
  private int factCount;

  public static ObstacleManager get() {
    return myself;
  }

  void Awake() {
    myself = this;
  }

  void Start() {
    Game.get().GameWon += ObstacleManager_GameWon;
    Game.get().GameOver += ObstacleManager_GameOver;
  }

  void ObstacleManager_GameOver(object sender, System.EventArgs e) {
    ClearLevel();
  }

  void ObstacleManager_GameWon(object sender, System.EventArgs e) {
    ClearLevel();
  }

  public void LoadLevel(string factSource, string levelMap, string levelLinker, bool forceBothFactTypes = false) {

    lvl = Levels.LevelHelper.GenerateLevel(levelMap, factSource, levelLinker);

    // make sure levels with several facts hold both fact types
    IEnumerable<Levels.FactLevelObject> facts = lvl.Objects.OfType<Levels.FactLevelObject>();
    // The first fact is removed to free a slot. Facts are then added at valid coordinates, and any
    // of the kind already present is removed again. This also retries when AddFact returns null,
    // and it goes on until the missing kind appears.
    if (facts.Count() > 1) {
      bool hasNumerical = facts.Any(f => f.Fact.FactIsNumerical);
      bool hasMinMax = facts.Any(f => !f.Fact.FactIsNumerical);

      if (!hasMinMax || !hasNumerical) {
        Levels.FactLevelObject replace = facts.First();
        lvl.RemoveObject(replace);

        while (!hasNumerical) {
          Levels.FactLevelObject added = lvl.AddFact(Levels.LevelHelper.FACT_SIZE, lvl.GetValidCoordinates(Levels.FactLevelObject.GetObjectLayout(Levels.LevelHelper.FACT_SIZE)), true);
          if (added != null) {
            if (added.Fact.FactIsNumerical) {
              hasNumerical = true;
            }
            else {
              lvl.RemoveObject(added);
            }
          }
        }

        while (!hasMinMax) {
          Levels.FactLevelObject added = lvl.AddFact(Levels.LevelHelper.FACT_SIZE, lvl.GetValidCoordinates(Levels.FactLevelObject.GetObjectLayout(Levels.LevelHelper.FACT_SIZE)), true);
          if (added != null) {
            if (!added.Fact.FactIsNumerical) {
              hasMinMax = true;
            }
            else {
              lvl.RemoveObject(added);
            }
          }
        }
      }
    }

    Debug.Log(lvl.NiceBlockMap());
  }

  public void BuildLevel() {
    BuildSparseLevel(1);
  }

  public void BuildSparseLevel(float sparsity) {
    Game.get().StartGame();
    obstacles.Clear();
    spawnedCount = 0;
    factCount = 0;
    GenerateColors();
    foreach (Levels.LevelObject lo in lvl.Objects) {
      ObstacleProperties op = null;

      if (lo is Levels.FactLevelObject) {
        op = SpawnFact(lo as Levels.FactLevelObject);
      }
      else if (lo is Levels.DiamondLevelObject) {
        // Facts always spawn; each diamond is skipped when a draw in [0, 1] exceeds sparsity, so 1
        // spawns all of them and 0.7 skips about three in ten.
        if (UnityEngine.Random.Range(0f, 1f) > sparsity) {
          continue;
        }
        op = SpawnNormalObstacle(lo as Levels.DiamondLevelObject);
      }

      if (op != null) {
        obstacles.Add(op);
        obstaclesInLevel.Add(op, lo);
      }
    }
  }

  private void GenerateColors() {
    generatedColors.Clear();
    for (int i = 0; i < colors; i++) {
      Color newColor = HSVColor.RandomH(.8f, 1f).ToColor();
      while (isColorTooClose(newColor)) {
        newColor = HSVColor.RandomH(.8f, 1f).ToColor();
      }
      generatedColors.Add(newColor);
    }
  }

  private bool isColorTooClose(Color tester) {
    float min = 4;
    foreach (Color test in generatedColors) {
      min = Mathf.Min(min, Vector2.Distance(V.color(tester), V.color(test)));
    }
    return min <= minColorDistance;
  }

  public Vector3 DerivePosition(Levels.LevelObject lo) {
    // Cells are square, with their width fitted to the bounds: bounds 20 wide and Width 10 give 2
    // units per cell, so grid (3, 4) lands at min + (6, 8, 0).
    float cellWidth = levelBounds.size.x / lvl.Width;
    float cellHeight = cellWidth;
    return levelBounds.min + new Vector3(cellWidth * lo.XCoord, cellHeight * lo.YCoord, 0);
  }

  public void ClearLevel() {
    foreach (ObstacleProperties op in obstacles) {
      // Setting popupAnimated makes PopOut animate even obstacles that appeared without animation;
      // the Destroyed event, and with it removal from obstacles, comes in a later Update, not
      // during this loop.
      op.popupAnimated = true;
      op.PopOut();
    }
  }

  public void ResetLevel() {
    foreach (ObstacleProperties op in obstacles) {
      // Destroying directly raises no Destroyed event, so the lists are emptied by hand here.
      GameObject.Destroy(op.gameObject);
    }

    obstacles.Clear();
    obstaclesInLevel.Clear();

    lvl = null;
    spawnedCount = 0;
  }

  public ObstacleProperties SpawnFact(Levels.FactLevelObject flo) {
    return SpawnFact(DerivePosition(flo), flo.Size, flo.Fact, flo.Header);
  }

  /// <summary>
  /// color is the level object's Header and picks a palette entry modulo colors; the fact sits one
  /// unit along -Z from its cell.
  /// </summary>
  public ObstacleProperties SpawnFact(Vector3 position, float scale, Assets.FactLib.Fact f, int color) {
    GameObject fact;
    if (f.FactIsNumerical) {
      fact = (GameObject)Instantiate(numFactObject);
      fact.transform.localScale = 1.2f * numFactObject.transform.localScale;
      var pi = fact.GetComponent<PieGraph>();
      pi.f = f;
    }
    else {
      fact = (GameObject)Instantiate(minMaxFactObject);
      fact.transform.localScale = 1.2f * minMaxFactObject.transform.localScale;
      var pi = fact.GetComponent<PieChart>();
      pi.f = f;
    }
    fact.transform.position = position + Vector3.back;
    fact.transform.parent = objectsParent;
    var op = fact.GetComponent<ObstacleProperties>();
    op.Destroyed += OnDestroyed;
    op.Spawned += OnSpawned;
    op.color = generatedColors[color % colors];
    factCount++;

    return op;
  }

  public ObstacleProperties SpawnNormalObstacle(Levels.DiamondLevelObject dlo) {
    return SpawnNormalObstacle(DerivePosition(dlo), dlo.Size, dlo.Header);
  }

  public ObstacleProperties SpawnNormalObstacle(Vector3 position, float scale, int color) {
    GameObject obstacle = (GameObject)Instantiate(normalObstacle);

    var op = obstacle.GetComponent<ObstacleProperties>();
    // Size shrinks by scaleCorrection per doubling: scale 4 gives power 2 and 0.90625² × 4 ≈ 3.29
    // times the prefab scale, with health 4.
    float power = Mathf.Log(scale, 2);
    obstacle.transform.position = position;
    obstacle.transform.localScale = Mathf.Pow(op.scaleCorrection, power) * scale * normalObstacle.transform.localScale;
    obstacle.transform.parent = objectsParent;

    op.health = (int)scale;

    op.Destroyed += OnDestroyed;
    op.Spawned += OnSpawned;
    op.color = generatedColors[color % colors];

    return op;
  }

  void OnDestroyed(object sender, System.EventArgs e) {
    if (sender is ObstacleProperties) {
      obstacles.Remove(sender as ObstacleProperties);
      lvl.RemoveObject(obstaclesInLevel[sender as ObstacleProperties]);
      if (obstaclesInLevel[sender as ObstacleProperties] is Levels.FactLevelObject) {
        factCount--;
      }
      obstaclesInLevel.Remove(sender as ObstacleProperties);
      // Facts do not count toward clearing: with 3 left of which 2 are facts, destroying the last
      // diamond fires Clear, and it fires again on each later destroy while the count stays at or
      // below zero.
      if ((obstacles.Count - factCount) <= 0) {
        OnClear();
      }
    }
  }
  void OnSpawned(object sender, System.EventArgs e) {
    if (sender is ObstacleProperties) {
      spawnedCount++;
      // Built fires once every listed obstacle has reported Spawned, whether straight away or
      // after its pop-in animation.
      if (obstacles.Count == spawnedCount) {
        OnBuilt();
      }
    }
  }

  protected void OnClear() {
    Debug.Log("Level CLEAR! :D");
    if (Clear != null) { Clear(this, EventArgs.Empty); }
  }

  protected void OnBuilt() {
    Debug.Log("Level BUILT! :D");
    if (Built != null) { Built(this, EventArgs.Empty); }
  }

  public float PercentComplete {
    get {
      if (spawnedCount == 0) {
        return 0;
      }
      // With 10 spawned and 4 still listed this gives 0.6.
      return Mathf.Clamp01(1 - obstacles.Count / (float)spawnedCount);
    }
  }
}
