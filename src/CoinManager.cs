/*
 * A singleton that breaks a point total into randomly chosen coin prefabs at one location and sets
 * each coin's value. get() returns null until Start has run.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class CoinManager : MonoBehaviour {

	private static CoinManager myself;
	
	public GameObject coin;
	public List<int> coinTypes = new List<int>(){5,10,25,50};
	
	private int min;
	
	public static CoinManager get(){
		return myself;
	}
	
	
	void Start () {
		myself = this;
		min = coinTypes.Min();
	}
	
	public void SpawnCoins(int points, Vector3 location){
		// Points snap to the nearest multiple of the smallest coin type: 37 with min 5 gives
		// round(7.4)*5 = 35.
		points = (int)Mathf.Round((float)points/min)*min;
		while(points > 0){
			int nextCoin = coinTypes[Random.Range(0, coinTypes.Count)];
			// A pick larger than the remainder is skipped and the loop draws again.
			if(nextCoin <= points){
				GameObject go = Instantiate(coin) as GameObject;
				go.transform.position = location;
				Dump.me(go);


				Coin c = go.GetComponent<Coin>();
				c.coinValue = nextCoin;
				points -= nextCoin;
			}
		}
		
	}
}
