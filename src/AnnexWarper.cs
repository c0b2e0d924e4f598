/*
 * Warps a player who enters this object's trigger, behind a short fade to black, and brings a
 * living co-op partner along. Warpers without WarpOut register themselves as the return point and
 * send players to the latest annex's warp_point. WarpOut warpers send players back to that
 * registered warper's warp_point.
 */
using System.Collections;
using System.Collections.Generic;
using Alexandria.Misc;
using UnityEngine;

namespace BreachExpansion;

public class AnnexWarper : BraveBehaviour
{
    private bool m_justWarped = false;
    public bool WarpOut = false;

    private void Start()
    {
        // Only inbound warpers register, so a WarpOut warper returns to whichever inbound warper
        // started last.
        if (!WarpOut)
        {
            Module.currentWarper = this.gameObject;
        }
        if (this.specRigidbody == null)
        {
            this.specRigidbody = GetComponentInChildren<SpeculativeRigidbody>();
        }
        this.specRigidbody.OnEnterTrigger += HandleTriggerEntered;
    }

    void HandleTriggerEntered(SpeculativeRigidbody specRigidbody, SpeculativeRigidbody sourceSpecRigidbody, CollisionData collisionData)
    {
        PlayerController component = specRigidbody.GetComponent<PlayerController>();
        // m_justWarped stops a second trigger while a warp is already running.
        if (component != null && !m_justWarped)
        {
            // Runs on the Pixelator instance, so the coroutine belongs to that object rather than
            // to this warper.
            Pixelator.Instance.StartCoroutine(this.HandleWarpCooldown(component));
        }
    }

    private IEnumerator HandleWarpCooldown(PlayerController player)
    {
        this.m_justWarped = true;
        Pixelator.Instance.FadeToBlack(0.1f, false, 0f);
        yield return new WaitForSeconds(0.1f);
        // Input is locked only after the 0.1 second fade has had time to finish.
        player.SetInputOverride("arbitrary warp");
        Vector2 warpTarget = WarpOut ? Module.currentWarper.transform.Find("warp_point").position : AnnexController.lastLoaded.gameObject.transform.Find("warp_point").position;
        Vector3 prevPlayerPosition = player.transform.position;
        player.WarpToPoint(warpTarget, false, false);
        if (GameManager.Instance.CurrentGameType == GameManager.GameType.COOP_2_PLAYER)
        {
            PlayerController otherPlayer = GameManager.Instance.GetOtherPlayer(player);
            // A dead or missing partner is left where they are.
            if (otherPlayer && otherPlayer.healthHaver.IsAlive)
            {
                otherPlayer.ReuniteWithOtherPlayer(player, false);
            }
        }
        // The camera is forced onto the player and given the position they had before the warp.
        GameManager.Instance.MainCameraController.ForceToPlayerPosition(player, prevPlayerPosition);
        Pixelator.Instance.FadeToBlack(0.1f, true, 0f);
        player.ClearInputOverride("arbitrary warp");
        // The flag stays set for another 0.05 seconds after input returns.
        yield return new WaitForSeconds(0.05f);
        this.m_justWarped = false;
        yield break;
    }
}
