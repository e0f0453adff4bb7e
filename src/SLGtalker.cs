/*
 * Shows one bubble at a time above a villager's head. say maps a content name to a bubble kind,
 * either by exact name or by a prefix whose remainder carries the text, emote name or status flag,
 * and it replaces any current bubble. Update removes a timed bubble once its duration passes,
 * mirrors the head to the villager's facing and keeps the bubble upright while the body is tilted.
 */
using UnityEngine;
using System.Collections.Generic;


public class SLGtalker : MonoBehaviour {

	SLGpeople						slgPeople;
	Villager						villager;

	public Transform				speechBubblePrefab;

	public Transform				statusBubblePrefab;

	public Transform				goHomeBubblePrefab;

	public Transform				eventDoneBubblePrefab;

	public Transform				dialogBubblePrefab;
	public List<Transform>			dialogContentPrefabs	= new List<Transform>();

	public Transform				eventIssuerPrefab;

	public Transform				eventIssuerExPrefab;

	public Transform				merchandisePrefab;
	
	/// <summary>
	/// Non-null exactly while a bubble is shown; other scripts test it to see whether the villager
	/// is talking.
	/// </summary>
	public Transform				currentDialogBubble;
	
	string							currentTalkingContent	= string.Empty;
	float							duration;
	float							timer;

	
	
	public Transform head{get; private set;}
	
	public void initialize(SLGpeople slgPeople){
		head = transform.Find("Head");
		this.slgPeople = slgPeople;
		villager = slgPeople.villager;
	}
	
	void Update(){
		// if expire, remove bubble
		if(duration>0f){
			timer += Time.deltaTime;
			if(timer>duration){
				clear();
			}
		}
		// flip
		Vector3 s = Vector3.one;
		// The head scale is set to plus or minus 1 to match the sign of the villager's facing.
		s.x = Mathf.Sign(villager.transform.localScale.x);
		head.localScale = s;
		// no rotation
		if(currentDialogBubble!=null){
			currentDialogBubble.transform.rotation = Quaternion.identity;
		}
	}

	/// <summary>
	/// Say the specified something, duration = -1 for keep talking.
	/// </summary>
	/// <param name="contentName">Content name.</param>
	/// <param name="duration">Duration.</param>
	public void say(string contentName, float duration = -1f){
		// if same content, return
		if(currentTalkingContent==contentName) return;
		// An emote never replaces a speech bubble that is showing.
		if(isGossiping() && contentName.StartsWith("emote:")) return;
		// clear
		clear();
		currentTalkingContent = contentName;
		this.duration = duration;
		timer = 0f;
		if(contentName.StartsWith("GoHomeBubble:")){
			// special bubble: go home bubble
			string message = contentName.Substring(13);
			currentDialogBubble = Instantiate(goHomeBubblePrefab, head.position, Quaternion.identity) as Transform;
			currentDialogBubble.transform.parent = head;
			currentDialogBubble.GetComponent<GoHomeBubble>().initialize(villager.data.profession, message);
		}else if(contentName.StartsWith("StatusBubble")){
			// special bubble: status bubble
			bool advice = contentName.Length>12;
			currentDialogBubble = Instantiate(statusBubblePrefab, head.position, Quaternion.identity) as Transform;
			currentDialogBubble.transform.parent = head;
			currentDialogBubble.Find("StatusBubble").GetComponent<StatusBubble>().initialize(slgPeople.villager, advice);
		}else if(contentName=="EventIssuer"){
			// special bubble: event issuer hint bubble
			currentDialogBubble = Instantiate(eventIssuerPrefab, head.position, Quaternion.identity) as Transform;
			currentDialogBubble.transform.parent = head;
		}else if(contentName=="EventIssuerEx"){
			// special bubble: event issuer hint bubble
			currentDialogBubble = Instantiate(eventIssuerExPrefab, head.position, Quaternion.identity) as Transform;
			currentDialogBubble.transform.parent = head;
		}else if(contentName=="Merchandise"){
			// special bubble: merchandise bubble
			currentDialogBubble = Instantiate(merchandisePrefab, head.position, Quaternion.identity) as Transform;
			currentDialogBubble.transform.parent = head;
		}else if(contentName=="EventDone"){
			// special bubble: event done bubble
			currentDialogBubble = Instantiate(eventDoneBubblePrefab, head.position, Quaternion.identity) as Transform;
			currentDialogBubble.transform.parent = head;
		}else if(contentName.StartsWith("say:")){
			// speak bubble
			string saying = contentName.Substring(4);
			// An empty text shows no bubble but still records the content name. clear resets that
			// name only when a bubble exists, so a repeat of the same say is then ignored.
			if(!string.IsNullOrEmpty(saying)){
				currentDialogBubble = Instantiate(speechBubblePrefab, head.position+Vector3.back*5f, Quaternion.identity) as Transform;
				currentDialogBubble.GetComponent<SpeechBubble>().initialize(saying);
				currentDialogBubble.transform.parent = head;
			}
		}else if(contentName.StartsWith("emote:")){
			// emotional dialog
			string content = contentName.Substring(6);
			Transform prefab = null;
			// The emote name must equal a prefab name in dialogContentPrefabs. With no match no
			// bubble is made, and duration is set to -1 so the timer never runs.
			foreach(Transform p in dialogContentPrefabs){
				if(p.name==content){
					prefab = p;
					break;
				}
			}
			if(prefab!=null){
				currentDialogBubble = Instantiate(dialogBubblePrefab, head.position+new Vector3(0,-0.15f,0), Quaternion.identity) as Transform;
				currentDialogBubble.GetComponent<DialogBubbleFadeout>().initialize(this);
				currentDialogBubble.transform.parent = head;
				Transform subContent = Instantiate(prefab, 
				                                   currentDialogBubble.transform.position+new Vector3(0f,0.22f,-0.01f), Quaternion.identity) as Transform;
				subContent.parent = currentDialogBubble;
			}else{
				this.duration = -1f;
			}
		}
	}

	/// <summary>
	/// Also resets currentTalkingContent so that the same content can be said again.
	/// </summary>
	public void clear(){
		if(currentDialogBubble!=null){
			Destroy(currentDialogBubble.gameObject);
			currentDialogBubble = null;
			currentTalkingContent = string.Empty;
		}
	}

	public bool isTalking(){
		return currentDialogBubble!=null;
	}

	public bool isGossiping(){
		if(currentDialogBubble==null) return false;
		return currentTalkingContent.StartsWith("say:");
	}
}
