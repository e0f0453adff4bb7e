/*
 * Pairs a progress bar value with its display label.
 */
using UnityEngine;

public class MissionProgress {
	public float progressBar;
	public string progressLabel;
	public MissionProgress(float progressBar, string progressLabel){
		this.progressBar = progressBar;
		this.progressLabel = progressLabel;
	}
}
