/*
 * Draws range markers in the XZ plane as line renderers: either four quarter-circle arcs or, when
 * angleDecalage is 360, one full circle. updatePosition picks the visible arcs from ranges and
 * their colours from the battery flags, sets them to radius zero, and starts showRangeDynamic.
 * That coroutine grows them in quarter-second stages to radii 15, 30, 45 and 60, or grows the
 * circle to 20. showRange and showRange360 rebuild a line's whole point list on each call, so
 * every animation frame recomputes each visible shape.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class rangeLine : MonoBehaviour {
	/// <summary>
	/// line01 to line04 match ranges[0] to ranges[3]; in circle mode only line01 is looked up.
	/// </summary>
	private GCLineRenderer line01;
	private GCLineRenderer line02;
	private GCLineRenderer line03;
	private GCLineRenderer line04;
	
	[HideInInspector]
	public bool battery15 = false;
	[HideInInspector]
	public bool battery45 = false;
	[HideInInspector]
	public bool battery60 = false;
	
	/// <summary>
	/// Degrees added to the arc's base start of 45 degrees, so the default -45 makes the arc run
	/// from 0 to 90 degrees; a value of 360 selects circle mode.
	/// </summary>
	public float angleDecalage = -45f;
	
	[HideInInspector]
	public bool[] ranges = new bool[4];

	void Awake(){
		if(angleDecalage != 360f) {
			line01 = transform.Find("line15").gameObject.GetComponent<GCLineRenderer>();
			line02 = transform.Find("line30").gameObject.GetComponent<GCLineRenderer>();
			line03 = transform.Find("line45").gameObject.GetComponent<GCLineRenderer>();
			line04 = transform.Find("line60").gameObject.GetComponent<GCLineRenderer>();
		}else{
			line01 = transform.Find("line20").gameObject.GetComponent<GCLineRenderer>();
		}
	}
	
	public void updatePosition() {
		// Stops any growth still running, so two animations do not write to the same lines.
		StopAllCoroutines();
		if(angleDecalage == 360f) {
			showRange360(line01, 0, Color.green);
			
		}else{
			if(ranges[0]){
				// line01 turns blue with battery15, line03 and line04 turn orange with battery45
				// and battery60, and line02 is always white.
				Color color = (battery15) ? GameManager.singleton.blueColor : Color.white;
				showRange(line01, 0, color);
			}else{
				line01.gameObject.SetActive(false);
			}
			if(ranges[1]){
				showRange(line02, 0, Color.white);
			}else{
				line02.gameObject.SetActive(false);
			}
			if(ranges[2]){
				Color color = (battery45) ? GameManager.singleton.orangeColor : Color.white;
				showRange(line03, 0, color);
			}else{
				line03.gameObject.SetActive(false);
			}
			if(ranges[3]){
				Color color = (battery60) ? GameManager.singleton.orangeColor : Color.white;
				showRange(line04, 0, color);
			}else{
				line04.gameObject.SetActive(false);
			}
		}
		StartCoroutine(showRangeDynamic());
	}
	
	private void showRange(GCLineRenderer line, float range, Color color) {
		line.gameObject.SetActive(true);
		var center = Vector3.zero;
		var accuracyF = 0.01f; // répartit les points sur la courbe
		// PI/2/0.01 is 157.08, truncated to 157 and then raised to 158 points at x = 0, 0.01 …
		// 1.57 radians, because x starts one step below zero.
		var xPercentageInteger = (Mathf.PI / 2 / accuracyF);
		var roundedXPercentage = (int) xPercentageInteger;
		roundedXPercentage++;
		line.points.Clear();
		var x = -accuracyF;
		// Start angle in radians is PI/4 plus the offset, so -45 gives 0.
		float angleDebut = Mathf.PI / 4 + (Mathf.Deg2Rad * angleDecalage) ;
		for (var i = 0; i < roundedXPercentage; i++) {
			x += accuracyF;
			var toZeroX = range * Mathf.Cos(angleDebut + x);
			var toZeroZ = range * Mathf.Sin(angleDebut + x);
			toZeroX += center.x;
			toZeroZ += center.z;
			var newVector = new Vector3(toZeroX, 0, toZeroZ);
			
			line.points.Add(newVector);
		}
		line.color = color;
		
	}
	
	private void showRange360(GCLineRenderer line, float range, Color color) {
		line.gameObject.SetActive(true);
		var center = Vector3.zero;
		var accuracyF = 0.01f; // répartit les points sur la courbe
		// 2*PI/0.01 truncates to 628, plus one gives 629 points from 0.01 to 6.29 radians,
		// slightly past a full turn so the ends meet.
		var xPercentageInteger = (Mathf.PI * 2 / accuracyF);
		var roundedXPercentage = (int) xPercentageInteger;
		roundedXPercentage++;
		line.points.Clear();
		var x = 0f;
		
		for (var i = 0; i < roundedXPercentage; i++) {
			x += accuracyF;
			var toZeroX = range * Mathf.Cos(x);
			var toZeroZ = range * Mathf.Sin(x);
			toZeroX += center.x;
			toZeroZ += center.z;
			
			var newVector = new Vector3(toZeroX, 0, toZeroZ);
			
			line.points.Add(newVector);
		}
		line.color = color;
	}
	
	private IEnumerator showRangeDynamic() {
		float timer = 0;
		// timer counts real seconds, and timer*4 maps the first quarter second to 0..1; Lerp
		// clamps, so an overshoot in the last frame does no harm.
		while(timer <= 0.25f) {
			if(angleDecalage == 360f) {
				showRange360(line01, Mathf.Lerp(0, 20, timer*4), Color.green);
				
			}else{
				if(ranges[0]){
					Color color = (battery15) ? GameManager.singleton.blueColor : Color.white;
					showRange(line01, Mathf.Lerp(0, 15, timer*4), color);
				}
				if(ranges[1]){
					showRange(line02, Mathf.Lerp(0, 15, timer*4), Color.white);
				}
				if(ranges[2]){
					Color color = (battery45) ? GameManager.singleton.orangeColor : Color.white;
					showRange(line03, Mathf.Lerp(0, 15, timer*4), color);
				}
				if(ranges[3]){
					Color color = (battery60) ? GameManager.singleton.orangeColor : Color.white;
					showRange(line04, Mathf.Lerp(0, 15, timer*4), color);
				}
			}
			timer += Time.deltaTime * 1;
			yield return null;
		}
		// Each stage ends by fixing the line that stops growing at its exact radius, e.g. line01
		// at 15 here.
		if(angleDecalage == 360f) {
			showRange360(line01, 20, Color.green);
			
		}else{
			if(ranges[0]){
				Color color = (battery15) ? GameManager.singleton.blueColor : Color.white;
				showRange(line01, 15, color);
			}
		}
		
		// The remaining arcs keep growing, and (timer-0.25)*4 restarts the fraction at 0 for this
		// stage.
		while(timer <= 0.5f) {
			
			if(ranges[1]){
				showRange(line02, Mathf.Lerp(15, 30, (timer-0.25f)*4), Color.white);
			}
			if(ranges[2]){
				Color color = (battery45) ? GameManager.singleton.orangeColor : Color.white;
				showRange(line03, Mathf.Lerp(15, 30, (timer-0.25f)*4), color);
			}
			if(ranges[3]){
				Color color = (battery60) ? GameManager.singleton.orangeColor : Color.white;
				showRange(line04, Mathf.Lerp(15, 30, (timer-0.25f)*4), color);
			}
			timer += Time.deltaTime * 1;
			yield return null;
		}
		
		if(ranges[1]){
			showRange(line02, 30, Color.white);
		}
		
		while(timer <= 0.75f) {
			if(ranges[2]){
				Color color = (battery45) ? GameManager.singleton.orangeColor : Color.white;
				showRange(line03, Mathf.Lerp(30, 45, (timer-0.5f)*4), color);
			}
			if(ranges[3]){
				Color color = (battery60) ? GameManager.singleton.orangeColor : Color.white;
				showRange(line04, Mathf.Lerp(30, 45, (timer-0.5f)*4), color);
			}
			
			timer += Time.deltaTime * 1;
			yield return null;
		}
		if(ranges[2]){
			Color color = (battery45) ? GameManager.singleton.orangeColor : Color.white;
			showRange(line03, 45, color);
		}
		
		// The last stage takes only line04 from 45 to 60, so the whole growth lasts about one
		// second.
		while(timer <= 1f) {
			if(ranges[3]){
				Color color = (battery60) ? GameManager.singleton.orangeColor : Color.white;
				showRange(line04, Mathf.Lerp(45, 60, (timer-0.75f)*4), color);
			}
			
			timer += Time.deltaTime * 1;
			yield return null;
		}
		if(ranges[3]){
			Color color = (battery60) ? GameManager.singleton.orangeColor : Color.white;
			showRange(line04, 60, color);
		}
	}
}
