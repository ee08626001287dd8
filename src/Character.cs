/*
 * Holds a sprite renderer for each body part, assigned in the Inspector, and builds a lookup from
 * ECharacterParts to those renderers so subclasses can reach a part by its type.
 */
using UnityEngine;
using System.Collections;

public class Character : MonoBehaviour 
{
	public SpriteRenderer face;
	public SpriteRenderer head;
	public SpriteRenderer ear_left;
	public SpriteRenderer ear_right;
	public SpriteRenderer body;
	public SpriteRenderer hand_right;
	public SpriteRenderer hand_left;
	public SpriteRenderer foot_left;
	public SpriteRenderer foot_right;

	protected Hashtable partsMap;

	/// <summary>
	/// Subclasses that override this must call base.Awake before using partsMap, because the map is
	/// only built here.
	/// </summary>
	protected virtual void Awake()
	{
		partsMap = new Hashtable();

		partsMap[ECharacterParts.Body] = body;
		partsMap[ECharacterParts.EarLeft] = ear_left;
		partsMap[ECharacterParts.EarRight] = ear_right;
		partsMap[ECharacterParts.FootLeft] = foot_left;
		partsMap[ECharacterParts.FootRight] = foot_right;
		partsMap[ECharacterParts.HandLeft] = hand_left;
		partsMap[ECharacterParts.HandRight] = hand_right;
		partsMap[ECharacterParts.Head] = head;
		partsMap[ECharacterParts.Face] = face;
	}
}
