/*
 * Fills the manufacture scroll field with one FormulaDisplay per formula in the page's current
 * sorting category. Rows created earlier are reused and extra rows are hidden. It also sizes the
 * content area so that only lists longer than three rows scroll.
 */
using UnityEngine;
using System.Collections.Generic;

public class FormulaScrollAdder : UIScrollFieldAdder{

	/// <summary>
	/// Database management which deals with loading and saving of databse
	/// </summary>
	DatabaseManager dbManager;
	
	ManufacturePage manufacturePage;
	
	/// <summary>
	/// display of every shop item
	/// </summary>
	public Transform formulaDisplayPrefab;

	List<FormulaInfoObject> recipeList = new List<FormulaInfoObject>();
	
	List<Transform> items = new List<Transform>();

	public void initializingAdder(ManufacturePage manufacturePage){
		dbManager = DatabaseManager.getRuntime();
		this.manufacturePage = manufacturePage;
		
		initializingAdder();
	}
	
	public override void updateInfo()
	{
		getRecipeList();
		
		// Rows are created only for indices that are still missing, and are reused on later calls.
		if(items.Count < recipeList.Count){
			for(int i = items.Count; i < recipeList.Count; i ++){
				createNewElement(i);
			}
		}
		
		for(int i = 0; i < items.Count; i ++){
			if(i < recipeList.Count){
				items[i].GetComponent<FormulaDisplay>().setTargetItem(recipeList[i]);
				showAnItem(items[i]);
			}else{
				hideAnItem(items[i]);
			}
		}
		
		content.width = scrollField.width;
		
		if(recipeList.Count <= 3) {
			content.height = scrollField.height;
		} else {
			// Example: five recipes with row height 1, top plus bottom padding 0.2 and margins of
			// 0.1 each give 0.2 + 5 + 1.0 = 6.2.
			content.height = padding.y + padding.w;
			content.height += items[0].GetComponent<UIComponent>().height * recipeList.Count;
			content.height += (margin.y + margin.w) * recipeList.Count;
		}
	}

	void getRecipeList(){
		recipeList.Clear();

		// The none option lists no recipes.
		if(manufacturePage.sortingOption == ManufacturePage.SortingCatalog.none){
			return;
		}

		foreach(KeyValuePair<int, FormulaInfoObject> item in dbManager.formulaSettings){
			// The numeric value of the sorting option is the first formula id of a five-id range:
			// a value of 100 would take ids 100 to 104.
			if((int)manufacturePage.sortingOption <= item.Value.formulaId && item.Value.formulaId < (int)manufacturePage.sortingOption + 5) {
				recipeList.Add(item.Value);
			}
		}
		
		// Dictionary order is not defined, so the rows are put in order of formula id.
		recipeList.Sort(delegate(FormulaInfoObject x, FormulaInfoObject y) {
			return x.formulaId.CompareTo(y.formulaId);
		});
	}
	
	protected override void createNewElement(int i) {
		Transform temp = Instantiate(formulaDisplayPrefab);
		
		temp.GetComponent<FormulaDisplay>().initialize(manufacturePage);
		
		items.Add(temp);
		content.addChild(temp.GetComponent<UIIcon>());
		
		Vector3 pos = new Vector3(1.661f, 0.0f, -0.1f);
		float scale = temp.GetComponent<UIComponent>().height;
		
		// The first row is centred half a row below the top padding and margin. Each later row
		// sits one row height plus both margins below the previous one, so rows must be created in
		// index order.
		if(i == 0) {
			pos.y = - (padding.y + margin.y + scale / 2.0f);
		} else {
			pos.y = items[i - 1].localPosition.y;
			pos.y -= scale + margin.w + margin.y;
		}
		
		temp.localPosition = pos;
	}
}
