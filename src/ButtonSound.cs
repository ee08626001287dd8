/*
 * Plays the named sound on the FX channel each time the sibling Button is clicked;
 * RequireComponent ensures Start finds that Button.
 */
using UnityEngine;
using UnityEngine.UI;
using Mitatro;

[RequireComponent(typeof(Button))]
public class ButtonSound : MonoBehaviour {

    public string Sound;

    void Start () {
        GetComponent<Button>().onClick.AddListener(PlaySound);


    }

    private void PlaySound()
    {
        SoundManager.instance.Play(Sound, 0, 1f, ESoundChannel.FX);
    }
}
