/*
 * Shows one crafting formula row: its ingredient slots, product, name, level and how many times
 * the backpack stock can make it, and lets the player drag the formula out. initialize wires the
 * child objects and the drag-start event, and setTargetItem or show refresh the row through
 * updateInfo. startDragRecipe hands the formula to ManufacturePage, and Update then moves the
 * dragger with the mouse until the left button is released. The dragger's collider gates dragging
 * and is enabled only when at least one craft is possible.
 */
using UnityEngine;
using System.Collections.Generic;

public class FormulaDisplay : UIIcon {

	/// <summary>
	/// Database management which deals with loading and saving of databse
	/// </summary>
	DatabaseManager dbManager;
	
	ManufacturePage manufacturePage;

	TextMeshEx formulaNameLabel;
	TextMeshEx formulaLevelLabel;
	UILabel amountLabel;

	Transform formulaDrager;
	public SpriteRenderer[] formulaDragerIcons;
	Collider2D formulaDragerCollider;

	public IngredientDisplay[] ingredientItems;
	public IngredientDisplay resultItem;

	List<ItemInfoObject> backpack;

	FormulaInfoObject target;
	bool isDragging;

	/// <summary>
	/// Must run before any other member; it looks up children named Name, Level, Amount and
	/// FormulaDrager, so the prefab needs them. It ends by hiding, which keeps the dragger collider
	/// off until updateInfo turns it on.
	/// </summary>
	public void initialize(ManufacturePage manufacturePage){
		dbManager = DatabaseManager.getRuntime();
		this.manufacturePage = manufacturePage;

		backpack = dbManager.tribeInfo.backpack;
		
		formulaNameLabel = transform.Find("Name").GetComponent<TextMeshEx>();
		formulaLevelLabel = transform.Find("Level").GetComponent<TextMeshEx>();
		amountLabel = transform.Find("Amount").GetComponent<UILabel>();
		
		formulaDrager = transform.Find("FormulaDrager");
		formulaDragerCollider = formulaDrager.GetComponent<Collider2D>();
		
		for(int i = 0; i < ingredientItems.Length; i ++){
			ingredientItems[i].initialize();
		}
		resultItem.initialize();

		formulaDrager.GetComponent<UIEventListener>().OnDragStartDelegateList += startDragRecipe;

		hide();
	}

	/// <summary>
	/// A row with no formula assigned does nothing each frame.
	/// </summary>
	void Update() {
		if(target == null){
			return;
		}
		
		if(isDragging) {
			
			// Keeps the dragger under the mouse, 0.4 lower in z than this row.
			formulaDrager.position = CameraControl.convertMousePositionToWorld(Input.mousePosition, transform.position.z - 0.4f); 
			
			// Releasing the left button ends the drag: the page is told first, then the drag icons
			// are cleared and the dragger returns to the rest position that updateInfo also uses.
			if(Input.GetMouseButtonUp(0)) {
				manufacturePage.releaseRecipe();

				for(int i = 0; i < formulaDragerIcons.Length; i ++){
					formulaDragerIcons[i].sprite = null;
				}
				formulaDrager.localPosition = new Vector3(1.11f, 0.1f, - 0.2f);
				isDragging = false;
			}
			
		}
		
	}

	public void setTargetItem(FormulaInfoObject item){
		target = item;
		updateInfo();
	}

	void updateInfo(){
		if(target == null){
			return;
		}

		int i = 0;
		
		// Upper bound for the craftable count; the first slot whose stock has run out drops it to
		// 0.
		int count = 9999;
		bool add;

		ItemStaticInfoObject target_data = dbManager.itemSettings[target.formulaId];
		
		// A formula whose id is not in formulaList shows question marks everywhere and cannot be
		// dragged.
		if(dbManager.formulaList.Contains(target.formulaId)){

			// amountChecker counts down each held stack as slots use it, so a recipe needing the
			// same item twice with only one held greys the second slot; neededPerType counts how many
			// slots need each type.
			Dictionary<int, int> amountChecker = new Dictionary<int, int>();
			Dictionary<int, int> neededPerType = new Dictionary<int, int>();
			
			ItemInfoObject temp = new ItemInfoObject();
			
			for(i = 0; i < ingredientItems.Length; i ++){
				
				if(i < target.ingredientsId.Length) {
					
					int type = target.ingredientsId[i];

					temp = backpack.Find(x => x.type == type);

					if(!amountChecker.ContainsKey(type)){
						amountChecker.Add(type, temp != null ? temp.amount : 0);
						neededPerType.Add(type, 1);
					}else{
						neededPerType[type] ++;
					}

					if(amountChecker[type] <= 0){
						add = false;
						count = 0;
					}else{
						add = true;
						amountChecker[type] --;
					}

					ingredientItems[i].setIngredientInfo(new ItemInfoObject(type, 0, 1.0f), true, add);
				} else {
					ingredientItems[i].hide();
				}
			}
			
			int calc;

			if(count > 0){

				// The craftable count is the smallest number of full sets that the held stock of
				// each type covers. For ingredients A, A, B with 5 A and 3 B held, this gives 5/2
				// = 2 and 3/1 = 3, so 2.
				foreach(KeyValuePair<int, int> item in neededPerType){
					temp = backpack.Find(x => x.type == item.Key);
					// The division is on integers, so the remainder is dropped before FloorToInt
					// is applied.
					calc = Mathf.FloorToInt(temp != null ? temp.amount / item.Value : 0);
					if(calc < count){
						count = calc;
					}
				}
				
				
				// Dragging is allowed only when at least one full set is held.
				if(count <= 0) {
					formulaDragerCollider.enabled = false;
				}else{
					formulaDragerCollider.enabled = true;
				}
			}else{
				formulaDragerCollider.enabled = false;
			}
			
			resultItem.setIngredientInfo(new ItemInfoObject(target.product.type, target.product.amount, 1.0f), true, true);
			
			// The name key is the item type's enum name followed by its level.
			formulaNameLabel.setText(dbManager.localeString("items", ((DatabaseManager.ItemType)target_data.type).ToString() + target_data.level, "name"));
			formulaLevelLabel.setText(dbManager.localeString("dialogs", "battleItem", "formula") + target_data.level);
			amountLabel.text = count.ToString();
			
		}else{
			formulaDragerCollider.enabled = false;
			
			for(i = 0; i < ingredientItems.Length; i ++){
				ingredientItems[i].setIngredientInfo(null, false, false);
			}
			resultItem.setIngredientInfo(null, false, false);
			
			formulaNameLabel.setText("???");
			formulaLevelLabel.setText("???");
			amountLabel.text = "???";
		}

		formulaDrager.localPosition = new Vector3(1.11f, 0.1f, - 0.2f);
	}

	/// <summary>
	/// Refreshes before showing, so the counts match the current backpack.
	/// </summary>
	public override void show(){
		updateInfo();
		base.show();
	}

	public override void hide(){
		formulaDragerCollider.enabled = false;
		base.hide();
	}

	/// <summary>
	/// Fills the drag icons from the formula's ingredients in slot order, then sets isDragging so
	/// that Update starts following the mouse.
	/// </summary>
	public void startDragRecipe(GameObject go, Vector2 delta) {
		for(int i = 0; i < formulaDragerIcons.Length; i ++){
			formulaDragerIcons[i].sprite = dbManager.getItemIcon(target.ingredientsId[i]);
		}

		manufacturePage.startDragging(target);

		isDragging = true;
	}

	/// <summary>
	/// for formula drager
	/// </summary>
	/// <param name="i">The index.</param>
	protected void hideAnItem(Transform i){
		// Keeps x and y and only moves the item to z 50; showAnItem puts it back at z -0.1.
		Vector3 pos = i.localPosition;
		pos.z = 50.0f;
		i.localPosition = pos;
	}
	
	/// <summary>
	/// for fromula drager
	/// </summary>
	/// <param name="i">The index.</param>
	protected void showAnItem(Transform i){
		Vector3 pos = i.localPosition;
		pos.z = - 0.1f;
		i.localPosition = pos;
	}
}
