/*
 * Each frame reads the raw movement axes, keeps the transform inside the rectangle from fieldMin
 * to fieldMax, turns the sprite toward the last horizontal direction and picks an animation from
 * the axes. Input is read first, so the flip and the animation both use this frame's values. The
 * clamp acts on wherever the transform already stands.
 */
using UnityEngine;

public class PlayerMovement : MonoBehaviour
{
    [Header("Movement")]
    [SerializeField] private float movespeed = 5f;
    
    [Header("Field Limits")]
    [SerializeField] private Vector2 fieldMin = new Vector2(-10f, -5f);
    [SerializeField] private Vector2 fieldMax = new Vector2(10f, 5f);
    
    private SpriteRenderer playersprite;
    private Animator playerAnimator;
    /// <summary>
    /// Unsmoothed axis values in the range -1 to 1, from GetAxisRaw.
    /// </summary>
    private float vaxis, haxis;

    private void Awake()
    {
        playersprite = GetComponentInChildren<SpriteRenderer>();
        playerAnimator = GetComponentInChildren<Animator>();
    }

    private void Update()
    {
        GetInputs();
        ClampPosition(); //limita final
        FlipSprite();
        ChangeAnimation();
    }

    private void GetInputs()
    {
        vaxis = Input.GetAxisRaw("Vertical");
        haxis = Input.GetAxisRaw("Horizontal");
    }

    private void ClampPosition()
    {
        float clampedX = Mathf.Clamp(transform.position.x, fieldMin.x, fieldMax.x);
        float clampedY = Mathf.Clamp(transform.position.y, fieldMin.y, fieldMax.y);
        // The original z is kept, so only x and y are limited.
        transform.position = new Vector3(clampedX, clampedY, transform.position.z);
    }

    private void FlipSprite()
    {
        // A zero axis leaves flipX as it was, so the sprite keeps facing its last direction when
        // it stops.
        if (haxis > 0)
            playersprite.flipX = false; // Derecha
        else if (haxis < 0)
            playersprite.flipX = true;  // Izquierda
    }

    private void ChangeAnimation()
    {
        // Horizontal input takes priority, so a diagonal such as (1, 1) plays walkside rather than
        // walkup.
        if (vaxis == 0 && haxis == 0)
            playerAnimator.Play("playeridle");
        else if (haxis != 0)
            playerAnimator.Play("walkside");
        else if (vaxis > 0)
            playerAnimator.Play("walkup");
        else if (vaxis < 0)
            playerAnimator.Play("walkdown");
    }
}
