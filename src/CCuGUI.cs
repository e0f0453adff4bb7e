/*
 * Static helpers that set either the whole color or only the alpha of uGUI Graphic components. The
 * target can be a single Graphic, a GameObject, or every Graphic beneath one. Each single-target
 * overload builds an array and forwards it to the array overload, which does the writing and skips
 * null entries.
 */
using UnityEngine;
using UnityEngine.UI;

public class CCuGUI
{
    public static void SetColor(Graphic graphic, Color value, bool recursively = true)
    {
        Graphic[] graphics;
		if (recursively) {
			// GetComponentsInChildren also searches the root object. The true argument includes
			// inactive children.
			graphics = graphic.GetComponentsInChildren<Graphic>(true);
		} else {
            graphics = new Graphic[] {graphic};
		}
        SetColor(graphics, value);
    }
    
    public static void SetColor(GameObject targetObj, Color value, bool recursively = true)
    {
        Graphic[] graphics;
		if (recursively) {
			graphics = targetObj.GetComponentsInChildren<Graphic>(true);
		} else {
            // If the object has no Graphic, this gives a one-element array holding null, which the
            // array overload skips.
            graphics = new Graphic[] {targetObj.GetComponent<Graphic>()};
		}
        SetColor(graphics, value);
    }
    
    public static void SetColor(Graphic[] graphics, Color value)
    {
		for (int i = 0; i < graphics.Length; i++) {
			if (graphics[i] == null) {
                continue;
            }
            graphics[i].color = value;
        }
    }
    
    public static void SetAlpha(Graphic graphic, float alpha, bool recursively = true)
    {
        Graphic[] graphics;
		if (recursively) {
			graphics = graphic.GetComponentsInChildren<Graphic>(true);
		} else {
            graphics = new Graphic[] {graphic};
		}
        SetAlpha(graphics, alpha);
    }
    
    public static void SetAlpha(GameObject targetObj, float alpha, bool recursively = true)
    {
        Graphic[] graphics;
		if (recursively) {
			graphics = targetObj.GetComponentsInChildren<Graphic>(true);
		} else {
            graphics = new Graphic[] {targetObj.GetComponent<Graphic>()};
		}
        SetAlpha(graphics, alpha);
    }
    
    public static void SetAlpha(Graphic[] graphics, float alpha)
    {
        for (int i = 0; i < graphics.Length; i++) {
			if (graphics[i] == null) {
                continue;
            }
            // Color is a struct, so a copy is edited and written back. Assigning
            // graphics[i].color.a directly would not compile. Only alpha changes, and RGB is kept.
            Color color = graphics[i].color;
            color.a = alpha;
            graphics[i].color = color;
        }
    }
}
