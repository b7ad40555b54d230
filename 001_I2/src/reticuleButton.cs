/*
 * Turns a tap on a marker into a game action on its linked object, picked from GameManager's turn
 * phase and mode. The first matching branch runs and nothing else happens; if no branch matches,
 * or linkedObject or the singleton is null, the tap is ignored.
 */
using UnityEngine;

public class reticuleButton : MonoBehaviour {
    public GameObject linkedObject;

    public void touchButton () {
        if (linkedObject==null)
        {
            return;
        }
        if (GameManager.singleton!=null)
        {
            // In phase 0, synaptic control mode takes priority over picking a close target.
            if(GameManager.singleton.turnPhase==0 && GameManager.singleton.synapticControlMode)
            {
                GameManager.singleton.touchSynapticControl(linkedObject);
                return;
            }else if (GameManager.singleton.turnPhase==0 && GameManager.singleton.currentUnit!=null && GameManager.singleton.closeTargets.Contains (linkedObject) && GameManager.singleton.currentPlayer.human)
            {
                GameManager.singleton.touchCloseTarget (linkedObject);
                return;
            }else if (GameManager.singleton.turnPhase==1 && GameManager.singleton.canTargetShip (linkedObject) && GameManager.singleton.novaTemplate.activeSelf == false && GameManager.singleton.currentPlayer.human)
            {
                GameManager.singleton.targetShip (linkedObject);
                return;
            }else if (GameManager.singleton.turnPhase==4 && GameManager.singleton.canTargetShip (linkedObject) && GameManager.singleton.currentPlayer.human)
            {
                GameManager.singleton.targetTeleport (linkedObject);
                return;
            }
        }
    }
}
