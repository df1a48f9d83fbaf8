using System;
using Fenrirex.BulletML;
using Fenrirex;
using UnityEngine;

namespace Fenrirex.Shmupfest {
  /// <summary>
  /// Enemy behaviour.
  /// </summary>
  /// 
  /// <seealso cref="GenericEnemyScript"/>
  /// <seealso cref="BossScript"/>
  [RequireComponent(typeof(BehaviorScript))]
  public sealed class EnemyScript : GenericEnemyScript {
    private BehaviorScript behavior;
    private WaveScript parentWave;

    protected override void AwakeMe() {
      behavior = GetComponent<BehaviorScript>();
    }

    // Make enemy spawn.
    public override void Spawn(bool spread) {
      base.Spawn(spread);
      // Looked up here, as the wave sets the parent after Awake. This is null when no parent
      // carries a WaveScript.
      parentWave = transform.GetComponentInParent<WaveScript>();
      // Only a spread spawn notifies the wave.
      if(spread && parentWave != null) {
        // is part of a wave, spawn them now so we don't have to iterate by Update.
        parentWave.TriggerWave(this);
      }
    }
    
    protected override void DisableMe() {
      base.DisableMe();
      behavior.enabled = false;
    }

    protected override void EnableMe() {
      base.EnableMe();
      behavior.enabled = true;
    }

    protected override void UpdateSpawned() {
      bool isOutsideLimit = false;
      if (behavior != null) {
        // The enemy is removed when its behavior ends, or once it has been fully visible and then
        // leaves the scrolling trigger area.
        isOutsideLimit = behavior.IsEnded;
        if (wasOnScreen) {
          if(!PlayerScript.Scrolling.Trigger.Contains(transform.position)) {
            isOutsideLimit = true;
          }
        }
      } else {
        // Without a behavior, the enemy is removed once it has been fully on screen and no longer
        // is.
        isOutsideLimit = wasOnScreen && !isOnScreen;
      }

      if(isOutsideLimit) {
        Destroy(gameObject);
      }
    }

    protected override void Destroyed(HealthScript h) {
      // Shake, explosion and sound happen only on a kill. Shake strength and duration grow with
      // sprite size.
      if (health.hp <= 0) {
        switch (definition.type) {
          case SpriteType.Small:
            CameraShaker.ShakeCamera(0.15f, 0.1f);
            break;
          case SpriteType.Medium:
            CameraShaker.ShakeCamera(0.4f, 0.15f);
            break;
          case SpriteType.Large:
            CameraShaker.ShakeCamera(0.6f, 0.3f);
            break;
          case SpriteType.Fat:
            CameraShaker.ShakeCamera(0.7f, 0.4f);
            break;
          case SpriteType.Boss:
            CameraShaker.ShakeCamera(1.0f, 1.0f);
            break;
        }
        SpecialEffectsBank.MakeEffect("explosion1", transform.position);
        // The sound name is built from the type, e.g. "explosion_Small".
        SoundsBank.PlaySound("explosion_"+definition.type);
      }
      
      base.Destroyed(h);
    }

    /// <summary>
    /// Defines an external sprite definition for this enemy.
    /// </summary>
    /// <param name="spriteDefinition">Sprite definition.</param>
    public void ApplySprite(SpriteDefinition spriteDefinition) {
      definition = spriteDefinition;
      // Only the first sprite renderer gets the new sprite. With no renderers, only the definition
      // changes.
      if (sprites.Length > 0) {
        var firstSprite = sprites[0];
        firstSprite.sprite = spriteDefinition.sprite;
      }
    }
  }
}
