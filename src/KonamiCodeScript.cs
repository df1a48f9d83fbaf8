using System.Collections.Generic;
using System.Linq;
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
        readonly Queue<KeyCode> lastKeys = new Queue<KeyCode>();

        void Update()
        {
            if (!Input.anyKeyDown)
            {
                return;
            }
            // The last keys pressed, as many as the code has; a key outside the code counts as None.
            lastKeys.Enqueue(code.FirstOrDefault(key => Input.GetKeyDown(key)));
            if (lastKeys.Count > code.Length)
            {
                lastKeys.Dequeue();
            }

            if (lastKeys.SequenceEqual(code))
            {
                lastKeys.Clear();
                FindObjectOfType<EnemyWaveGenerator>().KonamiCode();
            }
        }
    }
}
