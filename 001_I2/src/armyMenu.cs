using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement; // to load another scene
using UnityEngine.UI;

/// <summary>
/// Drives the fleet-building screen: browsing ship cards in a loop, spending points on them and
/// handing the chosen fleet to the battle or room scene.
/// </summary>
public class armyMenu : MonoBehaviour
{
	ArmyList armyP1, armyP2;
	gameMode mode;
	Vector2 tempSwipe = Vector2.zero;
	public GameObject armyUI;
	GameObject upperUI;
	bool cameraZooming, cameraMoving;
	float swipeTime;

	public static armyMenu singleton { get; private set; }
	
	public void Start () {

		// Set before any lookups so other scripts can reach this screen through singleton.
		singleton = this;

		// These lookups go by exact object names, so renaming any of these scene objects breaks
		// the screen on start.
		this.armyP1 = GameObject.Find("ArmyListP1").GetComponent<ArmyList>();
		this.armyP2 = GameObject.Find("ArmyListP2").GetComponent<ArmyList>();
		this.mode = GameObject.Find("GameMode").GetComponent<gameMode>();
		this.upperUI = GameObject.Find("UpperUI");
		this.armyUI = GameObject.Find("ArmyUI");

		//cleares armies
		armyP1.clearArmy();
		armyP2.clearArmy();

		//sets up variables
		currentArmyValue = 0;
		// Points cap for the fleet. A card is refused when its cost exceeds maxArmyValue minus
		// currentArmyValue.
		maxArmyValue = 1500;

		armyCards.Clear();
		// armyCards is the browsable pool and armySelected is the fleet. A card is in at most one
		// of them and moves between them on add and remove.
		armyCards.AddRange(this.availableCards);

		armySelected.Clear();

  
		this.showArmyCreator();
	}
	
	private int currentShipCardID;
	private int nextShipCardID;
	private int previousShipCardID;

        [SerializeField]
	public System.Collections.Generic.List<GameObject> availableCards = new System.Collections.Generic.List<GameObject>();
	System.Collections.Generic.List<GameObject> armyCards = new System.Collections.Generic.List<GameObject>();
	System.Collections.Generic.List<GameObject> armySelected = new System.Collections.Generic.List<GameObject>();

	public int currentArmyValue, maxArmyValue;

	public void Update () {

		//army menu

		//moves camera to second army card
		if(Input.GetKeyDown("a") && armyUI.activeSelf && !this.cameraZooming && this.armyCards.Count > 0){

			StartCoroutine(this.nextArmyCard());

		}else if(Input.GetKeyDown("q") && armyUI.activeSelf && !this.cameraZooming && this.armyCards.Count > 0){
			
			StartCoroutine(this.previousArmyCard());

		}else if(Input.GetKeyDown("w") && armyUI.activeSelf && !this.cameraZooming && this.armyCards.Count > 0){
			
			StartCoroutine(this.addCardToArmy());

		}else if(InputManager.startClick()){ //inits swipe
			if(Input.touchCount > 0){
				// With no touch, the start point stays at zero, and the release below then
				// measures nothing.
				this.tempSwipe = Input.touches[0].position;
			}else{
				this.tempSwipe = Vector3.zero;
			}
		}else if(InputManager.maintainClick()){ //counts time
			if(Input.touchCount == 1 && Input.touches[0].deltaPosition != Vector2.zero){
		       		swipeTime = swipeTime + Input.touches[0].deltaTime;  
		      	}
		}else if(InputManager.endClick()){ //ends swipe

			//gets the vector difference if user is pressing--which is the case unless lift coincides with the beggining of the click (not possible)
			Vector3 dif = Vector3.zero;
			if(Input.touchCount > 0){
				// dif is start minus end, so it points opposite to the finger's travel. An upward
				// drag gives a downward dif.
				dif = this.tempSwipe - Input.touches[0].position;
			}
			
			//magnitude of the vector difference
			float length = dif.magnitude;

			//army menu touches	

			if(this.armyUI.activeSelf){

				// While the removal panel is open, a release only closes it. The early return
				// keeps tempSwipe and swipeTime as they are.
				if(this.armyUI.transform.Find("BoostCardRemove").gameObject.activeSelf && !this.cameraMoving){
				
					this.cancelBoostRemoval();
					return;
			
				}else if(!this.cameraZooming && this.armyCards.Count > 0 && this.tempSwipe.x < Screen.width/2 && length >= Screen.height/5 && (Vector2.Angle(dif, Vector2.up*-1) < 30) ){ //upper swipe
			
					this.tempSwipe = Vector2.zero;
					this.swipeTime = 0f;
				
					//sees previous card	
				
					StartCoroutine(this.previousArmyCard());
				
				}else if(!this.cameraZooming && this.armyCards.Count > 0 && this.tempSwipe.x < Screen.width/2 && length >= Screen.height/5 && (Vector2.Angle(dif, Vector2.up) < 30) ){ //lower swipe
			
					this.tempSwipe = Vector2.zero;
					this.swipeTime = 0f;
				
					//sees next card	
				
					StartCoroutine(this.nextArmyCard());
				
				}else if(!this.cameraZooming && this.tempSwipe.x < Screen.width/2 && this.armyCards.Count > 0 && length >= Screen.width/10 && (Vector2.Angle(dif, Vector2.right*-1) < 30) ){//right to left
			
					//adds card to army	
				
					StartCoroutine(addCardToArmy());
					// Returns before the reset below, so tempSwipe and swipeTime keep their values
					// from this swipe.
					return;
				
				}else{
					this.cameraMoving = false;
				}

			}
		
			this.tempSwipe = Vector2.zero;
			this.swipeTime = 0f;
	
		}
	}
	
	public void backToMenu(){
		// Scenes are reached through the loading scene, which reads nextLevelName.levelName.
		nextLevelName.levelName = "menu";
		SceneManager.LoadScene("loading");
	}

	//army creator
	private void cancelBoostRemoval() {
		this.armyUI.transform.Find("BoostCardRemove").gameObject.SetActive(false);
	}

	private void showArmyCreator() {
	
		//sets army points value
		this.armyUI.gameObject.transform.Find("ArmyValue").gameObject.GetComponent<Text>().text = this.currentArmyValue.ToString()+" / "+this.maxArmyValue.ToString()+"pts";
	
		//displays army card main

		//sets card id
		if(this.armyCards.Count > 0){
			// The three card slots are filled from armyCards, so currentShipCardID must be a valid
			// index whenever Count is above zero.
			this.armyUI.gameObject.transform.Find("ShipCard").GetComponent<cardManager>().shipCard = this.armyCards[this.currentShipCardID];
			this.armyUI.gameObject.transform.Find("ShipCard").GetComponent<cardManager>().showInfo();

			//sets position
			this.armyUI.gameObject.transform.Find("ShipCard").gameObject.GetComponent<Image>().rectTransform.anchoredPosition = Vector2.zero;

			//displays the underlying cards
			this.displaySecondaryArmyCards();
		}

		//shows UI
		this.upperUI.SetActive(true);
		this.upperUI.transform.Find("CreateNO").gameObject.SetActive(true);
		this.upperUI.transform.Find("CreateOK").gameObject.SetActive(true);

		this.armyUI.gameObject.SetActive(true);

		if(this.armyCards.Count > 0){
			this.armyUI.gameObject.transform.Find("ShipCard").gameObject.SetActive(true);
			this.armyUI.gameObject.transform.Find("ShipCardNext").gameObject.SetActive(true);
			this.armyUI.gameObject.transform.Find("ShipCardPrevious").gameObject.SetActive(true);
		}else{
			// With an empty pool, all three slots are hidden, so there is nothing to swipe to or
			// add.
			this.armyUI.gameObject.transform.Find("ShipCard").gameObject.SetActive(false);
			this.armyUI.gameObject.transform.Find("ShipCardNext").gameObject.SetActive(false);
			this.armyUI.gameObject.transform.Find("ShipCardPrevious").gameObject.SetActive(false);
		}
	}

	//army card moving
	
	private void displaySecondaryArmyCards(){

		//gets array with ids
		int[] nextPrevious = this.getArmyCardsID();
	
		// Next is placed 0.88 of the screen height above, and previous the same distance below,
		// matching the distance the slide coroutines travel.
		this.armyUI.gameObject.transform.Find("ShipCardNext").GetComponent<cardManager>().shipCard = this.armyCards[nextPrevious[0]];
		this.armyUI.gameObject.transform.Find("ShipCardNext").GetComponent<cardManager>().showInfo();

		//sets card position above screen
		this.armyUI.gameObject.transform.Find("ShipCardNext").gameObject.GetComponent<Image>().rectTransform.anchoredPosition = new Vector2(0f, Screen.height-Screen.height*0.12f);
			
		this.armyUI.gameObject.transform.Find("ShipCardPrevious").GetComponent<cardManager>().shipCard = this.armyCards[nextPrevious[1]];
			
		this.armyUI.gameObject.transform.Find("ShipCardPrevious").GetComponent<cardManager>().showInfo();

		//sets card position underneath screen
		this.armyUI.gameObject.transform.Find("ShipCardPrevious").gameObject.GetComponent<Image>().rectTransform.anchoredPosition = new Vector2(0f, Screen.height*-1+Screen.height*0.12f);

	}
	
	/// <summary>
	/// Returns {next, previous} with wrap-around. For 5 cards and current 4 the result is {0, 3}.
	/// With a single card both entries are 0, so all three slots show the same card.
	/// </summary>
	private int[] getArmyCardsID() {
		int[] nextPrevious = new int[2];

		//increments
		if(this.currentShipCardID == this.armyCards.Count-1){
			nextPrevious[0] = 0;
		}else{
			nextPrevious[0] = this.currentShipCardID+1;
		}
	
		//decrements
		if(this.currentShipCardID == 0){
			nextPrevious[1] = this.armyCards.Count-1;
		}else{
			nextPrevious[1] = this.currentShipCardID-1;
		}

		return nextPrevious;
	}

	IEnumerator nextArmyCard() {
		this.cameraZooming = true;

		//lerps card up
		float targetHeight = 0;
		// The rate is one screen height per second over 0.88 of the height, so a slide takes about
		// 0.88 s. The last frame can overshoot a little before the positions are reset.
		float rate = Screen.height/1;
		while(targetHeight < Screen.height-Screen.height*0.12f){
			targetHeight = targetHeight + Time.deltaTime*rate;
			this.armyUI.gameObject.transform.Find("ShipCard").gameObject.GetComponent<Image>().rectTransform.anchoredPosition = this.armyUI.gameObject.transform.Find("ShipCard").gameObject.GetComponent<Image>().rectTransform.anchoredPosition - new Vector2(0f, Time.deltaTime*rate);
			this.armyUI.gameObject.transform.Find("ShipCardNext").gameObject.GetComponent<Image>().rectTransform.anchoredPosition = this.armyUI.gameObject.transform.Find("ShipCardNext").gameObject.GetComponent<Image>().rectTransform.anchoredPosition - new Vector2(0f, Time.deltaTime*rate);
			this.armyUI.gameObject.transform.Find("ShipCardPrevious").gameObject.GetComponent<Image>().rectTransform.anchoredPosition = this.armyUI.gameObject.transform.Find("ShipCardPrevious").gameObject.GetComponent<Image>().rectTransform.anchoredPosition - new Vector2(0f, Time.deltaTime*rate);

			yield return null;
		}

		//resets positions and switches card logic

		this.armyUI.gameObject.transform.Find("ShipCardNext").gameObject.name = "tempName";					//gets a temporal name
		this.armyUI.gameObject.transform.Find("ShipCard").gameObject.name = "ShipCardNext";				//next becomes main			
		this.armyUI.gameObject.transform.Find("tempName").gameObject.name = "ShipCard"; 				//renames temp main card to the main

		this.armyUI.gameObject.transform.Find("ShipCard").gameObject.GetComponent<Image>().rectTransform.anchoredPosition = Vector2.zero;

		//check no. of army and update card logic values
		if(this.currentShipCardID == this.armyCards.Count-1){
			
			// Wraps to the first card, in step with getArmyCardsID.
			this.currentShipCardID = 0;
		}else{
			this.currentShipCardID = this.currentShipCardID + 1;
		}	

		//displays the underlying cards
		this.displaySecondaryArmyCards();

		//camera is back at moving
		this.cameraZooming = false;

	}
	
	IEnumerator previousArmyCard() {
		this.cameraZooming = true;

		//lerps card up (which negatively hopefully shows previous card)
		float targetHeight = 0;
		float rate = Screen.height/1;
		// Same distance and speed as nextArmyCard, moving the other way.
		while(targetHeight < Screen.height-Screen.height*0.12f){
			targetHeight = targetHeight + Time.deltaTime*rate;
			this.armyUI.gameObject.transform.Find("ShipCard").gameObject.GetComponent<Image>().rectTransform.anchoredPosition = this.armyUI.gameObject.transform.Find("ShipCard").gameObject.GetComponent<Image>().rectTransform.anchoredPosition + new Vector2(0f, Time.deltaTime*rate);
			this.armyUI.gameObject.transform.Find("ShipCardNext").gameObject.GetComponent<Image>().rectTransform.anchoredPosition = this.armyUI.gameObject.transform.Find("ShipCardNext").gameObject.GetComponent<Image>().rectTransform.anchoredPosition + new Vector2(0f, Time.deltaTime*rate);
			this.armyUI.gameObject.transform.Find("ShipCardPrevious").gameObject.GetComponent<Image>().rectTransform.anchoredPosition = this.armyUI.gameObject.transform.Find("ShipCardPrevious").gameObject.GetComponent<Image>().rectTransform.anchoredPosition + new Vector2(0f, Time.deltaTime*rate);

			yield return null;
		}

		//resets positions and switches card logic

		this.armyUI.gameObject.transform.Find("ShipCardPrevious").gameObject.name = "tempName";			//gets a temporal name
		this.armyUI.gameObject.transform.Find("ShipCard").gameObject.name = "ShipCardPrevious";				//previous becomes main			
		this.armyUI.gameObject.transform.Find("tempName").gameObject.name = "ShipCard"; 				//renames temp main card to the main

		this.armyUI.gameObject.transform.Find("ShipCard").gameObject.GetComponent<Image>().rectTransform.anchoredPosition = Vector2.zero;

		//check no. of army and update card logic values
		if(this.currentShipCardID == 0){
			
			// Wraps to the last card, in step with getArmyCardsID.
			this.currentShipCardID = this.armyCards.Count-1;
		}else{
			this.currentShipCardID = this.currentShipCardID - 1;
		}	

		//displays the underlying cards
		this.displaySecondaryArmyCards();

		//camera is back at moving
		this.cameraZooming = false;

	}

	//adds card to current army

	IEnumerator addCardToArmy() {
		
		GameObject card = this.armyCards[this.currentShipCardID];

		//ignore action if card is too big
		if(card.GetComponent<ShipCard>().pointValue > this.maxArmyValue - this.currentArmyValue){
			yield break;
		}
		
		//moves info to another list
		this.armyCards.Remove(card);
		this.armySelected.Add(card);

		//mutes portrait cards panels of cameraMoving
		this.cameraZooming = true;

		float targetWidth = 0;
		// The slide moves at half the screen width per second over 0.47 of the width, which takes
		// about 0.94 s.
		float rate = Screen.width*0.5f;

		//moves cards to the right

		//the main card targetPosCard
		while(targetWidth < Screen.width-Screen.width*0.53f){
			targetWidth = targetWidth + Time.deltaTime*rate;
			this.armyUI.transform.Find("ShipCard").gameObject.GetComponent<Image>().rectTransform.anchoredPosition += new Vector2(Time.deltaTime*rate, 0f);
			yield return null;
		}


		//computes new id
		if(this.currentShipCardID >= this.armyCards.Count-1){
			
			// Also covers the case where the pool becomes empty, by resetting the index to 0.
			this.currentShipCardID = 0;
		}else{
			this.currentShipCardID = this.currentShipCardID + 1;
		}

		//adds to army value
		this.currentArmyValue = this.currentArmyValue + card.GetComponent<ShipCard>().pointValue;
	
		// Each fleet entry is a line under Resume, linked to its card so that removeArmyLine can
		// put the card back.
		GameObject tempLine = (GameObject) Instantiate(Resources.Load("UI/armyLine"));
		tempLine.GetComponent<armyLine>().card = card;
		tempLine.transform.Find("Name").gameObject.GetComponent<Text>().text = card.GetComponent<ShipCard>().cardID;
		tempLine.transform.Find("Points").gameObject.GetComponent<Text>().text = card.GetComponent<ShipCard>().pointValue.ToString();
		tempLine.transform.SetParent(this.armyUI.transform.Find("Resume").transform, false);

		//sets vertical group layout spacing
		this.armyUI.transform.Find("Resume").gameObject.GetComponent<VerticalLayoutGroup>().spacing = tempLine.GetComponent<Image>().rectTransform.rect.height;

		//updates army creator view main card
		this.showArmyCreator();
		// Cleared only after showArmyCreator has rebuilt the slots for the new pool.
		this.cameraZooming = false;

	}

	public void removeArmyLine(GameObject card) {
		// The card returns at the end of the pool, not at its former position.
		this.currentArmyValue = this.currentArmyValue - card.GetComponent<ShipCard>().pointValue;

		//add card back to main list
		this.armySelected.Remove(card);
		this.armyCards.Add(card);

		this.showArmyCreator();
	}

	//this transfers the ids to a singleton MP class
	public void setArmyAndLaunchBattle() {
		
		//clears army list p1
		armyP1.clearArmy();
		
		//adds to point value	
		this.armyP1.pointValue = this.currentArmyValue;
		
		// j is a running index into shipPrefabs and shipNames across the whole fleet. q numbers
		// the squadrons.
		int j = 0;//this counts the total number of ships in the fleet
		int q = 0;//this counts the total number of squadrons in the fleet
		
		//for all cards create a squadron dictionary in armylist
		foreach(GameObject card in this.armySelected){
			ShipCard tempCard = card.GetComponent<ShipCard>();
			
			// A card with one prefab is a lone ship. A card with several prefabs becomes a
			// squadron listing the fleet indices of its ships. Example: cards of 1 and 3 ships
			// give ship 0 alone and squadron 0 = {1, 2, 3}.
			if(tempCard.prefabLinks.Count == 1){
				armyP1.shipPrefabs.Add(tempCard.prefabLinks[0].name);//adds prefab to main list
				armyP1.shipNames.Add(tempCard.shipNames[0]);//adds ship name to main list
				armyP1.numberOfShips++; //adds 1 ship to count
				j++;
			}else{
				// The squadron dictionary starts empty from clearArmy, so each key q is new.
				armyP1.squadrons.Add(q, new System.Collections.Generic.List<int>());// creates a new list in the dicitionary with key q
				armyP1.squadrons[q].Clear();

				for(int i = 0; i < tempCard.prefabLinks.Count; i++){
					armyP1.shipPrefabs.Add(tempCard.prefabLinks[i].name);//adds prefab to main list
					armyP1.shipNames.Add(tempCard.shipNames[i]);//adds ship name to main list
					armyP1.squadrons[q].Add(j); //saves dictionary with number j in the items of squadron q
					armyP1.numberOfShips++; //adds 1 ship to count
					j++;
				}	
				q++;
			}
		}
		
		//clears army list p2
		armyP2.clearArmy();
		
		//copies p1 again in p2 (in preparation for random armies and hotseats)
		armyP2.shipPrefabs.AddRange(armyP1.shipPrefabs);	
		armyP2.shipNames.AddRange(armyP1.shipNames);	
		armyP2.numberOfShips = armyP1.numberOfShips;	
		// The same List instances are added for player 2, so both players' squadron entries refer
		// to shared lists.
		foreach (int key in armyP1.squadrons.Keys) {
		        armyP2.squadrons.Add(key, armyP1.squadrons[key]);
		}

		// Hotseat goes straight to the battle scene. Every other mode goes to the room scene.
		if(this.mode.gameModeVar == gameMode.EGameMode.hotseatbattle){ //launches battle scene if battling offline
		
			nextLevelName.levelName = "battle";
			SceneManager.LoadScene("loading");

		}else{ //goes to room if battling online

			nextLevelName.levelName = "room";
			SceneManager.LoadScene("loading");
					
					
		}

	}


}
