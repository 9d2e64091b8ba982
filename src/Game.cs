using UnityEngine;
using System;

using Levels = Assets.Levels;

/// <summary>
/// Singleton game controller: reads the level list, has ObstacleManager load and build each level,
/// and keeps the player's lives. A cleared level wins and the next one is built; losing the last
/// life is a game over and the same level is played again.
/// </summary>
public class Game : MonoBehaviour {
  private static Game myself;

  public event EventHandler GameStarted;
  public event EventHandler GameWon;
  public event EventHandler GameOver;
  public event EventHandler PlayerDied;

  public int health = 3;
  public SpaceShip ship;
  public string levelsAsset = "levels";
  public float nextLevelDelay = 3f;

  private int startHealth;
  private Levels.LevelResources levels;
  private int levelIndex;
  private bool isOver;
  private float restartTimer = -1f;

  public static Game get() {
    return myself;
  }

  public static int Health {
    get { return myself.health; }
  }

  public static bool IsWon { get; private set; }

  void Awake() {
    myself = this;
    startHealth = health;
  }

  void Start() {
    ObstacleManager.get().Clear += Game_Clear;
    levels = Levels.LevelResourceHelper.ReadLevels(levelsAsset);
    PlayLevel();
  }

  void Update() {
    if (restartTimer < 0f) {
      return;
    }
    restartTimer -= Time.deltaTime;
    if (restartTimer < 0f) {
      if (isOver) {
        // After a game over the same level is played again with full health.
        isOver = false;
        health = startHealth;
      }
      else {
        levelIndex = (levelIndex + 1) % levels.Levels.Count;
      }
      ObstacleManager.get().ResetLevel();
      PlayLevel();
    }
  }

  private void PlayLevel() {
    Levels.LevelResource level = levels.Levels[levelIndex];
    Debug.Log("Level " + level.Id + ": " + level.Name);
    ObstacleManager.get().LoadLevel(level.FactFile, level.LevelMap, level.LevelLinker);
    ObstacleManager.get().BuildLevel();
  }

  /// <summary>
  /// Called by ObstacleManager when a level is built: the level is no longer won.
  /// </summary>
  public void StartGame() {
    IsWon = false;
    if (GameStarted != null) { GameStarted(this, EventArgs.Empty); }
  }

  /// <summary>
  /// Costs a life and puts the ship back on the mothership; the last life lost is a game over.
  /// </summary>
  public void KillPlayer() {
    health = Math.Max(0, health - 1);
    if (PlayerDied != null) { PlayerDied(this, EventArgs.Empty); }
    ship.Attach();
    if (health <= 0 && !isOver) {
      isOver = true;
      restartTimer = nextLevelDelay;
      Debug.Log("GAME OVER");
      if (GameOver != null) { GameOver(this, EventArgs.Empty); }
    }
  }

  void Game_Clear(object sender, EventArgs e) {
    // The clearing away after a game over ends in Clear too; that is no win.
    if (IsWon || isOver) {
      return;
    }
    IsWon = true;
    restartTimer = nextLevelDelay;
    if (GameWon != null) { GameWon(this, EventArgs.Empty); }
  }
}
