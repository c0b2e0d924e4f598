/*
 * Makes a player who enters this object's trigger fall as if into a pit, then reappear at this
 * object's warp_point child. The coroutine turns off the player's collisions and input, plays a
 * pitfall animation, hides the player for two seconds, warps them, plays the return animation and
 * then restores collisions and input. IsWarping blocks new triggers until the whole sequence ends.
 */
using Alexandria.Misc;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BreachExpansion;

public class FallForcer : BraveBehaviour
{
    private bool IsWarping = false;

    private void Start()
    {
        // Uses a child rigidbody when this object has none of its own.
        if (this.specRigidbody == null)
        {
            this.specRigidbody = GetComponentInChildren<SpeculativeRigidbody>();
        }
        this.specRigidbody.OnEnterTrigger += HandleTriggerEntered;
    }

    void HandleTriggerEntered(SpeculativeRigidbody specRigidbody, SpeculativeRigidbody sourceSpecRigidbody, CollisionData collisionData)
    {
        PlayerController component = specRigidbody.GetComponent<PlayerController>();
        if (component != null && !IsWarping)
        {
            Pixelator.Instance.StartCoroutine(this.HandleWarpCooldown(component));
        }
    }

    private IEnumerator HandleWarpCooldown(PlayerController player)
    {
        this.IsWarping = true;
        player.specRigidbody.CollideWithTileMap = false;
        player.specRigidbody.CollideWithOthers = false;
        // Velocity is cleared so the player stops where they touched the trigger.
        player.specRigidbody.Velocity = Vector2.zero;
        player.SetInputOverride("arbitrary warp");
        yield return new WaitForSeconds(0.2f);
        // A dodge-rolling player gets the falling-down variant, and an armorless player the
        // armorless version of either, giving four possible clips.
        string anim = !player.IsDodgeRolling ? "pitfall" : "pitfall_down";
        if (player.UseArmorlessAnim) anim = !player.IsDodgeRolling ? "pitfall_armorless" : "pitfall_down_armorless";
        player.spriteAnimator.Play(anim);
        // Waits frame by frame until the chosen clip stops.
        while (player.spriteAnimator.IsPlaying(anim))
        {
            yield return null;
        }
        player.m_renderer.enabled = false;
        SpriteOutlineManager.ToggleOutlineRenderers(player.sprite, false);
        player.specRigidbody.Velocity = Vector2.zero;
        yield return new WaitForSeconds(2f);
        player.m_renderer.enabled = true;
        SpriteOutlineManager.ToggleOutlineRenderers(player.sprite, true);
        player.WarpToPoint(this.gameObject.transform.Find("warp_point").position, false, false);
        if (player.UseArmorlessAnim)
        {
            player.spriteAnimator.Play("pitfall_return_armorless");
            while (player.spriteAnimator.IsPlaying("pitfall_return_armorless"))
            {
                yield return null;
            }
        }
        else
        {
            player.spriteAnimator.Play("pitfall_return");
            while (player.spriteAnimator.IsPlaying("pitfall_return"))
            {
                yield return null;
            }
        }
        // Collisions and input come back only after the return clip has finished playing.
        player.specRigidbody.CollideWithTileMap = true;
        player.specRigidbody.CollideWithOthers = true;
        player.ClearInputOverride("arbitrary warp");
        this.IsWarping = false;
        yield break;
    }
}
