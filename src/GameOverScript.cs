/*
 * Runs the game-over name entry. Four text slots are spawned below a game-over effect. The
 * vertical axis cycles the current slot through a fixed character list, and a fire press or touch
 * confirms it and moves to the next slot; if the timeout runs out first, the unfilled slots are
 * filled automatically. Once the name is complete, Update starts one save coroutine, which stores
 * the name with Score and then loads sceneToLoad behind a fade.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Fenrirex.Shmupfest {
  public class GameOverScript : MonoBehaviour {
    public float timeOutInSeconds = 60;
    public string sceneToLoad = "Highscores";
    private float cooldown;
    private const int charCount = 4;
    private TextMesh char1, char2, char3, char4;
    private SpriteRenderer upArrow, downArrow;
    private List<char> authorizedCHars = new List<char>();
    /// <summary>
    /// Slot being edited, 0 to 3; reaching 4 ends entry.
    /// </summary>
    private int charMeshIndex;
    /// <summary>
    /// Index into authorizedCHars of the character in the current slot; it is not reset between
    /// slots, so each new slot starts on the previous slot's character.
    /// </summary>
    private int currentCharIndex;
    /// <summary>
    /// Seconds before a held stick may step again, about five steps per second.
    /// </summary>
    private float axisDelay = 0.0f;
    private bool isSaving;
    private bool nameEntered = false;
    private string playerName;
    public int Score { get; set; }

    // Use this for initialization
    void Start() {
      cooldown = timeOutInSeconds;
      nameEntered = false;
      isSaving = false;
      playerName = "STUN";
      charMeshIndex = 0;

      var origin = Vector3Ex.CurrentMiddleScreen();

      var mainEffect = SpecialEffectsBank.MakeEffect("game over", origin + new Vector3(0.0f, 1.5f));
      upArrow = mainEffect.transform.Find("up").GetComponent<SpriteRenderer>();
      downArrow = mainEffect.transform.Find("down").GetComponent<SpriteRenderer>();

      var yCommon = -4.0f;
      char1 = SpecialEffectsBank.MakeEffect("highscore char", origin + new Vector3(-3.0f, yCommon)).GetComponent<TextMesh>();
      char1.transform.parent = transform;
      char2 = SpecialEffectsBank.MakeEffect("highscore char", origin + new Vector3(-1.0f, yCommon)).GetComponent<TextMesh>();
      char2.transform.parent = transform;
      char3 = SpecialEffectsBank.MakeEffect("highscore char", origin + new Vector3(1.0f, yCommon)).GetComponent<TextMesh>();
      char3.transform.parent = transform;
      char4 = SpecialEffectsBank.MakeEffect("highscore char", origin + new Vector3(3.0f, yCommon)).GetComponent<TextMesh>();
      char4.transform.parent = transform;

      char1.text = currentCharIndex.ToString();
      char2.text = "_";
      char3.text = "_";
      char4.text = "_";
      currentCharIndex = 0;

      // 26 letters, 10 digits and 8 symbols give 44 choices, indices 0 to 43.
      for(var c='A'; c <= 'Z'; c++) {
        authorizedCHars.Add(c);
      }

      for (var c = '0'; c <= '9'; c++) {
        authorizedCHars.Add(c);
      }

      authorizedCHars.Add(' ');
      authorizedCHars.Add('!');
      authorizedCHars.Add('?');
      authorizedCHars.Add('@');
      authorizedCHars.Add('-');
      authorizedCHars.Add('_');
      authorizedCHars.Add('/');
      authorizedCHars.Add('\\');
    }

    private IEnumerator BackgroundSaveAndLoad() {
      // Set before the first yield, so it is already true when StartCoroutine returns, and Update
      // starts saving only once.
      isSaving = true;
      // Name and Score are captured here, before the wait and the fade.
      var newScoreLine = new ScoreLine(playerName, Score);
      yield return new WaitForSeconds(1.0f);
      ScreenFader.Fade(FadeMode.FadeOut, 1.0f, Color.black, false, () => {
        Highscores.AddScore(newScoreLine); // assume that's it's done in the background without any problem
        Application.LoadLevel(sceneToLoad);
      });
    }

    // Update is called once per frame
    void Update() {
      if (!nameEntered) {
        cooldown -= Time.deltaTime;
        axisDelay -= Time.deltaTime;

        if (cooldown <= 0.0f) {
          // An untouched name becomes the letters of "STUN", while a partly typed name keeps its
          // confirmed slots and gets spaces from the current slot onward, overwriting the slot
          // being edited.
          var random = "STUN";
          if (charMeshIndex > 0) {
            random = "    ";
          }
          for(var i=charMeshIndex; i < charCount; i++) {
            var randomMesh = GetMesh(i);
            randomMesh.text = random[i].ToString();
          }
          charMeshIndex = 3;
          nameEntered = true;
        } else {
          var axis = Input.GetAxis("Vertical");
          var pressedFire = Input.GetButtonDown("Fire1") || Input.GetButtonDown("Fire2") || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began);

          // Pushing up steps backward and wraps, so from 'A' at index 0 it goes to '\' at index
          // 43; pushing down steps forward and wraps to 'A'.
          if (axisDelay <= 0.0f && axis > 0.15f) {
            axisDelay = 0.2f;
            currentCharIndex--;
            SoundsBank.PlaySound("player_shot");
            if (currentCharIndex < 0) {
              currentCharIndex = authorizedCHars.Count-1;
            }
          } else if (axisDelay <= 0.0f && axis < -0.15f) {
            axisDelay = 0.2f;
            currentCharIndex++;
            SoundsBank.PlaySound("player_shot");
            if (currentCharIndex >= authorizedCHars.Count) {
              currentCharIndex = 0;
            }
          } else if (Mathf.Abs(axis) < 0.15f) {
            axisDelay = 0.0f;
          }

          // The current slot is rewritten every frame, and both arrows follow it horizontally.
          var currentMesh = GetMesh(charMeshIndex);
          currentMesh.text = authorizedCHars[currentCharIndex].ToString();
          upArrow.transform.position = new Vector3(currentMesh.transform.position.x, upArrow.transform.position.y);
          downArrow.transform.position = new Vector3(currentMesh.transform.position.x, downArrow.transform.position.y);

          if (pressedFire) {
            charMeshIndex++;
            // After the fourth confirm, the index is 4, but GetMesh is not reached again because
            // later frames take the saving branch.
            if (charMeshIndex > 3) {
              nameEntered = true;
            }
          }
        }
      } else if(!isSaving) {
        upArrow.enabled = false;
        downArrow.enabled = false;
        playerName = char1.text + char2.text + char3.text + char4.text;
        Debug.Log("Input name: "+playerName);
        StartCoroutine(BackgroundSaveAndLoad());
        SpecialEffectsBank.MakeEffect("explosion2", char1.transform.position);
        SpecialEffectsBank.MakeEffect("explosion2", char2.transform.position);
        SpecialEffectsBank.MakeEffect("explosion2", char3.transform.position);
        SpecialEffectsBank.MakeEffect("explosion2", char4.transform.position);
        SoundsBank.PlaySound("player_explosion");
        CameraShaker.ShakeCamera(1.0f, 1.0f);
      }
    }

    /// <summary>
    /// Maps slots 0 to 3 onto their TextMesh; any other index gives null.
    /// </summary>
    private TextMesh GetMesh(int i) {
      TextMesh res = null;
      switch (i) {
        case 0:
          res = char1;
          break;
        case 1:
          res = char2;
          break;
        case 2:
          res = char3;
          break;
        case 3:
          res = char4;
          break;
      }
      return res;
    }
  }
}
