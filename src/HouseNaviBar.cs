using UnityEngine;
using System.Collections.Generic;

public class HouseNaviBar : MonoBehaviour {
	WindowManager windowManager;
	//store this object for getting dialogs in it 
	HouseDialogs houseDialogs;
	public UIScreenButton leftBtn, rightBtn;

	NavibarManager naviBarManager;
	//Store current navibar section 
	NaviBuildingSection curNaviSection;
	//define navibar sections used in the future
	public enum NaviBuildingSectionID : int{
		Postoffice, 
		Tower,
		Totem,
		EvoWorkshop, 
		GatheringCamp, 
		Farmhouse, 
		Apiary, 
		Barrack,
		HealingShrine,
		DinoLab,
		Zoo,
	}

	public void initialize(TribalManager tribalManager, WindowManager windowManager){
		this.windowManager = windowManager;
		houseDialogs = transform.parent .GetComponent <HouseDialogs>();


		naviBarManager = new NavibarManager (tribalManager);

		//initialize objects within settings
		naviBarManager.add (NaviBuildingSectionID.Postoffice, 		tribalManager.houseManager.postoffice);
		naviBarManager.add (NaviBuildingSectionID.Tower);
		naviBarManager.add (NaviBuildingSectionID.Totem, 			tribalManager.houseManager.totem);
		naviBarManager.add (NaviBuildingSectionID.EvoWorkshop, 		tribalManager.houseManager.evoWorkshop);
		naviBarManager.add (NaviBuildingSectionID.GatheringCamp, 	tribalManager.houseManager.gatheringCamp);
		naviBarManager.add (NaviBuildingSectionID.Farmhouse, 		tribalManager.houseManager.farmhouse);
		naviBarManager.add (NaviBuildingSectionID.Apiary, 			tribalManager.houseManager.apiary);
		naviBarManager.add (NaviBuildingSectionID.Barrack, 			tribalManager.houseManager.barrack);
		naviBarManager.add (NaviBuildingSectionID.HealingShrine, 	tribalManager.houseManager.healingShrine);
		naviBarManager.add (NaviBuildingSectionID.DinoLab, 			tribalManager.zooManager.dinoLab);
		naviBarManager.add (NaviBuildingSectionID.Zoo);


		//initialize button positions

		leftBtn.transform.position = windowManager.left .position + new Vector3(0, -1, -2);
		leftBtn.target = this.transform;
		leftBtn.methodName = "moveToLeft";
		leftBtn.parameter = 1;

		rightBtn.transform.position = windowManager.right .position + new Vector3(0, -1, -2);
		rightBtn.target = this.transform;
		rightBtn.methodName = "moveToRight";
		rightBtn.parameter = 0;

		// Arrows start hidden; show() decides which ones apply once a section is set.
		hide ();

	}
//set the current section for navibar when opening player's target window
	public void setCurNaviSection(NaviBuildingSectionID sectionID, object target)
	{
		curNaviSection = naviBarManager.setCurNaviSection (sectionID, target);
	}

//define what will be done when pressing left/right arrow
	public void moveToLeft()
	{
		// The next building is inserted into the house dialog window and its back control
		// re-enabled.
		windowManager.insert ("houseDialogs", naviBarManager.getLeftBuilding ());
		houseDialogs.back .turnOn ();
		
	}

	public void moveToRight()
	{
		windowManager.insert ("houseDialogs", naviBarManager.getRightBuilding ());
		houseDialogs.back .turnOn ();

		
	}
//use this function to block some sections when leveling facility up or during specific time period 
	public void setSectionsBlock(params NaviBuildingSectionID[] sectionIDs)
	{
		foreach (NaviBuildingSectionID sectionID in sectionIDs)
		{
			naviBarManager.setSectionBlock (sectionID);
		}

		//update the queue 
		naviBarManager.refreshSectionQueue ();
	}

	public void show()
	{
		// Before any section has been set there is nothing to navigate, so the arrows stay hidden.
		if (curNaviSection == null) {
			return;
		}

		// An arrow is shown if there is another building inside the section or a linked neighbour
		// section in that direction.
		if (curNaviSection.checkIsLeftSectionEnd () == false || curNaviSection.leftSection != null) 
		{
			leftBtn.show ();
		} 

		if (curNaviSection.checkIsRightSectionEnd () == false || curNaviSection.rightSection != null ) 
		{	
			rightBtn.show ();
		}
	}
	
	public void hide()
	{
		leftBtn.hide ();
		rightBtn.hide ();
	}
	//______________________________NAVIBAR SECTION____________________________________

	//This section class contains the section of navibar and subsections it has.
	//It recognizes which targeted item should be shown based on curBuildingIndex
	//When left/right arrow is pressed, it will determine to switch section or subsection

	class NaviBuildingSection{
		public NaviBuildingSection leftSection;
		public NaviBuildingSection rightSection;
		public NaviBuildingSection staticRightSection;
		object curBuilding;
		Dictionary<int, object> subBuildings = new Dictionary<int, object>();
		int curBuildingIndex = -1;
		bool block = false;
		
		public NaviBuildingSection (NaviBuildingSectionID sectionID, object[] buildings = null) 
		{
			this.sectionID = sectionID;
			updateBuildings (buildings);

		}

		public NaviBuildingSectionID sectionID
		{
			get;
			private set;
		}

		public bool isBlocking()
		{
			return block;
		}
		
		public void findCurBuilding(object curBuilding)
		{
			// Matches by reference; if target is not found, curBuildingIndex keeps its previous
			// value (initially -1).
			foreach (KeyValuePair<int, object> buildingPair in subBuildings)
			{
				if(buildingPair.Value == curBuilding)
				{
					curBuildingIndex = buildingPair.Key;
					break;

				}
				
			}

		}

		public void updateBuildings(object[] buildings)
		{
			subBuildings.Clear ();
			for(int i = 0; i < buildings.Length; i ++)
			{
				subBuildings.Add(i, buildings[i]);
			}
		}

		/// <summary>
		/// Unlinks this section from both neighbours but leaves staticRightSection intact;
		/// refreshSectionQueue must run afterwards to bridge the gap.
		/// </summary>
		public void setBlock()
		{
			if (rightSection != null) 
			{
				rightSection.leftSection = null;

			}

			if (leftSection != null) 
			{
				leftSection.rightSection = null;
						
			}

			this.leftSection = null;
			this.rightSection = null;
			
			block = true;

		}

		/// <summary>
		/// Only clears the flag; links stay broken until refreshSectionQueue is run again.
		/// </summary>
		public void setUnblock()
		{
			block = false;
		}

		public bool checkIsLeftSectionEnd()
		{
			return curBuildingIndex - 1 < 0;
		}

		public bool checkIsRightSectionEnd()
		{
			// With 3 buildings and index 2: 3 > 2, so this is the right end.
			return curBuildingIndex + 1 > subBuildings.Count - 1;
		}

		public int getbuildingsAmount()
		{
			return subBuildings.Count;
		}

		public object getRightmostBuilding()
		{
			return subBuildings[subBuildings.Count - 1];
		}
		public object getLeftmostBuilding()
		{
			return subBuildings[0];
		}

		public object getLeftBuilding()
		{
			int targetIndex = curBuildingIndex - 1;
			return subBuildings[targetIndex];
		}

		public object getRightBuilding()
		{
			int targetIndex = curBuildingIndex + 1;
			return subBuildings[targetIndex];

		}
	}

	class NavibarManager
	{
		TribalManager tribalManager;

		Dictionary<NaviBuildingSectionID, NaviBuildingSection> naviBuildingSectionQueue;

		//index for initializing naviBar
		int naviIndex;

		public NaviBuildingSection curNaviBuildingSection
		{
			get;
			private set;
		}

		public NavibarManager(TribalManager tribalManager)
		{
			this.tribalManager = tribalManager;
			naviBuildingSectionQueue = new Dictionary<NaviBuildingSectionID, NaviBuildingSection>();
		}
		
		public void add(NaviBuildingSectionID positionID, object building = null)
		{
			// Every section starts with one entry, which may be null (Tower and Zoo); their real
			// lists are filled in by updateTowersQueue and updateZoosQueue.
			NaviBuildingSection newSection = new NaviBuildingSection (positionID, new object[1]{building});

			if(naviIndex == 0)
			{
				naviBuildingSectionQueue.Add(positionID, newSection);

			}else 
			{
				// The previous section is looked up by casting naviIndex - 1 to the enum, so
				// sections must be added in the enum's declared order, one per ID, starting at
				// Postoffice; adding out of order or skipping one makes this lookup fail.
				NaviBuildingSection lastSection = naviBuildingSectionQueue [(NaviBuildingSectionID)(naviIndex - 1)];

				lastSection.rightSection = newSection;
				// staticRightSection keeps the original chain and is never cleared by blocking, so
				// refreshSectionQueue can always walk past blocked sections to rebuild
				// rightSection.
				lastSection.staticRightSection = newSection;

				newSection.leftSection = lastSection;
				
				naviBuildingSectionQueue.Add(positionID, newSection);
			}

			naviIndex++;
		}

		public void updateTowersQueue()
		{

			List<Tower> towers = new List<Tower> ();
			towers.AddRange (tribalManager.houseManager.towers);

			
			towers.Sort ((Tower x, Tower y) => {
				// Towers are ordered by descending positionID, so moving right goes to lower
				// positions; zoos below use ascending order.
				return y.positionID.CompareTo (x.positionID);
			});
			
			naviBuildingSectionQueue [NaviBuildingSectionID.Tower].updateBuildings (towers.ToArray ());
		}

		public void updateZoosQueue()
		{

			List<Zoo> zoos = new List<Zoo> ();
			foreach(Zoo zoo in tribalManager.zooManager.zoos)
			{
				// Only zoos holding a dino are navigable; if none do, the Zoo section becomes
				// empty and its leftmost/rightmost lookups would have no entry.
				if(zoo.dino != null)
				{
					zoos.Add(zoo);
					
				}
			}

			
			zoos.Sort ((Zoo x, Zoo y) => {
				return x.positionID.CompareTo (y.positionID);
			});

			naviBuildingSectionQueue [NaviBuildingSectionID.Zoo].updateBuildings (zoos.ToArray ());
		}

		public NaviBuildingSection setCurNaviSection(NaviBuildingSectionID sectionID, object target)
		{

			// Both lists are rebuilt before findCurBuilding so the target's index matches the
			// current towers and zoos.
			updateTowersQueue ();
			updateZoosQueue ();
			curNaviBuildingSection = naviBuildingSectionQueue [sectionID];
			curNaviBuildingSection.findCurBuilding (target);
			return curNaviBuildingSection;

		}

		//Use this method to block some sections when upgrading facillities
		public void setSectionBlock(NaviBuildingSectionID sectionID)
		{
			if(naviBuildingSectionQueue.ContainsKey(sectionID))
			{
				naviBuildingSectionQueue[sectionID].setBlock();

			}else 
			{
				Debug.Log ("SectionID is not found");
			}

		}

		//when facillity finish leveling, call this method to unblock one section
		public void setSectionUnblock(NaviBuildingSectionID sectionID)
		{
			if (naviBuildingSectionQueue.ContainsKey (sectionID)) 
			{
				naviBuildingSectionQueue[sectionID].setUnblock();

			}else 
			{
				Debug.Log ("SectionID is not found");
			}

		}

		//This method updates naviBar sections when sections blocked
		//If the navi that calling this method is not blocked,
		//find next unblocked section to the right of it
		public void refreshSectionQueue()
		{
			NaviBuildingSection targetSection;
			foreach(KeyValuePair<NaviBuildingSectionID, NaviBuildingSection> sectionPair in naviBuildingSectionQueue)
			{
				if(sectionPair.Value.isBlocking() == false)
				{
					// Left links are only restored from the unblocked section on their left, so a
					// section whose left neighbours are all blocked keeps a null leftSection.
					targetSection = findNextUnblockSection(sectionPair.Value);
					sectionPair.Value.rightSection = targetSection;
					if(targetSection != null)
					{
						targetSection.leftSection = sectionPair.Value;

					}
				}
			}

		}

		//this is used when refreshing queue
		private NaviBuildingSection findNextUnblockSection(NaviBuildingSection section)
		{
			// Starts at the section itself and walks the static chain rightward; returns the first
			// unblocked section found, or null when the walk reaches the end without one.
			NaviBuildingSection tarSection = naviBuildingSectionQueue [section.sectionID];
			
			
			while(true){
				if(tarSection.staticRightSection == null) 
				{
					//if tarSection is at the end of queue
					if(tarSection == section || tarSection.isBlocking())
					{
						tarSection = null;
					}

					break;
				}
				
				tarSection = tarSection.staticRightSection;
				if(tarSection.isBlocking() == false)
				{	
					break;
				}
			}

			return tarSection;
		}

		//get rightmost building of current section
		//if current section is at the end of it, swtich to next section
		//else, switch to next building of it
		public object getRightBuilding()
		{
			// At the section's right end this crosses to rightSection, which is null when nothing
			// unblocked lies to the right; show() hides the arrow in that case.
			if (curNaviBuildingSection.checkIsRightSectionEnd ()) 
			{
				return curNaviBuildingSection.rightSection.getLeftmostBuilding ();

			}else 
			{
				return curNaviBuildingSection.getRightBuilding ();
			}
		}

		//same as getRightBuilding
		public object getLeftBuilding()
		{
			if (curNaviBuildingSection.checkIsLeftSectionEnd ()) 
			{
				return curNaviBuildingSection.leftSection.getRightmostBuilding ();
						
			} else 
			{
				return curNaviBuildingSection.getLeftBuilding ();
						
			}
		}

	}




}
