// Test fixture doing the engine's part: builds the singletons and placeholder assets the game code calls.
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Stage {
    /// <summary>
    /// Engine.Reset, then: "Camera" (Camera, CameraManager, child "Flash" with SpriteRenderer and
    /// CameraFlash as its flash), Dump, SoundManager, CoinManager (coin prefab: Coin, Collider2D,
    /// SpriteRenderer, collectEffect prefab), JumpTextManager (jump-text prefab: TextMesh,
    /// JumpText, Jumper); one frame runs their Starts so the singletons are set.
    /// </summary>
    public static void Managers() {
        Engine.Reset();
        var cam = new GameObject("Camera");
        cam.AddComponent<Camera>();
        var flash = new GameObject("Flash");
        flash.AddComponent<SpriteRenderer>();
        flash.transform.parent = cam.transform;
        cam.AddComponent<CameraManager>().flash = flash.AddComponent<CameraFlash>();
        new GameObject("Dump").AddComponent<Dump>();
        new GameObject("Sound").AddComponent<SoundManager>();

        GameObject coin = GameObject.Prefab("Coin");
        coin.AddComponent<SpriteRenderer>();
        coin.AddComponent<Collider2D>();
        coin.AddComponent<Coin>().collectEffect = GameObject.Prefab("CollectEffect");
        new GameObject("Coins").AddComponent<CoinManager>().coin = coin;

        GameObject jump = GameObject.Prefab("JumpText");
        jump.AddComponent<TextMesh>();
        jump.AddComponent<JumpText>();
        jump.AddComponent<Jumper>();
        new GameObject("JumpTexts").AddComponent<JumpTextManager>().jumpText = jump;
        Engine.Frame(0.02f);
    }

    /// <summary>
    /// A Game whose behaviour is disabled (it wakes, so Game.get() works, but never starts, so
    /// no level loads), and "Score" (Score, MeshRenderer, maxMultiplier 4) with child TextMesh
    /// objects "Points", "Multiplier" and "Lives"; one frame runs Score's Start.
    /// </summary>
    public static Score Score() {
        new GameObject("Game").AddComponent<Game>().enabled = false;
        var go = new GameObject("Score");
        go.AddComponent<MeshRenderer>();
        Score score = go.AddComponent<Score>();
        score.maxMultiplier = 4;
        score.goTextPoints = Text("Points", go);
        score.goTextMultiplier = Text("Multiplier", go);
        score.lifeCounter = Text("Lives", go);
        Engine.Frame(0.02f);
        return score;
    }

    static GameObject Text(string name, GameObject parent) {
        var go = new GameObject(name);
        go.AddComponent<TextMesh>();
        go.transform.parent = parent.transform;
        return go;
    }
}
