using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

using UnityEngine;

//variables qu'il faut sauvegarder :
// - les parametres de bataille
// - les joueurs
// - les navires + les OrderPass
// - les navires reserve
// - les ordonances déjà tiré et non passé d'éffet

public class BattleSave : MonoBehaviour
{
    public static BattleSave BattleData;
    public ContainedBattleData savedBattleData;
    public StatsBattleData savedBattleStats;

    public void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
        BattleData = this;

        // Both containers start empty so Save works before any Load; Load replaces them wholesale.
        savedBattleData = new ContainedBattleData();
        savedBattleStats = new StatsBattleData();
    }

    /// <summary>
    /// Each mode, and each campaign map 1 to 3, has its own pair of files: battle state and
    /// statistics.
    /// </summary>
    public void Save(gameMode.EGameMode mode, int campaignMap){
        string fileSaveName = string.Empty;
        string fileSaveStatsName = string.Empty;
        switch(mode){
            case gameMode.EGameMode.campaign :
                switch(campaignMap){
                    case 1 :
                        fileSaveName = "/bfglbatcampaign.dat";
                        fileSaveStatsName = "/bfglbatcampaignstats.dat";
                    break;
                    case 2 :
                        fileSaveName = "/bfglbatflesh.dat";
                        fileSaveStatsName = "/bfglbatfleshstats.dat";
                    break;
                    case 3 :
                        fileSaveName = "/bfglbatnecron.dat";
                        fileSaveStatsName = "/bfglbatnecronstats.dat";
                    break;
                }
            break;
            case gameMode.EGameMode.challenge :
                fileSaveName = "/bfglbatchallenge.dat";
                fileSaveStatsName = "/bfglbatchallengestats.dat";
            break;
            case gameMode.EGameMode.hotseatbattle :
                fileSaveName = "/bfglbathotseat.dat";
                fileSaveStatsName = "/bfglbathotseatstats.dat";
            break;
            case gameMode.EGameMode.skirmish :
                fileSaveName = "/bfglbatskirmish.dat";
                fileSaveStatsName = "/bfglbatskirmishstats.dat";
            break;
        }
        // FileMode.OpenOrCreate does not truncate, so a shorter payload leaves old bytes past its
        // end; the reader stops at the end of the object graph, so these are not read back.
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Open(Application.persistentDataPath + fileSaveName, FileMode.OpenOrCreate);
        bf.Serialize(file, savedBattleData);
        file.Close();
        
        // The statistics go to a separate file, so a battle file can exist without its statistics
        // file; Load copes with that case.
        file = File.Open(Application.persistentDataPath + fileSaveStatsName, FileMode.OpenOrCreate);
        bf.Serialize(file, savedBattleStats);
        file.Close();
    }

    /// <summary>
    /// Returns true only when the battle file exists. Statistics are always reset or replaced, even
    /// when false is returned, so stale numbers never carry over.
    /// </summary>
    public bool Load(gameMode.EGameMode mode, int campaignMap){
        string fileSaveName = string.Empty;
        string fileSaveStatsName = string.Empty;
        switch(mode){
            case gameMode.EGameMode.campaign :
                switch(campaignMap){
                    case 1 :
                        fileSaveName = "/bfglbatcampaign.dat";
                        fileSaveStatsName = "/bfglbatcampaignstats.dat";
                    break;
                    case 2 :
                        fileSaveName = "/bfglbatflesh.dat";
                        fileSaveStatsName = "/bfglbatfleshstats.dat";
                    break;
                    case 3 :
                        fileSaveName = "/bfglbatnecron.dat";
                        fileSaveStatsName = "/bfglbatnecronstats.dat";
                    break;
                }
            break;
            case gameMode.EGameMode.challenge :
                fileSaveName = "/bfglbatchallenge.dat";
                fileSaveStatsName = "/bfglbatchallengestats.dat";
            break;
            case gameMode.EGameMode.hotseatbattle :
                fileSaveName = "/bfglbathotseat.dat";
                fileSaveStatsName = "/bfglbathotseatstats.dat";
            break;
            case gameMode.EGameMode.skirmish :
                fileSaveName = "/bfglbatskirmish.dat";
                fileSaveStatsName = "/bfglbatskirmishstats.dat";
            break;
        }
        if(File.Exists(Application.persistentDataPath + fileSaveName))
        {
            BinaryFormatter bf = new BinaryFormatter();
            // The binder restricts which types the file may name; any other type throws
            // SerializationException during Deserialize, and that is not caught here.
            bf.Binder = new BattleSaveBinder();
            FileStream file = File.Open(Application.persistentDataPath + fileSaveName, FileMode.Open);
            savedBattleData = ((ContainedBattleData)(bf.Deserialize(file)));
            file.Close();
            
            // A missing statistics file gives fresh zeroed statistics and is not a failure.
            if(File.Exists(Application.persistentDataPath + fileSaveStatsName))
            {
                bf = new BinaryFormatter();
                bf.Binder = new BattleSaveBinder();
                file = File.Open(Application.persistentDataPath + fileSaveStatsName, FileMode.Open);
                savedBattleStats = ((StatsBattleData)(bf.Deserialize(file)));
                file.Close();
            }
            else
            {
                savedBattleStats = new StatsBattleData();
            }
            return true;
        }
        savedBattleStats = new StatsBattleData();
        return false;
    }
    /// <summary>
    /// Deletes both files for the mode; missing files are skipped, so calling it twice is harmless.
    /// </summary>
    public void Clear(gameMode.EGameMode mode, int campaignMap){
        string fileSaveName = string.Empty;
        string fileSaveStatsName = string.Empty;
        switch(mode){
            case gameMode.EGameMode.campaign :
                switch(campaignMap){
                    case 1 :
                        fileSaveName = "/bfglbatcampaign.dat";
                        fileSaveStatsName = "/bfglbatcampaignstats.dat";
                    break;
                    case 2 :
                        fileSaveName = "/bfglbatflesh.dat";
                        fileSaveStatsName = "/bfglbatfleshstats.dat";
                    break;
                    case 3 :
                        fileSaveName = "/bfglbatnecron.dat";
                        fileSaveStatsName = "/bfglbatnecronstats.dat";
                    break;
                }
            break;
            case gameMode.EGameMode.challenge :
                fileSaveName = "/bfglbatchallenge.dat";
                fileSaveStatsName = "/bfglbatchallengestats.dat";
            break;
            case gameMode.EGameMode.hotseatbattle :
                fileSaveName = "/bfglbathotseat.dat";
                fileSaveStatsName = "/bfglbathotseatstats.dat";
            break;
            case gameMode.EGameMode.skirmish :
                fileSaveName = "/bfglbatskirmish.dat";
                fileSaveStatsName = "/bfglbatskirmishstats.dat";
            break;
        }
        if(File.Exists(Application.persistentDataPath + fileSaveName))
        {
            File.Delete(Application.persistentDataPath + fileSaveName);
        }
        if(File.Exists(Application.persistentDataPath + fileSaveStatsName))
        {
            File.Delete(Application.persistentDataPath + fileSaveStatsName);
        }
    }
}

// N'autorise que les types de la sauvegarde lors du chargement
sealed class BattleSaveBinder : SerializationBinder
{
    /// <summary>
    /// Resolves the type that the stream names and accepts it only if IsAllowed agrees; an unknown
    /// assembly or type gives null and is rejected too.
    /// </summary>
    public override Type BindToType(string assemblyName, string typeName)
    {
        Type type = Type.GetType(typeName + ", " + assemblyName);
        if (type == null || !IsAllowed(type))
        {
            throw new SerializationException("Unexpected type in save file: " + typeName);
        }
        return type;
    }

    static bool IsAllowed(Type type)
    {
        // Arrays are accepted when their element type is, so int[] and float[] pass through the
        // primitive rule.
        if (type.IsArray)
        {
            return IsAllowed(type.GetElementType());
        }
        if (type.IsGenericType)
        {
            // List<> is the only generic accepted, and each type argument is checked recursively,
            // e.g. List<ShipData> or List<bool>.
            if (type.GetGenericTypeDefinition() != typeof(List<>))
            {
                return false;
            }
            foreach (Type argument in type.GetGenericArguments())
            {
                if (!IsAllowed(argument))
                {
                    return false;
                }
            }
            return true;
        }
        // The nested structs of ContainedBattleData pass through the DeclaringType rule; any new
        // saved field type must be added here or loading throws.
        return type.IsPrimitive
            || type == typeof(string)
            || type == typeof(ContainedBattleData)
            || type.DeclaringType == typeof(ContainedBattleData)
            || type == typeof(StatsBattleData)
            || type == typeof(StatsBattleData.StatsData);
    }
}

/// <summary>
/// Plain fields only; positions, rotations and colours are kept as float[] rather than Unity types,
/// which keeps every field within the types BattleSaveBinder accepts.
/// </summary>
[Serializable]
public class ContainedBattleData
{
    public string sceneName;
    
    public int solarDirection; // Direction de l'arrivé de la lumière du soleil [0;6]

    public int maxTurns;            // Nombre de tours maximums
    public int turn;                // Tour actif
    public int turnPhase;           // Phase de tour actif
    public int currentPlayerID;     // Index du joueur actif
    public int originalTurnPlayerID;// Index du joueur ayant commencé la partie. En cas de sauvegarde/reprise, c'est utile pour donner au joueur la carte de missin secrete correspondate s'il joue player1 ou 2
    public int originalP1;          // Fonctionne comme l'index du joueur, utilisé en multijoueur pour se rappeler de quelle équipe on est
    public int originalP2;

    public int originalP1Faction;
    public int[] battleCase;
    public int[] initialArmyValue;

    public List<PlayerData> players = new List<PlayerData>();           // liste des données sur les joueurs
    public List<ShipData> ships = new List<ShipData>();               // liste des données sur les navires
    public List<OrdnanceWaveData> ordnanceWaves = new List<OrdnanceWaveData>();// (OrderPass) liste des données sur les paquets d'ordonance vivant (représenté par l'orderpass du navire généralement)
    public List<DecorumData> decorums = new List<DecorumData>();          // liste des données sur les pédestales
    public List<MissionObjData> missionObjs = new List<MissionObjData>();
    public List<BoardingData> boardings = new List<BoardingData>();
    public List<ReinforcementData> reinforcements = new List<ReinforcementData>();
    public List<CutsceneData> cutscenes = new List<CutsceneData>();
    public ContainedBattleData(){
    }

    [Serializable]
    public struct PlayerData
    {
        public string prettyName;       // nom du joueur
        public bool human;              // est-ce que c'est un joueur ou une IA
        public float[] color;// couleur du joueur (la game devrait envoyer le correspondant d'une couleur déjà définit pour éviter le bug de 2 couleurs raaapprochées)
        public bool secondus;           // est-ce que le joueur est le secondus

        public int playerNumberOfShips; // nombre max de navires utilisable par le joueur
        public int score;               // pv perdu par la flotte

        public int successfulObjectives;

        public int orderReroll;
        public bool ordnancePhaseDone;  // phase ordonance finit?
        public bool repairPhaseDone;    // phase repair finit?
    }

    [Serializable]
    public struct ShipData
    {
        public string resourceName;// nom de bases du navire
        public float[] position;// position où est le navire
        public float[] rotation;// rotation du navire
        public int shipID;              // Index du navire sur le terrain          + Besoin avec ownerID pour différentier deux navires identiques
        public int ownerID;             // Index du player qui controles le navire    (sert à recup les infos de joueurs)

        public int baseLD;              //valeur de détection de base du navire

        public bool startDown;          // le navire est remis DOWN au début de la partie (NOT original)

        public bool existForPlayer1;    //pour les missions en jeu sur campagne
        public bool reinforcement;
        public int currentOrder;        // OrdreType récupéré entier entre 0 et 4  (none, manoeuvre, all stop, brace for impact, burn retro)

        public bool removeBraced;       // enleve la brace
        public int currentHP;           // PV du navire
        public string shipName;         // nom/pretty name du navire

        public bool hasToReload;        // besoin de recharger                    (suite a un torp launche ou un launch)
        public bool torpReload;         // si c'est un torpreload special
        public bool craftReload;        // besoin de recharger
        public int[] criticalDamages;   // tableau des crit reçu par le navire

        public int[] boostCards;        // (sauvegarde d'un deck certainement) tableau de l'ID des cartes de boosts choisie par le joueur (-1 si > et -2 si <)

        public int squadron;// squadronID du navire pour l'affichage et la selection (pas implémenter à l'ia)
        
        public int numberOfShipsKilled; // nombre de marqueurs de morts sur un navire up to 3

        public int category;            // categorie du navire
        public float movedThisTurn;

        public int turretShooted;//nombre de tourelles tiré
        public bool instinctiveBehaviourBypassed;
        public List<int> ordnanceEncountered;//bool sur le fait d'avoir deja rencontré l'inc
    }

    [Serializable]
    public struct OrdnanceData
    {
        public string resourceName;     //nom de l'ordonance
        public bool resilient;          // l'ordonance est-elle soutenable
        public bool bombersBoosted;     // les bombardiers ont-ils priorité sur les cibles ennemis
        public bool saved;              // l'ordonance est-elle sauvé du jeu
    }

    [Serializable]
    public struct OrdnanceWaveData  // structure de données pour les groupes d'ordonances
    {
        public float[] position;// position d'un groupe d'ordonance (attention : la view du prefab row/group est synced sur la position du launcher)
        public float[] rotation;
        public int waveID;              // index correspondant du paquet
        public int ownerID;             // Index du player qui a tiré

        public bool torpedoeWave;        // torpilles ou autres
        public int speed;               // vitesse des ordonances
        public bool canTurn;            // les projectiles peuvent tourner (assault ?)
        public bool hasTurned;          // les projectiles peuvent pas tourner

        public bool existForPlayer1;
        public bool reinforcement;

        public List<OrdnanceData> ordnances;    //liste des ordonances associés au paquet
    }

    [Serializable]
    public struct DecorumData       // structure de données pour les pédestales
    {
        public string resourceName;// le resourceName du decorum
        public float[] position;
        public float[] rotation;
    }

    [Serializable]
    public struct MissionObjData
    {
        public int playerID;                   // Le joueur qui possède l'objectif
        public bool successful;                // La mission est-elle réussi

        public int targetCount;                // Le nombre de cible pour la mission
        public List<int> targets;    // La liste des ID des cibles
        public bool targettingOrdnance;        // La mission requiert de détruire des jetons d'ordonances
    }

    [Serializable]
    public struct BoardingData
    {
        public int ship1;
        public int ship2;
    }

    [Serializable]
    public struct ReinforcementData
    {
        public List<int> shipsRenforts;
        public bool ordnance;
    }

    [Serializable]
    public struct CutsceneData
    {
        public string name;
        public List<bool> ordnance;
        public List<int> mapIndex;
    }
}
[Serializable]
public class StatsBattleData{
    public StatsData[] playersData;
    public StatsBattleData(){
        playersData = new StatsData[2];
        playersData[0] = new StatsData();
        playersData[1] = new StatsData();
    }
    [Serializable]
    public class StatsData{
        /// <summary>
        /// Four slots, indexed by the needed result minus 3, for needed results 4 to 6; slot 0 is
        /// never written by Dice.
        /// </summary>
        public int[] diceSuccesses;
        public int[] diceThrown;
        public int numberOfOrdersPassed;
        public int numberOfOrders;
        public int numberOfShipDestroyed;
        public int numberOfTorpedoesLaunched;
        public int numberOfTorpedoesTouched;
        public StatsData(){
            diceSuccesses = new int[4];
            diceThrown = new int[4];
            numberOfOrders = 0;
            numberOfOrdersPassed = 0;
            numberOfShipDestroyed = 0;
            numberOfTorpedoesLaunched = 0;
            numberOfTorpedoesTouched = 0;
        }
    }
}
