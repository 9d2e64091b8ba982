/*
 * Draws the numeric series of the Fact in f through BuildGraph and adds points as it is hit. Start
 * loads x and y from the Fact and shows the first point. Each hit calls Increase, which appends
 * the next point at the previous point's position; Update then slides that newest point to its
 * target while rebuilding the graph and labels. Once every point is added and the last one has
 * nearly arrived, coins and an effect are spawned, and a timer later pops the obstacle out.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

using LumenWorks.Framework.IO.Csv;

using Assets.FactLib;
using System;

public class PieGraph : BasePie {

	public GameObject titleText;
	public GameObject rangeText;
	public GameObject unitText;
	public GameObject categoryText;
	public GameObject minText;
	public GameObject maxText;
	
	public GameObject minTextSprite;
	public GameObject maxTextSprite;
	
	public Color colorBackground;
	public Color colorGraph;
	public Color colorTitleFrame;
	public Color colorTextFrame;
	public Color colorDivider;
	
	public Material baseMaterial;
	
	Material inactive, background1, background2, slice1, slice2, divider, center;
		
	public List<float> xValues = new List<float> { 1999f, 2004f, 2009f, 2040f, 2050f } ;
	public List<float> yValues = new List<float> { 2f, 4f, 3f, 6f, 9f } ;	
		
	public Fact f;
	
	public GameObject fullEffect;
	
	public int pointsOnFull = 500;
	public float fullEffectScale = 5f;
	public float fullEffectShake = 10f;
	public float timeBeforeDeath = 5f;
	
	
	private List<float> currentX = new List<float>();
	private List<float> currentY = new List<float>();
	int current = 0 ;
	
	private float deathTimer;
	private bool wasHit;

	
	void Start () {	
		Init () ;
		GenerateBackgrounds () ;
		Debug.Log ( f ) ;
		if ( f == null ) {
			// Destroy(this) removes only this component and leaves the GameObject in place.
			Destroy ( this ) ;
			return ;
		}
		if ( f.FactIsNumerical == false ) {
			Destroy ( this ) ;
			return ;
		}
		
		// Inspector sample data is replaced by the Fact's values, with DimDecimal on x and Value
		// on y.
		xValues.Clear () ;
		yValues.Clear () ;
		foreach	( FactPart fp in f.RandomDimValues ) {
			xValues.Add ( (float) fp.DimDecimal ) ;
			yValues.Add ( (float) fp.Value ) ;
		}
		
		// At least one entry is required, since First() throws on an empty list. The graph starts
		// with this single point.
		currentX.Add ( xValues.First () ) ;
		currentY.Add ( yValues.First () ) ;
		BuildGraph ( currentX, currentY, MaterialSetter, 0 ) ;
		
		minTextSprite.SetActive ( false ) ;
		maxTextSprite.SetActive ( false ) ;

		titleText.SetActive ( false ) ;
		rangeText.SetActive ( false ) ;
		unitText.SetActive ( false ) ;
		categoryText.SetActive ( false ) ;
		minText.SetActive ( false ) ;
		maxText.SetActive ( false ) ;
		
		// Decimal counts come from the target values, so the labels keep one format while points
		// move.
		initialDecimalsX = FindDecimalCount(xValues);
		initialDecimalsY = FindDecimalCount(yValues);
	}
	
	/// <summary>
	/// Same search as in PieChart: the fewest decimals, 0 to 2, that make every value whole when
	/// scaled, otherwise 3.
	/// </summary>
	int FindDecimalCount ( List<float> values ) {
		var upperBound = 3 ;
		
		for ( int decimals = 0 ; decimals < upperBound ; decimals++ ) {
			var pow = Mathf.Pow ( 10, decimals ) ;
			bool suffices = true ;
			foreach ( var v in values ) {
				suffices = suffices && Mathf.Round ( v * pow ).Equals ( v * pow ) ;
				if ( !suffices) {
					break ;
				}
			}
			if ( suffices ) {
				return decimals ;
			}
		}
		
		return upperBound ;
	}
	
	int initialDecimalsX = 0;
	int initialDecimalsY = 0;
	
	string FormatX ( float v ) {
		// F adds no group separators, so a year like 2009 stays as written; y values use N, which
		// does add them.
		return v.ToString ( "F" + initialDecimalsX );
	}
	
	string FormatY ( float v ) {
		return v.ToString ( "N" + initialDecimalsY );
	}
	 
	 void GenerateBackgrounds () {
	 	ObstacleProperties obstacle = GetComponent<ObstacleProperties>();
	 	// Needs an ObstacleProperties on the same object. Its color becomes the background, and a
	 	// RotateRandomH variant of it becomes the graph color.
	 	var hsv = new HSVColor ( obstacle.color ) ;
	 	
	 	colorBackground = hsv.ToColor();
	 	colorGraph = hsv.RotateRandomH ( 0.4f, 0.6f ).ToColor() ;
	 	
	 	colorTitleFrame = new HSVColor ( colorGraph ).S ( 1f ).V ( 0.7f ).ToColor () ;
	 	titleText.GetComponent<FloatingText>().color = colorTitleFrame;
		rangeText.GetComponent<FloatingText>().color = new HSVColor ( Color.black).A ( 0.4f ).ToColor();
		unitText.GetComponent<FloatingText>().color = colorTitleFrame;
		categoryText.GetComponent<FloatingText>().color = colorTitleFrame;
		minText.GetComponent<FloatingText>().color = new HSVColor ( Color.black).A ( 0.4f ).ToColor();
		maxText.GetComponent<FloatingText>().color = new HSVColor ( Color.black).A ( 0.4f ).ToColor();
		
		// Seven clones of the base material, released in OnDestroyed.
		inactive = (Material) Instantiate ( baseMaterial ) ;
		background1 = (Material) Instantiate ( baseMaterial ) ;
		background2 = (Material) Instantiate ( baseMaterial ) ;
		slice1 = (Material) Instantiate ( baseMaterial ) ;
		slice2 = (Material) Instantiate ( baseMaterial ) ;
		divider = (Material) Instantiate ( baseMaterial ) ;
		center = (Material) Instantiate ( baseMaterial ) ;
		
		inactive.color = colorBackground;
		background1.color = colorBackground;
		background2.color = HSVColor.FromColor ( colorBackground ).Vx ( 0.8f).Sx( 0.8f).ToColor();
		slice1.color = colorGraph;
		slice2.color = HSVColor.FromColor(colorGraph).Vx ( 0.8f ).Sx(0.8f).ToColor();
		divider.color = colorDivider;
		center.color = colorBackground; 
	 }
	 
	 /// <summary>
	 /// Handed to BuildGraph to pick a material for each part; any value not listed gets the
	 /// inactive material.
	 /// </summary>
	 Material MaterialSetter ( GraphMaterial gm ) {
	 	switch ( gm ) {
	 	case GraphMaterial.Background1 :
	 		return background1 ;
	 	case GraphMaterial.Background2:
	 		return background2 ;
	 	case GraphMaterial.Slice1 :
	 		return slice1;
	 	case GraphMaterial.Slice2:
	 		return slice2 ;
	 	case GraphMaterial.Center:
	 		return center ;
	 	case GraphMaterial.Divider:
	 		return divider ;
	 	}
	 	
	 	return inactive ;
	 }
	 
	 
	
	void Increase () {
	
		// current stops at the count until the payout, so hits while the last point still
		// converges cannot skip it.
		if ( current < xValues.Count ) {
			current++ ;
		}
	
		if ( currentX.Count < xValues.Count ) {
			var lastX = currentX.Count > 0 ? currentX.Last () : 0f ;
			var lastY = currentY.Count > 0 ? currentY.Last () : 0f ;
		
			// Take rebuilds both lists from the targets, so earlier points snap to their targets.
			// The new last entry is then set to the previous last point, so it starts there and
			// Update slides it out. E.g. [1999] with targets 1999, 2004, 2009 becomes [1999, 1999]
			// and then eases toward 2004.
			currentX = xValues.Take( currentX.Count + 1).ToList();
			currentY = yValues.Take ( currentY.Count + 1).ToList();
			
			currentX [ currentX.Count - 1 ] = lastX ;
			currentY [currentY.Count -1 ] = lastY ;
			
			// Labels are switched on and filled only when a JumpTextManager exists.
			if ( JumpTextManager.get () != null ) {
				
				titleText.SetActive ( true ) ;
				rangeText.SetActive ( true ) ;
				unitText.SetActive ( true ) ;
				categoryText.SetActive( true ) ;
				minText.SetActive ( true ) ;
				maxText.SetActive ( true ) ;
				minTextSprite.SetActive ( true ) ;
				maxTextSprite.SetActive ( true ) ;
				titleText.GetComponent<TextMesh>().text = "<b>" + f.SetDimensions[0].Value + "</b>" ;
				categoryText.GetComponent<TextMesh>().text = f.Categories.Last () ;
				// Units of four characters or fewer stay hidden here and are appended to the min
				// and max labels instead.
				if ( f.Unit.Length <= 4 ) {
					unitText.SetActive ( false );
				}
				else {
					unitText.GetComponent<TextMesh>().text = f.Unit.Length > 4 ? "<i>" + f.Unit + "</i>" : string.Empty ;
				}
				

			}
			
		}
		
	}
	
	protected override void OnDestroyed(object sender, System.EventArgs e)
	{
		foreach ( Material m in new [] { inactive, background1, background2, slice1, slice2, divider, center } ) {
			Destroy ( m ) ;
		}
	}
	
	protected override void OnHit(object sender, System.EventArgs e)
	{
		// fast forward ? 
		if ( xValues.Count - currentX.Count > 8 ) {
			Increase () ;
		}
		
		if ( xValues.Count - currentX.Count > 3 ) {
			Increase () ;
		}

		Increase () ;

		
		if ( !wasHit ) {
			wasHit = true;
		}
	}
	
	void Update () {
		
		// current passes the count only in the finish block below, so the countdown starts after
		// the payout and PopOut runs once.
		if ( current > xValues.Count && deathTimer >= 0f ) {
			deathTimer -= Time.deltaTime ;
			if ( deathTimer < 0f ) {
				GetComponent<ObstacleProperties>().PopOut(true, true);
			}
		}
		
		var lastIndex = currentX.Count - 1 ;
		if ( lastIndex >= 0 ) {
			// Only the newest point moves. lastIndex stays within xValues because Increase never
			// appends past its count.
			var diffx = ( xValues[lastIndex] - currentX[lastIndex] ) * convergeSpeed ;
			var diffy = ( yValues[lastIndex] - currentY[lastIndex] ) * convergeSpeed ;
			// While either scaled gap is above 0.01, the point moves by convergeSpeed times
			// deltaTime of its gap and the graph and labels are rebuilt. Between 0.0001 and 0.01
			// it snaps to its target without a rebuild.
			if ( Mathf.Abs ( diffx ) > 0.01f || Mathf.Abs ( diffy ) > 0.01f ) {
				currentX[lastIndex] += diffx * Time.deltaTime;
				currentY[lastIndex] += diffy * Time.deltaTime;

				
				// calculating scaling relative to the original graph ( not yet finished converging ... )
				if ( lastIndex <= 1) {
						
					// With one or two points, the largest of their target y values is passed to
					// BuildGraph instead of 0.
					var max = yValues.Take ( lastIndex + 1 ).Max () ;
					BuildGraph ( currentX, currentY, MaterialSetter, max) ;
				}
				else {
					BuildGraph ( currentX, currentY, MaterialSetter, 0 ) ;
				}
				
				// setting text values ...
				rangeText.GetComponent<TextMesh>().text = "<i>" + FormatX ( currentX.First () ) + " - " + FormatX ( currentX.Last ())  + "</i>";
				// Labels show current values, not targets: min and max are taken over current y,
				// with a short unit appended without a space.
				minText.GetComponent<TextMesh>().text = string.Empty + FormatY ( currentY.Min () ) + (f.Unit.Length <= 4 ? f.Unit : string.Empty );
				maxText.GetComponent<TextMesh>().text = string.Empty + FormatY ( currentY.Max () ) + (f.Unit.Length <= 4 ? f.Unit : string.Empty);
						
			}
			else if ( Mathf.Abs ( diffx ) > 0.0001f || Mathf.Abs ( diffy ) > 0.0001f ) {
				currentX[lastIndex] = xValues[lastIndex];
				currentY[lastIndex] = yValues[lastIndex];
			}
			
			// The graph finishes when every point is added and the last x is past 99.9% of its
			// target, e.g. 2047.95 for 2050.
			if ( currentX.Last () > xValues.Last () * 0.999f && current == xValues.Count ) {
				// done 
				deathTimer = timeBeforeDeath;
				
				// Moving current past the count makes this block run once and starts the countdown
				// from the next Update.
				current = xValues.Count + 1 ;
				CoinManager.get().SpawnCoins ( pointsOnFull, transform.position ) ;				
				if ( fullEffect != null ) {
														
					CameraManager.get().Shake ( fullEffectShake ) ;
					
					var eff = (GameObject) Instantiate ( fullEffect ) ;
					eff.transform.position = transform.position;
					eff.transform.localScale = fullEffectScale * eff.transform.localScale;
					Dump.me(eff);
				}
			}
			
		}
		
	}
	
}
