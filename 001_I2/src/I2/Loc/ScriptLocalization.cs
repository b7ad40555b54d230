/*
 * Provides static shortcuts for reading translated text from code. The four Get overloads all
 * forward to the manager's term lookup and differ only in the right-to-left and number options
 * they pass. The nested UI class exposes one read-only property per term, and nothing is cached:
 * every read performs a fresh lookup through the one-argument Get.
 */
using UnityEngine;

namespace I2.Loc
{
    /// <summary>
    /// ScriptLocalization is a sample to allow easily localization in Scripts only
    /// If using text in Inspector, there is no need for this script, since the inpector already uses the terms
    /// But it can still be used to replace strings in properties for custom components (which still have to register for Get/SetTerm)
    /// </summary>
    public static class ScriptLocalization
    {
        #region Main Function
        /// <summary>
        /// Full form: the caller chooses whether the right-to-left fix is applied, the maximum line
        /// length passed for it, and whether numbers are ignored; all arguments go through
        /// unchanged.
        /// </summary>
        public static string Get(string Term, bool FixForRTL, int maxLineLengthForRTL, bool ignoreNumbers)
        {
            return LocalizationManager.GetTermTranslation(Term, FixForRTL, maxLineLengthForRTL, ignoreNumbers);
        }

        /// <summary>
        /// The RTL fix follows the current language: it is applied only while the manager reports
        /// right-to-left, with line length 0 and numbers not ignored.
        /// </summary>
        public static string Get(string Term)
        {
            return LocalizationManager.GetTermTranslation(Term, LocalizationManager.IsRight2Left, 0, false);
        }
        /// <summary>
        /// Like the one-argument form, but the caller decides the fix instead of the current
        /// language; line length stays 0 and numbers are not ignored.
        /// </summary>
        public static string Get(string Term, bool FixForRTL)
        {
            return LocalizationManager.GetTermTranslation(Term, FixForRTL, 0, false);
        }
        /// <summary>
        /// Adds an explicit line length for the fix; numbers are still not ignored.
        /// </summary>
        public static string Get(string Term, bool FixForRTL, int maxLineLengthForRTL)
        {
            return LocalizationManager.GetTermTranslation(Term, FixForRTL, maxLineLengthForRTL, false);
        }
        #endregion
        /// <summary>
        /// Each property returns Get with "UI/" followed by its own name, written as a string
        /// literal, so the key's spelling and case match the property name. Adding a term means
        /// adding a property with the same pattern. Nothing checks at compile time that the key
        /// exists in the source.
        /// </summary>
        public static class UI
        {
            /// <summary>
            /// Every getter reads the current language at call time, so text stored in a field
            /// stays in the old language after a switch; read the property again after the
            /// manager's localize event.
            /// </summary>
            public static string actionPointShort { get { return ScriptLocalization.Get("UI/actionPointShort");} }
            public static string addCard { get { return ScriptLocalization.Get("UI/addCard");} }
            /// <summary>
            /// Because these getters use the one-argument Get, UI text receives the right-to-left
            /// fix whenever the current language is right-to-left, with line length 0.
            /// </summary>
            public static string allIsLost { get { return ScriptLocalization.Get("UI/allIsLost");} }
            public static string and { get { return ScriptLocalization.Get("UI/and");} }
            public static string armageddonBrace { get { return ScriptLocalization.Get("UI/armageddonBrace");} }
            public static string assaults { get { return ScriptLocalization.Get("UI/assaults");} }
            public static string autoHit { get { return ScriptLocalization.Get("UI/autoHit");} }
            public static string back { get { return ScriptLocalization.Get("UI/back");} }
            /// <summary>
            /// Case is part of each literal: Boarding and Deployment start with a capital while
            /// boardingBetween and deploymentNotCorrect do not, so a new property copied from this
            /// pattern must keep the exact case of its term.
            /// </summary>
            public static string Boarding { get { return ScriptLocalization.Get("UI/Boarding");} }
            public static string boardingBetween { get { return ScriptLocalization.Get("UI/boardingBetween");} }
            public static string bombers { get { return ScriptLocalization.Get("UI/bombers");} }
            public static string bonus { get { return ScriptLocalization.Get("UI/bonus");} }
            public static string chooseDeployment { get { return ScriptLocalization.Get("UI/chooseDeployment");} }
            public static string clawsBrace { get { return ScriptLocalization.Get("UI/clawsBrace");} }
            public static string commandReroll { get { return ScriptLocalization.Get("UI/commandReroll");} }
            public static string criticalRepair { get { return ScriptLocalization.Get("UI/criticalRepair");} }
            public static string Deployment { get { return ScriptLocalization.Get("UI/Deployment");} }
            public static string deploymentNotCorrect { get { return ScriptLocalization.Get("UI/deploymentNotCorrect");} }
            public static string dice { get { return ScriptLocalization.Get("UI/dice");} }
            public static string dices { get { return ScriptLocalization.Get("UI/dices");} }
            public static string difficulty { get { return ScriptLocalization.Get("UI/difficulty");} }
            public static string disengage { get { return ScriptLocalization.Get("UI/disengage");} }
            public static string drawBattle { get { return ScriptLocalization.Get("UI/drawBattle");} }
            public static string endAction { get { return ScriptLocalization.Get("UI/endAction");} }
            public static string endPhase { get { return ScriptLocalization.Get("UI/endPhase");} }
            public static string fightAuto { get { return ScriptLocalization.Get("UI/fightAuto");} }
            public static string fightFleet { get { return ScriptLocalization.Get("UI/fightFleet");} }
            public static string fightManual { get { return ScriptLocalization.Get("UI/fightManual");} }
            public static string firstSecond { get { return ScriptLocalization.Get("UI/firstSecond");} }
            public static string fleetValue { get { return ScriptLocalization.Get("UI/fleetValue");} }
            public static string instinctAllAhead { get { return ScriptLocalization.Get("UI/instinctAllAhead");} }
            public static string instinctBoard { get { return ScriptLocalization.Get("UI/instinctBoard");} }
            public static string instinctLockOn { get { return ScriptLocalization.Get("UI/instinctLockOn");} }
            public static string instinctNewHeading { get { return ScriptLocalization.Get("UI/instinctNewHeading");} }
            public static string instinctReload { get { return ScriptLocalization.Get("UI/instinctReload");} }
            public static string instinctRetros { get { return ScriptLocalization.Get("UI/instinctRetros");} }
            public static string instinctWander { get { return ScriptLocalization.Get("UI/instinctWander");} }
            public static string loading { get { return ScriptLocalization.Get("UI/loading");} }
            public static string mineInc { get { return ScriptLocalization.Get("UI/mineInc");} }
            public static string missionLaunch { get { return ScriptLocalization.Get("UI/missionLaunch");} }
            public static string missionMain { get { return ScriptLocalization.Get("UI/missionMain");} }
            public static string missionSecondaire { get { return ScriptLocalization.Get("UI/missionSecondaire");} }
            public static string move { get { return ScriptLocalization.Get("UI/move");} }
            public static string Movement { get { return ScriptLocalization.Get("UI/Movement");} }
            public static string movementNotEnough { get { return ScriptLocalization.Get("UI/movementNotEnough");} }
            public static string noOrder { get { return ScriptLocalization.Get("UI/noOrder");} }
            public static string novaBrace { get { return ScriptLocalization.Get("UI/novaBrace");} }
            public static string novaScatters { get { return ScriptLocalization.Get("UI/novaScatters");} }
            /// <summary>
            /// One and Two are term keys like the rest; the returned text comes from the term, not
            /// from any number.
            /// </summary>
            public static string One { get { return ScriptLocalization.Get("UI/One");} }
            public static string Ordnance { get { return ScriptLocalization.Get("UI/Ordnance");} }
            public static string outOfSight { get { return ScriptLocalization.Get("UI/outOfSight");} }
            public static string planet { get { return ScriptLocalization.Get("UI/planet");} }
            public static string Player { get { return ScriptLocalization.Get("UI/Player");} }
            public static string ramBrace { get { return ScriptLocalization.Get("UI/ramBrace");} }
            public static string rammedBrace { get { return ScriptLocalization.Get("UI/rammedBrace");} }
            public static string rammingFailed { get { return ScriptLocalization.Get("UI/rammingFailed");} }
            public static string Repair { get { return ScriptLocalization.Get("UI/Repair");} }
            public static string resolution { get { return ScriptLocalization.Get("UI/resolution");} }
            public static string review { get { return ScriptLocalization.Get("UI/review");} }
            public static string reward { get { return ScriptLocalization.Get("UI/reward");} }
            public static string rewarded { get { return ScriptLocalization.Get("UI/rewarded");} }
            public static string shoot { get { return ScriptLocalization.Get("UI/shoot");} }
            public static string shootAny { get { return ScriptLocalization.Get("UI/shootAny");} }
            public static string shootAt { get { return ScriptLocalization.Get("UI/shootAt");} }
            public static string Shooting { get { return ScriptLocalization.Get("UI/Shooting");} }
            public static string shootNearest { get { return ScriptLocalization.Get("UI/shootNearest");} }
            /// <summary>
            /// The all-capitals key UI/SQUADRON is separate from the squadron keys that follow it.
            /// </summary>
            public static string SQUADRON { get { return ScriptLocalization.Get("UI/SQUADRON");} }
            public static string squadronGrouped { get { return ScriptLocalization.Get("UI/squadronGrouped");} }
            public static string squadronShootGroup { get { return ScriptLocalization.Get("UI/squadronShootGroup");} }
            public static string squadronShootSolo { get { return ScriptLocalization.Get("UI/squadronShootSolo");} }
            public static string squadronUngrouped { get { return ScriptLocalization.Get("UI/squadronUngrouped");} }
            public static string starpulseBrace { get { return ScriptLocalization.Get("UI/starpulseBrace");} }
            public static string tap { get { return ScriptLocalization.Get("UI/tap");} }
            public static string Teleport { get { return ScriptLocalization.Get("UI/Teleport");} }
            public static string teleportBrace { get { return ScriptLocalization.Get("UI/teleportBrace");} }
            public static string tentacleBrace { get { return ScriptLocalization.Get("UI/tentacleBrace");} }
            public static string torpedoesInc { get { return ScriptLocalization.Get("UI/torpedoesInc");} }
            public static string tryRamming { get { return ScriptLocalization.Get("UI/tryRamming");} }
            public static string Turn { get { return ScriptLocalization.Get("UI/Turn");} }
            public static string turretShoot { get { return ScriptLocalization.Get("UI/turretShoot");} }
            public static string Two { get { return ScriptLocalization.Get("UI/Two");} }
            public static string tyranidFleet { get { return ScriptLocalization.Get("UI/tyranidFleet");} }
            public static string victoryPoints { get { return ScriptLocalization.Get("UI/victoryPoints");} }
            public static string warningMovement { get { return ScriptLocalization.Get("UI/warningMovement");} }
            public static string warningNovaClosest { get { return ScriptLocalization.Get("UI/warningNovaClosest");} }
            public static string warningShooting { get { return ScriptLocalization.Get("UI/warningShooting");} }
            public static string warningSquadronMove { get { return ScriptLocalization.Get("UI/warningSquadronMove");} }
            public static string waveInc { get { return ScriptLocalization.Get("UI/waveInc");} }
            /// <summary>
            /// A term missing from the source yields whatever the manager's lookup returns for an
            /// unknown key; this class adds no fallback of its own.
            /// </summary>
            public static string wonBattle { get { return ScriptLocalization.Get("UI/wonBattle");} }
        };

    }
}
