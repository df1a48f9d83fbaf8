/*
 * Holds the running score and pushes every change to the score and highscore displays.
 */
using UnityEngine;

namespace Fenrirex.Shmupfest
{
    // Increase score
    public class ScoreScript : MonoBehaviour
    {
        int score;

        public int Value { 
            get {
                return score;
            }

            set {
                score = value;
                GUIScript.SetScore(score);
                // The displayed highscore follows the current score once it passes the stored
                // best.
                GUIScript.SetHighscore(Mathf.Max(score, Highscores.Best));
            }
        }
    }
}
