using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The battle level's rules guide and ship card viewer, added to the level BattleScene builds: the codex with its
/// pages (page N is child N-1), the ship card under ShipUI with the parts battleCardUI fills, the buttons the card
/// hides while open, and the help texts (tagged "helpText") that showHelpText turns on.
/// </summary>
public static class CodexFixture
{
    public const int Pages = 82;

    public static codex Codex { get { return codex.singleton; } }
    public static battleCardUI Card { get { return GameObject.Find("ShipUI").transform.Find("ShipCard").GetComponent<battleCardUI>(); } }

    public static void Build()
    {
        GameObject book = BattleScene.Obj("CodexUI");
        for (int i = 1; i <= Pages; i++) BattleScene.Obj("CodexUI/page" + i).SetActive(false);
        book.AddComponent<codex>();

        foreach (string p in new[] { "ShipUI/Codex", "ShipUI/HelpSkull", "MainUI/Buttons/Focus", "MainUI/Buttons/FocusClose" }) BattleScene.Obj(p);
        foreach (string p in new[] { "ShipUI/Image/Sub_shot/ShootModifiers", "ShipUI/Image/Sub_Mvt/help" })
        {
            GameObject help = BattleScene.Obj(p);
            help.tag = "helpText";
            BattleScene.Obj(p + "/subObject").SetActive(false);
        }

        // the card, kept shut (its Awake runs when it is first opened, as in the level)
        GameObject card = BattleScene.Obj("ShipUI/ShipCard");
        card.SetActive(false);
        BattleScene.Obj("ShipUI/ShipCard/SideCard").GetComponent<RectTransform>().sizeDelta = new Vector2(400, 600);
        foreach (string part in new[] { "Order", "Status", "Critical" })
        {
            BattleScene.Obj("ShipUI/ShipCard/SideCard/" + part + "/Panel");
            BattleScene.Obj("ShipUI/ShipCard/SideCard/" + part + "/Text");
        }
        BattleScene.Obj("ShipUI/ShipCard/boostCards/Text", typeof(Text));
        foreach (string stat in new[] { "Class", "HP", "Leadership", "Speed", "Turn", "ToTurn", "Shield", "Armor", "Turret", "weap3number" })
            BattleScene.Obj("ShipUI/ShipCard/BaseCard/" + stat, typeof(TextMeshProUGUI));
        foreach (string stat in new[] { "Points", "Name" }) BattleScene.Obj("ShipUI/ShipCard/BaseCard/" + stat, typeof(Text));
        for (int w = 1; w <= 4; w++)
        {
            string weapon = "ShipUI/ShipCard/BaseCard/Weapon" + w + "/";
            foreach (string p in new[] { "Force/Text", "Type", "Range" }) BattleScene.Obj(weapon + p, typeof(TextMeshProUGUI));
            foreach (string p in new[] { "Icon", "Arc", "Slot" }) BattleScene.Obj(weapon + p, typeof(Image));
            foreach (string p in new[] { "NoArc", "OrdTypes" }) BattleScene.Obj(weapon + p);
        }
        foreach (string filter in new[] { "YOURS", "ENNEMY" })
        {
            BattleScene.Obj("ShipUI/ShipCard/Filters/" + filter, typeof(Image));
            BattleScene.Obj("ShipUI/ShipCard/Filters/" + filter + "/Text", typeof(Text));
        }
        foreach (string p in new[] { "Name", "Category" }) BattleScene.Obj("ShipUI/ShipCard/BaseBCard/" + p, typeof(Text));
        BattleScene.Obj("ShipUI/ShipCard/BaseBCard/Icon", typeof(Image));
        BattleScene.Obj("ShipUI/ShipCard/BaseBCard/Description", typeof(TextMeshProUGUI));
        for (int k = 0; k < 5; k++) BattleScene.Obj("ShipUI/ShipCard/bonusButtons/" + k + "/equiped/Text", typeof(Text));

        // the icon the card lists orders, damage and status with (a prefab, kept out of the level)
        GameObject icon = BattleScene.Obj("ordnanceIcon", typeof(Image));
        icon.SetActive(false);
        BattleScene.Add<battleCardUI>("ShipUI/ShipCard", c =>
        {
            c.prefabOrdnanceIcon = icon;
            c.spritesOrdnance = Sprites(6);
            c.spritesArcOfFire = Sprites(4);
            c.spritesSlot = Sprites(3);
            c.spritesStatus = Sprites(5);
            c.spritesWeap = Sprites(16);
            c.spritesBoost = Sprites(5);
        });
    }

    static Sprite[] Sprites(int n) { return Enumerable.Range(0, n).Select(i => new Sprite()).ToArray(); }

    /// <summary>The page the codex shows (0 when none).</summary>
    public static int ShownPage()
    {
        Transform book = Codex.transform;
        for (int i = 0; i < book.childCount; i++)
            if (book.GetChild(i).gameObject.activeSelf) return i + 1;
        return 0;
    }

    public static string CardText(string path)
    {
        Transform t = Card.transform.Find(path);
        return t.GetComponent<Text>() != null ? t.GetComponent<Text>().text : t.GetComponent<TextMeshProUGUI>().text;
    }
}
