using UnityEngine;

/// <summary>
/// The sound effects of one object, by index. Animations and effects ask for them with
/// SendMessage("playSFX", index).
/// </summary>
public class SFXPlayer : MonoBehaviour
{
    public string[] sounds = new string[0];
    public float volume = 1f;

    public void playSFX(int index)
    {
        if (index < 0 || index >= sounds.Length)
            return;
        SFXspeaker.play(gameObject, sounds[index], volume);
    }
}
