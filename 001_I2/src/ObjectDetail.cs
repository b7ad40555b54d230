/*
 * Shows the detail panel for a tapped map mission, lets the player switch between a main and a
 * secondary mission, and launches the selected one. displayDetail fills the two mission slots,
 * shows a tab for each filled slot and calls filterMain or filterSec. Those filters set target and
 * call displayMission, which builds the localized briefing and the giver's portrait. launchAssault
 * then reads target, clears both armies and either starts the battle directly or builds armies
 * from the mission's points, before hiding the panel.
 */
using UnityEngine;
using System.Text;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using I2.Loc;

public class ObjectDetail : MonoBehaviour
{
    /// <summary>
    /// The object launchAssault acts on; displayDetail sets it first, then filterMain or filterSec
    /// replaces it with the chosen slot.
    /// </summary>
    private GameObject target;                          //Objet planet ou mission ciblé

    private GameObject mainMission;                     //Objet mission principal 

    private GameObject secMission;                      //Objet mission secondaire

    private Color blue = new Color(.320f, .920f, .950f);    //Couleur mission secondaire

    private Color orange = new Color(.990f, .660f, .320f);  //Couleur mission principale

    //Cache le panneau d'object
    public void hideDetail()
    {
        gameObject.SetActive(false);
    }
    
    //Permet d'afficher le panneau d'informations d'objet sur la map
    public void displayDetail(GameObject mapObject)
    {
        target = mapObject;

        // Both slots are reset so missions from an earlier display don't linger; tab visibility
        // and the filter choice depend on them being null when absent.
        mainMission = null;
        
        secMission = null;
        
        //On check si on compte aditionner les informations de missions selon la map et le type
        //des missions déjà affichées
        if(MapManager.singleton.CurrentMap != 3)
        {
            // Assumes the tapped object has a Mission; x picks the manager's child and y that
            // child's child.
            Vector2 pos = mapObject.GetComponent<Mission>().mapPosition;

            GameObject unit = MapManager.singleton.gameObject.transform.GetChild((int)pos.x).GetChild((int)pos.y).gameObject;

            // Every collider within 2 units is checked, so if several missions of one kind are in
            // range, the last one returned fills that slot.
            Collider[] aggregatePlanet = Physics.OverlapSphere(unit.transform.position, 2);

            foreach (Collider planetc in aggregatePlanet)
            {
                if (planetc.gameObject.GetComponent<Mission>() == null)
                    continue;
                if (planetc.gameObject.GetComponent<Mission>().mainMission)//We found main mission
                {
                    mainMission = planetc.gameObject;
                }
                else
                {
                    secMission = planetc.gameObject;
                }
                
            }
        }
        //On ajoute les missions sur la bonne planete pour la map de tytanic
        else
        {
            // On map 3 the tapped mission always fills the main slot, whatever its flag, so only
            // the main tab is shown.
            if(mapObject.GetComponent<Mission>().mainMission)//We found main mission
            {
                mainMission = mapObject;
            }
            else
            {
                mainMission = mapObject;
            }
        }

        gameObject.SetActive(true);
        gameObject.transform.Find("main").gameObject.SetActive(mainMission != null);
        gameObject.transform.Find("secondary").gameObject.SetActive(secMission != null);

        // Main wins when both slots are filled; if neither is, filterSec returns at once and the
        // briefing is left unchanged.
        if (mainMission != null) filterMain();
        else filterSec();

    }

    //Permet d'afficher le briefing d'une mission présente sur la map.
    private void displayMission(GameObject missionObj)
    {
        Mission mission = missionObj.GetComponent<Mission>();
        StringBuilder s = new StringBuilder();

        //Titre de la mission 
        gameObject.transform.Find("Briefing").Find("name").gameObject.GetComponent<Text>().text = ScriptLocalization.Get("missionName/" + mission.missionID);

        gameObject.transform.Find("Briefing").Find("Scroll View").Find("Viewport").Find("brief").gameObject.GetComponent<TextMeshProUGUI>().fontSize = fontSize.getFontSize(true);

        //Informations de mission 
        s.AppendLine(ScriptLocalization.Get("missionBriefing/" + mission.missionID));
        s.AppendLine();
        s.Append("<#00B3E7FF>+"); s.Append(ScriptLocalization.Get("mapUI/Objective")); s.Append(" 1: </color>"); s.AppendLine(ScriptLocalization.Get("missionObj1/" + mission.missionID));
        // MP_21 shows only the first objective and no rewards.
        if (mission.missionID != "MP_21")
        {
            s.Append("<#00B3E7FF>+"); s.Append(ScriptLocalization.Get("mapUI/Objective")); s.Append(" 2: </color>"); s.AppendLine(ScriptLocalization.Get("missionObj2/" + mission.missionID));
            s.AppendLine();
            // Rewards are listed only when both are set.
            if (mission.reward1 && mission.bonusReward)
            {
                s.Append("<#E9DC56FF>+"); s.Append(ScriptLocalization.Get("mapUI/MainReward")); s.Append(":</color> ");
                // A ShipCard reward shows its cardID followed by the localized class of its first
                // linked prefab's ShipProfile; any other reward is read as a BoostCard and shows
                // its localized card name.
                s.AppendLine(mission.reward1.GetComponent<ShipCard>() != null ? mission.reward1.GetComponent<ShipCard>().cardID + " " + ScriptLocalization.Get("classes/" + mission.reward1.GetComponent<ShipCard>().prefabLinks[0].GetComponent<ShipProfile>().prettyCategory.ToString()) : ScriptLocalization.Get("cardName/" + mission.reward1.GetComponent<BoostCard>().cardID));
                s.Append("<#E9DC56FF>+"); s.Append(ScriptLocalization.Get("mapUI/BonusReward")); s.Append(":</color> ");
                s.AppendLine(mission.bonusReward.GetComponent<ShipCard>() != null ? mission.bonusReward.GetComponent<ShipCard>().cardID + " " + ScriptLocalization.Get("classes/" + mission.bonusReward.GetComponent<ShipCard>().prefabLinks[0].GetComponent<ShipProfile>().prettyCategory.ToString()) : ScriptLocalization.Get("cardName/" + mission.bonusReward.GetComponent<BoostCard>().cardID));
            }
        }

        gameObject.transform.Find("Briefing").Find("Scroll View").Find("Viewport").Find("brief").gameObject.GetComponent<TextMeshProUGUI>().text = s.ToString();

        //On affiche le portrait du personnage donnant la mission
        if(mission.giver == Dialogue.ICharacters.noOne)
        {
            gameObject.transform.Find("portraitLeft").gameObject.SetActive(false);
        }
        else
        {
            gameObject.transform.Find("portraitLeft").gameObject.SetActive(true);
            gameObject.transform.Find("portraitLeft").Find("Text").gameObject.GetComponent<Text>().text = mission.giver.ToString();
            gameObject.transform.Find("portraitLeft").Find("Image").gameObject.GetComponent<Image>().sprite = MapManager.singleton.dialogueUI.getDialogueSprite(mission.giver);
        }
        
    }

    //Permet de setup l'armée et de lancer la bataille
    public void launchAssault()
    {
        // Only targets with a Mission launch; anything else does nothing.
        if(target.GetComponent<Mission>() != null)
        {
            assaultOnMission();
        }

    }

    //Assault mission
    private void assaultOnMission()
    {
        MapManager.singleton.levelToLoad = target.GetComponent<Mission>().missionID;

        //Si la mission est une mission principale (sauf la mission 21 où le joueur est juste a l'hopital) ou une mission MB
        if ((target.GetComponent<Mission>().mainMission && target.GetComponent<Mission>().missionID != "MP_21") || target.GetComponent<Mission>().missionID.StartsWith("MB"))
        {
            // Both armies are cleared in either branch before new ones are set up.
            MapManager.singleton.armyP1.clearArmy();
            MapManager.singleton.armyP2.clearArmy();
            MapManager.singleton.setArmyAndLaunchBattle();
        }
        else
        {
            MapManager.singleton.armyP1.clearArmy();
            MapManager.singleton.armyP2.clearArmy();
            // The mission's two point budgets are passed to armyCreator; the second one is the
            // budget its own comment ties to mb5.
            MapManager.singleton.armyCreator(target.GetComponent<Mission>().pointsAvailable, target.GetComponent<Mission>().pointsAvailableTyty);
            
        }
        // The panel is closed once the launch call returns.
        hideDetail();
    }

    //Filtre les actions entre main mission et secondary mission
    public void filterMain()
    {
        // A tab pressed while its slot is empty changes nothing.
        if (mainMission == null) return;
        gameObject.transform.Find("main").Find("bg").gameObject.SetActive(true);
        gameObject.transform.Find("main").Find("Text").gameObject.GetComponent<Text>().color = Color.white;
        gameObject.transform.Find("secondary").Find("bg").gameObject.SetActive(false);
        gameObject.transform.Find("secondary").Find("Text").gameObject.GetComponent<Text>().color = blue;
        // Switching tabs also retargets what launchAssault will launch.
        target = mainMission;
        displayMission(target);
    }
    
    public void filterSec()
    {
        if (secMission == null) return;
        gameObject.transform.Find("main").Find("bg").gameObject.SetActive(false);
        gameObject.transform.Find("main").Find("Text").gameObject.GetComponent<Text>().color = orange;
        gameObject.transform.Find("secondary").Find("bg").gameObject.SetActive(true);
        gameObject.transform.Find("secondary").Find("Text").gameObject.GetComponent<Text>().color = Color.white;
        target = secMission;
        displayMission(target);
    }
}
