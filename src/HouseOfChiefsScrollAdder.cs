/*
 * Lays out the rows of the dialog's scroll list for the page chosen through setInfoPage. Rows come
 * from a pool of prefab instances that grows to the needed size and never shrinks; unused rows are
 * hidden. On the Assistance page, a header is put on the first clan row, the first friend row and
 * the first other row. The content height follows the bottom of the last shown row.
 * initializingAdder must run first, and setInfoPage before each updateInfo.
 */
using System.Collections.Generic;
using UnityEngine;

public class HouseOfChiefsScrollAdder : UIScrollFieldAdder 
{
    public GameObject houseOfChiefsMemberDisplayPrefab;

	/// <summary>
	/// Pooled rows in creation order; row i displays entry i of the current list.
	/// </summary>
	private List<Transform>	items = new List<Transform>();
    private DatabaseManager dbManager;
    private HouseOfChiefsDialog houseOfChiefsDialog;
    private HouseOfChiefsDialog.PageType pageType;

    /// <summary>
    /// Stores the database and dialog used by new rows, then runs the base setup.
    /// </summary>
    public void initializingAdder( HouseOfChiefsDialog houseOfChiefsDialog )
    {
        this.dbManager = DatabaseManager.getRuntime();
        this.houseOfChiefsDialog = houseOfChiefsDialog;
        base.initializingAdder();
    }

	public override void updateInfo()
	{
        // The row count comes from the assistance list or from this player's assisted log.
        int updateSize = (this.pageType == HouseOfChiefsDialog.PageType.Assistance) ? this.dbManager.hocAssistanceList.Count : this.dbManager.hocMyAssistedLogList.Count;

        // The pool grows only as needed and keeps surplus rows for later pages.
        while( this.items.Count < updateSize )
        {
            createNewElement( this.items.Count );
        }

        // Each flag allows its header once. The list is not sorted here, so a header lands on the
        // first row of that kind wherever it is.
        bool clanCategory = true;
        bool friendCategory = true;
        bool recommendCategory = true;
        float yPosition = 0.0f;

        for (int i = 0; i < this.items.Count; i++)
        {
            if (i < updateSize)
            {
                if(this.pageType == HouseOfChiefsDialog.PageType.Assistance)
                {
                    // When assists are used up, every assistance row is hidden and yPosition stays
                    // 0, so the content falls back to the viewport height.
                    if( this.dbManager.tribeInfo.hocMemberInfo.assistanceNum < this.dbManager.assistanceNumLimit )
                    {
                        bool showCategory = false;
                        string category = string.Empty;
                        // A clan member counts as clan even if also a friend.
                        if (this.dbManager.hocAssistanceList[i].clansMan && clanCategory)
                        {
                            showCategory = true;
                            category = this.dbManager.localeString(new object[]{"dialogs", "chat", "bandTag"});
                            clanCategory = false;
                        }
                        else if (this.dbManager.hocAssistanceList[i].friend && !this.dbManager.hocAssistanceList[i].clansMan && friendCategory )
                        {
                            showCategory = true;
                            category = this.dbManager.localeString(new object[]{"dialogs", "friendList", "friend"});
                            friendCategory = false;
                        }
                        else if (!this.dbManager.hocAssistanceList[i].friend && !this.dbManager.hocAssistanceList[i].clansMan && recommendCategory )
                        {
                            showCategory = true;
                            category = this.dbManager.localeString(new object[]{"dialogs", "friendList", "recommand"});
                            recommendCategory = false;
                        }
                        this.items[i].GetComponent<HouseOfChiefsScrollDisplay>().setInfo( this.dbManager.hocAssistanceList[i] );
                        this.setItemPosition( i, showCategory, category );
                        // Tracks the bottom edge of the last shown row, negative going down.
                        yPosition = this.items[i].localPosition.y - this.items[i].GetComponent<UIComponent>().height;
                        this.showAnItem( this.items[i] );
                    }
                    else
                    {
                        // Hidden rows are still positioned because each row's y is built from the
                        // row before it.
                        this.setItemPosition( i, false, string.Empty );
                        this.hideAnItem( this.items[i] );
                    }
                }
                else
                {
                    this.items[i].GetComponent<HouseOfChiefsScrollDisplay>().setInfo( this.dbManager.hocMyAssistedLogList[i] );
                    this.setItemPosition( i, false, string.Empty );
                    yPosition = this.items[i].localPosition.y - this.items[i].GetComponent<UIComponent>().height;
                    this.showAnItem( this.items[i] );
                }
            }
            else
            {
                this.setItemPosition( i, false, string.Empty );
                this.hideAnItem( this.items[i] );
            }
        }
        
        this.content.width = this.scrollField.width;
        // The content is never shorter than the viewport; for example, a bottom of -7.5 with a
        // height of 5 gives 7.5.
        this.content.height = Mathf.Max( Mathf.Abs (yPosition), this.scrollField.height );
	}

    public void setInfoPage( HouseOfChiefsDialog.PageType pageType )
    {
        this.pageType = pageType;
    }
	
	protected override void createNewElement(int i)
	{
        // A new row is initialized with the dialog, added to the pool and attached to the scroll
        // content.
        GameObject display = (GameObject)Instantiate( this.houseOfChiefsMemberDisplayPrefab );
        display.GetComponent<HouseOfChiefsScrollDisplay>().initialize(this.houseOfChiefsDialog);
        this.items.Add( display.transform );
        this.content.addChild (display.GetComponent<UIComponent>());
	}

    private void setItemPosition( int i, bool showCategory, string categoryText )
    {
        Vector3 newPosition = new Vector3(0f, 0f, -0.01f);
        float itemHeight = this.items[i].GetComponent<UIComponent>().height;
        // The first row sits at -(padding.y + margin.y). Each later row sits below the previous
        // row's y by its own height plus margins w and y. For example, previous -1.2, height 1 and
        // margins 0.1 give -2.4.
        if (i == 0)
        {
            newPosition.y = -(this.padding.y + this.margin.y);
        }
        else
        {
            newPosition.y = this.items[i - 1].localPosition.y;
            newPosition.y -= itemHeight + this.margin.w + this.margin.y;
        }
        HouseOfChiefsScrollDisplay display = this.items[i].GetComponent<HouseOfChiefsScrollDisplay>();
        if (showCategory)
        {
            // A header moves the row down by the header's local y plus 0.05.
            newPosition.y -= display.categoryText.transform.localPosition.y + 0.05f;
            display.categoryText.GetComponent<UIComponent>().show();
            display.categoryText.setText(categoryText);
        }
        else
        {
            display.categoryText.GetComponent<UIComponent>().hide();
        }
        this.items[i].localPosition = newPosition;
    }

}
