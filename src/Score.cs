/*
 * A singleton that keeps the point total and the multiplier, eases a displayed score toward the
 * total, and writes the score, multiplier and life texts. AddPoints scales what it adds by the
 * multiplier, and IncreaseMultiplier caps that at maxMultiplier. Start subscribes to Game's start
 * and death events to reset and refresh the life counter, so Game.get() must already exist when
 * Start runs. The texts' sort order switches between front and back depending on whether any
 * points are held.
 */
using UnityEngine;
using System;

public class Score : MonoBehaviour {

	private static Score myself;
	
	public GameObject goTextPoints;
	public GameObject goTextMultiplier;
	public GameObject lifeCounter;
	
	/// <summary>
	/// points is the real total; current is the displayed value that trails it.
	/// </summary>
	private float points;
	private float current;
	
	private int multiplier = 1;
	public int maxMultiplier;
	
	public float convergeSpeed = 20;
	
	private TextMesh textPoints;
	private TextMesh textMultiplier;
	private TextMesh textLife;
	
	public static Score get(){
		return myself;
	}
	
	// Use this for initialization
	void Start () {
		points = 0;
		
		multiplier = 1;
		myself = this;
		
		textPoints = goTextPoints.GetComponent<TextMesh>();
		textMultiplier = goTextMultiplier.GetComponent<TextMesh>();
		textLife = lifeCounter.GetComponent<TextMesh>();
		
		UpdateHealth();
		
		Game.get().PlayerDied += Score_PlayerDied;
		Game.get().GameStarted += Score_GameStarted;
	}
	
	/// <summary>
	/// hidden starts false, so the first HideFromMenu call does apply order 5.
	/// </summary>
	private bool hidden;

	public void SetOrder(int order, int id){
		goTextPoints.renderer.sortingLayerID = id;
		goTextPoints.renderer.sortingOrder = order;
		
		renderer.sortingLayerID = id;
		renderer.sortingOrder = order;
		
		// The multiplier and life texts always get layer 6, order 5, whatever arguments are
		// passed.
		goTextMultiplier.renderer.sortingLayerID = 6;
		goTextMultiplier.renderer.sortingOrder = 5;
		
		lifeCounter.renderer.sortingLayerID = 6;
		lifeCounter.renderer.sortingOrder = 5;
	}
	
	public void ShowOnMenu(){
		if(!hidden){
			return;
		}
		hidden = false;

		SetOrder(20,6);
		
	}
	
	public void HideFromMenu(){
		if(hidden){
			return;
		}
		hidden = true;
		SetOrder(5,6);
	}
	
	public void UpdateHealth(){
		textLife.text = "x" + Game.Health;
	}
	
	void Score_GameStarted (object sender, EventArgs e)
	{
		get().Reset();
		UpdateHealth();
	}

	
	void Score_PlayerDied (object sender, EventArgs e)
	{
		UpdateHealth();
	}

	public void ResetMultiplier(){
		multiplier = 1;
	}
	public void IncreaseMultiplier() {
		multiplier++;
		// With maxMultiplier 4, repeated calls go 2, 3, 4, 4.
		multiplier = Math.Min(maxMultiplier,multiplier);
	}
	public void MaxMultiplier() {
		multiplier = maxMultiplier;
	}
	
	public void ResetPoints(){
		points = 0;
	}
	
	public int AddPoints(int p) {
		points += p * multiplier;
		// It adds and returns the scaled amount, so 10 at multiplier 3 adds 30 and returns 30.
		return p * multiplier;
	}
	
	// Update is called once per frame
	void Update () {
		// Displayed score eases toward the real total by a fraction convergeSpeed * deltaTime per
		// frame, at most the whole gap.
		current += (points-current)*Mathf.Min(1,convergeSpeed*Time.deltaTime);
	
		// The "n0" format adds group separators and drops decimals.
		textPoints.text = string.Format("{0:n0}", Mathf.Round(current));
		textMultiplier.text = multiplier+"x";
		
		// Hide and Show return early when already in that state, so the sort order is rewritten
		// only on a change.
		if(points == 0){
			HideFromMenu();
		}else{
			ShowOnMenu();
		}
	}
	
	public void Reset(){
		ResetPoints();
		ResetMultiplier();
	}
}
