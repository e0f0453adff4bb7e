/*
 * Draws a stamina bar as a row of pip sprites. Pips beyond the maximum are turned off, and filled
 * pips use the normal sprite, or the danger sprite when current stamina is 1 or less. The
 * remaining pips use the empty sprite.
 */
using UnityEngine;
public class StaminaDisplay : UIIcon
{
    [Header("Component")]
    public NumberAddAnimation stamina;
    public SpriteRenderer[] staminas;

    [Header("Resources")]
    public Sprite staminaBgNormal;
    public Sprite staminaBgEmpty;
    public Sprite stanimaBgDanger;

    int maxStamina;
    int curStamina;

    public void initialize()
    {
        hide();
    }

    public void setStamina(int currentStamina, int maxStamina)
    {
        for (int i = 0; i < staminas.Length; i++)
        {
            if (i >= maxStamina)
            {
                staminas[i].enabled = false;
                continue;
            }
            staminas[i].enabled = true;
            // With max 5 and current 1, pip 0 shows danger and pips 1–4 show empty. With current
            // 3, pips 0–2 are normal.
            if (i < currentStamina && currentStamina <= 1)
            {
                staminas[i].sprite = stanimaBgDanger;
            }
            else if (i < currentStamina)
            {
                staminas[i].sprite = staminaBgNormal;
            }
            else
            {
                staminas[i].sprite = staminaBgEmpty;
            }
        }
        show();
    }

    public override void hide()
    {
        // The base hide is not called. The root renderer and every pip are turned off; only
        // setStamina turns pips back on.
        if (stamina != null) stamina.GetComponent<UILabel>().hide();
        GetComponent<SpriteRenderer>().enabled = false;
        foreach (SpriteRenderer _renderer in staminas)
        {
            _renderer.enabled = false;
        }
    }

    public override void show()
    {
        GetComponent<SpriteRenderer>().enabled = true;
        base.show();
    }

}
