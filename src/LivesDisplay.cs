/*
 * Polls the player's lives each frame. When the count changes, each icon becomes a life or kill
 * sprite, and only icons whose sprite actually changes replay their child particles and spin.
 */
using UnityEngine;
using UnityEngine.UI;

public class LivesDisplay : MonoBehaviour 
{
	public Image[] Lives;
	public Sprite LifeIcon;
	public Sprite KillIcon;

	private Data data;
	private int lives;

	void Awake()
	{
		data = Data.getInstance();
	}

	void Update()
	{
		if(lives != data.playerData.lives)
		{
			for(int i = 0; i < Lives.Length; i++)
			{
				ParticleSystem p = Lives[i].GetComponentInChildren<ParticleSystem>();
				ParticleSystem.MainModule m = p.main;
				// Icons whose index is below the lives count are alive. Going from 3 to 2 lives
				// with three icons switches only index 2 to KillIcon, with an orange burst.
				if(i < data.playerData.lives)
				{
					if(Lives[i].sprite != LifeIcon)
					{
						Lives[i].sprite = LifeIcon;
						m.startColor = new Color(1f, 1f, 1f, 1f);
						p.Play();

						LeanTween.rotate(p.gameObject, new Vector3(360f, 0f, 0f), 0.3f);
					}
				}
				else
				{
					if(Lives[i].sprite != KillIcon)
					{
						Lives[i].sprite = KillIcon;
						m.startColor = new Color(1f, 0.4f, 0.1f, 1f);
						p.Play();

						LeanTween.rotate(p.gameObject, new Vector3(360f, 0f, 0f), 0.3f);
					}
				}
			}

			lives = data.playerData.lives;
		}
	}
}
