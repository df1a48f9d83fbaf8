using UnityEngine;

namespace Fenrirex.Shmupfest
{
    /// <summary>
    /// A scene that ends by fading out and loading the next one.
    /// </summary>
    public class GameSceneScript : MonoBehaviour
    {
        public string nextScene = "Menu";

        public void LoadNextScene()
        {
            ScreenFader.Fade(FadeMode.FadeOut, 1.0f, Color.black, false, () => {
                Application.LoadLevel(nextScene);
            });
        }
    }
}
