/*
 * Shows a ship's stat card, with a 3D preview turning in front of a shared preview camera.
 * openCardUI stores the ShipProfile, builds the list of ships the card can cycle through, and
 * calls showInfo. showInfo first calls hideInfo to clear the card, then fills the weapon slots,
 * stats and the order, status and critical icon panels from that profile. The next and previous
 * buttons swap the profile and run a coroutine that slides the side card in while
 * GameManager.CanAct is false. showBonus switches the side card for a list of equipment buttons,
 * and showBonusCard loads the chosen equipment card from Resources. The profile, preview, ship
 * list and equipment card fields are shared state that every one of these paths reads or replaces.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class battleCardUI : MonoBehaviour {

	/// <summary>
	/// The preview instance created by showInfo. Update turns it while it exists, and hideInfo and
	/// closeCardUI destroy it.
	/// </summary>
	GameObject shipPreview;
	/// <summary>
	/// The camera from GameManager, cached in Awake. It is switched on while the card is open, and
	/// showInfo places the preview along its forward axis.
	/// </summary>
	GameObject previewCam;

	/// <summary>
	/// Each sprite array is read by fixed index in the lookup methods below, so the Inspector order
	/// must match those indexes. spritesWeap needs 16 entries (getWeaponSprite reads index 15),
	/// spritesStatus 5, spritesOrdnance 6, spritesArcOfFire 4 and spritesSlot 3.
	/// </summary>
	public Sprite[] spritesOrdnance;
	public Sprite[] spritesArcOfFire;
	public Sprite[] spritesSlot;
	public Sprite[] spritesStatus;
	public Sprite[] spritesWeap;
	public Sprite[] spritesBoost;

	
	/// <summary>
	/// One prefab serves every icon on the card: ordnance types, orders, critical damages and
	/// status. It must carry an Image component.
	/// </summary>
	public GameObject prefabOrdnanceIcon;
	/// <summary>
	/// The ship on display. openCardUI, both switch methods and both filter methods replace it, and
	/// every fill method reads it.
	/// </summary>
	public ShipProfile profile;

	/// <summary>
	/// Stat colours used by showInfo. Blue means a value above its base, orange means below its
	/// base or hull damage, and white means unchanged.
	/// </summary>
	[HideInInspector]
	public Color blueColor = new Color(0f, 0.8f, 0.88f, 1);
	[HideInInspector]
	public Color redColor = new Color(0.76f, 0.15f, 0.18f, 1);
	[HideInInspector]
	public Color yellowColor = new Color(1f, 0.95f, 0f, 1);
	[HideInInspector]
	public Color orangeColor = new Color(0.95f, 0.3f, 0.01f, 1);

	

	/// <summary>
	/// The ships the next and previous buttons cycle through. yourFleet and ennemyFleet clear it
	/// and rebuild it.
	/// </summary>
	List<GameObject> shipList = new List<GameObject>();

	/// <summary>
	/// True while a slide coroutine is running. OnDisable checks it to undo the coroutine's
	/// unfinished work.
	/// </summary>
	bool sliding;

	/// <summary>
	/// The one equipment card instance on show. showBonusCard and hideInfo destroy it before
	/// anything replaces it.
	/// </summary>
	GameObject boostCard;

	/// <summary>
	/// The width of SideCard. The slide coroutines use it as the negative horizontal start offset,
	/// so the card enters from one full width to the left.
	/// </summary>
	float decalageX;

	// Use this for initialization
	void Awake () {
		// The width is measured once here, and later slides reuse this value.
		decalageX = this.gameObject.transform.Find("SideCard").gameObject.GetComponent<RectTransform>().rect.size.x;
		
		// GameManager.singleton must already exist when this Awake runs, or the camera cannot be
		// cached.
		previewCam = GameManager.singleton.previewCam;
	}
	
	/// <summary>
	/// Disabling the object stops a running slide coroutine before its last lines run. This puts
	/// SideCard back at rest and gives CanAct back, so input is not left locked.
	/// </summary>
	void OnDisable () {
		if(sliding) {
			sliding = false;
			this.transform.Find("SideCard").gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
			GameManager.singleton.CanAct = true;
		}
	}

	// Update is called once per frame
	void Update () {
		if(shipPreview != null) {
			// Turns the preview 20 degrees per second about world up, scaled by frame time so the
			// speed does not depend on frame rate.
			shipPreview.transform.Rotate(Vector3.up, 20* Time.deltaTime);
		}
	}

	public void closeCardUI() {
		Destroy(shipPreview);
		// The preview camera is switched off along with the panel, so openCardUI must switch it on
		// again.
		previewCam.SetActive(false);

		this.gameObject.SetActive(false);
	}

	

	/// <summary>
	/// The order matters: the panel and camera come on first, the profile is stored, then setFilter
	/// builds shipList before showInfo draws the card.
	/// </summary>
	public void openCardUI(ShipProfile profileToDisplay) {
		this.gameObject.SetActive(true);
		previewCam.SetActive(true);

		profile = profileToDisplay;
		// setFilter checks whether profile's GameObject belongs to the current player, so profile
		// must be set before this call.
		setFilter();
		showInfo();
		
	}

	public void showInfo() {

		hideInfo();

		
		shipPreview = Object.Instantiate(profile.shipPreview);
		// Escorts sit 7 units along the camera's forward axis and other ships 10, both raised 1.5.
		// For example, a camera at the origin facing +z puts an escort at (0, 1.5, 7).
		shipPreview.transform.position = previewCam.transform.position + previewCam.transform.forward * (profile.ShipCategory == ShipProfile.shipCategory.escorter ? 7f : 10f)+ Vector3.up * 1.5f;
		shipPreview.transform.localEulerAngles = new Vector3(0, 90, -30);

		// Sets _secondus to 1 on every material of every MeshRenderer in the preview, inactive
		// children included. Renderer.materials returns per-renderer material instances, so only
		// the preview is changed.
		if(profile.faction == ArmyList.faction.spaceMarines && profile.owner.secondus){
			List<MeshRenderer> meshs = new List<MeshRenderer>();
			shipPreview.transform.GetComponentsInChildren(true, meshs);
			foreach(MeshRenderer m in meshs){
				foreach(Material mat in m.materials){
					mat.SetFloat("_secondus", 1);
				}
			}
		}

		
		this.gameObject.transform.Find("SideCard").gameObject.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
		// The equipment toggle only appears when the ship has boost cards. Its label is reset to
		// Equipment because showBonus changes it to Status.
		if(profile.boostCards.Count > 0) {
			this.gameObject.transform.Find("boostCards").gameObject.SetActive(true);

			this.gameObject.transform.Find("boostCards").Find("Text").gameObject.GetComponent<Text>().text = "Equipment";
			
		}

		// index is the 1-based number of the WeaponN slot to fill. displayOneWeapon ignores
		// numbers above 4, so a fifth weapon or beyond is not shown, and only filled slots are
		// switched back on.
		int index = 1;
		this.gameObject.transform.Find("BaseCard").Find("Weapon1").gameObject.SetActive(false);
		this.gameObject.transform.Find("BaseCard").Find("Weapon2").gameObject.SetActive(false);
		this.gameObject.transform.Find("BaseCard").Find("Weapon3").gameObject.SetActive(false);
		this.gameObject.transform.Find("BaseCard").Find("Weapon4").gameObject.SetActive(false);

		// Front weapons always take the first slots, with slot code 0.
		foreach(GameObject weapon in profile.frontWeapons) {
			displayOneWeapon(weapon, index, 0);
			index++;
		}

		if(profile.ShipClass != ShipProfile.shipClass.HIVESHIP || profile.frontWeapons.Count == 1){
			foreach(GameObject weapon in profile.dorsalWeapons) {
				displayOneWeapon(weapon, index, 1);
				index++;
			}
		}

		// A hive ship's starboard weapons fold into one slot showing the first of them, and the
		// weap3number label shows the count, for example "x3".
		if(profile.ShipClass == ShipProfile.shipClass.HIVESHIP && profile.starboardWeapons.Count > 0) {
			displayOneWeapon(profile.starboardWeapons[0], index, 2);
			this.gameObject.transform.Find("BaseCard").Find("weap3number").gameObject.SetActive(true);
			this.gameObject.transform.Find("BaseCard").Find("weap3number").gameObject.GetComponent<TextMeshProUGUI>().text = "x"+profile.starboardWeapons.Count;
			index++;
		} else {
			// On any other ship, each starboard weapon gets its own slot with slot code 2 and the
			// count label stays hidden.
			this.gameObject.transform.Find("BaseCard").Find("weap3number").gameObject.SetActive(false);
			foreach(GameObject weapon in profile.starboardWeapons) {
				displayOneWeapon(weapon, index, 2);
				index++;
			}
		}

		if(profile.ShipClass == ShipProfile.shipClass.HIVESHIP && profile.frontWeapons.Count > 1 ){
			foreach(GameObject weapon in profile.dorsalWeapons) {
				displayOneWeapon(weapon, index, 1);
				index++;
			}
		}



		this.gameObject.transform.Find("BaseCard").Find("Points").gameObject.GetComponent<Text>().text = profile.pointValue.ToString()+"\npoints";

		this.gameObject.transform.Find("BaseCard").Find("Name").gameObject.GetComponent<Text>().text = "+++"+profile.shipName+"+++";
		// The class line joins the ShipClass enum name with a localized category string looked up
		// under the classes/ key.
		this.gameObject.transform.Find("BaseCard").Find("Class").gameObject.GetComponent<TextMeshProUGUI>().text = profile.ShipClass + " " + I2.Loc.ScriptLocalization.Get("classes/"+profile.prettyCategory);
		this.gameObject.transform.Find("BaseCard").Find("HP").gameObject.GetComponent<TextMeshProUGUI>().text = profile.currentHP.ToString();
		// HP turns orange once current hull falls below HullPoints.
		this.gameObject.transform.Find("BaseCard").Find("HP").gameObject.GetComponent<TextMeshProUGUI>().color = profile.currentHP < profile.HullPoints ? orangeColor : Color.white;
		this.gameObject.transform.Find("BaseCard").Find("Leadership").gameObject.GetComponent<TextMeshProUGUI>().text = profile.LeaderShip.ToString();
		// The pattern for this and the next stats: white when equal to base, blue when above,
		// orange when below. For example, Leadership 8 against a base of 7 shows in blue.
		this.gameObject.transform.Find("BaseCard").Find("Leadership").gameObject.GetComponent<TextMeshProUGUI>().color = profile.LeaderShip == profile.baseLeadership ? Color.white : profile.LeaderShip > profile.baseLeadership ? blueColor : orangeColor;
		// Speed and ToTurn are shown multiplied by 10, so a Speed of 2 reads 20.
		this.gameObject.transform.Find("BaseCard").Find("Speed").gameObject.GetComponent<TextMeshProUGUI>().text = (profile.Speed*10).ToString();
		this.gameObject.transform.Find("BaseCard").Find("Speed").gameObject.GetComponent<TextMeshProUGUI>().color = profile.Speed == profile.BaseSpeed ? Color.white : profile.Speed > profile.BaseSpeed ? blueColor : orangeColor;
		this.gameObject.transform.Find("BaseCard").Find("Turn").gameObject.GetComponent<TextMeshProUGUI>().text = profile.MaxRotation.ToString()+ "°";
		this.gameObject.transform.Find("BaseCard").Find("Turn").gameObject.GetComponent<TextMeshProUGUI>().color = profile.MaxRotation == profile.baseMaxRotation ? Color.white : profile.MaxRotation > profile.baseMaxRotation ? blueColor : orangeColor;
		this.gameObject.transform.Find("BaseCard").Find("ToTurn").gameObject.GetComponent<TextMeshProUGUI>().text = (profile.ToTurn*10).ToString();
		// ToTurn has no base value to compare against, so it is always white.
		this.gameObject.transform.Find("BaseCard").Find("ToTurn").gameObject.GetComponent<TextMeshProUGUI>().color = Color.white;
		this.gameObject.transform.Find("BaseCard").Find("Shield").gameObject.GetComponent<TextMeshProUGUI>().text = profile.Shield.ToString();
		this.gameObject.transform.Find("BaseCard").Find("Shield").gameObject.GetComponent<TextMeshProUGUI>().color = profile.Shield == profile.BaseShield ? Color.white : profile.Shield > profile.BaseShield ? blueColor : orangeColor;
		// When the two armor values differ, armor shows as "front/other", for example 6 and 5 give
		// "6/5". Armor has no colour rule.
		this.gameObject.transform.Find("BaseCard").Find("Armor").gameObject.GetComponent<TextMeshProUGUI>().text = profile.frontArmor == profile.armor ?  profile.armor.ToString() : profile.frontArmor.ToString()+"/"+profile.armor.ToString();
		this.gameObject.transform.Find("BaseCard").Find("Turret").gameObject.GetComponent<TextMeshProUGUI>().text = profile.Turret.ToString();
		this.gameObject.transform.Find("BaseCard").Find("Turret").gameObject.GetComponent<TextMeshProUGUI>().color = profile.Turret == profile.BaseTurret ? Color.white : profile.Turret > profile.BaseTurret ? blueColor : orangeColor;
		

		// Destroy only takes effect at the end of the frame, so childCount stays the same during
		// the loop and every old icon is removed. The icons added below in the same frame are not
		// affected.
		for(int k=0; k<this.gameObject.transform.Find("SideCard").Find("Order").Find("Panel").childCount ; k++) {
			Destroy(this.gameObject.transform.Find("SideCard").Find("Order").Find("Panel").GetChild(k).gameObject);
		}
		for(int k=0; k<this.gameObject.transform.Find("SideCard").Find("Status").Find("Panel").childCount ; k++) {
			Destroy(this.gameObject.transform.Find("SideCard").Find("Status").Find("Panel").GetChild(k).gameObject);
		}
		for(int k=0; k<this.gameObject.transform.Find("SideCard").Find("Critical").Find("Panel").childCount ; k++) {
			Destroy(this.gameObject.transform.Find("SideCard").Find("Critical").Find("Panel").GetChild(k).gameObject);
		}
		// At most one order icon is shown, and none when the order is none.
		if(profile.currentOrder != GameManager.orders.none) {
			GameObject icon = Object.Instantiate(prefabOrdnanceIcon);
			icon.GetComponent<Image>().sprite = getOrderSprite(profile.currentOrder);
			icon.transform.SetParent(this.transform.Find("SideCard").Find("Order").Find("Panel"), false);
		}

		//on peut afficher plusieurs dommage critique
		foreach(GameManager.criticalDamage dmg in profile.criticalDamages) {
			GameObject icon = Object.Instantiate(prefabOrdnanceIcon);
			icon.GetComponent<Image>().sprite = GameManager.singleton.getDamageSprite(dmg);
			icon.transform.SetParent(this.transform.Find("SideCard").Find("Critical").Find("Panel"), false);
		}

		// Status icons use fixed indexes: 0 crippled, 1 must reload, 2 when movedThisTurn is below
		// 5, and 3 or 4 when turretShooted is 1 or 2. Any other turretShooted value adds no icon.
		if(profile.Crippled) {
			GameObject icon = Object.Instantiate(prefabOrdnanceIcon);
			icon.GetComponent<Image>().sprite = spritesStatus[0];
			icon.transform.SetParent(this.transform.Find("SideCard").Find("Status").Find("Panel"), false);
		}

		if(profile.hasToReload) {
			GameObject icon = Object.Instantiate(prefabOrdnanceIcon);
			icon.GetComponent<Image>().sprite = spritesStatus[1];
			icon.transform.SetParent(this.transform.Find("SideCard").Find("Status").Find("Panel"), false);
		}

		// The ship's GameObject must carry a CurrentState component alongside the ShipProfile.
		if(profile.GetComponent<CurrentState>().movedThisTurn < 5 ) {
			GameObject icon = Object.Instantiate(prefabOrdnanceIcon);
			icon.GetComponent<Image>().sprite = spritesStatus[2];
			icon.transform.SetParent(this.transform.Find("SideCard").Find("Status").Find("Panel"), false);
		}

		if(profile.GetComponent<CurrentState>().turretShooted == 1) {
			GameObject icon = Object.Instantiate(prefabOrdnanceIcon);
			icon.GetComponent<Image>().sprite = spritesStatus[3];
			icon.transform.SetParent(this.transform.Find("SideCard").Find("Status").Find("Panel"), false);
		}
		if(profile.GetComponent<CurrentState>().turretShooted == 2) {
			GameObject icon = Object.Instantiate(prefabOrdnanceIcon);
			icon.GetComponent<Image>().sprite = spritesStatus[4];
			icon.transform.SetParent(this.transform.Find("SideCard").Find("Status").Find("Panel"), false);
		}
		
	}



	/// <summary>
	/// Fills child WeaponN, where N is weapID, and does nothing when weapID is above 4. slot
	/// chooses the mount sprite: 0 for front, 1 for dorsal, and any other value for the third
	/// sprite. The weapon must carry a ShipWeapon component.
	/// </summary>
	void displayOneWeapon(GameObject weapon, int weapID, int slot) {
		if (weapID > 4)
			return;
		ShipWeapon shipweapon = weapon.GetComponent<ShipWeapon>();
		string campName = "Weapon"+weapID;
		this.gameObject.transform.Find("BaseCard").Find(campName).Find("Force").Find("Text").gameObject.GetComponent<TextMeshProUGUI>().text = shipweapon.force.ToString();
		this.gameObject.transform.Find("BaseCard").Find(campName).Find("Icon").gameObject.GetComponent<Image>().sprite = getWeaponSprite(shipweapon.type);
		this.gameObject.transform.Find("BaseCard").Find(campName).Find("Type").gameObject.GetComponent<TextMeshProUGUI>().text = getWeaponType(shipweapon.type);
		
		// Ordnance and torpedo weapons have no arc or range. Instead NoArc and the OrdTypes row
		// are shown, cleared first, with one icon per ordnance name.
		if(shipweapon.type == ShipWeapon.weaponType.ordnance || shipweapon.type == ShipWeapon.weaponType.torpedoe) {
			this.gameObject.transform.Find("BaseCard").Find(campName).Find("Arc").gameObject.SetActive(false);
			this.gameObject.transform.Find("BaseCard").Find(campName).Find("NoArc").gameObject.SetActive(true);
			this.gameObject.transform.Find("BaseCard").Find(campName).Find("Range").gameObject.SetActive(false);
			this.gameObject.transform.Find("BaseCard").Find(campName).Find("OrdTypes").gameObject.SetActive(true);
			for(int k=0 ; k<this.gameObject.transform.Find("BaseCard").Find(campName).Find("OrdTypes").childCount ; k++) {
				Destroy(this.gameObject.transform.Find("BaseCard").Find(campName).Find("OrdTypes").GetChild(k).gameObject);
			}

			foreach(string ord in shipweapon.ordnances) {
				GameObject icon = Object.Instantiate(prefabOrdnanceIcon);
				icon.GetComponent<Image>().sprite = getOrdSpriteById(ord);
				icon.transform.SetParent(this.gameObject.transform.Find("BaseCard").Find(campName).Find("OrdTypes"), false);
			}

			
		} else {
			// Every other weapon shows its arc sprite and its range times 10. Nova, claws and
			// tentacle show "special" instead of a range.
			this.gameObject.transform.Find("BaseCard").Find(campName).Find("NoArc").gameObject.SetActive(false);
			this.gameObject.transform.Find("BaseCard").Find(campName).Find("Arc").gameObject.SetActive(true);
			this.gameObject.transform.Find("BaseCard").Find(campName).Find("Arc").gameObject.GetComponent<Image>().sprite = getArcSprite(shipweapon);
			this.gameObject.transform.Find("BaseCard").Find(campName).Find("OrdTypes").gameObject.SetActive(false);
			this.gameObject.transform.Find("BaseCard").Find(campName).Find("Range").gameObject.SetActive(true);
			this.gameObject.transform.Find("BaseCard").Find(campName).Find("Range").gameObject.GetComponent<TextMeshProUGUI>().text = shipweapon.type == ShipWeapon.weaponType.nova
						|| shipweapon.type == ShipWeapon.weaponType.claws || shipweapon.type == ShipWeapon.weaponType.tentacle ? "special" : (shipweapon.range*10).ToString();
		}
		
		this.gameObject.transform.Find("BaseCard").Find(campName).Find("Slot").gameObject.GetComponent<Image>().sprite = getSlotSprite(slot);
		// The slot is switched on only after all its fields are set.
		this.gameObject.transform.Find("BaseCard").Find(campName).gameObject.SetActive(true);
	}


	/// <summary>
	/// Port, starboard and both-sides arcs share sprite 2. Any arc not listed falls back to sprite
	/// 0.
	/// </summary>
	Sprite getArcSprite(ShipWeapon weap) {
		switch(weap.arcOfFire) {
			case GameManager.weaponArcs.front :
				return spritesArcOfFire[0];
			case GameManager.weaponArcs.frontAndSides :
				return spritesArcOfFire[1];
			case GameManager.weaponArcs.portside :
			case GameManager.weaponArcs.starboard :
			case GameManager.weaponArcs.bothSides :
				return spritesArcOfFire[2];
			case GameManager.weaponArcs.full :
				return spritesArcOfFire[3];
			default :
				return spritesArcOfFire[0];
		}
	}

	/// <summary>
	/// Checks run in order: torpedoe and boarding match by prefix, the rest by exact name. Any name
	/// that matches nothing gets sprite 0, so "torpedoe_2" returns sprite 4.
	/// </summary>
	Sprite getOrdSpriteById(string ordnanceName) {
		if(ordnanceName.StartsWith("torpedoe"))
			return spritesOrdnance[4];
		if(ordnanceName.StartsWith("boarding"))
			return spritesOrdnance[5];
		if(ordnanceName == "Starhawk" || ordnanceName == "CH_Doomfire")
			return spritesOrdnance[1];
		if(ordnanceName == "Shark" || ordnanceName == "CH_Dreadclaw")
			return spritesOrdnance[2];
		if(ordnanceName == "Thunderhawk")
			return spritesOrdnance[3];
		if(ordnanceName == "Harridan")
			return spritesOrdnance[2];
		
		return spritesOrdnance[0];
	}

	/// <summary>
	/// Any slot value other than 0 or 1 gets sprite 2.
	/// </summary>
	Sprite getSlotSprite(int slot) {
		switch (slot) {
			case 0 :
				return spritesSlot[0];
			case 1 :
				return spritesSlot[1];
			default :
				return spritesSlot[2];
		}
	}

	

	/// <summary>
	/// Order sprites come from shipUI.orderTextures. Any order not listed, none included, maps to
	/// index 4.
	/// </summary>
	Sprite getOrderSprite(GameManager.orders order) {
		switch (order) {
			case GameManager.orders.allAheadFull:
				return GameManager.singleton.shipUI.orderTextures[1];
			case GameManager.orders.braceForImpact:
				return GameManager.singleton.shipUI.orderTextures[6];
			case GameManager.orders.burnRetros:
				return GameManager.singleton.shipUI.orderTextures[5];
			case GameManager.orders.comeToNewHeading:
				return GameManager.singleton.shipUI.orderTextures[3];
			case GameManager.orders.lockOn:
				return GameManager.singleton.shipUI.orderTextures[2];
			default:
				return GameManager.singleton.shipUI.orderTextures[4];
		}
	}

	/// <summary>
	/// Tyranid ships use their own sprites for lance (8) and for the default case (9). Every other
	/// unlisted weapon type uses sprite 0.
	/// </summary>
	Sprite getWeaponSprite(ShipWeapon.weaponType weap) {
		switch (weap) {
			case ShipWeapon.weaponType.lance :
				if(profile.faction == ArmyList.faction.tyranids)
					return spritesWeap[8];
				return spritesWeap[1];
			case ShipWeapon.weaponType.bombardment :
				return spritesWeap[2];
			case ShipWeapon.weaponType.nova:
				return spritesWeap[3];
			case ShipWeapon.weaponType.torpedoe :
				return spritesWeap[4];
			case ShipWeapon.weaponType.ordnance :
				return spritesWeap[5];
			case ShipWeapon.weaponType.claws :
				return spritesWeap[6];
			case ShipWeapon.weaponType.tentacle :
				return spritesWeap[7];
			case ShipWeapon.weaponType.sepulchre :
				return spritesWeap[10];
			case ShipWeapon.weaponType.lightningarc :
				return spritesWeap[11];
			case ShipWeapon.weaponType.starpulse :
				return spritesWeap[12];
			case ShipWeapon.weaponType.gauss :
				return spritesWeap[13];
			case ShipWeapon.weaponType.portal :
				return spritesWeap[14];
			case ShipWeapon.weaponType.armageddon :
				return spritesWeap[15];
			default:
				if(profile.faction == ArmyList.faction.tyranids)
					return spritesWeap[9];
				return spritesWeap[0];
		}
	}

	/// <summary>
	/// Mirrors getWeaponSprite case by case and returns a localized helpText/ string. Tyranids get
	/// their own keys for lance and for the default case.
	/// </summary>
	string getWeaponType(ShipWeapon.weaponType weap) {
		switch (weap) {
			case ShipWeapon.weaponType.lance :
				if(profile.faction == ArmyList.faction.tyranids)
					return I2.Loc.ScriptLocalization.Get("helpText/bioplasma");
				return I2.Loc.ScriptLocalization.Get("helpText/lance");
			case ShipWeapon.weaponType.bombardment :
				return I2.Loc.ScriptLocalization.Get("helpText/bombardment");
			case ShipWeapon.weaponType.nova:
				return I2.Loc.ScriptLocalization.Get("helpText/nova");
			case ShipWeapon.weaponType.torpedoe :
				return I2.Loc.ScriptLocalization.Get("helpText/torpedoe");
			case ShipWeapon.weaponType.ordnance :
				return I2.Loc.ScriptLocalization.Get("helpText/craft");
			case ShipWeapon.weaponType.claws :
				return I2.Loc.ScriptLocalization.Get("helpText/claws");
			case ShipWeapon.weaponType.tentacle :
				return I2.Loc.ScriptLocalization.Get("helpText/tentacles");
			case ShipWeapon.weaponType.sepulchre :
				return I2.Loc.ScriptLocalization.Get("helpText/sepulchre");
			case ShipWeapon.weaponType.lightningarc :
				return I2.Loc.ScriptLocalization.Get("helpText/lightningarc");
			case ShipWeapon.weaponType.starpulse :
				return I2.Loc.ScriptLocalization.Get("helpText/starpulse");
			case ShipWeapon.weaponType.gauss :
				return I2.Loc.ScriptLocalization.Get("helpText/gauss");
			case ShipWeapon.weaponType.portal :
				return I2.Loc.ScriptLocalization.Get("helpText/portal");
			case ShipWeapon.weaponType.armageddon :
				return I2.Loc.ScriptLocalization.Get("helpText/armageddon");
			default:
				if(profile.faction == ArmyList.faction.tyranids)
					return I2.Loc.ScriptLocalization.Get("helpText/pyroacid");
				return I2.Loc.ScriptLocalization.Get("helpText/battery");
		}
	}


	/// <summary>
	/// Returns the card to its blank status view. SideCard is set active but at zero scale, the
	/// equipment panels are hidden, and the first five bonus buttons are hidden, so bonusButtons
	/// needs at least five children.
	/// </summary>
	void hideInfo() {
		this.gameObject.transform.Find("SideCard").gameObject.SetActive(true);
		this.gameObject.transform.Find("BaseBCard").gameObject.SetActive(false);
		this.gameObject.transform.Find("boostCards").gameObject.SetActive(false);
		this.gameObject.transform.Find("bonusButtons").gameObject.SetActive(false);
		for(int k=0 ; k<5; k++) {
			this.gameObject.transform.Find("bonusButtons").GetChild(k).gameObject.SetActive(false);
		}

		this.gameObject.transform.Find("BaseCard").Find("Points").gameObject.GetComponent<Text>().text = string.Empty;
		this.gameObject.transform.Find("BaseCard").Find("Name").gameObject.GetComponent<Text>().text = string.Empty;
		this.gameObject.transform.Find("BaseCard").Find("Class").gameObject.GetComponent<TextMeshProUGUI>().text = string.Empty;
		this.gameObject.transform.Find("BaseCard").Find("HP").gameObject.GetComponent<TextMeshProUGUI>().text = string.Empty;
		this.gameObject.transform.Find("BaseCard").Find("Leadership").gameObject.GetComponent<TextMeshProUGUI>().text = string.Empty;
		this.gameObject.transform.Find("BaseCard").Find("Speed").gameObject.GetComponent<TextMeshProUGUI>().text = string.Empty;
		this.gameObject.transform.Find("BaseCard").Find("Turn").gameObject.GetComponent<TextMeshProUGUI>().text = string.Empty;
		this.gameObject.transform.Find("BaseCard").Find("ToTurn").gameObject.GetComponent<TextMeshProUGUI>().text = string.Empty;
		this.gameObject.transform.Find("BaseCard").Find("Shield").gameObject.GetComponent<TextMeshProUGUI>().text = string.Empty;
		this.gameObject.transform.Find("BaseCard").Find("Armor").gameObject.GetComponent<TextMeshProUGUI>().text = string.Empty;
		this.gameObject.transform.Find("BaseCard").Find("Turret").gameObject.GetComponent<TextMeshProUGUI>().text = string.Empty;
		
		this.gameObject.transform.Find("BaseCard").Find("Weapon1").gameObject.SetActive(false);
		this.gameObject.transform.Find("BaseCard").Find("Weapon2").gameObject.SetActive(false);
		this.gameObject.transform.Find("BaseCard").Find("Weapon3").gameObject.SetActive(false);
		this.gameObject.transform.Find("BaseCard").Find("Weapon4").gameObject.SetActive(false);
		this.gameObject.transform.Find("BaseCard").Find("weap3number").gameObject.SetActive(false);
		for(int k=0; k<this.gameObject.transform.Find("SideCard").Find("Order").Find("Panel").childCount ; k++) {
			Destroy(this.gameObject.transform.Find("SideCard").Find("Order").Find("Panel").GetChild(k).gameObject);
		}
		for(int k=0; k<this.gameObject.transform.Find("SideCard").Find("Status").Find("Panel").childCount ; k++) {
			Destroy(this.gameObject.transform.Find("SideCard").Find("Status").Find("Panel").GetChild(k).gameObject);
		}
		for(int k=0; k<this.gameObject.transform.Find("SideCard").Find("Critical").Find("Panel").childCount ; k++) {
			Destroy(this.gameObject.transform.Find("SideCard").Find("Critical").Find("Panel").GetChild(k).gameObject);
		}
		// Zero scale hides SideCard while it stays active, so showBonus's activeSelf test still
		// reads the status view. showInfo and the slide coroutines set the scale back to 1.
		this.gameObject.transform.Find("SideCard").gameObject.GetComponent<RectTransform>().localScale = Vector3.zero;

		
		if(shipPreview != null) {
			Destroy(shipPreview);
		}

		if(boostCard != null) {
			Destroy(boostCard);
		}
	}

	/// <summary>
	/// Steps forward and wraps from the last ship to the first. If the profile is not in the list,
	/// IndexOf returns -1 and the step lands on index 0. Example: with 3 ships, index 2 goes to 0.
	/// </summary>
	public void switchToNextShip () {

		if(shipList.Count == 0)
			return;
		//il faut passer à la suivante !
		int index = shipList.IndexOf(profile.gameObject);
		if(index == shipList.Count - 1) {
			index = 0;
		} else {
			index++;
		}
		profile = shipList[index].GetComponent<ShipProfile>();
		
		hideInfo();

		StartCoroutine(changeCardToNext());
	}

	/// <summary>
	/// CanAct stays false for the whole slide. timer grows by 5 times frame time, so the slide
	/// lasts about 0.2 s, roughly 12 frames at 60 fps. Vector2.Lerp clamps t, and the position is
	/// set exactly to zero afterwards.
	/// </summary>
	IEnumerator changeCardToNext() {
		GameManager.singleton.CanAct = false;
		sliding = true;
		float timer = 0;
		showInfo();
		this.transform.Find("SideCard").gameObject.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
		this.transform.Find("SideCard").gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-decalageX , 0);
		timer = 0f;
        while (timer <= 1.0f)
        {
            timer += Time.deltaTime * 5;
            this.transform.Find("SideCard").gameObject.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(new Vector2(-decalageX, 0), new Vector2(0, 0), timer);
            yield return null;
        }
        this.transform.Find("SideCard").gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);

		// Each header Text is switched off and on again, which runs its OnDisable and OnEnable
		// once more after the slide.
		this.transform.Find("SideCard").Find("Status").Find("Text").gameObject.SetActive(false);
		this.transform.Find("SideCard").Find("Status").Find("Text").gameObject.SetActive(true);
		this.transform.Find("SideCard").Find("Critical").Find("Text").gameObject.SetActive(false);
		this.transform.Find("SideCard").Find("Critical").Find("Text").gameObject.SetActive(true);
		this.transform.Find("SideCard").Find("Order").Find("Text").gameObject.SetActive(false);
		this.transform.Find("SideCard").Find("Order").Find("Text").gameObject.SetActive(true);

		// CanAct is restored when the coroutine completes. If this object is disabled
		// mid-slide, OnDisable restores it instead.
		sliding = false;
		GameManager.singleton.CanAct = true;
	}


	/// <summary>
	/// Steps back and wraps to the last ship when at index 0. A profile missing from the list gives
	/// -1, which also lands on the last ship.
	/// </summary>
	public void switchToPreviousShip () {
		if(shipList.Count == 0)
			return;
		int index = shipList.IndexOf(profile.gameObject);
		if(index <= 0) {
			index = shipList.Count - 1;
		} else {
			index--;
		}
		profile = shipList[index].GetComponent<ShipProfile>();

		hideInfo();

		StartCoroutine(changeCardToPrevious());
	}

	/// <summary>
	/// Same steps as changeCardToNext. The card slides in from the left in both directions.
	/// </summary>
	IEnumerator changeCardToPrevious() {
		GameManager.singleton.CanAct = false;
		sliding = true;
		float timer = 0;
		showInfo();
		this.transform.Find("SideCard").gameObject.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
		this.transform.Find("SideCard").gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-decalageX , 0);
		timer = 0f;
        while (timer <= 1.0f)
        {
            timer += Time.deltaTime * 5;
            this.transform.Find("SideCard").gameObject.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(new Vector2(-decalageX, 0), new Vector2(0, 0), timer);
            yield return null;
        }
        this.transform.Find("SideCard").gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);

		this.transform.Find("SideCard").Find("Status").Find("Text").gameObject.SetActive(false);
		this.transform.Find("SideCard").Find("Status").Find("Text").gameObject.SetActive(true);
		this.transform.Find("SideCard").Find("Critical").Find("Text").gameObject.SetActive(false);
		this.transform.Find("SideCard").Find("Critical").Find("Text").gameObject.SetActive(true);
		this.transform.Find("SideCard").Find("Order").Find("Text").gameObject.SetActive(false);
		this.transform.Find("SideCard").Find("Order").Find("Text").gameObject.SetActive(true);
		sliding = false;
		GameManager.singleton.CanAct = true;
	}

	/// <summary>
	/// Turn phase 666 makes originalP1 count as yours and always picks the yours filter, whoever
	/// owns the shown ship. Otherwise the filter follows whether currentPlayer owns the ship.
	/// </summary>
	public void setFilter() {
		if(GameManager.singleton.turnPhase == 666 || GameManager.singleton.currentPlayer.units.Contains(profile.gameObject)) {
			yourFleet();
		} else {
			ennemyFleet();
		}
	}

	/// <summary>
	/// Highlights the YOURS tab by swapping black and white on both tabs, then refills shipList
	/// from originalP1 in phase 666, or from currentPlayer otherwise.
	/// </summary>
	void yourFleet() {
		this.gameObject.transform.Find("Filters").Find("YOURS").gameObject.GetComponent<Image>().color = Color.white;
		this.gameObject.transform.Find("Filters").Find("YOURS").Find("Text").gameObject.GetComponent<Text>().color = Color.black;
		this.gameObject.transform.Find("Filters").Find("ENNEMY").gameObject.GetComponent<Image>().color = Color.black;
		this.gameObject.transform.Find("Filters").Find("ENNEMY").Find("Text").gameObject.GetComponent<Text>().color = Color.white;
		shipList.Clear();
		if(GameManager.singleton.turnPhase == 666) {
			shipList.AddRange(GameManager.singleton.originalP1.units);
		} else {
			shipList.AddRange(GameManager.singleton.currentPlayer.units);
		}
	}

	/// <summary>
	/// Collects the units of every player except the one treated as yours, joined in the order of
	/// GameManager.players.
	/// </summary>
	void ennemyFleet() {
		this.gameObject.transform.Find("Filters").Find("YOURS").gameObject.GetComponent<Image>().color = Color.black;
		this.gameObject.transform.Find("Filters").Find("YOURS").Find("Text").gameObject.GetComponent<Text>().color = Color.white;
		this.gameObject.transform.Find("Filters").Find("ENNEMY").gameObject.GetComponent<Image>().color = Color.white;
		this.gameObject.transform.Find("Filters").Find("ENNEMY").Find("Text").gameObject.GetComponent<Text>().color = Color.black;
		shipList.Clear();

		foreach(GCPlayer player in GameManager.singleton.players) {
			if((GameManager.singleton.turnPhase == 666 && player == GameManager.singleton.originalP1) || (GameManager.singleton.turnPhase != 666 && player == GameManager.singleton.currentPlayer))
				continue;
			shipList.AddRange(player.units);
		}
	}

	/// <summary>
	/// Assumes the rebuilt list holds at least one ship, because it shows shipList[0].
	/// </summary>
	public void filterYours() {
		yourFleet();
		profile = shipList[0].GetComponent<ShipProfile>();
		showInfo();
	}

	public void filterEnnemy() {
		ennemyFleet();
		profile = shipList[0].GetComponent<ShipProfile>();
		showInfo();
	}


	/// <summary>
	/// The view is chosen by whether SideCard is active. From the status view it shows one button
	/// per boost card, and the toggle label names the other view. bonusButtons needs at least as
	/// many children as the ship has boost cards.
	/// </summary>
	public void showBonus() {
		if(this.gameObject.transform.Find("SideCard").gameObject.activeSelf) {
			this.gameObject.transform.Find("boostCards").Find("Text").gameObject.GetComponent<Text>().text = "Status";
			this.gameObject.transform.Find("BaseBCard").gameObject.SetActive(false);
			this.gameObject.transform.Find("SideCard").gameObject.SetActive(false);
			this.gameObject.transform.Find("bonusButtons").gameObject.SetActive(true);
			for(int k=0; k<profile.boostCards.Count; k++) {
				this.gameObject.transform.Find("bonusButtons").GetChild(k).gameObject.SetActive(true);
				this.gameObject.transform.Find("bonusButtons").GetChild(k).Find("equiped").Find("Text").gameObject.GetComponent<Text>().text = I2.Loc.ScriptLocalization.Get("cardName/"+boostCardKey(profile.boostCards[k]));
			}
		} else {
			this.gameObject.transform.Find("boostCards").Find("Text").gameObject.GetComponent<Text>().text = "Equipment";
			this.gameObject.transform.Find("SideCard").gameObject.SetActive(true);
			this.gameObject.transform.Find("BaseBCard").gameObject.SetActive(false);
			this.gameObject.transform.Find("bonusButtons").gameObject.SetActive(false);
			// Returning to status hides the same five buttons that hideInfo hides.
			for(int k=0; k<5; k++) {
				this.gameObject.transform.Find("bonusButtons").GetChild(k).gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// The returned key serves both as the Resources path under BoostCards/ and as the cardName/
	/// localization suffix. For example, crew3_trimsman gives "crew_3" and loads
	/// "BoostCards/crew_3". Any unlisted card falls back to "ld_1".
	/// </summary>
	string boostCardKey(ShipProfile.EBoostCard card) {
		switch (card) {
            case ShipProfile.EBoostCard.crew1_gunnery :
				return "crew_1" ;
			case ShipProfile.EBoostCard.crew2_engines :
				return "crew_2" ;
			case ShipProfile.EBoostCard.crew3_trimsman :
				return "crew_3" ;
			case ShipProfile.EBoostCard.crew4_pilots :
				return "crew_4" ;
			case ShipProfile.EBoostCard.crew5_discipline :
				return "crew_5"  ;
			case ShipProfile.EBoostCard.crew6_elitCommand :
				return "crew_6";
            case ShipProfile.EBoostCard.engine1_secReactors :
				return "engine_1" ;
			case ShipProfile.EBoostCard.engine2_evasiveJets :
				return "engine_2" ;
			case ShipProfile.EBoostCard.engine3_thrusters :
				return "engine_3" ;
			case ShipProfile.EBoostCard.engine4_arrester :
				return "engine_4" ;
			case ShipProfile.EBoostCard.engine5_powerRelays :
				return "engine_5"  ;
			case ShipProfile.EBoostCard.engine6_naviShields :
				return "engine_6";
            case ShipProfile.EBoostCard.ld1 :
				return "ld_1" ;
			case ShipProfile.EBoostCard.ld2 :
				return "ld_2" ;
			case ShipProfile.EBoostCard.ld3 :
				return "ld_3" ;
            case ShipProfile.EBoostCard.ship1_sensor :
				return "ship_1" ;
			case ShipProfile.EBoostCard.ship2_addShield :
				return "ship_2" ;
			case ShipProfile.EBoostCard.ship3_damageControl :
				return "ship_3" ;
			case ShipProfile.EBoostCard.ship4_reinforcedHull :
				return "ship_4" ;
			case ShipProfile.EBoostCard.ship5_logicEngine :
				return "ship_5"  ;
			case ShipProfile.EBoostCard.ship6_overloadShield :
				return "ship_6";
            case ShipProfile.EBoostCard.weapon1_turrets :
				return "weaponry_1" ;
			case ShipProfile.EBoostCard.weapon2_turboWeapons :
				return "weaponry_2" ;
			case ShipProfile.EBoostCard.weapon3_targetingMatrix :
				return "weaponry_3" ;
			case ShipProfile.EBoostCard.weapon4_autoLoaders :
				return "weaponry_4" ;
			case ShipProfile.EBoostCard.weapon5_fireControl :
				return "weaponry_5"  ;
			case ShipProfile.EBoostCard.weapon6_motionTracking :
				return "weaponry_6"  ;
            
			default:
				return "ld_1";
		}
	}

	/// <summary>
	/// Replaces any earlier card instance, then loads and instantiates the prefab for the chosen
	/// boost card. The name and description keys come from the instance's BoostCard.cardID, not
	/// from the enum key, and cardType drives the category text and icon.
	/// </summary>
	public void showBonusCard(int index) {
		if(boostCard != null) {
			Destroy(boostCard);
		}
		this.gameObject.transform.Find("BaseBCard").gameObject.SetActive(true);
		boostCard = Object.Instantiate(Resources.Load<GameObject>("BoostCards/"+boostCardKey(profile.boostCards[index])));
		this.gameObject.transform.Find("BaseBCard").Find("Name").gameObject.GetComponent<Text>().text = I2.Loc.ScriptLocalization.Get("cardName/"+boostCard.GetComponent<BoostCard>().cardID);
		this.gameObject.transform.Find("BaseBCard").Find("Category").gameObject.GetComponent<Text>().text = getBoostCategoryType(boostCard.GetComponent<BoostCard>().cardType);
		this.gameObject.transform.Find("BaseBCard").Find("Icon").gameObject.SetActive(true);
		this.gameObject.transform.Find("BaseBCard").Find("Icon").gameObject.GetComponent<Image>().sprite = getBoostCategorySprite(boostCard.GetComponent<BoostCard>().cardType);
		this.gameObject.transform.Find("BaseBCard").Find("Description").gameObject.GetComponent<TextMeshProUGUI>().fontSize = fontSize.getFontSize(true);
		this.gameObject.transform.Find("BaseBCard").Find("Description").gameObject.GetComponent<TextMeshProUGUI>().text = I2.Loc.ScriptLocalization.Get("cardDescription/"+boostCard.GetComponent<BoostCard>().cardID);
	}

	/// <summary>
	/// Any card type not listed gets the weaponry label.
	/// </summary>
	public string getBoostCategoryType(BoostCard.boostCardType type) {
		switch (type) {
			case BoostCard.boostCardType.Leadership :
				return I2.Loc.ScriptLocalization.Get("mapUI/ld") ;
			case BoostCard.boostCardType.Crew :
				return I2.Loc.ScriptLocalization.Get("mapUI/crew") ;
			case BoostCard.boostCardType.Ship :
				return I2.Loc.ScriptLocalization.Get("mapUI/ship") ;
			case BoostCard.boostCardType.Engine :
				return I2.Loc.ScriptLocalization.Get("mapUI/engine") ;
			default:
				return I2.Loc.ScriptLocalization.Get("mapUI/weaponry") ;
		}
	}

	/// <summary>
	/// Follows the same order as getBoostCategoryType, so spritesBoost needs 5 entries.
	/// </summary>
	public Sprite getBoostCategorySprite(BoostCard.boostCardType type) {
		switch (type) {
			case BoostCard.boostCardType.Leadership :
				return spritesBoost[0] ;
			case BoostCard.boostCardType.Crew :
				return spritesBoost[1] ;
			case BoostCard.boostCardType.Ship :
				return spritesBoost[2] ;
			case BoostCard.boostCardType.Engine :
				return spritesBoost[3] ;
			default:
				return spritesBoost[4] ;
		}
	}

	/// <summary>
	/// Only hides the panel. The card instance stays alive until showBonusCard or hideInfo destroys
	/// it.
	/// </summary>
	public void hideBonusCard() {
		this.gameObject.transform.Find("BaseBCard").gameObject.SetActive(false);
	}

	/// <summary>
	/// Opens codex page 82 for Necron ships and page 63 for every other faction.
	/// </summary>
	public void OpenCodexCritical(){
		if(profile.faction == ArmyList.faction.necron){
			codex.singleton.backPage(82);
		} else {
			codex.singleton.backPage(63);
		}
	}
}
