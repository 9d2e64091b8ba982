/*
 * Gives a level object its hit points, its reactions to hits and its appear and vanish animations.
 * Start records the base position, scale and rotation, then calls PopIn. HandleHit lowers health
 * and swaps damage sprites. It then either plays hit feedback and raises Hit, or pays out, spawns
 * effects and drops, and raises Destroyed. Update runs the optional lifetime, the hit shake and
 * the scale and rotation animation. It raises Spawned when a pop-in ends and Destroyed when a
 * pop-out ends; without popupAnimated, Spawned is raised straight from Start.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ObstacleProperties : MonoBehaviour {

  public event EventHandler Spawned;
  public event EventHandler Hit;
  public event EventHandler Destroyed;

  public Color color = Color.white;

  public int health;
  public bool indistructable = false;
  public bool hitKillsPlayer = false;
  public int pointsForHit = 0;
  public int pointsForDestroy;
  public float hitShake;
  public float hitCameraShake;
  public float destroyCameraShake;
  public bool hitResetsMultiplier;
  public bool destroyIncreasesMultiplier;
  public List<GameObject> drops;
  public float dropChance = 0f;

  public float scaleCorrection = 0.90625f;

  public List<AudioClip> hitSounds;
  public List<AudioClip> destorySounds;
  public List<AudioClip> popupSounds;
  public List<AudioClip> popoutSounds;
  public GameObject wonHitEffect;
  public GameObject hitEffect;
  public float hitEffectScale;
  public GameObject destroyEffect;
  public float destroyEffectScale;

  public List<Sprite> spritesDamage0;
  public List<Sprite> spritesDamage1;
  public List<Sprite> spritesDamage2;
  public List<Sprite> spritesDamage3;

  public bool random90deg = false;

  public bool popupAnimated = false;

  public bool hasLifetime;
  public float minLifeTime = 20f;
  public float maxLifeTime = 30f;
  /// <summary>
  /// Seconds left before a lifetime pop-out; it is set to float.MaxValue once that fires, so it
  /// fires only once.
  /// </summary>
  private float lifeTime;
  private Vector3 basePosition;
  private Vector3 baseScale;
  private Quaternion baseRotation;
  private Vector3 animScale;
  private float animRotation;
  private bool poppingOut;
  private bool animating;
  private float animScaleDuration;
  private float animRotationDuration;
  private float animMaxDuration;
  /// <summary>
  /// Seconds since the animation began; negative values are a random start delay.
  /// </summary>
  private float animTime;
  private float shake;

  private int damage;
  /// <summary>
  /// One random variant index shared by all damage sprite lists, so each list needs at least as
  /// many entries as spritesDamage0.
  /// </summary>
  private int spriteIndex;
  private SpriteRenderer sr;

  private float immune;

  void Start() {
    lifeTime = UnityEngine.Random.Range(minLifeTime, maxLifeTime);
    // Shaking moves around basePosition, and the animations run from or to baseScale and
    // baseRotation, all captured before the optional quarter turn below.
    basePosition = this.transform.position;
    baseScale = this.transform.localScale;
    baseRotation = this.transform.rotation;
    if (this.renderer is SpriteRenderer && color != Color.white) {
      this.renderer.material.color = color;
    }
    sr = this.GetComponent<SpriteRenderer>();
    if (spritesDamage0.Count > 0) {
      spriteIndex = UnityEngine.Random.Range(0, spritesDamage0.Count);
      if (sr != null) {
        sr.sprite = spritesDamage0[spriteIndex];
      }
    }

    if (random90deg) {
      // Adds 0, 90, 180 or 270 degrees, since the int Range excludes 4.
      this.transform.eulerAngles = this.transform.eulerAngles + new Vector3(0, 0, UnityEngine.Random.Range(0,4) * 90);
    }

    PopIn();
  }

  public void PopIn() {
    if (popupAnimated) {
      animating = true;
      poppingOut = false;
      // Each obstacle waits 0.1 to 1.5 seconds before growing, so a level appears piece by piece;
      // animScale equals the current scale, so baseScale - animScale in Update is zero when PopIn
      // runs from Start.
      animTime = -UnityEngine.Random.Range(.1f, 1.5f);
      animRotation = this.transform.eulerAngles.z + UnityEngine.Random.Range(-180f, 180f);
      animScale = this.transform.localScale - Vector3.zero;
      animScaleDuration = UnityEngine.Random.Range(.1f, .4f);
      animRotationDuration = animScaleDuration + UnityEngine.Random.Range(-.1f, .1f);
      animMaxDuration = Mathf.Max(animScaleDuration, animRotationDuration);
    }
    else {
      OnSpawned();
    }
  }

  public void PopOut(bool rightaway = false, bool force = false) {
    if (popupAnimated || force) {
      popupAnimated = true;
      animating = true;
      poppingOut = true;
      // rightaway starts shrinking this frame, otherwise after the same random delay as PopIn;
      // force animates even when popupAnimated was off.
      animTime = rightaway ? 0 : -UnityEngine.Random.Range(.1f, 1.5f);
      animRotation = this.transform.eulerAngles.z + UnityEngine.Random.Range(-180f, 180f);
      animScale = Vector3.zero;
      animScaleDuration = UnityEngine.Random.Range(.1f, .4f);
      animRotationDuration = animScaleDuration + UnityEngine.Random.Range(-.1f, .1f);
      animMaxDuration = Mathf.Max(animScaleDuration, animRotationDuration);
    }
  }

  public bool HandleHit(Vector3 hit, SpaceShipDummy player) { // propagates onto camera
    int event_type = 0;
    int beforeHealth = health;
    int hitDamage = 1;
    if (!indistructable) {
      // A nitro hit takes two points, and the clamp keeps health at 0 so hitDamage is the real
      // loss: health 1 with nitro drops to 0 with hitDamage 1. Indestructible obstacles keep their
      // health and count as a hit of 1.
      health--;
      if (player.spaceShip.IsNitro()) {
        health -= 1;
      }
      health = Mathf.Max(health, 0);
      hitDamage = beforeHealth - health;
      damage += hitDamage;

      if (health == 0) {
        event_type = 1;
      }

      if (spritesDamage0.Count > 0) {
        // Sprites change only at exactly 1, 2 or 3 total damage; later hits keep the third.
        switch(damage) {
          case 1: {
            if (spritesDamage1.Count > 0) {
              sr.sprite = spritesDamage1[spriteIndex];
            }
          } break;
          case 2: {
            if (spritesDamage2.Count > 0) {
              sr.sprite = spritesDamage2[spriteIndex];
            }
          } break;
          case 3: {
            if (spritesDamage3.Count > 0) {
              sr.sprite = spritesDamage3[spriteIndex];
            }
          } break;
        }
      }
    }
    switch (event_type) {
      case 0: {
        if (hitResetsMultiplier) {
          Score.get().ResetMultiplier();
        }
        if (pointsForHit != 0) {
          CoinManager.get().SpawnCoins(pointsForHit * hitDamage, hit);
        }
        SoundManager.get().PlayPitchyRandom(hitSounds, false);
        CameraManager.get().Shake(hitCameraShake);
        if (Game.IsWon && wonHitEffect != null) {
          GameObject effect = (GameObject)GameObject.Instantiate(wonHitEffect);
          effect.transform.position = hit;
          effect.transform.localScale = hitEffectScale * effect.transform.localScale;
          Dump.me(effect);
        }
        else if (hitEffect != null) {
          GameObject effect = (GameObject)GameObject.Instantiate(hitEffect);
          effect.transform.position = hit;
          effect.transform.localScale = hitEffectScale * effect.transform.localScale;
          Dump.me(effect);
        }
        // Returns before the obstacle shakes or raises Hit.
        if (hitKillsPlayer && !Game.IsWon) {
          Game.get().KillPlayer();
          return false;
        }
        if (hitShake > 0) { Shake(1); }

        OnHit();
        break;
      }

      case 1: {
        if (destroyIncreasesMultiplier) {
          Score.get().IncreaseMultiplier();
        }
        if (pointsForDestroy != 0) {
          CoinManager.get().SpawnCoins(pointsForDestroy, this.transform.position);
        }
        // Damage beyond the first point of the killing hit still pays hit coins: health 2 with
        // nitro gives pointsForDestroy plus one pointsForHit.
        if (pointsForHit != 0 && hitDamage > 1) {
          CoinManager.get().SpawnCoins(pointsForHit * (hitDamage-1), hit);
        }
        SoundManager.get().PlayPitchyRandom(destorySounds, false);
        CameraManager.get().Shake(destroyCameraShake);
        if (destroyEffect != null) {
          GameObject effect = (GameObject)GameObject.Instantiate(destroyEffect);
          effect.transform.position = this.transform.position;
          effect.transform.localScale = destroyEffectScale * effect.transform.localScale;
          effect.particleSystem.startColor = color;
          Dump.me(effect);
        }
        // drops must not be empty whenever dropChance is above 0.
        if (dropChance > 0 && UnityEngine.Random.Range(0f, 1f) < dropChance) {
          GameObject prefab = drops[UnityEngine.Random.Range(0, drops.Count)];
          GameObject drop = (GameObject)GameObject.Instantiate(prefab);
          drop.transform.position = this.transform.position;
          drop.transform.localScale = destroyEffectScale * drop.transform.localScale;
          Dump.me(drop);
        }
        // Unity removes the object at the end of the frame, so Destroyed listeners still get a
        // live sender.
        GameObject.Destroy(gameObject);
        OnDestroyed();
        break;
      }
    }

    return false;
  }

  public void Shake(float amount) {
    shake = amount;
  }

  protected void OnSpawned() {
    if (Spawned != null) { Spawned(this, EventArgs.Empty); }
  }
  protected void OnHit() {
    if (Hit != null) { Hit(this, EventArgs.Empty); }
  }
  protected void OnDestroyed() {
    if (Destroyed != null) { Destroyed(this, EventArgs.Empty); }
  }

  void Update() {
    lifeTime -= Time.deltaTime;
    if (lifeTime < 0 && hasLifetime) {
      lifeTime = float.MaxValue;
      PopOut(true, true);
    }
    if (shake > 0) {
      Vector3 shakeVector = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
      // Picks a random direction scaled by shake and hitShake. shake loses min(1, 20·dt) of itself
      // each frame, about a third per frame at 60 fps, and drops to 0 when a frame lasts 0.05 s or
      // more.
      shakeVector = shakeVector.normalized * shake * hitShake;
      this.transform.position = basePosition + shakeVector;
      shake = shake - shake * Mathf.Min(1f, 20 * Time.deltaTime);
    }

    if (animating) {
      // Clamping holds the start pose during the negative delay and the end pose after each
      // duration.
      var clampedScaleTime = Mathf.Max(0, Mathf.Min(animTime, animScaleDuration));
      var clampedRotationTime = Mathf.Max(0, Mathf.Min(animTime, animRotationDuration));
      if (poppingOut) {
        this.transform.localScale = Ease.oCubic(clampedScaleTime, baseScale, animScale - baseScale, animScaleDuration);
        this.transform.eulerAngles = V.z(baseRotation.eulerAngles, Ease.oCubic(clampedRotationTime, baseRotation.eulerAngles.z, animRotation, animRotationDuration));
      }
      else {
        this.transform.localScale = Ease.oCubic(clampedScaleTime, baseScale - animScale, animScale, animScaleDuration);
        this.transform.eulerAngles = V.z(baseRotation.eulerAngles, Ease.oCubic(clampedRotationTime, baseRotation.eulerAngles.z - animRotation, animRotation, animRotationDuration));
      }

      // The check uses animTime before this frame's increment, after the end pose has already been
      // applied above.
      if (animTime > animMaxDuration) {
        animating = false;
        if (poppingOut) {
          Debug.Log("DIEE!!!!");
          OnDestroyed();
          GameObject.Destroy(gameObject);
        }
        else {
          OnSpawned();
        }
      }

      // Catches the frame in which the delay runs out, so the appear or vanish sound plays once at
      // the visible start; with rightaway, animTime starts at 0 and the sound plays on the first
      // frame.
      bool waiting = animTime <= 0;

      animTime += Time.deltaTime;

      if (waiting && animTime > 0) {
        if (poppingOut) {
          SoundManager.get().PlayPitchyRandom(popoutSounds, true);
        }
        else {
          SoundManager.get().PlayPitchyRandom(popupSounds, true);
        }
      }

    }
  }
}
