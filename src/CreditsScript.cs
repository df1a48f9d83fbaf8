/*
 * A scene script that adds nothing to GameSceneScript's behavior.
 */
using UnityEngine;

namespace Fenrirex.Shmupfest
{
    public class CreditsScript : GameSceneScript
    {
    }
}
