/*
 * Spawns NumberOfNPC yellow "@" labels, all placed at the world origin, when the scene starts.
 * SpawnType 0 builds each label with a TextMesh Pro component, and any other value uses Unity's
 * built-in TextMesh with the assigned font.
 */
using UnityEngine;

namespace TMPro.Examples
{
    public class Benchmark03 : MonoBehaviour
    {
        public int SpawnType = 0;
        public int NumberOfNPC = 12;
        public Font TheFont;


        void Awake()
        {
        }


        // Use this for initialization
        void Start()
        {
            // SpawnType is read on every pass, but nothing changes it, so all objects take the
            // same branch; zero or a negative count creates nothing.
            for (int i = 0; i < NumberOfNPC; i++)
            {
                if (SpawnType == 0)
                {
                    GameObject go = new GameObject();
                    go.transform.position = new Vector3(0, 0, 0);

                    TextMeshPro floatingText = go.AddComponent<TextMeshPro>();
                    floatingText.alignment = TextAlignmentOptions.Center;
                    floatingText.fontSize = 96;
                    floatingText.text = "@";
                    floatingText.color = new Color32(255, 255, 0, 255);
                }
                else
                {
                    GameObject go = new GameObject();
                    go.transform.position = new Vector3(0, 0, 0);

                    TextMesh floatingText = go.AddComponent<TextMesh>();
                    // This branch reads TheFont's material and font, so TheFont must be assigned
                    // whenever SpawnType is not 0; the renderer's shared material is set so the
                    // glyphs draw from that font's material.
                    floatingText.GetComponent<Renderer>().sharedMaterial = TheFont.material;
                    floatingText.font = TheFont;
                    floatingText.anchor = TextAnchor.MiddleCenter;
                    floatingText.fontSize = 96;
                    floatingText.color = new Color32(255, 255, 0, 255);
                    floatingText.text = "@";
                }

            }

        }


    }
}
