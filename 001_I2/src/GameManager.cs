#region using

using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
#endregion

/*#############################
	CLASSE GAME_MANAGER
	MANAGER GENERAL
###############################*/
public partial class GameManager : Photon.MonoBehaviour
{
	#region VARS
	public static GameManager singleton
	{
		get; private set;
	}
	#endregion
		#region UNLOCK GPG
	public void UnlockAchievement(string id)
	{
		if (Social.localUser.authenticated) {
			Social.ReportProgress (id, 100.0f, (bool success) => {
				return;
			});
		}
	}
	public double GetAchievementProgress(string id)
	{
		double percentCompleted = 0;
		if (Social.localUser.authenticated) {
			Social.LoadAchievements (achievements => {
				if (achievements.Length > 0) {
					foreach (IAchievement a in achievements) {
						if (a.id == id){
							percentCompleted = a.percentCompleted;
						}
					}
				}
				return;
			});
		}
		return percentCompleted;
	}

	private void IncrementAchievement(string id, double value = 0)
	{
		if (Social.localUser.authenticated) {
			PlayGamesPlatform.Instance.IncrementAchievement (
				id, 1, (bool success) => {
					return;
			});
		}
	}

	#endregion

	#region MANAGER VARIABLES
	private bool endedLoading = true;
	private bool CHCH4Bypass = false;
	private bool lowQuality = false;
	private bool cheater = false;
	private bool surrendBool = false;
	private GCPlayer surrendPlayer;
	// TIMER SELECTION UNITE
	[HideInInspector]
	public float selectTimer = 0.0f;
	// HELP TEXT
	[HideInInspector]
	public bool helpTextShowing = false;
	// NEXT BUTTON
	private bool nextTurnButton = false;
	// APPUI SUR UNE UNITE
	private bool playerSelected = false;
	//gestion de la mission
	[HideInInspector]
	public gameMission mission;
	[HideInInspector] public int examID;
	// UI DE DEPLOIEMENT
	private GameObject deployUI;
	public shipSide solarDirection = shipSide.right;
	public spaceRegion solarRegion = spaceRegion.primaryBiosphere;
	// LE COMPAS EST AFFICHE OU PAS
	private GameObject sunDirectionCompass;
	// DIRECTION DU SOLEIL
	private Vector3 sunDirectionVector = new Vector3( );

	//DIALOGUE
	[HideInInspector]
	public DialogueDisplay dialogueUI ;
	[HideInInspector]
	public EventsManager eventsManager;
	// REFERENCE POSITION
	private Vector3 previousTouchInWorld;
	[HideInInspector]
	public bool manoeuvering = false;
	//swipe pos
	Vector2 tempSwipe = Vector2.zero;

	private float cumulatedDoubleTouchMagnitude;
	private float swipeTime;

	[HideInInspector]
	public int turn = 1;
	[HideInInspector]
	public int maxTurns;
	// VARIABLE DE FIN DE PARTIE
	private bool battleEnded = false;

	// PLAYERS
	[HideInInspector]
	public List<GCPlayer> players = new List<GCPlayer>( );

	// NUMERO DE PHASE
	[HideInInspector]
	public int turnPhase;

	[SerializeField]
	public List<string> phasesNames = new List<string>( );
	[HideInInspector]
	public bool offline = true;

	// JOUEURS
	[HideInInspector]
	public GCPlayer currentPlayer;
	[HideInInspector]
	public GCPlayer originalP1;
	[HideInInspector]
	public GCPlayer originalP2;

	// VAISSEAU SELECTIONNE ET MODELE ASSOCIE
	[HideInInspector]
	public GameObject currentUnit;
	private GameObject currentSquadron;
	// NOMBRE DE PHASES
	private int numberOfPhases;
	// DEPLOIEMENT PAR TABLE RASE OU VAISSEAU PAR VAISSEAU
	private bool tableRase = false;

	// NAVIRE EN COURS DE PLACEMENT
	[HideInInspector]
	public GameObject deployingShip;

	// BOUTON POUR PASSER AU TOUR D:APRES
	private GameObject nextButtonUI;

	// HOLD SUR UN ORDRE OU SUR UN REROLL
	private bool givingOrder = false;
	private bool orderSuccess;
	// MALUS SUITE A LA PRISE DE RADIATION
	private int radiationMalus = 0;
	[HideInInspector]
	public List<float> necronAAFdistance = new List<float>( );
	[HideInInspector]
	public List<Vector3> necronAAFpos = new List<Vector3>( );
	[HideInInspector]
	public List<Quaternion> necronAAFreset = new List<Quaternion>( );

	// LINE RENDERERS POUR LE VAISSEAU engage POSITION REQUISE ET ROTATION
	private GameObject MvtMandatory;
	private GameObject MvtOptional;
	private GameObject MvtCapsule;
	private GameObject MvtHelm;
	private GameObject MvtRotationLine;
	private GameObject MvtHelmBis;
	private GameObject MvtRotationLineBis;
	// POUR RANGES WEAPONS
	[HideInInspector]
	public GameObject rangeLinesObject;

	// SAUVEGARDE LA POSITION INITIALE D'UN VAISSEAU
	private Vector3 initialShipPosition;
	private float tempDistance;

	// IDEM POUR LA ROTATION
	[HideInInspector]
	public Quaternion initialShipRotation;
	[HideInInspector]
	public Quaternion initialShipRotationBis;
	[HideInInspector]
	public Quaternion initialShipRotationTer;

	[HideInInspector]
	public Quaternion refRotation;

	// ARCS DE TOURNAGE
	private GameObject turnLines;
	// L'ARME ENGAGEE
	public GameObject selectedWeapon;
	// SES BOUTONS
	[HideInInspector]
	public GameObject selectedWeaponButton;
	// navire cibler pour les tirs à distance
	[HideInInspector]
	public GameObject targettedShip;
	// lignes de visee
	private GameObject linesToTarget;
	// armes tirees
	private List<GameObject> selectedWeapons = new List<GameObject>();
	private Dictionary<int, int>  preparedWave = new Dictionary<int, int>();
	// armes en vue
	[HideInInspector]
	public List<GameObject> availableTargets = new List<GameObject>();
	private List<GameObject> squadronsTargetted = new List<GameObject>();
	private List<GameObject> objectsNearVanguard = new List<GameObject>();
	private Vector3 averageForward = Vector3.zero;
	private Vector3 averagePosition = Vector3.zero;
	// armes squadrons bloquees
	private List<GameObject> squadronOtherWeapons = new List<GameObject>();

	// 0-> bonus or 1-> malus
	[HideInInspector]
	public int[] stats = new int[ 2 ];

	// JOUEUR PROPRIETAIRE DU TOUR EN COURS
	[HideInInspector]
	public GCPlayer originalTurnPlayer;

	[HideInInspector]
	public Vector3 mainCameraFocusPoint = Vector3.zero;

	// MAX ORDONNANCES PER SQUADRON selon l' ordre émis
	[HideInInspector]
	public int ordnancesMax;
	private int ordnancesSelected = 0;
	private int squadTorpForce = 0;
	private int squadCraftForce = 0;

	// SQUADRON GROUPED ?
	[HideInInspector]
	public bool squadronIsGrouped = false;
	// GROUPED ORDNANCE ?
	[HideInInspector]
	public bool squadOrdnanceGroup = false;
	// ORDNANCE NODES
	private List<GameObject> ordnanceNodes = new List<GameObject>();

	// MINE FIELD TO CHECK ON COLLIDE ?
	private List<GameObject> mineFieldsToCheck = new List<GameObject>();
	// BLAST MARKERS
	private List<GameObject> blastMarkers = new List<GameObject>();
	[HideInInspector]
	public List<GameObject> boardings = new List<GameObject>();
	[HideInInspector]
	public List<GameObject> closeTargets = new List<GameObject> ();

	// BATTERIES ARE IN USE ?
	[HideInInspector]
	public bool usingBatteries = false;

	// FOR CHOICE WEAPON ON TARGET
	private int helpTargetType = 0;
	private int helpTargetSide = 0;
	private int helpTargetRange = 0;
	private bool helpTargetBlast = false;

	// For Shroud
	private List<GameObject> shipsSporeBlasted = new List<GameObject>();

	// For Damage Display
	public Sprite[] damageSprites = new Sprite[ 3 ];

	// for mine fields
	private List<GameObject> shipsToNoOne = new List<GameObject>();

	// for reinforcement
	private List<GameObject> shipsToReinforcement = new List<GameObject>();
	private List<GameObject> waveToReinforcement = new List<GameObject>();

	// for terrain object destroy
	public List<GameObject> terrainObjects = new List<GameObject>( );

	// nova cannon
	[HideInInspector]
	public GameObject novaShip;

	// cannonade
	private int[,] cannonageMatrice = new int[,] { { 1, 2, 3, 4, 5, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 14, 15, 16, 17, 18 },
		{1, 1, 2, 3, 4, 4, 5, 6, 6, 7, 8, 8, 9, 10, 11, 11, 12, 13, 13, 14},
		{1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6, 7, 7, 8, 8, 9, 9, 10, 10},
		{0, 1, 1, 1, 2, 2, 2, 3, 3, 4, 4, 4, 5, 5, 5, 6, 6, 6, 7, 7},
		{0, 0, 1, 1, 1, 1, 1, 2, 2, 2, 2, 2, 3, 3, 3, 3, 3, 4, 4, 4}
	};

	// lightning firepower and node to check
	[HideInInspector]
	public int lightningFirepower;
	[HideInInspector]
	public int lightningFirepowerMax;
	[HideInInspector]
	public int lightningFirepowerShootedThisShip;
	[HideInInspector]
	public GameObject lightningGO;
	private List<GameObject> escortToCheck = new List<GameObject>();

	// synaptic control
	[HideInInspector]
	public bool synapticControlMode = false;
	// faded material
	public Material fadedMat;

	// ARMLY LISTS
	private ArmyList armyP1;
	private ArmyList armyP2;
	[HideInInspector]
	public gameMode mode;
	[HideInInspector]
	public UIManager uiManager;
	[HideInInspector]
	public boardingUI uiBoarding;
	[HideInInspector]
	public ShipUI shipUI;
	[HideInInspector]
	public bool cardDisplayed = false;
	private textMessage textMessage;
	[HideInInspector]
	public GameObject touchTarget;
	private int groundLayer;
	private int deploymentLayer;
	private bool canAct;
	[HideInInspector]
	public bool CanAct
	{
		get{
			return canAct && turnPhase != 666 && (PhotonNetwork.offlineMode || currentPlayer.externalID == PhotonNetwork.player.ID);
		}
		set{
			canAct=value;
		}
	}
	// battles for Swarm -> brace
	[HideInInspector]
	public GameObject braceShip;

	// turn distance for side left(star-) and right(bis)
	[HideInInspector]
	public bool turnCancelable;
	[HideInInspector]
	public float turnDistance;
	[HideInInspector]
	public float turnDistanceBis;

	#region cameraStuff
	[HideInInspector]
	public Camera mainCam;
	[HideInInspector]
	public GameObject previewCam;
	private float[] zoomHeights = new float[] {20, 45, 110};
	[HideInInspector]
	public cameraZoom zoomLevel = cameraZoom.strategic;
	[HideInInspector]
	public bool cameraZooming = false;
	private bool cameraUpDown=false;
	private Quaternion previousCameraRot;
	GCLineRenderer circleOrdnance;
	public GameObject node;
	private bool cameraMoving=false;
	#endregion

	[HideInInspector]
	public int repairedDamages=0;
	[HideInInspector]
	public GameObject novaTemplate;

	public bool boardingInProgress;

	private int dice1,dice2;
	[HideInInspector]
	public GameObject shipDetailled;
	float detailTimer=0;
	float detailTimerSquadron=0;
	GameObject currentSquadronDeployed;
	public GameObject damagePrefab;

	// IA
	[HideInInspector]
	public I_ArtificialIntelligence AI_Behaviour;

	private ArmyList.faction originalP1Faction;

	// combat stats
	[HideInInspector]
	public StatsBattleData statsData;

	// example for score for player proportion
	[HideInInspector]
	public int NumberOfSix=0;

	List<int> nextPhaseExam = new List<int>( ){2, 4, 5, 6, 7, 8, 11, 14};
	public Sprite[] nextSprites = new Sprite[ 2 ];
	public Sprite[] missionIcon = new Sprite[ 2 ];

	// couleurs
	[HideInInspector]
	public Color blueColor = new Color(0f, 0.8f, 0.88f, 1f);
	[HideInInspector]
	public Color redColor = new Color(0.76f, 0.15f, 0.18f, 1f);
	[HideInInspector]
	public Color yellowColor = new Color(1f, 0.95f, 0f, 1f);
	[HideInInspector]
	public Color orangeColor = new Color(0.95f, 0.3f, 0.01f, 1f);

	private bool repairing;
	private bool missionEndStarted;

	// stats screen
	private GameObject statsScreen;
	private GameObject desctext;
	private GameObject trytext;
	private GameObject oktext;
	private GameObject percentagetext;
	private StringBuilder descFinalText;
	private StringBuilder tryFinalText;
	private StringBuilder okFinalText;
	private StringBuilder percentageFinalText;

	private bool launchingBySquadron;
	[HideInInspector]
	public bool OrdnanceColliding;
	public bool teleporting;
	private bool card_selected;
	private bool card_escadron;
	private orders testedOrder;
	private int bonusLD;
	private int bonusDice;
	[HideInInspector]
	public bool abortMove;
	[HideInInspector]
	public bool claw;
	[HideInInspector]
	public bool tentacle;

	private bool waiting = true;
	[HideInInspector]
	public bool ordnanceMovementOver = true;
	[HideInInspector]
	public bool movementOver = true;
	[HideInInspector]
	public bool TentacleAttackFinished = true;
	[HideInInspector]
	public bool ClawAttackFinished = true;
	private List<GameObject> closeWeapons = new List<GameObject>();
	private bool waitingCH = true;
	#endregion


	/*#############################
		METHODES GENERALES
	###############################*/
	// CHARGEMENT DES DEUX ARMEES
	public void Awake( )
	{
		if (PhotonNetwork.room == null) {
			PhotonNetwork.InstantiateInRoomOnly=false;
			PhotonNetwork.offlineMode=true;
			PhotonNetwork.JoinOrCreateRoom("fakeRoom",null,TypedLobby.Default);
		}		
		// instance singleton
		singleton = this;
		mainCam = Camera.main;
		previewCam=GameObject.Find("previewCam");
		mission = GameObject.Find("mission").GetComponent<gameMission>();
		uiManager = GameObject.Find("MainUI").GetComponent<UIManager> ();
		shipUI = GameObject.Find("ShipUI").GetComponent<ShipUI> ();
		nextButtonUI = uiManager.gameObject.transform.Find("Buttons").Find("NextUnit").gameObject;
		dialogueUI = GameObject.Find("DialogueUI").GetComponent<DialogueDisplay>();
		uiBoarding=GameObject.Find("BoardingUI").GetComponent<boardingUI>();
		turnLines = GameObject.Find ("turnLines");
		sunDirectionCompass = GameObject.Find ("sunDirection");
		if (GameObject.Find("EventsManager")!=null){
			eventsManager=GameObject.Find("EventsManager").GetComponent<EventsManager> ();
		}else {
			eventsManager=null;
		}
		if (GameObject.Find("ArmyListP1")!=null) {
			armyP1 = GameObject.Find("ArmyListP1").GetComponent<ArmyList>( );
		} else
			armyP1 = null;
		if (GameObject.Find("ArmyListP2")!=null) {
			armyP2 = GameObject.Find("ArmyListP2").GetComponent<ArmyList>( );
		} else
			armyP2 = null;
		if (GameObject.Find("GameMode")!=null) {
			mode = GameObject.Find ("GameMode").GetComponent<gameMode> ();
		} else {
			mode = (new GameObject()).AddComponent<gameMode>();
			mode.gameModeVar = SceneManager.GetActiveScene().name.StartsWith("examen")
				? gameMode.EGameMode.examen
				: (SceneManager.GetActiveScene().name.StartsWith("MP") 
					|| SceneManager.GetActiveScene().name.StartsWith("MB")
					|| SceneManager.GetActiveScene().name.StartsWith("MS")
					|| SceneManager.GetActiveScene().name.StartsWith("NC"))
					? gameMode.EGameMode.skirmish
					: gameMode.EGameMode.campaign;
			if (SceneManager.GetActiveScene().name.StartsWith("CH_"))
			{
				mode.gameModeVar = gameMode.EGameMode.challenge;
			}

		}
		if (GameObject.Find("BattleData")==null){
			GameObject battleSave = new GameObject();
			battleSave.AddComponent<BattleSave>();
			battleSave.name="BattleData";
			DontDestroyOnLoad(battleSave);
		}
		deployUI = GameObject.Find("deploy");
		textMessage = GameObject.Find("MessageCanvas").transform.Find ("Message").gameObject.GetComponent<textMessage> ();
		MvtMandatory = GameObject.Find ("MVT_mandatory");		
		MvtOptional = GameObject.Find ("MVT_optional");
		MvtCapsule = GameObject.Find ("MVT_capsule");
		MvtRotationLine = GameObject.Find ("MVT_rotation_line");
		MvtHelm = GameObject.Find ("MVT_helm");
		MvtRotationLineBis = GameObject.Find ("MVT_rotation_line_bis");
		MvtHelmBis = GameObject.Find ("MVT_helm_bis");
		novaTemplate = GameObject.Find("NovaTemplate");
		circleOrdnance = mainCam.gameObject.GetComponent<GCLineRenderer>();
		rangeLinesObject = GameObject.Find ("rangeLines");
		linesToTarget = GameObject.Find ("linesToTarget");
		statsData=new StatsBattleData();
	}

	/*#############################
		METHODES GENERALES
	###############################*/
	public void Start( )
	{
		if (SystemInfo.systemMemorySize <550){
			lowQuality=true;
		}
		LoadStats();
		if (nextLevelName.battleLoaded){
			initSavedBattle();
		}else{
			if ((mode.gameModeVar == gameMode.EGameMode.skirmish) || (mode.gameModeVar == gameMode.EGameMode.hotseatbattle)) {
				if (armyP1 != null )
				{
					maxTurns = armyP1.Turns;
				}
				else
					maxTurns = mission.numberOfTurns;
				mission.numberOfTurns=maxTurns;
			} else if (mode.gameModeVar == gameMode.EGameMode.networkbattle && PhotonNetwork.player.isMasterClient ){
				maxTurns = GameObject.Find("GameSettings").GetComponent<SkirmishCreation>().Turns;
				mission.numberOfTurns = maxTurns;
				gameObject.GetPhotonView().RPC(
					"syncTurnNumber",
					PhotonTargets.Others, 
					maxTurns);
			} else if (mode.gameModeVar != gameMode.EGameMode.networkbattle ) {
				maxTurns = mission.numberOfTurns;
			}
			turnPhase = 666;
			uiManager.setTurnPhase( );
			StartCoroutine(this.createArmies());			
			if (mode.gameModeVar == gameMode.EGameMode.examen ) {
				string str = SceneManager.GetActiveScene().name.Substring(7);
				this.examID = System.Convert.ToInt32(str);
			} else {
				this.examID = 0;
			}
			if (mode.gameModeVar == gameMode.EGameMode.hotseatbattle ) {
				UnlockAchievement("ACHIEVEMENT_ID_PLACEHOLDER");
			}
			nextLevelName.fromExam = false;
		}
		GameObject.Find("tempSpace").transform.localEulerAngles = new Vector3( UnityEngine.Random.Range(0f, 360f), UnityEngine.Random.Range(0f, 360f), UnityEngine.Random.Range(0f, 360f) );
		numberOfPhases = phasesNames.Count;
		offline = PhotonNetwork.offlineMode;
		groundLayer = 1 << 8;
		deploymentLayer =1 << 10;
		previewCam.SetActive (false);
		MvtMandatory.SetActive( false );
		MvtOptional.SetActive( false );
		MvtCapsule.SetActive (false);
		MvtHelm.SetActive( false );
		MvtRotationLine.SetActive( false );
		MvtHelmBis.SetActive( false );
		MvtRotationLineBis.SetActive( false );
		novaTemplate.SetActive(false);
		circleOrdnance.enabled = false;
		textMessage.gameObject.SetActive( false );
		deployUI.SetActive( false );
		dialogueUI.gameObject.SetActive(false);
		linesToTarget.SetActive( false );
		turnLines.SetActive( false );
		sunDirectionCompass.SetActive( false );
		hideRanges();
		canAct = true;

		clearWeapons();

		changeZoomLevel(cameraZoom.strategic,false);
		blastMarkers.Clear();
	}

	[PunRPC]
	private void syncTurnNumber( int turns )
	{
		maxTurns = turns;
		mission.numberOfTurns = maxTurns;
		uiManager.setTurnPhase( );
	}

	private string[] challengeMissions = new string[]
	{
		"CH_IM_1", "CH_IM_2", "CH_IM_3", "CH_IM_4" ,
		"CH_SM_1", "CH_SM_2", "CH_SM_3", "CH_SM_4" ,
		"CH_TY_1", "CH_TY_2", "CH_TY_3", "CH_TY_4" ,
		"CH_NC_1", "CH_NC_2", "CH_NC_3", "CH_NC_4" ,
		"CH_CH_1", "CH_CH_2", "CH_CH_3", "CH_CH_4"
	};
}
