/*
 * Fills the store navigation scroll field with one StoreNavigationDisplay per valid store event.
 * It creates tabs only when the list grows, hides the extra ones, then sizes the content to the
 * visible count.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoreNavigationScrollAdder : UIScrollFieldAdder
{
	private DatabaseManager dbManager;
	private StoreDialog storeDialog;
	
	public Transform storeNavigationDisplayPrefab;
	
	private List<Transform> items = new List<Transform>();

	public void initializingAdder(StoreDialog storeDialog)
	{
		dbManager = DatabaseManager.getRuntime();
		this.storeDialog = storeDialog;
		initializingAdder();
	}
	
	public override void updateInfo ()
	{
		// 用目前順序更新元件位置
		
		dbManager.shop.refreshValidEventInfo();
		
		int size = dbManager.shop.validStoreEvents.Count;
		if ( items.Count < size )
		{
			for( int i = items.Count; i < size;i ++)
			{
				createNewElement(i);
			}
		}
		
		// 在原來的容量內做調整
		for ( int i = 0; i < items.Count ; i ++)
		{
			if ( i < size )
			{
				items[i].GetComponent<StoreNavigationDisplay>().setEvent( dbManager.shop.validStoreEvents[i] );
				showAnItem( items[i] );
			}
			else
				hideAnItem( items[i] );
		}
		
		// 把content再放到最上方
		content.transform.localPosition = Vector3.zero;
		content.width = scrollField.width;
		if ( size < 2 )
		{
			content.height = scrollField.height;
		}
		else
		{
			// For two or more tabs the height is top and bottom padding plus, for each tab, its
			// height and both vertical margins. For example, padding of 0.1 each, a tab height of
			// 1, margins of 0.05 each and 4 tabs give 0.2 + 4 + 0.4 = 4.6.
			content.height = padding.y + padding.w;
			content.height += items[0].GetComponent<UIComponent>().height * size;
			content.height += ( margin.y + margin.w )*size;
		}
	}
	
	protected override void createNewElement(int i)
	{
		Transform temp = Instantiate(storeNavigationDisplayPrefab) as Transform;
		temp.GetComponent<StoreNavigationDisplay>().initialize(storeDialog);
		items.Add (temp);
		
		content.addChild(temp.GetComponent<UIIcon>());
		
		Vector3 offsetV = new Vector3(0, 0, -0.1f);
		float width = temp.GetComponent<UIComponent>().width;
		float height = temp.GetComponent<UIComponent>().height;
		
		int eleIndex = i;

		// The first tab sits half its height below the top padding and margin. Each later tab sits
		// a full height plus both vertical margins below the previous one, and all tabs share the
		// same x.
		if (eleIndex == 0)
		{
			offsetV.y = - ( padding.y + margin.y + height/2 );
		}
		else
		{
			offsetV.y =  items[i-1].localPosition.y;
			offsetV.y -= height + margin.w + margin.y;
		}
		
		offsetV.x = padding.x + margin.x + width/2 ;
		
		temp.localPosition = offsetV;
	}
}
