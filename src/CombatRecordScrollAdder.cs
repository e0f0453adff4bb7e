/*
 * Keeps a growing pool of CombatRecordDisplay rows inside the scroll content and binds them to the
 * current log list. setLog only stores the list; updateInfo then creates any missing rows, binds
 * or hides each row, and sizes the content. setLog must be called first, since updateInfo reads
 * logs.Count directly. Rows are never destroyed, only hidden.
 */
using UnityEngine;
using System.Collections.Generic;


public class CombatRecordScrollAdder : UIScrollFieldAdder
{
    private CombatRecordDialog combatRecordDialog;

    public Transform combatRecordDisplayPrefab;
    private List<Transform> items = new List<Transform>();

    private List<PvPlogSummaryInfoObject> logs;

    public void initializingAdder(CombatRecordDialog combatRecordDialog)
    {
        this.combatRecordDialog = combatRecordDialog;
        base.initializingAdder();
    }

    public override void updateScrollFieldElements()
    {
    }

    public void setLog(List<PvPlogSummaryInfoObject> logs)
    {
        this.logs = logs;
    }

	public void resetContent()
	{
		content.transform.localPosition = Vector3.zero;
	}

    public override void updateInfo()
    {
		if (items.Count < logs.Count)
        {
			// Example: with 3 pooled rows and 5 logs, rows 3 and 4 are created; with 5 rows and 2
			// logs, none are created and rows 2 to 4 are hidden.
			for (int i = items.Count; i < logs.Count; ++i)
            {
                createNewElement(i);
            }
        }

		for (int i = 0; i < items.Count; ++i)
        {
			if (i < logs.Count)
            {
                items[i].GetComponent<CombatRecordDisplay>().setItem(logs[i]);          
                showAnItem(items[i]);
            }
            else
            {
                hideAnItem(items[i]);
            }
        }
		content.width = scrollField.width;

		// With two logs or fewer, the content fills the visible field. Otherwise the height is
		// padding.y + padding.w + count × (row height + margin.y + margin.w). With padding 0.1 +
		// 0.1, row height 2, margins 0.05 + 0.05 and 3 logs, that is 0.2 + 6 + 0.3 = 6.5.
		if (logs.Count <= 2)
		{
			content.height = scrollField.height;
		}
		else
		{
			content.height = padding.y + padding.w;		
			content.height += items[0].GetComponent<UIComponent>().height * logs.Count;
			content.height += (margin.y + margin.w) * logs.Count;
		}
	}

    protected override void createNewElement(int i)
    {
        var t = Instantiate(combatRecordDisplayPrefab) as Transform;
        t.GetComponent<CombatRecordDisplay>().initialize(combatRecordDialog);
		items.Add(t);

        content.addChild(t.GetComponent<UIIcon>());

        var localPos = new Vector3(4.2f, 0, -0.1f);
        var iHeight = t.GetComponent<UIComponent>().height;
        // The first row's centre sits padding.y + margin.y + half a row below the top, and each
        // later row is one row height plus both margins lower. With height 2, padding.y 0.1 and
        // margins 0.05, that gives -1.15 and then -3.25.
        if (i == 0)
        {
            localPos.y = -(padding.y + margin.y + (iHeight / 2f));
        }
        else
        {
            localPos.y = items[i-1].localPosition.y;
            localPos.y -= iHeight + margin.w + margin.y;
        }

        t.localPosition = localPos;
    }

    public CombatRecordDisplay getFirstItem()
    {
		if (items.Count > 0)
		{
			return items[0].GetComponent<CombatRecordDisplay>();
		}
		// Returns null when no row has been created yet.
		return null;
    }
}
