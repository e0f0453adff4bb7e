/*
 * Builds the dino lab's skin list once at initialize. setupData groups static skins by themeId
 * into series and sorts them. setupItems then lays out a label and a grid of displays for each
 * series from the top down and sizes the content. Skins with themeId 0 are left out, and when no
 * series remains an empty hint is shown.
 */
using UnityEngine;
using System.Collections.Generic;

public class DinoSkinScrollAdder : UIScrollFieldAdder
{
	private DatabaseManager dbManager;
	private DinoLabDialog dinoLabDialog;
	
	public int itemInRow;
	public float titleHeight;
	public float seriesSpacing;
	public Transform seriesLabelPrefab;
	public Transform skinDisplayPrefab;
	public TextMeshEx emptyHint;
	
	/// <summary>
	/// Pairs of themeId and an index into skins; the index survives the sort by themeId, so each
	/// series stays tied to its list.
	/// </summary>
	private List<Pair<int,int>> series = new List<Pair<int,int>>();
	private List<List<int>> skins = new List<List<int>>();

	public void initializingAdder(DinoLabDialog dinoLabDialog) {
		dbManager = DatabaseManager.getRuntime();
		this.dinoLabDialog = dinoLabDialog;
		base.initializingAdder();

		setupData();
		setupItems();
	}
	
	private void setupData() {
		series.Clear();
		skins.Clear();
		int id = 0;
		foreach (KeyValuePair<int, DinoSkinStaticInfoObject> dio in dbManager.dinoSkinsStatic) {
			if(dio.Value.themeId == 0)			continue;
				int i = series.FindIndex(delegate(Pair<int, int> x) {
					return x.first == dio.Value.themeId;
				});
				if (i < 0) {	
					series.Add(new Pair<int, int>(dio.Value.themeId, id));
					i = id;
					skins.Add(new List<int>());
					++id;
				} else {
					i = series[i].second;
				}
				skins[i].Add(dio.Key);
		}
		series.Sort(delegate(Pair<int, int> x, Pair<int, int> y) {
			return x.first.CompareTo(y.first);
		});
		for (int i=0; i<skins.Count; ++i) {
			skins[i].Sort ((x, y) => {
				return sortingWeight(x).CompareTo(sortingWeight(y));
			});
		}
	}
	
	/// <summary>
	/// Free skins (cost 0 or less) weigh their cost plus id; paid ones weigh the floored discounted
	/// cost. Cost 100 with discount 0.25 gives 75, and a free skin with id 7 gives 7.
	/// </summary>
	private int sortingWeight(int skinID) {
		DinoSkinStaticInfoObject skin = dbManager.dinoSkinsStatic[skinID];
		var	cost = skin.cost;
		if (cost <= 0) {
			cost += skin.id;
		} else {
			cost = Mathf.FloorToInt(cost * (1f - skin.discount));
		}
		return cost;
	}
	
	void setupItems() {
		Vector3 startPos = new Vector3(padding.x, -1 * padding.y, -0.1f);
		for (int i = 0; i < series.Count; ++i) {
			startPos = setupSeries(startPos, i);
		}
		startPos += Vector3.down * padding.w;
		
		content.width = scrollField.width;
		// The content is at least as tall as the field; after layout startPos.y is negative, so
		// its negation is the used height.
		content.height = -1 * startPos.y > scrollField.height ? -1 * startPos.y : scrollField.height;

		if (series.Count > 0) {
			emptyHint.setText(string.Empty);
		} else {
			emptyHint.setText(dbManager.localeString("dialogs", "dinoLab", "noSkin"));
		}
	}

	Vector3 setupSeries(Vector3 startPos, int i) {
		Transform label = createNewLabel(series[i].first);
		label.localPosition = startPos;
		// Cards start below the title and indented, with 0.64 added to both offsets.
		Vector3 pos = startPos + Vector3.down * (titleHeight + 0.64f) + Vector3.right * (margin.x + 0.64f);
		int count = 0;
		foreach (int skinID in skins[series[i].second]) {
			// Every display in a series gets the same array of that series' skin ids.
			DinoSkinListDisplay display = createNewElement(skinID, skins[series[i].second].ToArray());
			display.transform.localPosition = pos;
			count++;
			// After itemInRow cards the row wraps: y drops by the card height plus margins w and
			// y, and x returns to the row start. A partly filled last row drops by 0.64 plus the
			// same margins, then seriesSpacing separates the series.
			if (count >= itemInRow) {
				pos.y = pos.y + (display.height * -1) + (margin.w * -1) + (margin.y * -1);
				pos.x = startPos.x + margin.x + 0.64f;
				count = 0;
			} else {
				pos.x = pos.x + display.width + margin.z + margin.x;
			}
		}
		if (count != 0) {
			pos.y = pos.y + (margin.w * -1) + (0.64f * -1) + (margin.y * -1);
		}
		pos.x = startPos.x;
		pos = pos + Vector3.down * seriesSpacing;
		return pos;
	}
	
	DinoSkinListDisplay createNewElement(int skinID, int[] seriesArray) {
		DinoSkinListDisplay display = ((Transform)Instantiate(skinDisplayPrefab)).GetComponent<DinoSkinListDisplay>();
		display.initialize(dinoLabDialog);
		display.setSkin(dbManager.dinoSkinsStatic[skinID], seriesArray);
		content.addChild(display);
		display.transform.localPosition = new Vector3(0f, 0f, 50);
		return display;
	}
	
	Transform createNewLabel(int seriesID) {
		Transform label = (Transform) Instantiate(seriesLabelPrefab);
		label.GetComponent<TextMeshEx>().setText(dbManager.localeString("dinoSkins", "series", seriesID.ToString()));
		content.addChild(label.GetComponent<UIComponent>());
		label.localPosition = new Vector3(0, 0, 50);
		return label;
	}
}
