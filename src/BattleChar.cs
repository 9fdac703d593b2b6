/*
 * Wraps the model's Animator in named triggers and keeps two pieces of state the calls depend on.
 * The dead flag turns later hit triggers into the death trigger. The state hash is the one set by
 * the last select. Every trigger does nothing when no animator is assigned.
 */
using UnityEngine;

/// <summary>
/// The model of a battle unit (a child of its BattleCharacter): animator, collider and markers.
/// </summary>
public class BattleChar : MonoBehaviour
{
    public static readonly string ANIMATOR_TRIGGER_GETBUFF = "getBuff";

    public Transform midMarker;
    public CapsuleCollider characterCollider;
    public Animator animator;
    /// <summary>
    /// The model's heights below and above its origin, and where a menu shown over it sits.
    /// </summary>
    public float fixedLowerHeight;
    public float fixedUpperHeight;
    public float verticalMenuOffset;
    public Vector3 menuRotationOffset;

    [System.NonSerialized]
    public BattleCharacter battleCharacter;
    [System.NonSerialized]
    public bool recievedKillingHit;

    private bool m_Dead;
    private int m_StateHash;

    /// <summary>
    /// Passing true also sets recievedKillingHit and starts this object's DeathEffects2, if it has
    /// one. Passing false only clears the dead flag, so recievedKillingHit stays set.
    /// </summary>
    public void SetAnimatorDead(bool dead)
    {
        m_Dead = dead;
        if (dead)
        {
            recievedKillingHit = true;
            DeathEffects2 death = GetComponent<DeathEffects2>();
            if (death != null)
            {
                death.StartDeath();
            }
        }
    }

    public void TriggerAnimatorHit()
    {
        Trigger(m_Dead ? "death" : "hit");
    }

    public void TriggerAnimatorBuff()
    {
        Trigger(ANIMATOR_TRIGGER_GETBUFF);
    }

    public void TriggerAnimatorSelect()
    {
        Trigger("select");
        m_StateHash = Animator.StringToHash("Select_Loop");
    }

    void Trigger(string name)
    {
        if (animator != null)
        {
            animator.SetTrigger(name);
        }
    }

    public Animator GetAnimator()
    {
        return animator;
    }

    /// <summary>
    /// Returns the hash stored by TriggerAnimatorSelect, not one read from the animator, so it is
    /// zero until the first select.
    /// </summary>
    public int GetAnimatorCurrentStateHash()
    {
        return m_StateHash;
    }

    public bool IsHiding()
    {
        return false;
    }

    public Vector3 GetFixedMidPoint()
    {
        return midMarker != null ? midMarker.position : transform.position;
    }
}
