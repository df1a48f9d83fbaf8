/*
 * Awards this object's point value to the scene's ScoreScript, scaled by a multiplier and the
 * difficulty's score multiplier, and spawns a floating score text near the object.
 */
using UnityEngine;

namespace Fenrirex.Shmupfest
{
    public class ScoreOnDeathScript : MonoBehaviour
    {
        public int value;

        public void ConsumePoints()
        {
            ConsumePoints(1, Color.white);
        }

        public void ConsumePoints(float multiplier, Color color) {
            ConsumePoints(multiplier, color, false);
        }

        public void ConsumePoints(float multiplier, Color color, bool chain)
        {
            ScoreScript score = FindObjectOfType<ScoreScript>();

            if (score != null)
            {
                // The cast truncates: value 100, multiplier 1.5 and scoreMultiplier 2 give 300,
                // and a product of 299.9 gives 299.
                int add = (int) (value * multiplier * Configuration.Parameters.scoreMultiplier);

                score.Value += add;

                Vector2 v = new Vector2(transform.position.x - 0.05f, transform.position.y + 1);
                // Chain texts sit two units higher.
                if (chain)
                    v.y += 2;

                var effect = SpecialEffectsBank.MakeEffect("score", v);
                if (effect != null) {
                    var tm = effect.GetComponent<TextMesh>();
                    if (tm != null) {
                        // Shows CHAIN+300 for a chain or +300 otherwise, tinted with the given
                        // color.
                        tm.text = (chain? "CHAIN" : string.Empty ) + string.Format("+{0}", add);
                        tm.color = color;
                    }
                }
            }
        }
    }
}
