/*
 * Keeps the campaign state in one ContainedMapData instance on an object that survives scene loads
 * and is reachable through the static MapData field. Save writes that instance with
 * BinaryFormatter to a file chosen by map number under the persistent data folder, and Load
 * replaces it from the same file. Loading goes through a binder that admits only primitives,
 * strings and the listed save types, or arrays of them, and fails on anything else.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;


public class mapData:MonoBehaviour {

	public ContainedMapData savedMapData;

	public static mapData MapData;

	/// <summary>
	/// Resolves each type name in the stream and unwraps array types to their element, so int[] is
	/// checked as int; a name that does not resolve, or an element that is neither primitive nor in
	/// the set, raises SerializationException and aborts the load.
	/// </summary>
	private sealed class SaveDataBinder : SerializationBinder {
		private static readonly HashSet<Type> allowedTypes = new HashSet<Type> {
			typeof(string),
			typeof(ContainedMapData),
			typeof(ContainedMapData.missionData),
			typeof(ContainedMapData.boostCardData),
			typeof(ContainedMapData.shipCardData),
			typeof(ContainedMapData.fleetData),
			typeof(List<ContainedMapData.missionData>),
			typeof(List<int[]>),
			typeof(List<ContainedMapData.boostCardData>),
			typeof(List<ContainedMapData.shipCardData>),
			typeof(List<string>),
			typeof(List<ContainedMapData.fleetData>)
		};

		public override Type BindToType(string assemblyName, string typeName){
			Type type = Type.GetType (typeName + ", " + assemblyName);
			Type element = type;
			while (element != null && element.IsArray) {
				element = element.GetElementType ();
			}
			if (element == null || !(element.IsPrimitive || allowedTypes.Contains (element))) {
				throw new SerializationException ("Unexpected type in map data: " + typeName);
			}
			return type;
		}
	}

	public void Awake(){

		DontDestroyOnLoad (this.gameObject);

		// Sets the static reference and starts from empty data, so the most recently woken
		// instance is the one MapData points to.
		MapData = this;
		savedMapData = new ContainedMapData ();
	}

	/// <summary>
	/// Maps 2 and 3 get their own files, while 1 and every other number use the default file;
	/// FileMode.Create overwrites an existing save.
	/// </summary>
	public void Save(int currentMap){
		BinaryFormatter formatter = new BinaryFormatter ();
		string mapName = "/bfgl.dat";
		switch (currentMap){
		case 1:
			mapName = "/bfgl.dat";
			break;
		case 2:
			mapName = "/bfglFT.dat";
			break;
		case 3:
			mapName = "/bfglNC.dat";
			break;
		}
		FileStream fileStream = File.Open (Application.persistentDataPath + mapName, FileMode.Create);
		formatter.Serialize (fileStream, savedMapData);
		fileStream.Close ();
	}

	/// <summary>
	/// Returns false and keeps the current data when the file is missing; otherwise the whole
	/// object is replaced by the deserialized one.
	/// </summary>
	public bool Load(int targetMap){
		string mapName = "/bfgl.dat";
		switch (targetMap){
		case 1:
			mapName = "/bfgl.dat";
			break;
		case 2:
			mapName = "/bfglFT.dat";
			break;
		case 3:
			mapName = "/bfglNC.dat";
			break;
		}
		if (File.Exists (Application.persistentDataPath + mapName)) {
			BinaryFormatter formatter = new BinaryFormatter ();
			formatter.Binder = new SaveDataBinder ();
			FileStream fileStream = File.Open (Application.persistentDataPath + mapName, FileMode.Open);

			savedMapData = (ContainedMapData)formatter.Deserialize (fileStream);
			fileStream.Close ();
			return true;
		}
		return false;
	}
}

[System.Serializable]
public class ContainedMapData{

	public bool loaded = false;
	public int turnNumber;
	public int chapter;
	public int lastMainMission;
	public bool vitria;
	public bool turnEndProcessing;
	public bool playerIsCurrent;

	[System.Serializable]
	public struct missionData{
		public string prefabName;
		public bool missionDone;
		public bool objective1rewarded;
		public bool bonusRewardObtained;
		public int turnPoped;
	}
	public List<missionData> missions = new List<missionData>();

	public bool mapBattleTyDone;
	public bool mapBattleImpDone;
	public bool mapMovement;
	public bool mapPlanet;

	public List<int[]> caseChecked = new List<int[]>();

	[System.Serializable]
	public struct boostCardData{
		public string prefabName;
		public bool favorite;
	}
	public List<boostCardData> boostCards = new List<boostCardData>();

	[System.Serializable]
	public struct shipCardData{
		public string prefabName;
		public bool favorite;
	}
	public List<shipCardData> shipCardsImp = new List<shipCardData>();
	public List<shipCardData> shipCardsBlood = new List<shipCardData>();
	public List<string> tyranidShipCards = new List<string>();

	[System.Serializable]
	public struct fleetData{
		public int faction;
		public int[] mapPosition;
		public bool actionTaken;
	}

	public List<fleetData> playerFleets = new List<fleetData>();
	public List<fleetData> tyranidFleets = new List<fleetData>();

	/// <summary>
	/// These arrays have the same counts as the two Vitria and four Cryptus orbit entries in
	/// planetCharges.
	/// </summary>
	public int[] planetChargesVitra = new int[2];
	public int[] planetChargesCryptus = new int[4];
}
