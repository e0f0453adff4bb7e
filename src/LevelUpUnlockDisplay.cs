/*
 * A single unlock row: setData sets its icon sprite and rich-text description, and playSpfx plays
 * the ParticleSystem on each child of spfx.
 */
using UnityEngine;

public class LevelUpUnlockDisplay : UIIcon
{
    public UIIcon icon;
    public UILabel unlockDes;
    public Transform spfx;

    public void setData(Sprite sprite, string des)
    {
        icon.spriteRenderer.sprite = sprite;
        unlockDes.textEx = des;
    }

    public void playSpfx()
    {
        foreach (Transform trans in spfx)
        {
            trans.GetComponent<ParticleSystem>().Play();
        }
    }
}
