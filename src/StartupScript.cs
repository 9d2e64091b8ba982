/*
 * Generates a level from three resource paths, logs the time this took and the block map, then
 * removes the first diamond object found and logs the map again.
 */
using UnityEngine;
using Assets.Levels;
using System;

public class StartupScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
		string pathGemeentes="csv/Gemeentes";
		string pathLevel="csv/Levels/nederlandlvl_60_25";
		string pathLevelMapping="csv/LevelMappings/Provincies_nederland";

		Debug.Log ("Generating level");
		// Wall-clock time around the generation call, for the log line below.
		DateTime before=DateTime.Now;

		Level l=LevelHelper.GenerateLevel(pathLevel, pathGemeentes, pathLevelMapping);

		Debug.Log ("Level generated in: "+(DateTime.Now-before).TotalMilliseconds+ " ms");

		Debug.Log (l.NiceBlockMap());

		Debug.Log (l.ToString());

		// Takes the first object in Objects that is a DiamondLevelObject.
		LevelObject r = l.Objects.Find(o=> o is DiamondLevelObject);
		l.RemoveObject(r);

		Debug.Log (l.NiceBlockMap());

	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
