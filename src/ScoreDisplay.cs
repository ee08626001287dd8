/*
 * Polls the player's score each frame and rewrites the Text on this GameObject only when it
 * differs from the cached value.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreDisplay : MonoBehaviour 
{
	protected Text Display;
	protected int Score;

	private void Awake()
	{
		Display = GetComponent<Text>();
	}

	private void Update()
	{
		if(Score != Data.getInstance().playerData.score)
		{
			Score = Data.getInstance().playerData.score;
			Display.text = Score.ToString();
		}
	}
}
