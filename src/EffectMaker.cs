using UnityEngine;

/// <summary>
/// Makes an effect where it stands when its actor's animation fires the Spine event named
/// eventName.
/// </summary>
public class EffectMaker : MonoBehaviour
{
    public string eventName;
    public Transform effect;

    public void effectMakeWithName(string name)
    {
        if (effect == null || name != eventName)
            return;
        Instantiate(effect, transform.position, transform.rotation);
    }
}
