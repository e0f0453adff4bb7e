/*
 * Lets a rune be dragged out of a backpack slot. A drag start puts the item's icon on the drag
 * marker and notifies the RuneEditDialog. Update then moves the marker with the pointer until the
 * primary button is released and stopDrag is called.
 */
using UnityEngine;

public class RuneDrager : UIIcon {
    DatabaseManager dbManager;
    BackpackRuneDisplay itemDisplay;
    BoxCollider2D collider;

    RuneEditDialog dragCtrl;
    Transform itemIcon;
    bool isDragging = false;

    public void initialize(RuneEditDialog dragCtrl)
    {
        dbManager = DatabaseManager.getRuntime();
        itemDisplay = transform.parent.GetComponent<BackpackRuneDisplay>();
        collider = GetComponent<BoxCollider2D>();

        this.dragCtrl = dragCtrl;
        itemIcon = transform.Find("ItemIcon");

        GetComponent<UIEventListener>().OnDragStartDelegateList += startDrag;
    }

    private void Update()
    {
        // Does nothing until initialize has found the parent display.
        if (itemDisplay == null)
        {
            return;
        }
        if (isDragging)
        {
            // The marker floats 0.6 above the pointer and 0.3 closer in z.
            itemIcon.position = CameraControl.convertMousePositionToWorld(Input.mousePosition, transform.position.z) + new Vector3(0f, 0.6f, -0.3f);
            if (Input.GetMouseButtonUp(0))
            {
                dragCtrl.stopDrag();
                isDragging = false;
            }
        }
        else
        {
            // When idle, the marker is parked at local z 30 and the collider follows the parent
            // display's visibility.
            itemIcon.localPosition = new Vector3(0, 0, 30);
            collider.enabled = !itemDisplay.isHiding();
        }
    }
    public void startDrag(GameObject go, Vector2 delta)
    {
        itemIcon.GetComponent<SpriteRenderer>().sprite = dbManager.getItemIcon(itemDisplay.getItem().type);
        dragCtrl.startDragFromBackpack(itemDisplay.getItem());
        isDragging = true;
    }
}
