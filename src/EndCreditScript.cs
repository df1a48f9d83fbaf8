using UnityEngine;

namespace Fenrirex.Shmupfest
{
    /// <summary>
    /// End of the credits: once the main camera's view reaches it, the scene ends.
    /// </summary>
    public class EndCreditScript : MonoBehaviour
    {
        void Update()
        {
            var bottomLeft = Camera.main.ViewportToWorldPoint(Vector3.zero);
            var topRight = Camera.main.ViewportToWorldPoint(Vector3.one);
            var position = transform.position;
            if (position.x >= bottomLeft.x && position.x <= topRight.x && position.y >= bottomLeft.y && position.y <= topRight.y)
            {
                enabled = false;
                FindObjectOfType<GameSceneScript>().LoadNextScene();
            }
        }
    }
}
