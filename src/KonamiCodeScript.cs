using UnityEngine;

namespace Fenrirex.Shmupfest
{
    /// <summary>
    /// Watches the keys for the Konami code and then opens a warp zone.
    /// </summary>
    public class KonamiCodeScript : MonoBehaviour
    {
        static readonly KeyCode[] code = {
            KeyCode.UpArrow, KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.DownArrow,
            KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.LeftArrow, KeyCode.RightArrow,
            KeyCode.B, KeyCode.A
        };
        int index;

        void Update()
        {
            if (!Input.anyKeyDown)
            {
                return;
            }
            // A wrong key starts over, counting itself when it is the code's first key.
            if (Input.GetKeyDown(code[index]))
            {
                index++;
            }
            else
            {
                index = Input.GetKeyDown(code[0]) ? 1 : 0;
            }

            if (index == code.Length)
            {
                index = 0;
                FindObjectOfType<EnemyWaveGenerator>().KonamiCode();
            }
        }
    }
}
