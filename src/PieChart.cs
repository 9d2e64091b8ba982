/*
 * Shows three values of the Fact in f as a pie that gains one wedge per hit: first the middle
 * value, then the lowest, then the next one up. Start picks the values and colors and draws a grey
 * disc. Each Update eases every revealed value toward its target and rebuilds the mesh from the
 * eased values, so the wedges and the number labels animate together. The third hit pays out coins
 * and an effect and starts a timer, after which the obstacle pops out.
 */
using UnityEngine;
using System.Collections.Generic;

using System.Linq;
using Assets.FactLib;

public class PieChart : BasePie {
	public GameObject minValue;
	public GameObject minKey;
	public GameObject minIndicator;
	
	public GameObject maxValue;
	public GameObject maxKey;
	public GameObject maxIndicator;
	
	public GameObject meValue;
	public GameObject meKey;
	public GameObject meIndicator;
	
	public GameObject unitText;
	public GameObject yearText;
	public GameObject categoryText;
	
	public Material baseMaterial;
	public Color colorMe;
	public Color colorMin;
	public Color colorMax;
	public Color colorTextFrame;
	
	public Material matMe;
	public Material matMin;
	public Material matMax;
	public Material matInactive;
	
	public GameObject fullEffect;
	
	
	public float minimalPieDegrees = 5f;
	public int pointsOnFull = 500;
	public float fullEffectScale = 5f;
	public float fullEffectShake = 10f;
	public float timeBeforeDeath = 5f;
	
	List<string> keys;
	List<float> values;
	
	/// <summary>
	/// There are three slots in reveal order: 0 is the middle value, 1 the lowest, 2 the next one
	/// up. current counts how many slots are revealed.
	/// </summary>
	List<string> currentKeys = new List<string>() { string.Empty, string.Empty, string.Empty };
	List<float> currentValues = new List<float>() { 0f, 0f, 0f };
	List<float> targetValues = new List<float>() { 0f, 0f, 0f };
	/// <summary>
	/// Wedges need non-negative sizes, so the slots hold absolute values and the sign is restored
	/// only for the displayed number.
	/// </summary>
	List<float> valueSigns = new List<float>() { 1f, 1f, 1f};
	
	int current = 0 ;
	
	float deathTimer;
	
	public Fact f;
	
	void Start () {
		// Without a Fact the whole GameObject is removed before anything reads f.
		if ( f == null ) {
			Destroy ( gameObject ) ;
			return ;
		}
		Init () ;
		GenerateColorsAndMaterials() ;
		
		InitializeLists();
		
		SetTexts () ;
		BuildPie () ;
		current = 0 ;
		
	}
	
	int initialDecimals = 0;
	
	void InitializeLists () {
	
		// Sorted ascending by Value. At least three entries are needed, because the slots read
		// indexes 0 to 2.
		var orderedDimValues = f.RandomDimValues.OrderBy(d => d.Value);
		
		values = new List<float>();
		keys = new List<string>();
		
		foreach (FactPart fp in orderedDimValues) {
			values.Add ( (float) fp.Value );
			keys.Add ( fp.DimValue );
		}
		
		initialDecimals = FindDecimalCount(values);
	
		// middle value is target ie 'Me'
		currentKeys[0] = keys[1];
		currentValues[0] = 0;
		targetValues[0] = Mathf.Abs ( values[1] );
		valueSigns[0] = Mathf.Sign ( values[1] );
		
		currentKeys[1] = keys[0];
		currentValues[1] = 0;
		targetValues[1] = Mathf.Abs ( values[0] );
		valueSigns[1] = Mathf.Sign ( values[0] );
		
		currentKeys[2] = keys[2];
		currentValues[2] = 0;
		targetValues[2] = Mathf.Abs ( values[2] );
		valueSigns[2] = Mathf.Sign ( values[2] );
	
	}
	
	string Format ( float v ) {
		return v.ToString ( "N" + initialDecimals );
	}
	
	void setValues () {
		// Units of up to four characters follow each number after a space; longer units go to
		// unitText in SetTexts instead.
		string unit = f.Unit.Length <= 4 ? " " + f.Unit : string.Empty;
		meValue.GetComponent<TextMesh>().text = Format(currentValues[0] * valueSigns[0]) + unit;
		minValue.GetComponent<TextMesh>().text = Format(currentValues[1] * valueSigns[1]) + unit;
		maxValue.GetComponent<TextMesh>().text = Format(currentValues[2] * valueSigns[2]) + unit;
	}
	
	void SetTexts () {
		setValues();
		minKey.GetComponent<TextMesh>().text = keys[0];
		meKey.GetComponent<TextMesh>().text = keys[1];
		maxKey.GetComponent<TextMesh>().text = keys[2];
		
		if ( f.Unit.Length > 4 ) {
			unitText.GetComponent<TextMesh>().text = f.Unit;
		}
		
		yearText.GetComponent<TextMesh>().text = f.SetDimensions.First().Value;
		categoryText.GetComponent<TextMesh>().text = f.Categories.Last();
	}
	
	void GenerateColorsAndMaterials () {
	
		// Needs an ObstacleProperties on the same object, whose color seeds every slot color.
		ObstacleProperties obstacle = GetComponent<ObstacleProperties>();
	
		// Each pie clones the base material four times, so recoloring leaves the shared asset
		// unchanged; OnDestroyed destroys these clones.
		matMe = (Material) Instantiate ( baseMaterial ) ;
		matMin = (Material) Instantiate ( baseMaterial ) ;
		matMax = (Material) Instantiate ( baseMaterial ) ;
		matInactive = (Material) Instantiate ( baseMaterial ) ;
		
		matMe.color = obstacle.color ;
		matMin.color = new HSVColor ( obstacle.color ).RotateRandomH ( 0.4f, 0.6f ).V(1).ToColor();
		matMax.color = new HSVColor ( matMin.color ).V ( 0.7f ).ToColor () ;
		matInactive.color = new HSVColor ( obstacle.color ).S ( 0.8f ).ToColor();
		
		var frame = new HSVColor ( matMe.color ).Sx ( 0.7f ). Vx ( 0.7f ).ToColor();
		
		minKey.GetComponent<FloatingText>().color = new HSVColor ( matMin.color ).Sx ( 0.7f ).Vx (0.7f).ToColor ();
		maxKey.GetComponent<FloatingText>().color = new HSVColor ( matMax.color ).Sx ( 0.7f ).Vx (0.7f).ToColor ();
		meKey.GetComponent<FloatingText>().color = frame;
		
		unitText.GetComponent<FloatingText>().color = frame;
		yearText.GetComponent<FloatingText>().color = frame;
		categoryText.GetComponent<FloatingText>().color = frame;
		
	}
	
	void BuildPie () {
		var mesh = new Mesh () ;
		Material[] materials = null ;
		
		// Before any hit the pie is a full grey disc, slightly smaller than size, with every label
		// and indicator hidden.
		if ( current == 0 ) {
			meIndicator.SetActive ( false ) ;
			minIndicator.SetActive ( false ) ;
			maxIndicator.SetActive ( false ) ;
			unitText.SetActive ( false );
			yearText.SetActive ( false );
			categoryText.SetActive ( false );
			mesh = GeneratePie ( mesh, 0, 360, size-0.01f ) ; 
			materials = new Material[] { matInactive } ;
		}
		else {
		
			var matList = new List<Material>() ;
			
			var sum = currentValues.Sum () ;
			// With every revealed value zero the wedges are empty, not NaN.
			if ( sum == 0f ) {
				sum = 1f ;
			}
			// These are fractions of the sum of the eased values, so the wedges grow as the values
			// converge; unrevealed slots are 0 and add nothing.
			var meProgress = currentValues[0] / sum ;
			var minProgress = currentValues[1] / sum ;
			var maxProgress = currentValues[2] / sum ;
			
			if ( current == 1 ) {
				// While the first value is still easing, it is drawn over a grey disc as current
				// over target, sweeping from nothing to a full circle until Update's snap makes it
				// equal. A zero target already equals its start of 0, so it skips this branch and
				// never divides by zero.
				if ( !currentValues[0].Equals ( targetValues[0] ) ) {
	
					matList.Add ( matInactive ) ;
					mesh = GeneratePie ( mesh, 0, 360, size-0.01f ) ; 
					meProgress = Mathf.Abs ( currentValues[0] /  targetValues[0] ) ;
				}
			}
			
			// Angles are in degrees: the lowest value runs from 0 to secondPart, the next one from
			// secondPart to thirdPart, and the middle value from thirdPart to 360. E.g. settled
			// values 3 (middle), 1 (lowest) and 6 sum to 10, giving 0–36, 36–252 and 252–360.
			var firstPart = 0f ;
			var secondPart = minProgress * 360 ;
			var thirdPart = (1-meProgress) * 360 ;
			var fourthPart = 360f ;

			// Materials are added in reveal order, which is the order the wedges are generated
			// below, after any grey disc.
			if ( current >= 1 ) {
				matList.Add ( matMe ) ;
				meIndicator.SetActive ( true ) ;
				unitText.SetActive ( true );
				yearText.SetActive ( true );
				categoryText.SetActive ( true );
			}						
			if ( current >= 2 ) {
				matList.Add ( matMin ) ;
				minIndicator.SetActive ( true ) ;
				// A revealed lowest wedge keeps at least minimalPieDegrees, e.g. 2 degrees becomes
				// 5 at the default.
				if ( secondPart < minimalPieDegrees ) {
					Debug.Log ( "CORRECTION FOR 'MIN' INDICATOR" ) ;
					secondPart = minimalPieDegrees ;
				}
			}
			if ( current >= 3 ) {
				matList.Add ( matMax );
				maxIndicator.SetActive ( true );
				// Once all three slots are shown, the middle wedge likewise keeps at least
				// minimalPieDegrees by moving its start back.
				if ( fourthPart - thirdPart < minimalPieDegrees ) {
					Debug.Log ( "CORRECTION FOR 'ME' INDICATOR" ) ;
					thirdPart = fourthPart - minimalPieDegrees ;
				}
			}

			// me value
			materials = matList.ToArray() ;
			mesh = GeneratePie ( mesh, thirdPart, fourthPart, size ) ;
			
			// A wedge narrower than 20 degrees gets its indicator moved to 0.9 of size along the
			// wedge's middle angle; wider wedges leave the indicator where it was.
			if ( fourthPart - thirdPart < 20 )  {
				var v1 = Deg2Vector ( thirdPart + (fourthPart-thirdPart)/2 ).normalized ; 
		
				meIndicator.transform.localPosition = V.z(v1 * size * 0.9f, meIndicator.transform.localPosition.z ) ;
			}
			
			if ( minProgress > 0 ) {
			
				// min value
				mesh = GeneratePie ( mesh, firstPart, secondPart, size ) ;
				
				if ( secondPart - firstPart < 20 )  {
					var v2 = Deg2Vector ( firstPart + (secondPart-firstPart)/2 ).normalized ; 
					
					minIndicator.transform.localPosition =  V.z ( v2 * size * 0.9f, minIndicator.transform.localPosition.z ) ;
				}
			}
			
			if ( maxProgress > 0 ) {
			
				mesh = GeneratePie ( mesh, secondPart , thirdPart, size ) ;
				// max value
				var v3 = Deg2Vector ( secondPart + 10 ).normalized ; 
				
				// This indicator sits 10 degrees past the start of its wedge at 0.9 of size,
				// whatever the wedge's width.
				maxIndicator.transform.localPosition =  V.z ( v3 * size * 0.9f, maxIndicator.transform.localPosition.z ) ;
			}
		}
		
		SetMesh ( mesh, materials ) ;
		// Labels are refreshed from the eased values on every rebuild, so the numbers count up
		// along with the wedges.
		setValues () ;
	}
	
	int FindDecimalCount ( List<float> values ) {
		// Returns the fewest decimals, 0 to 2, at which every value is whole after scaling,
		// otherwise 3. E.g. 2, 4.5 and 3 fail at 0 and pass at 1. An empty list gives 0.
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
	
	void Update () {
		
		if ( current >= 1 ) {
			// Each revealed slot closes a convergeSpeed times deltaTime share of its remaining gap
			// per frame.
			currentValues[0] += (targetValues[0] - currentValues[0]) * convergeSpeed * Time.deltaTime ;
		}
		if ( current >= 2 ) {
			currentValues[1] += (targetValues[1] - currentValues[1]) * convergeSpeed * Time.deltaTime ;
		}
		if ( current >= 3 ) {
			currentValues[2] += (targetValues[2] - currentValues[2]) * convergeSpeed * Time.deltaTime ;
		}
		// The float easing can stall just short of a target, so a slot this close takes it.
		for ( int i = 0 ; i < currentValues.Count && i < current ; i++ ) {
			// The tolerance is 0.01% of the target, e.g. 0.05 for 500. A target of 0 needs an
			// exact match, which its start of 0 already is.
			if ( Mathf.Abs ( targetValues[i] - currentValues[i] ) <= targetValues[i] * 0.0001f ) {
				currentValues[i] = targetValues[i] ;
			}
		}
		
		// deathTimer is set in OnHit at the third reveal. Once it drops below 0 the countdown
		// stops, so PopOut runs once.
		if ( current  >= targetValues.Count && deathTimer >= 0f ) {
			deathTimer -= Time.deltaTime ;
			if ( deathTimer < 0f ) {
				GetComponent<ObstacleProperties>().PopOut(true, true);
			}
		}
		
		BuildPie () ;
	}
	
	protected override void OnDestroyed(object sender, System.EventArgs e)
	{
		// Releases the four material clones made in GenerateColorsAndMaterials.
		foreach ( Material m in new [] { matMe, matMin, matMax, matInactive } ) {
			Destroy ( m ) ;
		}
	}
	
	protected override void OnHit(object sender, System.EventArgs e)
	{
		// increase current index in arrays;
		current++ ;
		
		// Only the hit that reaches exactly three pays out. Later hits raise current further
		// without repeating the payout or resetting the timer.
		if ( current == targetValues.Count ) {

			deathTimer = timeBeforeDeath;
			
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
