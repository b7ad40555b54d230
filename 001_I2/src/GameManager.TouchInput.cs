using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public partial class GameManager : Photon.MonoBehaviour 
{

	#region INPUT

	/// <summary>
	/// Handles deployment-phase input. Scroll zooms, a quick tap places the chosen ship, a hold on
	/// a ship opens deployment, and drags pan or pinch-zoom the camera.
	/// </summary>
	private void touchInputDeployment()
	{
		//mouse scrollwheel zooming
		if (Input.GetAxis("Mouse ScrollWheel") > 0) // scroll Down 
		{
			changeZoomLevel(false);
		}

		else if (Input.GetAxis("Mouse ScrollWheel") < 0) // scroll Up 
		{
			changeZoomLevel (true);
		}

		else if(InputManager.endClick())	//click release = attemptDeploy (rotation = orientation).
		{
			//reset the Detailled Menu.
			GameObject menu = uiManager.transform.Find("deploySelection").gameObject;
			menu.SetActive (false);
			menu.GetComponent<Image> ().fillAmount = 0;

			GameObject menu2 = uiManager.transform.Find("deploySelectionSquadron").gameObject;
			menu2.SetActive (false);
			menu2.GetComponent<Image> ().fillAmount = 0;

			// A press held under 0.15 s counts as a tap that places the ship. Longer presses are
			// treated as drags or camera moves and do not reposition.
			if(deployingShip != null && swipeTime < 0.15f && deployUI && deployUI.activeSelf)
			{
				//We will check if the collider touched is "deploymentZone" or something else.
				//We need a special UI with nothing that gets in the way on touchdown. and would be hard to see out of the tabletop.


				//attempt to deploy only if not over Action Menu UI
				Ray checkPosition = mainCam.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
				RaycastHit checkHit;						
				
				// The ray only hits the deployment layer, so ships or other colliders above the
				// zone do not block placement.
				if(Physics.Raycast(checkPosition, out checkHit,900,deploymentLayer)){
					
					if(!checkHit.collider.gameObject.CompareTag("deployment")){
						return;
					}

					// Is the pointer (mouse or touch) over any GUI element (menu or HUD)?
					if (EventSystem.current.IsPointerOverGameObject() || (Input.touchCount > 0 && EventSystem.current.IsPointerOverGameObject(Input.touches[0].fingerId)))
					{
						return;
					}

					//Check if the player is trying to deploy his ship inside his deployment zone.
					bool checkDeploymentValid = false;
					if (PhotonNetwork.offlineMode)
					{
						GCPlayer tempPlayer = deployingShip.GetComponent<ShipProfile>().owner;
						int tempPlayerNumber = players.IndexOf(tempPlayer);
						// Index 0 uses player 1 zones. Any other index, including -1 when the
						// player is not in the list, falls back to player 2 zones.
						List<GameObject> tempZone = tempPlayerNumber == 0 ? mission.player1DeploymentZones : mission.player2DeploymentZones;
						foreach (GameObject temp in tempZone)
						{
							if (checkHit.collider.gameObject == temp)
							{
								checkDeploymentValid = true;
								break;
							}
						}
					}
					else
					{
						GCPlayer tempPlayer = getPlayerByPhoton();
						int tempPlayerNumber = players.IndexOf(tempPlayer);
						List<GameObject> tempZone = tempPlayerNumber == 0 ? mission.player1DeploymentZones : mission.player2DeploymentZones;
						foreach (GameObject temp in tempZone)
						{
							if (checkHit.collider.gameObject == temp)
							{
								checkDeploymentValid = true;
								break;
							}
						}
					}
					// A hit on another player's zone, or on any deployment-tagged collider not in
					// the list, leaves the ship where it was.
					if(!checkDeploymentValid){
						return;
					}

					// Subtracting this offset puts the ship exactly on the hit point. For example,
					// ship at (10,0,5) and hit at (4,0,1) gives decal (6,0,4), and the ship lands
					// on (4,0,1). Squadron ships all get the same offset, so the formation keeps
					// its shape.
					Vector3 decal = deployingShip.transform.position - checkHit.point;

					if(currentSquadronDeployed){

						//Set every ship squadron to correct position
						currentSquadronDeployed.GetComponent<Squadron>().ships.ForEach(delegate(GameObject obj) {
							obj.transform.position -= decal;
							obj.transform.Find("squadronCircle").GetComponent<squadronCircle>().updatePos();

							//Rebuild bounds.
							obj.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().updateLines();
						});

					}else{
						//Set deployment position - single ship only
						deployingShip.transform.position -= decal;
					}

					//Rebuild Circle if ship is part of a squadron
					if(deployingShip.GetComponent<ShipProfile>().squadron!=null){
						deployingShip.transform.Find("squadronCircle").GetComponent<squadronCircle>().updatePos();
						
						//Rebuild bounds.
						deployingShip.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().updateLines();
					}

					//Set rotation UI position
					deployUI.transform.position = deployingShip.transform.position;
				}	
			}

			//Finish all movement
			cameraMoving = false;
			// Every drag and hold state is cleared on release, whether or not a deployment
			// happened, so the next press starts from zero.
			manoeuvering = false;
			touchTarget = null;
			cumulatedDoubleTouchMagnitude = 0f;
			swipeTime = 0f;
			detailTimer = 0f;
			detailTimerSquadron = 0f;
			shipDetailled = null;

			return;	//Early quit



		}
		else
		{	//All events while not released click (mouse or touch) - Touch count is 0 when using the mouse so we don't need to test if it's a mouse click or not here.
			
			// Is the pointer (mouse or touch) over any GUI element (menu or HUD)?
			if (EventSystem.current.IsPointerOverGameObject() || (Input.touchCount > 0 && EventSystem.current.IsPointerOverGameObject(Input.touches[0].fingerId)))
			{
				return;
			}

			//START TOUCH
			if(InputManager.startClick()){
				
				//Set global values in case these are initialized in the middle of an input
				swipeTime = 0f;						
				detailTimer = 0f;
				detailTimerSquadron = 0f;
				

				//Check If There is a ship under the cursor (ray cast using colliders)
				Ray clickPosition = mainCam.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
				RaycastHit hit;


				//Disable helm movement
				if(helmUI.singleton){
					// Touching the board stops any helm rotation that is still spinning from the
					// helm control.
					helmUI.singleton.rotationSpeed = 0.0f;
				}

				if( Physics.Raycast(clickPosition, out hit,900)){
					
					//Is this a ship?
					if(hit.collider.gameObject.CompareTag("ship") || hit.collider.gameObject.CompareTag("modeleShip")){	
						//Is this ship currently selected? if not select it
						if(hit.collider.gameObject.CompareTag("modeleShip")){
							touchTarget = hit.collider.gameObject.transform.parent.gameObject;      
						}
						else{
							touchTarget = hit.collider.gameObject;
						}

						shipDetailled = touchTarget;	//Ship detailled is set only if you touch the last valid touch target (touch on ship, hold on ship. release on ship).


							if(deployingShip==null){
								// A ship cannot be deployed if it needs no deployment, if it is
								// outside player 1's units in single, examen or skirmish mode, or
								// if, online, the local player has finished deploying or does not
								// own it.
								if(!touchTarget.GetComponent<ShipProfile>().needsDeployment || (((mode.gameModeVar == gameMode.EGameMode.campaign || mode.gameModeVar == gameMode.EGameMode.examen || mode.gameModeVar == gameMode.EGameMode.skirmish) && !originalP1.units.Contains(touchTarget.gameObject)) || !PhotonNetwork.offlineMode && (getPlayerByPhoton().deploymentDone || !getPlayerByPhoton().units.Contains(touchTarget.gameObject)))){ //Can't deploy this one
									deployingShip = null;
									shipDetailled = null;
								}else if(!deployUI.activeSelf){
									deployingShip = touchTarget;			//Needs are OK, so we set the ship to be deployed (still not sure if placement is valid).
									deployUI.transform.position = touchTarget.transform.position;
									deployUI.SetActive(true);
									shipUI.showHelm(true);
								}
							}

					}

				}

			//MAINTAIN MOUSE CLICK
			}else if(InputManager.maintainClick()){

				swipeTime += Time.deltaTime;
			
				
				//Check that the touch on the same target.
				Ray clickPosition = mainCam.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
				RaycastHit hit;

				//Detailled UI
				float lockDetailTimer = .7f;		//Time before the menu appears (could also be checked with swipeTime if height differs between dpi and the behaviour should be the same).
				float lockDetailTimerSquadron = .7f;
				if(shipDetailled!=null && Physics.Raycast(clickPosition, out hit,900) ){

					// This repeats the press-time check. It keeps the hold menu from opening for
					// ships the player may not deploy.
					if(!shipDetailled.GetComponent<ShipProfile>().needsDeployment || (((mode.gameModeVar == gameMode.EGameMode.campaign || mode.gameModeVar == gameMode.EGameMode.examen || mode.gameModeVar == gameMode.EGameMode.skirmish) && !originalP1.units.Contains(shipDetailled)) || !PhotonNetwork.offlineMode && (getPlayerByPhoton().deploymentDone ||  !getPlayerByPhoton().units.Contains(shipDetailled)))){ //Can't deploy this one
						shipDetailled = null;
						return;
					}

					if(hit.collider.gameObject.CompareTag("ship") || hit.collider.gameObject.CompareTag("modeleShip")){




						GameObject menu = uiManager.transform.Find("deploySelection").gameObject;
						GameObject menu2 = uiManager.transform.Find("deploySelectionSquadron").gameObject;

						// The fill shows hold progress. For example, after 0.35 s on the same
						// ship, 0.35 / 0.7 gives a half-filled ring.
						menu.transform.position = Input.mousePosition;
						menu.SetActive(true);
						menu.GetComponent<Image>().fillAmount = 1*detailTimer/lockDetailTimer;

						if(hit.collider.gameObject.CompareTag("modeleShip")){
							touchTarget = hit.collider.gameObject.transform.parent.gameObject;      
						}
						else{
							touchTarget = hit.collider.gameObject;
						}

						if(shipDetailled == touchTarget){
							detailTimer += Time.deltaTime;

							//Menu appear when the cappa timer exeeds the total time.
							if(detailTimer > lockDetailTimer){
								deployingShip = shipDetailled;		//Ship being deployed - this is touch action - the click release triggers the positionning.
								deployUI.transform.position = shipDetailled.transform.position;
								deployUI.SetActive(true);
								shipUI.showHelm(true);

								//Squadron
								detailTimerSquadron += Time.deltaTime;
								currentSquadronDeployed = null;
								
								if(deployingShip.GetComponent<ShipProfile>().squadron){

									menu2.transform.position = Input.mousePosition;
									menu2.SetActive(true);
									menu2.GetComponent<Image>().fillAmount = 1*detailTimerSquadron/lockDetailTimerSquadron;

									if(detailTimerSquadron > lockDetailTimerSquadron){
										menu2.SetActive(false);
										menu2.GetComponent<Image>().fillAmount = 0;
										menu.SetActive(false);
										menu.GetComponent<Image>().fillAmount = 0;

										// Once this is set, the release handler moves every ship
										// of the squadron by the same offset instead of moving the
										// single ship.
										currentSquadronDeployed = deployingShip.GetComponent<ShipProfile>().squadron;
									}

								}else{
									menu.SetActive(false);
									menu.GetComponent<Image>().fillAmount = 0;
								}
							}
						}else{
							// Sliding onto another ship restarts both timers, so the hold must
							// stay on one ship the whole time.
							detailTimer = 0f;	//Touch change target - no menu
							detailTimerSquadron = 0f;
							currentSquadronDeployed = null;
						}
						
					}
					
					
				}


				// Panning needs exactly one touch. The mouse reports zero touches, so mouse drags
				// do not pan here.
				if(!cameraMoving && !manoeuvering && Input.touchCount == 1 &&  !cameraZooming){		//Player touch the screen and if not for moving a ship we'll move the camera.
					
					cameraMoving = true;
					if(mainCam.orthographic){
						previousTouchInWorld = mainCam.ScreenToWorldPoint(Input.mousePosition);
					}else{
						RaycastHit checkHit;
						if(Physics.Raycast(mainCam.ScreenPointToRay(Input.mousePosition), out checkHit,500, groundLayer)){
							// Height is dropped so panning stays on the flat board plane.
							Vector3 plane = new Vector3(checkHit.point.x,0, checkHit.point.z);
							previousTouchInWorld = plane;
						}
					}
					
				}else if(Input.touchCount == 1 && cameraMoving && !manoeuvering &&  !cameraZooming){		//Maintain position means we're travelling
					
					Vector3 absoluteTravel;
					
					if(mainCam.orthographic){
						// In orthographic view the screen-to-world difference is the pan vector
						// itself. The anchor moves each frame, so travel is per frame.
						absoluteTravel = mainCam.ScreenToWorldPoint(Input.mousePosition) - previousTouchInWorld;	//Since we're in orbit the vector
						updateCamPosition(getCameraFocusPoint() - absoluteTravel);
						previousTouchInWorld = mainCam.ScreenToWorldPoint(Input.mousePosition);
					}else{
						RaycastHit checkHit;
						if(Physics.Raycast(mainCam.ScreenPointToRay(Input.mousePosition), out checkHit,500, groundLayer)){
							Vector3 plane = new Vector3(checkHit.point.x,0, checkHit.point.z);
							absoluteTravel = plane - previousTouchInWorld;
							updateCamPosition(mainCameraFocusPoint - absoluteTravel);
							// This assigns back the same anchor, since plane minus the travel
							// equals the previous point. The pan is always measured from the first
							// touch against mainCameraFocusPoint, which is only refreshed on
							// release.
							previousTouchInWorld = plane - (absoluteTravel);
						}
					}
					
				}else if(Input.touchCount==2 && !cameraZooming){
					cameraMoving = false;

					Touch firstTouch = Input.touches[0];
					Touch secondTouch = Input.touches[1];
					
					Vector2 touchZeroPrev = firstTouch.position - firstTouch.deltaPosition;
					Vector2 touchOnePrev = secondTouch.position - secondTouch.deltaPosition;
					
					float prevMagnitude = (touchZeroPrev-touchOnePrev).magnitude;
					
					float curMagnitude = (firstTouch.position - secondTouch.position).magnitude;
					
					// Spreading the fingers makes the current distance larger, so the sum goes
					// negative. Pinching makes it positive. Only the sum is tested against ±2
					// pixels, and it resets after each zoom step.
					cumulatedDoubleTouchMagnitude += prevMagnitude - curMagnitude;
					
					if(cumulatedDoubleTouchMagnitude < -2){
						cumulatedDoubleTouchMagnitude = 0;
						if(zoomLevel!=cameraZoom.close){
							changeZoomLevel(false);	//Zoom Out
						}
					}else if(cumulatedDoubleTouchMagnitude > 2){
						cumulatedDoubleTouchMagnitude = 0;
						if(zoomLevel!=cameraZoom.strategic){
							changeZoomLevel(true);
						}
					}
					return;
					
				}
			}
		}

	}



	/// <summary>
	/// Card mode: a vertical single-finger swipe switches between the previous and next ship cards.
	/// </summary>
	private void cardModeTouchInput(){
		
		if(InputManager.startClick()){
			if(Input.touchCount > 0){
				tempSwipe = Input.touches[0].position;	
			}else{
				tempSwipe = Vector3.zero;
			}
		}else if(InputManager.maintainClick()){
			
			//Single touch required.
			if(Input.touchCount == 1 && Input.touches[0].deltaPosition != Vector2.zero)
			{

				// The vector runs from the current touch back to the start, so it points opposite
				// to the finger's motion.
				Vector3 swipeVector = tempSwipe - Input.touches[0].position;

				float mag = swipeVector.magnitude;

				// A swipe counts only when it starts between 20% and 90% of the screen width, is
				// at least 10% of the screen height long, and stays within 30° of vertical. On a
				// 1080×1920 screen that means a start between x 216 and 972, and at least 192 px
				// of travel.
				if(tempSwipe.x < Screen.width-Screen.width/10f && 
				   tempSwipe.x > Screen.width/5f && 
				   mag >= Screen.height/10f && 
				   Vector2.Angle(swipeVector, Vector2.up*-1) < 30){


					// A zero start point fails the x > width/5 test, so one swipe switches cards
					// only once until a new press.
					tempSwipe = Vector2.zero;	//stop triggering event for the rest of the turn
					shipUI.transform.Find ("ShipCard").GetComponent<battleCardUI> ().switchToPreviousShip ();
					tempSwipe = Vector2.zero;

				}else if(tempSwipe.x < Screen.width-Screen.width/10f && 
				         tempSwipe.x > Screen.width/5f && 
				         mag >= Screen.height/10f && 
				         Vector2.Angle(swipeVector, Vector2.up) < 30){


					tempSwipe = Vector2.zero;	//stop triggering event for the rest of the turn

					shipUI.transform.Find ("ShipCard").GetComponent<battleCardUI> ().switchToNextShip ();
					tempSwipe = Vector2.zero;

				}
				
			}
			
		}else if(InputManager.endClick()){
			tempSwipe = Vector2.zero;
		}
		
	}

	/// <summary>
	/// Adds an ordnance waypoint at a given point for AI turns, optionally clearing the existing
	/// path first.
	/// </summary>
	public void AI_AddOrdnanceNode(Vector3 position, bool clear){
		if(clear){
			ordnanceNodes.Clear();
		}
		GameObject nde = Instantiate(node, position, Quaternion.identity);	//Instantiate a node, increment the counter and let it find its order
		ordnanceNodes.Add(nde);
		drawOrdnanceCircle(currentUnit, true);
	}

	/// <summary>
	/// Handles play-phase taps: the nova template, ordnance waypoints, then ship and ordnance
	/// selection or targeting by phase.
	/// </summary>
	private void touchInput(){

		if(InputManager.endClick()){					//Mouse / Touch is released
			manoeuvering = false;
			shipDetailled = null;
			detailTimer = 0f;
			
		}else{
			
			// Return early if UI button is pressed
			if (EventSystem.current.IsPointerOverGameObject() || (Input.touchCount > 0 && EventSystem.current.IsPointerOverGameObject(Input.touches[0].fingerId)))
			{
				return;
			}
			
			if(InputManager.startClick()){ 				//When we start a click (touch or mouse) we check for interactions (with nodes, column before that), drag ships, etc... but no detailled deployment (no time to maintain).
				
				#region NODES
				Ray locator = mainCam.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);			//Drag/Touch comes first.
				RaycastHit checkHit;
				
				//Nova Cannon act as primary only.
				if(turnPhase == 1 && novaTemplate.activeSelf && !selectedWeapon.GetComponent<ShipWeapon>().weaponShot && novaShip != null){
					if(Physics.Raycast(locator, out checkHit, 900, groundLayer) && checkHit.collider.gameObject.CompareTag("ground")){
						
						float distanceToTemplate = Vector3.Distance(novaShip.transform.position,checkHit.point);
						
						//Distance to template
						Vector3 localTarget = novaShip.transform.InverseTransformPoint(checkHit.point);
						// Atan2(x, z) in the ship's local space gives the bearing from its bow.
						// The ±45° test keeps the template in a 90° forward arc.
						float angleInDegrees = Mathf.Atan2(localTarget.x, localTarget.z) * Mathf.Rad2Deg;
						
						// The template only moves when the point is 30 to 150 units away and
						// inside the forward arc. Otherwise it stays put.
						if(distanceToTemplate>= 30 && distanceToTemplate <= 150 && angleInDegrees <= 45 && angleInDegrees >= -45){
							
							novaTemplate.transform.position = checkHit.point;
							GCLineRenderer forbiddenLine = novaTemplate.transform.Find("LineForbidden").gameObject.GetComponent<GCLineRenderer>();
							forbiddenLine.points.Clear();
							forbiddenLine.points.Add(novaShip.transform.position);
							forbiddenLine.points.Add(novaTemplate.transform.position);
							
							if( outOfView(novaShip, novaTemplate, distanceToTemplate))
							{
								forbiddenLine.color = Color.red;
							}else{
								forbiddenLine.color = blueColor;
							}
						}
					}
					return;
				}
				
				
				if(turnPhase == 2 && currentUnit!=null && !currentUnit.GetComponent<OrdnanceWave>().torpedoeWave  && currentUnit.GetComponent<OrdnanceWave>().owner.human){	//Drag Ordnance in movement phase.
					if(PhotonNetwork.offlineMode || currentUnit.GetComponent<OrdnanceWave>().owner.externalID == PhotonNetwork.player.ID ){
						if(Physics.Raycast(locator, out checkHit, 900, groundLayer)){
							if(checkHit.collider.gameObject.CompareTag("ground")){
								//Drop node
								float distance = ordnanceNodes.Count > 0 ? Vector3.Distance(ordnanceNodes[ordnanceNodes.Count-1].transform.position, checkHit.point) : Vector3.Distance(currentUnit.transform.position, checkHit.point); 
								// Remaining movement is speed minus movedThisTurn, measured from
								// the last node, or from the wave if there are no nodes.
								if(distance <= currentUnit.GetComponent<OrdnanceWave>().speed - currentUnit.GetComponent<OrdnanceWave>().movedThisTurn){
									GameObject nde = Instantiate(node, checkHit.point, Quaternion.identity);	//Instantiate a node, increment the counter and let it find its order
									ordnanceNodes.Add(nde);
									drawOrdnanceCircle(currentUnit,true);
									return;
								}else if(distance <= currentUnit.GetComponent<OrdnanceWave>().speed - currentUnit.GetComponent<OrdnanceWave>().movedThisTurn + 3){		//A bit extra
									//We have to set the proper distance
									Vector3 previousNode = ordnanceNodes.Count > 0 ? ordnanceNodes[ordnanceNodes.Count-1].transform.position : currentUnit.transform.position; 
									Vector3 dir =  checkHit.point - previousNode;
									Vector3 set = previousNode + dir.normalized *(currentUnit.GetComponent<OrdnanceWave>().speed - currentUnit.GetComponent<OrdnanceWave>().movedThisTurn);
									GameObject nde = Instantiate(node, set, Quaternion.identity);	//Instantiate a node, increment the counter and let it find its order
									ordnanceNodes.Add(nde);
									drawOrdnanceCircle(currentUnit,true);
									return;
								}
							}else if(checkHit.collider.gameObject.CompareTag("node")){	//Pick a node and drag it
								GameObject currentSelectedNode = checkHit.collider.gameObject;
								// Touching a node removes it, and the path is redrawn without it.
								ordnanceNodes.Remove(currentSelectedNode);
								Destroy(currentSelectedNode);	//We drag and redraw - so the node gets destroyed anyway. Subnodes are still being set in the currentUnitProfile (list of Vector3 for order + update distance traveled if you drag a node).
								drawOrdnanceCircle(currentUnit,true);
								return;

								
							}
						}
					}
				}
				#endregion
				//Check If There is a ship under the cursor (ray cast using colliders)
				if(Physics.Raycast(locator, out checkHit, 900)){
					touchTarget = checkHit.collider.gameObject;
					if( touchTarget.CompareTag("ship")  || (touchTarget.CompareTag("modeleShip") && checkHit.collider.gameObject.transform.parent.gameObject.CompareTag("ship")) ){	//Is this a ship?
						if(touchTarget.CompareTag("modeleShip")){
							touchTarget = checkHit.collider.gameObject.transform.parent.gameObject;      
						}
						// Touching the ship already selected does nothing, except in synaptic
						// mode, where a retouch must reach touchSynapticControl.
						if(currentUnit!=null && currentUnit.CompareTag("ship") && currentUnit==touchTarget && !synapticControlMode){								//Is this ship currently selected? if not select it
							return;
						}
						
						switch(turnPhase){
						case 0:     		//Movement
							if(synapticControlMode){
								touchSynapticControl(touchTarget);
							}else{
								if(canSelectShip(touchTarget) && currentPlayer.human){	//Here we need sub selection! for squadron - now we're set on the commanding ship.
									if(currentUnit!=null){
										// Once the current ship has moved, turned or taken an
										// order other than brace for impact, the selection is
										// locked to it.
										if(currentUnit.GetComponent<CurrentState>().movedThisTurn > 0|| currentUnit.GetComponent<CurrentState>().hasTurned || (currentUnit.GetComponent<ShipProfile>().currentOrder != orders.none && currentUnit.GetComponent<ShipProfile>().currentOrder != orders.braceForImpact) ){
											return;
										}
									}
									// While a squadron is acting, only its own ships can be
									// selected.
									if(currentUnit!=null && currentUnit.GetComponent<ShipProfile>().squadron != null && !squadronHasFinishedAction(currentUnit.GetComponent<ShipProfile>().squadron) && !currentUnit.GetComponent<ShipProfile>().squadron.GetComponent<Squadron>().ships.Contains(touchTarget)){
										return;
									}
									UnselectShip();
									SelectShip(touchTarget);
								}else if (currentUnit!=null && closeTargets.Contains(touchTarget) && currentPlayer.human){            //When in shooting mode, we could touch a ship near in HUD and get shot info.          
									touchCloseTarget(touchTarget);
								}
							}
							break;
							
						case 1:     //Combat

							if(canTargetShip(touchTarget) && !novaTemplate.activeSelf && currentPlayer.human){		//checks range, position... and target validity
								targetShip(touchTarget);
							}else if(canSelectShip(touchTarget) && !novaTemplate.activeSelf && currentPlayer.human){	//Primary touch on own ship selects it the one with fire
								// After a ship has started firing, selection cannot switch to
								// another ship this phase.
								if(currentUnit!=null && currentUnit.GetComponent<CurrentState>().startedFire){
									return;
								}
								UnselectShip();
								SelectShip(touchTarget);
							}

							break;
						case 4: 	//Selection or targetting for Teleport ship.

							if(canTargetShip(touchTarget) && currentPlayer.human){
								targetTeleport(touchTarget);
							}else if(canSelectShip(touchTarget) && currentPlayer.human){
								UnselectShip();
								SelectShip(touchTarget);
							}
						
							break;
						}
					}else if(touchTarget.CompareTag("ordnance") || (touchTarget.CompareTag("modeleShip") && checkHit.collider.gameObject.transform.parent.gameObject.CompareTag("ordnance")) ){ 		//Ordnance check
						
						
						if(touchTarget.CompareTag("modeleShip")){
							touchTarget = checkHit.collider.gameObject.transform.parent.gameObject;    
						}
						
						if(currentUnit!=null && currentUnit.CompareTag("ordnanceWave") && currentUnit.GetComponent<OrdnanceWave>().ordnances.Contains(touchTarget)){
							return;
						}
						
					switch(turnPhase){
					case 1:			//Shooting captors
						// A captor is a child of its wave, so the parent is what gets targeted.
						if(canTargetShip(touchTarget.transform.parent.gameObject) && currentPlayer.human){
							targetShip(touchTarget.transform.parent.gameObject);	//Captor is a child of the ordnanceManager
						}
						break;
					case 2:			//wave selection
						if(currentUnit==null && !touchTarget.transform.parent.gameObject.GetComponent<OrdnanceWave>().actionTaken && currentPlayer.human){
							// Mines are selected one by one. Other ordnance is selected as its
							// whole wave.
							if(touchTarget.GetComponent<OrdnanceProfile>().type == OrdnanceProfile.ordnanceType.mine){
								SelectOrdnance(touchTarget);
							}else{
								SelectOrdnance(touchTarget.transform.parent.gameObject);
							}
						}
						break;
					}
					
				}
			}
		}
		}

	}


	//Button to get back the Synapses controls when we control an ordnance
	public void touchSynapticControl(GameObject ship){

		// Only ships in availableTargets react. Other touches are ignored in synaptic mode.
		if(availableTargets.Contains(ship)){	//Separate from the other one.
			shipUI.hideAllSubs();

			if (mode.gameModeVar == gameMode.EGameMode.examen)
			{
				//Begin tyranide
				if (SceneManager.GetActiveScene().name == "examen_15")
				{
					if(GameObject.Find("examen_tyranid_override")){
						dialogueUI.displayDialogue(GameObject.Find("examen_tyranid_override").GetComponent<Dialogue>());
						// Renaming makes GameObject.Find miss this object afterwards, so the
						// dialogue plays only once.
						GameObject.Find("examen_tyranid_override").name = "nothing";
					}
				}
			}

			updateCamPosition (ship.transform.position);
			changeZoomLevel(cameraZoom.close, false);
			targettedShip = ship;
			removeAllReticules();

			ship.GetComponent<CurrentState>().setReticule(orangeColor);

			shipUI.showSynaptic (getInstinctiveBehavior(ship), false, false);
		}
	}



	/// <summary>
	/// Focuses the camera on a nearby ship and shows weapon info for it, without changing the
	/// selection.
	/// </summary>
	public void touchCloseTarget(GameObject ship)//When we attack on the game itself with the cannon - we use this function only for shooting mode - to keep nova shooting on the tabletop only
	{
		targettedShip = ship;
		showShipSelectedText (true, ship);
		updateCamPosition (ship.transform.position);
		changeZoomLevel(cameraZoom.close, false);
		shipUI.showWeaponClose (ship);

		if(eventsManager!=null){
			checkEventForTarget();
		}
	}

	/// <summary>
	/// Keyboard rotation and scroll zoom come first and return early. Then touch release, pan and
	/// pinch are handled as in deployment.
	/// </summary>
	private void camInput(){

		//Camera is always working even if Player deployed or not. its in its own function. at the beginning.
		
		if(Input.GetAxis("Horizontal") > 0 && !cameraZooming && !cameraUpDown){
			
			changeCameraRotation(true);
			return;
			
		}else if(Input.GetAxis("Horizontal") < 0 && !cameraZooming && !cameraUpDown){
			
			changeCameraRotation(false);
			return;
			
		}else if(Input.GetAxis("Vertical") != 0 && !cameraZooming){
			
			changeCameraRotationUpDown();
			return;
			
		}else if(Input.GetAxis("Mouse ScrollWheel") > 0) // scroll Down 
		{
			
			changeZoomLevel(false);
		}
		
		else if(Input.GetAxis("Mouse ScrollWheel") < 0) // scroll Up 
		{
			changeZoomLevel (true);
		}
		
		//Stop camera movement when released touch or mouse button - must be stopped even if touch outside UI (before UI return - UI could be hooked back to mouseDown).
		if(InputManager.endClick()){
			
			cameraMoving = false;						//Stops dragging
			// Storing the focus point here is what the perspective pan measures from on the next
			// drag.
			mainCameraFocusPoint = getCameraFocusPoint();	//Store for next maintain touch input
			cumulatedDoubleTouchMagnitude = 0f;			//Stop zooming too.
			
		}else{
			if (EventSystem.current.IsPointerOverGameObject() || (Input.touchCount > 0 && EventSystem.current.IsPointerOverGameObject(Input.touches[0].fingerId)))
			{
				return;
			}else if (InputManager.maintainClick())					//Camera movement with Left Mouse, right mouse, etc...
			{
				
				if(!cameraMoving && !manoeuvering && Input.touchCount==1 &&  !cameraZooming){		//Player touch the screen and if not for moving a ship we'll move the camera.
					
					cameraMoving = true;
					//We use two different ways to calculate position depending if we're orthographic (cardboard) or not.
					if(mainCam.orthographic){
						previousTouchInWorld = mainCam.ScreenToWorldPoint(Input.mousePosition);
					}else{
						RaycastHit checkHit;
						if(Physics.Raycast(mainCam.ScreenPointToRay(Input.mousePosition), out checkHit,500, groundLayer)){
							Vector3 plane = new Vector3(checkHit.point.x,0, checkHit.point.z);
							previousTouchInWorld = plane;
						}
					}
					
					
				}else if(Input.touchCount==1 && cameraMoving && !manoeuvering && !cameraZooming){		//Maintain position means we're travelling
					
					Vector3 absoluteTravel;
					
					if(mainCam.orthographic){
						absoluteTravel = mainCam.ScreenToWorldPoint(Input.mousePosition) - previousTouchInWorld;	//Since we're in orbit the vector
						updateCamPosition(getCameraFocusPoint() - absoluteTravel);
						previousTouchInWorld = mainCam.ScreenToWorldPoint(Input.mousePosition);
					}else{
						RaycastHit checkHit;
						if(Physics.Raycast(mainCam.ScreenPointToRay(Input.mousePosition), out checkHit,500, groundLayer)){
							Vector3 plane = new Vector3(checkHit.point.x,0, checkHit.point.z);
							absoluteTravel = plane - previousTouchInWorld;
							updateCamPosition(mainCameraFocusPoint - absoluteTravel);
							previousTouchInWorld = plane - (absoluteTravel);
						}
					}
					
					
				}else if(Input.touchCount==2 && !cameraZooming){
					cameraMoving = false;
					//Store both touches.
					Touch firstTouch = Input.touches[0];
					Touch secondTouch = Input.touches[1];
					
					//Compare prevPos (pos - delta), and curPos (pos).
					Vector2 touchZeroPrev = firstTouch.position - firstTouch.deltaPosition;
					Vector2 touchOnePrev = secondTouch.position - secondTouch.deltaPosition;
					
					//Put magnitude to float - we need difference between the 2 values.
					float prevMagnitude = (touchZeroPrev-touchOnePrev).magnitude;
					
					float curMagnitude = (firstTouch.position - secondTouch.position).magnitude;
					
					cumulatedDoubleTouchMagnitude += prevMagnitude - curMagnitude;
					
					if(cumulatedDoubleTouchMagnitude < -2){
						//Zoom out 1 level
						cumulatedDoubleTouchMagnitude = 0;
						if(zoomLevel!=cameraZoom.close){
							changeZoomLevel(false);	//Zoom Out
						}
					}else if(cumulatedDoubleTouchMagnitude > 2){
						//Zoom In 1 Level
						cumulatedDoubleTouchMagnitude = 0;
						if(zoomLevel!=cameraZoom.strategic){
							changeZoomLevel(true);
						}
					}
					return;
					
				}
			}
		}

	}
	#endregion





	#region END OF GAME 



	/// <summary>
	/// Sums the points a player's crippled and drifting-hulk ships are worth. It returns 0 for a
	/// player with no units.
	/// </summary>
	private int tempCrippled(GCPlayer checkPlayer){
		
		int tempTotalCrippled = 0;
		
			
			foreach(GameObject unit in checkPlayer.units){
				
				if(unit.GetComponent<ShipProfile>().Crippled && !unit.GetComponent<ShipProfile>().isHulk){
					// Crippled ships that are not hulks score a quarter of their points, or half
					// for necrons. Integer division truncates, so 150 points gives 37.
					tempTotalCrippled += unit.GetComponent<ShipProfile>().pointValue / (unit.GetComponent<ShipProfile>().faction == ArmyList.faction.necron ? 2 : 4) ;
					
				}else if(unit.GetComponent<ShipProfile>().ShipCategory == ShipProfile.shipCategory.driftingHulk && unit.GetComponent<ShipProfile>().faction == ArmyList.faction.necron){
					// A necron drifting hulk scores its full point value.
					tempTotalCrippled += unit.GetComponent<ShipProfile>().pointValue ;	
				}
				
			}
		
		return tempTotalCrippled;
		
	}
	#endregion
}
