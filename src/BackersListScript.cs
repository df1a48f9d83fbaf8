/*
 * Builds a credits list when the object wakes. Each sprite type loaded from resources gets a child
 * group, and each sprite definition in it becomes an instance of backerPrefab that shows the
 * definition's label and sprite. Entries stack downward from this object's position. A "Credits
 * end" marker with EndCreditScript goes below the last entry, under this object's grandparent, so
 * this object needs a parent that has a parent.
 */
using System;
using UnityEngine;

namespace Fenrirex.Shmupfest
{
    public class BackersListScript : MonoBehaviour
    {
        public GameObject backerPrefab;

        void Awake()
        {
            if (backerPrefab == null)
            {
                Debug.LogError(this + " missing backerPrefab");
            }

            var sprites = SpriteDefinition.LoadSpritesFromResources();

            Vector2 position = transform.position;
            foreach (SpriteType type in sprites.Keys)
            {
                var go = new GameObject(type.ToString());
                go.transform.parent = transform;
                go.transform.localScale = Vector3.one;

                var definitions = sprites[type];
                foreach (var s in definitions)
                {
                    var backerObject = Instantiate(backerPrefab) as GameObject;
                    backerObject.transform.parent = go.transform;

                    var text = backerObject.GetComponentInChildren<TextMesh>();
                    var sr = backerObject.GetComponentInChildren<SpriteRenderer>();

                    // The label is the text before the "___" separator.
                    var parts = s.name.Split(new[] { "___" }, StringSplitOptions.None);
                    text.text = parts[0].ToString();
                    sr.sprite = s.sprite;

                    // Despite the name, this is the sprite's height. With a height of 3, the
                    // sprite sits 2 units below its text (3 / 2 + 0.5), and the next entry starts
                    // 5 units lower (3 + 2).
                    var width = sr.sprite.bounds.size.y;

                    position = new Vector2(position.x, position.y);
                    backerObject.transform.position = position;
                    backerObject.transform.localScale = Vector3.one;
                    sr.transform.position = new Vector3(sr.transform.position.x, text.transform.position.y - width / 2 - 0.5f, 0);

                    position = new Vector2(position.x, position.y - width - 2);
                }
                position = new Vector2(position.x, position.y - 1);
            }
            var endOfCredits = new GameObject("Credits end");
            endOfCredits.transform.position = (Vector3)(position + new Vector2(0, -10));
            endOfCredits.transform.parent = transform.parent.parent;
            endOfCredits.AddComponent<EndCreditScript>();
        }

    }
}
