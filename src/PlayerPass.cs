/*
 * Fires the "playerpass" animator trigger on request, and does nothing when no Animator is
 * assigned.
 */
using UnityEngine;

public class PlayerPass : MonoBehaviour
{
    public Animator playerAnimator;

    public void TriggerPassAnimation()
    {
        if (playerAnimator != null)
        {
            playerAnimator.SetTrigger("playerpass");
        }
    }
}
