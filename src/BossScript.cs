using System;
using System.Collections;
using Fenrirex.BulletML;
using UnityEngine;

namespace Fenrirex.Shmupfest {
  /// <summary>
  /// Boss behaviour.
  /// </summary>
  public sealed class BossScript : GenericEnemyScript {
    /// <summary>
    /// Boss level. Can have custom behaviours.
    /// </summary>
    public int level = 1;
    /// <summary>
    /// Bar displayed at the top of the screen so the player can actually feel that
    /// he's attacking a boss.
    /// </summary>
    public Texture2D lifebar;
    /// <summary>
    /// Same as the health bar, but for the frame.
    /// </summary>
    public Texture2D lifebarFrame;
    /// <summary>
    /// Width of the health bar. The actual width of the bar may differ, because it's
    /// scaled depending on the display mode.
    /// </summary>
    public int barWidth = 80;
    /// <summary>
    /// Boss linear movement frequency in seconds.
    /// </summary>
    public float movingFrequencyInSeconds = 3.0f;
    /// <summary>
    /// Bonus GameObject, if not null, will be generated every <see cref="bonusRate"/> seconds.
    /// </summary>
    public GameObject bonus;
    /// <summary>
    /// Rate of bonus generation in seconds. Don't use a negative value.
    /// </summary>
    public float bonusRate;
    /// <summary>
    /// Called when the boss has been destroyed. Can be used in a level to know if the boss has been
    /// destroyed, or simply to free resources.
    /// </summary>
    public event Action OnObliteration;

    private MoveScript move;
    private Vector2 moveTarget;
    private bool isMoving = false;
    private bool hasStarted = false;

    protected override void AwakeMe() {
      move = GetComponent<MoveScript>();
      hasStarted = false;
    }

    protected override void EnableMe() {
      move.enabled = true;
      // Scrolling stays stopped for the whole fight and restarts only 3.5 seconds into the death
      // sequence.
      PlayerScript.Scrolling.Stop();

      // The entry target is 3 world units right of the current screen middle.
      moveTarget = Vector3Ex.CurrentMiddleScreen();
      moveTarget += new Vector2(3.0f,0.0f);
      
      isMoving = true;
      // The base enables the collider and shooting only after one second, so the boss can move in
      // before it can be hit or fire.
      StartCoroutine(Timer.Start(1.0f, () => { base.EnableMe(); }));
      StartCoroutine(GenerateBonuses());
    }

    protected override void DisableMe() {
      base.DisableMe();
      move.enabled = false;
      isMoving = false;
    }

    private IEnumerator GenerateBonuses() {
      while (true) {
        yield return new WaitForSeconds(bonusRate);
        // Once hp reaches zero, no more bonuses appear, but the loop keeps running until the
        // object is destroyed.
        if (bonus != null && health.hp > 0) {
          var bonusClone = Instantiate(bonus) as GameObject;
          bonusClone.transform.position = transform.position;
        }
      }
    }

    protected override void Destroyed(HealthScript h) {
      // remove all bullets
      var bullets = FindObjectsOfType<BulletScript>();
      foreach (var bullet in bullets) {
        Destroy(bullet.gameObject);
      }

      // destroy boss
      DisableMe();
      // Every sprite is tinted toward red during the death sequence.
      StartCoroutine(Interpolators.Linear(0,1.0f, 3.0f, step => {
        foreach(var sprite in sprites) {
          sprite.color = Color.Lerp(sprite.color, Color.red, step);
        }
      }, null));

      // explode boss sprites
      var durations = 4.0f;
      // Six explosions go off at 0, 0.5 … 2.5 seconds. Each is at a random point inside a random
      // sprite's bounds and shakes the camera for 4/16 = 0.25 seconds.
      for(var j=0; j < 6; j++) {
        StartCoroutine( Timer.Start(0.5f * j, () => {
          var randomSprite = sprites[UnityEngine.Random.Range(0, sprites.Length)];
          var randomPoint = RandomEx.GetVector2(randomSprite.bounds.min.x, randomSprite.bounds.max.x, randomSprite.bounds.min.y, randomSprite.bounds.max.y);
          SpecialEffectsBank.MakeEffect("explosionboss", randomPoint);
          CameraShaker.ShakeCamera(1.0f, durations / 16);
          SoundsBank.PlaySound("explosion_boss");
        }));
      }

      // The final blast comes at 3.5 seconds, after the last small one. It shakes for 2 seconds
      // and flashes for 0.4 seconds.
      StartCoroutine(Timer.Start(3.5f, () => {
        SpecialEffectsBank.MakeEffect("explosionboss", transform.position);
        CameraShaker.ShakeCamera(1.0f, durations/2);
        ScreenFlashs.Flash(durations / 10, 0.02f, new Color[] { Color.white, RandomEx.GetColor(), RandomEx.GetColor() });
        SoundsBank.PlaySound("player_explosion");
        PlayerScript.Scrolling.Restart();
        // refill player life and show bonus
        var player = FindObjectOfType<PlayerScript>();
        if (player != null) {
          player.health.HealAll();
          GUIScript.SetLives(player.health.hp);
          var bonus = SpecialEffectsBank.MakeEffect("bonus", player.transform.position);
          // The effect is parented to the player, so it follows them.
          bonus.transform.parent = player.transform;
        }
        // broadcast event
        if (OnObliteration != null) {
          // Listeners are notified before the boss object is destroyed.
          OnObliteration();
        }
        Destroy(gameObject);
      }));
    }

    /// <summary>
    /// The boss moves toward moveTarget until its collider covers that point. The first arrival
    /// starts a repeating timer that switches between moving and holding every
    /// movingFrequencyInSeconds.
    /// </summary>
    protected override void UpdateSpawned() {
      if (isMoving) {
        if(!collider2D.OverlapPoint(moveTarget)) {
          move.direction = Vector3.Normalize((Vector3)(moveTarget - (Vector2)transform.position));
        } else if (!hasStarted) {
          hasStarted = true;
          StartCoroutine(Timer.Start(movingFrequencyInSeconds, true, () => {
            if (health.hp > 0) {
              isMoving = !isMoving;
              if(isMoving) {
                // randomly jump in available screen
                moveTarget = Camera.main.ViewportToWorldPoint(RandomEx.GetVector2(0.7f, 0.95f, 0.1f, 0.9f));
              }
            }
          }));
        } else {
          // Later arrivals hold the boss still until the timer switches moving back on.
          isMoving = false;
        }
      } else {
        move.direction = Vector2.zero;
      }
    }

    private void OnGUI() {
      // Nothing is drawn when neither texture is set.
      if (lifebar == null && lifebarFrame == null) {
        return;
      }

      GUI.skin = Configuration.IsOnBorne ? GUIScript.BorneGuiSkin : GUIScript.GuiSkin;

      // boss hp
      var barWidth_2 = barWidth / 2;
      var ratio = health.hp / (float)health.StartHP;
      var posX = 0;
      var posY = 0;
      var ratioGUI = 1.0f;

      // position of sprites
      float spritesCenterX = 0.0f; 
      float spritesTopY = 0.0f;
      foreach(var sprite in sprites) {
        spritesCenterX += sprite.bounds.center.x;
        // The sprites' top is taken as the bounds center plus 90% of the height.
        spritesTopY = Mathf.Max(spritesTopY, sprite.bounds.center.y + sprite.bounds.size.y * 0.9f);
      }

      var cornerTopRightWorld = Camera.main.ViewportToWorldPoint(Vector3.one);

      spritesCenterX = spritesCenterX / (float)sprites.Length;
      // Screen y counts up from the bottom, while GUI y counts down from the top, so the point is
      // mirrored across the view's middle before the conversion.
      spritesTopY = cornerTopRightWorld.y + Camera.main.ViewportToWorldPoint(Vector3.zero).y - spritesTopY;

      // center on enemy
      Vector2 pos = Camera.main.WorldToScreenPoint(new Vector3(spritesCenterX, spritesTopY, 0));
      
      // Half of barWidth is subtracted, e.g. 40 for 80, to center the bar on the sprites.
      posX = (int)pos.x - barWidth_2;
      posY = (int)pos.y;
      
      int lifeBarHeight = (int)16;

      if ( Configuration.IsOnBorne ) {
        // On the borne display the bar is drawn at half size, e.g. 40×8 for a width of 80.
        ratioGUI = 0.5f;
      } 

      // The bar disappears once hp reaches zero.
      if (ratio > 0) {
        // The fill is inset 2 pixels on each side: at width 80 and half health it is (80-4)*0.5 =
        // 38. It is drawn first, so the frame lies on top.
        GUI.DrawTexture(new Rect(posX + 2, posY, (barWidth - 4) * ratio * ratioGUI, lifeBarHeight * ratioGUI), lifebar);
        GUI.DrawTexture(new Rect(posX, posY, barWidth * ratioGUI, lifeBarHeight * ratioGUI), lifebarFrame);
      }
    }
  }
}
