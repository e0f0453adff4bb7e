/*
 * Groups the slider panel with the combat and menu bars, initializing, showing and hiding them
 * together. sliderPanel is fetched from this same object.
 */
using UnityEngine;

public class SLGsliderPanel : MonoBehaviour {
	public CombatNaviBar combatNaviBar;
	public MenuNaviBar menuNaviBar;
	public SliderPanel sliderPanel;

	public void initialize(){
		sliderPanel = gameObject.GetComponent<SliderPanel>();
		sliderPanel.initialize();
		combatNaviBar.initialize("Tribal");
		menuNaviBar.initialize();
	}
	
	public void show(){
		sliderPanel.show();
		combatNaviBar.show();
		menuNaviBar.show();
	}
	
	public void hide(){
		sliderPanel.hide();
		combatNaviBar.hide();
		menuNaviBar.hide();
	}
}
