/*
 * Base component for spawning battle rewards. Callers set a type, count and value, then call
 * createItem, which by default spends one from the count and clamps it at zero. isCreateItemOver
 * reports when the count is exactly zero.
 */
using UnityEngine;

public class BattleItemCreater : MonoBehaviour
{
    protected float createItemCount = 0;
    protected int itemValue = 0;
    protected enumCreation createItemType;

    public virtual void setCreateItemType(enumCreation type)
    {
        createItemType = type;
    }

    public void setCreateItemCount(float count)
    {
        createItemCount = count;

    }

    public void setCreateItemValue(int value)
    {
        itemValue = value;
    }

    public bool isCreateItemOver()
    {
        return createItemCount == 0 ? true : false;
    }

    public virtual void createItem()
    {
        createItemCount -= 1;

        // The clamp keeps the exact-zero test working: a count of 0.5 minus 1 would otherwise stay
        // at -0.5.
        if (createItemCount < 0)
        {
            createItemCount = 0;
        }
    }
}
